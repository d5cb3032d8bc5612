using Microsoft.Extensions.DependencyInjection;
using IXVIRO.Common.Services;

namespace IXVIRO.Common.Extensions
{
    /// <summary>
    /// Extension methods for configuring and registering services in the IXVIRO.Common assembly.
    /// </summary>
    /// <remarks>
    /// This class includes extension methods for registering services with the DI container
    /// in a consistent, reusable manner across all host contexts (Blazor Frontend, AWS Lambda, and WebAPI).
    /// </remarks>
    public static class ServiceExtensions
    {
        /// <summary>
        /// Registers services from IXVIRO.Common to a <see cref="IServiceCollection"/>.
        /// </summary>
        /// <param name="services">The <see cref="IServiceCollection"/> to add services to.</param>
        /// <remarks>
        /// Registered services:
        /// - ISecretsManagerService: Provides access to AWS Secrets Manager secrets
        /// - ILoggingService: Structured logging via ILogger
        /// </remarks>
        public static void AddCommonServices(this IServiceCollection services)
        {
            // Scoped lifetime: each request or scope gets its own instance, so neither service
            // should be resolved from a singleton.
            services.AddScoped<ISecretsManagerService, SecretsManagerService>();
            services.AddScoped<ILoggingService, LoggingService>();
        }
    }
}
