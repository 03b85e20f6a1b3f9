/*
 * Loads the update-downloading view's XAML content and adds no logic of its own.
 */
using System.Windows.Controls;

namespace LanleVia.Click2CAD.View
{
    /// <summary>
    /// Interaction logic for UpdateDownloadingView.xaml
    /// </summary>
    public partial class UpdateDownloadingView : UserControl
    {
        public UpdateDownloadingView()
        {
            this.InitializeComponent();
        }
    }
}
