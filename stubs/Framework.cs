// Stand-in for the GALREVAN framework that the WSO2 module plugs into: only the types and members that the module calls.
using Microsoft.AspNetCore.Http;
using GALREVAN.Framework.Business;

namespace GALREVAN.Framework.Business
{
    public class RequestUser
    {
        public Guid Id { get; set; }
        public string UserName { get; set; }
        public string ApplicationCode { get; set; }
        public Guid ApplicationId { get; set; }
    }
}

namespace GALREVAN.Framework.Common
{
    public class Pagination<T>
    {
        public IEnumerable<T> Items { get; set; }
        public int Total { get; set; }
    }
}

namespace GALREVAN.Framework.ApiUtils.Utils
{
    public interface IHttpRequestHelper
    {
        Task<RequestUser> GetCurrentUser();
    }

    public class DefaultHttpRequestHelper(IHttpContextAccessor httpContextAccessor) : IHttpRequestHelper
    {
        public virtual Task<RequestUser> GetCurrentUser()
        {
            var identity = httpContextAccessor.HttpContext?.User?.Identity;
            return Task.FromResult(identity?.IsAuthenticated == true ? new RequestUser { UserName = identity.Name } : null);
        }
    }
}

namespace GALREVAN.Framework.ApiUtils.Authentication
{
    public interface IAuthenticationProvider
    {
        Task<RequestUser> AuthenticateAsync(HttpRequest request);
    }
}

namespace GALREVAN.Framework.ApiUtils.Authentication.AuthConfigs
{
    public class AuthenticationSettings { }
}

namespace GALREVAN.Framework.ApiUtils.Authentication.Providers
{
    public class JwtAuthProvider { }
}
