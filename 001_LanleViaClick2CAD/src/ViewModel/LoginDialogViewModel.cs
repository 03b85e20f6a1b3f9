/*
 * Holds what a login dialog collects for a server or proxy. The header is the localized text
 * chosen by ServerType, with the server address as its format argument.
 */
using System.Security;
using LanleVia.Click2CAD.DataTypes.Enums;
using LanleVia.Click2CAD.Localization;
using GalaSoft.MvvmLight;

namespace LanleVia.Click2CAD.ViewModel
{
    /// <summary>
    /// The login that a server or proxy asks for.
    /// </summary>
    public class LoginDialogViewModel : ViewModelBase
    {
        private readonly ILocalizationManager localizationManager;
        private string userName;
        private bool rememberMe;

        public LoginDialogViewModel(ILocalizationManager localizationManager)
        {
            this.localizationManager = localizationManager;
        }

        /// <summary>
        /// ServerAddress and ServerType raise no PropertyChanged, so they must be set before a view
        /// binds Header; later changes do not refresh it.
        /// </summary>
        public string ServerAddress { get; set; }

        public ServerType ServerType { get; set; }

        /// <summary>
        /// The address fills the text's {0} placeholder, and a key that neither language has gives
        /// a null header.
        /// </summary>
        public string Header => this.localizationManager.Localize(this.ServerType == ServerType.Proxy ? "LoginDialog_ProxyHeader" : "LoginDialog_ServerHeader", this.ServerAddress);

        public string UserName
        {
            get => this.userName;
            set => this.Set(ref this.userName, value);
        }

        /// <summary>
        /// Set by the dialog's code-behind from its PasswordBox.
        /// </summary>
        public SecureString Password { get; set; }

        public bool RememberMe
        {
            get => this.rememberMe;
            set => this.Set(ref this.rememberMe, value);
        }
    }
}
