/*
 * Notification kinds; Done and Fail share the values of Success and Error.
 */
namespace BLM21.Enumerable
{
    public enum NotificationType
    {
        Success,
        Error,
        Warning,
        Done = Success,
        Fail = Error,
    }
}
