/*
 * Describes a composer request for the UI, extending FolderMetadata with URL and HTTP verb, both
 * serialized under camel-case keys. The backend constructor copies identity, hierarchy, text,
 * concurrency token and timestamps from a ComposerCollectionRequest and keeps that object in
 * BackendRequest.
 */
using FiddlerBackend.Contracts;
using FiddlerBackendSDK.ComposerCollections.Client;
using FiddlerBackendSDK.ConcurrencyHandling;
using MessagePack;
using Newtonsoft.Json;
using System;

namespace Fiddler.WebUi.Models.Composer
{
    [MessagePackObject]
    public class RequestMetadata : FolderMetadata
    {
        public RequestMetadata()
        {

        }

        public RequestMetadata(Guid id, string name)
            : base(id, name)
        {

        }

        /// <summary>
        /// Account and ownership data go to the FolderMetadata base constructor before the request
        /// fields are copied; collectionId comes from the caller rather than from the request, and
        /// Verb is taken from HttpMethod.
        /// </summary>
        public RequestMetadata(ComposerCollectionRequest backendRequest, UserAccountDTO backendAccount, Guid collectionId, string ownerEmail, string currentUserEmail)
            : base(backendAccount, ownerEmail, currentUserEmail)
        {
            Id = backendRequest.Id;
            ParentId = backendRequest.ParentId;
            CollectionId = collectionId;
            Name = backendRequest.Name;
            Description = backendRequest.Description;
            Url = backendRequest.Url;
            Verb = backendRequest.HttpMethod;
            ConcurrencyToken = backendRequest.ConcurrencyToken;
            BackendRequest = backendRequest;
            CreatedAt = backendRequest.CreatedAt;
            ModifiedAt = backendRequest.ModifiedAt;
        }

        [JsonProperty(PropertyName = "url")]
        [Key("url")]
        public string Url { get; set; }

        [JsonProperty(PropertyName = "verb")]
        [Key("verb")]
        public string Verb { get; set; }

        /// <summary>
        /// Data and BackendRequest are skipped by all three serializers, so they stay out of
        /// serialized output.
        /// </summary>
        [JsonIgnore, System.Text.Json.Serialization.JsonIgnore, IgnoreMember]
        public ComposerRequest Data { get; set; }

        [JsonIgnore, System.Text.Json.Serialization.JsonIgnore, IgnoreMember]
        public ComposerCollectionRequest BackendRequest { get; set; }
    }
}
