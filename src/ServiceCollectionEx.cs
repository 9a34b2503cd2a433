/*
 * Registers the core business services with dependency injection: the password hasher as a
 * singleton and the API key, user, claim, function resource, user-claim and role-claim services as
 * scoped. It then returns the OneSettings options builder so the caller can bind or configure the
 * settings these services read.
 */
using Microsoft.Extensions.DependencyInjection;
using FenbeRen.One.Users;
using FenbeRen.One.ApiKeys;
using FenbeRen.One.Shared;
using Microsoft.Extensions.Options;
using FenbeRen.One.FuncResources;
using FenbeRen.One.Claims;
using FenbeRen.One.Roles;

namespace FenbeRen.One
{
    public static class ServiceCollectionEx
    {
        public static OptionsBuilder<OneSettings> AddOneCore(this IServiceCollection services){
            services.AddScoped<IApiKeyBiz, ApiKeyBiz>();
            services.AddSingleton<IPasswordHasher, DefaultPasswordHasher>();
            services.AddScoped<IUserManager, DefaultUserManager>();
            services.AddScoped<IClaimEntityBiz, ClaimEntityBiz>();
            services.AddScoped<IFuncResourceBiz, FuncResourceBiz>();
            services.AddScoped<IUserClaimsMgmtBiz, UserClaimsMgmtBiz>();
            services.AddScoped<IRoleClaimMappingBiz, RoleClaimMappingBiz>();
            return services.AddOptions<OneSettings>();
        }
    }
}
