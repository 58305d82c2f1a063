/*
 * Extends UpdateInfo with a flag telling whether the downloaded update installs on quit, sent
 * under its own key beside the inherited updateVersion.
 */
using MessagePack;

namespace Fiddler.WebUi.Models.AutoUpdate
{
    [MessagePackObject]
    public class DownloadedUpdateInfo : UpdateInfo
    {
        [Key("willBeInstalledOnQuit")]
        public bool willBeInstalledOnQuit;

        public DownloadedUpdateInfo() { }

        public DownloadedUpdateInfo(string updateVersion, bool willBeInstalledOnQuit)
            : base(updateVersion)
        {
            this.willBeInstalledOnQuit = willBeInstalledOnQuit;
        }
    }
}
