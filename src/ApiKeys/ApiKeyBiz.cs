/*
 * Application service for API keys that chains each operation as a task of FSharpResult, so a step
 * after an error is not run and the error is returned instead. Id-based overloads first resolve
 * the ApiKey through MapId2ApiKey, and for claims also the ClaimEntity, then wrap them in a
 * command object and delegate to the command overload. That overload runs the command's in-memory
 * domain step and then persists through the repository. Creation adds a new entity, while disable,
 * enable and claim changes only mutate an existing entity and call SaveChangesAsync.
 */
using Itminus.FSharpExtensions;
using Microsoft.Extensions.Localization;
using Microsoft.FSharp.Core;
using FenbeRen.One.Claims;
using FenbeRen.One.Users;
using FenbeRen.Zero.Core;
using System;
using System.Linq;
using System.Threading.Tasks;


namespace FenbeRen.One.ApiKeys
{
    internal class ApiKeyBiz : IApiKeyBiz
    {
        /// <summary>
        /// Only the API key repository writes here; the ClaimEntity repository is used just to look
        /// up the claim to link or unlink.
        /// </summary>
        private readonly IApiKeyRepo _apikeyRepo;
        private readonly IClaimEntityRepo _claimEntityRepo;
        private readonly IPasswordHasher _passwordHasher;
        private readonly IStringLocalizer<ApiKeyBiz> _localizer;

        public ApiKeyBiz(IApiKeyRepo apikeyRepo, IClaimEntityRepo claimEntityRepo, IPasswordHasher passwordHasher, IStringLocalizer<ApiKeyBiz> localizer)
        {
            _apikeyRepo = apikeyRepo;
            _claimEntityRepo = claimEntityRepo;
            _passwordHasher = passwordHasher;
            _localizer = localizer;
        }

        #region impl of Create

        /// <summary>
        /// Not part of IApiKeyBiz. The create command builds the entity, AddAsync stores it, and
        /// the ValueTuple produced by the add step is dropped, so the result carries the command's
        /// ApiKey. Its Id is whatever the repository set on it.
        /// </summary>
        private async Task<FSharpResult<ApiKey, IDomainErr>> CreateAsync(CmdArgs_ApiKey_Create cmd)
        {
            return await cmd.Execute(_localizer).ToTask()
            .SelectMany<ApiKey, IDomainErr, ValueTuple, ApiKey>(
                (evt) => _apikeyRepo.AddAsync(evt, true).ZOkWith(default(ValueTuple)),
                (evt, _) => evt);
        }

        public async Task<FSharpResult<ApiKey, IDomainErr>> CreateAsync(Input_ApiKey_Create input)
        {
            // A fresh random token is made on every call and the caller cannot choose it. The
            // caller only gets the token back through the ApiKey in the success result.
            var pass = _passwordHasher.GenerateRandomPassword(16);
            return await CreateAsync(new CmdArgs_ApiKey_Create
            {
                ClientIdentifier = input.ClientIdentifier,
                Token = pass,
                Description = input.Description,
                KeyType = input.KeyType
            });
        }
        #endregion

        #region impl of disable/enable ApiKey

        /// <summary>
        /// Turns an id into a result: a missing key becomes a DummyErr with code "404", so no
        /// id-based overload builds a command or saves anything for an unknown id.
        /// </summary>
        private async Task<FSharpResult<ApiKey, IDomainErr>> MapId2ApiKey(int apiKeyId)
        {
            var apikey = await _apikeyRepo.FindAsync(apiKeyId);
            if (apikey == null)
            {
                return new DummyErr(Code: "404", Message: $"指定条件的{nameof(ApiKey)}不存在(id={apiKeyId})").ZErr<ApiKey>();
            }
            return apikey.ZOk();
        }

        /// <summary>
        /// There is no Add or Update call, so the Valid change reaches storage only if
        /// SaveChangesAsync covers the passed instance, as it does for a key obtained through
        /// MapId2ApiKey.
        /// </summary>
        public async Task<FSharpResult<ApiKey, IDomainErr>> DisableAsync(CmdArgs_ApiKey_Disable cmd)
        {
            return await cmd.Execute(_localizer).ToTask()
            .SelectMany<ApiKey, IDomainErr, ValueTuple, ApiKey>(
                (evt) => _apikeyRepo.SaveChangesAsync().ZOkWith(default(ValueTuple)),
                (evt, _) => evt
            );
        }

