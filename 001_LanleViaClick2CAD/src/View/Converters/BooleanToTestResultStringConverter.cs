/*
 * Turns a boolean test outcome into display text by choosing one of two localized result strings.
 * The converter parameter's text and a space go in front of the result. It only converts one way,
 * so ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using LanleVia.Click2CAD.Localization;

namespace LanleVia.Click2CAD.View.Converters
{
    [ValueConversion(typeof(bool), typeof(string))]
    public class BooleanToTestResultStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var b = (bool)value;
            // The value must be a bool or the cast above throws, and the parameter must be
            // non-null.
            var p = parameter.ToString();
            var s = b ? LocalizationManager.Current.Localize("ProxySettingsView_TestFailed") : LocalizationManager.Current.Localize("ProxySettingsView_TestSuccessful");
            return p + " " + s;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
