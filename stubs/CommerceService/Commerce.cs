// Stand-in for the commerce web service: its data in memory and the operations on the catalogue, stores, profiles and gates.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MelriVik.Omni.Domain.DataModel.Base;
using MelriVik.Omni.Domain.DataModel.Base.Hierarchies;
using MelriVik.Omni.Domain.DataModel.Base.Retail;
using MelriVik.Omni.Domain.DataModel.Base.SalesEntries;
using MelriVik.Omni.Domain.DataModel.Base.Setup;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using MelriVik.Omni.Domain.DataModel.Loyalty.Members;
using MelriVik.Omni.Domain.DataModel.Loyalty.Orders;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Payment;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Setup;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;
using Newtonsoft.Json;

namespace CommerceService
{
    /// <summary>
    /// Everything the service knows. Not thread-safe: the server runs one operation at a time
    /// (it locks this object).
    /// </summary>
    public partial class Commerce
    {
        private static readonly Dictionary<FeatureFlagsEnum, Type> enumFlags = new Dictionary<FeatureFlagsEnum, Type>
        {
            [FeatureFlagsEnum.DeviceType] = typeof(ScanPayGoDeviceType),
            [FeatureFlagsEnum.AllowShopCatalog] = typeof(ScanPayGoCatalogType),
            [FeatureFlagsEnum.CardPaymentType] = typeof(ScanPayCardPaymentType),
            [FeatureFlagsEnum.CardPaymentMethod] = typeof(ScanPayGoCardPaymentMethod)
        };

        private readonly DataFile data;
        private readonly Dictionary<string, LoyItem> items = new Dictionary<string, LoyItem>();
        private readonly Dictionary<string, ItemData> itemData = new Dictionary<string, ItemData>();
        private readonly Dictionary<string, GroupData> groupOfItem = new Dictionary<string, GroupData>();
        private readonly Dictionary<string, string> categoryOfGroup = new Dictionary<string, string>();
        private readonly List<ItemCategory> categories;
        private readonly List<(List<string> Stores, Hierarchy Hierarchy)> hierarchies;
        private readonly Dictionary<string, Dictionary<FeatureFlagsEnum, string>> profiles = new Dictionary<string, Dictionary<FeatureFlagsEnum, string>>();
        private readonly HashSet<string> gateCodes = new HashSet<string>();

        public Commerce(DataFile data)
        {
            this.data = data;
            foreach (var store in data.Stores)
            {
                store.Currency ??= data.Currency;
                if (!string.IsNullOrEmpty(store.OpeningHours))
                {
                    var times = store.OpeningHours.Split('-').Select(x => TimeSpan.Parse(x.Trim(), CultureInfo.InvariantCulture)).ToArray();
                    store.StoreHours = Enum.GetValues<DayOfWeek>().Select(day => new StoreHours { DayOfWeek = day, OpenFrom = times[0], OpenTo = times[1] }).ToList();
                }
            }

            foreach (var d in data.Items)
            {
                var unit = data.Units.FirstOrDefault(x => x.Id == d.Unit) ?? throw new InvalidDataException("Item " + d.Id + " has an unknown unit " + d.Unit);
                var item = new LoyItem { Id = d.Id, Description = d.Description, Details = d.Details, ScaleItem = d.ScaleItem, DefaultImage = new ImageView(d.Id), SalesUom = unit };
                item.Prices.Add(new Price { ItemId = d.Id, VariantId = string.Empty, UomId = unit.Id, Amount = d.Price });
                item.Prices.AddRange(d.Variants.Select(v => new Price { ItemId = d.Id, VariantId = v.Id, UomId = unit.Id, Amount = v.Price }));
                items.Add(d.Id, item);
                itemData.Add(d.Id, d);
            }

            foreach (var category in data.Categories)
            {
                foreach (var group in category.ProductGroups)
                {
                    categoryOfGroup[group.Id] = category.Id;
                    group.Items.ForEach(id => groupOfItem.TryAdd(Item(id).Id, group));
                }
            }

            categories = data.Categories.Select(c => new ItemCategory
            {
                Id = c.Id,
                Description = c.Description,
                DefaultImage = new ImageView(c.Id),
                ProductGroups = c.ProductGroups.Select(g => new ProductGroup { Id = g.Id, Description = g.Description, ItemCategoryId = c.Id }).ToList()
            }).ToList();
            data.Offers.ForEach(x => x.Images = new List<ImageView> { new ImageView(x.Id) });
            hierarchies = data.Hierarchies.Select(h => (h.Stores, new Hierarchy { Id = h.Id, Description = h.Description, Nodes = h.Nodes.Select(Node).ToList() })).ToList();

            foreach (var profile in data.Profiles)
            {
                profiles[profile.Key] = profile.Value.ToDictionary(x => Enum.Parse<FeatureFlagsEnum>(x.Key), x => FlagValue(Enum.Parse<FeatureFlagsEnum>(x.Key), x.Value));
            }

            foreach (var m in data.Members)
            {
                var contact = new MemberContact { UserName = m.UserName, Email = m.Email, FirstName = m.FirstName, Name = m.Name };
                contact.Addresses[0].CellPhoneNumber = m.Phone;
                if (m.Audkenni)
                {
                    contact.Authenticator = "Audkenni";
                    contact.AuthenticationId = Audkenni.SubjectOf(m.Phone);
                }
                AddMember(contact, m.Password, m.CardId, m.Points);
            }
        }

