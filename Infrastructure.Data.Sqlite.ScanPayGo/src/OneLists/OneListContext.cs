/*
 * Persists a basket in the shared SQLite database. GetBasket reads the first stored basket with
 * its related rows, or null if there is none. SaveBasket inserts the whole object graph, and
 * DeleteBasket clears all basket-related tables.
 */
using MelriVik.Omni.Domain.DataModel.Base.Retail;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;

namespace Infrastructure.Data.Sqlite.ScanPayGo.OneLists
{
    public class OneListContext : Base.BaseDataContext
    {
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            // Variant registrations are identified by the pair of Id and ItemId, so the same Id
            // may appear under different items.
            modelBuilder.Entity<VariantRegistration>().HasKey(c => new { c.Id, c.ItemId });
        }

        public Task<OneList> GetBasket()
        {
            return OneLists
                .Include(a => a.CardLinks)
                .Include(a => a.PublishedOffers)
                .Include(a => a.Items)
                    .ThenInclude(a => a.Image)
                        .ThenInclude(a => a.ImgSize)
                .Include(a => a.Items)
                    .ThenInclude(a => a.OnelistSubLines)
                .Include(a => a.Items)
                    .ThenInclude(a => a.VariantRegistration)
                .Include(a => a.Items)
                    .ThenInclude(a => a.OnelistItemDiscounts)
                .FirstOrDefaultAsync();
        }

        public async Task SaveBasket(OneList list)
        {
            foreach (var item in list.Items)
            {
                // Detaches image sizes from the graph so Add does not insert them as new rows;
                // Items must not be null here.
                if (item.Image != null) item.Image.ImgSize = null;
            }
            Add(list);
            await SaveChangesAsync();
        }

        public async Task DeleteBasket()
        {
            var list = await OneLists.FirstOrDefaultAsync();
            if (list != null)
            {
                // Every table is emptied, not only rows linked to the found basket, and the one
                // save below applies all deletions together.
                RemoveRange(OneLists);
                RemoveRange(OneListItems);
                RemoveRange(ImageViews);
                RemoveRange(ImageSizes);
                RemoveRange(OneListItemSubLines);
                RemoveRange(VariantRegistrations);
                RemoveRange(OneListItemDiscounts);
                RemoveRange(OneListLinks);
                RemoveRange(OneListPublishedOffers);
                await SaveChangesAsync();
            }
        }
    }
}
