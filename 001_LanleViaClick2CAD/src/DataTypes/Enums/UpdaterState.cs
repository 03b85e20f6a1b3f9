/*
 * States of an update check and download, with a separate changelog error.
 */
namespace LanleVia.Click2CAD.DataTypes.Enums
{
    public enum UpdaterState
    {
        Checking,
        NoUpdate,
        UpdateAvailable,
        Downloading,
        Error,
        ChangelogError
    }
}
