// Stand-in for the GALREVAN identity program's base services, repositories and models, kept in one in-memory store.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using GALREVAN.Framework.ApiUtils.Authentication.AuthConfigs;
using GALREVAN.Framework.ApiUtils.Authentication.Providers;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Common;
using GALREVAN.Identity._2FA;
using GALREVAN.Identity.Business.AspNetUserLogins;
using GALREVAN.Identity.Business.Authentication;
using GALREVAN.Identity.Business.Services;
using GALREVAN.Identity.DB.Entities;
using GALREVAN.Identity.Models.Models;
using GALREVAN.Identity.Models.UserModels;

namespace GALREVAN.Identity.DB.Entities
{
    public class IdmUser { public Guid Id { get; set; } public Guid ApplicationId { get; set; } public string UserName { get; set; } }
}

namespace GALREVAN.Identity.Models.Models
{
    public class RoleModel { public Guid ApplicationId { get; set; } public string Code { get; set; } public string Name { get; set; } }
}

namespace GALREVAN.Identity.Models.UserModels
{
    public class UserQueryModel { public int PageIndex { get; set; } public int PageSize { get; set; } }
}

namespace GALREVAN.Identity._2FA
{
    public interface ITwoFactorAuthenticationResolver { }
}

namespace GALREVAN.Identity.Business.AspNetUserLogins
{
    public interface IAspNetUserLoginRepository { }
}

namespace GALREVAN.Identity.Business.Authentication
{
    public interface IUserTokenProvider { }
    public interface IUserClaimsProvider { }

    public class DefaultUserTokenProvider(AuthenticationSettings authenticationSettings, JwtAuthProvider jwtAuthProvider, IUserClaimsProvider userClaimsProvider, IApplicationService applicationService, IRoleService roleService, IRightService rightService, IUserMapRoleService userMapRoleRepository, IRoleHandler roleHandler, IUserAppService userManageAppService, IRightMapUserHandler rightMapUserHandler) : IUserTokenProvider { }
}

namespace GALREVAN.Identity.Business.Services
{
    public interface IUserAppService { }
    public interface IApplicationService { }
    public interface IRoleHandler { }
    public interface IRightMapUserHandler { }
    public interface IUserBeforeSaveInterceptor { }
    public interface IUserAfterSavedInterceptor { }
    public interface IUserAfterDeletedInterceptor { }
    public interface IRoleAfterSavedInterceptor { }
    public interface IRoleAfterDeletedInterceptor { }

    public class RoleService(IRoleRepository roleRepository, IRightRepository rightRepository, IUserRepository userRepository, IRightMapRoleRepository rightMapRoleRepository, IUserMapRoleService userMapRoleRepository, IEnumerable<IRoleAfterSavedInterceptor> roleAfterSavedInterceptors, IEnumerable<IRoleAfterDeletedInterceptor> roleAfterDeletedInterceptors) : IRoleService
    {
        public virtual Task<RoleModel> FindRoleAsync(Guid applicationId, string roleCode) => roleRepository.FindAsync(applicationId, roleCode);
    }

    public class UserService(IUserRepository userRepository, IUserMapRoleService userMapRoleRepository, IUserAppService userAppService, IAspNetUserLoginRepository aspNetUserLoginRepository, ITwoFactorAuthenticationResolver twoFactorAuthenticationResolver, IEnumerable<IUserBeforeSaveInterceptor> userBeforeSaveInterceptors, IEnumerable<IUserAfterDeletedInterceptor> userAfterDeletedInterceptors, IEnumerable<IUserAfterSavedInterceptor> userAfterSavedInterceptors, IConfiguration configuration, ILogger logger) : IUserService
    {
        public virtual Task<IEnumerable<IdmUser>> ListAllAsync(Guid applicationId) => userRepository.ListAsync(applicationId);

        public virtual Task<IEnumerable<IdmUser>> ListAllIncludeParentAppAsync(Guid applicationId) => ListAllAsync(applicationId);

