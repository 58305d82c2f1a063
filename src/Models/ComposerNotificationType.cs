/*
 * String constants naming notifications about composer collections and the requests and folders
 * inside them. Each value equals its own constant name through nameof, so renaming a constant also
 * changes the string it carries.
 */
namespace Fiddler.WebUi.Models
{
    public static class ComposerNotificationType
    {
        /// <summary>
        /// Collection-level events cover sharing, unsharing, renaming and deletion.
        /// </summary>
        public const string ComposerCollectionShared = nameof(ComposerCollectionShared);
        public const string ComposerCollectionUnshared = nameof(ComposerCollectionUnshared);
        public const string ComposerCollectionNameUpdated = nameof(ComposerCollectionNameUpdated);
        public const string ComposerCollectionDeleted = nameof(ComposerCollectionDeleted);
        /// <summary>
        /// Request-level events cover deletion, moving, content and name updates, and creation.
        /// </summary>
        public const string ComposerCollectionRequestDeleted = nameof(ComposerCollectionRequestDeleted);
        public const string ComposerCollectionRequestMoved = nameof(ComposerCollectionRequestMoved);
        public const string ComposerCollectionRequestUpdated = nameof(ComposerCollectionRequestUpdated);
        public const string ComposerCollectionRequestNameUpdated = nameof(ComposerCollectionRequestNameUpdated);
        public const string ComposerCollectionRequestCreated = nameof(ComposerCollectionRequestCreated);
        /// <summary>
        /// Folder-level events match the request ones except that there is no content update.
        /// </summary>
        public const string ComposerCollectionFolderDeleted = nameof(ComposerCollectionFolderDeleted);
        public const string ComposerCollectionFolderMoved = nameof(ComposerCollectionFolderMoved);
        public const string ComposerCollectionFolderNameUpdated = nameof(ComposerCollectionFolderNameUpdated);
        public const string ComposerCollectionFolderCreated = nameof(ComposerCollectionFolderCreated);
    }
}
