/*
 * Runs the login screen. It checks that both credential fields are filled and that the network is
 * reachable, then posts the credentials as a form to the entered server. When a token comes back,
 * it stores the token with the server address and swaps itself for the alert list. User carries
 * the typed credentials and AuthToken receives the JSON reply; a loading overlay covers the
 * request and is hidden on every outcome.
 */
using System;
using Xamarin.Forms;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

namespace FireAlert
{
	public class User
	{
		public string Username { get; set; }
		public string Password { get; set; }
		public string Email { get; set; }
	}

	public class AuthToken
	{
		public string auth_token { get; set; }
		public string api_url { get; set; }
	}


	public partial class LoginUI : ContentPage
	{

		public LoginUI()
		{
			InitializeComponent();


			Title = Constants.AppNavigationText;

			// Whatever stays in this entry becomes both the request prefix and the stored domain.
			urlEntry.Text = Constants.APIDomain;
			usernameEntry.Text = "";
			passwordEntry.Text = "";
			box.IsVisible = false;
		}


		private async void OnLoginButtonClicked(object sender, EventArgs e)
		{
			if (usernameEntry.Text.Length == 0 || passwordEntry.Text.Length == 0)
			{
				await DisplayAlert("Error", "Please input username & password", "OK");
				return;
			}

			var user = new User
			{
				Username = usernameEntry.Text,
				Password = passwordEntry.Text
			};

            

            var URL = urlEntry.Text + Constants.Authenticate;

            try
            {
                // Probes the ping host on the configured port with a 5000 ms timeout; a throw from
                // the probe lands in the catch below and shows the same network message.
                App.IsNetwork = await CrossConnectivity.Current.IsRemoteReachable(Constants.pingDomain, int.Parse(Constants.pingPort), 5000);

                if (App.IsNetwork)
                {
                    // PostLogin is async void and not awaited, so its errors are handled by its
                    // own catch, not this one.
                    PostLogin(user, URL);

                }
                else
                {
                    await DisplayAlert(Constants.ErrorInternetTitle, Constants.ErrorInternetDescription, "OK");
                }
            }
            catch (Exception e1)
            {
                await DisplayAlert(Constants.ErrorInternetTitle, Constants.ErrorInternetDescription, "OK");
            }
		}

		private bool AreCredentialsCorrect(User user)
		{
			return true;
		}

		public async void PostLogin(User user, string URL)
		{
			box.IsVisible = true;
			activityIndicator.IsRunning = true;

			try
			{

				var postData = new List<KeyValuePair<string, string>>();
				postData.Add(new KeyValuePair<string, string>("login", user.Username));
				postData.Add(new KeyValuePair<string, string>("password", user.Password));

				var content = new FormUrlEncodedContent(postData);
				var httpClient = new HttpClient();




				var result = await httpClient.PostAsync(URL, content);
				var resultContent = await result.Content.ReadAsStringAsync();

				// The body is parsed whatever the HTTP status; a reply without auth_token leaves
				// it null and takes the failure branch.
				var singleAuthToken = JsonConvert.DeserializeObject<AuthToken>(resultContent);
 

				if (singleAuthToken.auth_token != null)
				{
					saveToken(singleAuthToken, urlEntry.Text);
					App.IsUserLoggedIn = true;

					var NavBar = new NavigationPage();

					NavBar.BarBackgroundColor = Color.FromHex("#ff5300");
					NavBar.BarTextColor = Color.White;
					box.IsVisible = false;
					activityIndicator.IsRunning = false;

					// Inserting the list page under this one and popping without animation
					// replaces the login page, so Back cannot return to it.
					Navigation.InsertPageBefore(new MainPage(true), this);
					await Navigation.PopAsync(false);
				}
				else
				{
					box.IsVisible = false;
					activityIndicator.IsRunning = false;


					await DisplayAlert("Login Failed", "Incorrect Username & Password", "OK");
					passwordEntry.Text = string.Empty;
				}


	

			}
			catch (Exception ee)
			{
				box.IsVisible = false;
				activityIndicator.IsRunning = false;
				await DisplayAlert("Login Failed", "An error occurred ", "OK");
			}


		}

		public async void saveToken(AuthToken token, string Domain)
		{
			Settings.AuthKey = token.auth_token;
            // An empty server entry falls back to the beta domain rather than storing an empty
            // prefix.
            if (Domain.Length > 0)
            {
				Settings.ApiDomain = Domain;
			}
            else
            {
				Settings.ApiDomain = Constants.BetaAPIDomain;
			}
		}
	}


}
