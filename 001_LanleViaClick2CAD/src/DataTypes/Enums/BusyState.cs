/*
 * Whether the program is ready for new work or busy.
 */
namespace LanleVia.Click2CAD.DataTypes.Enums
{
    public enum BusyState
    {
        Ready,
        Busy
    }
}
