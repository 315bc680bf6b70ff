// Stand-in for a phone's Xamarin.Forms platform, which can't run here: no renderer draws anything.
// It gives Xamarin.Forms one UI thread (with its timers, animation ticker and await continuations),
// does what a renderer does when a navigation page's top page changes, and hands each dialog to
// whoever drives it.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneStandIn
{
    public static class Phone
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static Thread ui;
        static Page shown;

        /// <summary>Dialogs that opened and are not answered yet, oldest first.</summary>
        public static readonly BlockingCollection<AlertArguments> Dialogs = new BlockingCollection<AlertArguments>();
        public static event Action<AlertArguments> DialogOpened;
        public static event Action<Page> PageShown;
        /// <summary>An exception that a handler or an await continuation let out on the UI thread.</summary>
        public static event Action<Exception> Error;

        public static void Start()
        {
            if (ui != null)
                return;
            ui = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new UiContext());
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    try { action(); }
                    catch (Exception e) { Error?.Invoke(e); }
                }
            }) { IsBackground = true, Name = "UI" };
            ui.Start();
            Device.PlatformServices = new Services();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            MessagingCenter.Subscribe<Page, AlertArguments>(queue, Page.AlertSignalName, (page, dialog) =>
            {
                Dialogs.Add(dialog);
                DialogOpened?.Invoke(dialog);
            });
        }

        public static void Post(Action action) => queue.Add(action);

        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        public static T Run<T>(Func<T> func)
        {
            if (Thread.CurrentThread == ui)
                return func();
            var done = new TaskCompletionSource<T>();
            Post(() =>
            {
                try { done.SetResult(func()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public static void Run(Action action) => Run(() => { action(); return 0; });

        /// <summary>Shows the application's main page as a phone's renderer does, and each new top page after it.</summary>
        public static void Show(Application app) => Run(() =>
        {
            var root = app.MainPage;
            root.IsPlatformEnabled = true;
            if (!(root is NavigationPage navigation))
            {
                Appear(root);
                return;
            }
            navigation.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(NavigationPage.CurrentPage) && navigation.CurrentPage != shown)
                    Appear(navigation.CurrentPage);
            };
            Appear(navigation.CurrentPage);
        });

        static void Appear(Page page)
        {
            shown?.SendDisappearing();
            shown = page;
            page.IsPlatformEnabled = true;
            page.SendAppearing();
            PageShown?.Invoke(page);
        }

        /// <summary>Answers a dialog with the text of one of its buttons.</summary>
        public static void Answer(AlertArguments dialog, string button)
        {
            if (button != dialog.Accept && button != dialog.Cancel)
                throw new ArgumentException("the dialog has no button " + button);
            dialog.SetResult(button == dialog.Accept);
        }

        /// <summary>A tap on the view, as a phone's touch handler delivers one to its tap recognizers.</summary>
        public static void Tap(View view)
        {
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                tap.SendTapped(view);
        }

        /// <summary>A pan on the view, as a phone's touch handler delivers one: started, growing totals, completed.</summary>
        public static void Pan(View view, double totalX, double totalY)
        {
            foreach (IPanGestureController pan in view.GestureRecognizers.OfType<PanGestureRecognizer>().ToList())
            {
                pan.SendPanStarted(view, 1);
                for (int step = 1; step <= 5; step++)
                    pan.SendPan(view, totalX * step / 5, totalY * step / 5, 1);
                pan.SendPanCompleted(view, 1);
            }
        }

        class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }

        class UiTicker : Ticker
        {
            Timer timer;
            protected override void EnableTimer() => timer = new Timer(_ => Post(() => SendSignals()), null, 16, 16);
            protected override void DisableTimer() => timer?.Dispose();
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class Services : IPlatformServices
        {
            public bool IsInvokeRequired => Thread.CurrentThread != ui;
            public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
            public string RuntimePlatform => "Console";
            public void BeginInvokeOnMainThread(Action action) => Post(action);
            public Ticker CreateTicker() => new UiTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => input.GetHashCode().ToString("x");
            public string GetMD5Hash(string input) => GetHash(input);
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 10 + 2 * (int)size;
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri);
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) { }
            public void QuitApplication() { }
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Post(() =>
                {
                    if (callback())
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else
                        timer.Dispose();
                }), null, interval, Timeout.InfiniteTimeSpan);
            }
        }
    }
}
