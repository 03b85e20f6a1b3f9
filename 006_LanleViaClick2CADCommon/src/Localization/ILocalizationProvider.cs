using System.Globalization;

namespace LanleVia.Click2CAD.Localization
{
    /// <summary>
    /// The texts of one language.
    /// </summary>
    public interface ILocalizationProvider
    {
        CultureInfo Culture { get; }

        /// <summary>
        /// Whether this is the language used when another lacks a text.
        /// </summary>
        bool IsDefault { get; }

        /// <summary>
        /// The text of the key, or null when this language lacks it.
        /// </summary>
        string GetText(string key);
    }
}
