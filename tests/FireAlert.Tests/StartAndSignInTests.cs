/*
 * Tests of app start, sign-in and sign-out: each drives the app through AppTest helpers, then
 * checks the top page, any dialog, and the token and server domain saved in Settings.
 */
using Xunit;

namespace FireAlert.Tests
{
    public class StartAndSignInTests : AppTest
    {
        [Fact]
        public void StartOpensLoginWithoutTokenAndAlertListWithOne()
        {
            StartApp();
            Assert.IsType<LoginUI>(Top);

            // A stored token together with the test server domain makes the next start skip login.
            Settings.AuthKey = "stored";
            Settings.ApiDomain = Server;
            StartApp();
            Assert.IsType<MainPage>(Top);
            // Starting this way ends in an "Error" dialog, which must be dismissed with "OK".
            Dialog("Error", "OK");
        }

        [Fact]
        public void SignInSavesTokenAndServerAndOpensTheList()
        {
            StartSignedIn();

            Assert.NotEqual("", Settings.AuthKey);
            Assert.Equal(Server, Settings.ApiDomain);
            // A stack count of 1 means the list replaced the login page rather than being pushed
            // over it.
            Assert.Equal(1, On(() => App.MainPage.Navigation.NavigationStack.Count));
        }

        [Fact]
        public void SignInEndsInADialogOnEmptyFieldWrongCredentialsAndNoNetwork()
        {
            StartApp();
            SignIn(password: "");
            Assert.Equal("Please input username & password", Dialog("Error", "OK").Message);

            SignIn(password: "wrong");
            Assert.Equal("Incorrect Username & Password", Dialog("Login Failed", "OK").Message);
            // After a failed login the password field is cleared.
            Until(() => Named<Xamarin.Forms.Entry>("passwordEntry").Text == "");

            // With pingPort set to "1", sign-in ends in the internet error dialog, stays on login
            // and saves no token.
            Constants.pingPort = "1";
            SignIn();
            Dialog(Constants.ErrorInternetTitle, "OK");
            Assert.IsType<LoginUI>(Top);
            Assert.Equal("", Settings.AuthKey);
        }

        [Fact]
        public void SignOutFromEitherPageClearsTheTokenAndOpensLogin()
        {
            foreach (var page in new[] { "list", "alert" })
            {
                StartSignedIn();
                if (page == "alert")
                    Open(0);
                // The first toolbar item is activated through On.
                On(() => ((Xamarin.Forms.IMenuItemController)Top.ToolbarItems[0]).Activate());
                Until(() => Top is LoginUI);
                Assert.Equal("", Settings.AuthKey);
                // Sign-out also resets the domain to Constants.APIDomain.
                Assert.Equal(Constants.APIDomain, Settings.ApiDomain);
            }
        }
    }
}
