/*
 * Holds the proxy configuration on top of UserSettings. Most properties pass through the base Get
 * and Set by name. The two passwords live in SecureString fields: they are decrypted from stored
 * strings in the constructor and encrypted back only in Save. The constructor also tidies loaded
 * values. An explicit HTTP or HTTPS proxy turns the system proxy off, and ports outside 0–65535
 * are cleared.
 */
using GalaSoft.MvvmLight.Ioc;
using LanleVia.Click2CAD.Properties;
using LanleVia.Click2CAD.Settings;
using LanleVia.Click2CAD.Utilities;
using System.Security;
using System.Text;

namespace LanleVia.Click2CAD.Model
{
    public class ProxySettingsWrapper : SettingsWrapperBase, IProxySettings
    {
        /// <summary>
        /// The same bytes go to both encryption and decryption, so they must stay the same for
        /// saved passwords to be read back.
        /// </summary>
        private static readonly byte[] Entropy = Encoding.Unicode.GetBytes("Salt Is Not A Password");

        private SecureString _proxyPassword;

        private SecureString _httpsProxyPassword;

        /// <summary>
        /// The MvvmLight container calls this constructor, which binds to the shared default
        /// settings.
        /// </summary>
        [PreferredConstructor]
        public ProxySettingsWrapper()
            : this(UserSettings.Default)
        {
        }

        public ProxySettingsWrapper(UserSettings userSettings)
            : base(userSettings)
        {
            ProxyPassword = DecryptPasswordSetting(nameof(ProxyPassword));
            HttpsProxyPassword = DecryptPasswordSetting(nameof(HttpsProxyPassword));

            // An explicit proxy server takes precedence over the system proxy. The change goes
            // through Set, so it raises PropertyChanged but is persisted only on Save.
            if ((IsUsingProxyServer || IsUsingHttpsProxyServer) && UseSystemProxy)
            {
                UseSystemProxy = false;
            }

            // A stored 70000 becomes null. A null port stays null, because comparisons with a null
            // int? are false.
            if (ProxyPort < 0 || ProxyPort > 65535)
            {
                ProxyPort = null;
            }

            if (HttpsProxyPort < 0 || HttpsProxyPort > 65535)
            {
                HttpsProxyPort = null;
            }
        }

        public string HttpsProxyAddress
        {
            get => Get<string>(nameof(HttpsProxyAddress));
            set => Set(value);
        }

        /// <summary>
        /// Kept out of the settings store until Save, so setting it raises a notification but
        /// changes nothing on disk.
        /// </summary>
        public SecureString HttpsProxyPassword
        {
            get => _httpsProxyPassword;
            set
            {
                _httpsProxyPassword = value;
                OnPropertyChanged(nameof(HttpsProxyPassword));
            }
        }

        public int? HttpsProxyPort
        {
            get => Get<int?>(nameof(HttpsProxyPort));
            set => Set(value);
        }

        public string HttpsProxyUserName
        {
            get => Get<string>(nameof(HttpsProxyUserName));
            set => Set(value);
        }

        public bool IsUsingHttpsProxyServer
        {
            get => Get<bool>(nameof(IsUsingHttpsProxyServer));
            set => Set(value);
        }

        public bool IsUsingProxyServer
        {
            get => Get<bool>(nameof(IsUsingProxyServer));
            set => Set(value);
        }

        public string ProxyAddress
        {
            get => Get<string>(nameof(ProxyAddress));
            set => Set(value);
        }

        public SecureString ProxyPassword
        {
            get => _proxyPassword;
            set
            {
                _proxyPassword = value;
                OnPropertyChanged(nameof(ProxyPassword));
            }
        }

        public int? ProxyPort
        {
            get => Get<int?>(nameof(ProxyPort));
            set => Set(value);
        }

        public string ProxyUserName
        {
            get => Get<string>(nameof(ProxyUserName));
            set => Set(value);
        }

        public bool UseHttpForHttps
        {
            get => Get<bool>(nameof(UseHttpForHttps));
            set => Set(value);
        }

        public bool UseSystemProxy
        {
            get => Get<bool>(nameof(UseSystemProxy));
            set => Set(value);
        }

        public override void Save()
        {
            // Passwords are encrypted only at this point, so one entered after construction is
            // saved only through this override.
            UserSettingsService.ProxyPassword = _proxyPassword.EncryptString(Entropy);
            UserSettingsService.HttpsProxyPassword = _httpsProxyPassword.EncryptString(Entropy);

            base.Save();
        }

        /// <summary>
        /// Reads the stored encrypted string under the given setting name and decrypts it with the
        /// shared entropy.
        /// </summary>
        private SecureString DecryptPasswordSetting(string settingName)
            => Get<string>(settingName).DecryptString(Entropy);
    }
}
