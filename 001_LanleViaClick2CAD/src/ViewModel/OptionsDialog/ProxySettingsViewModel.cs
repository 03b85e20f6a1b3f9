/*
 * Holds the proxy fields edited in the options dialog and reports validation errors to WPF through
 * IDataErrorInfo. Validate stores at most one message, for the address or for the port. It then
 * raises change notifications so the bindings query the indexer again. Editing a field clears that
 * field's stored message.
 */
using System;
using System.ComponentModel;
using System.Security;
using GalaSoft.MvvmLight;
using LanleVia.Click2CAD.Localization;

namespace LanleVia.Click2CAD.ViewModel.OptionsDialog
{
#pragma warning disable CA1001
    public class ProxySettingsViewModel : ViewModelBase, IDataErrorInfo
#pragma warning restore CA1001
    {
        private bool isUsingProxy;
        private string proxyAddress;
        private SecureString proxyPassword;
        private int? proxyPort;
        private string proxyUserName;
        private readonly ILocalizationManager localizationManager;

        /// <summary>
        /// These hold the messages produced by the last Validate call and are cleared whenever the
        /// matching field is edited.
        /// </summary>
        private string proxyPortValidationResult;   
        private string proxyAddressValidationResult;

        public ProxySettingsViewModel(ILocalizationManager localizationManager)
        {
            this.localizationManager = localizationManager;
        }

        public string Error => null;
        /// <summary>
        /// The indexer reports only the stored address and port messages, and only while the proxy
        /// is in use, so turning the proxy off hides existing errors.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == nameof(ProxyAddress) && isUsingProxy && !string.IsNullOrEmpty(proxyAddressValidationResult))
                {
                    return proxyAddressValidationResult;
                }

                if (columnName == nameof(ProxyPort) && isUsingProxy && !string.IsNullOrEmpty(proxyPortValidationResult))
                {
                    return proxyPortValidationResult;
                }

                return null;
            }
        }

        public bool IsUsingProxy
        {
            get => isUsingProxy;
            set
            {
                Set(ref isUsingProxy, value);
                // Toggling the proxy re-raises all field notifications so bound controls refresh
                // their error state.
                RefreshBindings();
            }
        }

        public string ProxyAddress
        {
            get { return proxyAddress; }
            set
            {
                Set(ref proxyAddress, value);
                proxyAddressValidationResult = null;
            }
        }

        public SecureString ProxyPassword
        {
            get => proxyPassword;
            set => Set(ref proxyPassword, value);
        }

        public int? ProxyPort
        {
            get { return proxyPort; }
            set
            {
                Set(ref proxyPort, value);
                proxyPortValidationResult = null;
            }
        }

        public string ProxyUserName
        {
            get => proxyUserName;
            set => Set(ref proxyUserName, value);
        }

        public void RefreshBindings()
        {
            RaisePropertyChanged(nameof(ProxyAddress));
            RaisePropertyChanged(nameof(ProxyPort));
            RaisePropertyChanged(nameof(ProxyUserName));
            RaisePropertyChanged(nameof(ProxyPassword));
        }

        public string Validate()
        {
            proxyAddressValidationResult = null;
            proxyPortValidationResult = null;

            string result = null;
            // The address is checked first; because the port check is an else-if, a bad address
            // hides a bad port until the address is fixed.
            if (IsUsingProxy && (string.IsNullOrEmpty(ProxyAddress) || !Uri.IsWellFormedUriString(ProxyAddress, UriKind.RelativeOrAbsolute)))
            {
                proxyAddressValidationResult = localizationManager.Localize("OptionsDialog_HostNotFound");
                result = proxyAddressValidationResult;
            }
            else if (IsUsingProxy && (ProxyPort < 1 || ProxyPort > 65535 || ProxyPort == null))
            {
                proxyPortValidationResult = localizationManager.Localize("OptionsDialog_PortOutOfRange");
                result = proxyPortValidationResult;
            }

            // Raising the field notifications makes the bindings re-read the indexer and show or
            // clear the new messages.
            RefreshBindings();
            return result;
        }
    }
}
