using System.Configuration;

namespace PrisaBex.Properties
{
    /// <summary>
    /// The user's settings, kept between runs.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// XML text of the last design information entered (TPDesignAttributions).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string lastDesignInfo
        {
            get { return (string)this["lastDesignInfo"]; }
            set { this["lastDesignInfo"] = value; }
        }
    }
}
