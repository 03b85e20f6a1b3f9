/*
 * Base for option pages that save or cancel their settings when a system notification arrives
 * through the messenger under the page's token. Subclasses supply the actual save and cancel
 * logic.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.DataTypes.Enums;

namespace LanleVia.Click2CAD.ViewModel.OptionsDialog
{
	public abstract class SettingsViewModelBase : ViewModelBase, ISettingsViewModel
	{
		protected SettingsViewModelBase(string messageToken)
		{
			// This overload registers on the shared default messenger; the other overload uses the
			// injected messenger, which also lets tests supply their own.
			Messenger.Default.Register<ProgramNotification<SystemNotification>>(this, messageToken, OnNotificationReceived);
		}

		protected SettingsViewModelBase(IMessenger messenger, string messageToken) : base(messenger)
		{
			messenger.Register<ProgramNotification<SystemNotification>>(this, messageToken, OnNotificationReceived);
		}

		public abstract void CancelSettings();
		public abstract void SaveSettings();

		protected virtual void OnNotificationReceived(ProgramNotification<SystemNotification> notification)
		{
			// The two checks are independent ifs, but a single notification holds only one value,
			// so at most one handler runs.
			if (notification.Content == SystemNotification.SaveSettings)
			{
				SaveSettings();
			}

			if (notification.Content == SystemNotification.CancelSettings)
			{
				CancelSettings();
			}
		}
	}
}
