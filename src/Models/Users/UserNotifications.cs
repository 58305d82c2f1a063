/*
 * Carries notification totals and a notification list under matching Json.NET and MessagePack
 * names, built either empty for deserialization or from a backend notifications result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FiddlerBackend.Contracts;
using MessagePack;
using Newtonsoft.Json;

namespace Fiddler.WebUi.Models.Users
{
    [MessagePackObject]
    public class UserNotifications
    {
        public UserNotifications() { }
        
        /// <summary>
        /// Copies both counts and wraps each backend message in a Notification; the third argument
        /// is true only when a last-seen time exists and is later than the message's CreatedAt, so
        /// last-seen 10:00 with a 9:00 message gives true, while a 10:00 message or no last-seen
        /// time gives false.
        /// </summary>
        public UserNotifications( FiddlerBackendSDK.User.UserNotifications backendNotifications, UserDTO user, DateTime? userLastSeenNotifications)
        {
            TotalCount = backendNotifications.TotalCount;
            TotalUnreadCount = backendNotifications.TotalUnreadCount;
            // Select is deferred, so the mapping runs on each enumeration of Notifications, not in
            // this constructor.
            Notifications =
                backendNotifications
                .Notifications
                .Select(n => new Accounts.Notification(n.Message, user, userLastSeenNotifications.HasValue && userLastSeenNotifications.Value > n.Message.CreatedAt));
        }

        [JsonProperty(PropertyName = "totalCount")]
        [Key("totalCount")]
        public int TotalCount { get; set; }

        [JsonProperty(PropertyName = "totalUnreadCount")]
        [Key("totalUnreadCount")]
        public int TotalUnreadCount { get; set; }

        [JsonProperty(PropertyName = "notifications")]
        [Key("notifications")]
        public IEnumerable<Accounts.Notification> Notifications { get; set; }
    }
}
