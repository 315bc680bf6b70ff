/*
 * Persists the auth token and the API domain through the Plugin.Settings store, reading and
 * writing on every property access with no cached copy. An empty token means logged out. A missing
 * domain falls back to the production domain.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace FireAlert
{
  public static  class Settings
    {
        #region Setting Constants

        private const string SettingsKey = "settings_key";
        private const string SettingsUrl = "settings_url";
        private static readonly string SettingsDefault = string.Empty;
        /// <summary>
        /// Set when the class is first used, so it holds Constants.APIDomain as it was at that
        /// moment.
        /// </summary>
        private static readonly string SettingsDefaultURL = Constants.APIDomain;

        #endregion


        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }



        public static string AuthKey
        {
            get
            {
                return AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault, null);
            }
            set
            {
                AppSettings.AddOrUpdateValue(SettingsKey, value, null);
            }
        }

        public static string ApiDomain
        {
            get
            {
                return AppSettings.GetValueOrDefault(SettingsUrl, SettingsDefaultURL, null);
            }
            set
            {
                AppSettings.AddOrUpdateValue(SettingsUrl, value, null);
            }
        }


    }



}
