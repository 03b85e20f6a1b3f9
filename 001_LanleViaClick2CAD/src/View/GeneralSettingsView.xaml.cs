using System.Windows.Controls;

namespace LanleVia.Click2CAD.View
{
    /// <summary>
    /// Interaction logic for GeneralSettingsView.xaml
    /// </summary>
    public partial class GeneralSettingsView : UserControl
    {
        /// <summary>
        /// This view is empty. It is hosted in the General tab of the options dialog.
        /// </summary>
        public GeneralSettingsView()
        {
            this.InitializeComponent();
        }
    }
}
