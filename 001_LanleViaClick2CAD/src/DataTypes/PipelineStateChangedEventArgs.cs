/*
 * Event data for a change in pipeline state. The static factories cover five states. Only
 * Downloading carries file info and a progress value. Error carries the exception, and Preparing,
 * Ready and Unpacking carry nothing. In every state except Downloading, FileInfo is null and
 * Progress is 0, so handlers should read FileInfo only for Downloading.
 */
using System;
using LanleVia.Click2CAD.DataTypes.Enums;
using LanleVia.SharedTypes.Annotations;

namespace LanleVia.Click2CAD.DataTypes
{
    public class PipelineStateChangedEventArgs : EventArgs
    {
        public PipelineStateChangedEventArgs(PipelineStatus status, FileDownloadInfo fileInfo, int progress,
            Exception exception = null)
        {
            Status = status;
            FileInfo = fileInfo;
            Progress = progress;
            Exception = exception;
        }

        public Exception Exception { get; }

        [CanBeNull]
        public FileDownloadInfo FileInfo { get; }

        public int Progress { get; }

        public PipelineStatus Status { get; }

        /// <summary>
        /// Progress is passed through unchanged; no range is enforced here.
        /// </summary>
        public static PipelineStateChangedEventArgs Downloading(FileDownloadInfo fileInfo, int progress) =>
            new PipelineStateChangedEventArgs(PipelineStatus.Downloading, fileInfo, progress);

        public static PipelineStateChangedEventArgs Error(Exception exception) =>
            new PipelineStateChangedEventArgs(PipelineStatus.Error, null, 0, exception);

        public static PipelineStateChangedEventArgs Preparing() =>
            new PipelineStateChangedEventArgs(PipelineStatus.Preparing, null, 0);

        public static PipelineStateChangedEventArgs Ready() =>
            new PipelineStateChangedEventArgs(PipelineStatus.Ready, null, 0);

        public static PipelineStateChangedEventArgs Unpacking() =>
            new PipelineStateChangedEventArgs(PipelineStatus.Unpacking, null, 0);
    }
}
