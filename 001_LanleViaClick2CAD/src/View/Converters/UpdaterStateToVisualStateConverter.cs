using System;
using System.Globalization;
using System.Windows.Data;
using LanleVia.Click2CAD.DataTypes.Enums;

namespace LanleVia.Click2CAD.View.Converters
{
    /// <summary>
    /// The update dialog's visual state for its state and whether the update can be installed:
    /// an available update is UpdateAvailableInstalled or UpdateAvailablePortable, a changelog
    /// error is Error.
    /// </summary>
    public class UpdaterStateToVisualStateConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(values[0] is UpdaterState state))
            {
                return null;
            }

            switch (state)
            {
                case UpdaterState.UpdateAvailable:
                    return values[1] is bool canInstall && canInstall ? "UpdateAvailableInstalled" : "UpdateAvailablePortable";
                case UpdaterState.ChangelogError:
                    return nameof(UpdaterState.Error);
                default:
                    return state.ToString();
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
