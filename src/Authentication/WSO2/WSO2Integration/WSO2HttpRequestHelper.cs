/*
 * Works out the current request's user from the JWT that an upstream gateway places in the
 * X-JWT-Assertion header, and falls back to the default helper when that header is absent. The
 * username and application code come from the token's claims. They go to IWSO2Service together
 * with the optional X-ApplicationId header.
 */
using Microsoft.AspNetCore.Http;
using GALREVAN.Framework.ApiUtils.Utils;
using GALREVAN.Framework.Business;
using GALREVAN.Identity.WSO2IS.Business;
using System.Threading.Tasks;

namespace GALREVAN.Authentication.WSO2.WSO2Integration
{
    public class WSO2HttpRequestHelper : DefaultHttpRequestHelper, IHttpRequestHelper
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IWSO2Service _wso2Service;

        public WSO2HttpRequestHelper(IWSO2Service wso2Service, IHttpContextAccessor httpContextAccessor): base(httpContextAccessor)
        {
            _wso2Service = wso2Service;
            _httpContextAccessor = httpContextAccessor;
        }

        public override async Task<RequestUser> GetCurrentUser()
        {
            var request = _httpContextAccessor?.HttpContext?.Request;
            // Without an HttpContext there is no request, for example outside a request scope, and
            // that case also takes the base path.
            if (request != null && request.Headers.TryGetValue("X-JWT-Assertion", out var jwtToken)) {
                var claimsFromJwt = WSO2Claims.FromJwt(jwtToken);
                var username = claimsFromJwt.UserName;
                var applicationCode = claimsFromJwt.ApplicationCode;

                // The return value is ignored: when the header is missing, headerApplicationId
                // stays an empty StringValues and is still passed to GetUserInfo.
                request.Headers.TryGetValue("X-ApplicationId", out var headerApplicationId);
                
                return await _wso2Service.GetUserInfo(username, applicationCode, headerApplicationId);
            }

            // Reached for every request without the assertion header.
            return await base.GetCurrentUser();
        }
    }
}
