/*
 * Token provider registered as the scoped IUserTokenProvider by
 * RegisterWSO2UserManagementServices. It adds no members to DefaultUserTokenProvider. It only
 * passes its ten dependencies through in the same order, so token issuing behaves exactly as in
 * the default provider.
 */
using GALREVAN.Framework.ApiUtils.Authentication.AuthConfigs;
using GALREVAN.Framework.ApiUtils.Authentication.Providers;
using GALREVAN.Identity.Business;
using GALREVAN.Identity.Business.Authentication;
using GALREVAN.Identity.Business.Services;
using AuthenticationSettings = GALREVAN.Framework.ApiUtils.Authentication.AuthConfigs.AuthenticationSettings;

namespace GALREVAN.Identity.WSO2IS.Business
{
    public class WSO2ISUserTokenProvider : DefaultUserTokenProvider, IUserTokenProvider
    {
        /// <summary>
        /// AuthenticationSettings here is the ApiUtils AuthConfigs type, pinned by the using alias
        /// above. Swapping that alias would change which settings type the container must supply.
        /// </summary>
        public WSO2ISUserTokenProvider(AuthenticationSettings authenticationSettings, JwtAuthProvider jwtAuthProvider, IUserClaimsProvider userClaimsProvider, IApplicationService applicationService, IRoleService roleService, IRightService rightService, IUserMapRoleService userMapRoleRepository, IRoleHandler roleHandler, IUserAppService userManageAppService, IRightMapUserHandler rightMapUserHandler) : base(authenticationSettings, jwtAuthProvider, userClaimsProvider, applicationService, roleService, rightService, userMapRoleRepository, roleHandler, userManageAppService, rightMapUserHandler)
        {
        }
    }
}
