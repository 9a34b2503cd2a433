/*
 * Repository for ApiKey entities on top of the generic IRepository, adding lookup of a key by
 * client id and token and loading of a key's claims.
 */
using FenbeRen.One.Claims;
using FenbeRen.Zero.Core;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;

namespace FenbeRen.One.ApiKeys
{
    public interface IApiKeyRepo : IRepository<int, ApiKey>
    {
        Task<ApiKey> LoadApiKeyAsync(string clientId, string token, bool tracking = false);
        Task<IList<Claim>> LoadClaimsAsync(ApiKey apikey);
    }
}
