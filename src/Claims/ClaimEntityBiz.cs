/*
 * Adds, removes and updates claim entities in three stages. Input objects are mapped into command
 * arguments by loading the entity by Id. The ClaimEntityCmds extension methods then validate and
 * change the entity, and the repo persists the result. Each step returns an FSharpResult, and an
 * error at any stage skips the later steps and is returned as is, carrying a code string and a
 * localized message.
 */
using System.Threading.Tasks;
using Itminus.FSharpExtensions;
using Microsoft.Extensions.Localization;
using Microsoft.FSharp.Core;
using FenbeRen.Zero.Core;

namespace FenbeRen.One.Claims
{
    internal class ClaimEntityBiz : IClaimEntityBiz
    {
        private readonly IClaimEntityRepo _claimRepo;
        private readonly IStringLocalizer<ClaimEntityBiz> _localizer;

        public ClaimEntityBiz(IClaimEntityRepo claimRepo, IStringLocalizer<ClaimEntityBiz> localizer)
        {
            _claimRepo = claimRepo;
            _localizer = localizer;
        }

        /// <summary>
        /// The duplicate lookup runs before the empty-value checks in AddClaimEntity, so an empty
        /// type or value still costs one repo query before failing with 400.
        /// </summary>
        public async Task<FSharpResult<ClaimEntity, IDomainErr>> AddAsync(CmdArgs_AddClaimEntity cmdarg)
        {
            var existingClaimEntity = await _claimRepo.FindByClaimTypeAndValueAsync(cmdarg.ClaimType, cmdarg.ClaimValue);
            if (existingClaimEntity != null)
            {
                return FSharpResultFactory.ToErrResult<ClaimEntity, IDomainErr>(
                    new DummyErr("400", _localizer["服务端已存在相应的Claim：（claimType={0} | claimValue={1}）", cmdarg.ClaimType, cmdarg.ClaimValue]));
            }
            var entityResult = cmdarg.AddClaimEntity(_localizer);
            if (entityResult.IsError)
            {
                return entityResult;
            }
            await _claimRepo.AddAsync(entityResult.ResultValue, true);
            return entityResult;
        }

        /// <summary>
        /// RemoveClaimEntity only sets IsDeleted on the already-loaded entity, and that same
        /// flagged instance is then passed to the repo's RemoveAsync.
        /// </summary>
        public async Task<FSharpResult<ClaimEntity, IDomainErr>> RemoveAsync(CmdArgs_RemoveClaimEntity cmdarg)
        {
            var entityResult = cmdarg.RemoveClaimEntity(_localizer);
            if (entityResult.IsError)
            {
                return entityResult;
            }
            await _claimRepo.RemoveAsync(entityResult.ResultValue, true);
            return entityResult;
        }

        public async Task<FSharpResult<CmdArgs_RemoveClaimEntity, IDomainErr>> MapInputToCmdArgsAsync(Input_RemoveClaimEntity input)
        {
            // An unset int property holds 0, so an Id of 0 is treated as missing and rejected with
            // 400 before any lookup.
            if (input.Id == 0)
            {
                return FSharpResultFactory.ToErrResult<CmdArgs_RemoveClaimEntity, IDomainErr>(new DummyErr("400", _localizer["Id不可为空"]));
            }
            // A null from FindAsync becomes a 404 error; otherwise the found entity is wrapped
            // into the command argument, and the tuple step only carries it to the final
            // projection.
            return await _claimRepo.FindAsync(input.Id)
                .MapNullableToResult<ClaimEntity, IDomainErr>(() => new DummyErr("404", _localizer["找不到相应的ClaimEntity(id={0})", input.Id]))
                .Select(entity => (entity: entity, cmdarg: new CmdArgs_RemoveClaimEntity(entity)))
                .Select(c => c.cmdarg);
        }

        public async Task<FSharpResult<ClaimEntity, IDomainErr>> RemoveAsync(Input_RemoveClaimEntity input)
        {
            // If mapping fails, its error is returned and RemoveAsync(cmdarg) is not called;
            // otherwise the result is the entity flagged as deleted.
            return await MapInputToCmdArgsAsync(input)
                .SelectMany(cmdarg => RemoveAsync(cmdarg), (cmdarg, e) => e);
        }

        /// <summary>
        /// No repo add or remove is called here: UpdateClaimEntity changes the loaded entity in
        /// place, and SaveChangesAsync is relied on to persist that instance.
        /// </summary>
        public async Task<FSharpResult<ClaimEntity, IDomainErr>> UpdateAsync(CmdArgs_UpdateClaimEntity cmdarg)
        {
            var entityResult = cmdarg.UpdateClaimEntity(_localizer);
            if (entityResult.IsError)
            {
                return entityResult;
            }
            await _claimRepo.SaveChangesAsync();
            return entityResult;
        }

        public async Task<FSharpResult<CmdArgs_UpdateClaimEntity, IDomainErr>> MapInputToCmdArgsAsync(Input_UpdateClaimEntity input)
        {
            // Checks run in the order Id, ClaimType, ClaimValue, so only the first failure is
            // reported; for example, Id 0 with an empty ClaimType yields only the Id error.
            if (input.Id == 0)
            {
                return FSharpResultFactory.ToErrResult<CmdArgs_UpdateClaimEntity, IDomainErr>(new DummyErr("400", _localizer["Id不可为空"]));
            }
            else if (string.IsNullOrEmpty(input.ClaimType))
            {
                return FSharpResultFactory.ToErrResult<CmdArgs_UpdateClaimEntity, IDomainErr>(new DummyErr("400", _localizer["ClaimType不得为空"]));
            }
            else if (string.IsNullOrEmpty(input.ClaimValue))
            {
                return FSharpResultFactory.ToErrResult<CmdArgs_UpdateClaimEntity, IDomainErr>(new DummyErr("400", _localizer["ClaimValue不得为空"]));
            }
            return await _claimRepo.FindAsync(input.Id)
                .MapNullableToResult<ClaimEntity, IDomainErr>(() => new DummyErr("404", _localizer["找不到相应的ClaimEntity(id={0})", input.Id]))
                .Select(entity => (entity: entity, cmdarg: new CmdArgs_UpdateClaimEntity(entity, input.ClaimType, input.ClaimValue)))
                .Select(c => c.cmdarg);
        }

        public async Task<FSharpResult<ClaimEntity, IDomainErr>> UpdateAsync(Input_UpdateClaimEntity input)
        {
            return await MapInputToCmdArgsAsync(input)
                .SelectMany(cmdarg => UpdateAsync(cmdarg), (cmdarg, e) => e);
        }
    }
}
