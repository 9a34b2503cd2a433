/*
 * Commands that attach or detach a ClaimEntity on a user's UserClaims collection, reporting
 * duplicates or absences as IDomainErr results. Nothing is saved here, so callers must persist the
 * user afterwards.
 */
using System.Linq;
using Itminus.FSharpExtensions;
using Microsoft.Extensions.Localization;
using Microsoft.FSharp.Core;
using FenbeRen.One.Claims;
using FenbeRen.Zero.Core;

namespace FenbeRen.One.Users
{
    public static class UserClaimsMgmtCmds {
        
        public static FSharpResult<User, IDomainErr> AddClaimForUser(this CmdArgs_User_ChangeClaimForUser cmdArgs, IStringLocalizer localizer) {
            var user = cmdArgs.User;
            var claim = cmdArgs.ClaimEntity;
            // Matching is by ClaimEntityId, so an already linked claim returns a 400 error rather
            // than adding a second link. UserClaims must already be loaded.
            var uc = user.UserClaims.FirstOrDefault( uc => uc.ClaimEntityId == claim.Id);
            if (uc != null ) {
                return new DummyErr("400", localizer["用户({0})已含有指定Claim(ClaimId={1})",user.Account,claim.Id]).ZErr<User>();
            }
            // Both navigation properties and foreign keys are set, so the new link is consistent
            // before it is saved.
            uc = new UserClaim {
                User = user,
                UserId = user.Id,
                ClaimEntity = claim,
                ClaimEntityId = claim.Id,
            };
            user.UserClaims.Add( uc );
            return FSharpResultFactory.ToOkResult<User, IDomainErr>(user);
        }

        public static FSharpResult<User, IDomainErr> RemoveClaimForUser(this CmdArgs_User_ChangeClaimForUser cmdArgs, IStringLocalizer localizer) {
            var user = cmdArgs.User;
            var claim = cmdArgs.ClaimEntity;
            var uc = user.UserClaims.FirstOrDefault( uc => uc.ClaimEntityId == claim.Id);
            // Removing a claim the user does not have yields a 404 error.
            if (uc == null ) {
                return new DummyErr("404", localizer["用户({0})不含有指定Claim(ClaimId={1})",user.Account,claim.Id]).ZErr<User>();
            }
            user.UserClaims.Remove(uc);
            return FSharpResultFactory.ToOkResult<User, IDomainErr>(user);
        }

    }

    public class CmdArgs_User_ChangeClaimForUser {
        public CmdArgs_User_ChangeClaimForUser(User user, ClaimEntity claimEntity){
            User = user;
            ClaimEntity = claimEntity;
        }

        public User User {get;}
        
        public ClaimEntity ClaimEntity {get;}
        
    }
}
