/*
 * Stages a pipeline run passes through, plus an error state.
 */
namespace LanleVia.Click2CAD.DataTypes.Enums
{
    public enum PipelineStatus
    {
        Ready,
        Preparing,
        Downloading,
        Unpacking,
        Error
    }
}
