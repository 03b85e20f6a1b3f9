/*
 * Reads changelog XML from a file path or a string into a Changelog object graph via
 * XmlSerializer, returning null instead of an object for empty input.
 */
using System.IO;
using System.Xml.Serialization;

namespace LanleVia.UpdateService.Xml
{
    /// <summary>
    /// Provides methods to read changelog xml
    /// </summary>
    public static class ChangelogParser
    {
        public static Changelog FromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;

            var serializer = new XmlSerializer(typeof(Changelog));
            // A missing file already returned null above, but malformed XML in an existing file
            // still throws from here.
            using (var sr = new StreamReader(path))
                return (Changelog)serializer.Deserialize(sr);

        }

        public static Changelog FromText(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;

            var serializer = new XmlSerializer(typeof(Changelog));
            using (var sr = new StringReader(text))
            {
                try
                {
                    return (Changelog)serializer.Deserialize(sr);
                }
                catch
                {
                    // Any deserialization error, such as malformed XML or an unrecognised meta
                    // name, becomes null.
                    return null;
                }
            }

        }
    }
}
