/*
 * Turns a backend notification message into a UI model that serializes under fixed camel-case keys
 * for both Newtonsoft JSON and MessagePack. The constructor tests the message's runtime type,
 * fills Item and ItemType through the matching helper, and in most paths finishes with
 * CreateFromBaseNotification, which copies operation, sender, receiver and creation time.
 * Composer-collection messages are split further by operation inside
 * CreateFromComposerNotification, which may also fill old and new collection and folder data, a
 * share note or an old name. RequiresReload is skipped by all three serializers.
 */
using Fiddler.WebUi.Models.Composer;
using Fiddler.WebUi.Models.Sharing;
using Fiddler.WebUi.Models.Users;
using Fiddler.WebUi.Services.AutoResponder;
using Fiddler.WebUi.Services.Sessions.SessionData;
using FiddlerBackend.Contracts;
using FiddlerBackendSDK.AutoResponder.Notification;
using FiddlerBackendSDK.ComposerCollections.Notification;
using FiddlerBackendSDK.License.Notification;
using FiddlerBackendSDK.Notifications;
using FiddlerBackendSDK.Snapshot.Notification;
using MessagePack;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Fiddler.WebUi.Models.Accounts
{
    [MessagePackObject]
    public class Notification
    {
        /// <summary>
        /// Holds an AccountInfo, RuleSet, Snapshot, ComposerCollectionMetadata, RequestMetadata or
        /// FolderMetadata depending on the message, and stays null for message kinds with no item.
        /// </summary>
        [JsonProperty(PropertyName = "item")]
        [Key("item")]
        public object Item { get; set; }

        [JsonProperty(PropertyName = "itemType")]
        [Key("itemType")]
        public SharableItemType ItemType { get; set; }

        /// <summary>
        /// Filled from the backend CreatedAt by a plain ToString call with no format argument.
        /// </summary>
        [JsonProperty(PropertyName = "createdAt")]
        [Key("createdAt")]
        public string CreatedAtLocal { get; set; }

        /// <summary>
        /// Copied from the message's Operation; for a composer request update whose name changed,
        /// this is the rewritten name-updated operation.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        [Key("type")]
        public string Type { get; set; }

        /// <summary>
        /// Only set for snapshot renames and for composer collection, request and folder name
        /// changes.
        /// </summary>
        [JsonProperty(PropertyName = "oldName")]
        [Key("oldName")]
        public string OldName { get; set; }

        [JsonProperty(PropertyName = "sender")]
        [Key("sender")]
        public UserProfile Sender { get; set; }

        [JsonProperty(PropertyName = "receiver")]
        [Key("receiver")]
        public UserProfile Receiver { get; set; }

        [JsonProperty(PropertyName = "isRead")]
        [Key("isRead")]
        public bool IsRead { get; set; }

        /// <summary>
        /// OldComposerCollection, OldParentFolder and ParentFolder are only filled for composer
        /// request and folder moves.
        /// </summary>
        [JsonProperty(PropertyName = "oldComposerCollection")]
        [Key("oldComposerCollection")]
        public ComposerCollectionMetadata OldComposerCollection { get; set; }

        [JsonProperty(PropertyName = "oldParentFolder")]
        [Key("oldParentFolder")]
        public FolderMetadata OldParentFolder { get; set; }

        /// <summary>
        /// Set for every composer message that reaches CreateFromComposerNotification, even when
        /// Item holds a request or folder instead.
        /// </summary>
        [JsonProperty(PropertyName = "composerCollection")]
        [Key("composerCollection")]
        public ComposerCollectionMetadata ComposerCollection { get; set; }

        [JsonProperty(PropertyName = "parentFolder")]
        [Key("parentFolder")]
        public FolderMetadata ParentFolder { get; set; }

        /// <summary>
        /// Only filled for composer collection shared and unshared operations.
        /// </summary>
        [JsonProperty(PropertyName = "shareNote")]
        [Key("shareNote")]
        public string ShareNote { get; set; }

        /// <summary>
        /// Set to true only when a composer folder message reports a folder that is not empty; it
        /// starts false and is never reset. All three serializers skip it, so it stays out of their
        /// output.
        /// </summary>
        [JsonIgnore, System.Text.Json.Serialization.JsonIgnore, IgnoreMember]
        public bool RequiresReload { get; set; }

        public Notification()
        {

        }

        /// <summary>
        /// The type tests run in order: SnapshotNameUpdatedMessage is later handed on as a
        /// SnapshotNotificationMessage, so it is tested first, or the rename would lose OldName.
        /// Snapshot and rule-set branches return after their helper, since each helper already
        /// calls CreateFromBaseNotification. currentUser must be non-null because its Email is read
        /// before any test.
        /// </summary>
        public Notification(NotificationMessage backendNotification, UserDTO currentUser, bool isRead)
        {
            var curentUserEmail = currentUser.Email;

            IsRead = isRead;
            if (backendNotification is SnapshotNameUpdatedMessage snapshotRenameBackendNotification)
            {
                CreateFromSnapshotRenamedNotification(snapshotRenameBackendNotification, curentUserEmail);
                return;
            }

            if (backendNotification is SnapshotNotificationMessage snapshotBackendNotification)
            {
                CreateFromSnapshotNotification(snapshotBackendNotification, curentUserEmail);
                return;
            }

            if (backendNotification is RuleSetSharedNotificationMessage sharedRuleSetNotification)
            {
                createfromRuleSetNotification(sharedRuleSetNotification, curentUserEmail);
                return;
            }

            if (backendNotification is RuleSetNotificationMessage ruleSetNotification)
            {
                createfromRuleSetNotification(ruleSetNotification, curentUserEmail);
                return;
            }

            // The composer and license branches do not return, so CreateFromBaseNotification runs
            // after them; this order lets an Operation rewritten by the composer helper end up in
            // Type.
            if (backendNotification is ComposerCollectionNotificationMessage composerNotification)
            {
                // A composer message without a collection leaves only IsRead set: no item,
                // operation, sender, receiver or time.
                if (composerNotification.ComposerCollection == null)
                {
                    return;
                }

                // Find the matching account
                var account = currentUser.Accounts.FirstOrDefault(a => a.Id == composerNotification.ComposerCollection.AccountId);
                // account is null when none of the user's accounts matches the collection's
                // AccountId, and is passed on as is.
                CreateFromComposerNotification(composerNotification, account, curentUserEmail);
            }

            if (backendNotification is LicenseUpdatedNotificationMessage licenseNotification)
            {
                CreateFromLicenseNotification(licenseNotification);
            }

            // A message of no recognised kind reaches only this call, so Item stays null and
            // ItemType keeps its default value.
            CreateFromBaseNotification(backendNotification);
        }

        /// <summary>
        /// Wraps the message's account; the constructor, not this helper, adds the base fields
        /// afterward.
        /// </summary>
        private void CreateFromLicenseNotification(LicenseUpdatedNotificationMessage licenseNotification)
        {
            this.Item = new AccountInfo(licenseNotification.Account);
            this.ItemType = SharableItemType.Account;
        }

        /// <summary>
        /// Serves both rule-set message kinds; the RuleSet model is built with the current user's
        /// email.
        /// </summary>
        private void createfromRuleSetNotification(RuleSetNotificationMessage rulesetMessage, string currentUserEmail)
        {
            this.Item = new RuleSet(rulesetMessage.RuleSet, currentUserEmail);
            this.ItemType = SharableItemType.AutoResponderRules;
            CreateFromBaseNotification(rulesetMessage);
        }

        /// <summary>
        /// Every path but the null-collection composer case ends by running this, so these four
        /// properties are filled from it alone.
        /// </summary>
        private void CreateFromBaseNotification(NotificationMessage backendNotification)
        {
            Type = backendNotification.Operation;

            Sender = new UserProfile(backendNotification.Sender);
            Receiver = new UserProfile(backendNotification.Receiver);

            CreatedAtLocal = backendNotification.CreatedAt.ToString();
        }

        /// <summary>
        /// Also used by renames, which then add OldName on top.
        /// </summary>
        private void CreateFromSnapshotNotification(SnapshotNotificationMessage backendNotification, string currentUserEmail)
        {
            Item = new Snapshot(backendNotification.Snapshot, currentUserEmail);
            ItemType = SharableItemType.SessionsSnapshot;
            CreateFromBaseNotification(backendNotification);
        }

        /// <summary>
        /// ComposerCollection and ItemType are set first as defaults; request and folder cases then
        /// replace ItemType and Item. An operation not listed leaves Item null while
        /// ComposerCollection is still set. Each case that casts the message needs it to be of the
        /// matching subtype, since the cast result is dereferenced with the null-forgiving
        /// operator.
        /// </summary>
        private void CreateFromComposerNotification(
            ComposerCollectionNotificationMessage backendNotification,
            UserAccountDTO? backendAccount,
            string currentUserEmail
        )
        {
            ItemType = SharableItemType.ComposerRequestsCollection;
            ComposerCollection = new ComposerCollectionMetadata(backendNotification.ComposerCollection, null, currentUserEmail);

            switch (backendNotification.Operation)
            {
                case ComposerNotificationType.ComposerCollectionShared:
                case ComposerNotificationType.ComposerCollectionUnshared:
                    Item = ComposerCollection;
                    HandleShareMessage(backendNotification);
                    break;

                case ComposerNotificationType.ComposerCollectionNameUpdated:
                    Item = ComposerCollection;
                    var nameUpdatedNotification = backendNotification as ComposerCollectionNameUpdatedMessage;
                    OldName = nameUpdatedNotification!.OldName;
                    break;

                case ComposerNotificationType.ComposerCollectionDeleted:
                    Item = ComposerCollection;
                    break;

                case ComposerNotificationType.ComposerCollectionRequestDeleted:
                    this.HandleRequestMessage(backendNotification, backendAccount, currentUserEmail);
                    break;

                // Old and new folders are built from id and name only, while Item gets full
                // request metadata with the moved request's owner; OldComposerCollection comes
                // from the message's OldCollection.
                case ComposerNotificationType.ComposerCollectionRequestMoved:
                    ItemType = SharableItemType.ComposerRequest;
                    var requestMovedNotification = backendNotification as ComposerCollectionRequestMovedMessage;
                    OldComposerCollection = new ComposerCollectionMetadata(requestMovedNotification!.OldCollection, null, currentUserEmail);
                    OldParentFolder = new FolderMetadata(requestMovedNotification.OldFolder.Id, requestMovedNotification.OldFolder.Name);
                    Item = new RequestMetadata(requestMovedNotification.Request, backendAccount, backendNotification.ComposerCollection.Id, requestMovedNotification.Request.Owner, currentUserEmail);
                    ParentFolder = new FolderMetadata(requestMovedNotification.NewFolder.Id, requestMovedNotification.NewFolder.Name);
                    break;

                case ComposerNotificationType.ComposerCollectionRequestUpdated:
                    var requestUpdatedNotification = backendNotification as ComposerCollectionRequestUpdatedMessage;
                    HandleRequestMessage(requestUpdatedNotification, backendAccount, currentUserEmail);
                    // Example: OldName "Login" and new name "Sign in" differ, so Operation becomes
                    // the name-updated value and OldName is kept; the constructor's later
                    // CreateFromBaseNotification copies that into Type. Equal names keep the
                    // request-updated operation and leave OldName null.
                    if (requestUpdatedNotification!.OldName != requestUpdatedNotification.Request.Name)
                    {
                        // This writes to the caller's message object itself, so the change is
                        // visible outside this class.
                        backendNotification.Operation = ComposerNotificationType.ComposerCollectionRequestNameUpdated;
                        OldName = requestUpdatedNotification.OldName;
                    }
                    break;

                case ComposerNotificationType.ComposerCollectionRequestCreated:
                    this.HandleRequestMessage(backendNotification, backendAccount, currentUserEmail);
                    break;

                case ComposerNotificationType.ComposerCollectionFolderDeleted:
                    this.HandleFolderMessage(backendNotification, backendAccount, currentUserEmail);
                    break;

                // Mirrors the request move: old and new parent folders from id and name, Item as
                // full folder metadata with the folder's owner.
                case ComposerNotificationType.ComposerCollectionFolderMoved:
                    ItemType = SharableItemType.ComposerRequestsFolder;
                    var folderMovedNotification = backendNotification as ComposerCollectionFolderMovedMessage;
                    OldComposerCollection = new ComposerCollectionMetadata(folderMovedNotification!.OldCollection, null, currentUserEmail);
                    OldParentFolder = new FolderMetadata(folderMovedNotification.OldFolder.Id, folderMovedNotification.OldFolder.Name);
                    this.Item = new FolderMetadata(folderMovedNotification.Folder, backendAccount, backendNotification.ComposerCollection.Id, folderMovedNotification.Folder.Owner, currentUserEmail);
                    ParentFolder = new FolderMetadata(folderMovedNotification.NewFolder.Id, folderMovedNotification.NewFolder.Name);
                    break;

                case ComposerNotificationType.ComposerCollectionFolderNameUpdated:
                    var folderUpdatedNotification = backendNotification as ComposerCollectionFolderNameUpdatedMessage;
                    // Item and RequiresReload are filled by the helper before OldName is taken
                    // from the name-updated message.
                    this.HandleFolderMessage(backendNotification, backendAccount, currentUserEmail);
                    OldName = folderUpdatedNotification!.OldName;
                    break;

                case ComposerNotificationType.ComposerCollectionFolderCreated:
                    this.HandleFolderMessage(backendNotification, backendAccount, currentUserEmail);
                    break;
            }
        }

        /// <summary>
        /// Shared by request created, deleted and updated operations; the message must be a
        /// ComposerCollectionRequestMessage, and the request's owner is passed as the owner email.
        /// </summary>
        private void HandleRequestMessage(ComposerCollectionNotificationMessage backendNotification, UserAccountDTO backendAccount, string currentUserEmail)
        {
            ItemType = SharableItemType.ComposerRequest;
            var requesMessage = backendNotification as ComposerCollectionRequestMessage;
            Item = new RequestMetadata(requesMessage!.Request, backendAccount, backendNotification.ComposerCollection.Id, requesMessage.Request.Owner, currentUserEmail);
        }

        /// <summary>
        /// Shared by folder created, deleted and name-updated operations; IsEmpty false sets
        /// RequiresReload, true leaves it as it was.
        /// </summary>
        private void HandleFolderMessage(ComposerCollectionNotificationMessage backendNotification, UserAccountDTO backendAccount, string currentUserEmail)
        {
            ItemType = SharableItemType.ComposerRequestsFolder;
            var folderMessage = backendNotification as ComposerCollectionFolderMessage;
            Item = new FolderMetadata(folderMessage!.Folder, backendAccount, backendNotification.ComposerCollection.Id, folderMessage.Folder.Owner, currentUserEmail);
            if (!folderMessage.IsEmpty)
            {
                RequiresReload = true;
            }
        }

        /// <summary>
        /// Runs for both shared and unshared operations, so in both the message must be a
        /// ComposerCollectionSharedNotificationMessage.
        /// </summary>
        private void HandleShareMessage(ComposerCollectionNotificationMessage backendNotification)
        {
            var shareNotification = backendNotification as ComposerCollectionSharedNotificationMessage;
            ShareNote = shareNotification!.ShareNote;
        }

        /// <summary>
        /// Builds the snapshot item and base fields first, then adds the previous name.
        /// </summary>
        private void CreateFromSnapshotRenamedNotification(SnapshotNameUpdatedMessage snapshotRenameBackendNotification, string currentUserEmail)
        {
            CreateFromSnapshotNotification(snapshotRenameBackendNotification, currentUserEmail);
            OldName = snapshotRenameBackendNotification.OldName;
        }
    }
}
