/*
 * Keeps the program's options as typed properties over ApplicationSettingsBase, each reading and
 * writing the base indexer under its own name. Code uses the one shared instance, Default.
 * User-scoped values change at run time and are written by Save. The application-scoped field list
 * has only a getter. When no saved value exists, each default is converted from its attribute
 * string to the property type.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;

namespace JPassword.Properties
{
    /// <summary>
    /// The user's settings; Save() keeps them for the next start.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized returns a thread-synchronized wrapper around the new instance.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("16")]
        public int PassgLenght
        {
            // The key string must equal the property name, because the base class looks the
            // setting up by that name.
            get { return (int)this["PassgLenght"]; }
            set { this["PassgLenght"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool OptionsLock
        {
            // When true, LockDialog shows the lock grid after the first render and on each
            // WindowShow.
            get { return (bool)this["OptionsLock"]; }
            set { this["OptionsLock"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool OptionsHide
        {
            // When true, closing the window hides it to the tray instead of ending the process.
            get { return (bool)this["OptionsHide"]; }
            set { this["OptionsHide"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool OptionsStartup
        {
            // windowLoaded reads this to create or delete the startup shortcut.
            get { return (bool)this["OptionsStartup"]; }
            set { this["OptionsStartup"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool OptionsOpenSiteOtherWindow
        {
            get { return (bool)this["OptionsOpenSiteOtherWindow"]; }
            set { this["OptionsOpenSiteOtherWindow"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string OptionsPasswordLock
        {
            get { return (string)this["OptionsPasswordLock"]; }
            set { this["OptionsPasswordLock"] = value; }
        }

        /// <summary>
        /// The name of the sync file in the cloud folder, without ".json".
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("sites")]
        public string MultiNameSitesInCloud
        {
            // BeforeSync also names the local JSON copy in the working directory after this value.
            get { return (string)this["MultiNameSitesInCloud"]; }
            set { this["MultiNameSitesInCloud"] = value; }
        }

        /// <summary>
        /// The cloud's refresh token; empty while signed out.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Token
        {
            get { return (string)this["Token"]; }
            set { this["Token"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("10")]
        public int OptionsFavoriteLimit
        {
            get { return (int)this["OptionsFavoriteLimit"]; }
            set { this["OptionsFavoriteLimit"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("en-US")]
        public CultureInfo Language
        {
            // InitLanguageControll compares this culture's Name with each culture in Lang.Lib to
            // preselect the list.
            get { return (CultureInfo)this["Language"]; }
            set { this["Language"] = value; }
        }

        /// <summary>
        /// The keys of the built-in fields; a custom field with one of these keys gets "_" added.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("<ArrayOfString><string>Name</string><string>Address</string><string>Login</string><string>Password</string><string>Mail</string></ArrayOfString>")]
        public StringCollection ServiceName
        {
            // There is no setter, because application-scoped settings are read-only at run time.
            // The XML default becomes a StringCollection of five keys.
            get { return (StringCollection)this["ServiceName"]; }
        }
    }
}
