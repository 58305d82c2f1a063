namespace Fiddler.WebUi.Services.Interfaces
{
    /// <summary>
    /// Defines an object that can generate notification ids.
    /// </summary>
    public interface INotificationIdGenerator
    {
        /// <summary>
        /// Generates a notification id.
        /// </summary>
        /// <returns>A string representation of a notification id.</returns>
        string Generate();
    }
}
