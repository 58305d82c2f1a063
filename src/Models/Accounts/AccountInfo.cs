/*
 * Reduced account model for the UI, serialized under camel-case keys for both Newtonsoft JSON and
 * MessagePack.
 */
using FiddlerBackend.Contracts;
using MessagePack;
using Newtonsoft.Json;

namespace Fiddler.WebUi.Models.Accounts
{
    /// <summary>
    /// Minimized info about an account
    /// </summary>
    [MessagePackObject]
    public class AccountInfo : SharableItemBase
    {
        /// <summary>
        /// Empty instance for deserializers and callers that fill properties themselves.
        /// </summary>
        public AccountInfo()
        {

        }

        /// <summary>
        /// Copies plan name, product and Id from the backend account; Id is inherited from
        /// SharableItemBase.
        /// </summary>
        public AccountInfo(AccountDTO account)
        {
            LicensePlanName = account.LicensePlanName;
            Product = account.Product;
            Id = account.Id;
        }

        [JsonProperty(PropertyName = "licensePlanName")]
        [Key("licensePlanName")]
        public string LicensePlanName { get; set; }

        [JsonProperty(PropertyName = "product")]
        [Key("product")]
        public FiddlerProduct Product { get; set; }
    }
}
