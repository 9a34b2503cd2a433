/*
 * Contract for managing FuncResource entries and the permission claims attached to them. Every
 * operation has a command overload and an input overload and returns the resource or an
 * IDomainErr. Permission claims can be allowed one at a time, removed one at a time, or replaced
 * as a whole set.
 */
using System.Threading.Tasks;
using Microsoft.FSharp.Core;
using FenbeRen.One.Claims;
using FenbeRen.Zero.Core;
namespace FenbeRen.One.FuncResources
{
    public interface IFuncResourceBiz
    {
        Task<FSharpResult<FuncResource, IDomainErr>> AddFuncResourceAsync(CmdArgs_AddFuncResource cmdargs);
        Task<FSharpResult<FuncResource, IDomainErr>> AddFuncResourceAsync(Input_AddFuncResource input);

        Task<FSharpResult<FuncResource, IDomainErr>> AllowPermissionClaimAsync(CmdArgs_FuncResourceClaimPermission cmdargs);
        Task<FSharpResult<FuncResource, IDomainErr>> AllowPermissionClaimAsync(Input_FuncResource_ClaimPermission input);

        Task<FSharpResult<FuncResource, IDomainErr>> RemovePermissionClaimAsync(CmdArgs_FuncResourceClaimPermission cmdargs);
        Task<FSharpResult<FuncResource, IDomainErr>> RemovePermissionClaimAsync(Input_FuncResource_ClaimPermission input);

        Task<FSharpResult<FuncResource, IDomainErr>> ReplacePermissionClaimsAsync(CmdArgs_FuncResource_ReplaceClaimPermissions cmdargs);
        Task<FSharpResult<FuncResource, IDomainErr>> ReplacePermissionClaimsAsync(Input_FuncResource_ReplaceClaimPermissions input);

    }
}
