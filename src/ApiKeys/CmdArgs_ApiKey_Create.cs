/*
 * Create command that builds a new ApiKey with Valid set to true and an empty claim list, always
 * as a success. It ignores the localizer and saves nothing.
 */
using Microsoft.Extensions.Localization;
using Microsoft.FSharp.Core;
using FenbeRen.Zero.Core;
using System.Collections.Generic;

namespace FenbeRen.One.ApiKeys
{
    public class CmdArgs_ApiKey_Create
    {
        /// <summary>
        /// The strings default to empty, so unset properties are copied as empty strings, not null.
        /// </summary>
        public string ClientIdentifier { get; set; } = string.Empty;
        public string Token { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public ApiKeyType KeyType { get; set; }
        public FSharpResult<ApiKey, IDomainErr> Execute(IStringLocalizer localizer)
        {
            var apikey = new ApiKey
            {
                ClientIdentifier = ClientIdentifier,
                Token = Token,
                Description = Description,
                Valid = true,
                Claims = new List<ApiKeyClaim>(),
                ApiKeyType = KeyType
            };
            return apikey.ZOk();
        }
    }
}
