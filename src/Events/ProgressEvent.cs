/*
 * Progress snapshot given to OnProgress subscribers: a status label, bytes read so far and the
 * input stream's length. During encryption or decryption, Current grows by up to one buffer per
 * event and reaches Total on the last event when the stream is read from its start.
 */
using System;

namespace EasyEncrypt.Classes.Events
{
    public class ProgressEvent : EventArgs
    {
        private string mStatus = string.Empty;
        public string Status
        {
            get 
            { 
                return mStatus;
            }
        }

        private long mTotal;
        public long Total
        {
            get 
            { 
                return mTotal;
            }
        }

        private long mCurrent;
        public long Current
        {
            get 
            { 
                return mCurrent;
            }
        }

        public ProgressEvent(string Status, long Current, long Total)
        {
            mStatus = Status;
            mCurrent = Current;
            mTotal = Total;
        }
    }
}
