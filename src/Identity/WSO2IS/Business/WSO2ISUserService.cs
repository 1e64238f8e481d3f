/*
 * User service registered as the scoped IUserService by RegisterWSO2UserManagementServices. It
 * keeps the injected WSO2ISConfiguration and otherwise passes its dependencies to UserService.
 * Three of its overrides await the matching base method unchanged. The one that differs is
 * ListAllIncludeParentAppAsync, which goes through ListAllAsync instead of the base
 * implementation. For any application id it therefore returns the same users as ListAllAsync.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Common;
using GALREVAN.Identity.Business.AspNetUserLogins;
using GALREVAN.Identity.Business.Services;
using GALREVAN.Identity.DB.Entities;
using GALREVAN.Identity.Models.UserModels;
using GALREVAN.Identity._2FA;
using GALREVAN.Identity.Business;

namespace GALREVAN.Identity.WSO2IS.Business
{
    public class WSO2ISUserService : UserService, IUserService
    {
        private readonly WSO2ISConfiguration _wso2ISConfiguration;

        /// <summary>
        /// The base constructor receives configuration after the three interceptor collections,
        /// which is a different position from this constructor's parameter list. Keep that mapping
        /// in mind when adding or reordering parameters.
        /// </summary>
        public WSO2ISUserService(WSO2ISConfiguration wso2ISConfiguration, IUserRepository userRepository, IUserMapRoleService userMapRoleRepository, IUserAppService userAppService, IAspNetUserLoginRepository aspNetUserLoginRepository, Microsoft.Extensions.Configuration.IConfiguration configuration, ITwoFactorAuthenticationResolver twoFactorAuthenticationResolver, IEnumerable<IUserBeforeSaveInterceptor> userBeforeSaveInterceptors, IEnumerable<IUserAfterDeletedInterceptor> userAfterDeletedInterceptors, IEnumerable<IUserAfterSavedInterceptor> userAfterSavedInterceptors, ILogger<WSO2ISUserService> logger) : base(userRepository, userMapRoleRepository, userAppService, aspNetUserLoginRepository, twoFactorAuthenticationResolver, userBeforeSaveInterceptors, userAfterDeletedInterceptors, userAfterSavedInterceptors, configuration, logger)
        {
            _wso2ISConfiguration = wso2ISConfiguration;
        }

        public override async Task<IEnumerable<IdmUser>> ListAllAsync(Guid applicationId)
        {
            return await base.ListAllAsync(applicationId);
        }

        public override async Task<IEnumerable<IdmUser>> ListAllIncludeParentAppAsync(Guid applicationId)
        {
            // The call dispatches to this class's ListAllAsync override, which in turn calls
            // base.ListAllAsync(applicationId). No parent-application lookup happens on this path.
            return await ListAllAsync(applicationId);
        }

        public override async Task<Pagination<IdmUser>> GetPageAsync(Guid applicationId, UserQueryModel query)
        {
            return await base.GetPageAsync(applicationId, query);
        }

        /// <summary>
        /// Deletion, including its interceptors and the actor passed along, is handled entirely by
        /// UserService.
        /// </summary>
        public override async Task<IEnumerable<IdmUser>> DeleteAsync(Guid applicationId, IEnumerable<Guid> userIds, RequestUser actor)
        {
            return await base.DeleteAsync(applicationId, userIds, actor);
        }
    }
}
