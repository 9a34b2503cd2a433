/*
 * Adds a claim to a user, or removes one, by chaining async result steps with LINQ query syntax
 * from Itminus.FSharpExtensions. The Input overloads first resolve the account and claim entity id
 * into a CmdArgs_User_ChangeClaimForUser, then call the CmdArgs overloads. Those apply the
 * in-memory change through UserClaimsMgmtCmds and persist it with SaveChangesAsync, returning any
 * error result instead of a user.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Itminus.FSharpExtensions;
using Microsoft.Extensions.Localization;
using Microsoft.FSharp.Core;
using FenbeRen.One.Claims;
using FenbeRen.Zero.Core;

namespace FenbeRen.One.Users
{
    internal class UserClaimsMgmtBiz : IUserClaimsMgmtBiz{
        private readonly IStringLocalizer<UserClaimsMgmtBiz> _localizer;
        private readonly IUserRepo _userRepo;
        private readonly IClaimEntityRepo _claimEntityRepo;
        
        public UserClaimsMgmtBiz(IStringLocalizer<UserClaimsMgmtBiz> localizer, IUserRepo userRepo, IClaimEntityRepo claimEntityRepo){
            _localizer = localizer;
            _userRepo = userRepo;
            _claimEntityRepo = claimEntityRepo;
        }


        /// <summary>
        /// The user is loaded with its claims because the commands search user.UserClaims for
        /// duplicates. A missing user or claim entity becomes a DummyErr with code 404 that names
        /// the account or id.
        /// </summary>
        public async Task<FSharpResult<CmdArgs_User_ChangeClaimForUser, IDomainErr>> MapInputToCmdArgsAsync(Input_User_ChangeClaimForUser input){ 
            return await (
                from pair in (
                    from u in _userRepo.LoadUserWithClaimsAsync(input.Account, true).MapNullableToResult<User, IDomainErr>(new DummyErr("404", _localizer["找不到指定的用户(Account={0})",input.Account]))
                    from c in _claimEntityRepo.FindAsync(input.ClaimEntityId).MapNullableToResult<ClaimEntity, IDomainErr>(new DummyErr("404", _localizer["找不到指定的ClaimEntity(ClaimEntityId={0})",input.ClaimEntityId]))
                    select new {user = u, claim = c}
                )
                select new CmdArgs_User_ChangeClaimForUser(pair.user, pair.claim)
            );
        }
        
        public async Task<FSharpResult<User, IDomainErr>> AddClaimForUserAsync(CmdArgs_User_ChangeClaimForUser cmdArgs){
            // SaveChangesAsync is reached only when the command returns Ok, and the returned value
            // is the user from that command.
            return await (
                from u in UserClaimsMgmtCmds.AddClaimForUser(cmdArgs, this._localizer).ToTask<User, IDomainErr>()
                from r in _userRepo.SaveChangesAsync().WithOkResult<User, IDomainErr>(u)
                select r
            );
        }

        public async Task<FSharpResult<User, IDomainErr>> AddClaimForUserAsync(Input_User_ChangeClaimForUser input){
            return await (
                from cmdArgs in MapInputToCmdArgsAsync(input)
                from user in AddClaimForUserAsync(cmdArgs)
                select user
            );
        }

        /// <summary>
        /// This mirrors the add path: the command runs on the loaded collection, and saving follows
        /// only on success.
        /// </summary>
        public async Task<FSharpResult<User, IDomainErr>> RemoveClaimForUserAsync(CmdArgs_User_ChangeClaimForUser cmdArgs){
            return await (
                from u in UserClaimsMgmtCmds.RemoveClaimForUser(cmdArgs, this._localizer).ToTask<User, IDomainErr>()
                from r in _userRepo.SaveChangesAsync().WithOkResult<User, IDomainErr>(u)
                select r
            );
        }

        public async Task<FSharpResult<User, IDomainErr>> RemoveClaimForUserAsync(Input_User_ChangeClaimForUser input){
            return await (
                from cmdArgs in MapInputToCmdArgsAsync(input)
                from user in RemoveClaimForUserAsync(cmdArgs)
                select user
            );
        }
    }

    /// <summary>
    /// This is the request shape for both add and remove: the account to look up and the id of the
    /// ClaimEntity.
    /// </summary>
    public class Input_User_ChangeClaimForUser{

        public string Account {get; set;}
        
        public int ClaimEntityId {get; set;}
    }
}
