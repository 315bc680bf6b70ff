/*
 * Shows one alert at a time from a shared list, lets the user step through it with the arrows or
 * horizontal swipes, and toggles the shown alert on the server through the centre button. The
 * constructor either takes a ready list or fetches one over HTTP, then desingUI paints the page
 * for the current alert's category and state. A centre press starts a 15 ms timer that fills a
 * progress view. At 100 a confirmation appears, and a Yes sends a PATCH whose returned alert
 * replaces the old entry and is redrawn. Static fields hold the list, the index, the current alert
 * and the latest page, so the static EnableDisableAsync and PostData act on that page.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Connectivity;
using XFShapeView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Forms.Behaviors;
using XLabs.Forms.Controls;

namespace FireAlert
{

    public partial class AlertEdits : ContentPage, ISwipeCallBack
    {
        /// <summary>
        /// Index into _alerts_List of the shown alert; being static, a newly built page overwrites
        /// it for every instance.
        /// </summary>
        static int _alertIndex;
        /// <summary>
        /// Length of the list, set when the list arrives; leftMove wraps once the index reaches
        /// maxCount - 1.
        /// </summary>
        static int maxCount;
        private string authKey;

        /// <summary>
        /// True from a centre press until the progress timer hits 100, which blocks a second timer;
        /// each constructor resets it.
        /// </summary>
        public static bool flag;

        static Page page;

        /// <summary>
        /// Latest constructed page, set before InitializeComponent; the static methods reach the
        /// page's controls through it.
        /// </summary>
        static AlertEdits alertEdits;
        static double iconX;

        /// <summary>
        /// Alert currently shown; its is_active picks the visuals, the confirmation text and which
        /// URL PostData calls.
        /// </summary>
        static Alert _alert;

        /// <summary>
        /// Highlighted tab: 0 list, 1 swipe, 2 alert; desingUI greys the matching button.
        /// </summary>
        int tabindex;

        bool isCancelAnimation;
        /// <summary>
        /// Set to true when a pulse cycle finishes and to false when an inactive alert is drawn;
        /// desingUI starts animate only while it is false.
        /// </summary>
        bool isrunning;

        /// <summary>
        /// Shared alert list, which PostData edits in place, so any other holder of the same list
        /// object sees the new entry.
        /// </summary>
        static System.Collections.Generic.IList<Alert> _alerts_List;


        /// <summary>
        /// Only builds the XAML controls; it wires no handlers and sets no alert.
        /// </summary>
        public AlertEdits()
        {
            InitializeComponent();
        }

        /// <summary>
        /// alertindex is the start position; when alerts_List is null the alert argument is not
        /// used, and the index is applied to the fetched list instead.
        /// </summary>
        public AlertEdits(string AuthKey, Alert alert, System.Collections.Generic.IList<Alert> alerts_List, int alertindex, int _tabindex)
        {
            isCancelAnimation = false;
            isrunning = false;
            tabindex = _tabindex;
            _alertIndex = alertindex;
            alertEdits = this;
            flag = false;

            InitializeComponent();

            // The listener adds its own pan recognizer to swipeView, and that recognizer's handler
            // keeps the listener reachable, so the result need not be stored.
            new SwipeListener(swipeView, this);

            // A single space as the back title makes pages pushed on top of this one show the back
            // arrow without text.
            NavigationPage.SetBackButtonTitle(this, " ");

            // box is the loading overlay, shown only while a request runs.
            box.IsVisible = false;

            // One recognizer serves all three images; the handler tells them apart by sender.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnTapGestureRecognizerTapped;
            imgCenterButton.GestureRecognizers.Add(tapGestureRecognizer);
            imgLeft.GestureRecognizers.Add(tapGestureRecognizer);
            imgRight.GestureRecognizers.Add(tapGestureRecognizer);

            imgList.Clicked += ButtonClick;
            imgAlert.Clicked += ButtonClick;
            imgSwipe.Clicked += ButtonClick;

            imgGif.IsVisible = false;

            authKey = AuthKey;

            // A ready list is used as is; otherwise LoadAlerts fetches it asynchronously and the
            // page is drawn only after the request returns.
            if (alerts_List != null)
            {
                _alerts_List = alerts_List;
                maxCount = alerts_List.Count;
                _alert = alert;
                desingUI();
            }
            else
            {
                LoadAlerts();
            }
        }


        /// <summary>
        /// A single tap does what a centre-button tap does; every other gesture type is ignored.
        /// </summary>
        async void GesturesContentView_GestureRecognized(object sender, GestureResult e)
        {
            switch (e.GestureType)
            {
                case GestureType.SingleTap:
                    {
                        alertEdits.isCancelAnimation = true;
                        await AlertEdits.EnableDisableAsync();
                    }
                    break;
                case GestureType.DoubleTap: { } break;
                case GestureType.Press: { } break;
                case GestureType.Swipe: { } break;
                case GestureType.LongPress: { } break;
                case GestureType.Flick: { } break;
                case GestureType.Pan: { } break;
            }
        }


        /// <summary>
        /// The list and alert tabs replace this page with a MainPage by inserting it below and
        /// popping this one without animation, so this page leaves the stack; the swipe tab is this
        /// page, so it only records the index.
        /// </summary>
        async void ButtonClick(object sender, EventArgs e)
        {
            var buttonImage = sender as Button;
            if (buttonImage == imgList)
            {
                tabindex = 0;
                Navigation.InsertPageBefore(new MainPage(false, true, tabindex), this);
                await Navigation.PopAsync(false);
            }

            if (buttonImage == imgSwipe)
            {
                tabindex = 1;
            }

            if (buttonImage == imgAlert)
            {
                tabindex = 2;
                Navigation.InsertPageBefore(new MainPage(true, true, tabindex), this);
                await Navigation.PopAsync(false);
            }
        }


        /// <summary>
        /// The left arrow shows the previous alert and the right arrow the next, the same as a
        /// right and a left swipe.
        /// </summary>
        async void OnTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            
            var image = (Image)sender;
            if (image == imgLeft)
            {
                rightMove();
            }
            if (image == imgRight)
            {
                leftMove();
            }
            if (image == imgCenterButton)
            {
                alertEdits.isCancelAnimation = true;
                await AlertEdits.EnableDisableAsync();
            }
        }

        /// <summary>
        /// Clears the stored token and resets the API domain, then swaps this page for the login
        /// page the way ButtonClick swaps tabs.
        /// </summary>
        private void Logout_ClickedAsync(object sender, EventArgs e)
        {
            Settings.AuthKey = "";
            Settings.ApiDomain = Constants.APIDomain;
            Navigation.InsertPageBefore(new LoginUI(), this);
            Navigation.PopAsync(false);
        }

        /// <summary>
        /// Static so other code can hide the progress view on the latest page without holding a
        /// reference to it.
        /// </summary>
        public static void hideProgress()
        {
            alertEdits.imgGif.IsVisible = false;
        }

        /// <summary>
        /// Timer tick: returning true keeps Device.StartTimer calling it, and false stops it.
        /// Progress rises by 1 per 15 ms tick, so from 0 it reaches 100 after 100 ticks, about 1.5
        /// s after the press.
        /// </summary>
        bool OnTimer()
        {
            imgGif.Progress++;
            if (imgGif.Progress > 100)
            {
                imgGif.Progress = 100;
            }

            // The dialog asks to confirm the opposite of the current state, so an active alert
            // gets the deactivation text. flag is cleared as the dialog opens, so a new press may
            // start another timer.
            if (imgGif.Progress >= 100)
            {
                string msg = "";
                if (_alert.is_active)
                {
                    msg = Constants.DeActiveConfirmation;
                }
                if (_alert.is_active == false)
                {
                    msg = Constants.ActiveConfirmation;
                }
                ShowConfirmationDialog(msg);
                flag = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Yes first checks that the ping host answers within 5000 ms, and Constants.pingPort must
        /// parse as an int or this throws. No resets the progress view, so the next press starts
        /// from 0.
        /// </summary>
        async void ShowConfirmationDialog(string msg)
        {
            bool answer = await DisplayAlert("Confirmation", msg, "Yes", "No");
            System.Diagnostics.Debug.WriteLine("Answer: " + answer);
            if (answer)
            {
                App.IsNetwork = await CrossConnectivity.Current.IsRemoteReachable(Constants.pingDomain, int.Parse(Constants.pingPort), 5000);
                if (App.IsNetwork)
                {
                    PostData();
                }
                else
                {
                    await DisplayAlert(Constants.ErrorInternetTitle, Constants.ErrorInternetDescription, "OK");
                }
            }
            else
            {
                imgGif.Progress = 0;
                imgGif.IsVisible = false;
            }
        }

        /// <summary>
        /// Entry point for a centre press; the 100 ms opacity dip gives press feedback before the
        /// timer starts.
        /// </summary>
        public static async Task EnableDisableAsync()
        {
            if (flag)
            {
                return;
            }
            flag = true;
            alertEdits.imgCenterButton.Opacity = 0.5;
            await Task.Delay(100);
            alertEdits.imgCenterButton.Opacity = 1;

            // flag stays set until the timer reaches 100, so presses before that start no
            // second timer.
            Device.StartTimer(TimeSpan.FromMilliseconds(15), alertEdits.OnTimer);
            alertEdits.imgGif.IsVisible = true;
        }

        /// <summary>
        /// Fetches the list with the stored bearer token and shows the entry at _alertIndex. An
        /// index outside the fetched list throws and lands in the catch, like a network or parse
        /// failure.
        /// </summary>
        async void LoadAlerts()
        {
            box.IsVisible = true;
            activityIndicator.IsRunning = true;
            try
            {
                var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.AuthKey);
                string uri = Settings.ApiDomain + Constants.Alerts;
                var response = await httpClient.GetAsync(uri);
                var responseContent = await response.Content.ReadAsStringAsync();

                var disasterAlertsList = JsonConvert.DeserializeObject<Alerts>(responseContent);

                _alerts_List = disasterAlertsList.alerts;
                _alert = _alerts_List[_alertIndex];
                maxCount = _alerts_List.Count;
                box.IsVisible = false;
                activityIndicator.IsRunning = false;

                desingUI();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
                box.IsVisible = false;
                activityIndicator.IsRunning = false;
                // With no alert to show, the arrows and centre button are hidden.
                swipeView.IsVisible = false;
                await DisplayAlert("Error", "Could not load the alerts", "OK");
            }
        }

        /// <summary>
        /// Toggles _alert on the server with an empty JSON body: PATCH to activate_url when the
        /// alert is inactive, or to disable_url when it is active.
        /// </summary>
        static async void PostData()
        {
            alertEdits.box.IsVisible = true;
            alertEdits.activityIndicator.IsRunning = true;
            try
            {
                var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.AuthKey);


                string url = "";

                if (_alert.is_active == false)
                {
                    url = _alert.activate_url;
                }
                else
                {
                    url = _alert.disable_url;
                }

                HttpContent httpContent = new StringContent("", Encoding.UTF8, "application/json");

                //patch
                var result = await httpClient.PatchAsync(new Uri(url), httpContent);
                // Throws for any non-success status, including the 408 that PatchAsync returns on
                // timeout, so these failures reach the catch.
                result.EnsureSuccessStatusCode();

                var resultContent = await result.Content.ReadAsStringAsync();
                AlertCall alertcall = JsonConvert.DeserializeObject<AlertCall>(resultContent);
                if (alertcall?.alert == null)
                {
                    throw new HttpRequestException("The response holds no alert");
                }

                alertEdits.box.IsVisible = false;
                alertEdits.activityIndicator.IsRunning = false;
                // The returned alert takes the old one's slot, so order and count stay the same;
                // for example, with [A, B, C] at index 1, B is removed and B' is inserted, giving
                // [A, B', C].
                _alerts_List.Remove(_alert);

                Alert _new_alert = alertcall.alert;
                _alerts_List.Insert(_alertIndex, _new_alert);
                _alert = _new_alert;
                alertEdits.desingUI();
                alertEdits.imgGif.IsVisible = false;
                alertEdits.imgGif.Progress = 0;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
                alertEdits.box.IsVisible = false;
                alertEdits.activityIndicator.IsRunning = false;
                alertEdits.imgGif.IsVisible = false;
                alertEdits.imgGif.Progress = 0;
                await alertEdits.DisplayAlert("Error", "Could not change the alert", "OK");
            }
        }


        /// <summary>
        /// Spins the centre button once over 1000 ms, then sets Rotation back to 0 so a later
        /// RotateTo(360) turns a full circle again.
        /// </summary>
        async void RotateImage()
        {
            await imgCenterButton.RotateTo(360, 1000);
            imgCenterButton.Rotation = 0;
        }

        /// <summary>
        /// Shows the next alert after stopping the named pulse animation and zeroing and hiding the
        /// progress view. With 3 alerts, index 1 goes to 2 and index 2 wraps to 0. Exceptions, such
        /// as those from an empty or missing list, only go to debug output.
        /// </summary>
        public void leftMove()
        {
            try
            {
                this.AbortAnimation("animation");
                alertEdits.isCancelAnimation = true;
                alertEdits.imgGif.IsVisible = false;
                alertEdits.imgGif.Progress = 0;
                // At the last item this wraps to index 0 and shows it.
                if (_alertIndex >= maxCount - 1)
                {
                    _alertIndex = 0;
                    _alert = _alerts_List[_alertIndex];
                    desingUI();
                }
                else
                {
                    _alertIndex++;
                    _alert = _alerts_List[_alertIndex];
                    desingUI();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Shows the previous alert. With 3 alerts, index 2 goes to 1, and index 0 becomes -1,
        /// which wraps to 2.
        /// </summary>
        public void rightMove()
        {
            try
            {
                this.AbortAnimation("animation");
                alertEdits.isCancelAnimation = true;
                alertEdits.imgGif.IsVisible = false;
                alertEdits.imgGif.Progress = 0;

                _alertIndex--;
                if (_alertIndex < 0)
                {
                    _alertIndex = _alerts_List.Count - 1;
                    _alert = _alerts_List[_alertIndex];
                    desingUI();
                }
                else
                {
                    _alert = _alerts_List[_alertIndex];
                    desingUI();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// A left swipe advances to the next alert and a right swipe goes back; swipes on other
        /// views are ignored.
        /// </summary>
        public void onLeftSwipe(View view)
        {
            if (view == swipeView)
            {
                leftMove();
            }
        }

        public void onRightSwipe(View view)
        {
            if (view == swipeView)
            {
                rightMove();
            }
        }

        /// <summary>
        /// SwipeListener calls this and the next two for vertical or unclear pans, and this page
        /// does nothing with them.
        /// </summary>
        public void onTopSwipe(View view)
        {

        }

        public void onBottomSwipe(View view)
        {

        }

        public void onNothingSwiped(View view)
        {

        }

        /// <summary>
        /// Redraws the page for _alert: first the tab highlight, then one of six category and state
        /// branches (general, fire or weather, each active or inactive) sets colours, images and
        /// texts. Active alerts get the red theme and inactive ones the green. An alert with any
        /// other category keeps the previous visuals apart from the title and name.
        /// </summary>
        public async void desingUI()
        {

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
            Title = Constants.AppNavigationText;
            lblAlertName.Text = _alert.name;
            if (_alert.master_category == "general" && _alert.is_active)
            {
                boxtop.Color = Color.FromHex("#E74C3B");
                this.imageCircleBack.Image = "icon_gen_active";
                this.imageCircleBack.TextColor = Color.FromHex("#F1C905");
                this.imgCenterButton.Source = "General_Active";
                this.imgLeft.Source = "leftarrow_brown";
                this.imgRight.Source = "rightarrow_brown";
                imageCircleBack.Text = " GENERAL ALERT";
                lblStatus.Text = Constants.ActiveStatusMessage;
                lblStatus.TextColor = Color.FromHex("#C0392B");
                lblAlertName.TextColor = Color.FromHex("#C0392B");
                lblMessage.Text = Constants.Deactivated_Message;
                lblMessage.TextColor = Color.FromHex("#F1C424");
            }
            else if (_alert.master_category == "general" && _alert.is_active == false)
            {
                boxtop.Color = Color.FromHex("#2DAE60");
                this.imageCircleBack.Image = "icon_gen_deactive";
                this.imageCircleBack.TextColor = Color.FromHex("#FCFEFD");
                this.imgCenterButton.Source = "General_Deactive";
                this.imgLeft.Source = "leftarrow_green";
                this.imgRight.Source = "rightarrow_green";
                imageCircleBack.Text = " GENERAL ALERT";
                lblStatus.Text = Constants.DeActiveStatusMessage;
                lblStatus.TextColor = Color.FromHex("#2DAE60");
                lblAlertName.TextColor = Color.FromHex("#2DAE60");
                lblMessage.Text = Constants.Activate_Message;
                lblMessage.TextColor = Color.FromHex("#303B46");
            }

            if (_alert.master_category == "fire" && _alert.is_active)
            {
                boxtop.Color = Color.FromHex("#E74C3B");
                this.imageCircleBack.Image = "icon_fire_active";
                this.imageCircleBack.TextColor = Color.FromHex("#F1C905");
                this.imgCenterButton.Source = "Fire_Active";
                this.imgLeft.Source = "leftarrow_brown";
                this.imgRight.Source = "rightarrow_brown";
                imageCircleBack.Text = " FIRE ALERT";
                lblStatus.Text = Constants.ActiveStatusMessage;
                lblStatus.TextColor = Color.FromHex("#C0392B");
                lblAlertName.TextColor = Color.FromHex("#C0392B");
                lblMessage.Text = Constants.Deactivated_Message;
                lblMessage.TextColor = Color.FromHex("#F1C424");

            }
            else if (_alert.master_category == "fire" && _alert.is_active == false)
            {
                boxtop.Color = Color.FromHex("#2DAE60");
                this.imageCircleBack.Image = "icon_fire_deactive";
                this.imageCircleBack.TextColor = Color.FromHex("#FCFEFD");
                this.imgCenterButton.Source = "Fire_Deactive";
                this.imgLeft.Source = "leftarrow_green";
                this.imgRight.Source = "rightarrow_green";
                imageCircleBack.Text = " FIRE ALERT";
                lblStatus.Text = Constants.DeActiveStatusMessage;
                lblStatus.TextColor = Color.FromHex("#2DAE60");
                lblAlertName.TextColor = Color.FromHex("#2DAE60");
                lblMessage.Text = Constants.Activate_Message;
                lblMessage.TextColor = Color.FromHex("#192C3B");
            }
            if (_alert.master_category == "weather" && _alert.is_active)
            {
                boxtop.Color = Color.FromHex("#E74C3B");
                this.imageCircleBack.Image = "icon_weath_active";
                this.imageCircleBack.TextColor = Color.FromHex("#F1C905");
                this.imgCenterButton.Source = "Weather_Active";
                this.imgLeft.Source = "leftarrow_brown";
                this.imgRight.Source = "rightarrow_brown";
                imageCircleBack.Text = " WEATHER ALERT";
                lblStatus.Text = Constants.ActiveStatusMessage;
                lblStatus.TextColor = Color.FromHex("#C0392B");
                lblAlertName.TextColor = Color.FromHex("#C0392B");
                lblMessage.Text = Constants.Deactivated_Message;
                lblMessage.TextColor = Color.FromHex("#F1C424");
            }
            else if (_alert.master_category == "weather" && _alert.is_active == false)
            {
                boxtop.Color = Color.FromHex("#2DAE60");
                this.imageCircleBack.Image = "icon_weath_deactivee";
                this.imageCircleBack.TextColor = Color.FromHex("#FCFEFD");
                this.imgCenterButton.Source = "Weather_Deactive";
                this.imgLeft.Source = "leftarrow_green";
                this.imgRight.Source = "rightarrow_green";
                imageCircleBack.Text = " WEATHER ALERT";
                lblStatus.Text = Constants.DeActiveStatusMessage;
                lblStatus.TextColor = Color.FromHex("#2DAE60");
                lblAlertName.TextColor = Color.FromHex("#2DAE60");
                lblMessage.Text = Constants.Activate_Message;
                lblMessage.TextColor = Color.FromHex("#192C3B");
            }

            // An active alert starts the pulse only if none is marked running; an inactive one
            // clears the mark, and animate's own is_active check ends the loop.
            if (_alert.is_active)
            {
                if (!isrunning)
                {
                    animate();
                }
            }
            else
            {
                isrunning = false;
            }
        }

        private void SetIsEnabledButtonState(bool v1, bool v2)
        {

        }

        /// <summary>
        /// One pulse cycle scales 1 to 1.2 in the first half and back to 1 in the second, 1000 ms
        /// long in 16 ms steps. It is committed under the name "animation", which leftMove and
        /// rightMove abort.
        /// </summary>
        private void animate()
        {
            if (_alert.is_active)
            {
                Animation animation = new Animation();
                animation.Add(0, 0.5, new Animation((v) => imgCenterButton.Scale = v, 1, 1.2, Easing.CubicInOut));
                animation.Add(0.5, 1, new Animation((v) => imgCenterButton.Scale = v, 1.2, 1, Easing.CubicInOut));

                // The finish callback calls animate again, so the pulse repeats until the alert is
                // inactive or the named animation is aborted (f is true then).
                animation.Commit(this.imgCenterButton, "animation", 16, 1000, null, (d, f) =>
                {
                    // Scale goes back to 1 in case an abort stopped the pulse midway.
                    imgCenterButton.Scale = 1;
                    isrunning = true;
                    if (!f)
                        animate();
                });
            }
        }
    }
}
