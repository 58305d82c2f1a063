/*
 * Defines MessagePack-serializable license data: License describes a plan with its quotas,
 * benefits and optional price and expiry, and LicenseInfo wraps the current License together with
 * free-access and purchase flags.
 */
using System;
using System.Collections.Generic;
using Fiddler.WebUi.Models.Accounts;
using MessagePack;

namespace Fiddler.WebUi.Models.License
{
    [MessagePackObject()]
    public class License
    {
        [Key("name")]
        public string Name { get; set; }

        /// <summary>
        /// Nullable, so a plan can carry no expiry value at all; it is serialized as nil in that
        /// case.
        /// </summary>
        [Key("expiresAfter")]
        public int? ExpiresAfter { get; set; }

        [Key("displayName")]
        public string DisplayName { get; set; }

        [Key("quotas")]
        public IEnumerable<Quota> Quotas { get; set; }

        [Key("benefits")]
        public IEnumerable<Benefit> Benefits { get; set; }

        [Key("price")]
        public decimal? Price { get; set; }

        [Key("isManuallyRequested")]
        public bool IsManuallyRequested { get; set; }
    }


    [MessagePackObject()]
    public class LicenseInfo
    {
        [Key("currentLicense")]
        public License CurrentLicense { get; set; }

        [Key("hasFreeAccess")]
        public bool HasFreeAccess { get; set; }

        /// <summary>
        /// Starts at the Unix epoch instead of DateTime.MinValue, so an unset date is still a
        /// defined instant when serialized.
        /// </summary>
        [Key("freeAccessExpirationDate")]
        public DateTime FreeAccessExpirationDate { get; set; } = DateTime.UnixEpoch;

        [Key("freeRemainingDays")]
        public int FreeRemainingDays { get; set; }

        [Key("isTrialAvailable")]
        public bool IsTrialAvailable { get; set; }

        [Key("canPurchasePro")]
        public bool CanPurchasePro { get; set; }

        [Key("hasValidLicense")]
        public bool HasValidLicense { get; set; }

        [Key("isFreeOfferRequested")]
        public bool IsFreeOfferRequested { get; set; }
    }
}
