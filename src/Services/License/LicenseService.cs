/*
 * Fills license objects from the backend with quota usage and benefit lists, and builds the plan
 * cards for the free, trial and pro plans. Initialize starts a background loop that reads the
 * backend license stream, fills in quotas and benefits for each license, then dispatches it to the
 * store; ResetState cancels that loop. Plan limits come from GetQuotasByPlanName, which maps a
 * backend plan's quota types to their maximums. Current usage comes from the backend plus local
 * counts of saved snapshots and enabled AutoResponder rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Fiddler.WebUi.Models.Accounts;
using Fiddler.WebUi.Models.License;
using Fiddler.WebUi.Services.Backend;
using Fiddler.WebUi.Services.Sessions.SessionData;
using Fiddler.WebUi.Services.AutoResponder;

namespace Fiddler.WebUi.Services.License
{
    public class LicenseService
    {
        private readonly BackendService backendService;
        private readonly AutoResponderService autoResponderService;
        /// <summary>
        /// Created by Initialize and cancelled and cleared by ResetState; null means no loop has
        /// been started or it has been stopped.
        /// </summary>
        private CancellationTokenSource tasksCanceller;
        private readonly Store.FiddlerStore store;
        private readonly SessionDataService sessionDataService;

        public LicenseService(BackendService backendService, AutoResponderService autoResponderService, SessionDataService sessionDataService, Store.FiddlerStore store)
        {
            this.backendService = backendService;
            this.autoResponderService = autoResponderService;
            this.sessionDataService = sessionDataService;
            this.store = store;
        }

        public void Initialize()
        {
            // Calling Initialize again without ResetState replaces this source, and the earlier
            // loop keeps its own token and keeps running.
            tasksCanceller = new CancellationTokenSource();

            // StartNew with an async lambda yields a Task<Task> that is discarded, so exceptions
            // from the loop are not observed here; LongRunning covers only the part before the
            // first await.
            var _ = Task.Factory.StartNew(async () =>
            {
                // WithCancellation hands the token to the stream's enumerator, which is how
                // ResetState's cancellation reaches this loop.
                await foreach (var license in backendService.LicensesStream.WithCancellation(tasksCanceller.Token))
                {
                    // Quotas and benefits are attached to the license before it is dispatched, so
                    // the store receives it already filled in; an exception here ends the loop.
                    await SetQuotasAndBenefits(license);

                    store.Dispatch(new Store.Actions.SetLicenseStateAction(license));
                }
            }, tasksCanceller.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public void ResetState()
        {
            // The null check lets ResetState be called before Initialize or more than once.
            if (tasksCanceller != null)
            {
                tasksCanceller.Cancel();
                tasksCanceller = null;
            }
        }

        public async Task SetQuotasAndBenefits(LicenseInfo license)
        {
            // A license without a current plan is left untouched, and no backend calls are made.
            if(license == null || license.CurrentLicense == null)
            {
                return;
            }

            // Three backend round trips in sequence: usage for the current plan, then limits for
            // the free and pro plans, each through its own GetPlans call.
            var quotaUsage = await backendService.GetQuotasForCurrentPlan();
            var freePlanDetails = await GetQuotasByPlanName("free");
            var proPlanDetails = await GetQuotasByPlanName("pro");

            // Each Quota gets the used count (null treated as 0) and the allowed maximum. The
            // first three also get an HTML upgrade hint when the plan name is exactly "Free".
            // Except for Shared Sessions, an Allowed of 0 or less becomes
            // Quota.InfiniteQuotaValue; Shared Sessions passes Allowed through unchanged. In the
            // hint, a pro SharedSnapshots of 50 gives "up to 50", while 0 gives "unlimited".
            license.CurrentLicense.Quotas = new Quota[]
            {
                new Quota("Shared Sessions",
                    quotaUsage.SharedSnapshots.Value ?? 0,
                    quotaUsage.SharedSnapshots.Allowed,
                    license.CurrentLicense.Name == "Free" ? $"<strong>Free</strong> plan allows up to <strong>{freePlanDetails["SharedSnapshots"]}</strong> shared sessions.<br />Upgrade to <strong>PRO</strong> to share <strong>{(proPlanDetails["SharedSnapshots"] > 0 ? "up to " + proPlanDetails["SharedSnapshots"] : "unlimited")}</strong> sessions." : null),

                new Quota("Shared Requests",
                    quotaUsage.SharedComposerRequests.Value ?? 0,
                    quotaUsage.SharedComposerRequests.Allowed > 0 ?
                        quotaUsage.SharedComposerRequests.Allowed : Quota.InfiniteQuotaValue,
                    license.CurrentLicense.Name == "Free" ? $"<strong>Free</strong> plan allows up to <strong>{freePlanDetails["SharedComposerRequests"]}</strong> shared requests.<br />Upgrade to <strong>PRO</strong> to share <strong>{(proPlanDetails["SharedComposerRequests"] > 0 ? "up to " + proPlanDetails["SharedComposerRequests"] : "unlimited")}</strong> requests." : null),

                new Quota("SharedRuleSets",
                    quotaUsage.SharedRuleSets.Value ?? 0,
                    quotaUsage.SharedRuleSets.Allowed > 0 ?
                        quotaUsage.SharedRuleSets.Allowed : Quota.InfiniteQuotaValue,
                    license.CurrentLicense.Name == "Free" ? $"<strong>Free</strong> plan allows up to <strong>{freePlanDetails["SharedRuleSets"]}</strong> shared rulesets.<br />Upgrade to <strong>PRO</strong> to share <strong>{(proPlanDetails["SharedRuleSets"] > 0 ? "up to " + proPlanDetails["SharedRuleSets"] : "unlimited")}</strong> rulesets." : null),

                new Quota("SnapshotSharedWithUsers",
                    quotaUsage.SnapshotSharedWithUsers.Value ?? 0,
                    quotaUsage.SnapshotSharedWithUsers.Allowed > 0 ?
                        quotaUsage.SnapshotSharedWithUsers.Allowed : Quota.InfiniteQuotaValue),
                new Quota("LocalSnapshots",
                    quotaUsage.LocalSnapshots.Value ?? 0,
                    quotaUsage.LocalSnapshots.Allowed > 0 ?
                        quotaUsage.LocalSnapshots.Allowed : Quota.InfiniteQuotaValue),
                new Quota("RuleSetSharedWithUsers",
                    quotaUsage.RuleSetSharedWithUsers.Value ?? 0,
                    quotaUsage.RuleSetSharedWithUsers.Allowed > 0 ?
                        quotaUsage.RuleSetSharedWithUsers.Allowed : Quota.InfiniteQuotaValue),
                new Quota("LocalAutoResponderRules",
                    quotaUsage.LocalAutoResponderRules.Value ?? 0,
                    quotaUsage.LocalAutoResponderRules.Allowed > 0 ?
                        quotaUsage.LocalAutoResponderRules.Allowed : Quota.InfiniteQuotaValue),
            };

            // The comparison is case-sensitive: any name other than exactly "Free" gets the pro
            // benefit list.
            license.CurrentLicense.Benefits = (license.CurrentLicense.Name == "Free") ? GetFreeBenefits(freePlanDetails, proPlanDetails) : GetProBenefits(proPlanDetails);
        }

        /// <summary>
        /// The third Benefit argument is true when local usage exceeds the free limit, e.g. 6 saved
        /// snapshots against a limit of 5; sitting exactly at the limit leaves it false.
        /// </summary>
        private IEnumerable<Benefit> GetFreeBenefits(Dictionary<string, long> freePlanDetails, Dictionary<string, long> proPlanDetails)
        {
            return new Benefit[]
            {
                new Benefit("Traffic Capture and Inspection", null, false, "check", "text-success"),
                new Benefit("Request Composer", null, false, "check", "text-success"),
                new Benefit($"Up to <strong>{freePlanDetails["LocalSnapshots"]}</strong> saved sessions",
                    $"<strong>Free</strong> plan allows up to <strong>{freePlanDetails["LocalSnapshots"]}</strong> saved sessions.<br />Upgrade to <strong>PRO</strong> to save <strong>unlimited</strong> sessions.",
                    sessionDataService.GetLocalSnapshotsCount() > freePlanDetails["LocalSnapshots"], "check", "text-success"),
                new Benefit($"Up to <strong>{freePlanDetails["LocalAutoResponderRules"]}</strong> enabled AutoResponder rules",
                    $"<strong>Free</strong> plan allows up to <strong>{freePlanDetails["LocalAutoResponderRules"]}</strong> enabled AutoResponder rules at a time.<br />Upgrade to <strong>PRO</strong> to enable <strong>unlimited</strong> AutoResponder rules.",
                    autoResponderService.CountEnabledRules() > freePlanDetails["LocalAutoResponderRules"], "check", "text-success"),
            };
        }

        /// <summary>
        /// Every entry is static text with the third argument false.
        /// </summary>
        private IEnumerable<Benefit> GetProBenefits(Dictionary<string, long> proPlanDetails)
        {
            return new Benefit[]
            {
                new Benefit("Traffic Capture and Inspection", null, false, "check", "text-success"),
                new Benefit("Request Composer", null, false, "check", "text-success"),
                new Benefit("<strong>Unlimited</strong> saved sessions", null, false, "check", "text-success"),
                new Benefit("<strong>Unlimited</strong> enabled AutoResponder rules", null, false, "check", "text-success"),
                new Benefit("Email support", null, false, "check", "text-success"),
            };
        }

        /// <summary>
        /// Builds the Free plan card regardless of the user's current license, pairing each free
        /// limit with present usage so the caller can show which limits are already exceeded.
        /// </summary>
        public async Task<Fiddler.WebUi.Models.License.License> GetFreePlanDetails()
        {
            var license = new Fiddler.WebUi.Models.License.License()
            {
                Name = "Free",
                DisplayName = "Free",
            };

            // Four awaits in sequence; each of the two limit lookups fetches the full plan list
            // again.
            var freePlanDetails = await GetQuotasByPlanName("free");
            var proPlanDetails = await GetQuotasByPlanName("pro");
            var quotaUsage = await backendService.GetQuotasForCurrentPlan();
            var enabledRules = autoResponderService.CountEnabledRules();
            var localSessionsCount = sessionDataService.GetLocalSnapshotsCount();

            // Backend usage is read null-safely: if quotaUsage is null the text shows 0, and the
            // lifted comparison null > limit is false, so the entry is not flagged. Local counts
            // compare directly, e.g. 3 enabled rules against a limit of 2 flags that entry.
            license.Benefits = new[]
            {
                new Benefit($"Save up to <strong>{freePlanDetails["LocalSnapshots"]}</strong> sessions",
                    $"{localSessionsCount} sessions saved",
                    (localSessionsCount > freePlanDetails["LocalSnapshots"]),
                    "times", "text-error"),

                new Benefit($"Have up to <strong>{freePlanDetails["LocalAutoResponderRules"]}</strong> enabled AutoResponder rules",
                    $"{enabledRules} AutoResponder rules enabled",
                    (enabledRules > freePlanDetails["LocalAutoResponderRules"]),
                    "times", "text-error"),

                    new Benefit($"Share up to <strong>{freePlanDetails["SharedSnapshots"]}</strong> sessions",
                    $"{quotaUsage?.SharedSnapshots.Value ?? 0} sessions shared",
                    (quotaUsage?.SharedSnapshots.Value > freePlanDetails["SharedSnapshots"]),
                    "times", "text-error"),

                    new Benefit($"Share <strong>{freePlanDetails["SharedComposerRequests"]}</strong> requests",
                    $"{quotaUsage?.SharedComposerRequests.Value ?? 0} shared requests",
                    (quotaUsage?.SharedComposerRequests.Value > freePlanDetails["SharedComposerRequests"]),
                    "times", "text-error"),

                    new Benefit($"Share up to <strong>{freePlanDetails["SharedRuleSets"]}</strong> AutoResponder rulesets",
                    $"{quotaUsage?.SharedRuleSets.Value ?? 0} shared rulesets",
                    (quotaUsage?.SharedRuleSets.Value > freePlanDetails["SharedRuleSets"]),
                    "times", "text-error"),
            };
            return license;
        }

        /// <summary>
        /// Returns a card with a single benefit whose 30-day length is literal text, not a value
        /// taken from the trial plan.
        /// </summary>
        public async Task<Fiddler.WebUi.Models.License.License> GetTrialPlanDetails()
        {
            var license = new Fiddler.WebUi.Models.License.License()
            {
                Name = "PRO",
                DisplayName = "Pro (Trial)",
            };

            var proPlanDetails = await GetQuotasByPlanName("trial");

            license.Benefits = new[]
            {
                new Benefit("Try all benefits of the <strong>PRO</strong> plan for <strong>FREE</strong> for <strong>30</strong> days", "No credit card required!", false, "check", "text-success")
            };

            return license;
        }

        public async Task<Fiddler.WebUi.Models.License.License> GetProPlanDetails()
        {
            // The price is a constant; this method never reads it from the backend.
            const decimal defaultPrice = 10;
            var license = new Fiddler.WebUi.Models.License.License()
            {
                Name = "PRO",
                DisplayName = "Pro",
                Price = defaultPrice,
            };

            var proPlanDetails = await GetQuotasByPlanName("pro");

            // Limits above 0 render as " up to N" with a leading space inside the strong tag, e.g.
            // 100 gives " up to 100"; 0 or a negative value renders as "unlimited".
            license.Benefits = new[]
            {
                new Benefit("Traffic Capture and Inspection", null, false, "check", "text-success"),
                new Benefit("Request Composer", null, false, "check", "text-success"),
                new Benefit("Save <strong>unlimited</strong> number of sessions", null, false, "check", "text-success"),
                new Benefit("Have <strong>unlimited</strong> enabled AutoResponder rules", null, false, "check", "text-success"),
                new Benefit($"Share <strong>{(proPlanDetails["SharedSnapshots"] > 0 ? " up to " + proPlanDetails["SharedSnapshots"] : "unlimited")}</strong> sessions", null, false, "check", "text-success"),
                new Benefit($"Share <strong>{(proPlanDetails["SharedComposerRequests"] > 0 ? " up to " + proPlanDetails["SharedComposerRequests"] : "unlimited")}</strong> requests", null, false, "check", "text-success"),
                new Benefit($"Share <strong>{(proPlanDetails["SharedRuleSets"] > 0 ? " up to " + proPlanDetails["SharedRuleSets"] : "unlimited")}</strong> rulesets", null, false, "check", "text-success"),
                new Benefit("Email support", null, false, "check", "text-success")
            };

            return license;
        }

        /// <summary>
        /// Only forwards to the backend; no local state changes here.
        /// </summary>
        public async Task StartTrial()
        {
            await backendService.StartTrial();
        }

        /// <summary>
        /// Fetches every plan on each call and projects the named plan's quotas into a Type-to-Max
        /// dictionary. ToDictionary throws ArgumentException if two quotas share a Type, and
        /// callers index the result directly, so an absent quota type throws KeyNotFoundException.
        /// </summary>
        private async Task<Dictionary<string, long>> GetQuotasByPlanName(string name)
        {
            var plans = await backendService.GetPlans();
            return plans[name].ToDictionary(q => q.Type, q => q.Max);
        }
    }
}
