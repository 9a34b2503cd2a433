/*
 * Ids of the key and ClaimEntity to link or unlink; ApiKeyBiz looks up both.
 */
using FenbeRen.Zero.Core;

namespace FenbeRen.One.ApiKeys
{
    public class Input_ApiKey_ChangeClaim
    {
        public int ApiKeyId { get; set; }
        public int ClaimEntityId { get; set; }
    }
}
