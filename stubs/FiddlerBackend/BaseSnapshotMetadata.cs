// Stand-in for the outside cloud client: the description of a shared sessions snapshot.

using System;
using System.Collections.Generic;
using FiddlerBackend.Contracts;
using FiddlerBackendSDK.ConcurrencyHandling;

namespace FiddlerBackendSDK.Snapshot.Client
{
    public class BaseSnapshotMetadata
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The owner's e-mail.
        /// </summary>
        public string Owner { get; set; }

        public List<BaseUserDTO> SharedWith { get; set; } = new List<BaseUserDTO>();

        public ConcurrencyToken ConcurrencyToken { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime ModifiedAt { get; set; }
    }
}
