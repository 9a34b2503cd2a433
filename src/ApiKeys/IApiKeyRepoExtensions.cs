/*
 * Builds a ClaimsPrincipal for an API key from the claims the repository loads, using schema as
 * the identity's authentication type.
 */
using System.Security.Claims;
using System.Threading.Tasks;

namespace FenbeRen.One.ApiKeys
{
    public static class IApiKeyRepoExtensions
    {
        public static async Task<ClaimsPrincipal> LoadClaimsPricipalAsync(this IApiKeyRepo repo, string schema, ApiKey apikey)
        {
            var claims = await repo.LoadClaimsAsync(apikey);
            // A non-empty schema makes IsAuthenticated true, while a null or empty one leaves it
            // false.
            var identity = new ClaimsIdentity(claims, schema);
            return new ClaimsPrincipal(identity);
        }

    }
}
