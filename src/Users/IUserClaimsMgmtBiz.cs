using System.Threading.Tasks;
using Microsoft.FSharp.Core;
using FenbeRen.Zero.Core;

namespace FenbeRen.One.Users
{
    /// <summary>
    /// Adds a claim entity to a user or removes it, with command and input overloads.
    /// </summary>
    public interface IUserClaimsMgmtBiz
    {
        Task<FSharpResult<CmdArgs_User_ChangeClaimForUser, IDomainErr>> MapInputToCmdArgsAsync(Input_User_ChangeClaimForUser input);

        Task<FSharpResult<User, IDomainErr>> AddClaimForUserAsync(CmdArgs_User_ChangeClaimForUser cmdArgs);
        Task<FSharpResult<User, IDomainErr>> AddClaimForUserAsync(Input_User_ChangeClaimForUser input);

        Task<FSharpResult<User, IDomainErr>> RemoveClaimForUserAsync(CmdArgs_User_ChangeClaimForUser cmdArgs);
        Task<FSharpResult<User, IDomainErr>> RemoveClaimForUserAsync(Input_User_ChangeClaimForUser input);
    }
}
