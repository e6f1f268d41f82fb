// Stand-in for the phone and its user: boots the app as Android does, reads its screen and works it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Input;
using Android.OS;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace ScanPayGo.Host
{
    /// <summary>
    /// Drives the app without a screen, standing in for a phone and its user. Start clears the
    /// app-wide state left by an earlier run, boots the application and then the main activity, and
    /// pumps the dispatcher until the app is idle. Do parses one command line, runs the matching
    /// action on the dispatcher, settles again and returns any message, such as "not found: KEY".
    /// Show walks the visible element tree into Lines, each with printed text and a key. Find, Tap,
    /// Type, Select and Enter look elements up by that key, by x:Name or by an Entry placeholder,
    /// on the top popup if one is open. List rows are built from the item template once per item
    /// and kept in a weak table, so later commands act on the same elements Show printed.
    /// </summary>
    public class Phone
    {
        private const int SettleMs = 200;
        private const int MaxMs = 15000;

        private static readonly FieldInfo namesField = typeof(NameScope).GetField("_names", BindingFlags.NonPublic | BindingFlags.Instance);

        private string device;
        private string model;

        private Phone()
        {
        }

        /// <summary>
        /// Boots the app as Android does: the application, then the main activity. Device and
        /// model name the phone, e.g. a shop-owned scanner "TC70x".
        /// </summary>
        public static Phone Start(string server, string dataDirectory = null, string location = null, string device = null, string model = null)
        {
            // A new start is a new process: nothing is kept from an app started before.
            if (HeadlessPlatform.Dispatcher != null)
            {
                PopupNavigation.Instance.PopAllAsync();
                foreach (var page in HeadlessPlatform.VisiblePages().AsEnumerable().Reverse())
                    page.SendDisappearing();
            }
            Android.OS.Build.Device = device;
            Android.OS.Build.Model = model;
            MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils.ScanPayGoAppData.DeviceType = default;
            Utils.AppData.Clear();
            Utils.AppData.ScanPayGoAppSetup = null;
            Utils.AppData.ScanPayGoStore = null;
            MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils.ScanPayGoAppData.AppSetup = new MelriVik.Omni.Domain.DataModel.ScanPayGo.Setup.ScanPayGoSetup();
            if (dataDirectory != null)
                AppContext.SetData("AppDataDirectory", dataDirectory);
            AppContext.SetData("Location", location);
            Utils.PreferenceUtils.SetString(Utils.PreferenceUtils.ServerUrl, server);
            var application = new ScanPayGo.Droid.MainApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            application.PerformCreate();
            var activity = new ScanPayGo.Droid.MainActivity();
            activity.PerformCreate(null);
            activity.PerformStart();
            var phone = new Phone { device = device, model = model };
            phone.Settle();
            return phone;
        }

        public List<Exception> Errors => HeadlessPlatform.Dispatcher.Errors;

        /// <summary>
        /// Lets the work that a command started run, until the app is idle.
        /// </summary>
        private void Settle()
        {
            HeadlessPlatform.Dispatcher.Pump(SettleMs, MaxMs);
        }

        /// <summary>
        /// Runs one command line and returns what it prints.
        /// </summary>
        public string Do(string line)
        {
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return string.Empty;
            var rest = parts.Length > 1 ? parts[1] : string.Empty;
            string output = string.Empty;
            switch (parts[0])
            {
                case "show":
                    return Show();
                case "wait":
                    HeadlessPlatform.Dispatcher.RunFor(int.Parse(rest));
                    return string.Empty;
                case "type":
                    {
                        var args = SplitName(rest);
                        HeadlessPlatform.Dispatcher.Run(() => output = Type(args[0], args[1]));
                        break;
                    }
                case "tap":
                    HeadlessPlatform.Dispatcher.Run(() => output = Tap(rest.Trim('"')));
                    break;
                case "select":
                    {
                        var args = SplitName(rest);
                        HeadlessPlatform.Dispatcher.Run(() => output = Select(args[0], int.Parse(args[1])));
                        break;
                    }
                case "answer":
                    HeadlessPlatform.Dispatcher.Run(() => output = Answer(rest));
                    break;
                case "back":
                    HeadlessPlatform.Dispatcher.Run(Back);
                    break;
                case "scan":
                    HeadlessPlatform.Dispatcher.Run(() => output = Scan(rest));
                    break;
                case "enter":
                    HeadlessPlatform.Dispatcher.Run(() => output = Enter(rest.Trim('"')));
                    break;
                default:
                    return "unknown command: " + parts[0];
            }
            Settle();
            return output;
        }

        /// <summary>
        /// Splits "NAME REST" where a name with spaces is written in quotes.
        /// </summary>
        private static string[] SplitName(string text)
        {
            if (text.StartsWith("\""))
            {
                var end = text.IndexOf('"', 1);
                return new[] { text.Substring(1, end - 1), text.Substring(end + 1).TrimStart() };
            }
            var parts = text.Split(' ', 2);
            return new[] { parts[0], parts.Length > 1 ? parts[1] : string.Empty };
        }

        private static Page TopPopup()
        {
            var stack = PopupNavigation.Instance.PopupStack;
            return stack.Count > 0 ? stack[stack.Count - 1] : null;
        }

        /// <summary>
        /// The page that takes the user's input: an open popup, else the innermost visible page.
        /// </summary>
        private static Page Front()
        {
            return TopPopup() ?? HeadlessPlatform.VisiblePages().LastOrDefault();
        }

        public string Show()
        {
            var text = new StringBuilder();
            var page = HeadlessPlatform.VisiblePages().LastOrDefault();
            if (page == null)
                return "(no page)";
            text.AppendLine("== " + (string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title));
            foreach (var tabs in HeadlessPlatform.VisiblePages().OfType<TabbedPage>())
                text.AppendLine("tabs: " + string.Join(" | ", tabs.Children.Select(c => c == tabs.CurrentPage ? "[" + c.Title + "]" : c.Title)));
            foreach (var item in page.ToolbarItems)
                text.AppendLine("toolbar: " + item.Text);
            foreach (var line in Lines(page).Where(l => l.Text != null))
                text.AppendLine(line.Text);
            var popup = TopPopup();
            if (popup != null)
            {
                popup.IsPlatformEnabled = true;
                text.AppendLine("popup:");
                foreach (var line in Lines(popup).Where(l => l.Text != null))
                    text.AppendLine("  " + line.Text);
            }
            foreach (var dialog in HeadlessPlatform.Dialogs)
                text.AppendLine(DescribeDialog(dialog));
            foreach (var request in Android.App.UserRequests.Pending)
                text.AppendLine("request: " + request.Title);
            return text.ToString().TrimEnd();
        }

        private static string DescribeDialog(object dialog)
        {
            switch (dialog)
            {
                case AlertArguments alert:
                    return "alert: " + alert.Title + " / " + alert.Message + " [" + string.Join("|", new[] { alert.Accept, alert.Cancel }.Where(b => b != null)) + "]";
                case ActionSheetArguments sheet:
                    return "actions: " + sheet.Title + " [" + string.Join("|", sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(b => b != null)) + "]";
                case PromptArguments prompt:
                    return "prompt: " + prompt.Title + " / " + prompt.Message + " [" + prompt.Accept + "|" + prompt.Cancel + "]";
            }
            return string.Empty;
        }

        private static string NameOf(Element element)
        {
            for (Element scopeOwner = element; scopeOwner != null; scopeOwner = scopeOwner.Parent)
            {
                if (NameScope.GetNameScope(scopeOwner) is NameScope scope)
                {
                    var names = (Dictionary<string, object>)namesField.GetValue(scope);
                    var name = names.FirstOrDefault(pair => ReferenceEquals(pair.Value, element)).Key;
                    if (name != null)
                        return name;
                }
            }
            return null;
        }

        private static string LabelText(Label label)
        {
            if (label.FormattedText != null)
                return Flat(string.Concat(label.FormattedText.Spans.Select(s => s.Text)));
            return Flat(label.Text);
        }

        /// <summary>
        /// Text on one line, as the screen prints it and as commands name it.
        /// </summary>
        private static string Flat(string text)
        {
            return text?.Replace("\r", "").Replace('\n', ' ');
        }

        /// <summary>
        /// The command a touch effect runs when the element is tapped, if it has one.
        /// </summary>
        private static ICommand TouchCommand(BindableObject element, out object parameter)
        {
            parameter = Xamarin.CommunityToolkit.Effects.TouchEffect.GetCommandParameter(element);
            return Xamarin.CommunityToolkit.Effects.TouchEffect.GetCommand(element) ?? TouchEffect.TouchEff.GetCommand(element);
        }

        private static bool IsTappable(Element element)
        {
            return element is View view && (view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() || TouchCommand(view, out _) != null);
        }

        private static bool InTappable(Element element)
        {
            for (var parent = element.Parent; parent is View; parent = parent.Parent)
            {
                if (IsTappable(parent))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The file name of an image, or of the first image inside an element, e.g. "scanner.svg"
        /// for resource://ScanPayGo.Resources.scanner.svg.
        /// </summary>
        private static string ImageName(Element element)
        {
            var source = element is Image image ? image.Source : (element as FFImageLoading.Forms.CachedImage)?.Source;
            if (source == null)
                return ((IElementController)element).LogicalChildren.Select(ImageName).FirstOrDefault(x => x != null);
            var file = (source as FileImageSource)?.File ?? (source as FFImageLoading.Forms.EmbeddedResourceImageSource)?.Uri?.OriginalString
                ?? (source as FFImageLoading.Svg.Forms.SvgImageSource)?.Resource;
            return file?.Replace("resource://", "").Replace("ScanPayGo.Resources.", "");
        }

        private static IEnumerable<Element> Children(Element element)
        {
            if (element is ItemsView || element is ListView)
                return Enumerable.Empty<Element>();
            return ((IElementController)element).LogicalChildren;
        }

        /// <summary>
        /// One line of the screen: what it shows, the key that commands name it by, and the element.
        /// </summary>
        private class Line
        {
            public string Text;
            public string Key;
            public Element Element;
            public object Item;
        }

        private static IEnumerable<Line> Lines(Element element, string indent = "")
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            var name = NameOf(element);
            Line line = null;
            switch (element)
            {
                case Label label when !string.IsNullOrEmpty(LabelText(label)):
                    line = new Line { Key = LabelText(label), Text = (IsTappable(label) || InTappable(label) ? "tap: " : "label: ") + LabelText(label) };
                    break;
                case Button button:
                    line = new Line { Key = string.IsNullOrEmpty(button.Text) ? name ?? button.GetType().Name : Flat(button.Text) };
                    line.Text = "button: " + line.Key;
                    break;
                case Layout layout when Registrar.Registered.GetHandlerTypeForObject(layout) != null:
                    // A layout that the app renders itself as a button, e.g. GoogleLoginButton.
                    line = new Line { Key = name ?? layout.GetType().Name };
                    line.Text = "button: " + line.Key;
                    break;
                case WebView web:
                    line = new Line { Key = name ?? "web", Text = "web: " + (web.Source as UrlWebViewSource)?.Url };
                    break;
                case InputView input:
                    var placeholder = (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder ?? (input as SearchBar)?.Placeholder;
                    var value = input is Entry entry && entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? new string('*', entry.Text.Length) : GetText(input);
                    line = new Line { Key = name ?? NameOf(input.Parent) ?? placeholder ?? "entry" };
                    line.Text = "entry " + line.Key + " [" + placeholder + "]: " + value;
                    break;
                case CheckBox checkBox:
                    line = new Line { Key = name ?? "check", Text = "check " + (name ?? "check") + ": " + (checkBox.IsChecked ? "on" : "off") };
                    break;
                case Switch toggle:
                    line = new Line { Key = name ?? "switch", Text = "switch " + (name ?? "switch") + ": " + (toggle.IsToggled ? "on" : "off") };
                    break;
                case ZXing.Net.Mobile.Forms.ZXingBarcodeImageView code:
                    line = new Line { Key = name ?? "qr", Text = "qr: " + code.BarcodeValue };
                    break;
                case View view when IsTappable(view) && !view.LogicalChildrenContainText():
                    line = new Line { Key = name ?? ImageName(view) ?? "tap" };
                    line.Text = "tap: " + line.Key;
                    break;
            }
            if (line != null)
            {
                line.Element = element;
                line.Text = indent + line.Text;
                yield return line;
            }
            if (element is SwipeView swipe && swipe.IsEnabled)
            {
                foreach (var item in swipe.LeftItems.Concat(swipe.RightItems).OfType<Element>())
                {
                    var key = (item as SwipeItem)?.Text ?? NameOf(item) ?? ImageName(item);
                    yield return new Line { Key = key, Text = indent + "swipe: " + key, Element = item };
                }
            }
            if (element is Xamarin.Forms.Maps.Map map)
            {
                foreach (var pin in map.Pins)
                    yield return new Line { Key = pin.Label, Text = indent + "pin: " + pin.Label, Element = pin };
            }
            if (element is ListView || element is ItemsView)
            {
                yield return new Line { Key = name ?? "list", Text = indent + "list " + (name ?? "list") + ":", Element = element };
                var index = 0;
                foreach (var (item, row) in Rows(element))
                {
                    var inner = Lines(row).ToList();
                    var parts = inner.Select(l => l.Text.Substring(l.Text.IndexOf(": ") + 2));
                    if (row is TextCell textCell)
                        parts = new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t));
                    var current = (element as CarouselView)?.CurrentItem == item ? "> " : "  ";
                    yield return new Line { Key = null, Text = indent + current + "[" + index++ + "] " + string.Join(" | ", parts), Element = row, Item = item };
                    foreach (var found in inner)
                    {
                        found.Text = null;
                        yield return found;
                    }
                }
                yield break;
            }
            foreach (var child in Children(element))
            {
                foreach (var found in Lines(child, indent))
                    yield return found;
            }
        }

        private static string GetText(InputView input)
        {
            return (input as Entry)?.Text ?? (input as Editor)?.Text ?? (input as SearchBar)?.Text;
        }

        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Element, Dictionary<object, Element>> realized = new System.Runtime.CompilerServices.ConditionalWeakTable<Element, Dictionary<object, Element>>();

        /// <summary>
        /// The rows of a list, groups flattened, each with the element that shows it. A row is
        /// made from the list's template once per item, so commands act on what was shown.
        /// </summary>
        private static IEnumerable<(object, Element)> Rows(Element list)
        {
            var grouped = list is ListView listView ? listView.IsGroupingEnabled : (list as GroupableItemsView)?.IsGrouped == true;
            var items = ItemsOf(list);
            if (grouped)
                items = items.SelectMany(group => ((IEnumerable)group).Cast<object>()).ToList();
            if (list is ListView plain && !grouped)
            {
                for (var i = 0; i < items.Count; i++)
                    yield return (items[i], ((ITemplatedItemsView<Cell>)plain).TemplatedItems[i]);
                yield break;
            }
            var rows = realized.GetOrCreateValue(list);
            foreach (var item in items)
            {
                if (item == null)
                    continue;
                if (!rows.TryGetValue(item, out var row))
                {
                    row = Realize(list, item);
                    rows[item] = row;
                }
                yield return (item, row);
            }
        }

        private static List<object> ItemsOf(Element view)
        {
            var source = view is ListView list ? list.ItemsSource : ((ItemsView)view).ItemsSource;
            return source == null ? new List<object>() : source.Cast<object>().ToList();
        }

        private static Element Realize(Element list, object item)
        {
            var template = list is ListView listView ? listView.ItemTemplate : ((ItemsView)list).ItemTemplate;
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, list);
            if (template == null)
                return new Label { Text = item?.ToString(), BindingContext = item, Parent = list };
            var content = template.CreateContent();
            var element = content is ViewCell cell ? cell.View : (Element)content;
            element.BindingContext = item;
            element.Parent = list;
            return element;
        }

        /// <summary>
        /// The line that a command names: "KEY" is the first line with that key, "KEY #N" the N-th
        /// (counting from 0), on the popup if one is open, else on the page.
        /// </summary>
        private static Line Find(string key)
        {
            var front = Front();
            if (front == null)
                return null;
            var nth = 0;
            var hash = key.LastIndexOf(" #");
            if (hash > 0 && int.TryParse(key.Substring(hash + 2), out var n))
            {
                nth = n;
                key = key.Substring(0, hash);
            }
            return Lines(front).Where(l => l.Key == key || (l.Element != null && NameOf(l.Element) == key) || (l.Element is Entry e && e.Placeholder == key)).Skip(nth).FirstOrDefault();
        }

        /// <summary>
        /// The field that a command names, or the first field inside the element it names.
        /// </summary>
        private static InputView FindInput(string key)
        {
            var line = Find(key);
            return line?.Element as InputView ?? (line == null ? null : Lines(line.Element).Select(l => l.Element).OfType<InputView>().FirstOrDefault());
        }

        private string Type(string key, string value)
        {
            switch (FindInput(key))
            {
                case Entry entry:
                    entry.Text = value;
                    return string.Empty;
                case Editor editor:
                    editor.Text = value;
                    return string.Empty;
                case SearchBar searchBar:
                    searchBar.Text = value;
                    return string.Empty;
            }
            return "no field: " + key;
        }

        /// <summary>
        /// The keyboard's return or search key, pressed in the field.
        /// </summary>
        private string Enter(string key)
        {
            switch (FindInput(key))
            {
                case Entry entry:
                    entry.SendCompleted();
                    return string.Empty;
                case SearchBar searchBar:
                    ((ISearchBarController)searchBar).OnSearchButtonPressed();
                    return string.Empty;
            }
            return "no field: " + key;
        }

        private string Tap(string key)
        {
            var front = Front();
            var item = front?.ToolbarItems.FirstOrDefault(t => t.Text == key);
            if (item != null)
            {
                ((IMenuItemController)item).Activate();
                return string.Empty;
            }
            var tab = HeadlessPlatform.VisiblePages().OfType<TabbedPage>().SelectMany(t => t.Children).FirstOrDefault(c => c.Title == key);
            if (tab != null && TopPopup() == null)
            {
                ((TabbedPage)tab.Parent).CurrentPage = tab;
                return string.Empty;
            }
            var element = Find(key)?.Element;
            if (element is VisualElement visual && HeadlessPlatform.Click(visual))
                return string.Empty;
            switch (element)
            {
                case null:
                    return "not found: " + key;
                case Button button:
                    button.SendPressed();
                    button.SendReleased();
                    button.SendClicked();
                    return string.Empty;
                case CheckBox checkBox:
                    checkBox.IsChecked = !checkBox.IsChecked;
                    return string.Empty;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    return string.Empty;
                case ISwipeItem swipeItem:
                    swipeItem.OnInvoked();
                    return string.Empty;
                case Xamarin.Forms.Maps.Pin pin:
                    // As the map renderer does: a tap on the marker.
                    pin.SendMarkerClick();
                    return string.Empty;
            }
            for (var target = element; target is View view; target = target.Parent)
            {
                var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap != null)
                {
                    tap.SendTapped(view);
                    return string.Empty;
                }
                var command = TouchCommand(view, out var parameter);
                if (command != null)
                {
                    if (command.CanExecute(parameter))
                        command.Execute(parameter);
                    return string.Empty;
                }
            }
            return "not tappable: " + key;
        }

        private string Select(string key, int index)
        {
            var line = Find(key);
            var rows = line == null ? new List<(object, Element)>() : Rows(line.Element).ToList();
            if (index >= rows.Count)
                return "no row " + index + " in " + key;
            var item = rows[index].Item1;
            switch (line.Element)
            {
                case ListView list when list.IsGroupingEnabled:
                    var groups = ItemsOf(list);
                    var group = groups.FindIndex(g => ((IEnumerable)g).Cast<object>().Contains(item));
                    list.NotifyRowTapped(group, ((IEnumerable)groups[group]).Cast<object>().ToList().IndexOf(item), null);
                    return string.Empty;
                case ListView list:
                    list.NotifyRowTapped(index, null);
                    return string.Empty;
                case SelectableItemsView items when items.SelectionMode == SelectionMode.Multiple:
                    if (items.SelectedItems.Contains(item))
                        items.SelectedItems.Remove(item);
                    else
                        items.SelectedItems.Add(item);
                    return string.Empty;
                case SelectableItemsView items:
                    items.SelectedItem = item;
                    return string.Empty;
            }
            return "no list: " + key;
        }

        /// <summary>
        /// The camera reads a code: a full-screen scan waiting for one takes it, else the scanner
        /// views on the front page.
        /// </summary>
        private string Scan(string code)
        {
            if (ScanPayGo.Extensions.Rod.RodDeviceHelper.IsRodDevice(device, model))
            {
                // The device's own scanner: DataWedge sends the code as a broadcast.
                var intent = new Android.Content.Intent("MelriVik.Moto.TC55");
                intent.PutExtra("com.motorolasolutions.emdk.datawedge.data_string", code);
                intent.PutExtra("com.motorolasolutions.emdk.datawedge.label_type", code.Length == 13 ? "LABEL-TYPE-EAN13" : "LABEL-TYPE-QRCODE");
                Android.App.Application.Context.SendBroadcast(intent);
                return string.Empty;
            }
            var waiting = ZXing.Mobile.MobileBarcodeScanner.OpenScanners;
            if (waiting.Count > 0)
                return waiting[0].SendScan(code) ? string.Empty : "not read";
            var front = Front();
            var read = false;
            foreach (var view in ZXing.Net.Mobile.Forms.ZXingScannerView.ScanningViews.ToList())
            {
                if (Visible(front).Contains(view))
                    read |= view.SendScan(code);
            }
            return read ? string.Empty : "no scanner on screen";
        }

        private static IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            foreach (var child in Children(element))
            {
                foreach (var found in Visible(child))
                    yield return found;
            }
            if (element is ListView || element is ItemsView)
            {
                foreach (var (item, row) in Rows(element))
                {
                    foreach (var found in Visible(row))
                        yield return found;
                }
            }
        }

        private string Answer(string text)
        {
            if (HeadlessPlatform.Dialogs.Count > 0)
            {
                var dialog = HeadlessPlatform.Dialogs[0];
                HeadlessPlatform.Dialogs.RemoveAt(0);
                switch (dialog)
                {
                    case AlertArguments alert:
                        alert.SetResult(alert.Cancel == null || text == alert.Accept);
                        break;
                    case ActionSheetArguments sheet:
                        sheet.SetResult(text);
                        break;
                    case PromptArguments prompt:
                        prompt.SetResult(text == prompt.Cancel ? null : text);
                        break;
                }
                return string.Empty;
            }
            if (Android.App.UserRequests.Pending.Count > 0)
            {
                Android.App.UserRequests.Pending[0].Answer(text);
                return string.Empty;
            }
            if (TopPopup() != null)
                return Tap(text);
            return "nothing to answer";
        }

        private void Back()
        {
            if (HeadlessPlatform.Dialogs.Count > 0)
            {
                Answer(null);
                return;
            }
            if (ZXing.Mobile.MobileBarcodeScanner.OpenScanners.Count > 0)
            {
                ZXing.Mobile.MobileBarcodeScanner.OpenScanners[0].Cancel();
                return;
            }
            var popup = TopPopup();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed())
                    PopupNavigation.Instance.RemovePageAsync((PopupPage)popup);
                return;
            }
            var main = Application.Current.MainPage;
            var modals = main.Navigation.ModalStack;
            if (modals.Count > 0)
            {
                if (!modals[modals.Count - 1].SendBackButtonPressed())
                    main.Navigation.PopModalAsync();
                return;
            }
            // If the main page does not handle back, nothing more happens here, whereas Android
            // would then close the activity.
            main.SendBackButtonPressed();
        }
    }

    internal static class ElementExtensions
    {
        /// <summary>
        /// True when a label below shows text, so the tappable container is listed by that text.
        /// </summary>
        public static bool LogicalChildrenContainText(this Element element)
        {
            return ((IElementController)element).LogicalChildren.Any(c => (c is Label l && !string.IsNullOrEmpty(l.Text)) || c.LogicalChildrenContainText());
        }
    }
}
