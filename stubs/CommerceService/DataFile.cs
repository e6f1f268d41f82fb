// Stand-in for the commerce web service: the shape of data.json, the data the service starts with.
using System.Collections.Generic;
using MelriVik.Omni.Domain.DataModel.Base.Retail;
using MelriVik.Omni.Domain.DataModel.Base.Setup;

namespace CommerceService
{
    public class DataFile
    {
        public Currency Currency { get; set; }

        /// <summary>
        /// The value of one loyalty point in the currency.
        /// </summary>
        public decimal PointRate { get; set; }

        /// <summary>
        /// Share of a card payment given back as points (in point value).
        /// </summary>
        public decimal PointsEarnedPercent { get; set; }

        public List<UnitOfMeasure> Units { get; set; } = new List<UnitOfMeasure>();
        public List<StoreData> Stores { get; set; } = new List<StoreData>();
        public List<ItemData> Items { get; set; } = new List<ItemData>();
        public List<CategoryData> Categories { get; set; } = new List<CategoryData>();
        public List<NodeData> Hierarchies { get; set; } = new List<NodeData>();
        public List<OfferData> Offers { get; set; } = new List<OfferData>();

        /// <summary>
        /// Web pages the service serves (path to HTML), e.g. the terms the profile points at.
        /// </summary>
        public Dictionary<string, string> Pages { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Scan-and-go flags by store id; "" is the default profile, which a store's own flags
        /// override. Enum flags may be given by name.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> Profiles { get; set; } = new Dictionary<string, Dictionary<string, string>>();

        public List<MemberData> Members { get; set; } = new List<MemberData>();
    }

    /// <summary>
    /// A store as it is served, plus what only the service uses: its opening hours written
    /// short ("08:00-22:00", every day) and its basket check rule (every Nth order of the store,
    /// and every order over an amount; 0 turns a rule off).
    /// </summary>
    public class StoreData : Store
    {
        public string OpeningHours { get; set; }
        public int CheckEveryNth { get; set; }
        public decimal CheckOverAmount { get; set; }

        public bool ShouldSerializeOpeningHours() => false;
        public bool ShouldSerializeCheckEveryNth() => false;
        public bool ShouldSerializeCheckOverAmount() => false;
    }

    /// <summary>
    /// An item: its price is for one unit (Unit); a variant has its own barcode and price. A
    /// pre-packed weighed item has a scale label prefix of 7 digits; its labels go on with the
    /// weight in grams (5 digits) and the EAN-13 check digit.
    /// </summary>
    public class ItemData
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public string Details { get; set; }
        public string Unit { get; set; }
        public decimal Price { get; set; }
        public bool ScaleItem { get; set; }
        public string ScaleLabel { get; set; }
        public string Location { get; set; }
        public List<string> Barcodes { get; set; } = new List<string>();
        public List<VariantData> Variants { get; set; } = new List<VariantData>();
    }

    public class VariantData
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public string Barcode { get; set; }
        public decimal Price { get; set; }
    }

    public class CategoryData
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public List<GroupData> ProductGroups { get; set; } = new List<GroupData>();
    }

    public class GroupData
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public List<string> Items { get; set; } = new List<string>();
    }

    /// <summary>
    /// A hierarchy (top level, with the stores it is for) or one of its nodes, with the ids of
    /// the items it holds.
    /// </summary>
    public class NodeData
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public List<string> Stores { get; set; } = new List<string>();
        public List<string> Items { get; set; } = new List<string>();
        public List<NodeData> Nodes { get; set; } = new List<NodeData>();
    }

    /// <summary>
    /// A published offer and the discount it gives on its items; a Personal offer is for
    /// members only.
    /// </summary>
    public class OfferData : PublishedOffer
    {
        public List<string> Items { get; set; } = new List<string>();
        public decimal DiscountPercent { get; set; }

        public bool ShouldSerializeItems() => false;
        public bool ShouldSerializeDiscountPercent() => false;
    }

    /// <summary>
    /// A ready-made member; with Audkenni set, the e-ID log-on of Phone is theirs.
    /// </summary>
    public class MemberData
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string Name { get; set; }
        public string CardId { get; set; }
        public long Points { get; set; }
        public string Phone { get; set; }
        public bool Audkenni { get; set; }
    }
}
