/*
 * Describes the signed-in user for both Json.NET and MessagePack, every property carrying one
 * lower-camel name for both: identity fields, tokens, migration info, onboarding and support
 * flags, license info and a creation time. It derives from FiddlerStateBase of itself. An instance
 * is made either empty, for deserialization, or from a backend user, which fills only the email
 * and the display name.
 */
using System;
using Fiddler.WebUi.Models.License;
using Fiddler.WebUi.Store.States;
using FiddlerBackend.Contracts;
using MessagePack;
using Newtonsoft.Json;

namespace Fiddler.WebUi.Models.Users
{
    [MessagePackObject]
    public class UserProfile : FiddlerStateBase<UserProfile>
    {
        [JsonProperty(PropertyName = "email")]
        [Key("email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "username")]
        [Key("username")]
        public string Username { get; set; }

        [JsonProperty(PropertyName = "name")]
        [Key("name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "picture")]
        [Key("picture")]
        public string Picture { get; set; }

        /// <summary>
        /// Both tokens are serialized like every other property, so any JSON or MessagePack output
        /// of this profile contains them.
        /// </summary>
        [JsonProperty(PropertyName = "accessToken")]
        [Key("accessToken")]
        public string AccessToken { get; set; }

        [JsonProperty(PropertyName = "idToken")]
        [Key("idToken")]
        public string IdToken { get; set; }

        [JsonProperty(PropertyName = "userId")]
        [Key("userId")]
        public string UserId { get; set; }

        [JsonProperty(PropertyName = "userMigrationInfo")]
        [Key("userMigrationInfo")]
        public UserMigrationInfo UserMigrationInfo { get; set; }

        [JsonProperty(PropertyName = "hasAcceptedEula")]
        [Key("hasAcceptedEula")]
        public bool HasAcceptedEula { get; set; }

        [JsonProperty(PropertyName = "isLoginCompleted")]
        [Key("isLoginCompleted")]
        public bool IsLoginCompleted { get; set; }

        [JsonProperty(PropertyName = "requiresPiiConsent")]
        [Key("requiresPiiConsent")]
        public bool RequiresPiiConsent { get; set; }

        [JsonProperty(PropertyName = "hasInitializedTheApp")]
        [Key("hasInitializedTheApp")]
        public bool HasInitializedTheApp { get; set; }

        [JsonProperty(PropertyName = "hasSkippedFreeOffer")]
        [Key("hasSkippedFreeOffer")]
        public bool HasSkippedFreeOffer { get; set; }

        [JsonProperty(PropertyName = "isInOutOfSupportVersion")]
        [Key("isInOutOfSupportVersion")]
        public bool IsInOutOfSupportVersion { get; set; }
        
        [JsonProperty(PropertyName = "licenseInfo")]
        [Key("licenseInfo")]
        public LicenseInfo LicenseInfo { get; set; }

        /// <summary>
        /// An unset creation time therefore reads as DateTime.UnixEpoch rather than
        /// default(DateTime).
        /// </summary>
        [JsonProperty(PropertyName = "createdAt")]
        [Key("createdAt")]
        public DateTime CreatedAt { get; set; } = DateTime.UnixEpoch;

        /// <summary>
        /// Leaves all properties at their defaults so serializers can create the object and fill
        /// it.
        /// </summary>
        public UserProfile() {}

        /// <summary>
        /// Sets only Email and Username; every other property keeps its default, so the flags are
        /// false, the reference properties are null and CreatedAt is the Unix epoch.
        /// </summary>
        public UserProfile(BaseUserDTO backendUser)
        {
            Email = backendUser.Email;

            // The backend Name wins when it has visible text; a null, empty or all-space Name
            // falls back to the backend Username.
            Username = string.IsNullOrWhiteSpace(backendUser.Name) ? backendUser.Username : backendUser.Name;
        }
    }
}
