/*
 * Holds the auto-update, analytics and welcome-screen choices for MessagePack, and Clone returns
 * an independent copy of all three.
 */
using MessagePack;

namespace Fiddler.WebUi.Models.Settings
{
    [MessagePackObject]
    public class GeneralSettings : System.ICloneable
    {
        [Key("enableAutoUpdate")]
        public bool EnableAutoUpdate { get; set; }

        [Key("enableAnalytics")]
        public bool EnableAnalytics { get; set; }

        /// <summary>
        /// Nullable, so a null value is kept apart from false and Clone carries the null over
        /// unchanged.
        /// </summary>
        [Key("showWelcomeScreen")]
        public bool? ShowWelcomeScreen { get; set; }

        /// <summary>
        /// The unqualified ShowWelcomeScreen on the right reads this instance's property, so it
        /// copies the value just like the this-qualified lines.
        /// </summary>
        public object Clone()
        {
            return new GeneralSettings
            {
                EnableAutoUpdate = this.EnableAutoUpdate,
                EnableAnalytics = this.EnableAnalytics,
                ShowWelcomeScreen = ShowWelcomeScreen
            };
        }
    }
}
