// Stands in for the host's role query (a database in a real host): the caller says with AddChild
// which role is a child of which.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenbeRen.One.Claims;
using FenbeRen.One.Roles;

namespace InMemoryRepos
{
    public class InMemoryRoleQry : IRoleQry
    {
        private readonly List<(int ParentId, ClaimEntity Child)> _links = new List<(int ParentId, ClaimEntity Child)>();

        public void AddChild(int parentRoleId, ClaimEntity childRole) => _links.Add((parentRoleId, childRole));

        public Task<IList<ClaimEntity>> ListChildrenAsync(int id) =>
            Task.FromResult<IList<ClaimEntity>>(_links.Where(l => l.ParentId == id).Select(l => l.Child).ToList());
    }
}
