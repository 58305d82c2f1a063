/*
 * Adds a pipeline branch that runs ShutdownMiddleware only for requests already flagged by
 * RequestShutdown, so earlier middleware must set the flag.
 */
using Fiddler.WebUi.Middlewares;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Fiddler.WebUi.Extensions
{
    internal static class IApplicationBuilderExtensions
    {
        public static IApplicationBuilder UseShutdownRequestHandler(this IApplicationBuilder appBuilder)
        {
            return appBuilder.UseWhen(
                context => context.IsShutdownRequested(),
                app => app.UseMiddleware<ShutdownMiddleware>());
        }
    }
}
