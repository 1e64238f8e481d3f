/*
 * An authorize attribute that also acts as an authorization filter. Its OnAuthorization is empty,
 * so the filter itself never sets a result.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace GALREVAN.Identity.WSO2IS.Business
{
    public class WSO2ISMiddleware: AuthorizeAttribute, IAuthorizationFilter
    {
        public void OnAuthorization(AuthorizationFilterContext context)
        {
        }
    }
}
