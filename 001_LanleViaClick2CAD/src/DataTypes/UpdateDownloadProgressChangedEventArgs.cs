/*
 * Event data that reports how far an update download has progressed.
 */
using System;

namespace LanleVia.Click2CAD.DataTypes
{
    public class UpdateDownloadProgressChangedEventArgs : EventArgs
    {
        public UpdateDownloadProgressChangedEventArgs(int progress)
        {
            Progress = progress;
        }

        public int Progress { get; }
    }
}
