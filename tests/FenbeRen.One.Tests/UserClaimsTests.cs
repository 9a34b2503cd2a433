/*
 * Tests linking and unlinking claim entities for a user account through the user-claims service. A
 * user is created first through the user manager and a claim entity through Host. The tests then
 * check the returned user's UserClaims and the error codes: "400" for a claim the user already
 * holds, "404" for one it lacks or for an unknown account or claim.
 */
using System;
using System.Threading.Tasks;
using FenbeRen.One.Users;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using static FenbeRen.One.Tests.Host;

namespace FenbeRen.One.Tests
{
    public class UserClaimsTests
    {
        private readonly IServiceProvider _sp = Services();
        private IUserClaimsMgmtBiz Biz => _sp.GetRequiredService<IUserClaimsMgmtBiz>();

        [Fact]
        public async Task AddClaimThenRemoveIt()
        {
            // The account must exist before claims can be linked. The user code and role are both
            // null.
            Ok(await _sp.GetRequiredService<IUserManager>().CreateUserAsync("alice", "p", "Alice", null, null));
            var claim = await _sp.AddClaimEntityAsync("perm", "read");
            var input = new Input_User_ChangeClaimForUser { Account = "alice", ClaimEntityId = claim.Id };
            // Exactly one link must exist, and it must point at the added claim entity.
            Assert.Equal(claim.Id, Assert.Single(Ok(await Biz.AddClaimForUserAsync(input)).UserClaims).ClaimEntityId);
            Assert.Empty(Ok(await Biz.RemoveClaimForUserAsync(input)).UserClaims);
        }

        [Fact]
        public async Task Errors_ClaimHeldOrLacking_UnknownAccountOrClaim()
        {
            Ok(await _sp.GetRequiredService<IUserManager>().CreateUserAsync("alice", "p", "Alice", null, null));
            var read = await _sp.AddClaimEntityAsync("perm", "read");
            var input = new Input_User_ChangeClaimForUser { Account = "alice", ClaimEntityId = read.Id };
            // Removing a claim the user does not hold gives 404. Adding the same claim twice gives
            // 400.
            Err("404", await Biz.RemoveClaimForUserAsync(input));
            Ok(await Biz.AddClaimForUserAsync(input));
            Err("400", await Biz.AddClaimForUserAsync(input));
            // An unknown account and an unknown claim id both give 404.
            Err("404", await Biz.AddClaimForUserAsync(new Input_User_ChangeClaimForUser { Account = "nobody", ClaimEntityId = read.Id }));
            Err("404", await Biz.AddClaimForUserAsync(new Input_User_ChangeClaimForUser { Account = "alice", ClaimEntityId = 99 }));
        }
    }
}
