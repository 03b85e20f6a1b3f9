namespace LanleVia.SharedTypes
{
    /// <summary>
    /// One file of a direct insert: where it comes from (then, once downloaded, where it lies),
    /// what it is and its version.
    /// </summary>
    public class Artifact
    {
        public string SourceUrl { get; set; }

        public ArtifactType FileType { get; set; }

        public string Version { get; set; }
    }
}
