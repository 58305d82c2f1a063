/*
 * Integer results of a permission notification, with denial as zero and approval as one.
 */
namespace Fiddler.WebUi.Services.Notifications
{
    internal enum PermissionNotificationResult
    {
        Deny = 0,
        Approve = 1
    }
}
