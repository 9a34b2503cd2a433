/*
 * Turns caller input into command arguments and applies function-resource commands, then saves the
 * changed resource through the repository. Each public operation comes in two overloads. The input
 * overload validates the data and looks up what it needs through the repository, producing command
 * arguments or a coded DummyErr. It then hands these to the command-args overload, which runs a
 * pure FuncResourceCmds function and persists the resulting resource. Results travel as
 * FSharpResult values chained with SelectMany, and error messages go through the injected
 * localizer with the offending value formatted in.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Linq;
using System.Threading.Tasks;
using Itminus.FSharpExtensions;
using Microsoft.Extensions.Localization;
using Microsoft.FSharp.Core;
using FenbeRen.Zero.Core;
namespace FenbeRen.One.FuncResources
{
    internal class FuncResourceBiz : IFuncResourceBiz
    {
        private readonly IFuncResourceRepo _resourceRepo;
        private readonly IStringLocalizer<FuncResourceBiz> _localizer;

        public FuncResourceBiz(IFuncResourceRepo resourceRepo, IStringLocalizer<FuncResourceBiz> localizer)
        {
            this._resourceRepo = resourceRepo;
            this._localizer = localizer;
        }

        /// <summary>
        /// Builds the new FuncResource in memory with FuncResourceCmds.AddFuncResource, then adds
        /// it to the repository with saveChanges set to true. WithOkResult wraps the save as a
        /// result carrying that same resource, and the final selector returns it, so the caller
        /// gets the entity that was stored.
        /// </summary>
        public async Task<FSharpResult<FuncResource, IDomainErr>> AddFuncResourceAsync(CmdArgs_AddFuncResource cmdargs) =>
            await FuncResourceCmds.AddFuncResource(cmdargs).ToTask()
            .SelectMany(resource => this._resourceRepo.AddAsync(resource, saveChanges : true).WithOkResult<FuncResource, IDomainErr>(resource),
            (resource, _) => resource);

        /// <summary>
        /// Checks are done in order, so a duplicate name is reported before a missing parent. The
        /// method only reads from the repository and never writes.
        /// </summary>
        public async Task<FSharpResult<CmdArgs_AddFuncResource, IDomainErr>> MapInputToCmdArgsAsync(Input_AddFuncResource input)
        {
            // UniqueName must not already be taken by any stored resource, whatever its other
            // fields are.
            if(await this._resourceRepo.LoadResourceAsync(input.UniqueName) != null)
            {
                return new DummyErr("400", this._localizer["指定的资源名已经存在({0})", input.UniqueName]).ZErr<CmdArgs_AddFuncResource>();
            }

            // The CmdArgs constructor later maps a ParentId of 0 to 1, so the parent is looked up
            // as it will be stored.
            if(await this._resourceRepo.LoadResourceAsync(input.ParentId == 0 ? 1 : input.ParentId) == null)
            {
                // The message shows the raw input value, so for ParentId 0 it reports 0 even
                // though resource 1 was the one looked up.
                return new DummyErr("400", this._localizer["指定的父资源不存在(ParentId={0})", input.ParentId]).ZErr<CmdArgs_AddFuncResource>();
            }

            // Null optional strings become empty strings here because the command-args properties
            // are non-nullable. The raw ParentId is passed on, and the constructor applies the
            // 0-to-1 mapping.
            return new CmdArgs_AddFuncResource(
                uniqueName : input.UniqueName ,
                parentId : input.ParentId ,
                kind : input.Kind,
                tag : input.Tag ?? string.Empty,
                url : input.Url ?? string.Empty,
                description : input.Description ?? string.Empty).ZOk();
        }

        /// <summary>
        /// Runs validation first, then passes the validated arguments to the command-args overload.
        /// </summary>
        public async Task<FSharpResult<FuncResource, IDomainErr>> AddFuncResourceAsync(Input_AddFuncResource input) =>
            await MapInputToCmdArgsAsync(input)
            .SelectMany(cmd => this.AddFuncResourceAsync(cmd),
            (cmd, resource) => resource);

        /// <summary>
        /// Unlike the add mapping, this one checks only the input fields and that the resource
        /// exists; it does not look at the claims already attached.
        /// </summary>
        public async Task<FSharpResult<CmdArgs_FuncResourceClaimPermission, IDomainErr>> MapInputToCmdArgsAsync(Input_FuncResource_ClaimPermission input)
        {
            // FuncResourceId 0 is treated as "not supplied", so it is rejected with a 400 before
            // any database lookup.
            if(input.FuncResourceId == 0)
            {
                return new DummyErr("400", this._localizer["FuncResourceId不可为空"])
                .ToErrResult<CmdArgs_FuncResourceClaimPermission,IDomainErr>();
            }

            if(String.IsNullOrEmpty(input.ClaimType))
            {
                return new DummyErr("400", this._localizer["ClaimType不可为空"])
                .ToErrResult<CmdArgs_FuncResourceClaimPermission,IDomainErr>();
            }

            if(String.IsNullOrEmpty(input.ClaimValue))
            {
                return new DummyErr("400", this._localizer["ClaimValue不可为空"])
                .ToErrResult<CmdArgs_FuncResourceClaimPermission,IDomainErr>();
            }

            // A null from FindAsync becomes a 404 error. A found resource is wrapped together with
            // the claim type and value so that the command can change that tracked instance.
            return await this._resourceRepo.FindAsync(input.FuncResourceId)
            .MapNullableToResult<FuncResource, IDomainErr>(()=> new DummyErr("404", this._localizer["指定的FuncResource不存在(id={0})", input.FuncResourceId]))
            .Select(resource => new {
                resource,
                cmdarg = new CmdArgs_FuncResourceClaimPermission(funcResource : resource, claimType: input.ClaimType, claimValue: input.ClaimValue)
            })
            .Select(c => c.cmdarg);
        }

        /// <summary>
        /// The command adds the claim to the resource's AllowedClaims list in memory, and
        /// UpdateResouceAsync then saves that change. The selector returns the resource that
        /// WithOkResult carries.
        /// </summary>
        public async Task<FSharpResult<FuncResource, IDomainErr>> AllowPermissionClaimAsync(CmdArgs_FuncResourceClaimPermission cmdargs) =>
            await FuncResourceCmds.AllowPermissionClaim(cmdargs).ToTask()
            .SelectMany(c => this._resourceRepo.UpdateResouceAsync(c).WithOkResult<FuncResource, IDomainErr>(c),
            (c,z) => z);

        public async Task<FSharpResult<FuncResource, IDomainErr>> AllowPermissionClaimAsync(Input_FuncResource_ClaimPermission input) =>
            await this.MapInputToCmdArgsAsync(input)
            .SelectMany(cmdarg => this.AllowPermissionClaimAsync(cmdarg),
            (cmdarg, resource) => resource );

        /// <summary>
        /// Same pattern as allowing a claim: the command removes the matching claim in memory
        /// before the update is saved.
        /// </summary>
        public async Task<FSharpResult<FuncResource, IDomainErr>> RemovePermissionClaimAsync(CmdArgs_FuncResourceClaimPermission cmdargs) =>
            await FuncResourceCmds.RemovePermissionClaim(cmdargs).ToTask()
            .SelectMany(c => this._resourceRepo.UpdateResouceAsync(c).WithOkResult<FuncResource, IDomainErr>(c),
            (c,z) => z);

        public async Task<FSharpResult<FuncResource, IDomainErr>> RemovePermissionClaimAsync(Input_FuncResource_ClaimPermission input) =>
            await this.MapInputToCmdArgsAsync(input)
            .SelectMany(cmdarg => this.RemovePermissionClaimAsync(cmdarg),
            (cmdarg, resource) => resource );

        /// <summary>
        /// The resource's whole AllowedClaims list is swapped for the supplied one, then saved
        /// through UpdateResouceAsync.
        /// </summary>
        public async Task<FSharpResult<FuncResource, IDomainErr>> ReplacePermissionClaimsAsync(CmdArgs_FuncResource_ReplaceClaimPermissions cmdargs) =>
            await FuncResourceCmds.ReplacePermissionClaims(cmdargs).ToTask()
            .SelectMany(c => this._resourceRepo.UpdateResouceAsync(c).WithOkResult<FuncResource, IDomainErr>(c),
            (c,z) => z);

        public async Task<FSharpResult<FuncResource, IDomainErr>> ReplacePermissionClaimsAsync(Input_FuncResource_ReplaceClaimPermissions input) =>
            await MapInputToCmdArgsAsync(input)
            .SelectMany(cmdarg => this.ReplacePermissionClaimsAsync(cmdarg),
            (cmdarg, op) => op);

        public async Task<FSharpResult<CmdArgs_FuncResource_ReplaceClaimPermissions, IDomainErr>> MapInputToCmdArgsAsync(Input_FuncResource_ReplaceClaimPermissions input)
        {
            if(input.FuncResourceId == 0)
            {
                return new DummyErr("400", this._localizer["FuncResourceId不可为空"])
                .ToErrResult<CmdArgs_FuncResource_ReplaceClaimPermissions,IDomainErr>();
            }

            // A null Claims list is normalised to an empty list on the caller's own input object.
            // An empty list therefore means "replace with nothing", which clears every allowed
            // claim.
            input.Claims = input.Claims ?? new List<ClaimItem>();
            // Each ClaimItem becomes a System.Security.Claims.Claim before the resource is looked
            // up. ClaimItem defaults its fields to empty strings, but a field explicitly set to
            // null makes the Claim constructor throw here, even if the resource does not exist.
            var claims = input.Claims.Select(c => new Claim(c.ClaimType,c.ClaimValue)).ToList();

            return await this._resourceRepo.FindAsync(input.FuncResourceId)
            .MapNullableToResult<FuncResource, IDomainErr>(()=> new DummyErr("404", this._localizer["指定的FuncResource不存在(id={0})", input.FuncResourceId]))
            .Select(resource => new {
                resource,
                cmdarg = new CmdArgs_FuncResource_ReplaceClaimPermissions(funcResource : resource, claims: claims)
            })
            .Select(c => c.cmdarg);
        }
    }


    /// <summary>
    /// Raw data for creating a resource. Only UniqueName and the parent are validated; Kind is
    /// passed through unchecked.
    /// </summary>
    public class Input_AddFuncResource
    {
        public string UniqueName { get; set; } = string.Empty;
        public string? Description { get; set; }
        /// <summary>
        /// 0 means "no parent given" and ends up as parent 1.
        /// </summary>
        public int ParentId { get; set; }
        public int Kind { get; set; }
        public string? Tag { get; set; }
        public string? Url { get; set; }
    }

    public class Input_FuncResource_ClaimPermission
    {
        public Input_FuncResource_ClaimPermission(
            int funcResourceId,
            string claimType,
            string claimValue){
            this.FuncResourceId = funcResourceId;
            this.ClaimType = claimType;
            this.ClaimValue = claimValue;
        }

        public int FuncResourceId { get; set; }
        public string? ClaimType { get; set; }
        public string? ClaimValue { get; set; }
    }

    /// <summary>
    /// Claims may be null; the mapping treats null the same as an empty list.
    /// </summary>
    public class Input_FuncResource_ReplaceClaimPermissions
    {
        public Input_FuncResource_ReplaceClaimPermissions(
            int funcResourceId,
            IList<ClaimItem> claims){
            this.FuncResourceId = funcResourceId;
            this.Claims = claims;
        }

        public int FuncResourceId { get; set; }
        public IList<ClaimItem>? Claims { get; set; }
    }


    /// <summary>
    /// Plain type/value pair used on input instead of Claim, so that callers can bind it as data.
    /// </summary>
    public class ClaimItem
    {
        public string ClaimType { get; set; } = string.Empty;
        public string ClaimValue { get; set; } = string.Empty;
    }
}