        public virtual async Task<Pagination<IdmUser>> GetPageAsync(Guid applicationId, UserQueryModel query)
        {
            var users = (await userRepository.ListAsync(applicationId)).OrderBy(u => u.UserName).ToList();
            return new Pagination<IdmUser> { Items = users.Skip((query.PageIndex - 1) * query.PageSize).Take(query.PageSize), Total = users.Count };
        }

        public virtual async Task<IEnumerable<IdmUser>> DeleteAsync(Guid applicationId, IEnumerable<Guid> userIds, RequestUser actor)
        {
            var users = (await userRepository.ListAsync(applicationId)).Where(u => userIds.Contains(u.Id)).ToList();
            await userRepository.DeleteAsync(users);
            return users;
        }
    }
}

namespace GALREVAN.Identity.Business
{
    public interface IRightRepository { }
    public interface IRightMapRoleRepository { }
    public interface IUserMapRoleService { }
    public interface IRightService { }

    public interface IRoleRepository { Task<RoleModel> FindAsync(Guid applicationId, string code); }

    public interface IUserRepository
    {
        Task<IEnumerable<IdmUser>> ListAsync(Guid applicationId);
        Task<IdmUser> FindByUserNameAsync(string userName);
        Task DeleteAsync(IEnumerable<IdmUser> users);
    }

    public interface IRoleService { Task<RoleModel> FindRoleAsync(Guid applicationId, string roleCode); }

    public interface IUserService
    {
        Task<IEnumerable<IdmUser>> ListAllAsync(Guid applicationId);
        Task<IEnumerable<IdmUser>> ListAllIncludeParentAppAsync(Guid applicationId);
        Task<Pagination<IdmUser>> GetPageAsync(Guid applicationId, UserQueryModel query);
        Task<IEnumerable<IdmUser>> DeleteAsync(Guid applicationId, IEnumerable<Guid> userIds, RequestUser actor);
    }

    public class RightService(IRightRepository rightRepository, IRoleRepository roleRepository, IRightMapRoleRepository rightMapRoleRepository, IUserMapRoleService userMapRoleRepository) : IRightService { }

    public class InMemoryIdentityStore(IConfiguration configuration) : IUserRepository, IRoleRepository, IRightRepository, IRightMapRoleRepository, IUserMapRoleService, IAspNetUserLoginRepository, ITwoFactorAuthenticationResolver, IUserClaimsProvider, IUserAppService, IApplicationService, IRoleHandler, IRightMapUserHandler
    {
        private readonly List<IdmUser> _users = configuration.GetSection("Users").Get<List<IdmUser>>() ?? new List<IdmUser>();
        private readonly List<RoleModel> _roles = configuration.GetSection("Roles").Get<List<RoleModel>>() ?? new List<RoleModel>();

        public Task<IEnumerable<IdmUser>> ListAsync(Guid applicationId) => Task.FromResult<IEnumerable<IdmUser>>(_users.Where(u => u.ApplicationId == applicationId).ToList());

        public Task<IdmUser> FindByUserNameAsync(string userName) => Task.FromResult(_users.FirstOrDefault(u => u.UserName == userName));

        public Task DeleteAsync(IEnumerable<IdmUser> users)
        {
            _users.RemoveAll(users.Contains);
            return Task.CompletedTask;
        }

        public Task<RoleModel> FindAsync(Guid applicationId, string code) => Task.FromResult(_roles.FirstOrDefault(r => r.ApplicationId == applicationId && r.Code == code));
    }

    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection RegisterUserManagementServices(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddLogging();
            services.AddHttpContextAccessor();
            services.TryAddSingleton(configuration);
            services.TryAddSingleton<InMemoryIdentityStore>();
            foreach (var type in typeof(InMemoryIdentityStore).GetInterfaces())
            {
                services.TryAddSingleton(type, provider => provider.GetRequiredService<InMemoryIdentityStore>());
            }
            services.TryAddSingleton<AuthenticationSettings>();
            services.TryAddSingleton<JwtAuthProvider>();
            return services;
        }
    }
}
