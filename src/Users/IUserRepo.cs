using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using FenbeRen.One.Claims;
using FenbeRen.Zero.Core;
using FenbeRen.Zero.Shared;

namespace FenbeRen.One.Users
{
    public interface IUserRepo : IRepository<int, User>
    {
        Task<User?> GetFirstUserByCardNoAsync(string cardNo);

        /// <summary>
        /// Only a user loaded with tracking has its changes written by SaveChangesAsync.
        /// </summary>
        Task<User?> GetFirstUserByAccountAsync(string account, bool tracking);

        /// <summary>
        /// The user with its UserClaims and their ClaimEntity loaded.
        /// </summary>
        Task<User?> LoadUserWithClaimsAsync(string account, bool tracking);

        /// <summary>
        /// Page numbers start at 1.
        /// </summary>
        Task<PagedList<User>> PaginateAsync(int page, int pagesize, Expression<Func<User, bool>> predicate);

        /// <summary>
        /// Adds the user, linked to the claim when one is given.
        /// </summary>
        Task CreateUserWithClaimAsync(User user, ClaimEntity? claim, bool saveChanges);
    }
}
