/*
 * Shows the stored log entries, newest first, and lets the user share the app's SQLite database
 * file. LogModel reads the logs from LogContext, sorts them and swaps in a new Logs collection.
 * The page starts that load each time it appears, through its BindingContext.
 */
using ScanPayGo.Pages.Base;
using ScanPayGo.Utils;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MelriVik.Omni.Domain.DataModel.Base.Base;
using Xamarin.Essentials;
using Infrastructure.Data.Sqlite.ScanPayGo.Base;

namespace ScanPayGo.Pages.Log
{
	public class LogModel : BaseModel
    {
		private ObservableCollection<MelriVik.Omni.Domain.DataModel.Base.Log.Log> logs;
		public ObservableCollection<MelriVik.Omni.Domain.DataModel.Base.Log.Log> Logs
		{
			get { return logs; }
			set
			{
				logs = value;
				NotifyPropertyChanged("Logs");
			}
		}
		public LogModel()
        {
        }

		public async void LoadLogs()
        {
			try
			{
				var loadedLogs = await LogContext.GetLogs();
				// Descending by TimeStamp, so the most recent entry is at the top of the bound
				// list.
				loadedLogs = loadedLogs.OrderByDescending(o => o.TimeStamp).ToList();
				// A fresh collection goes through the Logs setter, so its change notification
				// makes bindings pick up the whole new list at once.
				Logs = new ObservableCollection<MelriVik.Omni.Domain.DataModel.Base.Log.Log>(loadedLogs);
			}
			catch (Exception)
			{
			}
        }
    }

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LogPage : ContentPage
	{
        public LogPage()
		{
			InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
			((LogModel)this.BindingContext).LoadLogs();
        }

        async void SendLogItem_OnClicked(object sender, EventArgs e)
        {
			// Hands the database file at BaseDataContext.DatabasePath to the platform share sheet.
			await Share.RequestAsync(new ShareFileRequest
			{
				Title = "Scan Pay Go Database",
				File = new ShareFile(BaseDataContext.DatabasePath)
			});
		}
    }
}
