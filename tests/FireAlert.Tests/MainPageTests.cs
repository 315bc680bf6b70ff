/*
 * UI tests of the main page, driven through the AppTest helpers: each test starts signed in,
 * clicks tab images or opens a row, waits with Until for the page to settle, then checks label
 * text and alert names.
 */
using System.Linq;
using Xunit;

namespace FireAlert.Tests
{
    public class MainPageTests : AppTest
    {
        [Fact]
        public void TabsShowActiveAlertsAllAlertsAndTheFirstAlert()
        {
            StartSignedIn();
            Assert.Equal("All Alerts", Text("lblAlert"));

            Click("imgAlert");
            // Click returns before the UI updates, so the label is polled rather than asserted at
            // once.
            Until(() => Text("lblAlert") == "Active Alerts");
            Assert.Equal(new[] { "Warehouse Fire", "Water Supply Notice" }, Rows().Select(a => a.name));

            Click("imgList");
            // Waiting on the row count as well keeps the check from passing while the list is
            // still loading.
            Until(() => Text("lblAlert") == "All Alerts" && Rows().Count == 6);

            Click("imgSwipe");
            Until(() => Top is AlertEdits);
            Assert.Equal("Town Hall Evacuation", Text("lblAlertName"));
        }

        [Fact]
        public void SelectingARowOpensThatAlert()
        {
            StartSignedIn();
            Open(2);
            Assert.Equal("Storm Warning", Text("lblAlertName"));
        }
    }
}
