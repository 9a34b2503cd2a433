/*
 * Kinds of API key stored in ApiKey.ApiKeyType. Numbering starts at 1, so default(ApiKeyType),
 * which is 0, matches no named member.
 */
namespace FenbeRen.One.ApiKeys
{
    public enum ApiKeyType
    {
        Substation = 1,
        Admin = 2
    }
}
