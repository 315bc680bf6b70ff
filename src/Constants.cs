/*
 * Holds the shared strings for the app: API base URLs and paths, the reachability host and port,
 * and dialog and status texts. It also holds the JSON shapes returned by the alerts API.
 */
using Xamarin.Forms;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;

using Xamarin.Forms.PlatformConfiguration;

namespace FireAlert
{
	public static class Constants
	{

		// Domain Account API Access
		public static string BetaAPIDomain = "https://beta.alertportal.example";
		/// <summary>
		/// Request URLs are built by plain concatenation of a domain and one of the paths below, so
		/// domains carry no trailing slash and paths start with one.
		/// </summary>
		public static string APIDomain = "https://portal.alertportal.example";
		public static string Authenticate = "/api/v1/user/authenticate";
		public static string Alerts = "/api/v1/alerts";
       		

		// Internal
		public static string AppNavigationText = "ZalnoDor Global Alerts";

		public static string pingDomain = "google.com";
		/// <summary>
		/// Kept as a string and converted with int.Parse at each reachability check.
		/// </summary>
		public static string pingPort = "80";

        public static string ErrorInternetTitle = "Netwrok Error";
        public static string ErrorInternetDescription = "Please Check Network Connection !";

        public static string ActiveConfirmation = "Are you sure you want to activate the selected Alert?";
        public static string DeActiveConfirmation = "Are you sure you want to deactivate the selected Alert?";

        public static string Deactivated_Message = "TAP TO DEACTIVATE";
        public static string Activate_Message = "TAP TO ACTIVATE";
        public static string ActiveStatusMessage = "ACTIVATED";
        public static string DeActiveStatusMessage = "DEACTIVATED";
        


    }





	/// <summary>
	/// Property names match the JSON keys because Json.NET binds by name; renaming one leaves that
	/// field at its default after deserialization.
	/// </summary>
	public class Alert
	{
		public   int id { get; set; }
        public string name { get; set; }
		public bool is_active { get; set; }
		public string master_category { get; set; }
		public string master_category_translation { get; set; }
		public string activate_url { get; set; }
		public string disable_url  { get; set; }
		public string preview_url { get; set; }


    }

	public class AlertCall
	{
		public Alert alert { get; set; }
	}

	/// <summary>
	/// Mirrors a response whose top-level "alerts" key holds the list; LoadAlerts reads the list
	/// from there.
	/// </summary>
	public class Alerts
	{
		public IList<Alert> alerts { get; set; }
	}


}
