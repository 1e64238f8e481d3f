/*
 * Contract the authentication providers use to resolve a request user and to introspect an access
 * token.
 */
using System.Threading.Tasks;
using GALREVAN.Framework.Business;

namespace GALREVAN.Identity.WSO2IS.Business
{
    public interface IWSO2Service
    {
        Task<RequestUser> GetUserInfo(string username, string applicationCode, string applicationId);
        Task<WSO2TokenResponse> IntrospectToken(string token);
    }
}