        public static Commerce Load(string path) => new Commerce(JsonConvert.DeserializeObject<DataFile>(File.ReadAllText(path)));

        public IReadOnlyDictionary<string, string> Pages => data.Pages;

        /// <summary>
        /// Every operation the app calls, by the name it is posted to; each reads its parameters
        /// by the names the app's repositories send.
        /// </summary>
        public Dictionary<string, Func<Args, object>> Operations()
        {
            return new Dictionary<string, Func<Args, object>>
            {
                ["Ping"] = a => "PONG ScanPayGo commerce service " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                ["EnvironmentGet"] = a => new OmniEnvironment { Currency = data.Currency },
                ["StoresGetAll"] = a => data.Stores,
                ["ScanPayGoProfileGet"] = a => Profile(a.Text("storeNo"), a.BaseAddress),
                ["SecurityCheckProfile"] = a => SecurityCheck(a.Text("orderNo"), a.Text("storeNo")),
                ["OpenGate"] = a => OpenGate(a.Text("qrCode"), a.Text("storeNo"), a.Text("memberAccount"), a.Get<bool>("exitWithoutShopping"), a.Get<bool>("isEntering")),
                ["ItemGetById"] = a => Item(a.Text("itemId")),
                ["ItemGetByBarcode"] = a => ItemByBarcode(a.Text("barcode"), a.Text("storeId")),
                ["ItemCategoriesGetAll"] = a => categories,
                ["ItemsSearch"] = a => Page(items.Values, a.Text("query"), 0, a.Get<int>("max"), a.Get<bool>("includeDetails")),
                ["ItemsPage"] = a => ItemsPage(a.Text("categoryId"), a.Text("productGroupId"), a.Text("search"), a.Get<int>("page"), a.Get<int>("pageSize"), a.Get<bool>("includeDetails")),
                ["HierarchiesGet"] = a => Hierarchies(a.Text("storeId")),
                ["ImageGetById"] = a => new ImageView(a.Text("id")) { ImgSize = a.Get<ImageSize>("imageSize") },
                ["PublishedOffersGetByCardId"] = a => Offers(a.Text("cardId")),
                ["GetPointRate"] = a => data.PointRate,
                ["ContactLogon"] = a => Logon(a.Text("user"), a.Text("password")),
                ["ContactGetByCardId"] = a => Answer(Card(a.Text("cardId"))),
                ["SocialLogon"] = a => SocialLogon(a.Text("authenticator"), a.Text("authId")),
                ["ContactCreate"] = a => ContactCreate(a.Get<MemberContact>("contact")),
                ["ContactUpdate"] = a => ContactUpdate(a.Get<MemberContact>("contact")),
                ["PasswordReset"] = a => PasswordReset(a.Text("userName"), a.Text("resetCode"), a.Text("newPassword")),
                ["ContactGetPointBalance"] = a => Card(a.Text("cardId")).Contact.Account.PointBalance,
                ["OneListGetByCardId"] = a => ListsOf(a.Text("cardId"), a.Get<ListType>("listType"), a.Get<bool>("includeLines")),
                ["OneListGetById"] = a => Shown(List(a.Text("id")), a.Get<bool>("includeLines")),
                ["OneListSave"] = a => OneListSave(a.Get<OneList>("oneList"), a.Get<bool>("calculate")),
                ["OneListDeleteById"] = a => lists.Remove(a.Text("id") ?? string.Empty),
                ["OneListCalculate"] = a => Calculate(a.Get<OneList>("oneList")),
                ["OneListItemModify"] = a => ItemModify(a.Text("oneListId"), a.Get<OneListItem>("item"), a.Get<bool>("remove"), a.Get<bool>("calculate")),
                ["OneListLinking"] = a => Linking(a.Text("oneListId"), a.Text("cardId"), a.Text("email"), a.Get<LinkStatus>("status")),
                ["OrderCreate"] = a => OrderCreate(a.Get<Order>("order")),
                ["OrderStatusCheck"] = a => new OrderStatusResponse { OrderStatus = OrderStatus(FindOrder(a.Text("customerOrderNo"))) },
                ["CheckOrder"] = a => !FindOrder(a.Get<SalesEntry>("salesEntry")?.Id).Paid,
                ["OrderDeliver"] = a => OrderDeliver(a.Text("customerOrderNo"), a.Get<bool?>("paid") ?? true),
                ["SalesEntriesGetByCardId"] = a => SalesEntries(a.Text("cardId"), a.Get<int>("max")),
                ["SalesEntryGetById"] = a => FindOrder(a.Text("id")).Entry,
                ["PaymentClientTokenGet"] = a => ClientToken(a.Text("customerId"))
            };
        }

