/*
 * Tests the API key service and repository against the in-memory host. The tests create keys, look
 * them up by client and token, switch their validity, link and unlink claim entities, and build a
 * claims principal from a key. Failures are checked by their error code: "404" for an unknown key
 * or claim, and "400" for a duplicate link.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FenbeRen.One.ApiKeys;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using static FenbeRen.One.Tests.Host;

namespace FenbeRen.One.Tests
{
    public class ApiKeyTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own scope and an
        /// empty in-memory store.
        /// </summary>
        private readonly IServiceProvider _sp = Services();
        /// <summary>
        /// Resolved on each access from the one scope held in _sp, so the service and the
        /// repository work on the same store.
        /// </summary>
        private IApiKeyBiz Biz => _sp.GetRequiredService<IApiKeyBiz>();
        private IApiKeyRepo Repo => _sp.GetRequiredService<IApiKeyRepo>();

        /// <summary>
        /// Ok fails the test if creation returns an error, so callers always get a real key back.
        /// </summary>
        private async Task<ApiKey> CreateKeyAsync() =>
            Ok(await Biz.CreateAsync(new Input_ApiKey_Create { ClientIdentifier = "client", Description = "desc", KeyType = ApiKeyType.Admin }));

        [Fact]
        public async Task CreateAsync_StoresValidKeyWithGeneratedToken()
        {
            var key = await CreateKeyAsync();
            // Assert.Same, not Equal: the lookup by client and token must return the very object
            // the service handed back.
            var stored = await Repo.LoadApiKeyAsync("client", key.Token);
            Assert.Same(key, stored);
            Assert.True(stored.Valid);
            Assert.Equal(("client", "desc", ApiKeyType.Admin), (stored.ClientIdentifier, stored.Description, stored.ApiKeyType));
            // The generated token is expected to be 16 characters long.
            Assert.Equal(16, stored.Token.Length);
        }

        [Fact]
        public async Task DisableAndEnable_ById()
        {
            var key = await CreateKeyAsync();
            Ok(await Biz.DisableAsync(key.Id));
            // FindAsync can return null, so the result is dereferenced with the null-forgiving
            // operator.
            Assert.False((await Repo.FindAsync(key.Id))!.Valid);
            Ok(await Biz.EnableAsync(key.Id));
            Assert.True((await Repo.FindAsync(key.Id))!.Valid);
        }

        [Fact]
        public async Task AddClaimThenRemoveIt()
        {
            var key = await CreateKeyAsync();
            var claim = await _sp.AddClaimEntityAsync("perm", "read");
            var input = new Input_ApiKey_ChangeClaim { ApiKeyId = key.Id, ClaimEntityId = claim.Id };
            // Assert.Single checks that there is exactly one claim link and returns it, so its
            // ClaimEntityId can be compared.
            Assert.Equal(claim.Id, Assert.Single(Ok(await Biz.AddClaimAsync(input)).Claims).ClaimEntityId);
            Assert.Empty(Ok(await Biz.RemoveClaimAsync(input)).Claims);
        }

        [Fact]
        public async Task LoadClaimsPricipalAsync_AuthenticatedWithKeyClaims()
        {
            var key = await CreateKeyAsync();
            var claim = await _sp.AddClaimEntityAsync("perm", "read");
            Ok(await Biz.AddClaimAsync(new Input_ApiKey_ChangeClaim { ApiKeyId = key.Id, ClaimEntityId = claim.Id }));
            // "ApiKey" is passed as the authentication type. The principal's only claim must come
            // from the one claim linked to the key.
            var principal = await Repo.LoadClaimsPricipalAsync("ApiKey", await Repo.LoadApiKeyAsync("client", key.Token));
            Assert.True(principal.Identity!.IsAuthenticated);
            Assert.Equal(("perm", "read"), principal.Claims.Select(c => (c.Type, c.Value)).Single());
        }

        [Fact]
        public async Task Errors_UnknownKeyOrClaim_DuplicateAndMissingClaim()
        {
            var key = await CreateKeyAsync();
            var read = await _sp.AddClaimEntityAsync("perm", "read");
            var write = await _sp.AddClaimEntityAsync("perm", "write");
            // Id 99 is never created in a fresh store, so it stands for an unknown key.
            var unknownKey = new Input_ApiKey_ChangeClaim { ApiKeyId = 99, ClaimEntityId = read.Id };
            Err("404", await Biz.DisableAsync(99));
            Err("404", await Biz.EnableAsync(99));
            Err("404", await Biz.AddClaimAsync(unknownKey));
            Err("404", await Biz.RemoveClaimAsync(unknownKey));
            // A known key with an unknown claim id also gives 404.
            Err("404", await Biz.AddClaimAsync(new Input_ApiKey_ChangeClaim { ApiKeyId = key.Id, ClaimEntityId = 99 }));

            var addRead = new Input_ApiKey_ChangeClaim { ApiKeyId = key.Id, ClaimEntityId = read.Id };
            // Removing a claim the key never had gives 404, while adding a claim it already has
            // gives 400.
            Err("404", await Biz.RemoveClaimAsync(new Input_ApiKey_ChangeClaim { ApiKeyId = key.Id, ClaimEntityId = write.Id }));
            Ok(await Biz.AddClaimAsync(addRead));
            Err("400", await Biz.AddClaimAsync(addRead));
            // key is the stored instance, so its Claims show that the rejected duplicate added
            // nothing.
            Assert.Single(key.Claims);
        }
    }
}
