/*
 * Hosts the options dialog and reacts to view-model messages sent through the MVVM Light
 * messenger. Action results appear as message boxes, and connection test results open a modal
 * child dialog. Busy-state messages disable the window until a ready message arrives. Action and
 * test messages only arrive with the "OptionsDialogToken" token, while busy-state messages are
 * received without one. On closing, all three handlers are unregistered, a leftover busy state is
 * cleared, and any close not started by an action button runs the view model's cancel command.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.DataTypes.Enums;
using LanleVia.Click2CAD.ViewModel;
using LanleVia.Click2CAD.ViewModel.OptionsDialog;
using GalaSoft.MvvmLight.Messaging;
using LanleVia.Click2CAD.Localization;

namespace LanleVia.Click2CAD.View
{
    /// <summary>
    /// Interaction logic for OptionsDialog.xaml
    /// </summary>
    public partial class OptionsDialog
    {
        /// <summary>
        /// Set by an action button click before the window closes, and read in the closing handler
        /// to tell such a close apart from a cancel.
        /// </summary>
        private bool closedByActionButton;

        public OptionsDialog()
        {
            this.InitializeComponent();

            Messenger.Default.Register<NotificationMessage<ActionResultType>>(this, "OptionsDialogToken", this.OnActionResultTypeNotificationReceived);
            Messenger.Default.Register<GenericMessage<ConnectionTestDialogViewModel>>(this, "OptionsDialogToken", this.OnConnectionTestResultReceived);
            Messenger.Default.Register<NotificationMessage<BusyState>>(this, this.OnBusyStateNotificationReceived);
        }

        private void OnConnectionTestResultReceived(GenericMessage<ConnectionTestDialogViewModel> notification)
        {
            // The received view model becomes the child dialog's data context. ShowDialog blocks
            // here until that dialog closes.
            var connectionTestDialog = new ConnectionTestDialog
                                           {
                                               DataContext = notification.Content,
                                               Owner = this
                                           };
            connectionTestDialog.ShowDialog();
        }

        /// <summary>
        /// Listens for ActionResultnotifications
        /// </summary>
        /// <param name="notification"></param>
        private void OnActionResultTypeNotificationReceived(NotificationMessage<ActionResultType> notification)
        {
            // Only Success gets the information icon, and every other result gets the error icon.
            MessageBoxImage icon = notification.Content == ActionResultType.Success
                                       ? MessageBoxImage.Information
                                       : MessageBoxImage.Error;
           
            // Uses the main window's title as the caption, so Application.Current.MainWindow must
            // be set.
            MessageBox.Show(notification.Notification, Application.Current.MainWindow.Title, MessageBoxButton.OK, icon);
        }

        /// <summary>
        /// Listens for BusyState Notifications.
        /// </summary>
        /// <param name="notification">The notification.</param>
        private void OnBusyStateNotificationReceived(NotificationMessage<BusyState> notification)
        {
            this.SetBusyState(notification.Content);
        }

        /// <summary>
        /// Busy and Ready are paired with MouseHelper's busy flag. Any other state value leaves the
        /// window unchanged.
        /// </summary>
        private void SetBusyState(BusyState state)
        {
            if (state == BusyState.Busy)
            {
                MouseHelper.SetBusyState(true);
                this.IsEnabled = false;
            }

            if (state == BusyState.Ready)
            {
                MouseHelper.SetBusyState(false);
                this.IsEnabled = true;
            }
        }

        private void OptionsDialog_OnClosing(object sender, CancelEventArgs e)
        {
            // Unregistering here stops later messages from reaching a closed window.
            Messenger.Default.Unregister<NotificationMessage<ActionResultType>>(this, "OptionsDialogToken", this.OnActionResultTypeNotificationReceived);
            Messenger.Default.Unregister<GenericMessage<ConnectionTestDialogViewModel>>(this, "OptionsDialogToken", this.OnConnectionTestResultReceived);
            Messenger.Default.Unregister<NotificationMessage<BusyState>>(this, this.OnBusyStateNotificationReceived);

            //if the Dialog is still disabled due to busystate
            if (!this.IsEnabled)
            {
                // A close during a busy period would otherwise leave MouseHelper's busy flag set
                // after the window is gone.
                this.SetBusyState(BusyState.Ready);
            }

            // A title-bar close or Escape is treated as a cancel so the view model can discard
            // pending changes.
            if (!this.closedByActionButton)
            {
                (this.DataContext as OptionsDialogViewModel)?.CancelCommand.Execute(null);
            }
        }

        private void ActionButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.closedByActionButton = true;
        }
    }
}
