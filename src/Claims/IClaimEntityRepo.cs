/*
 * Repository for ClaimEntity records. It adds lookups by one role, by several roles, and by claim
 * type and value, and lists all claims as System.Security.Claims.Claim.
 */
using FenbeRen.Zero.Core;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;

namespace FenbeRen.One.Claims
{
    public interface IClaimEntityRepo : IRepository<int, ClaimEntity>
    {
        Task<IList<Claim>> ListAllClaimsAsync();
        Task<ClaimEntity> FindClaimByRoleAsync(string role);
        Task<ClaimEntity> FindByClaimTypeAndValueAsync(string claimType, string claimValue);

        Task<IList<ClaimEntity>> FindClaimByRolesAsync(IList<string> roles);

    }
}
