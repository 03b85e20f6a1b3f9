using System.Windows.Controls;

namespace LanleVia.Click2CAD.View
{
    /// <summary>
    /// Interaction logic for ClearDataView.xaml
    /// </summary>
    public partial class ClearDataView : UserControl
    {
        /// <summary>
        /// Options page holding a single Clear data button.
        /// </summary>
        public ClearDataView() {
            InitializeComponent();
        }
    }
}
