/*
 * Declares the user service that the tests drive end to end. Every operation that changes or
 * checks a user returns an F# Result holding either that User or a string error, so callers branch
 * on IsOk or IsError instead of catching exceptions. Plain lookups return a nullable User, a bool,
 * a page or a claim list. Reset-password tokens are made and checked synchronously and are bound
 * to the account passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Security.Claims;
using System.Threading.Tasks;
using FenbeRen.Zero.Shared;
using Microsoft.FSharp.Core;

namespace FenbeRen.One.Users
{
    /// <summary>
    /// Users: creation, sign-in checks, profile, status, passwords, reset-password tokens and claims.
    /// </summary>
    public interface IUserManager
    {
        Task<FSharpResult<User, string>> ValidateCardNoAsync(string cardNo);
        Task<FSharpResult<User, string>> ValidateUserAsync(string account, string password);

        Task<User?> GetUserMainAsync(string account);
        Task<bool> UserExistsAsync(string accout);
        /// <summary>
        /// The predicate filters users before paging, and the page's TotalCount counts every match,
        /// not just the items on the page.
        /// </summary>
        Task<PagedList<User>> ListUsersAsync(int page, int pagesize, Expression<Func<User, bool>> predict);
        Task<IList<Claim>> LoadUserClaimsAsync(string account);

        Task<FSharpResult<User, string>> CreateUserAsync(string account, string password, string name, string? usercode, string? role);
        /// <summary>
        /// The action runs on the new user so the caller can set more fields. The tests also pass a
        /// null action, so this overload accepts null.
        /// </summary>
        Task<FSharpResult<User, string>> CreateUserAsync(string account, string password, string name, Action<User>? action);

        Task<FSharpResult<User, string>> UpdateProfileAsync(Input_UpdateUserProfile input);
        Task<FSharpResult<User, string>> EnableUserAsync(string account);
        Task<FSharpResult<User, string>> DisableUserAsync(string account);
        Task<FSharpResult<User, string>> SetLocalLoginBehavior(string account, bool allowed);
        Task<FSharpResult<User, string>> ChangePasswordAsync(string account, string newPass);

        /// <summary>
        /// A token for the account, valid for the given hours.
        /// </summary>
        string GenerateResetPasswordToken(string account, int expires = 12);
        bool ValidateResetPasswordToken(string account, string token);
    }
}
