using System.Xml.Serialization;

namespace LanleVia.UpdateService.Xml
{
    [XmlType(AnonymousType = true)]
    public class Change
    {
        /// <summary>
        /// All four fields are free text elements; severity and type are not restricted to any set
        /// of values here.
        /// </summary>
        [XmlElement("description")]
        public string Description { get; set; }

        [XmlElement("severity")]
        public string Severity { get; set; }

        /// <summary>
        /// A null property omits its element on write, and a missing element leaves the property
        /// null on read.
        /// </summary>
        [XmlElement("trackid")]
        public string Trackid { get; set; }

        [XmlElement("type")]
        public string Type { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Change"/> class.
        /// </summary>
        public Change() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Change"/> class.
        /// </summary>
        public Change(string description, string severity, string trackid, string type)
        {
            this.Description = description;
            this.Severity = severity;
            this.Trackid = trackid;
            this.Type = type;
        }
    }
}
