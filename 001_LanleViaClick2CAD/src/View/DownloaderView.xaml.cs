namespace LanleVia.Click2CAD.View
{
    /// <summary>
    ///     Interaction logic for DownloaderView.xaml
    /// </summary>
    public partial class DownloaderView
    {
        /// <summary>
        /// The visual states Ready, Preparing, Downloading and Error use the pipeline status names.
        /// </summary>
        public DownloaderView()
        {
            InitializeComponent();
        }
    }
}
