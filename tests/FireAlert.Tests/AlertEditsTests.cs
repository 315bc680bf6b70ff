/*
 * End-to-end checks of the alert view. Each test starts the app, signs in to the in-process
 * portal, opens a row of the alert list and then acts on the view through the UI thread: taps,
 * clicks, pans and dialog answers. After each step it reads labels, images, colours and the ring,
 * and for some steps the list after going back. The tests rely on the portal data having six
 * alerts, two of them active, with row 0 inactive and row 1 active.
 */
using System.Linq;
using PhoneStandIn;
using Xamarin.Forms;
using XFShapeView;
using Xunit;

namespace FireAlert.Tests
{
    public class AlertEditsTests : AppTest
    {
        [Fact]
        public void CategoryAndStatePickColoursIconsAndTexts()
        {
            StartSignedIn();
            var alerts = Rows();
            Open(0);
            foreach (var alert in alerts)
            {
                var category = alert.master_category;
                var state = alert.is_active ? "Active" : "Deactive";
                Assert.Equal(alert.name, Text("lblAlertName"));
                Assert.Equal(" " + category.ToUpper() + " ALERT", On(() => Named<Button>("imageCircleBack").Text));
                // For an inactive alert whose category is flood, the button reads " FLOOD ALERT"
                // and the centre image file is "Flood_Deactive".
                Assert.Equal(char.ToUpper(category[0]) + category.Substring(1) + "_" + state,
                    On(() => ((FileImageSource)Named<Image>("imgCenterButton").Source).File));
                Assert.Equal(alert.is_active ? Constants.ActiveStatusMessage : Constants.DeActiveStatusMessage, Text("lblStatus"));
                Assert.Equal(alert.is_active ? Constants.Deactivated_Message : Constants.Activate_Message, Text("lblMessage"));
                // The top box is red for an active alert and green for an inactive one.
                Assert.Equal(Color.FromHex(alert.is_active ? "#E74C3B" : "#2DAE60"), On(() => Named<BoxView>("boxtop").Color));
                Tap("imgRight");
            }
        }

        [Fact]
        public void YesTurnsTheAlertOnAtTheServerAndShowsItsNewState()
        {
            StartSignedIn();
            Open(0);
            Tap("imgCenterButton");
            var dialog = Dialog("Confirmation", "Yes");
            Assert.Equal(Constants.ActiveConfirmation, dialog.Message);
            // The change reaches the server asynchronously, so the test polls for the new status
            // instead of reading it at once.
            Until(() => Text("lblStatus") == Constants.ActiveStatusMessage);
            Assert.Equal(0f, On(() => Named<ShapeView>("imgGif").Progress));

            // The list reloads from the portal, which keeps alert state in memory, so row 0 now
            // comes back active from the server itself.
            Click("imgList");
            Until(() => Top is MainPage && Rows().Count == 6);
            Assert.True(Rows()[0].is_active);
        }

        [Fact]
        public void TheRingFillsBeforeTheQuestionAndNoResetsIt()
        {
            StartSignedIn();
            Open(1);
            On(() => Phone.Tap(Named<View>("swipeView")));
            Assert.True(Phone.Dialogs.TryTake(out var dialog, 10000));
            Assert.Equal(Constants.DeActiveConfirmation, dialog.Message);
            Assert.Equal(100f, On(() => Named<ShapeView>("imgGif").Progress));
            Assert.True(On(() => Named<ShapeView>("imgGif").IsVisible));

            Phone.Answer(dialog, "No");
            // Answering No hides the ring, resets it to zero and leaves the status as it was.
            Until(() => !Named<ShapeView>("imgGif").IsVisible);
            Assert.Equal(0f, On(() => Named<ShapeView>("imgGif").Progress));
            Assert.Equal(Constants.ActiveStatusMessage, Text("lblStatus"));

            Tap("imgCenterButton");
            Tap("imgCenterButton");
            // A second tap while the question is open must not queue another one. The 500 ms wait
            // gives such a dialog time to appear before the test checks.
            Assert.True(Phone.Dialogs.TryTake(out dialog, 10000));
            Assert.False(Phone.Dialogs.TryTake(out _, 500), "a second confirmation opened");
            Phone.Answer(dialog, "No");
        }

