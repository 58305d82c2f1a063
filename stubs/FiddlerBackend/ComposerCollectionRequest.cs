// Stand-in for the outside cloud client: a stored request of a composer collection.

using System;
using FiddlerBackendSDK.ConcurrencyHandling;

namespace FiddlerBackendSDK.ComposerCollections.Client
{
    public class ComposerCollectionRequest
    {
        public Guid Id { get; set; }

        /// <summary>
        /// The folder that holds the request; null at the collection's top level.
        /// </summary>
        public Guid? ParentId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Url { get; set; }

        public string HttpMethod { get; set; }

        public ConcurrencyToken ConcurrencyToken { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime ModifiedAt { get; set; }
    }
}
