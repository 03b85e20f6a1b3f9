/*
 * Produces the language providers, such as those handed to
 * LocalizationManager.SetLocalizationProviders.
 */
using System.Collections.Generic;

namespace LanleVia.Click2CAD.Localization
{
    public interface ILocalizationProviderFactory
    {
        IEnumerable<ILocalizationProvider> GetLocalizationProviders();
    }
}
