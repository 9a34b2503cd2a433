/*
 * An internal implementation of the empty contract above, with no state and no members.
 */
namespace FenbeRen.One.Roles
{
    internal class RoleClaimMappingBiz : IRoleClaimMappingBiz
    {
    }
}
