// Stand-in for the Hardcodet.NotifyIcon.Wpf tray icon control (package not served here). The tray
// itself belongs to the Windows shell and is not rebuilt: this control keeps the members and routed
// events the program uses, shows balloons as popups at the mouse, and raises the tray events when
// a balloon is clicked.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

[assembly: XmlnsDefinition("http://www.hardcodet.net/taskbar", "Hardcodet.Wpf.TaskbarNotification")]

namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon
    {
        None,
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// Hardcodet's control puts an icon in the Windows notification area; this element puts nothing
    /// there, so ToolTipText and IconSource only store values and TrayMouseDoubleClick is never
    /// raised here.
    /// </summary>
    public class TaskbarIcon : FrameworkElement
    {
        public static readonly DependencyProperty ToolTipTextProperty =
            DependencyProperty.Register(nameof(ToolTipText), typeof(string), typeof(TaskbarIcon), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty IconSourceProperty =
            DependencyProperty.Register(nameof(IconSource), typeof(ImageSource), typeof(TaskbarIcon), new PropertyMetadata(null));

        public static readonly DependencyProperty ParentTaskbarIconProperty =
            DependencyProperty.RegisterAttached("ParentTaskbarIcon", typeof(TaskbarIcon), typeof(TaskbarIcon), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly RoutedEvent TrayBalloonTipClickedEvent =
            EventManager.RegisterRoutedEvent(nameof(TrayBalloonTipClicked), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        public static readonly RoutedEvent TrayMouseDoubleClickEvent =
            EventManager.RegisterRoutedEvent(nameof(TrayMouseDoubleClick), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        public static readonly RoutedEvent BalloonShowingEvent =
            EventManager.RegisterRoutedEvent("BalloonShowing", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        public static readonly RoutedEvent BalloonClosingEvent =
            EventManager.RegisterRoutedEvent("BalloonClosing", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        private readonly Popup balloonPopup = new Popup { Placement = PlacementMode.Mouse, AllowsTransparency = true, StaysOpen = true };

        private readonly DispatcherTimer balloonCloseTimer = new DispatcherTimer();

        public TaskbarIcon()
        {
            this.balloonCloseTimer.Tick += (sender, args) => this.CloseBalloon();
        }

        public event RoutedEventHandler TrayBalloonTipClicked
        {
            add => this.AddHandler(TrayBalloonTipClickedEvent, value);
            remove => this.RemoveHandler(TrayBalloonTipClickedEvent, value);
        }

        public event RoutedEventHandler TrayMouseDoubleClick
        {
            add => this.AddHandler(TrayMouseDoubleClickEvent, value);
            remove => this.RemoveHandler(TrayMouseDoubleClickEvent, value);
        }

        public string ToolTipText
        {
            get => (string)this.GetValue(ToolTipTextProperty);
            set => this.SetValue(ToolTipTextProperty, value);
        }

        /// <summary>
        /// The image the shell's tray shows for the icon.
        /// </summary>
        public ImageSource IconSource
        {
            get => (ImageSource)this.GetValue(IconSourceProperty);
            set => this.SetValue(IconSourceProperty, value);
        }

        public static void AddBalloonClosingHandler(DependencyObject element, RoutedEventHandler handler)
        {
            (element as UIElement)?.AddHandler(BalloonClosingEvent, handler);
        }

        public static TaskbarIcon GetParentTaskbarIcon(DependencyObject d)
        {
            return (TaskbarIcon)d.GetValue(ParentTaskbarIconProperty);
        }

        /// <summary>
        /// Hardcodet places a custom balloon next to the tray; this popup opens at the mouse
        /// pointer.
        /// </summary>
        public void ShowCustomBalloon(UIElement balloon, PopupAnimation animation, int? timeout)
        {
            this.CloseBalloon();
            balloon.SetValue(ParentTaskbarIconProperty, this);
            this.balloonPopup.PopupAnimation = animation;
            this.balloonPopup.Child = balloon;
            this.balloonPopup.IsOpen = true;
            balloon.RaiseEvent(new RoutedEventArgs(BalloonShowingEvent, balloon));

            if (timeout.HasValue)
            {
                this.balloonCloseTimer.Interval = TimeSpan.FromMilliseconds(timeout.Value);
                this.balloonCloseTimer.Start();
            }
        }

        public void ResetBalloonCloseTimer()
        {
            if (this.balloonCloseTimer.IsEnabled)
            {
                this.balloonCloseTimer.Stop();
                this.balloonCloseTimer.Start();
            }
        }

        /// <summary>
        /// Raises BalloonClosing on the balloon; a handler that marks it handled closes the popup
        /// itself later.
        /// </summary>
        public void CloseBalloon()
        {
            this.balloonCloseTimer.Stop();
            if (!(this.balloonPopup.Child is UIElement balloon))
                return;

            var closing = new RoutedEventArgs(BalloonClosingEvent, balloon);
            balloon.RaiseEvent(closing);
            if (!closing.Handled)
            {
                this.balloonPopup.IsOpen = false;
                this.balloonPopup.Child = null;
            }
        }

        /// <summary>
        /// Shows the text in a balloon; clicking it raises TrayBalloonTipClicked.
        /// </summary>
        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            // Hardcodet shows a balloon drawn by the shell, with symbol as its icon; here symbol
            // is ignored, a plain WPF border is shown instead, and it closes after a fixed 10
            // seconds.
            var tip = new Border
            {
                Background = SystemColors.InfoBrush,
                BorderBrush = SystemColors.ActiveBorderBrush,
                BorderThickness = new Thickness(1),
                Padding = new Thickness(8),
                Child = new TextBlock { Text = title + Environment.NewLine + message }
            };
            tip.MouseLeftButtonUp += (sender, args) =>
            {
                this.CloseBalloon();
                this.RaiseEvent(new RoutedEventArgs(TrayBalloonTipClickedEvent, this));
            };
            this.ShowCustomBalloon(tip, PopupAnimation.Fade, 10000);
        }
    }
}
