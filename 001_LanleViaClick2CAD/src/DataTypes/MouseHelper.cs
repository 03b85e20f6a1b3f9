/*
 * Switches the mouse cursor to the wait cursor while work is busy and restores the cursor that was
 * set before.
 */
using System.Windows.Input;

namespace LanleVia.Click2CAD.DataTypes
{
    public static class MouseHelper
    {
        private static Cursor previousCursor;

        public static void SetBusyState(bool busy)
        {
            if (busy)
            {
                // Saving is skipped when Wait is already set, so repeated busy calls keep the
                // first saved cursor; a single call with false restores it.
                if (Mouse.OverrideCursor != Cursors.Wait)
                {
                    previousCursor = Mouse.OverrideCursor;
                }

                Mouse.OverrideCursor = Cursors.Wait;
            }
            else
            {
                Mouse.OverrideCursor = previousCursor;
                previousCursor = null;
            }
        }
    }
}
