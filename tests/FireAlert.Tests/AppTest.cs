/*
 * Shared setup and helpers for the UI tests. The constructor gives each test a fresh portal and
 * settings folder and waits until the portal accepts connections. Every helper that reads or
 * changes views goes through On, so all work happens on the phone's single UI thread. Tests call
 * StartApp or StartSignedIn before any helper that uses Top, and Open needs the list page on top.
 * Phone, Constants and environment variables are process-wide, so parallel test runs are disabled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using PhoneStandIn;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FireAlert.Tests
{
    /// <summary>
    /// Each test gets its own portal stand-in on a loopback port, settings in a new temporary folder,
    /// and the reachability check pointed at the portal, as the phone stand-in's --ping does.
    /// </summary>
    public abstract class AppTest
    {
        protected readonly string Server;
        protected App App;

        protected AppTest()
        {
            // On Linux, .NET derives LocalApplicationData from XDG_DATA_HOME, so the settings file
            // is written into this empty folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            // Binding port 0 lets the OS choose a free port. The listener is stopped straight away
            // so the portal can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            // The portal's entry point blocks in app.Run, so it gets its own thread. The thread is
            // a background thread so it does not keep the test process alive.
            new Thread(() => Assembly.Load("AlertPortal").EntryPoint.Invoke(null, new object[] { new[] { port } })) { IsBackground = true }.Start();
            Server = "http://127.0.0.1:" + port;
            Constants.pingDomain = "127.0.0.1";
            Constants.pingPort = port;
            Phone.Start();
            // Phone is static and shared by all tests, so dialogs left open by an earlier test are
            // discarded here.
            while (Phone.Dialogs.TryTake(out _)) { }
            // Polls for up to 500 attempts, each with a 500 ms connect timeout and a 20 ms pause.
            // If the portal never answers, the loop simply ends and the test fails later.
            for (int i = 0; i < 500 && !Plugin.Connectivity.CrossConnectivity.Current.IsRemoteReachable("127.0.0.1", int.Parse(port), 500).Result; i++)
                Thread.Sleep(20);
        }

        /// <summary>
        /// Phone.Run runs the function inline when called on the UI thread, so On calls can nest
        /// inside other On calls.
        /// </summary>
        protected static T On<T>(Func<T> func) => Phone.Run(func);

        protected static void On(Action action) => Phone.Run(action);

        /// <summary>
        /// The condition is evaluated on the UI thread between queued actions. It is polled every
        /// 20 ms, and the test fails after 10 seconds.
        /// </summary>
        protected static void Until(Func<bool> condition)
        {
            var end = DateTime.Now.AddSeconds(10);
            while (!On(condition))
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(20);
            }
        }

        protected void StartApp()
        {
            App = On(() => new App());
            Phone.Show(App);
        }

        /// <summary>
        /// The cast assumes the main page is a NavigationPage, and it throws if it is not.
        /// </summary>
        protected Page Top => On(() => ((NavigationPage)App.MainPage).CurrentPage);

        protected T Named<T>(string name) where T : Element => On(() => Top.FindByName<T>(name));

        protected string Text(string label) => On(() => Named<Label>(label).Text);

        protected void Click(string button) => On(() => ((IButtonController)Named<Button>(button)).SendClicked());

        protected void Tap(string view) => On(() => Phone.Tap(Named<View>(view)));

        /// <summary>
        /// Takes the oldest open dialog, waiting up to 10 seconds, and checks its title before
        /// pressing the named button. The dialog is returned so the caller can check its message.
        /// </summary>
        protected static AlertArguments Dialog(string title, string answer)
        {
            Assert.True(Phone.Dialogs.TryTake(out var dialog, 10000), "no dialog opened");
            Assert.Equal(title, dialog.Title);
            Phone.Answer(dialog, answer);
            return dialog;
        }

        /// <summary>
        /// The default user and password must match an entry in the portal's portal.json.
        /// </summary>
        protected void SignIn(string user = "demo", string password = "demo1234")
        {
            On(() =>
            {
                Named<Entry>("urlEntry").Text = Server;
                Named<Entry>("usernameEntry").Text = user;
                Named<Entry>("passwordEntry").Text = password;
                ((IButtonController)Top.Descendants().OfType<Button>().First(b => b.Text == "Login")).SendClicked();
            });
        }

        /// <summary>Starts the app, signs in with the demo user and waits for the alert list.</summary>
        protected void StartSignedIn()
        {
            StartApp();
            SignIn();
            Until(() => Top is MainPage && Rows().Count == 6);
        }

        /// <summary>
        /// Gives an empty list while the ListView has no items source of alerts yet, so Until
        /// conditions can read Count safely.
        /// </summary>
        protected List<Alert> Rows() =>
            On(() => (Named<ListView>("ListView1").ItemsSource as IEnumerable<Alert>)?.ToList() ?? new List<Alert>());

        /// <summary>Selects a row of the alert list and waits for the alert view.</summary>
        protected void Open(int row)
        {
            // This raises the same row tap that a finger on the row would deliver.
            On(() => ((IListViewController)Named<ListView>("ListView1")).NotifyRowTapped(row, null));
            Until(() => Top is AlertEdits);
        }
    }
}