        /// <summary>
        /// A default profile flag (its value as served), e.g. the Audkenni client id.
        /// </summary>
        public string Flag(FeatureFlagsEnum name) => profiles.TryGetValue(string.Empty, out var flags) && flags.TryGetValue(name, out var value) ? value : null;

        private static ServiceException Fail(StatusCode code, string message) => new ServiceException(code, message);

        private static void FailIf(bool condition, StatusCode code, string message)
        {
            if (condition)
            {
                throw Fail(code, message);
            }
        }

        private static bool Same(string a, string b) => !string.IsNullOrEmpty(a) && string.Equals(a.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        private static T Copy<T>(T value) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));

        private static string NewId() => Guid.NewGuid().ToString();

        private decimal Round(decimal amount) => Math.Round(amount, data.Currency.DecimalPlaces, MidpointRounding.AwayFromZero);

        private StoreData Store(string id) => data.Stores.FirstOrDefault(x => x.Id == id) ?? throw Fail(StatusCode.ObjectNotFound, "No store has the id " + id);

        private void CheckStore(string id)
            => FailIf(!string.IsNullOrEmpty(id) && data.Stores.All(x => x.Id != id), StatusCode.ObjectNotFound, "No store has the id " + id);

        private LoyItem Item(string id) => id != null && items.TryGetValue(id, out var item) ? item : throw Fail(StatusCode.ItemNotFound, "No item has the id " + id);

        private HierarchyNode Node(NodeData node)
        {
            return new HierarchyNode
            {
                Id = node.Id,
                Description = node.Description,
                ImageId = node.Id,
                Nodes = node.Nodes.Select(Node).ToList(),
                Leafs = node.Items.Select(id => new HierarchyLeaf { Id = id, ItemNo = id, Description = Item(id).Description, ImageId = id, Type = HierarchyLeafType.Item }).ToList()
            };
        }

