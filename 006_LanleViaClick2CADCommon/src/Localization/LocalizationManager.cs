using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace LanleVia.Click2CAD.Localization
{
    /// <summary>
    /// Gives the texts of the current language, falling back to the default language.
    /// </summary>
    public class LocalizationManager : ILocalizationManager
    {
        private ILocalizationProvider[] providers = new ILocalizationProvider[0];

        public static LocalizationManager Current { get; } = new LocalizationManager();

        public IEnumerable<CultureInfo> Languages => this.providers.Select(p => p.Culture);

        public CultureInfo DefaultLanguage => this.DefaultProvider?.Culture;

        public CultureInfo CurrentLanguage { get; set; }

        private ILocalizationProvider DefaultProvider => this.providers.FirstOrDefault(p => p.IsDefault) ?? this.providers.FirstOrDefault();

        public static void SetLocalizationProviders(ILocalizationProvider[] providers)
        {
            Current.providers = providers;
        }

        public bool IsSupported(CultureInfo culture)
        {
            return this.providers.Any(p => p.Culture.Equals(culture));
        }

        /// <summary>
        /// The text of the key in the current language, else in the default language, formatted
        /// with the arguments; null when neither has it.
        /// </summary>
        public string Localize(string key, params object[] args)
        {
            var text = this.providers.FirstOrDefault(p => p.Culture.Equals(this.CurrentLanguage))?.GetText(key)
                ?? this.DefaultProvider?.GetText(key);

            return text == null || args.Length == 0 ? text : string.Format(text, args);
        }
    }
}
