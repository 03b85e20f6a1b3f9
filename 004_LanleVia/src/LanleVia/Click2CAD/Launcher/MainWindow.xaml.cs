/*
 * Code-behind for the launcher window, wiring cleanup on close and application shutdown on cancel.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using LanleVia.Click2CAD.Launcher.ViewModel;
using LanleVia.Click2CAD.View;

namespace LanleVia.Click2CAD.Launcher
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : SingleInstanceWindow
  {
    public MainWindow()
    {
      InitializeComponent();

      // Calls ViewModelLocator.Cleanup when the window starts closing.
      Closing += (s, e) => ViewModelLocator.Cleanup();
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
      Application.Current.Shutdown();
    }

    private void StartButton_Click(object sender, RoutedEventArgs e)
    {
     
    }
  }
}
