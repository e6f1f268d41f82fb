// Stand-in for the phone and its user: boots the app as Android does, reads its screen and works it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.OS;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace ScanPayGo.Host
{
    public class Phone
    {
        private const int SettleMs = 100;
        private const int MaxMs = 15000;

        private static readonly FieldInfo namesField = typeof(NameScope).GetField("_names", BindingFlags.NonPublic | BindingFlags.Instance);

        private Phone()
        {
        }

        /// <summary>
        /// Until the Android head compiles, the host runs the lines its MainActivity runs.
        /// </summary>
        private class HostActivity : FormsAppCompatActivity
        {
            protected override void OnCreate(Bundle savedInstanceState)
            {
                base.OnCreate(savedInstanceState);
                Forms.Init(this, savedInstanceState);
                LoadApplication(new App());
            }
        }

        public static Phone Start(string server, string dataDirectory = null, string location = null)
        {
            if (dataDirectory != null)
                AppContext.SetData("AppDataDirectory", dataDirectory);
            AppContext.SetData("Location", location);
            Utils.PreferenceUtils.SetString(Utils.PreferenceUtils.ServerUrl, server);
            var baseline = HeadlessDispatcher.BusyWorkers();
            var activity = new HostActivity();
            activity.PerformCreate(null);
            activity.PerformStart();
            var phone = new Phone();
            phone.Settle(baseline);
            return phone;
        }

        public List<Exception> Errors => HeadlessPlatform.Dispatcher.Errors;

        /// <summary>
        /// Lets the work that a command started run, until the app is idle.
        /// </summary>
        private void Settle(int baseline)
        {
            HeadlessPlatform.Dispatcher.Pump(SettleMs, MaxMs, baseline);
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
            var baseline = HeadlessDispatcher.BusyWorkers();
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
                        var args = rest.Split(' ', 2);
                        HeadlessPlatform.Dispatcher.Run(() => output = Type(args[0], args.Length > 1 ? args[1] : string.Empty));
                        break;
                    }
                case "tap":
                    HeadlessPlatform.Dispatcher.Run(() => output = Tap(rest));
                    break;
                case "select":
                    {
                        var args = rest.Split(' ');
                        HeadlessPlatform.Dispatcher.Run(() => output = Select(args[0], int.Parse(args[1])));
                        break;
                    }
                case "answer":
                    HeadlessPlatform.Dispatcher.Run(() => output = Answer(rest));
                    break;
                case "back":
                    HeadlessPlatform.Dispatcher.Run(Back);
                    break;
                default:
                    return "unknown command: " + parts[0];
            }
            Settle(baseline);
            return output;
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
            foreach (var item in page.ToolbarItems)
                text.AppendLine("toolbar: " + item.Text);
            Describe(page, page, text, "");
            var popup = TopPopup();
            if (popup != null)
            {
                popup.IsPlatformEnabled = true;
                text.AppendLine("popup:");
                Describe(popup, popup, text, "  ");
            }
            foreach (var dialog in HeadlessPlatform.Dialogs)
                text.AppendLine(DescribeDialog(dialog));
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

        private static bool IsTappable(View view)
        {
            return view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
        }

        private static IEnumerable<Element> Children(Element element)
        {
            if (element is ItemsView || element is ListView)
                return Enumerable.Empty<Element>();
            return ((IElementController)element).LogicalChildren;
        }

        private static void Describe(Page root, Element element, StringBuilder text, string indent)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            var name = NameOf(element);
            switch (element)
            {
                case Label label when !string.IsNullOrEmpty(LabelText(label)):
                    text.AppendLine(indent + (IsTappable(label) || InTappable(label) ? "tap: " : "label: ") + LabelText(label));
                    break;
                case Button button:
                    text.AppendLine(indent + "button: " + (string.IsNullOrEmpty(button.Text) ? name : Flat(button.Text)));
                    break;
                case InputView input:
                    var placeholder = (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder ?? (input as SearchBar)?.Placeholder;
                    var value = input is Entry entry && entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? new string('*', entry.Text.Length) : GetText(input);
                    text.AppendLine(indent + "entry " + (name ?? NameOf(input.Parent) ?? "") + " [" + placeholder + "]: " + value);
                    break;
                case CheckBox checkBox:
                    text.AppendLine(indent + "check " + name + ": " + (checkBox.IsChecked ? "on" : "off"));
                    break;
                case Switch toggle:
                    text.AppendLine(indent + "switch " + name + ": " + (toggle.IsToggled ? "on" : "off"));
                    break;
                case ListView list:
                    text.AppendLine(indent + "list " + name + ":");
                    DescribeItems(ItemsOf(list).Select((item, i) => (Element)((ITemplatedItemsView<Cell>)list).TemplatedItems[i]), text, indent);
                    return;
                case ItemsView items:
                    text.AppendLine(indent + "list " + name + ":");
                    DescribeItems(ItemsOf(items).Select(item => Realize(items, item)), text, indent);
                    return;
                case View view when IsTappable(view) && name != null && !view.LogicalChildrenContainText():
                    text.AppendLine(indent + "tap: " + name);
                    break;
            }
            foreach (var child in Children(element))
                Describe(root, child, text, indent);
        }

        private static bool InTappable(Element element)
        {
            for (var parent = element.Parent; parent is View view; parent = parent.Parent)
            {
                if (IsTappable(view))
                    return true;
            }
            return false;
        }

        private static string GetText(InputView input)
        {
            return (input as Entry)?.Text ?? (input as Editor)?.Text ?? (input as SearchBar)?.Text;
        }

        private static void DescribeItems(IEnumerable<Element> cells, StringBuilder text, string indent)
        {
            var index = 0;
            foreach (var cell in cells)
            {
                var row = new StringBuilder();
                Describe(null, cell is ViewCell viewCell ? viewCell.View : cell, row, "");
                var parts = row.ToString().Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).Select(l => l.Substring(l.IndexOf(": ") + 2));
                if (cell is TextCell textCell)
                    parts = new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t));
                text.AppendLine(indent + "  [" + index++ + "] " + string.Join(" | ", parts));
            }
        }

        private static List<object> ItemsOf(object view)
        {
            var source = view is ListView list ? list.ItemsSource : ((ItemsView)view).ItemsSource;
            return source == null ? new List<object>() : source.Cast<object>().ToList();
        }

        private static Element Realize(ItemsView items, object item)
        {
            var template = items.ItemTemplate;
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, items);
            if (template == null)
                return new Label { Text = item?.ToString() };
            var content = template.CreateContent();
            var element = content is ViewCell cell ? cell.View : (Element)content;
            element.BindingContext = item;
            element.Parent = items;
            return element;
        }

        /// <summary>
        /// Every visible element under the front page, popup first.
        /// </summary>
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
        }

        private static bool Matches(Element element, string key)
        {
            if (NameOf(element) == key)
                return true;
            switch (element)
            {
                case Button button: return Flat(button.Text) == key;
                case Label label: return LabelText(label) == key;
                case Entry entry: return entry.Placeholder == key;
                case SearchBar searchBar: return searchBar.Placeholder == key;
            }
            return false;
        }

        private static Element Find(string key)
        {
            var front = Front();
            return front == null ? null : Visible(front).FirstOrDefault(e => Matches(e, key));
        }

        private string Type(string key, string value)
        {
            var element = Find(key);
            var input = element as InputView ?? (element == null ? null : Visible(element).OfType<InputView>().FirstOrDefault());
            switch (input)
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

        private string Tap(string key)
        {
            var front = Front();
            var item = front?.ToolbarItems.FirstOrDefault(t => t.Text == key);
            if (item != null)
            {
                ((IMenuItemController)item).Activate();
                return string.Empty;
            }
            var element = Find(key);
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
            }
            for (var target = element; target is View view; target = target.Parent)
            {
                var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap != null)
                {
                    tap.SendTapped(view);
                    return string.Empty;
                }
            }
            return "not tappable: " + key;
        }

        private string Select(string key, int index)
        {
            var element = Find(key);
            switch (element)
            {
                case ListView list:
                    list.NotifyRowTapped(index, null);
                    return string.Empty;
                case SelectableItemsView items:
                    items.SelectedItem = ItemsOf(items)[index];
                    return string.Empty;
            }
            return "no list: " + key;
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
            var popup = TopPopup();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed())
                    PopupNavigation.Instance.PopAsync();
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
