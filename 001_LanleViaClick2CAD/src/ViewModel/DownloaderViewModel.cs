/*
 * Subscribes to IRequestPipeline's PipelineStateChanged and copies each event into bindable
 * properties through MvvmLight's Set, which raises PropertyChanged only when a value changes.
 * CancelCommand forwards to the pipeline's Cancel. After the properties are updated, the status is
 * broadcast on the default Messenger under the "Downloader" token, so receivers need no reference
 * to this view model.
 */
using System.Windows.Input;
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.DataTypes.Enums;
using LanleVia.Click2CAD.Model.DirectInsertServices;
using LanleVia.Click2CAD.Utilities;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;

namespace LanleVia.Click2CAD.ViewModel
{
    /// <summary>
    /// Follows the direct insert pipeline: its status, the file being downloaded and the progress,
    /// or the error that stopped it; each status is also sent as a "Downloader" message.
    /// </summary>
    public class DownloaderViewModel : ViewModelBase
    {
        private const string MessageToken = "Downloader";

        private PipelineStatus status;
        private int progress;
        private string filePath;
        private string fileOrder;
        private string errorMessage;
        private string errorDetails;

        public DownloaderViewModel(IRequestPipeline requestPipeline)
        {
            // Through this lambda, the pipeline's event holds this view model for as long as the
            // pipeline lives.
            requestPipeline.PipelineStateChanged += (sender, e) => this.OnPipelineStateChanged(e);
            this.CancelCommand = new RelayCommand(requestPipeline.Cancel);
        }

        public ICommand CancelCommand { get; }

        public PipelineStatus Status
        {
            get => this.status;
            private set => this.Set(ref this.status, value);
        }

        public int Progress
        {
            get => this.progress;
            private set => this.Set(ref this.progress, value);
        }

        public string FilePath
        {
            get => this.filePath;
            private set => this.Set(ref this.filePath, value);
        }

        /// <summary>
        /// Which file of how many is being downloaded, as "n of count".
        /// </summary>
        public string FileOrder
        {
            get => this.fileOrder;
            private set => this.Set(ref this.fileOrder, value);
        }

        public string ErrorMessage
        {
            get => this.errorMessage;
            private set => this.Set(ref this.errorMessage, value);
        }

        public string ErrorDetails
        {
            get => this.errorDetails;
            private set => this.Set(ref this.errorDetails, value);
        }

        private void OnPipelineStateChanged(PipelineStateChangedEventArgs e)
        {
            this.Status = e.Status;
            this.Progress = e.Progress;
            // A null FileInfo clears both file fields; for example, FileNumber 2 and FileCount 5
            // give "2 of 5".
            this.FilePath = e.FileInfo?.FileName;
            this.FileOrder = e.FileInfo != null ? $"{e.FileInfo.FileNumber} of {e.FileInfo.FileCount}" : null;
            // Statuses other than Error leave both error fields as they are, so they keep the last
            // error's text.
            if (e.Status == PipelineStatus.Error)
            {
                this.ErrorMessage = e.Exception?.InnerMessage();
                // Exception.ToString gives the type, message, stack trace and inner exceptions for
                // the details view.
                this.ErrorDetails = e.Exception?.ToString();
            }

            // Sent after every property is set, so a receiver that reads this view model sees the
            // new values; only receivers registered for GenericMessage<PipelineStatus> with the
            // same token get it.
            Messenger.Default.Send(new GenericMessage<PipelineStatus>(e.Status), MessageToken);
        }
    }
}
