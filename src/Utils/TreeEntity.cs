/*
 * Tree node with an id, optional parent id and name, a CascadeId and a Name; both strings default
 * to empty.
 */
using System.ComponentModel;

namespace FenbeRen.One.Utils
{
    public class TreeEntity
    {
        public int Id { get; set; }

        [Description("父节点流水号")]
        public int? ParentId { get; set; }

        [Description("父节点名称")]
        public string? ParentName { get; set; }

        public string CascadeId { get; set; } = "";

        public string Name {get; set;} = "";

    }
}
