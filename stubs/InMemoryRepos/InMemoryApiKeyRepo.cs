// Stands in for the host's data layer (a database in a real host): API keys in memory.
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using FenbeRen.One.ApiKeys;

namespace InMemoryRepos
{
    public class InMemoryApiKeyRepo : InMemoryRepository<ApiKey>, IApiKeyRepo
    {
        public InMemoryApiKeyRepo() : base(k => k.Id, (k, id) => k.Id = id) { }

        public Task<ApiKey> LoadApiKeyAsync(string clientId, string token, bool tracking = false) =>
            Task.FromResult(Items.FirstOrDefault(k => k.ClientIdentifier == clientId && k.Token == token));

        public Task<IList<Claim>> LoadClaimsAsync(ApiKey apikey) =>
            Task.FromResult<IList<Claim>>(apikey.Claims.Select(c => new Claim(c.ClaimEntity.ClaimType, c.ClaimEntity.ClaimValue)).ToList());
    }
}
