using System.Xml.Serialization;

namespace LanleVia.UpdateService.Xml
{
    [XmlType(AnonymousType = true)]
    public class ChangelogMeta
    {
        /// <summary>
        /// Attribute text must match an enum member name exactly, including underscores and case;
        /// unknown names make deserialization fail.
        /// </summary>
        [XmlAttribute("name")]
        public ChangelogMetaName Name { get; set; }

        /// <summary>
        /// Element content becomes the value; a meta element with no text yields null or empty
        /// depending on the serializer.
        /// </summary>
        [XmlText()]
        public string Value { get; set; }

        /// <summary>
        /// Initializes a new instance of <see cref="ChangelogMeta"/> class.
        /// </summary>
        public ChangelogMeta() { }

        /// <summary>
        /// Initializes a new instance of <see cref="ChangelogMeta"/> class.
        /// </summary>
        public ChangelogMeta(ChangelogMetaName name, string value)
        {
            this.Name = name;
            this.Value = value;
        }
    }
}
