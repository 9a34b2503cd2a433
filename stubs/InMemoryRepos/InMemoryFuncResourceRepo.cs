// Stands in for the host's data layer (a database in a real host): function resources in memory.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenbeRen.One.FuncResources;

namespace InMemoryRepos
{
    public class InMemoryFuncResourceRepo : InMemoryRepository<FuncResource>, IFuncResourceRepo
    {
        public InMemoryFuncResourceRepo() : base(r => r.Id, (r, id) => r.Id = id) { }

        public Task<FuncResource> LoadResourceAsync(string uniqueName) =>
            Task.FromResult(Items.FirstOrDefault(r => r.UniqueName == uniqueName));

        public Task<FuncResource> LoadResourceByUniqueNameAsync(string uniqueName) => LoadResourceAsync(uniqueName);

        public Task<FuncResource> LoadResourceAsync(int id) => FindAsync(id);

        public Task<IList<FuncResource>> LoadAllResoucesAsync() => Task.FromResult<IList<FuncResource>>(Items.ToList());

        public Task<IList<FuncResource>> ListFuncResourcesForClaimAsync(string claimType, string claimValue) =>
            ListFuncResourcesForClaimAsync(new List<ClaimItem> { new ClaimItem { ClaimType = claimType, ClaimValue = claimValue } });

        public Task<IList<FuncResource>> ListFuncResourcesForClaimAsync(IList<ClaimItem> claims) =>
            Task.FromResult<IList<FuncResource>>(Items
                .Where(r => r.AllowedClaims.Any(a => claims.Any(c => c.ClaimType == a.Type && c.ClaimValue == a.Value)))
                .ToList());

        /// <summary>
        /// The resource handed in is the stored one, so its changes are kept already.
        /// </summary>
        public Task UpdateResouceAsync(FuncResource res) => Task.CompletedTask;
    }
}
