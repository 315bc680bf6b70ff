/*
 * Shows the user's alerts with three tab buttons: all alerts, an alert editor, and active alerts
 * only. Each load starts with a reachability check in Call, which then hands off to LoadAlerts.
 * LoadAlerts fetches the list with the stored bearer token and binds either the whole list or its
 * active subset, depending on isActiveList. tabindex records the chosen tab for highlighting and
 * for the editor page. The page reloads whenever it appears, and logout clears the stored token
 * before replacing the page with the login screen.
 */
using System;
using Xamarin.Forms;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using Plugin.Connectivity;

using System.Linq;

using System.Collections;

namespace FireAlert
{
	public partial class MainPage : ContentPage
	{

		IList<Alert> _alerts_List;
		IList<Alert> _active_alerts_List;

		string AuthKeyToken;

		bool isActiveList;
		int tabindex;




		public MainPage()
		{
			InitializeComponent();




		}

		public MainPage(bool isActive, bool flag, int _tabindex)
		{
			InitializeComponent();
           

			tabindex = _tabindex;

			Title = Constants.AppNavigationText;
			isActiveList = isActive;

 

            
            NavigationPage.SetHasBackButton(this, false);
			AuthKeyToken = Settings.AuthKey;




			var navImage = new TapGestureRecognizer();
			navImage.Tapped += OnTapGestureRecognizerTapped;


			imgList.GestureRecognizers.Add(navImage);
			imgAlert.GestureRecognizers.Add(navImage);
			imgSwipe.GestureRecognizers.Add(navImage);


			imgList.Clicked += ButtonClick;
            imgAlert.Clicked += ButtonClick;
            imgSwipe.Clicked += ButtonClick;


            selecttab();

			

		}


        public MainPage(bool isFromLogin)
		{
			InitializeComponent();
          
            isActiveList = false;
			tabindex = 0;
			

            Title = Constants.AppNavigationText;



            if (isFromLogin)
			{

				// Resets the root navigation bar to the colors App uses at startup; the cast
				// relies on the root page being the NavigationPage that App creates.
				var navBar = Application.Current.MainPage as NavigationPage;


				navBar.BarTextColor = Color.White;
				navBar.BarBackgroundColor = Color.FromHex("#22313f");
			}


			AuthKeyToken = Settings.AuthKey;




			var navImage = new TapGestureRecognizer();
			navImage.Tapped += OnTapGestureRecognizerTapped;

			imgList.Clicked += ButtonClick;
            imgAlert.Clicked += ButtonClick;
            imgSwipe.Clicked += ButtonClick;
           


         

			
			selecttab();

		}

	

		private void selecttab()
		{
			// Grays the button for tabindex 0, 1 or 2 and clears the other two; any other value
			// leaves the colors as they were.
			if (tabindex == 0)
			{
				imgList.BackgroundColor = Color.Gray;
				imgSwipe.BackgroundColor = Color.Transparent;
				imgAlert.BackgroundColor = Color.Transparent;


			}

			if (tabindex == 1)
			{
				imgList.BackgroundColor = Color.Transparent;
				imgSwipe.BackgroundColor = Color.Gray;
				imgAlert.BackgroundColor = Color.Transparent;


			}
			if (tabindex == 2)
			{

				imgList.BackgroundColor = Color.Transparent;
				imgSwipe.BackgroundColor = Color.Transparent;
				imgAlert.BackgroundColor = Color.Gray;
			}

		}

		private void ShowActiveAlerts()
		{
			// ToList keeps the same Alert objects, so a row selected from this view is still found
			// by IndexOf in the full list.
			_active_alerts_List = _alerts_List.Where(x => x.is_active == true).ToList();



			ListView1.ItemsSource = _active_alerts_List;

			lblAlert.Text = "Active Alerts";
		}



