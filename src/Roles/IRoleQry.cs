using System.Collections.Generic;
using System.Threading.Tasks;
using FenbeRen.One.Claims;

namespace FenbeRen.One.Roles
{
    /// <summary>
    /// Queries over roles, which are claim entities of type ClaimTypes.Role; handed in by the host.
    /// </summary>
    public interface IRoleQry
    {
        /// <summary>
        /// The child roles of the role claim entity with that id.
        /// </summary>
        Task<IList<ClaimEntity>> ListChildrenAsync(int id);
    }
}
