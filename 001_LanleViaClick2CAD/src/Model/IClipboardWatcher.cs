/*
 * Raises ClipboardChanged with the new clipboard data when the clipboard changes.
 */
using System;
using LanleVia.Click2CAD.DataTypes;

namespace LanleVia.Click2CAD.Model
{
    public interface IClipboardWatcher
    {
        event EventHandler<ClipboardChangedEventArgs> ClipboardChanged;
    }
}
