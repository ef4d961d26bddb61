/*
 * Handler signatures for the encryption progress and error events.
 */
namespace EasyEncrypt.Classes.Events
{
    //Events
    public delegate void ProgressEventHandler(object sender, ProgressEvent e);
    public delegate void NotificationErrorEventHandler(object sender, ErrorEvent e);
}
