/*
 * An empty contract that declares no members, so resolving it gives callers nothing to call.
 */
namespace FenbeRen.One.Roles
{
    public interface IRoleClaimMappingBiz
    {
    }
}
