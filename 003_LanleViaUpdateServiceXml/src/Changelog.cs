using System.Xml.Serialization;
using System.Xml.Xsl;

namespace LanleVia.UpdateService.Xml
{
    /// <summary>
    /// Root element is "changelog" with no namespace, so documents carrying a default namespace on
    /// the root will not deserialize into this type.
    /// </summary>
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false, ElementName = "changelog")]
    public class Changelog
    {

        /// <summary>
        /// Serialized as a "data" wrapper holding one "changeset" element per entry; a null array
        /// omits the wrapper entirely.
        /// </summary>
        [XmlArray("data")]
        [XmlArrayItem("changeset", IsNullable = false)]
        public Changeset[] Data { get; set; }

        [XmlArray("metaset")]
        [XmlArrayItem("meta", IsNullable = false)]
        public ChangelogMeta[] Metaset { get; set; }

        /// <summary>
        /// Initializes a new instance of <see cref="Changelog"/> class.
        /// </summary>
        public Changelog() { }

        /// <summary>
        /// Initializes a new instance of <see cref="Changelog"/> class.
        /// </summary>
        public Changelog(ChangelogMeta[] metaset, Changeset[] data)
        {
            this.Data = data;
            this.Metaset = metaset;
        }
    }
}
