/*
 * Defines one SQLite database file, spg.db3 in the app data directory, which every context derived
 * from this class shares. It holds sets for baskets, their items and related rows, and logs.
 * Constructing any derived context initialises the native SQLite provider and creates the database
 * if it does not yet exist.
 */
using MelriVik.Omni.Domain.DataModel.Base.Log;
using MelriVik.Omni.Domain.DataModel.Base.Retail;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using Microsoft.EntityFrameworkCore;
using Xamarin.Essentials;

namespace Infrastructure.Data.Sqlite.ScanPayGo.Base
{
    public class BaseDataContext : DbContext
    {
        public DbSet<OneList> OneLists { get; set; }
        public DbSet<OneListItem> OneListItems { get; set; }
        public DbSet<ImageView> ImageViews { get; set; }
        public DbSet<ImageSize> ImageSizes { get; set; }
        public DbSet<OneListItemSubLine> OneListItemSubLines { get; set; }
        public DbSet<VariantRegistration> VariantRegistrations { get; set; }
        public DbSet<OneListItemDiscount> OneListItemDiscounts { get; set; }
        public DbSet<OneListLink> OneListLinks { get; set; }
        public DbSet<OneListPublishedOffer> OneListPublishedOffers { get; set; }

        public DbSet<Log> Logs { get; set; }

        public static string DatabasePath
        {
            get
            {
                return System.IO.Path.Combine(FileSystem.AppDataDirectory, "spg.db3");
            }
        }

        public BaseDataContext()
        {
            // This must run before the first SQLite connection is opened, and EnsureCreated on the
            // next line opens one.
            SQLitePCL.Batteries_V2.Init();

            Database.EnsureCreated();
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite($"Filename={DatabasePath}");
        }
    }
}
