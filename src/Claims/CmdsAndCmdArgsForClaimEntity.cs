/*
 * Command steps on claim entities, and the argument objects that carry their data. Each extension
 * method checks its arguments and returns either an Ok result or a 400 error, without touching
 * storage. Remove and update change the entity object held by the arguments rather than a new one,
 * so the caller saves that same instance afterwards.
 */
using Itminus.FSharpExtensions;
using Microsoft.Extensions.Localization;
using Microsoft.FSharp.Core;
using FenbeRen.Zero.Core;

namespace FenbeRen.One.Claims
{
    public static class ClaimEntityCmds
    {
        /// Add cmds
        public static FSharpResult<ClaimEntity, IDomainErr> AddClaimEntity(this CmdArgs_AddClaimEntity cmdArgs, IStringLocalizer localizer)
        {
            // Null and empty strings are both rejected, and the type is checked before the value,
            // so arguments with both empty report only the ClaimType error.
            if (string.IsNullOrEmpty(cmdArgs.ClaimType))
            {
                return FSharpResultFactory.ToErrResult<ClaimEntity, IDomainErr>(new DummyErr("400", localizer["ClaimType不得为空"]));
            }
            else if (string.IsNullOrEmpty(cmdArgs.ClaimValue))
            {
                return FSharpResultFactory.ToErrResult<ClaimEntity, IDomainErr>(new DummyErr("400", localizer["ClaimValue不得为空"]));
            }
            else
            {
                return FSharpResultFactory.ToOkResult<ClaimEntity, IDomainErr>(
                    new ClaimEntity { ClaimType = cmdArgs.ClaimType, ClaimValue = cmdArgs.ClaimValue, IsDeleted = false });
            }
        }

        /// Remove cmds
        public static FSharpResult<ClaimEntity, IDomainErr> RemoveClaimEntity(this CmdArgs_RemoveClaimEntity cmdArgs, IStringLocalizer localizer)
        {
            // There is no validation here: the entity held by the arguments is flagged as deleted,
            // and the result is always Ok.
            var claimEntity = cmdArgs.ClaimEntity;
            claimEntity.IsDeleted = true;
            return FSharpResultFactory.ToOkResult<ClaimEntity, IDomainErr>(claimEntity);
        }

        /// Update cmd
        public static FSharpResult<ClaimEntity, IDomainErr> UpdateClaimEntity(this CmdArgs_UpdateClaimEntity cmdArgs, IStringLocalizer localizer)
        {
            // These repeat the checks in MapInputToCmdArgsAsync, so update arguments built
            // directly are validated too; the entity is changed only when both values are
            // non-empty.
            if (string.IsNullOrEmpty(cmdArgs.ClaimType))
            {
                return FSharpResultFactory.ToErrResult<ClaimEntity, IDomainErr>(new DummyErr("400", localizer["ClaimType不得为空"]));
            }
            else if (string.IsNullOrEmpty(cmdArgs.ClaimValue))
            {
                return FSharpResultFactory.ToErrResult<ClaimEntity, IDomainErr>(new DummyErr("400", localizer["ClaimValue不得为空"]));
            }
            else
            {
                var claimEntity = cmdArgs.ClaimEntity;
                claimEntity.ClaimType = cmdArgs.ClaimType;
                claimEntity.ClaimValue = cmdArgs.ClaimValue;
                return FSharpResultFactory.ToOkResult<ClaimEntity, IDomainErr>(claimEntity);
            }
        }
    }


    /// <summary>
    /// The argument types cannot be changed after construction; the remove and update arguments
    /// hold the entity instance that the command methods modify.
    /// </summary>
    public class CmdArgs_AddClaimEntity
    {
        public CmdArgs_AddClaimEntity(string claimType, string claimValue)
        {
            ClaimType = claimType;
            ClaimValue = claimValue;
        }

        public string ClaimType { get; }
        public string ClaimValue { get; }
    }

    public class CmdArgs_RemoveClaimEntity
    {
        public CmdArgs_RemoveClaimEntity(ClaimEntity claimEntity)
        {
            ClaimEntity = claimEntity;
        }

        public ClaimEntity ClaimEntity { get; }
    }

    public class CmdArgs_UpdateClaimEntity
    {
        public CmdArgs_UpdateClaimEntity(ClaimEntity claimEntity, string claimType, string claimValue)
        {
            ClaimEntity = claimEntity;
            ClaimType = claimType;
            ClaimValue = claimValue;
        }

        public ClaimEntity ClaimEntity { get; }
        public string ClaimType { get; }
        public string ClaimValue { get; }
    }
}
