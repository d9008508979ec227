/*
 * Ordered stages of the application's run, from loading through stopping.
 */
namespace QRClipboard.Domain
{
    public enum ApplicationStatus
    {
        Unknown,
        Loading,
        Running,
        StopRequested,
        Stopping,
        Stopped
    }
}