        /// <summary>
        /// The item of a barcode: an item's own, a variant's (the item with that variant
        /// selected), or a scale label (the item with the label's weight and what it costs).
        /// </summary>
        private LoyItem ItemByBarcode(string barcode, string storeId)
        {
            CheckStore(storeId);
            barcode = barcode?.Trim() ?? string.Empty;
            foreach (var d in data.Items)
            {
                if (d.Barcodes.Contains(barcode))
                {
                    return Item(d.Id);
                }

                var variant = d.Variants.FirstOrDefault(x => x.Barcode == barcode);
                if (variant != null)
                {
                    var withVariant = Copy(Item(d.Id));
                    withVariant.SelectedVariant = new VariantRegistration { Id = variant.Id, ItemId = d.Id, Description = variant.Description };
                    return withVariant;
                }

                if (!string.IsNullOrEmpty(d.ScaleLabel) && barcode.Length == 13 && barcode.StartsWith(d.ScaleLabel, StringComparison.Ordinal) && IsEan13(barcode))
                {
                    var weighed = Copy(Item(d.Id));
                    weighed.GrossWeight = int.Parse(barcode.Substring(7, 5), CultureInfo.InvariantCulture) / 1000m;
                    weighed.Price = Round(weighed.AmtFromVariantsAndUOM(null, null) * weighed.GrossWeight).ToString(CultureInfo.InvariantCulture);
                    return weighed;
                }
            }

            throw Fail(StatusCode.ItemNotFound, "No item has the barcode " + barcode);
        }

        private static bool IsEan13(string code)
            => code.Length == 13 && code.All(char.IsDigit) && (10 - Enumerable.Range(0, 12).Sum(i => (code[i] - '0') * (i % 2 == 0 ? 1 : 3)) % 10) % 10 == code[12] - '0';

        private List<LoyItem> ItemsPage(string categoryId, string groupId, string search, int page, int pageSize, bool includeDetails)
        {
            var inGroup = items.Values.Where(x => groupOfItem.TryGetValue(x.Id, out var group)
                && (string.IsNullOrEmpty(groupId) || group.Id == groupId)
                && (string.IsNullOrEmpty(categoryId) || categoryOfGroup[group.Id] == categoryId));
            return Page(inGroup, search, page, pageSize, includeDetails);
        }

