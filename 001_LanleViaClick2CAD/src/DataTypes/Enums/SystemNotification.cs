/*
 * Notifications asking for settings to be saved or discarded.
 */
namespace LanleVia.Click2CAD.DataTypes.Enums
{
    public enum SystemNotification
    {
        SaveSettings,
        CancelSettings
    }
}
