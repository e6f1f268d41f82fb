using System;
using System.Net;
using System.Net.Sockets;
using CommerceService;
using Microsoft.AspNetCore.Builder;

namespace ScanPayGo.Tests
{
    /// <summary>
    /// The commerce service stand-in, started in this process on a free loopback port.
    /// </summary>
    public sealed class CommerceServiceFixture : IDisposable
    {
        public CommerceServiceFixture()
        {
            App = CommerceServer.Start("http://127.0.0.1:0");
            Address = CommerceServer.Address(App);
        }

        public WebApplication App { get; }

        /// <summary>
        /// E.g. "http://127.0.0.1:41234".
        /// </summary>
        public string Address { get; }

        /// <summary>
        /// The app's service URL.
        /// </summary>
        public string Url => Address + CommerceServer.ServicePath;

        /// <summary>
        /// A service URL where nothing answers.
        /// </summary>
        public static string DeadUrl()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port + CommerceServer.ServicePath;
        }

        /// <summary>
        /// Points the client's service calls at url (this service when none is given), as the
        /// app does at start.
        /// </summary>
        public void UseService(string url = null)
        {
            MelriVik.Omni.Infrastructure.Data.Omniservice.Utils.Utils.InitWebService(
                "", MelriVik.Omni.Infrastructure.Data.Omniservice.Utils.Utils.AppType.ScanPayGo, url ?? Url, "", 0, "en");
        }

        public void Dispose()
        {
            App.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)App).Dispose();
        }
    }
}
