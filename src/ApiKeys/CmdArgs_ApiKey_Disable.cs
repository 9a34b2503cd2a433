/*
 * Disable command: sets Valid to false on its key in memory and always returns success. The
 * localizer is unused, and saving is left to ApiKeyBiz.
 */
using Microsoft.Extensions.Localization;
using Microsoft.FSharp.Core;
using FenbeRen.Zero.Core;

namespace FenbeRen.One.ApiKeys
{
    public class CmdArgs_ApiKey_Disable
    {
        public CmdArgs_ApiKey_Disable(ApiKey apiKey)
        {
            ApiKey = apiKey;
        }

        public ApiKey ApiKey { get; set; }

        public FSharpResult<ApiKey, IDomainErr> Execute(IStringLocalizer localizer)
        {
            this.ApiKey.Valid = false;
            return this.ApiKey.ZOk();
        }
    }
}
