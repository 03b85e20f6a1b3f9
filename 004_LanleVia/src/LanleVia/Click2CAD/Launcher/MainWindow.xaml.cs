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
  public class MainWindow : SingleInstanceWindow, IComponentConnector
  {
    internal RadioButton InstallRadioButton;
    internal RadioButton RunRadioButton;
    private bool _contentLoaded;

    public MainWindow()
    {
      InitializeComponent();

      Closing += (s, e) => ViewModelLocator.Cleanup();
    }

    #region Generated

    /// <summary>
    /// InitializeComponent
    /// </summary>
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public void InitializeComponent() {
      if (_contentLoaded) {
          return;
      }
      _contentLoaded = true;
      System.Uri resourceLocater = new System.Uri("/IxsaTix;component/mainwindow.xaml", System.UriKind.Relative);
      
      
      Application.LoadComponent(this, resourceLocater);
    }

    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    void IComponentConnector.Connect(int connectionId, object target)
    {
      switch (connectionId)
      {
        case 1:
          InstallRadioButton = (RadioButton)target;
          break;
        case 2:
          RunRadioButton = (RadioButton)target;
          break;
        case 3:
          ((Button)target).Click += CancelButton_Click;
          break;
        case 4:
          ((Button)target).Click += StartButton_Click;
          break;
        default:
          _contentLoaded = true;
          break;
      }
    }
    #endregion

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
      Application.Current.Shutdown();
    }

    private void StartButton_Click(object sender, RoutedEventArgs e)
    {
     
    }
  }
}
