/*
 * Drives the Save and Cancel buttons of the options dialog. Each command sends a save or cancel
 * notification to every settings page under that page's own messenger token, then closes the
 * window passed as the command parameter. Only the proxy page reports back, through ProxyCallback.
 * A failure there keeps the dialog open and forwards the error message under OptionsDialogToken.
 */
using System.Windows;
using System.Windows.Input;
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.DataTypes.Enums;
using LanleVia.Click2CAD.ViewModel.OptionsDialog;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace LanleVia.Click2CAD.ViewModel
{
   public class OptionsDialogViewModel : ViewModelBase
   {
      /// <summary>
      /// Starts true, so the dialog closes when no page reports a result. The flag keeps the last
      /// reported outcome between saves.
      /// </summary>
      private bool settingsSavingSuccessful = true;
      public OptionsDialogViewModel()
      {
         SaveCommand = new RelayCommand<Window>(SaveCommandExecute);
         CancelCommand = new RelayCommand<Window>(CancelCommandExecute);
      }

      public ICommand CancelCommand { get; }
      public ICommand SaveCommand { get; }

      private void CancelCommandExecute(Window window)
      {
         MessengerInstance.Send(new ProgramNotification<SystemNotification>(SystemNotification.CancelSettings), $"{nameof(GeneralSettingsViewModel)}Token" );
         MessengerInstance.Send(new ProgramNotification<SystemNotification>(SystemNotification.CancelSettings), $"{nameof(ProxySettingsViewModel)}Token");
         MessengerInstance.Send(new ProgramNotification<SystemNotification>(SystemNotification.CancelSettings), $"{nameof(ClearDataViewModel)}Token");
         window?.Close();
      }

      /// <summary>
      /// Runs when the proxy page calls Execute on the notification. MVVM Light's messenger
      /// delivers synchronously, so this sets the flag before SaveCommandExecute checks it.
      /// </summary>
      private void ProxyCallback(ActionResult result)
      {
         if (result.Type == ActionResultType.Failure)
         {
            MessengerInstance.Send(new NotificationMessage<ActionResultType>(ActionResultType.Failure, result.Message), "OptionsDialogToken");
            settingsSavingSuccessful = false;
         }
         else
         {
            settingsSavingSuccessful = true;
         }

      }

      private void SaveCommandExecute(Window window)
      {
         MessengerInstance.Send(new ProgramNotification<SystemNotification>(SystemNotification.SaveSettings), $"{nameof(GeneralSettingsViewModel)}Token");
         // The general page gets its save first, so its values are stored even when proxy
         // validation then fails.
         MessengerInstance.Send(new ProgramNotification<SystemNotification>(SystemNotification.SaveSettings, ProxyCallback), $"{nameof(ProxySettingsViewModel)}Token");
         MessengerInstance.Send(new ProgramNotification<SystemNotification>(SystemNotification.SaveSettings), $"{nameof(ClearDataViewModel)}Token");

         if (settingsSavingSuccessful)
         {
            window?.Close();
         }
      }
   }
}
