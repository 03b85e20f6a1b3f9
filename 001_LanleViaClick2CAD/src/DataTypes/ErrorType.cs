/*
 * Separates an artifact that was not found from every other error.
 */
namespace LanleVia.Click2CAD.DataTypes
{
    public enum ErrorType
    {
        ArtifactNotFound,
        Other
    }
}
