// Stand-in for the Xamarin.Forms Android platform: a headless platform with one UI thread, no renderers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The UI thread: work posted to it runs only while the host pumps it.
    /// </summary>
    public class HeadlessDispatcher : SynchronizationContext
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        public Thread Thread { get; } = Thread.CurrentThread;

        /// <summary>
        /// Runs after every piece of UI work, so the platform can follow page changes.
        /// </summary>
        public event EventHandler WorkDone;

        public List<Exception> Errors { get; } = new List<Exception>();

        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Add(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                queue.Add(() =>
                {
                    try
                    {
                        d(state);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
        }

        public void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Errors.Add(ex);
                Console.Error.WriteLine("error: " + ex);
            }
            WorkDone?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The fewest pool threads seen busy: the host's own, never the app's.
        /// </summary>
        private static int floor = int.MaxValue;

        private static int httpRequests;

        static HeadlessDispatcher()
        {
            DiagnosticListener.AllListeners.Subscribe(new HttpRequestCounter());
        }

        /// <summary>
        /// Counts the HTTP requests under way, so the host knows the app still waits for an answer.
        /// </summary>
        private class HttpRequestCounter : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(this);
            }

            public void OnNext(KeyValuePair<string, object> value)
            {
                if (value.Key == "System.Net.Http.HttpRequestOut.Start")
                    Interlocked.Increment(ref httpRequests);
                else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
                    Interlocked.Decrement(ref httpRequests);
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }

        /// <summary>
        /// Runs posted work until none has come for settleMs while no request is under way and no
        /// more pool threads work than the host's own and none wait, or until maxMs have passed.
        /// </summary>
        public void Pump(int settleMs, int maxMs)
        {
            var end = DateTime.UtcNow.AddMilliseconds(maxMs);
            while (DateTime.UtcNow < end)
            {
                if (queue.TryTake(out var action, settleMs))
                    Run(action);
                else if (httpRequests == 0 && BusyWorkers() <= floor && ThreadPool.PendingWorkItemCount == 0)
                    return;
            }
        }

        /// <summary>
        /// Runs posted work as it comes for the whole time given.
        /// </summary>
        public void RunFor(int ms)
        {
            var end = DateTime.UtcNow.AddMilliseconds(ms);
            while (DateTime.UtcNow < end)
            {
                if (queue.TryTake(out var action, Math.Max(0, (int)(end - DateTime.UtcNow).TotalMilliseconds)))
                    Run(action);
            }
        }

        private static int BusyWorkers()
        {
            ThreadPool.GetMaxThreads(out var max, out _);
            ThreadPool.GetAvailableThreads(out var available, out _);
            floor = Math.Min(floor, max - available);
            return max - available;
        }

        /// <summary>
        /// Looks at the pool for a while before the app starts, to learn the host's own threads.
        /// </summary>
        public static void LearnFloor()
        {
            for (var i = 0; i < 10; i++)
            {
                BusyWorkers();
                Thread.Sleep(10);
            }
        }
    }

    public class HeadlessPlatformServices : IPlatformServices
    {
        private static readonly HttpClient httpClient = new HttpClient();
        private readonly HeadlessDispatcher dispatcher;

        public HeadlessPlatformServices(HeadlessDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public bool IsInvokeRequired => Thread.CurrentThread != dispatcher.Thread;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            dispatcher.Post(_ => action(), null);
        }

        public Ticker CreateTicker()
        {
            return new HeadlessTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            return string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Caption: return 12;
                case NamedSize.Title: return 24;
                case NamedSize.Header: return 22;
                case NamedSize.Subtitle: return 18;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            return await httpClient.GetStreamAsync(uri, cancellationToken);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new HeadlessStorage();
        }

        public void OpenUriAction(Uri uri)
        {
            Console.WriteLine("open: " + uri);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => dispatcher.Post(__ =>
            {
                if (!callback())
                    timer.Dispose();
            }, null), null, interval, interval);
        }

        public void QuitApplication()
        {
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(100, 20));
        }
    }

    /// <summary>
    /// The image cache's store: a folder under the temporary folder.
    /// </summary>
    public class HeadlessStorage : IIsolatedStorageFile
    {
        private static readonly string root = Path.Combine(Path.GetTempPath(), "scanpaygo-store");

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Path.Combine(root, path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path)
        {
            return Task.FromResult(Directory.Exists(Path.Combine(root, path)));
        }

        public Task<bool> GetFileExistsAsync(string path)
        {
            return Task.FromResult(File.Exists(Path.Combine(root, path)));
        }

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
        {
            return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Path.Combine(root, path))));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
        {
            return OpenFileAsync(path, mode, access, FileShare.Read);
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, path)));
            return Task.FromResult<Stream>(new FileStream(Path.Combine(root, path), mode, access, share));
        }
    }

    /// <summary>
    /// A ticker that is never enabled, so animations jump to their end at once.
    /// </summary>
    public class HeadlessTicker : Ticker
    {
        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
        }

        protected override void DisableTimer()
        {
        }
    }

    public class HeadlessDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    public class HeadlessSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary();
        }
    }

    /// <summary>
    /// Follows what is on screen as a renderer would: marks pages as rendered, sends Appearing and
    /// Disappearing, and keeps the alerts, action sheets and prompts that pages ask for.
    /// </summary>
    public static class HeadlessPlatform
    {
        private static List<Page> visible = new List<Page>();
        private static ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        private static ConditionalWeakTable<WebView, string> loaded = new ConditionalWeakTable<WebView, string>();

        public static HeadlessDispatcher Dispatcher { get; private set; }

        /// <summary>
        /// Open alerts, action sheets and prompts, oldest first.
        /// </summary>
        public static List<object> Dialogs { get; } = new List<object>();

        public static void Install()
        {
            HeadlessDispatcher.LearnFloor();
            ForgetPlatformServices();
            global::Android.App.UserRequests.Pending.Clear();
            renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
            if (Dispatcher != null)
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(Dispatcher, Page.AlertSignalName);
                MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(Dispatcher, Page.ActionSheetSignalName);
                MessagingCenter.Unsubscribe<Page, PromptArguments>(Dispatcher, Page.PromptSignalName);
            }
            Dispatcher = new HeadlessDispatcher();
            SynchronizationContext.SetSynchronizationContext(Dispatcher);
            Device.PlatformServices = new HeadlessPlatformServices(Dispatcher);
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResourcesProvider>();
            visible = new List<Page>();
            Dialogs.Clear();
            Dispatcher.WorkDone += (sender, e) => Sync();
            MessagingCenter.Subscribe<Page, AlertArguments>(Dispatcher, Page.AlertSignalName, (page, args) => Dialogs.Add(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Dispatcher, Page.ActionSheetSignalName, (page, args) => Dialogs.Add(args));
            MessagingCenter.Subscribe<Page, PromptArguments>(Dispatcher, Page.PromptSignalName, (page, args) => Dialogs.Add(args));
        }

        /// <summary>
        /// A new boot starts as a new process does: the platform services that DependencyService
        /// built for an earlier boot are dropped, so they are built again for the new activity.
        /// </summary>
        private static void ForgetPlatformServices()
        {
            var field = typeof(DependencyService).GetField("DependencyImplementations", BindingFlags.NonPublic | BindingFlags.Static);
            if (field?.GetValue(null) is System.Collections.IDictionary implementations)
            {
                foreach (var data in implementations.Values.Cast<object>().Where(d => d != null))
                {
                    var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
                    var type = (Type)data.GetType().GetProperty("ImplementorType", flags).GetValue(data);
                    if (type != null && !type.IsAbstract)
                        data.GetType().GetProperty("GlobalInstance", flags).SetValue(data, null);
                }
            }
        }

        /// <summary>
        /// The renderers an assembly exports with [assembly: ExportRenderer].
        /// </summary>
        internal static IEnumerable<HandlerAttribute> ExportedRenderers(Assembly assembly)
        {
            try
            {
                return assembly.GetCustomAttributes<ExportRendererAttribute>().ToList();
            }
            catch (Exception)
            {
                return Enumerable.Empty<HandlerAttribute>();
            }
        }

        /// <summary>
        /// Clicks the native view of the renderer that the app exports for the element's type, as
        /// a finger on the screen does; the renderer is made on the first click. False when the
        /// app exports no renderer for the element.
        /// </summary>
        public static bool Click(VisualElement element)
        {
            if (!renderers.TryGetValue(element, out var renderer))
            {
                var type = Registrar.Registered.GetHandlerTypeForObject(element);
                if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type))
                    return false;
                renderer = (IVisualElementRenderer)Activator.CreateInstance(type, Forms.Context);
                renderer.SetElement(element);
                renderers.Add(element, renderer);
            }
            return renderer.View?.PerformClick() ?? false;
        }

        /// <summary>
        /// The pages on screen, outermost first.
        /// </summary>
        public static List<Page> VisiblePages()
        {
            var pages = new List<Page>();
            var main = Application.Current?.MainPage;
            if (main == null)
                return pages;
            var modals = main.Navigation.ModalStack;
            var page = modals.Count > 0 ? modals[modals.Count - 1] : main;
            while (page != null)
            {
                pages.Add(page);
                if (page is FlyoutPage flyout)
                    page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                else if (page is IPageContainer<Page> container)
                    page = container.CurrentPage;
                else
                    page = null;
            }
            return pages;
        }

        /// <summary>
        /// Sends Disappearing and Appearing to the pages that left or came on screen, again while
        /// a page that appears changes the screen (one that closes itself at once).
        /// </summary>
        public static void Sync()
        {
            List<Page> now;
            for (var i = 0; i < 10 && !(now = VisiblePages()).SequenceEqual(visible); i++)
            {
                foreach (var page in now)
                    page.IsPlatformEnabled = true;
                var gone = visible.Where(p => !now.Contains(p)).Reverse().ToList();
                var come = now.Where(p => !visible.Contains(p)).ToList();
                visible = now;
                foreach (var page in gone)
                    page.SendDisappearing();
                foreach (var page in come)
                {
                    foreach (var web in page.Descendants().OfType<WebView>())
                    {
                        web.PropertyChanged -= OnWebViewChanged;
                        web.PropertyChanged += OnWebViewChanged;
                        Load(web);
                    }
                    page.SendAppearing();
                }
            }
        }

        private static void OnWebViewChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == WebView.SourceProperty.PropertyName)
                Load((WebView)sender);
        }

        /// <summary>
        /// Loads the address that a web view on screen is given, as a phone does: it sends
        /// Navigating, then, unless that is cancelled, Navigated once the page has loaded.
        /// </summary>
        private static void Load(WebView web)
        {
            var url = (web.Source as UrlWebViewSource)?.Url;
            if (url == null || (loaded.TryGetValue(web, out var last) && last == url))
                return;
            loaded.AddOrUpdate(web, url);
            Dispatcher.Post(_ =>
            {
                var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, url);
                web.SendNavigating(navigating);
                if (!navigating.Cancel)
                    web.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, url, WebNavigationResult.Success));
            }, null);
        }
    }
}
