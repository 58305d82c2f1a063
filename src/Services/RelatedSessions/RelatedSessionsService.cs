/*
 * Finds sessions related to a given session within one session source: the request that led to it,
 * the requests it led to, where its redirect ended up, and repeats of the same request. Each
 * method looks the given session up by id and works out what to match on: its URL, its Referer
 * header or its redirect target. It then passes a predicate to SessionDataService, which scans the
 * source. Relations follow capture order by id. A missing start session gives null or an empty
 * list.
 */
using System;
using System.Collections.Generic;
using Fiddler.WebUi.Extensions;
using Fiddler.WebUi.Models.Sessions;
using Fiddler.WebUi.Services.Sessions.SessionData;

namespace Fiddler.WebUi.Services.RelatedSessions
{
    public class RelatedSessionsService
    {
        private readonly SessionDataService sessionDataService;

        public RelatedSessionsService(SessionDataService sessionDataService)
        {
            this.sessionDataService = sessionDataService;
        }

        public SessionListItem GetParentRequest(Guid sessionsSourceId, int childSessionId)
        {
            // The Referer header and URL are captured once here, so the predicate compares every
            // candidate against the same values.
            var childSession = sessionDataService.GetSessionById(sessionsSourceId, childSessionId)?.CoreSession;
            if (childSession == null)
            {
                return null;
            }

            var childSessionReferrerUrl = childSession.oRequest["Referer"];
            var childSessionUrl = childSession.fullUrl;

            // Among the earlier sessions that match, the one GetLastSessionBy picks is returned,
            // or null when none matches.
            return this.sessionDataService.GetLastSessionBy(
                sessionsSourceId,
                (displaySession) =>
                {
                    // Only sessions captured before the child, with a lower id, can be its parent.
                    if (childSessionId <= displaySession.Id)
                    {
                        return false;
                    }

                    if (displaySession?.CoreSession?.oRequest == null)
                    {
                        return false;
                    }

                    // this session content is what initiated the request for the specified child session (referer is the parent)
                    if (Utilities.UrlsEquals(displaySession.CoreSession.fullUrl, childSessionReferrerUrl))
                    {
                        return true;
                    }

                    // this session is a redirect for the specified child request (location is the parent)
                    var displaySessionRedirectTargetURL = displaySession.CoreSession.GetRedirectTargetURL();
                    if (!string.IsNullOrEmpty(displaySessionRedirectTargetURL) &&
                        Utilities.UrlsEquals(displaySessionRedirectTargetURL.TrimAfter('#'), childSessionUrl))
                    {
                        return true;
                    }

                    return false;
                });
        }

        public IEnumerable<SessionListItem> GetChildRequests(Guid sessionsSourceId, int parentSessionId)
        {
            var parentSession = sessionDataService.GetSessionById(sessionsSourceId, parentSessionId)?.CoreSession;
            if (parentSession == null)
            {
                return Array.Empty<SessionListItem>();
            }

            var parentSessionFullUrl = parentSession.fullUrl;
            // If the parent is a redirect, children are matched by its target instead of by
            // Referer; see GetIsChildFunc.
            string parentSessionRedirectTarget = getRedirectTarget(parentSession);

            return this.sessionDataService.GetSessionsBy(
                sessionsSourceId,
                GetIsChildFunc(parentSessionId, parentSessionRedirectTarget, parentSessionFullUrl));
        }

        public SessionListItem GetRedirectedSession(Guid sessionsSourceId, int parentSessionId)
        {
            var parentSession = sessionDataService.GetSessionById(sessionsSourceId, parentSessionId);
            if (parentSession == null)
            {
                return null;
            }

            var redirectTarget = getRedirectTarget(parentSession.CoreSession);
            // A session that is not a redirect, or has no target, is its own final destination, so
            // the parent itself is returned.
            if (string.IsNullOrWhiteSpace(redirectTarget))
            {
                return parentSession;
            }

            // No parent URL is passed, so only a later session whose URL equals the redirect
            // target counts. If none was captured, the parent is returned as the end of the chain.
            var childSession = sessionDataService.GetLastSessionBy(
                sessionsSourceId,
                GetIsChildFunc(parentSessionId, redirectTarget));

            return childSession ?? parentSession;
        }

        /// <summary>
        /// Returns an empty string unless the status code is a redirect. For a redirect it returns
        /// the target URL, with TrimAfter applied at '#' when the target is non-empty. Callers
        /// treat a null or empty result as no redirect.
        /// </summary>
        private string getRedirectTarget(Session parentSession)
        {
            var parentSessionRedirectTarget = string.Empty;

            if (Utilities.IsRedirectStatus(parentSession.responseCode))
            {
                parentSessionRedirectTarget = parentSession.GetRedirectTargetURL();
                if (!string.IsNullOrEmpty(parentSessionRedirectTarget))
                {
                    parentSessionRedirectTarget = Utilities.TrimAfter(parentSessionRedirectTarget, '#');
                }
            }

            return parentSessionRedirectTarget;
        }

        private Func<SessionListItem, bool> GetIsChildFunc(
            int parentSessionId,
            string redirectTarget,
            string parentSessionFullUrl = null)
        {
            return (displaySession) =>
            {
                // Children must come after the parent in capture order.
                if (displaySession.Id <= parentSessionId)
                {
                    return false;
                }

                // Candidates without request headers are never counted as children.
                if (displaySession?.CoreSession?.oRequest?.headers == null)
                {
                    return false;
                }

                // A non-empty redirect target decides alone: a later session matches only by URL,
                // and the Referer check is not tried even when the URL differs. Example: parent 5
                // redirects to T. Session 8 with URL T matches, but session 9, whose Referer is
                // the parent's URL, does not.
                if (!string.IsNullOrEmpty(redirectTarget))
                {
                    if (Utilities.UrlsEquals(displaySession.CoreSession.fullUrl, redirectTarget))
                    {
                        return true;
                    }
                }
                else if (parentSessionFullUrl != null &&
                         displaySession.CoreSession.oRequest.headers.ExistsAndEquals(
                             "Referer",
                             parentSessionFullUrl,
                             true))
                {
                    return true;
                }

                return false;
            };
        }

        public IEnumerable<SessionListItem> GetDuplicateRequests(Guid sessionsSourceId, int sourceRequestId)
        {
            var sourceSession = sessionDataService.GetSessionById(sessionsSourceId, sourceRequestId)?.CoreSession;
            if (sourceSession == null)
            {
                return Array.Empty<SessionListItem>();
            }

            // The key is the method followed directly by the URL. Each candidate builds its key
            // the same way before the two keys are compared.
            var sourceSessionMethodAndUrl = sourceSession.RequestMethod + sourceSession.fullUrl;

            return this.sessionDataService.GetSessionsBy(
                sessionsSourceId,
                (displaySession) =>
                {
                    // Only the source session itself is excluded; duplicates may come before or
                    // after it.
                    if (displaySession.Id == sourceRequestId)
                    {
                        return false;
                    }

                    if (displaySession?.CoreSession == null || !Utilities.HasHeaders(displaySession.CoreSession.oRequest))
                    {
                        return false;
                    }

                    if (Utilities.UrlsEquals(sourceSessionMethodAndUrl,
                        displaySession.CoreSession.RequestMethod + displaySession.CoreSession.fullUrl))
                    {
                        return true;
                    }

                    return false;
                });
        }
    }
}