        [Fact]
        public void AToggleTheServerRefusesSaysSoAndKeepsTheAlert()
        {
            StartSignedIn();
            var names = Rows().Select(a => a.name).ToList();
            Open(0);
            // Replacing the saved token after sign-in makes the portal answer 401 to the toggle.
            // This assumes the app sends the token it keeps in Settings.AuthKey.
            Settings.AuthKey = "expired";
            Tap("imgCenterButton");
            Dialog("Confirmation", "Yes");
            Assert.Equal("Could not change the alert", Dialog("Error", "OK").Message);
            Assert.False(On(() => Named<BoxView>("box").IsVisible || Named<ShapeView>("imgGif").IsVisible));
            Assert.Equal(Constants.DeActiveStatusMessage, Text("lblStatus"));
            // Right then left must land on the same alert, which shows the list of alerts was kept
            // after the failure.
            Tap("imgRight");
            Tap("imgLeft");
            Assert.Equal(names[0], Text("lblAlertName"));
        }

        [Fact]
        public void ArrowsMoveOneAlertAndWrapAtBothEnds()
        {
            StartSignedIn();
            var names = Rows().Select(a => a.name).ToList();
            // Starting from the last row (5), right wraps to 0 and then moves to 1. Two lefts go
            // from 1 to 0 and then wrap to 5.
            Open(5);
            Tap("imgRight");
            Assert.Equal(names[0], Text("lblAlertName"));
            Tap("imgRight");
            Assert.Equal(names[1], Text("lblAlertName"));
            Tap("imgLeft");
            Tap("imgLeft");
            Assert.Equal(names[5], Text("lblAlertName"));
        }

        [Fact]
        public void EachPanMovesOneAlertByItsDirection()
        {
            StartSignedIn();
            var names = Rows().Select(a => a.name).ToList();
            Open(2);
            // The pan is horizontal because |dx| 150 is larger than |dy| 20. The test expects a
            // leftward pan to move forward one alert (2 to 3) and a rightward pan to move back.
            On(() => Phone.Pan(Named<View>("swipeView"), -150, 20));
            Assert.Equal(names[3], Text("lblAlertName"));
            On(() => Phone.Pan(Named<View>("swipeView"), 150, -20));
            Assert.Equal(names[2], Text("lblAlertName"));
            // A mostly vertical pan must leave the current alert in place.
            On(() => Phone.Pan(Named<View>("swipeView"), 20, 150));
            Assert.Equal(names[2], Text("lblAlertName"));
        }

        [Fact]
        public void TabsGoBackToAllAlertsAndToTheActiveOnes()
        {
            StartSignedIn();
            Open(0);
            // The alert tab goes back to the list filtered to active alerts, which has two rows.
            Click("imgAlert");
            Until(() => Top is MainPage && Text("lblAlert") == "Active Alerts");
            Assert.Equal(2, Rows().Count);
            Tap("imgAlert");

            Open(0);
            Click("imgList");
            Until(() => Top is MainPage && Rows().Count == 6);
            Assert.Equal("All Alerts", Text("lblAlert"));
        }

        [Fact]
        public void OpenedBeforeTheListLoadedItLoadsTheAlertsItself()
        {
            StartSignedIn();
            // A second App starts with the token already saved, so the list begins loading at
            // once.
            App = On(() => new App());
            On(() =>
            {
                // Show and the click run in one UI-thread action, so no continuation of the list's
                // load runs between them. The alert view therefore opens with no alerts and must
                // fetch them itself, then show the first one.
                Phone.Show(App);
                Click("imgSwipe");
            });
            Until(() => Top is AlertEdits && Text("lblAlertName") == "Town Hall Evacuation");
        }

        [Fact]
        public void AStaleTokenEndsInADialogOnTheListAndOnTheAlertView()
        {
            // The app starts with a rejected token and no sign-in, so the first load of the list
            // fails with a 401.
            Settings.AuthKey = "expired";
            Settings.ApiDomain = Server;
            StartApp();
            Assert.Equal("Could not load the alerts", Dialog("Error", "OK").Message);
            Click("imgSwipe");
            Assert.Equal("Could not load the alerts", Dialog("Error", "OK").Message);
            // Both failures must leave the alert view's busy box and spinner off.
            Until(() => Top is AlertEdits && !Named<BoxView>("box").IsVisible && !Named<ActivityIndicator>("activityIndicator").IsRunning);
        }
    }
}
