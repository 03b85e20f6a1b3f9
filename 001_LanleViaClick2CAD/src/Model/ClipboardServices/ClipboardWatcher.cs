/*
 * A hidden Windows Forms window that joins the clipboard viewer chain and raises ClipboardChanged
 * with the first recognised format and its data whenever the clipboard changes. The single
 * instance is created the first time Instance is read: Start clears the clipboard and runs the
 * form's message loop on a background STA thread. When the loop shows the form, SetVisibleCore
 * creates the handle, registers it as a clipboard viewer and keeps the window hidden. WndProc
 * passes chain messages on to the next viewer so the other viewers keep working.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LanleVia.Click2CAD.DataTypes;
using LanleVia.Click2CAD.DataTypes.Enums;
using LanleVia.Click2CAD.Utilities;

namespace LanleVia.Click2CAD.Model.ClipboardServices
{
    public class ClipboardWatcher : Form, IClipboardWatcher
    {
        #region Fields

        private const int WM_CHANGECBCHAIN = 0x030D;
        private const int WM_DRAWCLIPBOARD = 0x0308;
        private static readonly Lazy<ClipboardWatcher> lazy = new Lazy<ClipboardWatcher>(Start);
        /// <summary>
        /// Names of the ClipboardFormat members, checked in declaration order, so the first one
        /// present on the clipboard decides the reported format.
        /// </summary>
        private static readonly string[] Formats = Enum.GetNames(typeof(ClipboardFormat));
        /// <summary>
        /// Next window in the viewer chain, returned at registration and updated when the chain
        /// changes.
        /// </summary>
        private static IntPtr nextClipboardViewer;

        #endregion

        #region Constructors

        private ClipboardWatcher() { }

        #endregion

        #region Properties

        public static ClipboardWatcher Instance => lazy.Value;


        /// <summary>
        /// Set only in SetVisibleCore, once the window has registered as a clipboard viewer.
        /// </summary>
        public static bool IsRunning { get; private set; }

        #endregion 

        #region Methods

        public event EventHandler<ClipboardChangedEventArgs> ClipboardChanged;
        
        /// <summary>
        /// Application.Run shows the form, which lands here. The handle must exist before
        /// SetClipboardViewer, and passing false to the base keeps the window invisible.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            CreateHandle();
            
            nextClipboardViewer = NativeMethods.SetClipboardViewer(Handle);
            IsRunning = true;
            base.SetVisibleCore(false);
        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case WM_DRAWCLIPBOARD:
                    // Listeners are notified first, then the message is forwarded so the rest of
                    // the chain also sees the change.
                    OnClipboardChanged();
                    NativeMethods.SendMessage(nextClipboardViewer, (uint)m.Msg, m.WParam, m.LParam);
                    break;
                case WM_CHANGECBCHAIN:
                    // When the window leaving the chain is our direct successor, its own successor
                    // (in LParam) becomes ours. Otherwise the message continues down the chain.
                    if (m.WParam == nextClipboardViewer)
                    {
                        nextClipboardViewer = m.LParam;
                    }
                    else
                    {
                        NativeMethods.SendMessage(nextClipboardViewer, (uint) m.Msg, m.WParam, m.LParam);
                    }

                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        private static ClipboardFormat? GetClipboardFormat(IDataObject dataObject)
        {
            var format = Formats.Where(dataObject.GetDataPresent).FirstOrDefault();
            // Gives null when none of the enum names is present on the clipboard.
            return format != null ? (ClipboardFormat) Enum.Parse(typeof(ClipboardFormat), format) : (ClipboardFormat?) null;
        }

        private static ClipboardWatcher Start()
        {
            Clipboard.Clear();

            var instance = new ClipboardWatcher();
            ThreadStart ts = () => { Application.Run(instance); };
            var thread = new Thread(ts) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return instance;
        }

        private void OnClipboardChanged()
        {
            IDataObject iData = Clipboard.GetDataObject();
            var clipboardFormat = GetClipboardFormat(iData);
            if (clipboardFormat == null)
            {
                return;
            }

            // Skips when the data object is null or gives no data for the chosen format.
            if (iData?.GetData(clipboardFormat.ToString()) is not { } data)
            {
                return;
            }

            ClipboardChangedEventArgs eventArgs = new ClipboardChangedEventArgs(clipboardFormat.Value, data);
            // Handlers run on the watcher's background thread, and the sender is passed as null.
            ClipboardChanged?.Invoke(null, eventArgs);
        }

        #endregion
    }
}
