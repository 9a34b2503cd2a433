/*
 * Repository for FuncResource entries. It loads one resource by id or unique name, lists all
 * resources, lists the resources tied to one claim type and value or to a list of ClaimItem, and
 * updates a resource.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using FenbeRen.Zero.Core;
using FenbeRen.One.Claims;

namespace FenbeRen.One.FuncResources
{
    public interface IFuncResourceRepo : IRepository<int, FuncResource>
    {
        Task<FuncResource> LoadResourceAsync(string uniqueName);

        Task<IList<FuncResource>> LoadAllResoucesAsync();
        Task<IList<FuncResource>> ListFuncResourcesForClaimAsync(string claimType, string claimValue);
        Task<IList<FuncResource>> ListFuncResourcesForClaimAsync(IList<ClaimItem> claims);
        Task<FuncResource> LoadResourceAsync(int id);
        Task<FuncResource> LoadResourceByUniqueNameAsync(string uniqueName);
        Task UpdateResouceAsync(FuncResource res);
    }
}
