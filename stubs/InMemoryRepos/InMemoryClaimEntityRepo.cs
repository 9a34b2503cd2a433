// Stands in for the host's data layer (a database in a real host): claim entities in memory.
// Lookups by role, roles, type and value skip soft-deleted entities.
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using FenbeRen.One.Claims;

namespace InMemoryRepos
{
    public class InMemoryClaimEntityRepo : InMemoryRepository<ClaimEntity>, IClaimEntityRepo
    {
        public InMemoryClaimEntityRepo() : base(c => c.Id, (c, id) => c.Id = id) { }

        private IEnumerable<ClaimEntity> Live => Items.Where(c => !c.IsDeleted);

        public Task<IList<Claim>> ListAllClaimsAsync() =>
            Task.FromResult<IList<Claim>>(Live.Select(c => new Claim(c.ClaimType, c.ClaimValue)).ToList());

        public Task<ClaimEntity> FindClaimByRoleAsync(string role) => FindByClaimTypeAndValueAsync(ClaimTypes.Role, role);

        public Task<ClaimEntity> FindByClaimTypeAndValueAsync(string claimType, string claimValue) =>
            Task.FromResult(Live.FirstOrDefault(c => c.ClaimType == claimType && c.ClaimValue == claimValue));

        public Task<IList<ClaimEntity>> FindClaimByRolesAsync(IList<string> roles) =>
            Task.FromResult<IList<ClaimEntity>>(Live.Where(c => c.ClaimType == ClaimTypes.Role && roles.Contains(c.ClaimValue)).ToList());

        /// <summary>
        /// Removal is a soft delete: the entity comes flagged IsDeleted and stays stored.
        /// </summary>
        public override Task RemoveAsync(ClaimEntity entity, bool saveChanges) => Task.CompletedTask;
    }
}
