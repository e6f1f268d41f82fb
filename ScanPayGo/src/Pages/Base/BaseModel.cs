/*
 * Base view model for pages: raises property-change notifications for bindings, logs errors to a
 * log store shared by every subclass, and turns an exception or a message into a one-button popup.
 * The exception overload logs first, then picks the text to show (generic, caller-supplied, or
 * chosen by an LSOmniException status code), then pushes the popup on the main thread.
 */
using ScanPayGo.Strings;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;

using MelriVik.Omni.Domain.DataModel.Base;
using MelriVik.Omni.Domain.DataModel.Base.Log;
using Infrastructure.Data.Sqlite.ScanPayGo.Logs;
using System.Net.Http;
using ScanPayGo.Views;
using Rg.Plugins.Popup.Services;

namespace ScanPayGo.Pages.Base
{
    public class BaseModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so one LogContext serves all models; it is created on the first read of the
        /// LogContext property.
        /// </summary>
        private static LogContext logContext;

        protected static LogContext LogContext
        {
            get
            {
                if (logContext == null) logContext = new LogContext();
                return logContext;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when no argument is given; nothing
        /// is raised for a null name or when no handler is attached.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName]string propertyName = null)
        {
            if (propertyName != null && PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// async void, so callers cannot await it or catch its failures, and the popup appears
        /// after it returns. When ex is null, an Error-level Log entry carrying the message is
        /// written instead.
        /// </summary>
        public async void HandleUiException(Exception ex, string title = "", string message = "", string buttonMessage = "", Action onButtonClicked = null)
        {
            if (ex == null)
                await LogContext.Log(new MelriVik.Omni.Domain.DataModel.Base.Log.Log { LogLevel = LogLevel.Error, Message = message });
            else
                await LogContext.Log(ex);

            await LogContext.GetLogs();
            // Title and message are kept only as a pair: if either is empty, both are replaced.
            // For example, title "Error" with an empty message becomes an empty title and the
            // generic error text.
            if (string.IsNullOrEmpty(title) || string.IsNullOrEmpty(message))
            {
                title = string.Empty;
                message = AppResources.BaseModel_GenericError;
            }

            if (string.IsNullOrEmpty(buttonMessage)) buttonMessage = AppResources.App_Ok;

            var lsOmniEx = ex as LSOmniException;
            // A recognised status code overrides the message chosen above; any other code keeps
            // it.
            if (lsOmniEx != null)
            {
                if (lsOmniEx.StatusCode == StatusCode.ItemNotFound)
                    message = AppResources.BaseModel_ItemNotFound;
                else if (lsOmniEx.StatusCode == StatusCode.AuthenticationFailed)
                    message = AppResources.Error_AuthenticationFailed;
                else if (lsOmniEx.StatusCode == StatusCode.EmailExist)
                    message = AppResources.Error_EmailExist;
                else if (lsOmniEx.StatusCode == StatusCode.AccountEmailInvalid)
                    message = AppResources.Error_AccountEmailInvalid;
                else if (lsOmniEx.StatusCode == StatusCode.UserNameExists)
                    message = AppResources.Error_UserNameExists;
                else if (lsOmniEx.StatusCode == StatusCode.UserNameInvalid)
                    message = AppResources.Error_UserNameInvalid;
                else if (lsOmniEx.StatusCode == StatusCode.EmailInvalid)
                    message = AppResources.Error_UserNameInvalid;
                else if (lsOmniEx.StatusCode == StatusCode.AccountNotFound)
                    message = AppResources.Error_AccountNotFound;
            }

            // The push is queued for the UI thread, so this method can be called from any thread.
            Application.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
            {
                await PopupNavigation.Instance.PushAsync(new PopUpView(message, buttonMessage, onButtonClicked));
            });
        }

        /// <summary>
        /// Shows a popup without logging anything.
        /// </summary>
        protected void HandleUiException(string message = "")
        {
            if (string.IsNullOrEmpty(message)) message = AppResources.BaseModel_GenericError;

            string buttonMessage = AppResources.App_Ok;

            Application.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
            {
                await PopupNavigation.Instance.PushAsync(new PopUpView(message, buttonMessage, null));
            });
        }

        public Color SecondaryColor
        {
            get
            {
                return (Color)Application.Current.Resources["SecondaryColor"];
            }
        }
    }
}
