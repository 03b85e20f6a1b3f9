/*
 * An attached property whose change callback calls VisualStateManager.GoToElementState with the
 * new value's ToString, so binding it to a state name switches the element's state with
 * transitions played.
 */
using System.Windows;

namespace LanleVia.Click2CAD.View
{
    /// <summary>
    /// Moves the element that holds visual states into the state named by the bound value.
    /// </summary>
    public static class VisualStates
    {
        public static readonly DependencyProperty StateProperty = DependencyProperty.RegisterAttached(
            "State", typeof(object), typeof(VisualStates), new PropertyMetadata(null, OnStateChanged));

        public static object GetState(DependencyObject element) => element.GetValue(StateProperty);

        public static void SetState(DependencyObject element, object value) => element.SetValue(StateProperty, value);

        private static void OnStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null value or a target that is not a FrameworkElement leaves the current state; an
            // unknown name makes GoToElementState return false without effect.
            if (d is FrameworkElement element && e.NewValue != null)
            {
                VisualStateManager.GoToElementState(element, e.NewValue.ToString(), true);
            }
        }
    }
}
