/*
 * Turns a bound pipeline status into a visual-state name string for a one-way WPF binding.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using LanleVia.Click2CAD.DataTypes.Enums;

namespace LanleVia.Click2CAD.View.Converters
{
    /// <summary>
    /// The download balloon's visual state: Downloading while the pipeline downloads, else Default.
    /// </summary>
    [ValueConversion(typeof(PipelineStatus), typeof(string))]
    public class PipelineStatusToBalloonStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The pattern match makes null, values of other types and every status but Downloading
            // give "Default".
            return value is PipelineStatus status && status == PipelineStatus.Downloading ? "Downloading" : "Default";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any two-way binding fails here, because only one-way conversion is supported.
            throw new NotSupportedException();
        }
    }
}