        /// <summary>
        /// Items whose description holds the text (any case), page by page from page 0; a size of
        /// 0 or less means all. Without details, the items come without their long text.
        /// </summary>
        private static List<LoyItem> Page(IEnumerable<LoyItem> source, string text, int page, int size, bool includeDetails)
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
                source = source.Where(x => x.Description.Contains(text.Trim(), StringComparison.CurrentCultureIgnoreCase));
            }

            if (size > 0)
            {
                source = source.Skip((int)Math.Min(int.MaxValue, (long)Math.Max(0, page) * size)).Take(size);
            }

            return source.Select(x => includeDetails ? x : Brief(x)).ToList();
        }

        private static LoyItem Brief(LoyItem item)
        {
            var brief = Copy(item);
            brief.Details = null;
            return brief;
        }

        private List<Hierarchy> Hierarchies(string storeId)
        {
            CheckStore(storeId);
            return hierarchies.Where(x => string.IsNullOrEmpty(storeId) || x.Stores.Count == 0 || x.Stores.Contains(storeId)).Select(x => x.Hierarchy).ToList();
        }

        /// <summary>
        /// The general offers; with a member's card, the members' offers too.
        /// </summary>
        private List<PublishedOffer> Offers(string cardId)
        {
            bool member = !string.IsNullOrEmpty(cardId) && Card(cardId) != null;
            return data.Offers.Where(x => member || x.Type == OfferType.General).Cast<PublishedOffer>().ToList();
        }

        /// <summary>
        /// The default profile, overridden by the store's own flags; links to the service's own
        /// pages and the Audkenni address are made from the address the app called.
        /// </summary>
        private ScanPayGoProfile Profile(string storeNo, string baseAddress)
        {
            CheckStore(storeNo);
            var flags = FlagsOf(storeNo);
            flags[FeatureFlagsEnum.AudkenniBaseUrl] = baseAddress + "/audkenni";
            var list = flags.Select(x => new FeatureFlag { name = x.Key, value = x.Value != null && x.Value.StartsWith('/') ? baseAddress + x.Value : x.Value });
            return new ScanPayGoProfile { Flags = new FeatureFlags { Flags = list.ToList() } };
        }

        /// <summary>
        /// The default profile's flags, overridden by the store's own.
        /// </summary>
        private Dictionary<FeatureFlagsEnum, string> FlagsOf(string storeNo)
        {
            var flags = new Dictionary<FeatureFlagsEnum, string>(profiles.GetValueOrDefault(string.Empty) ?? new Dictionary<FeatureFlagsEnum, string>());
            foreach (var flag in profiles.GetValueOrDefault(storeNo ?? string.Empty) ?? new Dictionary<FeatureFlagsEnum, string>())
            {
                flags[flag.Key] = flag.Value;
            }

            return flags;
        }

        /// <summary>
        /// Booleans as "True"/"False" and enums as their numbers, as the app parses them.
        /// </summary>
        private static string FlagValue(FeatureFlagsEnum name, string value)
        {
            if (bool.TryParse(value, out bool yes))
            {
                return yes.ToString();
            }

            if (enumFlags.TryGetValue(name, out var type) && !int.TryParse(value, out _))
            {
                return Convert.ToInt32(Enum.Parse(type, value, true), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            }

            return value;
        }

        /// <summary>
        /// Whether staff must check the basket of an order: every Nth order of its store, and
        /// every order over the store's amount.
        /// </summary>
        private bool SecurityCheck(string orderNo, string storeNo)
        {
            var order = FindOrder(orderNo);
            var store = Store(string.IsNullOrEmpty(storeNo) ? order.Entry.StoreId : storeNo);
            return (store.CheckEveryNth > 0 && order.StoreSequence % store.CheckEveryNth == 0)
                || (store.CheckOverAmount > 0 && order.Entry.TotalAmount > store.CheckOverAmount);
        }

        /// <summary>
        /// Registers a gate code; "" means the gate opens for it, any other answer is the reason
        /// it does not. Leaving after shopping needs a paid purchase in the store today.
        /// </summary>
        private string OpenGate(string qrCode, string storeNo, string memberAccount, bool exitWithoutShopping, bool isEntering)
        {
            var store = data.Stores.FirstOrDefault(x => x.Id == storeNo);
            if (string.IsNullOrWhiteSpace(qrCode))
            {
                return "No gate code was given.";
            }
            if (store == null)
            {
                return "The store " + storeNo + " is not known.";
            }

            var gate = isEntering ? FeatureFlagsEnum.OpenGateEnabled : FeatureFlagsEnum.CloseGateEnabled;
            if (FlagsOf(store.Id).GetValueOrDefault(gate) != bool.TrueString)
            {
                return store.Description + " has no " + (isEntering ? "entry" : "exit") + " gate.";
            }
            if (!string.IsNullOrEmpty(memberAccount) && !members.Any(x => x.Contact.Id == memberAccount))
            {
                return "The member " + memberAccount + " is not known.";
            }
            if (!isEntering && !exitWithoutShopping && !string.IsNullOrEmpty(memberAccount)
                && !orders.Any(x => x.ContactId == memberAccount && x.Entry.StoreId == store.Id && x.Paid && x.Entry.DocumentRegTime.Date == DateTime.Today))
            {
                return "No paid purchase in " + store.Description + " today: pay first, or leave without shopping.";
            }
            if (!gateCodes.Add(qrCode))
            {
                return "This gate code has been used already.";
            }

            return string.Empty;
        }

        private static ClientToken ClientToken(string customerId)
        {
            return new ClientToken
            {
                Token = "client-token-" + Guid.NewGuid().ToString("N"),
                CustomerId = string.IsNullOrEmpty(customerId) ? "CU" + Guid.NewGuid().ToString("N").Substring(0, 10) : customerId
            };
        }
    }
}
