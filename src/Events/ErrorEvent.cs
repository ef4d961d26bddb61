/*
 * Carries the exception caught during encryption or decryption to OnError subscribers, read-only
 * after construction.
 */
using System;

namespace EasyEncrypt.Classes.Events
{
    public class ErrorEvent : EventArgs
    {
        private Exception mException;
        public Exception Exception
        {
            get
            {
                return mException;
            }
        }
        public ErrorEvent(Exception Exception)
        {
            mException = Exception;
        }
    }
}
