// Stands in for the Android screen: renders the page in front as text, numbers what can be touched, reads the commands.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Essentials = Xamarin.Essentials;

namespace DeviceHost
{
    sealed class Screen
    {
        sealed record Dialog(string Title, string Message, string[] Buttons, Action<string> Answer, string Cancel);
        sealed record Item(Action Tap, Action<string> Type);

        readonly Looper _looper;
        readonly Modals _modals;
        readonly ConcurrentQueue<Dialog> _dialogs = new();
        readonly HashSet<Page> _hooked = new();
        List<Page> _shown = new();
        List<Item> _items = new();
        StringBuilder _text;
        string _printed;
        bool _syncing, _again;
        Application _app;

        public Screen(Looper looper)
        {
            _looper = looper;
            _modals = new Modals(Sync);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (_, a) =>
                _dialogs.Enqueue(new Dialog(a.Title, a.Message, new[] { a.Accept, a.Cancel }.Where(b => b != null).ToArray(),
                    b => a.SetResult(b != null && b == a.Accept), null)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (_, a) =>
                _dialogs.Enqueue(new Dialog(a.Title, null, new[] { a.Destruction }.Concat(a.Buttons ?? Enumerable.Empty<string>()).Append(a.Cancel).Where(b => b != null).ToArray(),
                    a.SetResult, a.Cancel)));
        }

        public Task<string> Ask(string question)
        {
            var tcs = new TaskCompletionSource<string>();
            _dialogs.Enqueue(new Dialog(question, null, null, text => { if (text == null) tcs.SetCanceled(); else tcs.SetResult(text); }, null));
            return tcs.Task;
        }

