using System.Xml.Serialization;

namespace LanleVia.UpdateService.Xml
{
    [XmlType(AnonymousType = true)]
    public class Changeset
    {

        /// <summary>
        /// Each changeset lists its entries under a "changes" wrapper, one "change" element each.
        /// </summary>
        [XmlArray("changes")]
        [XmlArrayItem("change", IsNullable = false)]
        public Change[] Changes { get; set; }

        [XmlArray("metaset")]
        [XmlArrayItem("meta", IsNullable = false)]
        public ChangesetMeta[] Metaset { get; set; }

        /// <summary>
        /// Initializes a new instance of <see cref="Changeset"/> class
        /// </summary>
        public Changeset() { }

        /// <summary>
        /// Initializes a new instance of <see cref="Changeset"/> class
        /// </summary>
        public Changeset(ChangesetMeta[] metaset, Change[] changes)
        {
            this.Changes = changes;
            this.Metaset = metaset;
        }
    }
}
