using System;
using System.Collections.Generic;
using System.Linq;
using FiddlerBackend.Contracts;
using Fiddler.WebUi.Models.Autoresponder;
using MessagePack;
using Newtonsoft.Json;

namespace Fiddler.WebUi.Models.Composer
{
    /// <summary>
    /// A folder of a composer collection. In a tree, Folders and Requests hold its children; in a
    /// flat list they stay null. A folder of auto-responder rules lists them in Rules.
    /// </summary>
    [MessagePackObject]
    public class FolderMetadata : SharableItemBase
    {
        public FolderMetadata()
        {

        }

        public FolderMetadata(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        /// <summary>
        /// The owner and the signed-in user are kept as given; the account is not kept.
        /// </summary>
        public FolderMetadata(UserAccountDTO backendAccount, string ownerEmail, string currentUserEmail)
        {
            Owner = ownerEmail;
            CurrentUserEmail = currentUserEmail;
        }

        public FolderMetadata(string name, string description, IEnumerable<AutoresponderMetadata> rules)
        {
            Name = name;
            Description = description;
            Rules = rules.ToList();
        }

        /// <summary>
        /// The folder that holds this item; null at the collection's top level.
        /// </summary>
        [JsonProperty(PropertyName = "parentId")]
        [Key("parentId")]
        public Guid? ParentId { get; set; }

        [JsonProperty(PropertyName = "collectionId")]
        [Key("collectionId")]
        public Guid CollectionId { get; set; }

        [JsonProperty(PropertyName = "folders")]
        [Key("folders")]
        public List<FolderMetadata> Folders { get; set; }

        [JsonProperty(PropertyName = "requests")]
        [Key("requests")]
        public List<RequestMetadata> Requests { get; set; }

        [JsonProperty(PropertyName = "rules")]
        [Key("rules")]
        public List<AutoresponderMetadata> Rules { get; set; }
    }
}
