// Stands in for the host's data layer (a database in a real host): users in memory.
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using FenbeRen.One.Claims;
using FenbeRen.One.Users;
using FenbeRen.Zero.Shared;

namespace InMemoryRepos
{
    public class InMemoryUserRepo : InMemoryRepository<User>, IUserRepo
    {
        public InMemoryUserRepo() : base(u => u.Id, (u, id) => u.Id = id) { }

        public Task<User> GetFirstUserByCardNoAsync(string cardNo) => Task.FromResult(Items.FirstOrDefault(u => u.Code == cardNo));

        public Task<User> GetFirstUserByAccountAsync(string account, bool tracking) => Task.FromResult(Items.FirstOrDefault(u => u.Account == account));

        /// <summary>
        /// Gives the stored user as it is, with the UserClaims already attached in memory; nothing
        /// is loaded separately, and tracking is ignored here.
        /// </summary>
        public Task<User> LoadUserWithClaimsAsync(string account, bool tracking) => GetFirstUserByAccountAsync(account, tracking);

        public Task<PagedList<User>> PaginateAsync(int page, int pagesize, Expression<Func<User, bool>> predicate)
        {
            var matched = Items.Where(predicate.Compile()).ToList();
            var items = matched.Skip((page - 1) * pagesize).Take(pagesize).ToList();
            return Task.FromResult(new PagedList<User>(items, page, pagesize, matched.Count));
        }

        public async Task CreateUserWithClaimAsync(User user, ClaimEntity claim, bool saveChanges)
        {
            await AddAsync(user, saveChanges);
            if (claim != null)
            {
                user.UserClaims.Add(new UserClaim { User = user, UserId = user.Id, ClaimEntity = claim, ClaimEntityId = claim.Id });
            }
        }
    }
}
