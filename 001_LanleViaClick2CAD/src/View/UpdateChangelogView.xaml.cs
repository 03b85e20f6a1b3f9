using System.Windows.Controls;

namespace LanleVia.Click2CAD.View
{
    /// <summary>
    /// Interaction logic for UpdateChangeLogView.xaml
    /// </summary>
    public partial class UpdateChangelogView : UserControl
    {
        /// <summary>
        /// It shares the update dialog's first row with the downloading and error views.
        /// </summary>
        public UpdateChangelogView()
        {
            this.InitializeComponent();
        }
    }
}
