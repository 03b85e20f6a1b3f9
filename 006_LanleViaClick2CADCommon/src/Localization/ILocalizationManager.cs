/*
 * Lists the available languages, holds the current one and returns texts by key, formatted with
 * optional arguments.
 */
using System.Collections.Generic;
using System.Globalization;

namespace LanleVia.Click2CAD.Localization
{
    public interface ILocalizationManager
    {
        IEnumerable<CultureInfo> Languages { get; }

        CultureInfo CurrentLanguage { get; set; }

        string Localize(string key, params object[] args);
    }
}
