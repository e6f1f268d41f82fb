/*
 * Holds page state for paying for a ScanPayGo order at the point of sale. Setting SalesEntry
 * derives the SpgTransaction string from its customer order number. CheckOrder and
 * OrderHasBeenScannedToPos then query a BasketService with that entry or number, and every setter
 * raises a named change notification.
 */
using System.Threading.Tasks;
using MelriVik.Omni.Domain.DataModel.Base.SalesEntries;
using MelriVik.Omni.Domain.DataModel.Loyalty.Orders;
using MelriVik.Omni.Domain.Services.Loyalty.Baskets;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Baskets;
using ScanPayGo.Pages.Base;

namespace ScanPayGo.Pages.Checkout
{
    public class PayAtPosModel : BaseModel
    {
        private BasketService basketService; 
        private string spgTransaction;
        private bool isLoading;
        private SalesEntry salesEntry;

        public SalesEntry SalesEntry
        {
            get => salesEntry;
            set
            {
                salesEntry = value;
                // Order number "CO1" yields "<ScanPayGo><DocID>CO1</DocID></ScanPayGo>"; assigning
                // null stores it, then throws here before any notification.
                SpgTransaction = "<ScanPayGo><DocID>" + salesEntry.CustomerOrderNo + "</DocID></ScanPayGo>";
                NotifyPropertyChanged("SalesEntry");
            }
        }

        public async Task<OrderStatusResponse> OrderHasBeenScannedToPos()
        {
            // SalesEntry must be set first, or this dereferences null.
            return await basketService.OrderStatusCheckAsync(salesEntry.CustomerOrderNo);
        }

        public string SpgTransaction
        {
            get => spgTransaction;
            set
            {
                spgTransaction = value;
                NotifyPropertyChanged("SpgTransaction");
            }
        }

        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                NotifyPropertyChanged("IsLoading");
            }
        }

        public PayAtPosModel() 
        {
            // Each model builds its own service over a new repository.
            basketService = new BasketService(new BasketsRepository());
        }

        public async Task<bool> CheckOrder()
        {
            IsLoading = true;
            try
            {
                return await basketService.CheckOrder(salesEntry);
            }
            catch (System.Exception e)
            {
                HandleUiException(e);
                // Any exception is reported through HandleUiException, and the method returns true
                // instead of rethrowing.
                return true;
            }
            finally
            {
                // Runs on success and on failure, so IsLoading is always cleared.
                IsLoading = false;
            }
        }
    }

}
