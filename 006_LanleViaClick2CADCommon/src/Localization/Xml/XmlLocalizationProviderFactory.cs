/*
 * Enumerates the manifest resources whose names start with the dictionary prefix and turns each
 * XML root into a provider that holds a key-to-text dictionary. Enumeration is lazy, so each
 * resource is parsed only when the caller reaches it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace LanleVia.Click2CAD.Localization.Xml
{
    /// <summary>
    /// Reads the language dictionaries embedded in this assembly: one XML file a language, a
    /// "dictionary" root with its culture and "entry" elements by key.
    /// </summary>
    public class XmlLocalizationProviderFactory : ILocalizationProviderFactory
    {
        private const string ResourcePrefix = "LanleVia.Click2CAD.Localization.Xml.Dictionaries.";

        public IEnumerable<ILocalizationProvider> GetLocalizationProviders()
        {
            var assembly = Assembly.GetExecutingAssembly();
            foreach (var name in assembly.GetManifestResourceNames().Where(n => n.StartsWith(ResourcePrefix)))
            {
                // XDocument.Load reads the whole stream before the yield, so the provider never
                // needs it again; the stream is disposed when iteration resumes.
                using (var stream = assembly.GetManifestResourceStream(name))
                    yield return new XmlLocalizationProvider(XDocument.Load(stream).Root);
            }
        }

        private class XmlLocalizationProvider : ILocalizationProvider
        {
            private readonly Dictionary<string, string> texts;

            public XmlLocalizationProvider(XElement dictionary)
            {
                // A missing culture attribute gives null, and GetCultureInfo then throws; an
                // unknown culture name throws as well.
                this.Culture = CultureInfo.GetCultureInfo((string)dictionary.Attribute("culture"));
                // A missing "default" attribute means false; a value that is not a valid XML
                // boolean throws a FormatException.
                this.IsDefault = (bool?)dictionary.Attribute("default") ?? false;
                // Two entries with the same key throw an ArgumentException, and an entry without a
                // key attribute gives a null key, which also throws.
                this.texts = dictionary.Elements("entry").ToDictionary(e => (string)e.Attribute("key"), e => e.Value);
            }

            public CultureInfo Culture { get; }

            public bool IsDefault { get; }

            public string GetText(string key)
            {
                // A missing key gives null, which lets LocalizationManager fall back to the
                // default language.
                return this.texts.TryGetValue(key, out var text) ? text : null;
            }
        }
    }
}
