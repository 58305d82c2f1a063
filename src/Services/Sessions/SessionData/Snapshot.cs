/*
 * Metadata for a saved set of sessions. One constructor serves local snapshots and another serves
 * shared snapshots described by the backend.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fiddler.WebUi.Models;
using FiddlerBackendSDK.Snapshot.Client;

namespace Fiddler.WebUi.Services.Sessions.SessionData
{
    public class Snapshot : SharableItemBase
    {
        public Snapshot()
        {
        }

        public Snapshot(string name, Guid? id = null, bool isShared = false)
        {
            // Without an id a new GUID is created, so each call gives a distinct snapshot.
            Id = id ?? Guid.NewGuid();
            Name = name;
            IsShared = isShared;
        }

        public Snapshot(BaseSnapshotMetadata backendSnapshot, string currentUserEmail)
        {
            // Example: owner A shared with B and C gives users B and C when viewed by A, and A and
            // C when viewed by B.
            var users = new List<string> { backendSnapshot.Owner };
            users.AddRange(backendSnapshot.SharedWith.Select(u => u.Email));
            users = users.Where(e => e != currentUserEmail).ToList();
            Name = backendSnapshot.Name;
            IsShared = true;
            Id = backendSnapshot.Id;
            UsersWithAccess = users;
            Owner = backendSnapshot.Owner;
            CurrentUserEmail = currentUserEmail;
            ConcurrencyToken = backendSnapshot.ConcurrencyToken;
            CreatedAt = backendSnapshot.CreatedAt;
            ModifiedAt = backendSnapshot.ModifiedAt;
        }

        public Snapshot ShallowCopy()
        {
            // Reference members such as UsersWithAccess are shared between the copy and the
            // original.
            return (Snapshot)MemberwiseClone();
        }
    }
}
