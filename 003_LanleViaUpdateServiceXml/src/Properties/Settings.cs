/*
 * Exposes one application-scoped string setting: the resource file name that
 * ChangelogExtension.LoadXslt appends to its namespace to locate the embedded XSLT.
 */
namespace LanleVia.UpdateService.Xml.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.4.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Created once, on first use of the class, and wrapped by Synchronized so that concurrent
        /// access goes through a lock.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Resources.Changelog.xslt")]
        public string XsltResourceName {
            get {
                // Looked up by key, so the string must match the property name; there is no setter
                // because the setting is application-scoped.
                return ((string)(this["XsltResourceName"]));
            }
        }
    }
}
