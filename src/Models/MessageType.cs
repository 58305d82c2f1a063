/*
 * Byte-sized codes for messages exchanged with the client. Each code carries a kebab-case name in
 * its EnumMember attribute for serializers that honor it. The numbers are not contiguous, because
 * 13 and 27 are skipped, so a value cannot be derived from its position in the list.
 */
using System.Runtime.Serialization;

namespace Fiddler.WebUi.Models
{
    public enum MessageType : byte
    {
        /// <summary>
        /// Session stream messages: a buffered batch, single new sessions, and updates to existing
        /// ones.
        /// </summary>
        [EnumMember(Value = "buffered-sessions")]
        BufferedSessions = 1,

        [EnumMember(Value = "new-session")]
        NewSession = 2,

        [EnumMember(Value = "session-updated")]
        SessionUpdated = 3,

        /// <summary>
        /// Network state: initial information, availability changes and host address updates.
        /// </summary>
        [EnumMember(Value = "initial-network-information")]
        InitialNetworkInformation = 4,

        [EnumMember(Value = "network-availability-updated")]
        NetworkAvailabilityUpdated = 5,

        [EnumMember(Value = "host-addresses-update")]
        HostAddressesUpdate = 6,

        /// <summary>
        /// Update flow from availability through download to install; CheckForUpdate and
        /// NoNewUpdates appear further down, at 22 and 23.
        /// </summary>
        [EnumMember(Value = "update-available")]
        UpdateAvailable = 7,

        [EnumMember(Value = "download-update")]
        DownloadUpdate = 8,

        [EnumMember(Value = "update-downloaded")]
        UpdateDownloaded = 9,

        [EnumMember(Value = "install-update")]
        InstallUpdate = 10,

        [EnumMember(Value = "show-notification")]
        ShowNotification = 11,

        [EnumMember(Value = "notification-result")]
        NotificationResult = 12,

        /// <summary>
        /// Value 13 is unused, so SessionsCleared follows NotificationResult with 14.
        /// </summary>
        [EnumMember(Value = "sessions-cleared")]
        SessionsCleared = 14,

        [EnumMember(Value = "import-sessions")]
        ImportSessions = 15,

        [EnumMember(Value = "export-sessions")]
        ExportSessions = 16,

        /// <summary>
        /// Window commands whose wire names differ from their member names: MinimizeApplication is
        /// "minimize", ToggleApplicationWindow is "toggle-fullscreen", and ApplicationWindowStatus
        /// is "window-status".
        /// </summary>
        [EnumMember(Value = "minimize")]
        MinimizeApplication = 17,

        [EnumMember(Value = "toggle-fullscreen")]
        ToggleApplicationWindow = 18,

        [EnumMember(Value = "close-application")]
        CloseApplication = 19,

        [EnumMember(Value = "window-status")]
        ApplicationWindowStatus = 20,

        [EnumMember(Value = "create-new-window")]
        CreateNewWindow = 21,

        [EnumMember(Value = "check-for-update")]
        CheckForUpdate = 22,

        [EnumMember(Value = "no-new-updates")]
        NoNewUpdates = 23,

        [EnumMember(Value = "enter-password")]
        EnterPassword = 24,

        [EnumMember(Value = "show-save-file-dialog")]
        ShowSaveFileDialog = 25,

        [EnumMember(Value = "update-file-path")]
        UpdateFilePath = 26,

        /// <summary>
        /// Value 27 is skipped before the snapshot messages, so BufferedSnapshots follows
        /// UpdateFilePath with 28.
        /// </summary>
        [EnumMember(Value = "buffered-snapshots")]
        BufferedSnapshots = 28,

        [EnumMember(Value = "new-snapshot")]
        NewSnapshot = 29,
        [EnumMember(Value = "snapshot-updated")]
        SnapshotUpdated = 30,

        /// <summary>
        /// Dialog and clearing commands continue the numbering from 31 to 33.
        /// </summary>
        [EnumMember(Value = "clear-sessions")]
        ClearSessions = 31,

        [EnumMember(Value = "show-import-session-dialog")]
        ShowImportSessionDialog = 32,

        [EnumMember(Value = "show-export-session-dialog")]
        ShowExportSessionDialog = 33,
    }
}
