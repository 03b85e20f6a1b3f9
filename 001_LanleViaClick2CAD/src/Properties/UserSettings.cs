/*
 * Per-user settings that can be read and written: window and startup behaviour, automatic update,
 * language, two parallel proxy configurations, the saved logins as one string, and flags asking
 * for the cache or the logins to be cleared. All of them share one synchronized instance through
 * Default. An assignment changes the value for the current run only; it lasts beyond the program
 * only after Save is called on that instance, and Reload or Reset bring back the stored or the
 * default values.
 */
namespace LanleVia.Click2CAD.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.4.0.0")]
    public sealed class UserSettings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// One instance for the whole program, wrapped by Synchronized so that threads reading and
        /// writing it are serialized.
        /// </summary>
        private static UserSettings defaultInstance = ((UserSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new UserSettings())));
        
        public static UserSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// Default off; each flag below reads its bool through a cast, so a stored value of another
        /// type throws when read.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsAlwaysOnTopEnabled {
            get {
                return ((bool)(this["IsAlwaysOnTopEnabled"]));
            }
            set {
                this["IsAlwaysOnTopEnabled"] = value;
            }
        }
        
        /// <summary>
        /// ApplicationService reports automatic startup from the Startup folder shortcut alone and
        /// does not read this flag.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsAutomaticStartEnabled {
            get {
                return ((bool)(this["IsAutomaticStartEnabled"]));
            }
            set {
                this["IsAutomaticStartEnabled"] = value;
            }
        }
        
        /// <summary>
        /// Default on, unlike the always-on-top and automatic start flags.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsAutomaticUpdateEnabled {
            get {
                return ((bool)(this["IsAutomaticUpdateEnabled"]));
            }
            set {
                this["IsAutomaticUpdateEnabled"] = value;
            }
        }
        
        /// <summary>
        /// Default on; the indexer key repeats the property name letter for letter, so renaming one
        /// without the other breaks the lookup.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsSystrayMinimalizationEnabled {
            get {
                return ((bool)(this["IsSystrayMinimalizationEnabled"]));
            }
            set {
                this["IsSystrayMinimalizationEnabled"] = value;
            }
        }
        
        /// <summary>
        /// Held as a CultureInfo object and converted from and to text when loaded and saved; the
        /// default is the text (Default) rather than a culture name.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("(Default)")]
        public global::System.Globalization.CultureInfo Language {
            get {
                return ((global::System.Globalization.CultureInfo)(this["Language"]));
            }
            set {
                this["Language"] = value;
            }
        }
        
        /// <summary>
        /// By default the system proxy is on and both proxy server flags are off.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UseSystemProxy {
            get {
                return ((bool)(this["UseSystemProxy"]));
            }
            set {
                this["UseSystemProxy"] = value;
            }
        }
        
        /// <summary>
        /// The flag for the plain proxy set that follows: address, port, user name and password.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsUsingProxyServer {
            get {
                return ((bool)(this["IsUsingProxyServer"]));
            }
            set {
                this["IsUsingProxyServer"] = value;
            }
        }
        
        /// <summary>
        /// Empty by default, so no proxy address is stored until one is entered.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProxyAddress {
            get {
                return ((string)(this["ProxyAddress"]));
            }
            set {
                this["ProxyAddress"] = value;
            }
        }
        
        /// <summary>
        /// Nullable, so a missing port can be told apart from a number; the empty default leaves it
        /// without a value.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public int? ProxyPort {
            get {
                return ((int?)(this["ProxyPort"]));
            }
            set {
                this["ProxyPort"] = value;
            }
        }
        
        /// <summary>
        /// User name and password are plain strings, both empty by default; in ProxyWebClient, a
        /// proxy login whose user name is empty counts as no login.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProxyUserName {
            get {
                return ((string)(this["ProxyUserName"]));
            }
            set {
                this["ProxyUserName"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProxyPassword {
            get {
                return ((string)(this["ProxyPassword"]));
            }
            set {
                this["ProxyPassword"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseHttpForHttps {
            get {
                return ((bool)(this["UseHttpForHttps"]));
            }
            set {
                this["UseHttpForHttps"] = value;
            }
        }
        
        /// <summary>
        /// The Https set repeats the plain set's flag, address, port, user name and password.
        /// ProxyWebClient asks for GetHttpsProxy on https addresses and for GetHttpProxy on all
        /// others.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsUsingHttpsProxyServer {
            get {
                return ((bool)(this["IsUsingHttpsProxyServer"]));
            }
            set {
                this["IsUsingHttpsProxyServer"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string HttpsProxyAddress {
            get {
                return ((string)(this["HttpsProxyAddress"]));
            }
            set {
                this["HttpsProxyAddress"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public int? HttpsProxyPort {
            // Nullable like ProxyPort, with the same empty default.
            get {
                return ((int?)(this["HttpsProxyPort"]));
            }
            set {
                this["HttpsProxyPort"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string HttpsProxyUserName {
            get {
                return ((string)(this["HttpsProxyUserName"]));
            }
            set {
                this["HttpsProxyUserName"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string HttpsProxyPassword {
            get {
                return ((string)(this["HttpsProxyPassword"]));
            }
            set {
                this["HttpsProxyPassword"] = value;
            }
        }
        
        /// <summary>
        /// All saved logins in one string, empty by default; IAuthenticationSettingsWrapper exposes
        /// a property of the same name and type.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Credentials {
            get {
                return ((string)(this["Credentials"]));
            }
            set {
                this["Credentials"] = value;
            }
        }
        
        /// <summary>
        /// Both clear flags default to false, so nothing is cleared unless asked;
        /// IClearDataSettingsWrapper exposes both with setters, so they are set and stored like any
        /// other value here.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ClearCache {
            get {
                return ((bool)(this["ClearCache"]));
            }
            set {
                this["ClearCache"] = value;
            }
        }
        
        /// <summary>
        /// Kept apart from ClearCache, so the logins and the cache can be asked to clear
        /// independently.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ClearLogins {
            get {
                return ((bool)(this["ClearLogins"]));
            }
            set {
                this["ClearLogins"] = value;
            }
        }
    }
}
