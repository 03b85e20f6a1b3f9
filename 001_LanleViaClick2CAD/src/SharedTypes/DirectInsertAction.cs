using Newtonsoft.Json;

namespace LanleVia.SharedTypes
{
    /// <summary>
    /// A direct insert token: a JSON object naming the artifacts to download and how the CAD
    /// program inserts them, signed by its "Signature".
    /// </summary>
    public class DirectInsertAction
    {
        [JsonProperty(Required = Required.Always)]
        public string UniqueId { get; set; }

        [JsonProperty(Required = Required.Always)]
        public Artifact[] Artifacts { get; set; }

        public string CallbackUrl { get; set; }

        public string CultureId { get; set; }

        public string UsageId { get; set; }

        public string SectionId { get; set; }

        public string Signature { get; set; }

        /// <summary>
        /// Reads a token; text that is not such a JSON object throws.
        /// </summary>
        public static DirectInsertAction Parse(string json)
        {
            return JsonConvert.DeserializeObject<DirectInsertAction>(json) ?? throw new JsonSerializationException("The token is empty.");
        }
    }
}
