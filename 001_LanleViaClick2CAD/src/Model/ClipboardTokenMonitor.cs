using System;
using System.Threading;
using System.Threading.Tasks;
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.Model.DirectInsertServices;
using LanleVia.SharedTypes;

namespace LanleVia.Click2CAD.Model
{
    /// <summary>
    /// Raises TokenReceived for clipboard text that is a direct insert token; anything else on the
    /// clipboard is ignored.
    /// </summary>
    public class ClipboardTokenMonitor : ITokenMonitor
    {
        public ClipboardTokenMonitor(IClipboardWatcher clipboardWatcher)
        {
            clipboardWatcher.ClipboardChanged += this.OnClipboardChanged;
        }

        public event EventHandler<TokenReceivedEventArgs> TokenReceived;

        /// <summary>
        /// The token arrives through TokenReceived, so this first step has nothing to do.
        /// </summary>
        public Task Invoke(RequestContext context, IProgress<PipelineStateChangedEventArgs> progress, CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        private void OnClipboardChanged(object sender, ClipboardChangedEventArgs e)
        {
            if (!(e.Data is string text))
            {
                return;
            }

            try
            {
                DirectInsertAction.Parse(text);
            }
            catch
            {
                return;
            }

            this.TokenReceived?.Invoke(this, new TokenReceivedEventArgs(text));
        }
    }
}
