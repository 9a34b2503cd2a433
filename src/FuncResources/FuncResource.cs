using System.Collections.Generic;
using System.Security.Claims;

namespace FenbeRen.One.FuncResources
{
    /// <summary>
    /// A protected function (a page, an API, ...) and the permission claims allowed on it.
    /// </summary>
    public class FuncResource
    {
        public int Id { get; set; }

        public string UniqueName { get; set; } = "";

        public string Description { get; set; } = "";

        public int ParentId { get; set; }

        public int Kind { get; set; }

        public string Tag { get; set; } = "";

        public string Url { get; set; } = "";

        /// <summary>
        /// Soft-delete flag; removal sets it rather than deleting the resource.
        /// </summary>
        public bool IsDeleted { get; set; }

        public bool Configurable { get; set; }

        public IList<Claim> AllowedClaims { get; set; } = new List<Claim>();
    }
}
