/*
 * Carries an update version string as a public field, serialized by MessagePack under the
 * updateVersion key.
 */
using MessagePack;

namespace Fiddler.WebUi.Models.AutoUpdate
{
    [MessagePackObject]
    public class UpdateInfo
    {
        [Key("updateVersion")]
        public string updateVersion;

        public UpdateInfo()
        {
        }

        public UpdateInfo(string updateVersion)
        {
            this.updateVersion = updateVersion;
        }
    }
}
