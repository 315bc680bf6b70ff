// The console start of the phone stand-in: it does the host's part, creating the app, and takes typed commands.
using PhoneStandIn;
Phone.Start();
var app = Phone.Run(() => new FireAlert.App());
Phone.Show(app);
System.Console.WriteLine(Phone.Run(() => ((Xamarin.Forms.NavigationPage)app.MainPage).CurrentPage.GetType().Name));
