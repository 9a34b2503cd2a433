/*
 * Link entity between an ApiKey and a ClaimEntity, plus the command that adds or removes such a
 * link on a key's Claims collection. Both operations only change the in-memory collection and
 * return the key as a result, leaving saving to ApiKeyBiz. A key whose Claims is null is given an
 * empty list first, so it behaves like a key with no claims.
 */
using Itminus.FSharpExtensions;
using Microsoft.Extensions.Localization;
using Microsoft.FSharp.Core;
using FenbeRen.One.Claims;
using FenbeRen.Zero.Core;
using System.Collections.Generic;
using System.Linq;


namespace FenbeRen.One.ApiKeys
{
    /// <summary>
    /// 领域模型，ApiKey关联到的Claim
    /// </summary>
    public class ApiKeyClaim
    {
        public int Id { get; set; }

        public int ApiKeyId { get; set; }
        public int ClaimEntityId { get; set; }

        public ApiKey ApiKey { get; set; }
        public ClaimEntity ClaimEntity { get; set; }
    }

    public class CmdArgs_ApiKey_ChangeClaim
    {
        /// <summary>
        /// Neither argument is checked for null, and both are dereferenced by AddClaimForApiKey and
        /// RemoveClaimForApiKey.
        /// </summary>
        public CmdArgs_ApiKey_ChangeClaim(ApiKey apikey, ClaimEntity claimEntity)
        {
            ApiKey = apikey;
            ClaimEntity = claimEntity;
        }

        public ApiKey ApiKey { get; }
        public ClaimEntity ClaimEntity { get; }


        #region impl of AddClaimAsync

        public FSharpResult<ApiKey, IDomainErr> AddClaimForApiKey(IStringLocalizer localizer)
        {
            var apikey = this.ApiKey;
            var claim = this.ClaimEntity;

            if (apikey.Claims == null)
            {
                apikey.Claims = new List<ApiKeyClaim>();
            }
            // Links are matched only by ClaimEntityId against claim.Id; the navigation properties
            // are not compared.
            var existingClaim = apikey.Claims.FirstOrDefault(uc => uc.ClaimEntityId == claim.Id);
            if (existingClaim != null)
            {
                // Example: if key 3 is already linked to claim 5, the result is a "400" error and
                // the list is left as it was.
                return new DummyErr(Code: "400", Message: localizer["ApiKey({0})已含有指定Claim(ClaimId={1})", apikey.Id, claim.Id]).ZErr<ApiKey>();
            }
            // The ids are copied from apikey.Id and claim.Id at this moment, and the navigation
            // properties are set as well.
            existingClaim = new ApiKeyClaim
            {
                ApiKey = apikey,
                ApiKeyId = apikey.Id,
                ClaimEntity = claim,
                ClaimEntityId = claim.Id
            };
            apikey.Claims.Add(existingClaim);
            return apikey.ZOk();
        }

        #endregion

        #region impl of RemoveClaimAsync

        /// <summary>
        /// A key that lacks the claim, with or without other claims, gives a "404" error.
        /// </summary>
        public FSharpResult<ApiKey, IDomainErr> RemoveClaimForApiKey(IStringLocalizer localizer)
        {
            var apikey = this.ApiKey;
            var claim = this.ClaimEntity;
            if (apikey.Claims == null)
            {
                apikey.Claims = new List<ApiKeyClaim>();
            }

            var existingClaim = apikey.Claims.FirstOrDefault(uc => uc.ClaimEntityId == claim.Id);
            if (existingClaim == null)
            {
                return new DummyErr(Code: "404", Message: localizer["ApiKey({0})不含有指定Claim(ClaimId={1})", apikey.Id, claim.Id]).ZErr<ApiKey>();
            }
            // Only the first matching link is removed.
            apikey.Claims.Remove(existingClaim);
            return apikey.ZOk();
        }
        #endregion
    }
}
