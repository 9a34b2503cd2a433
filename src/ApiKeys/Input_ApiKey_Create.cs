/*
 * Create request that carries no token, since ApiKeyBiz generates one. Its strings default to
 * empty.
 */
using FenbeRen.Zero.Core;

namespace FenbeRen.One.ApiKeys
{
    public class Input_ApiKey_Create
    {
        public string ClientIdentifier { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public ApiKeyType KeyType { get; set; }
    }
}
