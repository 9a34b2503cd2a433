/*
 * Contract of the API key service, where every operation returns the ApiKey or an IDomainErr in a
 * task. Disable, enable and both claim changes each have a command overload and an id or input
 * overload. Create has only the input form, so the token is always generated by the
 * implementation.
 */
using Microsoft.FSharp.Core;
using FenbeRen.Zero.Core;
using System.Threading.Tasks;

namespace FenbeRen.One.ApiKeys
{
    public interface IApiKeyBiz
    {
        Task<FSharpResult<ApiKey, IDomainErr>> CreateAsync(Input_ApiKey_Create input);

        Task<FSharpResult<ApiKey, IDomainErr>> DisableAsync(CmdArgs_ApiKey_Disable cmd);
        Task<FSharpResult<ApiKey, IDomainErr>> DisableAsync(int id);

        Task<FSharpResult<ApiKey, IDomainErr>> EnableAsync(CmdArgs_ApiKey_Enable cmd);
        Task<FSharpResult<ApiKey, IDomainErr>> EnableAsync(int id);

        Task<FSharpResult<ApiKey, IDomainErr>> AddClaimAsync(CmdArgs_ApiKey_ChangeClaim cmdArgs);
        Task<FSharpResult<ApiKey, IDomainErr>> AddClaimAsync(Input_ApiKey_ChangeClaim input);

        Task<FSharpResult<ApiKey, IDomainErr>> RemoveClaimAsync(Input_ApiKey_ChangeClaim input);
        Task<FSharpResult<ApiKey, IDomainErr>> RemoveClaimAsync(CmdArgs_ApiKey_ChangeClaim cmdArgs);
    }
}
