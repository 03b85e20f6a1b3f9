/*
 * The kinds of file that an Artifact's FileType can name.
 */
namespace LanleVia.SharedTypes
{
    public enum ArtifactType
    {
        SettingsFile,
        CadFile,
        AttributeFile,
        DriverFile,
        DriverHelperFile,
        ExecutableFile,
        LocalesFile
    }
}