		private async void ButtonClick(object sender, EventArgs e)
		{
			var button = sender as Button;


			if (button == imgList)
			{




				tabindex = 0;

			



				imgList.BackgroundColor = Color.Gray;
                imgSwipe.BackgroundColor = Color.Transparent;
                imgAlert.BackgroundColor = Color.Transparent;

				// Both branches do the same thing: drop the cached list, switch to the full view
				// and reload.
				if (_alerts_List != null)
				{



					_alerts_List = null;
					isActiveList = false;
					// Awaiting Call covers only the reachability check; LoadAlerts runs unawaited,
					// so the label changes before the new rows arrive.
					await Call();

					button.BackgroundColor = Color.Gray;




					lblAlert.Text = "All Alerts";

					

					

				}
                else
                {

                    _alerts_List = null;
                    isActiveList = false;
                    await Call();

                    button.BackgroundColor = Color.Gray;




                    lblAlert.Text = "All Alerts";

                }




            }


			if (button == imgSwipe)
			{

				int index = 0;
				tabindex = 1;
             
             
                imgList.BackgroundColor = Color.Transparent;
                imgSwipe.BackgroundColor = Color.Gray;
                imgAlert.BackgroundColor = Color.Transparent;



                Alert currentAlert = null;

				// The editor opens on the first alert, or on a null alert with index 0 when the
				// list is null or empty.
				if (_alerts_List != null && _alerts_List.Count > index)
				{
					currentAlert = _alerts_List[index];
				}


				// Inserting the editor and popping this page puts the editor in this page's place
				// in the stack.
				Navigation.InsertPageBefore(new AlertEdits(AuthKeyToken, currentAlert, _alerts_List, index, tabindex), this);
				await Navigation.PopAsync(false);
			}

			if (button == imgAlert)
			{
				tabindex = 2;
             
             
                imgList.BackgroundColor = Color.Transparent;
                imgSwipe.BackgroundColor = Color.Transparent;
                imgAlert.BackgroundColor = Color.Gray;


                _alerts_List = null;


				// Call is started without awaiting; LoadAlerts reads the flag set on the next line
				// only after its own network awaits.
				Call();
				isActiveList = true;

			}
		}


		void OnTapGestureRecognizerTapped(object sender, EventArgs args)
		{
			var tappedImage = sender as Image;
		}


       
        void Logout_ClickedAsync(object sender, EventArgs e)
		{
			// Clearing the key makes App start on the login page next launch; the domain returns
			// to the production default.
			Settings.AuthKey = "";
			Settings.ApiDomain = Constants.APIDomain;

			Navigation.InsertPageBefore(new LoginUI(), this);
			Navigation.PopAsync(false);
		}






		private async void LoadAlerts()
		{

			box.IsVisible = true;
			activityIndicator.IsRunning = true;


			try
				{


					var httpClient = new HttpClient();
					httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.AuthKey);


					var URL = Settings.ApiDomain + Constants.Alerts;





					var result = await httpClient.GetAsync(URL);
					// A non-success status throws here, so HTTP failures and bad JSON both end in
					// the catch that hides the overlay and reports an error.
					result.EnsureSuccessStatusCode();

					var resultContent = await result.Content.ReadAsStringAsync();
				

                    var alertsData = JsonConvert.DeserializeObject<Alerts>(resultContent);

					


					_alerts_List = alertsData.alerts;


					// Example: if three alerts load and one has is_active true, the active tab
					// shows one row and the all tab shows three.
					if (isActiveList == true)
					{

						ShowActiveAlerts();
					
						box.IsVisible = false;
						activityIndicator.IsRunning = false;
					}
					else
					{
                        ListView1.ItemsSource = alertsData.alerts;
                        box.IsVisible = false;
						activityIndicator.IsRunning = false;
						// load all alerts (default)

					}

								
						
				}
				catch (Exception e)
				{
					box.IsVisible = false;
					activityIndicator.IsRunning = false;
					await DisplayAlert("Error", "Could not load the alerts", "OK");
				}
			

		}

		void ListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{

			// Clearing the selection raises this event with a null item, which is ignored.
			if (e.SelectedItem == null)
			{
				return;
			}

			var selectedCell = e.SelectedItem as Alert;
			var index = _alerts_List.IndexOf(selectedCell);


			// Pushed rather than replaced, so Back returns here, and OnAppearing then reloads the
			// list.
			Navigation.PushAsync(new AlertEdits(AuthKeyToken, selectedCell, _alerts_List, index, tabindex));
		}







		protected override void OnAppearing()
		{
			// Clearing first means every return to this page, including from the editor, fetches
			// fresh data.
			_alerts_List = null;
			base.OnAppearing();
			Call();



		}
		public async Task Call()
		{

			// Waits up to 5000 ms for the ping host; LoadAlerts is started without awaiting, so
			// this task can finish before the alerts arrive.
			App.IsNetwork = await CrossConnectivity.Current.IsRemoteReachable(Constants.pingDomain, int.Parse(Constants.pingPort), 5000);


            
            if (App.IsNetwork)
            {

                LoadAlerts();


			}
            else
            {
				
				
				await DisplayAlert(Constants.ErrorInternetTitle, Constants.ErrorInternetDescription, "OK");
			}
		}

        

	}
}
