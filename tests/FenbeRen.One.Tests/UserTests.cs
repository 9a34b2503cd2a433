/*
 * Tests the user manager from creation through sign-in, profile, status, passwords, paging, claim
 * loading and reset-password tokens, all on one in-memory scope per test. Users are made by a
 * helper that derives the password and display name from the account. Failures are checked only
 * through IsError, since this service's errors are plain strings. The last test builds a second
 * provider with a short token key to show that token generation throws instead of returning an
 * error.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using FenbeRen.One.Users;
using InMemoryRepos;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using static FenbeRen.One.Tests.Host;

namespace FenbeRen.One.Tests
{
    public class UserTests
    {
        private readonly IServiceProvider _sp = Services();
        private IUserManager Users => _sp.GetRequiredService<IUserManager>();

        /// <summary>
        /// The password is "pass-" plus the account and the name is the account in upper case. For
        /// example, "alice" gets password "pass-alice" and name "ALICE", which the claims test
        /// expects.
        /// </summary>
        private async Task<User> CreateAsync(string account, string? code = null, string? role = null) =>
            Ok(await Users.CreateUserAsync(account, "pass-" + account, account.ToUpper(), code, role));

        [Fact]
        public async Task CreateUser_WithRole_AndWithCustomization_ThenSignIn()
        {
            // A role is a claim entity of type ClaimTypes.Role, and creating a user with role
            // "admin" links that entity.
            var admin = await _sp.AddClaimEntityAsync(ClaimTypes.Role, "admin");
            var alice = await CreateAsync("alice", "C1", "admin");
            Assert.Equal(admin.Id, Assert.Single(alice.UserClaims).ClaimEntityId);
            // A successful sign-in returns the stored user instance itself.
            Assert.Same(alice, Ok(await Users.ValidateUserAsync("alice", "pass-alice")));

            // The action sets Email on the new user before it is returned.
            var bob = Ok(await Users.CreateUserAsync("bob", "pass-bob", "Bob", u => u.Email = "bob@example.org"));
            Assert.Equal("bob@example.org", bob.Email);
            Assert.Same(bob, Ok(await Users.ValidateUserAsync("bob", "pass-bob")));
        }

        [Fact]
        public async Task ProfileStatusLocalLoginPassword_GetExistsAndList()
        {
            await CreateAsync("alice");
            await CreateAsync("amy");
            await CreateAsync("bob");

            var profile = new Input_UpdateUserProfile { Account = "alice", UserCode = "C9", Email = "a@x", Cellphone = "123", Remark = "r" };
            var alice = Ok(await Users.UpdateProfileAsync(profile));
            Assert.Equal(("C9", "a@x", "123", "r"), (alice.Code, alice.Email, alice.Cellphone, alice.Remark));

            // Disabling sets Status to -1 and enabling sets it back to 0.
            Assert.Equal(-1, Ok(await Users.DisableUserAsync("alice")).Status);
            Assert.Equal(0, Ok(await Users.EnableUserAsync("alice")).Status);
            Assert.True(Ok(await Users.SetLocalLoginBehavior("alice", true)).IsLocalLoginAllowed);

            Ok(await Users.ChangePasswordAsync("alice", "new-pass"));
            Ok(await Users.ValidateUserAsync("alice", "new-pass"));
            // After the change the old password no longer signs in.
            Assert.True((await Users.ValidateUserAsync("alice", "pass-alice")).IsError);

            Assert.Same(alice, await Users.GetUserMainAsync("alice"));
            Assert.True(await Users.UserExistsAsync("alice"));
            Assert.False(await Users.UserExistsAsync("nobody"));

            // Page 1 of size 1 among accounts starting with "a": alice and amy match, so
            // TotalCount is 2 but only alice is on the page.
            var page = await Users.ListUsersAsync(1, 1, u => u.Account.StartsWith("a"));
            Assert.Equal((2, "alice"), (page.TotalCount, Assert.Single(page.Items).Account));
        }

        [Fact]
        public async Task LoadUserClaims_RoleChildRolesNameIdentifierAndName()
        {
            var admin = await _sp.AddClaimEntityAsync(ClaimTypes.Role, "admin");
            // Makes auditor a child of the admin role in the in-memory role query, so loading
            // alice's claims adds auditor after admin.
            _sp.GetRequiredService<InMemoryRoleQry>().AddChild(admin.Id, await _sp.AddClaimEntityAsync(ClaimTypes.Role, "auditor"));
            await CreateAsync("alice", role: "admin");

            var claims = (await Users.LoadUserClaimsAsync("alice")).Select(c => (c.Type, c.Value));
            // The expected order is the role claims first, then NameIdentifier as the account,
            // then Name as the display name "ALICE".
            Assert.Equal(new[]
            {
                (ClaimTypes.Role, "admin"), (ClaimTypes.Role, "auditor"), (ClaimTypes.NameIdentifier, "alice"), (ClaimTypes.Name, "ALICE"),
            }, claims);
        }

        [Fact]
        public async Task Errors_DuplicateAccountCardOrUnknownRole_SignInAndCardChecks()
        {
            await CreateAsync("alice", "C1");
            await CreateAsync("bob", "C2");
            // A repeated account fails with either overload. The cast picks the Action overload
            // for a null argument.
            Assert.True((await Users.CreateUserAsync("alice", "p", "A", null, null)).IsError);
            Assert.True((await Users.CreateUserAsync("alice", "p", "A", (Action<User>?)null)).IsError);
            // A card number already held by alice and an unknown role also fail, and carol is not
            // created.
            Assert.True((await Users.CreateUserAsync("carol", "p", "C", "C1", null)).IsError);
            Assert.True((await Users.CreateUserAsync("carol", "p", "C", null, "no-such-role")).IsError);
            Assert.False(await Users.UserExistsAsync("carol"));

            Assert.True((await Users.ValidateUserAsync("alice", "wrong")).IsError);
            // Setting alice's code to bob's "C2" is rejected.
            Assert.True((await Users.UpdateProfileAsync(new Input_UpdateUserProfile { Account = "alice", UserCode = "C2" })).IsError);
            Ok(await Users.ValidateCardNoAsync("C1"));
            Ok(await Users.DisableUserAsync("alice"));
            // Once disabled, alice can neither sign in nor pass the card check, but her record
            // still has code "C1".
            Assert.True((await Users.ValidateUserAsync("alice", "pass-alice")).IsError);
            Assert.True((await Users.ValidateCardNoAsync("C1")).IsError);
            Assert.Equal("C1", (await Users.GetUserMainAsync("alice"))!.Code);
        }

        [Fact]
        public void ResetPasswordToken_ValidatesForItsAccount()
        {
            // A token checks out for the account it was made for.
            Assert.True(Users.ValidateResetPasswordToken("alice", Users.GenerateResetPasswordToken("alice")));
        }

        [Fact]
        public void ResetPasswordToken_Refusals()
        {
            var token = Users.GenerateResetPasswordToken("alice");
            Assert.False(Users.ValidateResetPasswordToken("bob", token));
            // Changes only the last character, to '1' if it was '0' and otherwise to '0', so the
            // token always differs in exactly one place.
            Assert.False(Users.ValidateResetPasswordToken("alice", token[..^1] + (token[^1] == '0' ? '1' : '0')));
            Assert.False(Users.ValidateResetPasswordToken("alice", "garbled"));
            // expires of -1 hours makes a token that is already expired.
            Assert.False(Users.ValidateResetPasswordToken("alice", Users.GenerateResetPasswordToken("alice", -1)));

            // With the key "short", below the 32 bytes of the default key, generation throws
            // InvalidOperationException.
            var shortKey = Services(o => { o.PasswordPepper = ""; o.ResetPasswordTokenKey = "short"; }).GetRequiredService<IUserManager>();
            Assert.Throws<InvalidOperationException>(() => shortKey.GenerateResetPasswordToken("alice"));
        }
    }
}
