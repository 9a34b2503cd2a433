/*
 * Holds the pure domain commands for function resources and the argument objects they take. Each
 * command either builds a new FuncResource or changes the FuncResource carried in its arguments in
 * place, then returns it wrapped in an Ok result. None of them touch storage, so the caller has to
 * persist the returned resource. None of the commands shown here ever return an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using Microsoft.FSharp.Core;
using Z = FenbeRen.Zero.Core.IDomainFShaprExtensions;

using FenbeRen.Zero.Core;

namespace FenbeRen.One.FuncResources
{
    public static class FuncResourceCmds
    {
        /// <summary>
        /// New resources always start as not deleted and configurable, with an empty claim list
        /// that later commands add to.
        /// </summary>
        public static FSharpResult<FuncResource, IDomainErr> AddFuncResource(this CmdArgs_AddFuncResource cmdarg)=>
            Z.ZOk(new FuncResource{
                UniqueName = cmdarg.UniqueName,
                Url = cmdarg.Url,
                Tag = cmdarg.Tag,
                ParentId = cmdarg.ParentId,
                Kind = cmdarg.Kind,
                IsDeleted = false,
                Description = cmdarg.Description,
                Configurable = true,
                AllowedClaims = new List<Claim>(),
            });

        /// <summary>
        /// This is a soft delete: the resource's IsDeleted flag is set on the passed-in instance,
        /// and nothing is removed.
        /// </summary>
        public static FSharpResult<FuncResource, IDomainErr> RemoveFuncResource(this CmdArgs_RemoveFuncResource cmdarg){
            cmdarg.FuncResource.IsDeleted = true;
            return Z.ZOk(cmdarg.FuncResource);
        }

        public static FSharpResult<FuncResource, IDomainErr> AllowPermissionClaim(this CmdArgs_FuncResourceClaimPermission cmdarg){
            var claims = cmdarg.FuncResource.AllowedClaims;
            // Type and Value are compared with ==, an exact ordinal match. Allowing a pair that is
            // already present changes nothing, so repeated calls are idempotent.
            var match = claims.FirstOrDefault(c => c.Type == cmdarg.ClaimType && c.Value == cmdarg.ClaimValue);
            if(match == null){
                match = new Claim(cmdarg.ClaimType,cmdarg.ClaimValue);
                claims.Add(match);
            }
            return Z.ZOk(cmdarg.FuncResource);
        }

        public static FSharpResult<FuncResource, IDomainErr> RemovePermissionClaim(this CmdArgs_FuncResourceClaimPermission cmdarg){
            var claims = cmdarg.FuncResource.AllowedClaims;
            // Only the first matching claim is removed, as that same instance. A claim that is not
            // present is ignored and still gives Ok.
            var match = claims.FirstOrDefault(c => c.Type == cmdarg.ClaimType && c.Value == cmdarg.ClaimValue);
            if(match != null){
                claims.Remove(match);
            }
            return Z.ZOk(cmdarg.FuncResource);
        }

        /// <summary>
        /// The resource keeps a reference to the supplied list rather than a copy, so later changes
        /// to cmdarg.Claims show up on the resource too.
        /// </summary>
        public static FSharpResult<FuncResource, IDomainErr> ReplacePermissionClaims(CmdArgs_FuncResource_ReplaceClaimPermissions cmdarg){
            cmdarg.FuncResource.AllowedClaims = cmdarg.Claims;
            return Z.ZOk(cmdarg.FuncResource);
        }
    }


    public class CmdArgs_AddFuncResource
    {

        public CmdArgs_AddFuncResource(
            string uniqueName,
            int parentId,
            int kind = 0,
            string tag = "",
            string url = "",
            string description = "") {
            UniqueName = uniqueName;
            Description = description;
            // Example: parentId 0 is stored as 1, while parentId 7 stays 7.
            ParentId = parentId == 0 ? 1 : parentId;
            Kind = kind;
            Tag = tag;
            Url = url;
        }

        public string UniqueName { get; }

        public string Description { get; }

        public int ParentId { get; }

        public int Kind { get; }

        public string Tag { get; }

        public string Url { get; }
    }

    public class CmdArgs_RemoveFuncResource
    {
        public CmdArgs_RemoveFuncResource(FuncResource funcResource){
            this.FuncResource = funcResource;
        }

        public FuncResource FuncResource {get;}
    }

    public class CmdArgs_FuncResourceClaimPermission
    {
        public CmdArgs_FuncResourceClaimPermission(
            FuncResource funcResource,
            string claimType,
            string claimValue
        ){
            this.FuncResource = funcResource;
            this.ClaimType = claimType;
            this.ClaimValue = claimValue;
        }

        public FuncResource FuncResource {get; set;}
        public string ClaimType { get; set; }
        public string ClaimValue { get; set; }
    }


    public class CmdArgs_FuncResource_ReplaceClaimPermissions
    {
        public CmdArgs_FuncResource_ReplaceClaimPermissions(
            FuncResource funcResource,
            IList<Claim> claims
        ){
            this.FuncResource = funcResource;
            this.Claims = claims;
        }

        public FuncResource FuncResource {get; set;}
        public IList<Claim> Claims { get; set; }
    }
}
