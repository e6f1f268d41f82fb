/*
 * Saves a basket through one OneListContext, reads it back through another and checks that its
 * lines, images and variant come back, then deletes it and checks that a further read returns
 * null. The app data directory is first pointed at a new folder, so the test sees only the basket
 * it saved.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Infrastructure.Data.Sqlite.ScanPayGo.OneLists;
using MelriVik.Omni.Domain.DataModel.Base.Retail;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using Xunit;

namespace ScanPayGo.Tests
{
    /// <summary>
    /// The app's own storage on the device.
    /// </summary>
    public class DataTests
    {
        [Fact]
        public async Task SavedBasketComesBackWithItemsImagesAndVariantsAndIsGoneAfterDelete()
        {
            AppContext.SetData("AppDataDirectory", StartTests.NewDataFolder());
            var coffee = new LoyItem { Id = "1006", Description = "Coffee beans", DefaultImage = new ImageView("1006") { ImgSize = new ImageSize(80, 80) } };
            coffee.SelectedVariant = new VariantRegistration { Id = "DARK", Description = "Dark roast" };
            coffee.Prices.Add(new Price { ItemId = "1006", Amount = 1999 });
            var milk = new LoyItem { Id = "1001", Description = "Whole milk", DefaultImage = new ImageView("1001") };
            var basket = new OneList { ListType = ListType.Basket, CardId = "10000001" };
            // Coffee is added twice with quantity 1. The assertions below expect those two to end
            // up as one line of quantity 2, while the two milk lines stay apart, which gives 3
            // lines in all.
            basket.AddItem(new OneListItem(coffee, 1), true);
            basket.AddItem(new OneListItem(milk, 2), true);
            basket.AddItem(new OneListItem(coffee, 1), true);
            basket.AddItem(new OneListItem(new LoyItem { Id = "1001", DefaultImage = new ImageView("1001") }, 0.5m, true, false), true);

            using (var context = new OneListContext())
            {
                await context.SaveBasket(basket);
            }

            OneList stored;
            // Each step uses its own context, disposed before the next step starts, so the read
            // does not go through the context that saved the basket.
            using (var context = new OneListContext())
            {
                stored = await context.GetBasket();
            }

            Assert.Equal(basket.Id, stored.Id);
            Assert.Equal(3, stored.Items.Count);
            var coffeeLine = stored.Items.Single(x => x.ItemId == "1006");
            Assert.Equal(2, coffeeLine.Quantity);
            Assert.Equal("1006", coffeeLine.Image.Id);
            Assert.Equal("Dark roast", coffeeLine.VariantDescription);
            // Both milk lines keep image 1001, including the line built from an item with no
            // description.
            Assert.All(stored.Items.Where(x => x.ItemId == "1001"), x => Assert.Equal("1001", x.Image.Id));

            using (var context = new OneListContext())
            {
                await context.DeleteBasket();
            }

            using (var context = new OneListContext())
            {
                Assert.Null(await context.GetBasket());
            }
        }
    }
}
