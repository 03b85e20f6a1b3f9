/*
 * Shows a modal login dialog on the WPF UI thread, filled in with the target server's host and
 * type, and turns what the user entered into an AuthDetails object. The view model is created on
 * the calling thread and shared with the dialog, so its fields can still be read after the
 * dispatcher call returns. Any result other than a confirmed dialog gives null.
 */
using System;
using System.Windows;
using LanleVia.Click2CAD.Localization;
using LanleVia.Click2CAD.View;
using LanleVia.Click2CAD.ViewModel;
using LanleVia.Click2CAD.DataTypes.Enums;

namespace LanleVia.Click2CAD.Model.Authentication
{
    public class LoginDialogAuthDetailsProvider: IAuthDetailsProvider
    {
        #region Fields
        
        private readonly ILocalizationManager localizationManager;
        
        #endregion

        #region Constructors

        public LoginDialogAuthDetailsProvider(ILocalizationManager localizationManager)
        {
            this.localizationManager = localizationManager;
        }
        
        #endregion

        #region Methods

        public AuthDetails GetAuthenticationDetails(Uri uri, ServerType serverType)
        {
            bool? dialogResult = null;
            var viewModel = new LoginDialogViewModel(localizationManager)
            {
                ServerAddress = uri.Host,
                ServerType = serverType
            };
            // Dispatcher.Invoke blocks the caller until the delegate finishes, so ShowDialog has
            // returned and dialogResult is set before the check below reads it.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                var activeWindow = Application.Current.MainWindow;
                activeWindow?.Activate();
                var dialog = new LoginDialog
                {
                    DataContext = viewModel, 
                    Owner = Application.Current.MainWindow,
                    Topmost = true
                };
                
                dialog.Activate();
                dialogResult = dialog.ShowDialog();
            });

            // ShowDialog returns a nullable bool, and only an explicit true yields credentials.
            // Both false and null give a null result.
            return dialogResult == true
                ? new AuthDetails(viewModel.UserName, viewModel.Password, viewModel.RememberMe)
                : null;
        }

        #endregion
    }
}
