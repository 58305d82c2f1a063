/*
 * Reads and prunes a JSON list of attachments kept in the user-specific folder. It works under one
 * lock, so within this service a read never overlaps the prune's rewrite.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Fiddler.WebUi.Models;
using Fiddler.WebUi.Models.Scripting;
using Fiddler.WebUi.Services.Interfaces;
using Directory = Fiddler.WebUi.Services.Paths.Directory;

namespace Fiddler.WebUi.Services.Core
{
    /// <summary>
    /// Keeps the list of attachments in Attachments/attachments.json, beside the composer
    /// collections. An attachment is valid while its file exists.
    /// </summary>
    public class AttachmentsService
    {
        private readonly IPathsService pathsService;
        private readonly IFileStorage fileStorage;
        private readonly ISerializer serializer;
        private readonly AsyncLock listLock = new AsyncLock();

        public AttachmentsService(IPathsService pathsService, IFileStorage fileStorage, ISerializer serializer)
        {
            this.pathsService = pathsService;
            this.fileStorage = fileStorage;
            this.serializer = serializer;
        }

        /// <summary>
        /// Yields the stored set once, then stays open until the reader cancels.
        /// </summary>
        public IAsyncEnumerable<DataUpdate<Attachment[]>> Updates => ReadUpdates();

        /// <summary>
        /// Drops the attachments whose file no longer exists and saves the list if that changed it.
        /// </summary>
        public async Task RemoveInvalidAttachmentsAsync()
        {
            using (await listLock.LockAsync())
            {
                var attachments = ReadAttachments();
                // Keeps the survivors in their order. An entry with an empty path maps to null,
                // and File.Exists(null) is false, so that entry is dropped. For example, three
                // entries with one missing file leave two.
                var valid = attachments.Where(attachment => File.Exists(GetFullPath(attachment))).ToArray();
                // Writes only when something was dropped, so an unchanged list leaves the file
                // untouched.
                if (valid.Length != attachments.Length)
                    fileStorage.Write(ListPath, serializer.Serialize(valid));
            }
        }

        private async IAsyncEnumerable<DataUpdate<Attachment[]>> ReadUpdates([EnumeratorCancellation] CancellationToken ct = default)
        {
            Attachment[] attachments;
            // The lock is released before yielding, so a reader that keeps the stream open never
            // blocks RemoveInvalidAttachmentsAsync.
            using (await listLock.LockAsync())
            {
                attachments = ReadAttachments();
            }

            yield return new DataUpdate<Attachment[]>(attachments);

            // Later changes are not pushed to the reader, who sees them only by opening the stream
            // again. Cancellation ends the stream without an exception.
            await Task.Delay(Timeout.Infinite, ct).ConfigureAwait(ConfigureAwaitOptions.SuppressThrowing);
        }

        private string AttachmentsFolder => Path.Join(pathsService.GetPathTo(Directory.UserSpecific), "Attachments");

        private string ListPath => Path.Join(AttachmentsFolder, "attachments.json");

        private string GetFullPath(Attachment attachment) =>
            string.IsNullOrEmpty(attachment.Path) ? null : Path.Combine(AttachmentsFolder, attachment.Path);

        private Attachment[] ReadAttachments()
        {
            // A missing file, null text or a null result all give an empty array, never null.
            if (!fileStorage.Exists(ListPath))
                return Array.Empty<Attachment>();

            var text = fileStorage.Read(ListPath);
            return (text == null ? null : serializer.Deserialize<Attachment[]>(text)) ?? Array.Empty<Attachment>();
        }
    }
}
