/*
 * Read-only settings of application scope: folder names for the cache, drivers, temporary action
 * files, locales and inserts, the timing and retry limits of artifact downloads, and the URL
 * templates for updates and changelogs. Each value comes from the application's configuration, and
 * the attribute's default applies when none is given. Every property reads through the one
 * synchronized instance exposed by Default. None has a setter, so the running program cannot
 * change these values.
 */
namespace LanleVia.Click2CAD.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.4.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the instance so that access from several threads is serialized; the
        /// static field is created once per type.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// The defaults of the five folder settings are bare folder names with no parent path.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Cache")]
        public string CacheFolder {
            get {
                // The indexer key must equal the property name, or ApplicationSettingsBase throws
                // SettingsPropertyNotFoundException; the cast fails if the stored value has
                // another type.
                return ((string)(this["CacheFolder"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Drivers")]
        public string DriversFolder {
            get {
                return ((string)(this["DriversFolder"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Temp")]
        public string ActionTempFolder {
            get {
                return ((string)(this["ActionTempFolder"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Locales")]
        public string LocalesFolder {
            get {
                return ((string)(this["LocalesFolder"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Inserts")]
        public string InsertsFolder {
            get {
                return ((string)(this["InsertsFolder"]));
            }
        }
        
        /// <summary>
        /// Timeout, retry count and retry wait are plain integers; nothing here attaches a unit to
        /// them.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public int ArtifactDownload_Timeout {
            get {
                return ((int)(this["ArtifactDownload_Timeout"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int ArtifactDownload_RetryCount {
            get {
                return ((int)(this["ArtifactDownload_RetryCount"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3000")]
        public int ArtifactDownload_RetryWaitTime {
            get {
                return ((int)(this["ArtifactDownload_RetryWaitTime"]));
            }
        }
        
        /// <summary>
        /// Has the same two format slots as ChangelogUrl below.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://update.example/Content/Updates/{0}/{1}/Download")]
        public string UpdateUrl {
            get {
                return ((string)(this["UpdateUrl"]));
            }
        }
        
        /// <summary>
        /// A format template with two slots: ChangelogService fills {0} with LegacyProductName and
        /// {1} with ProductVersion, so changing the slots means changing that call too.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://update.example/Content/Updates/{0}/{1}/Changelog")]
        public string ChangelogUrl {
            get {
                return ((string)(this["ChangelogUrl"]));
            }
        }
    }
}