        public async Task<FSharpResult<ApiKey, IDomainErr>> DisableAsync(int id)
        {
            // Example: DisableAsync(7) with no key 7 returns the "404" error and never calls
            // SaveChangesAsync. Otherwise the tuple carries the command to the command overload,
            // whose result is returned as is.
            return await MapId2ApiKey(apiKeyId: id)
            .Select(apikey => (apikey, new CmdArgs_ApiKey_Disable(apikey)))
            .SelectMany(c => DisableAsync(c.Item2), (c, evt) => evt);

        }

        /// <summary>
        /// Mirror of DisableAsync: sets Valid to true and saves, with the same reliance on
        /// SaveChangesAsync seeing the passed instance.
        /// </summary>
        public async Task<FSharpResult<ApiKey, IDomainErr>> EnableAsync(CmdArgs_ApiKey_Enable cmd)
        {
            return await cmd.Execute(_localizer).ToTask()
            .SelectMany<ApiKey, IDomainErr, ValueTuple, ApiKey>(
                (evt) => _apikeyRepo.SaveChangesAsync().ZOkWith(default(ValueTuple)),
                (evt, _) => evt);
        }

        public async Task<FSharpResult<ApiKey, IDomainErr>> EnableAsync(int id)
        {
            return await MapId2ApiKey(id)
            .Select(apikey => (apikey, cmd: new CmdArgs_ApiKey_Enable(apikey)))
            .SelectMany(c => EnableAsync(c.cmd), (c, evt) => evt);
        }

        #endregion

        #region impl of AddClaimAsync
        /// <summary>
        /// The command adds the link in memory; the save step hands the same key back through
        /// ZOkWith(u), and the selector returns it.
        /// </summary>
        public async Task<FSharpResult<ApiKey, IDomainErr>> AddClaimAsync(CmdArgs_ApiKey_ChangeClaim cmdArgs)
        {
            return await cmdArgs.AddClaimForApiKey(_localizer).ToTask()
            .SelectMany<ApiKey, IDomainErr, ApiKey, ApiKey>(
                (u) => _apikeyRepo.SaveChangesAsync().ZOkWith(u),
                (u, r) => r
            );
        }

        public async Task<FSharpResult<ApiKey, IDomainErr>> AddClaimAsync(Input_ApiKey_ChangeClaim input)
        {
            // Order matters: a missing key gives "404" before the ClaimEntity is looked up, a
            // missing ClaimEntity gives "404" before any change, and an existing link gives "400"
            // from the command.
            return await MapId2ApiKey(input.ApiKeyId)
            .SelectMany(apikey =>
            {
                return _claimEntityRepo.FindAsync(input.ClaimEntityId).ZCheckNotNull("404", _localizer["找不到指定的ClaimEntity(ClaimEntityId={0})", input.ClaimEntityId]);
            },
            (apikey, claim) => (apikey, claim))
            .Select(c => (c, cmdargs: new CmdArgs_ApiKey_ChangeClaim(c.apikey, c.claim)))
            .SelectMany(c => AddClaimAsync(c.cmdargs), (c, added) => added);

        }

        #endregion

        #region impl of RemoveClaimAsync

        public async Task<FSharpResult<ApiKey, IDomainErr>> RemoveClaimAsync(CmdArgs_ApiKey_ChangeClaim cmdArgs)
        {
            return await cmdArgs.RemoveClaimForApiKey(_localizer).ToTask()
            .SelectMany<ApiKey, IDomainErr, ApiKey, ApiKey>(
                (u) => _apikeyRepo.SaveChangesAsync().ZOkWith(u),
                (u, r) => r
            );
        }

        /// <summary>
        /// Same lookups and errors as AddClaimAsync(input), except that a key not linked to the
        /// claim gives "404" from the command.
        /// </summary>
        public async Task<FSharpResult<ApiKey, IDomainErr>> RemoveClaimAsync(Input_ApiKey_ChangeClaim input)
        {
            return await MapId2ApiKey(input.ApiKeyId)
            .SelectMany(apikey =>
            {
                return _claimEntityRepo.FindAsync(input.ClaimEntityId).ZCheckNotNull("404", _localizer["找不到指定的ClaimEntity(ClaimEntityId={0})", input.ClaimEntityId]);
            },
            (apikey, claim) => (apikey, claim))
            .Select(c => (c, cmdargs: new CmdArgs_ApiKey_ChangeClaim(c.apikey, c.claim)))
            .SelectMany(c => RemoveClaimAsync(c.cmdargs), (c, removed) => removed);
        }
        #endregion
    }
}
