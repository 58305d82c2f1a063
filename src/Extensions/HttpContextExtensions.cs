/*
 * Flags a request for shutdown by storing a marker key in its per-request Items, and tests for
 * that key.
 */
using Microsoft.AspNetCore.Http;

namespace Fiddler.WebUi.Extensions
{
    internal static class HttpContextExtensions
    {
        const string ShutdownRequestKey = "ShutdownRequested";

        public static bool IsShutdownRequested(this HttpContext context)
        {
            // Only the key's presence counts; the stored value is null.
            return context.Items.ContainsKey(ShutdownRequestKey);
        }

        public static void RequestShutdown(this HttpContext context)
        {
            // Add rejects a key already present, so a second call on the same request throws.
            context.Items.Add(ShutdownRequestKey, null);
        }
    }
}
