/*
 * Authenticates a bearer access token by sending it to the identity server's introspection
 * endpoint and, only if the server reports it active, resolving the user from the returned
 * username and client id.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using GALREVAN.Framework.ApiUtils.Authentication;
using GALREVAN.Framework.Business;

namespace GALREVAN.Identity.WSO2IS.Business.Authentication
{
    public class WSO2ISAuthenticationProvider : IAuthenticationProvider
    {
        private readonly IWSO2Service _wso2Service;

        public WSO2ISAuthenticationProvider(IWSO2Service wso2Service)
        {
            _wso2Service = wso2Service;
        }

        public async Task<RequestUser> AuthenticateAsync(HttpRequest request)
        {
            var authorization = request.Headers.Authorization.ToString();
            if (!authorization.StartsWith("Bearer "))
            {
                return null;
            }

            // Substring(7) drops the "Bearer " prefix; a non-success status from introspection
            // throws instead of returning null.
            var response = await _wso2Service.IntrospectToken(authorization.Substring(7));
            if (!response.Active)
            {
                return null;
            }

            return await _wso2Service.GetUserInfo(response.Username, response.ClientId, request.Headers["X-ApplicationId"]);
        }
    }
}
