/*
 * Declares the general options as read-write properties, with the display language as a
 * CultureInfo; change notification and saving come from ISettings.
 */
using System.Globalization;

namespace LanleVia.Click2CAD.Settings
{
    public interface IGeneralSettings : ISettings
    {
        bool IsAlwaysOnTopEnabled { get; set; }

        bool IsAutomaticStartEnabled { get; set; }

        bool IsAutomaticUpdateEnabled { get; set; }

        bool IsSystrayMinimalizationEnabled { get; set; }

        CultureInfo Language { get; set; }
    }
}
