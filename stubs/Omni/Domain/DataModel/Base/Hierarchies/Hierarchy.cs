// Stand-in for the maker's client framework: a store's item hierarchy (catalogue tree).
using System.Collections.Generic;
using MelriVik.Omni.Domain.DataModel.Base.Base;

namespace MelriVik.Omni.Domain.DataModel.Base.Hierarchies
{
    public enum HierarchyLeafType
    {
        Item = 0
    }

    /// <summary>
    /// One root of the catalogue tree; the top level holds nodes only.
    /// </summary>
    public class Hierarchy : Entity
    {
        public string Description { get; set; }
        public List<HierarchyNode> Nodes { get; set; } = new List<HierarchyNode>();
    }

    /// <summary>
    /// Anything shown in the tree: a node (a folder) or a leaf (an item).
    /// </summary>
    public class HierarchyPoint : Entity
    {
        public string Description { get; set; }
        public string ImageId { get; set; }
    }

    public class HierarchyNode : HierarchyPoint
    {
        public List<HierarchyNode> Nodes { get; set; } = new List<HierarchyNode>();
        public List<HierarchyLeaf> Leafs { get; set; } = new List<HierarchyLeaf>();
    }

    /// <summary>
    /// An item in the tree; its Id is the item id.
    /// </summary>
    public class HierarchyLeaf : HierarchyPoint
    {
        public string ItemNo { get; set; }
        public string VariantCode { get; set; }
        public HierarchyLeafType Type { get; set; }
    }
}
