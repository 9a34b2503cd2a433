/*
 * Checks that the host setup, AddOneCore plus the in-memory repositories, registers every public
 * service, including the empty role-mapping contract and the password hasher. GetRequiredService
 * throws if a registration is missing, so each line fails the test on its own.
 */
using FenbeRen.One.ApiKeys;
using FenbeRen.One.Claims;
using FenbeRen.One.FuncResources;
using FenbeRen.One.Roles;
using FenbeRen.One.Users;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace FenbeRen.One.Tests
{
    public class WiringTests
    {
        [Fact]
        public void AddOneCore_ResolvesEveryService()
        {
            var sp = Host.Services();
            Assert.NotNull(sp.GetRequiredService<IApiKeyBiz>());
            Assert.NotNull(sp.GetRequiredService<IClaimEntityBiz>());
            Assert.NotNull(sp.GetRequiredService<IFuncResourceBiz>());
            Assert.NotNull(sp.GetRequiredService<IUserManager>());
            Assert.NotNull(sp.GetRequiredService<IUserClaimsMgmtBiz>());
            Assert.NotNull(sp.GetRequiredService<IRoleClaimMappingBiz>());
            Assert.NotNull(sp.GetRequiredService<IPasswordHasher>());
        }
    }
}