        public void Attach(Application app)
        {
            _app = app;
            app.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName != nameof(Application.MainPage)) return;
                _modals.Stack.Clear();
                Sync();
            };
            Sync();
        }

        Page Front => _modals.Stack.Count > 0 ? _modals.Stack[^1] : _app?.MainPage;

        // The pages on screen get Appearing, those gone get Disappearing; every page is platform-enabled.
        void Sync()
        {
            if (_syncing) { _again = true; return; }
            _syncing = true;
            do
            {
                _again = false;
                if (_app.MainPage != null) _app.NavigationProxy.Inner = _modals;
                var all = new List<Page>();
                foreach (var root in new[] { _app.MainPage }.Concat(_modals.Stack).Concat(PopupNavigation.Instance.PopupStack))
                    Pages(root, all, true);
                foreach (var page in all)
                {
                    page.IsPlatformEnabled = true;
                    if (_hooked.Add(page) && page is IPageContainer<Page> or FlyoutPage)
                        page.PropertyChanged += (_, e) => { if (e.PropertyName is "CurrentPage" or "Detail" or "Flyout") Sync(); };
                }
                var shown = new List<Page>();
                Pages(Front, shown, false);
                foreach (var page in _shown.Except(shown).Reverse()) page.SendDisappearing();
                foreach (var page in shown.Except(_shown)) page.SendAppearing();
                _shown = shown;
            } while (_again);
            _syncing = false;
        }

        static void Pages(Page page, List<Page> list, bool all)
        {
            if (page == null) return;
            list.Add(page);
            var children = page switch
            {
                FlyoutPage f => new[] { f.Flyout, f.Detail } as IEnumerable<Page>,
                NavigationPage n => all ? n.Navigation.NavigationStack : new[] { n.CurrentPage },
                TabbedPage t => all ? t.Children : new[] { t.CurrentPage },
                _ => Array.Empty<Page>()
            };
            foreach (var child in children) Pages(child, list, all);
        }

        public string Render()
        {
            Sync();
            _text = new StringBuilder("================ screen ================\n");
            _items = new List<Item>();
            var popups = PopupNavigation.Instance.PopupStack;
            if (Front == null) Line(0, "(splash screen)");
            else if (popups.Count > 0) { Line(0, "--- popup ---"); ShowPage(popups[^1], 0); }
            else { if (_modals.Stack.Count > 0) Line(0, "--- modal ---"); ShowPage(Front, 0); }
            if (_dialogs.TryPeek(out var d))
            {
                Line(0, "+--- " + (d.Buttons == null ? "question" : "alert") + ": " + d.Title);
                if (!string.IsNullOrEmpty(d.Message)) Line(0, "| " + d.Message.Replace("\n", "\n| "));
                if (d.Buttons != null) Line(0, "| answer: " + string.Join("  ", d.Buttons.Select((b, i) => $"[{i + 1}] {b}")));
                Line(0, "+---");
            }
            return _text.ToString();
        }

        // What changes by itself (a running progress) does not count as a new screen.
        static string Shape(string text) => Regex.Replace(text, @"progress [\d.,]+", "progress");

        public void Print()
        {
            var text = Render();
            _printed = Shape(text);
            Console.Write(text);
        }

        int _work = -1;
        readonly System.Diagnostics.Stopwatch _since = System.Diagnostics.Stopwatch.StartNew();

        // While waiting for a command: prints the screen again when the app changed it.
        public void PrintIfChanged()
        {
            if (_work == _looper.Work && _since.ElapsedMilliseconds < 1000) return;
            _work = _looper.Work;
            _since.Restart();
            var text = Render();
            if (Shape(text) == _printed) return;
            _printed = Shape(text);
            Console.Write(text);
        }

        void Line(int depth, string text)
        {
            if (!string.IsNullOrWhiteSpace(text)) _text.Append(new string(' ', depth * 2)).Append(text.Trim()).Append('\n');
        }

        string Add(Action tap, Action<string> type = null)
        {
            _items.Add(new Item(tap, type));
            return $"[{_items.Count}]";
        }

        void ShowPage(Page page, int depth)
        {
            switch (page)
            {
                case FlyoutPage f when f.IsPresented:
                    Line(depth, "(menu open: 'flyout' closes it)");
                    ShowPage(f.Flyout, depth);
                    break;
                case FlyoutPage f:
                    Line(depth, "(menu: 'flyout')");
                    ShowPage(f.Detail, depth);
                    break;
                case NavigationPage n:
                    ShowPage(n.CurrentPage, depth);
                    break;
                case TabbedPage t:
                    Title(t, depth);
                    Line(depth, "tabs: " + string.Join("  ", t.Children.Select((c, i) => $"<{i + 1}> {c.Title}{(c == t.CurrentPage ? " *" : "")}")));
                    ShowPage(t.CurrentPage, depth);
                    break;
                case ContentPage c:
                    Title(c, depth);
                    ShowView(c.Content, depth);
                    break;
            }
        }

        void Title(Page page, int depth)
        {
            if (!string.IsNullOrWhiteSpace(page.Title)) Line(depth, $"== {page.Title} ==");
        }

        void ShowView(Element e, int depth)
        {
            if (e == null || e is VisualElement { IsVisible: false }) return;
            if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() is { Count: > 0 } taps)
                Line(depth++, Add(() => taps.ForEach(t => t.SendTapped(v))) + " (tap)");
            switch (e)
            {
                case Label l when l.FormattedText != null:
                    var spans = l.FormattedText.Spans.ToLookup(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
                    Line(depth, string.Concat(spans[false].Select(s => s.Text)));
                    foreach (var s in spans[true])
                        Line(depth, Add(() => s.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(t => t.SendTapped(l))) + " " + s.Text);
                    return;
                case Label l:
                    Line(depth, l.Text);
                    return;
                case Button b:
                    Line(depth, $"{Add(b.SendClicked)} <{(string.IsNullOrEmpty(b.Text) ? Source(b.ImageSource) : b.Text)}>{(b.IsEnabled ? "" : " (disabled)")}");
                    return;
                case ImageButton b:
                    Line(depth, $"{Add(b.SendClicked)} <{Source(b.Source)}>");
                    return;
                case Entry en:
                    // Typing sets Text at once, which raises TextChanged. Completed is never sent
                    // here, whereas on Android it follows the keyboard's action key.
                    Line(depth, $"{Add(null, t => en.Text = t)} entry: {Typed(en.Text, en.IsPassword, en.Placeholder)}");
                    return;
                case Editor ed:
                    Line(depth, $"{Add(null, t => ed.Text = t)} editor: {Typed(ed.Text, false, ed.Placeholder)}");
                    return;
                case Image i:
                    Line(depth, $"(image {Source(i.Source)})");
                    return;
                case ProgressBar p:
                    Line(depth, $"progress {p.Progress:0.##}");
                    return;
                case ActivityIndicator a:
                    if (a.IsRunning) Line(depth, "(loading...)");
                    return;
                case Switch s:
                    Line(depth, $"{Add(() => s.IsToggled = !s.IsToggled)} switch {(s.IsToggled ? "on" : "off")}");
                    return;
                case WebView w:
                    if (w.Source is HtmlWebViewSource html) Line(depth, "(web) " + PlainText(html.Html));
                    return;
                case ListView lv:
                    Rows(lv, depth);
                    return;
                case StackLayout { Orientation: StackOrientation.Horizontal } row when row.Children.Where(c => c.IsVisible).All(c => c is Label { FormattedText: null }):
                    Line(depth, string.Join(" ", row.Children.Where(c => c.IsVisible).Select(c => ((Label)c).Text)));
                    return;
            }
            Others(e, depth);
            foreach (var child in ((IElementController)e).LogicalChildren) ShowView(child, depth);
        }

        // Stand-in controls drawn by their vendor (progress bars, gauges) are shown by their values.
        void Others(Element e, int depth)
        {
            var type = e.GetType();
            if (type.Namespace?.StartsWith("Xamarin.Forms") == true) return;
            if (Prop(e, "Progress") is double progress) Line(depth, $"{type.Name}: progress {progress:0.##}/{Prop(e, "Maximum")}");
            if (Prop(e, "Scales") is IEnumerable scales)
                foreach (var scale in scales)
                    foreach (var pointer in (IEnumerable)Prop(scale, "Pointers"))
                        Line(depth, $"{type.Name}: {Prop(pointer, "Value"):0.##} ({Prop(scale, "StartValue")}..{Prop(scale, "EndValue")})");
        }

        static object Prop(object o, string name) => o?.GetType().GetProperty(name)?.GetValue(o);

        void Rows(ListView lv, int depth)
        {
            ShowView(lv.HeaderElement, depth);
            if (lv.IsPullToRefreshEnabled)
                Line(depth, lv.IsRefreshing ? "(refreshing...)" : Add(() => ((IListViewController)lv).SendRefreshing()) + " (pull to refresh)");
            var cells = lv.TemplatedItems;
            for (var i = 0; i < cells.Count; i++)
            {
                var (index, cell) = (i, cells[i]);
                Line(depth, Add(() => lv.NotifyRowTapped(index, cell)) + " row:");
                if (cell is ViewCell vc) ShowView(vc.View, depth + 1);
            }
            ShowView(lv.FooterElement, depth);
        }

        static string Typed(string text, bool password, string placeholder) =>
            string.IsNullOrEmpty(text) ? $"({placeholder})" : password ? new string('*', text.Length) : text;

        static string PlainText(string html) =>
            System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html ?? "", "<[^>]*>", " "), @"\s+", " "));

        static string Source(ImageSource s) => s switch
        {
            FileImageSource f => f.File,
            UriImageSource u => u.Uri?.ToString(),
            null => "none",
            _ => s.GetType().Name
        };

        // One command: true to go on, false to quit.
        public bool Do(string line)
        {
            var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var command = words.Length > 0 ? words[0].ToLowerInvariant() : "";
            switch (command)
            {
                case "quit": return false;
                case "offline": Essentials.DeviceHost.NetworkAccess = Essentials.NetworkAccess.None; return true;
                case "online": Essentials.DeviceHost.NetworkAccess = Essentials.NetworkAccess.Internet; return true;
            }
            if (_dialogs.TryPeek(out var dialog))
            {
                Answer(dialog, line);
                return true;
            }
            int n = 0;
            var numbered = words.Length > 1 && int.TryParse(words[1], out n);
            var item = numbered && n >= 1 && n <= _items.Count ? _items[n - 1] : null;
            switch (command)
            {
                case "tap" when item?.Tap != null:
                    item.Tap();
                    break;
                case "tap" when item != null:
                    Console.WriteLine($"{n} is typed into: type {n} text");
                    break;
                case "type" when item?.Type != null:
                    item.Type(words.Length > 2 ? words[2] : "");
                    break;
                case "tab" when numbered && Shown<TabbedPage>() is { } tabs && n >= 1 && n <= tabs.Children.Count:
                    tabs.CurrentPage = tabs.Children[n - 1];
                    break;
                case "flyout" when Shown<FlyoutPage>() is { } flyout:
                    flyout.IsPresented = !flyout.IsPresented;
                    break;
                case "back":
                    Back();
                    break;
                case "tap" or "type" or "tab":
                    Console.WriteLine($"no {command} {(words.Length > 1 ? words[1] : "")} on this screen");
                    break;
                case "flyout":
                    Console.WriteLine("no menu on this screen");
                    break;
                default:
                    Console.WriteLine($"unknown command '{line}' (tap N, type N text, tab N, flyout, back, offline, online, quit)");
                    break;
            }
            return true;
        }

        void Answer(Dialog dialog, string line)
        {
            string answer;
            if (line.Equals("back", StringComparison.OrdinalIgnoreCase))
                answer = dialog.Buttons == null ? null : dialog.Cancel;
            else if (dialog.Buttons == null)
                answer = line;
            else if ((int.TryParse(line, out var n) && n >= 1 && n <= dialog.Buttons.Length ? dialog.Buttons[n - 1]
                         : dialog.Buttons.FirstOrDefault(b => b.Equals(line, StringComparison.OrdinalIgnoreCase))) is { } button)
                answer = button;
            else
            {
                Console.WriteLine($"'{line}' is not an answer: {string.Join(", ", dialog.Buttons)} (or its number)");
                return;
            }
            _dialogs.TryDequeue(out _);
            dialog.Answer(answer);
        }

        // The hardware back button: a popup first, then the front page (a modal or the main page).
        void Back()
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                if (!popups[^1].SendBackButtonPressed()) _ = PopupNavigation.Instance.PopAsync();
            }
            else if (Front?.SendBackButtonPressed() != true)
                Console.WriteLine("(back not handled: Android would close the app)");
        }

        T Shown<T>() where T : Page => _shown.OfType<T>().LastOrDefault();
    }
}
