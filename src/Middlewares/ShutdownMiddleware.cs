using Fiddler.WebUi.Extensions;
using Fiddler.WebUi.Services;
using Microsoft.AspNetCore.Http;
using System.Threading.Tasks;

namespace Fiddler.WebUi.Middlewares
{
    /// <summary>
    /// Checks for a shutdown flag in the request context before closing this service instance
    /// </summary>
    internal class ShutdownMiddleware
    {
        private readonly RequestDelegate next;
        private readonly ShutdownService shutdownService;

        /// <summary>
        /// Both dependencies are supplied by the pipeline when the middleware is built, once for
        /// the application.
        /// </summary>
        public ShutdownMiddleware(RequestDelegate next, ShutdownService shutdownService)
        {
            // Service to enact the shutdown operation
            this.shutdownService = shutdownService;
            this.next = next;
        }

        /// <summary>
        /// The shutdown check runs only after the rest of the pipeline has finished. This lets the
        /// request that set the flag complete its response before the shutdown is asked for.
        /// </summary>
        public async Task Invoke(HttpContext context)
        {
            await next.Invoke(context);
            if (context.IsShutdownRequested())
            {
                shutdownService.RequestShutdown();
            }
        }
    }
}
