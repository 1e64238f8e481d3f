/*
 * Role service registered as the scoped IRoleService by RegisterWSO2UserManagementServices. Its
 * constructor hands every dependency to RoleService in the same order. Its only override,
 * FindRoleAsync, delegates unchanged, so all role behaviour is that of the base class.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GALREVAN.Identity.Business;
using GALREVAN.Identity.Business.Services;
using GALREVAN.Identity.Models.Models;

namespace GALREVAN.Identity.WSO2IS.Business
{
    public class WSO2ISRoleService : RoleService, IRoleService
    {
        public WSO2ISRoleService(IRoleRepository roleRepository, IRightRepository rightRepository, IUserRepository userRepository, IRightMapRoleRepository rightMapRoleRepository, IUserMapRoleService userMapRoleRepository, IEnumerable<IRoleAfterSavedInterceptor> roleAfterSavedInterceptors, IEnumerable<IRoleAfterDeletedInterceptor> roleAfterDeletedInterceptors) : base(roleRepository, rightRepository, userRepository, rightMapRoleRepository, userMapRoleRepository, roleAfterSavedInterceptors, roleAfterDeletedInterceptors)
        {
        }

        /// <summary>
        /// Returns the base task directly without awaiting, so results and exceptions reach the
        /// caller exactly as RoleService produces them.
        /// </summary>
        public override Task<RoleModel> FindRoleAsync(Guid applicationId, string roleCode)
        {
            return base.FindRoleAsync(applicationId, roleCode);
        }
    }
}
