/*
 * Chooses the first screen at startup from the stored auth key. An empty key opens the login page
 * and any other value opens the alert list directly, both inside a navigation page with the same
 * bar colors.
 */
using Xamarin.Forms;
using FireAlert;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Xamarin.Forms.Xaml;

namespace FireAlert
{
	public partial class App : Application
	{
		static ContentPage page;
		public static bool IsUserLoggedIn { get; set; }
        public static bool IsNetwork { get; set; }


        public App ()
		{
			InitializeComponent();

			// Settings.AuthKey defaults to an empty string, so a first launch or a launch after
			// logout lands on the login page.
			if (Settings.AuthKey.Length == 0)
			{
				MainPage = new NavigationPage(new LoginUI())
				{
					BarBackgroundColor = Color.FromHex("#22313f"),
					BarTextColor = Color.White
				};
			}
			else
			{
				MainPage = new NavigationPage(new MainPage(false))
				{
					BarBackgroundColor = Color.FromHex("#22313f"),
					BarTextColor = Color.White
				};
			}
		}


     
		protected override void OnStart ()
		{
			// Handle when your app starts
		}

		protected override void OnSleep ()
		{
			// Handle when your app sleeps
		}

		protected override void OnResume ()
		{
			// Handle when your app resumes
		}
	}
}
