/*
 * Two outcomes an action can report, success or failure.
 */
namespace LanleVia.Click2CAD.DataTypes.Enums
{
    public enum ActionResultType
    {
        Success,
        Failure
    }
}
