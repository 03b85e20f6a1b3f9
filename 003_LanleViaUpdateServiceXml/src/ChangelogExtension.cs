using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Xsl;

namespace LanleVia.UpdateService.Xml
{
    public static class ChangelogExtension
    {
        /// <summary>
        /// Serializes <see cref="Changelog"/> object to XML string
        /// </summary>
        /// <param name="changelog"><see cref="Changelog"/> object</param>
        /// <returns> Changelog XML</returns>
        public static string ToXml(this Changelog changelog)
        {
            var serializer = new XmlSerializer(typeof(Changelog));
            using (var sw = new StringWriter())
            {
                serializer.Serialize(sw, changelog);
                return sw.ToString();
            }
        }

        /// <summary>
        /// Serializes <see cref="Changelog"/> object with XSL conversion to HTML string
        /// </summary>
        /// <param name="changelog"><see cref="Changelog"/> object</param>
        /// <returns>Html encoded changelog</returns>
        public static string ToHtml(this Changelog changelog)
        {
            var xml = changelog.ToXml();
            var xslt = LoadXslt();
            return TransformXmlToHtml(xml, xslt);
        }



        /// <summary>
        /// The resource name is the namespace plus the configured file name, for example
        /// "LanleVia.UpdateService.Xml.Resources.Changelog.xslt"; renaming the namespace or moving
        /// the file changes it.
        /// </summary>
        private static string LoadXslt()
        {
            var assembly = Assembly.GetExecutingAssembly();

            // Load XSL file
            var xsltName = typeof(ChangelogExtension).Namespace + "."
                + Properties.Settings.Default.XsltResourceName;

            // GetManifestResourceStream returns null when no resource matches the name, so the
            // StreamReader constructor then throws.
            using (var stream = assembly.GetManifestResourceStream(xsltName))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// The stylesheet is compiled on every call; callers rendering many changelogs pay that
        /// cost each time.
        /// </summary>
        private static string TransformXmlToHtml(string xml, string xslt)
        {
            // Load the XslCompiledTransform.
            var xsl = new XslCompiledTransform();
            using (var xr = XmlReader.Create(new StringReader(xslt)))
                xsl.Load(xr);

            // Transform the file.
            var sw = new StringWriter();
            // The XML is reparsed from the serialized string rather than transformed from the
            // object, so output reflects exactly what ToXml produces.
            using (var xr = XmlReader.Create(new StringReader(xml)))
                xsl.Transform(xr, null, sw);
            return sw.ToString();
        }
    }
}
