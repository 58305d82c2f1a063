/*
 * Builds several views of the same stored collections: the bare collections, collections with
 * their trees, flat lists of folders and requests, the folder trees alone, and the request bodies.
 * Every view goes through Stream, which loads the files afresh through LoadCollections and hands
 * the result to a selector that shapes the items. LoadCollections fixes up the parsed objects, and
 * the tree views then link folders and requests by parent id. The publishedRequestIds set is
 * shared by all views.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Fiddler.WebUi.Models;
using Fiddler.WebUi.Models.Composer;
using Fiddler.WebUi.Services.Core;
using Fiddler.WebUi.Services.Interfaces;
using Newtonsoft.Json;
using Directory = Fiddler.WebUi.Services.Paths.Directory;

namespace Fiddler.WebUi.Services.Composer
{
    /// <summary>
    /// Reads the composer collections from the user's ComposerCollections folder, one JSON file
    /// per collection, each time a stream is read. Every stream yields one created, local update per
    /// stored item and then stays open until its reader cancels. The first time a request is
    /// loaded, it is also written to the request-metadata stream.
    /// </summary>
    public class ComposerCollectionsService
    {
        private readonly IPathsService pathsService;
        private readonly IFileStorage fileStorage;
        private readonly ISerializer serializer;
        private readonly RequestMetadataStreamingService requestMetadataStreamingService;
        /// <summary>
        /// Used as a set of request ids that have already been published. It is never cleared, so a
        /// request loaded again later is not published a second time, even if its content has
        /// changed.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, bool> publishedRequestIds = new ConcurrentDictionary<Guid, bool>();

        public ComposerCollectionsService(IPathsService pathsService, IFileStorage fileStorage, ISerializer serializer,
            RequestMetadataStreamingService requestMetadataStreamingService)
        {
            this.pathsService = pathsService;
            this.fileStorage = fileStorage;
            this.serializer = serializer;
            this.requestMetadataStreamingService = requestMetadataStreamingService;
        }

        /// <summary>
        /// Only the collection fields are copied, so the stored folders and requests are left out
        /// of this view.
        /// </summary>
        public IAsyncEnumerable<DataUpdate<ComposerCollectionMetadata>> CollectionsStream =>
            Stream(collections => collections.Select(CopyCollection<ComposerCollectionMetadata>));

        public IAsyncEnumerable<DataUpdate<ComposerCollectionTreeMetadata>> CollectionsTreeStream =>
            Stream(collections => collections.Select(collection =>
            {
                var tree = CopyCollection<ComposerCollectionTreeMetadata>(collection);
                // Passing null starts at the folders and requests that sit directly under the
                // collection.
                tree.Folders = GetFolderTree(collection, null);
                tree.Requests = GetRequestsIn(collection, null);
                return tree;
            }));

        public IAsyncEnumerable<DataUpdate<FolderMetadata>> CollectionFoldersStream =>
            Stream(collections => collections.SelectMany(collection => collection.Folders));

        public IAsyncEnumerable<DataUpdate<RequestMetadata>> CollectionRequestsStream =>
            Stream(collections => collections.SelectMany(collection => collection.Requests).Cast<RequestMetadata>());

        /// <summary>
        /// The top-level folders of every collection, each holding its folders and requests.
        /// </summary>
        public IAsyncEnumerable<DataUpdate<FolderMetadata>> CollectionFolderTreeStream =>
            Stream(collections => collections.SelectMany(collection => GetFolderTree(collection, null)));

        public IAsyncEnumerable<DataUpdate<ComposerRequest>> CollectionRequestsDataStream =>
            Stream(collections => collections.SelectMany(collection => collection.Requests).Select(request => request.Data));

        /// <summary>
        /// As an async iterator, this loads nothing until the first MoveNextAsync, and each new
        /// enumeration reads the files again. A token passed through WithCancellation arrives in
        /// ct. Without one, ct is default and the stream never ends. SuppressThrowing makes a
        /// cancelled delay finish quietly, so the enumeration completes instead of throwing.
        /// </summary>
        private async IAsyncEnumerable<DataUpdate<T>> Stream<T>(Func<List<StoredCollection>, IEnumerable<T>> selectItems,
            [EnumeratorCancellation] CancellationToken ct = default)
        {
            foreach (var item in selectItems(LoadCollections()))
            {
                yield return new DataUpdate<T>(item);
            }

            await Task.Delay(Timeout.Infinite, ct).ConfigureAwait(ConfigureAwaitOptions.SuppressThrowing);
        }

        private List<StoredCollection> LoadCollections()
        {
            var collections = new List<StoredCollection>();
            var folder = pathsService.GetPathTo(Directory.ComposerCollections);
            if (!System.IO.Directory.Exists(folder))
                return collections;

            // Sorting the paths ordinally gives the same order on every platform. For example,
            // B.json comes before a.json, because 'B' sorts before 'a'.
            foreach (var file in System.IO.Directory.GetFiles(folder, "*.json").OrderBy(file => file, StringComparer.Ordinal))
            {
                var text = fileStorage.Read(file);
                var collection = text == null ? null : serializer.Deserialize<StoredCollection>(text);
                // A file whose text is null, or that deserializes to null, is skipped and the
                // other files still load.
                if (collection == null)
                    continue;

                // The collection id is taken from the file's collection and overwrites any value a
                // folder or request carried.
                foreach (var collectionFolder in collection.Folders)
                {
                    collectionFolder.CollectionId = collection.Id;
                }

                foreach (var request in collection.Requests)
                {
                    request.CollectionId = collection.Id;
                    // A request without stored data gets an empty ComposerRequest. Its Id is then
                    // set to the request's id, so each body matches its metadata.
                    request.Data = request.StoredData ?? new ComposerRequest();
                    request.Data.Id = request.Id;
                    // Publishing happens while loading, before the first item of any view is
                    // yielded, and only for ids that TryAdd has not seen before.
                    if (publishedRequestIds.TryAdd(request.Id, true))
                        requestMetadataStreamingService.Publish(new DataUpdate<RequestMetadata?>(request));
                }

                collections.Add(collection);
            }

            return collections;
        }

        /// <summary>
        /// Recurses by parent id. For example, folders A (parent null) and B (parent A) with
        /// request r (parent B) give A, holding B, holding r. Only folders reachable from the top
        /// level appear, so a folder whose parent id names no folder, or a loop of folders, is left
        /// out. It sets Folders and Requests on the loaded objects themselves, and each load makes
        /// new objects.
        /// </summary>
        private static List<FolderMetadata> GetFolderTree(StoredCollection collection, Guid? parentId) =>
            collection.Folders
                .Where(folder => folder.ParentId == parentId)
                .Select(folder =>
                {
                    folder.Folders = GetFolderTree(collection, folder.Id);
                    folder.Requests = GetRequestsIn(collection, folder.Id);
                    return folder;
                })
                .ToList();

        private static List<RequestMetadata> GetRequestsIn(StoredCollection collection, Guid? parentId) =>
            collection.Requests.Where(request => request.ParentId == parentId).Cast<RequestMetadata>().ToList();

        /// <summary>
        /// Copies the seven shared fields. A field added to ComposerCollectionMetadata must also be
        /// added here, or both collection views drop it.
        /// </summary>
        private static T CopyCollection<T>(ComposerCollectionMetadata collection) where T : ComposerCollectionMetadata, new() =>
            new T
            {
                Id = collection.Id,
                Name = collection.Name,
                Description = collection.Description,
                IsShared = collection.IsShared,
                UsersWithAccess = collection.UsersWithAccess,
                Owner = collection.Owner,
                CurrentUserEmail = collection.CurrentUserEmail
            };

        /// <summary>
        /// A collection file: the collection, all its folders and all its requests, each listed
        /// once with its parentId (null at the top level).
        /// </summary>
        private class StoredCollection : ComposerCollectionMetadata
        {
            /// <summary>
            /// The initializers give an empty list when the deserializer does not set the property,
            /// and LoadCollections loops over these lists without a null check.
            /// </summary>
            [JsonProperty(PropertyName = "folders")]
            public List<FolderMetadata> Folders { get; set; } = new List<FolderMetadata>();

            [JsonProperty(PropertyName = "requests")]
            public List<StoredRequest> Requests { get; set; } = new List<StoredRequest>();
        }

        /// <summary>
        /// A request as the file holds it, its ComposerRequest under "data".
        /// </summary>
        private class StoredRequest : RequestMetadata
        {
            /// <summary>
            /// Kept apart from Data. LoadCollections copies it into Data and replaces null with an
            /// empty request.
            /// </summary>
            [JsonProperty(PropertyName = "data")]
            public ComposerRequest StoredData { get; set; }
        }
    }
}
