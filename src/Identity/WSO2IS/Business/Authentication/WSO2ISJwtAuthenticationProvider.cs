/*
 * Authenticates a bearer token shaped like a JWT by reading its claims locally, with no call to
 * the identity server, then resolving the user from its username and application code.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using GALREVAN.Framework.ApiUtils.Authentication;
using GALREVAN.Framework.Business;

namespace GALREVAN.Identity.WSO2IS.Business.Authentication
{
    public class WSO2ISJwtAuthenticationProvider : IAuthenticationProvider
    {
        private readonly IWSO2Service _wso2Service;

        public WSO2ISJwtAuthenticationProvider(IWSO2Service wso2Service)
        {
            _wso2Service = wso2Service;
        }

        public async Task<RequestUser> AuthenticateAsync(HttpRequest request)
        {
            var authorization = request.Headers.Authorization.ToString();
            // A token without exactly three dot-separated parts, such as an opaque access token,
            // gives null so another provider can handle it.
            if (!authorization.StartsWith("Bearer ") || authorization.Split('.').Length != 3)
            {
                return null;
            }

            var claims = WSO2Claims.FromJwt(authorization.Substring(7));
            return await _wso2Service.GetUserInfo(claims.UserName, claims.ApplicationCode, request.Headers["X-ApplicationId"]);
        }
    }
}
