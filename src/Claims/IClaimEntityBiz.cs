/*
 * Contract for managing ClaimEntity records. Add takes only a command, while remove and update
 * each take either a command or an input, and every call returns the entity or an IDomainErr.
 */
using Microsoft.Extensions.Localization;
using Microsoft.FSharp.Core;
using FenbeRen.Zero.Core;
using System.Threading.Tasks;

namespace FenbeRen.One.Claims
{
    public interface IClaimEntityBiz
    {
        Task<FSharpResult<ClaimEntity, IDomainErr>> AddAsync(CmdArgs_AddClaimEntity cmdarg);

        Task<FSharpResult<ClaimEntity, IDomainErr>> RemoveAsync(CmdArgs_RemoveClaimEntity cmdarg);
        Task<FSharpResult<ClaimEntity, IDomainErr>> RemoveAsync(Input_RemoveClaimEntity input);

        Task<FSharpResult<ClaimEntity, IDomainErr>> UpdateAsync(CmdArgs_UpdateClaimEntity cmdarg);
        Task<FSharpResult<ClaimEntity, IDomainErr>> UpdateAsync(Input_UpdateClaimEntity input);
    }
}
