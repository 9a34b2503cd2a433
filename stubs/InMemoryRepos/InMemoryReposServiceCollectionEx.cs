// Stands in for the host's data layer: registers the in-memory repositories as a host registers
// its own. The role stand-in is also registered as itself, for its AddChild.
using FenbeRen.One.ApiKeys;
using FenbeRen.One.Claims;
using FenbeRen.One.FuncResources;
using FenbeRen.One.Roles;
using FenbeRen.One.Users;
using Microsoft.Extensions.DependencyInjection;

namespace InMemoryRepos
{
    public static class InMemoryReposServiceCollectionEx
    {
        public static IServiceCollection AddInMemoryRepos(this IServiceCollection services)
        {
            services.AddSingleton<IApiKeyRepo, InMemoryApiKeyRepo>();
            services.AddSingleton<IClaimEntityRepo, InMemoryClaimEntityRepo>();
            services.AddSingleton<IFuncResourceRepo, InMemoryFuncResourceRepo>();
            services.AddSingleton<IUserRepo, InMemoryUserRepo>();
            services.AddSingleton<InMemoryRoleQry>();
            services.AddSingleton<IRoleQry>(sp => sp.GetRequiredService<InMemoryRoleQry>());
            return services;
        }
    }
}
