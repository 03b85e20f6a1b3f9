/*
 * Holds two choices from the options dialog: whether to wipe the application data cache and
 * whether to wipe the stored logins. A command performs the wipe. Both choices are loaded from the
 * settings wrapper when the object is built and again on cancel, and they are written back only on
 * save. Running the command never throws to the caller. It reports success or failure as a
 * notification message sent on the "OptionsDialogToken" channel.
 */
using System;
using System.Windows.Input;
using LanleVia.Click2CAD.DataTypes.Enums;
using LanleVia.Click2CAD.Model;
using LanleVia.Click2CAD.Model.Authentication;
using LanleVia.Click2CAD.Model.SettingsServices;
using LanleVia.Click2CAD.Localization;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace LanleVia.Click2CAD.ViewModel.OptionsDialog
{
    public class ClearDataViewModel : SettingsViewModelBase
    {
        private readonly IApplicationDataService applicationDataService;
        private readonly ICredentialCache credentialCache;
        private readonly ILocalizationManager localizationManager;
        private readonly IClearDataSettingsWrapper settingsWrapper;
        private bool clearCache;
        private bool clearLogins;

        public ClearDataViewModel(IApplicationDataService applicationDataService,
                                  ICredentialCache credentialCache,
                                  ILocalizationManager localizationManager,
                                  IClearDataSettingsWrapper settingsWrapper)
                : base("ClearDataViewModelToken")
        {
            this.applicationDataService = applicationDataService;
            this.credentialCache = credentialCache;
            this.localizationManager = localizationManager;
            this.settingsWrapper = settingsWrapper;
            // The command must exist before Reset runs. Reset goes through the property setters,
            // and each setter casts ClearCommand and calls RaiseCanExecuteChanged on it, which
            // would fail on a null command.
            ClearCommand = new RelayCommand(ClearCommandExecute, ClearCommandCanExecute);
            Reset();
        }

        public ICommand ClearCommand { get; }

        public bool ClearCache
        {
            get => clearCache;
            set
            {
                // Every flag change re-evaluates the command. The button is enabled only while at
                // least one of the two flags is true.
                Set(ref clearCache, value);
                ((RelayCommand)ClearCommand).RaiseCanExecuteChanged();
            }
        }

        public bool ClearLogins
        {
            get => clearLogins;
            set
            {
                Set(ref clearLogins, value);
                ((RelayCommand)ClearCommand).RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// With both flags false, nothing could be cleared, so the command stays disabled.
        /// </summary>
        private bool ClearCommandCanExecute() => ClearCache || ClearLogins;

        private void ClearCommandExecute()
        {
            try
            {
                // The cache is cleared before the logins. If clearing the cache throws, the logins
                // are left untouched and only the failure message is sent.
                if (clearCache)
                    applicationDataService.ClearCache();
                if (clearLogins)
                    credentialCache.Clear();

                ((RelayCommand)ClearCommand).RaiseCanExecuteChanged();

                var successText = localizationManager.Localize("ClearDataView_DataCleanedMessage");
                MessengerInstance.Send(new NotificationMessage<ActionResultType>(ActionResultType.Success, successText), "OptionsDialogToken");
            }
            catch (Exception e)
            {
                // The failure text is the localized prefix, a colon, a line break, then the
                // exception message. For example: "prefix:\r\nAccess denied".
                var errorText = $"{localizationManager.Localize("OptionsDialog_DataCleanError")}:\r\n{e.Message}";
                MessengerInstance.Send(new NotificationMessage<ActionResultType>(ActionResultType.Failure, errorText), "OptionsDialogToken");
            }
        }

        private void Reset()
        {
            ClearCache = settingsWrapper.ClearCache;
            ClearLogins = settingsWrapper.ClearLogins;
        }

        public override void CancelSettings()
        {
            Reset();
        }

        /// <summary>
        /// Saving stores the two flags only. It does not clear anything; clearing happens only
        /// through ClearCommand.
        /// </summary>
        public override void SaveSettings()
        {
            settingsWrapper.ClearCache = ClearCache;
            settingsWrapper.ClearLogins = ClearLogins;
            settingsWrapper.Save();
        }
    }
}
