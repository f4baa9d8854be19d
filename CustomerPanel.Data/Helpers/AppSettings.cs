using System;
using System.Configuration;
using System.Globalization;

namespace CustomerPanel.Data.Helpers
{
    /// <summary>
    /// Read-only access to the appSettings of Web.config (and to the printSettings section).
    /// </summary>
    public static class AppSettings
    {
        /// <summary>
        /// appSetting ApplicationId: 0 = XL, 1 = Altum.
        /// </summary>
        public static ApplicationType GetApplicationType
        {
            get { return (ApplicationType)Convert.ToInt32(ConfigurationManager.AppSettings["ApplicationId"]); }
        }

        /// <summary>
        /// appSetting RequireSsl ("true" turns HTTPS enforcement on); called by reflection from the
        /// RequireSsl attribute of the controllers.
        /// </summary>
        public static bool GetRequireSsl()
        {
            bool requireSsl;
            return bool.TryParse(ConfigurationManager.AppSettings["RequireSsl"], out requireSsl) && requireSsl;
        }

        /// <summary>
        /// appSetting IsNewUserVerification: users are verified by the new password procedure.
        /// </summary>
        public static bool IsNewUserVerification
        {
            get { return Convert.ToBoolean(ConfigurationManager.AppSettings["IsNewUserVerification"]); }
        }

        /// <summary>
        /// appSetting CompanyName (Altum): the company the panel signs in to; empty when not set.
        /// </summary>
        public static string CompanyName
        {
            get { return ConfigurationManager.AppSettings["CompanyName"]; }
        }

        /// <summary>
        /// appSetting ResourceKeyOfLoginConfirmation: the resource key of the login confirmation text,
        /// may be blank.
        /// </summary>
        public static string ResourceKeyOfLoginConfirmation
        {
            get { return ConfigurationManager.AppSettings["ResourceKeyOfLoginConfirmation"]; }
        }

        /// <summary>
        /// appSetting ReleaseDate (yyyy-MM-dd): the release date sent to the licence server.
        /// </summary>
        public static DateTime ReleaseDate
        {
            get { return DateTime.Parse(ConfigurationManager.AppSettings["ReleaseDate"], CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// The printSettings section: XL print definitions (source, format and print ids) by name.
        /// </summary>
        public static PrintSettingsSection PrintSettings
        {
            get { return (PrintSettingsSection)ConfigurationManager.GetSection("printSettings"); }
        }
    }
}
