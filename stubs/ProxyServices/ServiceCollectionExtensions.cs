// Stand-in for the capture engine's service registrations: the certificate provider, and two
// registrations that add nothing here (the program registers its own proxy manager).

using Microsoft.Extensions.DependencyInjection;

namespace Fiddler.ProxyServices.Extensions
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Registers <see cref="CertificateProvider"/> as the single <see cref="ICertificateProvider5"/>.
        /// </summary>
        public static IServiceCollection AddCertificateProvider(this IServiceCollection services)
        {
            services.AddSingleton<ICertificateProvider5, CertificateProvider>();
            return services;
        }

        public static IServiceCollection AddFiddlerProxyManager(this IServiceCollection services)
        {
            return services;
        }

        public static IServiceCollection AddProxyServices(this IServiceCollection services)
        {
            return services;
        }
    }
}
