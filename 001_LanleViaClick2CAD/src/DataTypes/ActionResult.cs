/*
 * Immutable result of an action: a result type plus an optional message, which is null unless
 * given.
 */
using LanleVia.Click2CAD.DataTypes.Enums;

namespace LanleVia.Click2CAD.DataTypes
{
    public class ActionResult
    {
        public ActionResult(ActionResultType type, string message = null)
        {
            Message = message;
            Type = type;
        }

        public string Message { get; }

        public ActionResultType Type { get; }
    }
}
