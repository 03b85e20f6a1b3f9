using System.Xml.Serialization;

namespace LanleVia.UpdateService.Xml
{
    [XmlType(AnonymousType = true)]
    public class ChangesetMeta
    {
        /// <summary>
        /// The name attribute is bound to the enum by member name, so "download_url" in XML maps to
        /// the member of that name and any other name fails.
        /// </summary>
        [XmlAttribute("name")]
        public ChangesetMetaName Name { get; set; }

        /// <summary>
        /// The value is stored as plain text; dates and URLs are not validated or converted here.
        /// </summary>
        [XmlText()]
        public string Value { get; set; }

        /// <summary>
        /// Initializes a new instance of <see cref="ChangesetMeta"/> class.
        /// </summary>
        public ChangesetMeta() { }

        /// <summary>
        /// Initializes a new instance of <see cref="ChangesetMeta"/> class.
        /// </summary>
        public ChangesetMeta(ChangesetMetaName name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

    }
}
