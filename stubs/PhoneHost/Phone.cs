// Stand-in for the phone: it starts RalroRex.App on the headless platform (Platform.cs), gives
// pages their lifecycle as Xamarin.Forms' renderers do, shows the current screen as text with each
// tappable thing numbered, and carries out a user's commands. Program.cs and the tests drive it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Plugin.Connectivity;
using RalroRex.Services.Sitecore;
using RalroRex.Utils.Interfaces;
using Rg.Plugins.Popup.Services;
using Xamarin.Auth;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public class Phone
    {
        /// <summary>One numbered thing on the screen and what using it does.</summary>
        public class Target
        {
            public string Kind;
            public string Text;
            public object Element;
            public Action<string> Use;
        }

        private readonly List<AlertArguments> alerts = new List<AlertArguments>();
        private List<Page> shown = new List<Page>();
        private List<string> lines = new List<string>();

        public MainLoop Loop { get; } = new MainLoop();
        public List<string> Log { get; } = new List<string>();
        public Action<string> Output { get; set; } = _ => { };
        public List<Target> Targets { get; } = new List<Target>();
        public List<Page> Tabs { get; } = new List<Page>();
        public string Screen => string.Join("\n", lines);
        public RalroRex.App App { get; private set; }

        /// <summary>How long the app must be still before a step counts as done.</summary>
        private const int QuietMs = 20;

        /// <summary>
        /// Starts the app as a fresh process would, with its files in dataFolder.
        /// </summary>
        public static Phone Start(string dataFolder)
        {
            var phone = new Phone();
            phone.Loop.OnError = e => phone.Write("app error: " + e);
            Directory.CreateDirectory(dataFolder);
            FileHelper.DataFolder = dataFolder;
            AccountStore.FilePath = Path.Combine(dataFolder, "accounts.json");
            StatusBarSpinner.Log = phone.Write;
            FirebaseAnalytics.Log = phone.Write;

            Device.PlatformServices = new PhonePlatformServices(phone.Loop, phone.Write);
            Device.Info = new PhoneDeviceInfo();
            Ticker.SetDefault(new PhoneTicker(phone.Loop));
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IFileHelper, FileHelper>();
            DependencyService.Register<IStatusBarSpinner, StatusBarSpinner>();
            DependencyService.Register<IFirebaseAnalytics, FirebaseAnalytics>();

            // What an earlier app left in static state is gone in a new process.
            typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance)
                .Invoke(MessagingCenter.Instance, null);
            typeof(RalroRex.App).GetField("database", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            SitecoreSession.Session = null;
            while (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                phone.Run(() => PopupNavigation.Instance.PopAsync());
                phone.Settle();
            }

            MessagingCenter.Subscribe<Page, AlertArguments>(phone, Page.AlertSignalName, (page, arguments) =>
            {
                // As on the phone, a page that is no longer part of the app (its tabs were rebuilt)
                // shows no alert: its question counts as dismissed.
                Element root = page;
                while (root.Parent != null) root = root.Parent;
                if (root == Application.Current || phone.Modals.Contains(root) || PopupNavigation.Instance.PopupStack.Contains(root)) phone.alerts.Add(arguments);
                else arguments.SetResult(false);
            });
            phone.Run(() =>
            {
                phone.App = new RalroRex.App();
                Application.SetCurrentApplication(phone.App);
                phone.App.SendStart();
            });
            phone.Settle();
            return phone;
        }

        public void Write(string line)
        {
            Log.Add(line);
            Output(line);
        }

        /// <summary>Runs an action on the main loop, as the UI thread would.</summary>
        public void Run(Action action) => Loop.Post(action);

        /// <summary>
        /// Works until the app is quiet: no work for QuietMs, and none of its handlers or loads still
        /// running nor a spinner showing (unless an alert waits for the user), at most maxWaitMs.
        /// </summary>
        public void Settle(int maxWaitMs = 10000)
        {
            var started = DateTime.UtcNow;
            while (true)
            {
                do
                {
                    while (Loop.RunOne(0)) { }
                    Loop.Execute(SyncPages);
                } while (Loop.RunOne(0) || Loop.RunOne(QuietMs));

                Render();
                var busy = alerts.Count == 0 && (Loop.Pending > 0 || lines.Contains("(loading...)"));
                if (!busy || (DateTime.UtcNow - started).TotalMilliseconds > maxWaitMs)
                {
                    return;
                }
                Loop.RunOne(50);
            }
        }

        /// <summary>Carries out one command line; returns an error text, or null.</summary>
        public string Do(string command)
        {
            var parts = command.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            string error = null;
            switch (parts[0])
            {
                case "tap":
                case "type":
                case "pick":
                    var target = parts.Length > 1 && int.TryParse(parts[1], out var n) && n >= 1 && n <= Targets.Count ? Targets[n - 1] : null;
                    if (target == null || target.Kind != parts[0]) error = "no such thing to " + parts[0];
                    else if (parts[0] != "tap" && parts.Length < 3) error = parts[0] + " needs a value";
                    else if (parts[0] == "pick" && !(int.TryParse(parts[2], out var i) && i >= 0 && i < ((Picker)target.Element).Items.Count)) error = "no such option";
                    else Run(() => target.Use(parts.Length > 2 ? parts[2] : null));
                    break;
                case "tab":
                    var tab = parts.Length > 1 && int.TryParse(parts[1], out var t) && t >= 1 && t <= Tabs.Count ? Tabs[t - 1] : null;
                    if (tab == null) error = "no such tab";
                    else Run(() => ((TabbedPage)tab.Parent).CurrentPage = tab);
                    break;
                case "back":
                    Run(Back);
                    break;
                case "offline":
                case "online":
                    // This stub lets IsConnected be set, to switch the app on and off line. The
                    // Connectivity plugin's real IsConnected can only be read and follows the
                    // device's network.
                    CrossConnectivity.Current.IsConnected = parts[0] == "online";
                    break;
                default:
                    error = "commands: tap N, type N text, pick N index, tab N, back, offline, online, quit";
                    break;
            }
            Settle();
            return error;
        }

        /// <summary>Taps the numbered thing whose text contains the given text.</summary>
        public void Tap(string text) => Use("tap", text, null);
        public void Type(string text, string value) => Use("type", text, value);
        public void Pick(string text, int index) => Use("pick", text, index.ToString());

        private void Use(string kind, string text, string value)
        {
            var index = Targets.FindIndex(x => x.Kind == kind && x.Text.Contains(text));
            if (index < 0) throw new InvalidOperationException("nothing to " + kind + " with '" + text + "' on:\n" + Screen + "\nafter:\n" + string.Join("\n", Log));
            var error = Do(kind + " " + (index + 1) + (value == null ? "" : " " + value));
            if (error != null) throw new InvalidOperationException(error);
        }

        public void GoToTab(string title)
        {
            var error = Do("tab " + (Tabs.FindIndex(x => x.Title == title) + 1));
            if (error != null) throw new InvalidOperationException(error);
        }

        private Page MainPage => Application.Current?.MainPage;

        private IReadOnlyList<Page> Modals => MainPage?.Navigation.ModalStack ?? new List<Page>();

        /// <summary>The pages on screen, outermost first: the top modal or main page, then the top popup.</summary>
        private List<Page> VisibleChain()
        {
            var chain = new List<Page>();
            if (MainPage == null) return chain;
            Expand(Modals.Count > 0 ? Modals.Last() : MainPage, chain);
            if (PopupNavigation.Instance.PopupStack.Count > 0) Expand(PopupNavigation.Instance.PopupStack.Last(), chain);
            return chain;
        }

        private static void Expand(Page page, List<Page> chain)
        {
            chain.Add(page);
            if (page is IPageContainer<Page> container && container.CurrentPage != null) Expand(container.CurrentPage, chain);
        }

        /// <summary>Appearing and Disappearing, as renderers send them when the screen changes.</summary>
        private void SyncPages()
        {
            var now = VisibleChain();
            foreach (var page in Enumerable.Reverse(shown).Where(p => !now.Contains(p)).ToList()) page.SendDisappearing();
            foreach (var page in now)
            {
                page.IsPlatformEnabled = true;
                if (!(page is ContentPage)) continue;
                // A renderer for each new view, then a layout of the page on the screen.
                var added = page.Descendants().OfType<VisualElement>().Where(v => !v.IsPlatformEnabled).ToList();
                foreach (var view in added) view.IsPlatformEnabled = true;
                if (added.Count > 0 || page.Width <= 0)
                {
                    // Every page is laid out at a fixed 360 by 640, whatever the device. Real
                    // renderers lay a page out at the size of the screen area it gets.
                    page.Layout(new Rectangle(0, 0, 360, 640));
                    page.ForceLayout();
                }
            }
            foreach (var page in now.Where(p => !shown.Contains(p)).ToList()) page.SendAppearing();
            shown = now;
        }

        private void Back()
        {
            if (alerts.Count > 0) return;
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                if (!PopupNavigation.Instance.PopupStack.Last().SendBackButtonPressed()) PopupNavigation.Instance.PopAsync();
            }
            else if (Modals.Count > 0)
            {
                if (!Modals.Last().SendBackButtonPressed()) MainPage.Navigation.PopModalAsync();
            }
            else if (MainPage != null && !MainPage.SendBackButtonPressed())
            {
                Write("back on the first page: the app goes to the background");
            }
        }

        #region The screen as text
        private void Render()
        {
            lines = new List<string>();
            Targets.Clear();
            Tabs.Clear();
            if (alerts.Count > 0)
            {
                var alert = alerts[0];
                lines.Add("ALERT: " + alert.Title);
                lines.Add(alert.Message);
                if (alert.Accept != null) AddTarget("tap", alert.Accept, alert, _ => Answer(true));
                AddTarget("tap", alert.Cancel, alert, _ => Answer(false));
            }
            else if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                lines.Add("-- popup --");
                RenderPage(PopupNavigation.Instance.PopupStack.Last());
            }
            else if (MainPage != null)
            {
                RenderPage(Modals.Count > 0 ? Modals.Last() : MainPage);
            }
        }

        private void Answer(bool result)
        {
            var alert = alerts[0];
            alerts.RemoveAt(0);
            alert.SetResult(result);
        }

        private void RenderPage(Page page)
        {
            if (page is NavigationPage navigation)
            {
                var current = navigation.CurrentPage;
                if (NavigationPage.GetHasNavigationBar(current))
                {
                    lines.Add("== " + (navigation.Navigation.NavigationStack.Count > 1 ? "< " : "") + current.Title + " ==");
                }
                RenderPage(current);
                return;
            }

            foreach (var item in page.ToolbarItems)
            {
                AddTarget("tap", "toolbar: " + item.Text, item, _ => ((IMenuItemController)item).Activate());
            }

            if (page is TabbedPage tabbed)
            {
                if (tabbed.CurrentPage != null) RenderPage(tabbed.CurrentPage);
                Tabs.AddRange(tabbed.Children);
                lines.Add("tabs: " + string.Join("  ", tabbed.Children.Select((c, i) => "[" + (i + 1) + "] " + c.Title + (c == tabbed.CurrentPage ? "*" : ""))));
            }
            else if (page is ContentPage content)
            {
                RenderView(content.Content);
            }
        }

        private void AddTarget(string kind, string text, object element, Action<string> use)
        {
            Targets.Add(new Target { Kind = kind, Text = text, Element = element, Use = use });
            lines.Add("[" + Targets.Count + "] " + text);
        }

        private void RenderView(View view)
        {
            if (view == null || !view.IsVisible || view.Opacity == 0) return;

            var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (tap != null)
            {
                AddTarget("tap", TextOf(view), view, _ => tap.SendTapped(view));
                return;
            }

            switch (view)
            {
                case Label label:
                    var text = LabelText(label);
                    if (text.Length > 0) lines.Add(text);
                    break;
                case Entry entry:
                    AddTarget("type", "entry " + (entry.Placeholder ?? "") + ": " + (entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : entry.Text), entry, value => entry.Text = value);
                    break;
                case Picker picker:
                    var options = string.Join(" | ", Enumerable.Range(0, picker.Items.Count).Select(i => i + ") " + picker.Items[i]));
                    AddTarget("pick", "picker " + picker.Title + ": " + (picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "-")
                        + (picker.IsEnabled ? "  options: " + options : "  (disabled)"), picker, value => PickItem(picker, int.Parse(value)));
                    break;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning) lines.Add("(loading...)");
                    break;
                case WebView web:
                    lines.Add("web page: " + (web.Source as UrlWebViewSource)?.Url);
                    break;
                case BoxView box:
                    if (box.HorizontalOptions.Alignment == LayoutAlignment.Start && box.Parent is VisualElement bar && bar.Width > 0)
                        lines.Add("progress: " + Math.Round(100 * Math.Max(box.Width, 0) / bar.Width) + "%");
                    break;
                case ListView list:
                    RenderList(list);
                    break;
                case ScrollView scroll:
                    RenderView(scroll.Content);
                    break;
                case ContentView contentView:
                    RenderView(contentView.Content);
                    break;
                case Layout<View> layout:
                    foreach (var child in layout.Children) RenderView(child);
                    break;
            }
        }

        /// <summary>A picker's dialog: it takes the focus, is given a choice and lets the focus go.</summary>
        private static void PickItem(Picker picker, int index)
        {
            ((IElementController)picker).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            picker.SelectedIndex = index;
            ((IElementController)picker).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        }

        /// <summary>A recycling list's own cell for each shown item, as its renderer keeps one a row.</summary>
        private readonly System.Runtime.CompilerServices.ConditionalWeakTable<ListView, Dictionary<object, Cell>> rowCells =
            new System.Runtime.CompilerServices.ConditionalWeakTable<ListView, Dictionary<object, Cell>>();

        private void RenderList(ListView list)
        {
            if (list.Header is View header) RenderView(header);
            ITemplatedItemsList<Cell> items = list.TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < items.Count; g++)
                {
                    var group = items.GetGroup(g);
                    RenderCell(list, group.HeaderContent, null);
                    for (var i = 0; i < group.Count; i++)
                    {
                        int groupIndex = g, inGroup = i;
                        var cell = RowCell(list, group, i);
                        RenderCell(list, cell, () => list.NotifyRowTapped(groupIndex, inGroup, cell));
                    }
                }
            }
            else
            {
                for (var i = 0; i < items.Count; i++)
                {
                    int index = i;
                    var cell = RowCell(list, items, i);
                    RenderCell(list, cell, () => list.NotifyRowTapped(index, cell));
                }
            }
            if (list.Footer is View footer) RenderView(footer);
        }

        private Cell RowCell(ListView list, ITemplatedItemsList<Cell> items, int index)
        {
            if (list.CachingStrategy != ListViewCachingStrategy.RecycleElement) return items[index];
            var item = items.ListProxy[index];
            var cells = rowCells.GetOrCreateValue(list);
            if (!cells.TryGetValue(item, out var cell))
            {
                cell = items.ActivateContent(index, item);
                if (cell.Parent == null) cell.Parent = list;
                cells[item] = cell;
            }
            return cell;
        }

        private void RenderCell(ListView list, Cell cell, Action tapRow)
        {
            if (tapRow != null && list.SelectionMode != ListViewSelectionMode.None)
            {
                AddTarget("tap", "row: " + TextOf(cell), cell, _ => tapRow());
            }
            else if (cell is ViewCell viewCell)
            {
                RenderView(viewCell.View);
            }
            else if (cell is TextCell textCell)
            {
                lines.Add(textCell.Text);
            }
        }

        /// <summary>The texts inside an element, or its image's file name when it has none.</summary>
        private static string TextOf(Element element)
        {
            var texts = new List<string>();
            var images = new List<string>();
            Collect(element, texts, images);
            return texts.Count > 0 ? string.Join(" / ", texts) : "(image " + string.Join(", ", images) + ")";
        }

        private static void Collect(Element element, List<string> texts, List<string> images)
        {
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity == 0)) return;
            if (element is Label label && LabelText(label).Length > 0) texts.Add(LabelText(label));
            if (element is TextCell textCell) texts.Add(textCell.Text);
            if (element is Image image && image.Source is FileImageSource file) images.Add(file.File);
            foreach (var child in element.LogicalChildren) Collect(child, texts, images);
            if (element is ViewCell cell && cell.View != null && !element.LogicalChildren.Contains(cell.View)) Collect(cell.View, texts, images);
        }

        /// <summary>A label's text; HTML shown as the phone shows it, without its tags.</summary>
        private static string LabelText(Label label)
        {
            var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text ?? "";
            if (label.TextType == TextType.Html)
            {
                text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", " "));
            }
            return Regex.Replace(text, "\\s+", " ").Trim();
        }
        #endregion
    }
}
