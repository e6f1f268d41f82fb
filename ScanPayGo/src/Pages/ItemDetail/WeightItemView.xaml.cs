/*
 * Lets the user enter a weight for one item: the item goes into the WeightItemModel bound as
 * BindingContext, each text edit asks that model to update prices, and OK or Cancel taps raise
 * events for the host.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;

namespace ScanPayGo.Pages.ItemDetail
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WeightItemView : ContentView
    {
        public event EventHandler<WeightEventArgs> OnOkPressed;
        public event EventHandler OnCancelPressed;

        public WeightItemView(LoyItem item)
        {
            // BindingContext must be a WeightItemModel once this returns, or the cast below
            // throws.
            InitializeComponent();

            ((WeightItemModel)BindingContext).Item = item;
        }

        void MaterialTextField_OnTextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            ((WeightItemModel)BindingContext).UpdatePrices();
        }

        private void OkTapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // Item and weight are read from the model at tap time; nothing is raised when no
            // handler is attached.
            OnOkPressed?.Invoke(this, new WeightEventArgs()
            {
                Item = ((WeightItemModel)BindingContext).Item,
                Weight = ((WeightItemModel)BindingContext).Weight
            });
        }

        private void CancelTapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // Handlers receive null event args, so they must not read from them.
            OnCancelPressed?.Invoke(this, null);
        }
    }
}
