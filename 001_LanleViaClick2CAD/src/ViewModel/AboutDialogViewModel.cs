/*
 * Exposes the product version, read once from IApplicationService at construction, for the About
 * dialog to bind.
 */
using System;
using LanleVia.Click2CAD.Model;
using GalaSoft.MvvmLight;

namespace LanleVia.Click2CAD.ViewModel
{
    public class AboutDialogViewModel : ViewModelBase
    {
        public AboutDialogViewModel(IApplicationService applicationService)
        {
            this.ProductVersion = applicationService.ProductVersion;
        }

        public Version ProductVersion { get; }
    }
}
