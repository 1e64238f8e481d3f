/*
 * Authenticates a request from the JWT forwarded in the X-JWT-Assertion header, reading its claims
 * and resolving the user through IWSO2Service; a request without that header gives null.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using GALREVAN.Framework.ApiUtils.Authentication;
using GALREVAN.Framework.Business;

namespace GALREVAN.Identity.WSO2IS.Business.Authentication
{
    public class WSO2APIMAuthenticationProvider : IAuthenticationProvider
    {
        /// <summary>
        /// When set, this process-wide value replaces the token's application-code claim on every
        /// request; the tests reset it to null after each run.
        /// </summary>
        public static string APPCODE_FIXED;
        private readonly IWSO2Service _wso2Service;

        public WSO2APIMAuthenticationProvider(IWSO2Service wso2Service)
        {
            _wso2Service = wso2Service;
        }

        public async Task<RequestUser> AuthenticateAsync(HttpRequest request)
        {
            if (!request.Headers.TryGetValue("X-JWT-Assertion", out var jwtToken))
            {
                return null;
            }

            var claims = WSO2Claims.FromJwt(jwtToken);
            return await _wso2Service.GetUserInfo(claims.UserName, APPCODE_FIXED ?? claims.ApplicationCode, request.Headers["X-ApplicationId"]);
        }
    }
}
