/*
 * Event data for a clipboard change: the format that changed and its data, kept as an untyped
 * object.
 */
using LanleVia.Click2CAD.DataTypes.Enums;
using System;

namespace LanleVia.Click2CAD.DataTypes
{
    public class ClipboardChangedEventArgs : EventArgs
    {
        public ClipboardChangedEventArgs(ClipboardFormat format, object data)
        {
            Format = format;
            Data = data;
        }

        public object Data { get; }
        
        public ClipboardFormat Format { get; }
    }
}
