/*
 * Provides the code-behind for the connection test dialog. It makes three result list views act as
 * one selection, so picking a row in one clears the other two and passes the picked test to the
 * dialog's view model. It also saves and restores the details row height when the splitter is
 * hidden and shown again.
 */
using System.Windows;
using System.Windows.Controls;
using LanleVia.Click2CAD.ViewModel.OptionsDialog;

namespace LanleVia.Click2CAD.View
{
    /// <summary>
    /// Interaction logic for ConnectionTestDialog.xaml
    /// </summary>
    public partial class ConnectionTestDialog
    {
        /// <summary>
        /// Stays zero until the splitter is first hidden, so a show event before any hide leaves
        /// the row as it is.
        /// </summary>
        private double oldHeight;
        public ConnectionTestDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void gridSplitter_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the splitter is hidden, the row's current pixel height is kept and the row
            // collapses to fit its content. Showing the splitter again restores that height, for
            // example 180.
            if ((bool)e.NewValue == false)
            {
                this.oldHeight = this.DetailsGridRow.ActualHeight;
                this.DetailsGridRow.Height = GridLength.Auto;
            }
            else
            {
                if (this.oldHeight > 0)
                {
                    this.DetailsGridRow.Height = new GridLength(this.oldHeight);
                }
            }
        }

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the other views below makes each of them raise this event with only removed
            // items, and this early return stops those calls before the AddedItems[0] read further
            // down.
            if (e.RemovedItems.Count > 0 && e.AddedItems.Count == 0)
            {
                // Ignore if we're just losing selection because someone
                // clicked on another listview abd that selected somthin
                return;
            }

            // Set all the others to SelectedIndex = -1
            ListView[] lv =
                {
                    this.RunningListView,
                    this.FailedListView,
                    this.PassedListView
                };
            foreach (ListView view in lv)
                {
                    // The view that raised the event keeps its new selection.
                    if (view == e.Source)
                    {
                        continue;
                    }

                    view.SelectedIndex = -1;
                }

            ((ConnectionTestDialogViewModel)this.DataContext).Selected = e.AddedItems[0] as ConnectionTestViewModel;
        }
    }
}
