/*
 * Exposes the inherited RightService behaviour under the WSO2IS namespace as an IRightService,
 * adding no members of its own, so the work is done by the base class with the injected
 * dependencies.
 */
using GALREVAN.Identity.Business;

namespace GALREVAN.Identity.WSO2IS.Business
{
    public class WSO2ISRightService : RightService, IRightService
    {
        /// <summary>
        /// Hands each of the four dependencies unchanged, in the same order, to the RightService
        /// constructor.
        /// </summary>
        public WSO2ISRightService(IRightRepository rightRepository,
                                  IRoleRepository roleRepository,
                                  IRightMapRoleRepository rightMapRoleRepository,
                                  IUserMapRoleService userMapRoleRepository) : base(rightRepository, roleRepository,
                                                                                    rightMapRoleRepository,
                                                                                    userMapRoleRepository)
        {
        }
    }
}
