/*
 * Extension methods that set up WSO2-backed identity services in the DI container. Each method
 * first calls RegisterUserManagementServices. It then binds the WSO2ISConfiguration section and
 * registers IWSO2Service. After that it adds its own set of authentication providers,
 * user-management services or the request helper. Because every method repeats the shared
 * registrations, calling two of them registers duplicates. For a single resolution the DI
 * container returns the last registration, while IEnumerable resolution returns all of them.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.Authentication.WSO2.WSO2Integration;
using GALREVAN.Framework.ApiUtils.Authentication;
using GALREVAN.Framework.ApiUtils.Utils;
using GALREVAN.Identity.Business;
using GALREVAN.Identity.Business.Authentication;
using GALREVAN.Identity.WSO2IS.Business.Authentication;

namespace GALREVAN.Identity.WSO2IS.Business
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Full setup: all three authentication providers plus the WSO2IS role, user, right and
        /// token services.
        /// </summary>
        public static IServiceCollection RegisterWSO2UserManagementServices(this IServiceCollection services, IConfiguration configuration)
        {
            // Basic user management services
            services.RegisterUserManagementServices(configuration);

            // WSO2 configuration
            var wso2Configuration = configuration.GetSection("WSO2ISConfiguration").Get<WSO2ISConfiguration>() ?? new WSO2ISConfiguration();
            // The bound object is registered as one fixed instance, so later configuration changes
            // are not seen. If the section is missing, Get returns null and a default instance
            // with all properties null is used.
            services.AddSingleton(typeof(WSO2ISConfiguration), wso2Configuration);

            // WSO2
            services.AddSingleton<IWSO2Service, WSO2Service>();

            // Authentication services
            services.AddSingleton<IAuthenticationProvider, WSO2APIMAuthenticationProvider>();
            // IAuthenticationProvider gets three registrations here. Consumers taking
            // IEnumerable<IAuthenticationProvider> receive them in this order (APIM, IS, IS JWT),
            // while a single IAuthenticationProvider resolves to the JWT one.
            services.AddSingleton<IAuthenticationProvider, WSO2ISAuthenticationProvider>();
            services.AddSingleton<IAuthenticationProvider, WSO2ISJwtAuthenticationProvider>();

            // User manage services
            services.AddScoped<IUserTokenProvider, WSO2ISUserTokenProvider>();
            // These are scoped, unlike the singleton providers, so each request scope gets its own
            // instances of the services it depends on.
            services.AddScoped<IRoleService, WSO2ISRoleService>();
            services.AddScoped<IUserService, WSO2ISUserService>();
            services.AddScoped<IRightService, WSO2ISRightService>();

            return services;
        }

        /// <summary>
        /// Registers only the APIM provider. fixedAppCode is optional and defaults to null.
        /// </summary>
        public static IServiceCollection RegisterWSO2APIMAuthenticationProvider(this IServiceCollection services, IConfiguration configuration, string fixedAppCode = null)
        {
            // Basic user management services
            services.RegisterUserManagementServices(configuration);

            // Fixed appCode to test application
            if (!string.IsNullOrEmpty(fixedAppCode))
            {
                // This writes a static member, so the value applies process-wide to every
                // WSO2APIMAuthenticationProvider. A null or empty fixedAppCode leaves the current
                // value unchanged.
                WSO2APIMAuthenticationProvider.APPCODE_FIXED = fixedAppCode;
            }

            // WSO2 configuration
            var wso2Configuration = configuration.GetSection("WSO2ISConfiguration").Get<WSO2ISConfiguration>() ?? new WSO2ISConfiguration();
            services.AddSingleton(typeof(WSO2ISConfiguration), wso2Configuration);

            // WSO2
            services.AddSingleton<IWSO2Service, WSO2Service>();

            // Authentication services
            services.AddSingleton<IAuthenticationProvider, WSO2APIMAuthenticationProvider>();

            return services;
        }

        /// <summary>
        /// Same shared setup as the others, with WSO2ISAuthenticationProvider as the only
        /// authentication provider.
        /// </summary>
        public static IServiceCollection RegisterWSO2ISAuthenticationProvider(this IServiceCollection services, IConfiguration configuration)
        {
            // Basic user management services
            services.RegisterUserManagementServices(configuration);

            // WSO2 configuration
            var wso2Configuration = configuration.GetSection("WSO2ISConfiguration").Get<WSO2ISConfiguration>() ?? new WSO2ISConfiguration();
            services.AddSingleton(typeof(WSO2ISConfiguration), wso2Configuration);

            // WSO2
            services.AddSingleton<IWSO2Service, WSO2Service>();

            // Authentication services
            services.AddSingleton<IAuthenticationProvider, WSO2ISAuthenticationProvider>();

            return services;
        }

        /// <summary>
        /// WSO2HttpRequestHelper is a singleton, but it reads per-request headers through
        /// IHttpContextAccessor at call time. That accessor must therefore be resolvable from the
        /// container.
        /// </summary>
        public static IServiceCollection RegisterWSO2APIMHttpRequestHelper(this IServiceCollection services, IConfiguration configuration)
        {
            // Basic user management services
            services.RegisterUserManagementServices(configuration);

            // WSO2 configuration
            var wso2Configuration = configuration.GetSection("WSO2ISConfiguration").Get<WSO2ISConfiguration>() ?? new WSO2ISConfiguration();
            services.AddSingleton(typeof(WSO2ISConfiguration), wso2Configuration);

            // WSO2
            services.AddSingleton<IWSO2Service, WSO2Service>();

            // Http Request Helper
            services.AddSingleton<IHttpRequestHelper, WSO2HttpRequestHelper>();


            return services;
        }
    }
}
