/*
 * Code-behind for the main page; its constructor only loads the XAML-defined layout.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace ScanPayGo
{
    [DesignTimeVisible(false)]
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
