using Agilent.SA.Application.Controls;
using Agilent.SA.AppCommon;
using Agilent.SA.InstInterfaces;
using Agilent.SA.IACUI;

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;


namespace Agilent.SA.Glacier 
{
    /// <summary>
    /// This view indicates that the instrument is under remote control.
    /// </summary>
    public class RemoteView : ResultsView
    {
        #region Private Members
        private System.ComponentModel.Container components;
        private RichTextBoxEx rtbMessage;
        private RemoteMeasurement _meas;
        #endregion

        /// <summary>
        /// Instantiate this view with the supplied measurement.
        /// </summary>
        /// <param name="theMeas">the measurement owning this view.</param>
        /// 
        public RemoteView(RemoteMeasurement theMeas)
        {
            InitializeComponent();

            // the measurement
            _meas = theMeas;
            // Subscribed after InitializeComponent so rtbMessage exists before any handler can
            // write to it. Both subscriptions are removed in Dispose.
            _meas.HostNameChanged += RemoteHostChanged;

            // subscribe to an event to update the view (start and stop button).
            _meas.StartStop += GlacierMeasStartStop;

            // put up the initial message:
            ShowStartMsg(false);
        }

        #region RichTextBox Message methods

        /// <summary>
        /// Show a message asking the user to connect to this instrument.
        /// </summary>
        /// <param name="mentionModeMenu">true if the message should mention that the user can
        /// exit this mode to return control to the instrument.</param>
        private void ShowStartMsg(bool mentionModeMenu)
        {
            // continuation from another thread:
            if (InvokeRequired)
            {
                // recursive call on the main GUI thread:
                _ShowStartMsg d = new _ShowStartMsg(ShowStartMsg);
                // BeginInvoke returns at once without waiting, so a worker thread raising the
                // event never blocks on the GUI thread. Controls must only be touched from the
                // thread that created them.
                BeginInvoke(d, new object[] { mentionModeMenu });
                return;
            }

            // Read from the measurement rather than passed in, so a stop event shows whatever host
            // is connected at that moment.
            string hostName = _meas.HostName.Value;
            if (string.IsNullOrWhiteSpace(hostName))
            {
                // A new Font is created on each call for the italic product names, and disposed
                // once they are written.
                Font italicFont = new Font(rtbMessage.Font, FontStyle.Italic);
                rtbMessage.Clear();
                rtbMessage.AppendTextAsRtf("Waiting for connection from a remote ");
                rtbMessage.AppendTextAsRtf("Keysight Signal Analyzer ", italicFont, Color.Blue);
                rtbMessage.AppendTextAsRtf("or ");
                rtbMessage.AppendTextAsRtf("Keysight 89600 VSA Software.", italicFont, Color.Blue);
                // The local-mode hint is only added when _xaMaster is false, so it is never shown
                // for the remote signal analyzer case.
                if (mentionModeMenu && _meas._xaMaster.Value == false)
                {
                    rtbMessage.AppendTextAsRtf("\n\nYou can resume local operation by ");
                    rtbMessage.AppendTextAsRtf("selecting a new mode using the appropriate ");
                    rtbMessage.AppendTextAsRtf("softkey.");
                }
                italicFont.Dispose();

            }
            else
                ShowHostMsg(hostName);

        }

        /// <summary>
        /// Show a message naming the connected host.
        /// </summary>
        /// <param name="hostName">The host name for the measurement.</param>
        private void ShowHostMsg(string hostName)
        {
            // continuation from another thread:
            if (InvokeRequired)
            {
                // recursive call on the main GUI thread:
                _ShowHostMsg d = new _ShowHostMsg(ShowHostMsg);
                // The host name is captured in the argument array, so the queued call shows the
                // value from this event even if a later event changes it first.
                BeginInvoke(d, new object[] { hostName });
                return;
            }

            // An empty name means the client disconnected: show the waiting message with the
            // mode-menu hint, then open the mode menu after a delay. A null name would throw here.
            if (hostName.Length == 0)
            {
                ShowStartMsg(true);
                // Queued to the thread pool so the half-second wait in DelayShowModeMenu never
                // blocks the GUI thread; the menu itself is then opened through BeginInvoke.
                ThreadPool.QueueUserWorkItem(DelayShowModeMenu);
                return;
            }

            Font italicFont = new Font(rtbMessage.Font, FontStyle.Italic);
            rtbMessage.Clear();
            rtbMessage.AppendTextAsRtf("This instrument is in use by the ");
            if (_meas._xaMaster.Value)
                rtbMessage.AppendTextAsRtf("Keysight Signal Analyzer ", italicFont, Color.Blue);
            else
                rtbMessage.AppendTextAsRtf("Keysight 89600 VSA Software ", italicFont, Color.Blue);
            rtbMessage.AppendTextAsRtf("running on host ");
            rtbMessage.AppendTextAsRtf(hostName, rtbMessage.Font, Color.Green);
            // Each client type has its own release procedure: a softkey or SCPI command on the
            // master analyzer, or a menu item in the VSA software.
            if (_meas._xaMaster.Value)
            {
                rtbMessage.AppendTextAsRtf(".\n\nTo unlock the ");
                rtbMessage.AppendTextAsRtf("front panel and allow you to resume local ");
                rtbMessage.AppendTextAsRtf("operation, either ");
                rtbMessage.AppendTextAsRtf("shut down that application, or disconnect it ");
                rtbMessage.AppendTextAsRtf("from this instrument using the ");
                rtbMessage.AppendTextAsRtf("Mode Setup->Select Remote Analyzer->Release Current Analyzer ", italicFont);
                rtbMessage.AppendTextAsRtf("softkey in the master or send \"");
                rtbMessage.AppendTextAsRtf(":SYSTem:COMMunicate:ANALyzer:RELease", italicFont);
                rtbMessage.AppendTextAsRtf("\" to the master.");
            }
            else
            {
                rtbMessage.AppendTextAsRtf(".\n\nTo unlock the ");
                rtbMessage.AppendTextAsRtf("front panel and allow you to resume local ");
                rtbMessage.AppendTextAsRtf("operation, either ");
                rtbMessage.AppendTextAsRtf("shut down that application, or disconnect it ");
                rtbMessage.AppendTextAsRtf("from this instrument using the ");
                rtbMessage.AppendTextAsRtf("Control->Disconnect ", italicFont);
                rtbMessage.AppendTextAsRtf("menu item.");
            }
            italicFont.Dispose();
        }

        /// <summary>
        /// Give the procedure to show the corresponding menu to allow
        /// the user to disconnect the analyzer client.
        /// </summary>
        /// <param name="state">unused</param>
        private void DelayShowModeMenu(Object state)
        {
            ///////////////////////////////
            // 
            // This delay is here to give the client time to be 
            // disconnected from its analyzer before user has a
            // chance to unlock the mode!
            //
            // Opening the mode menu takes some time!
            //
            ///////////////////////////////
            Thread.Sleep(500);
            ShowModeMenu();
        }

        #endregion

        /// <summary>
        /// Release resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The measurement holds references to these handlers, so unsubscribing lets this
                // view be collected and stops events reaching a disposed control.
                if( _meas != null)
                {
                    _meas.HostNameChanged -= RemoteHostChanged;
                    _meas.StartStop -= GlacierMeasStartStop;
                }

                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer Code

        /// <summary>
        /// Initializes the view.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RemoteView));

            this.rtbMessage = new RichTextBoxEx();

            ((System.ComponentModel.ISupportInitialize)(_dockingManager)).BeginInit();
            SuspendLayout();

            //
            // _dockingManager
            // 
            _dockingManager.DockLayoutStream = ((System.IO.MemoryStream)(resources.GetObject("_dockingManager.DockLayoutStream")));
            // 
            // rtbMessage
            // 
            rtbMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            rtbMessage.BackColor = System.Drawing.SystemColors.Control;
            rtbMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            rtbMessage.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            rtbMessage.HiglightColor = System.Drawing.SystemColors.Control;
            rtbMessage.Location = new System.Drawing.Point(8, 8);
            rtbMessage.Name = "rtbMessage";
            rtbMessage.ReadOnly = true;
            rtbMessage.Size = new System.Drawing.Size(648, 476);
            rtbMessage.TabIndex = 0;
            rtbMessage.Text = "";
            rtbMessage.TextColor = System.Drawing.Color.Black;
            // 
            // RemoteView
            // 
            Controls.Add(this.rtbMessage);
            Name = "RemoteView";
            Size = new System.Drawing.Size(664, 492);
            ((System.ComponentModel.ISupportInitialize)(_dockingManager)).EndInit();
            ResumeLayout(false);
        }
        #endregion
        #region EventHandling

        /// <summary>
        /// Show the current remote host name.
        /// </summary>
        /// <param name="sender">the measurement.</param>
        /// <param name="args">the host name.</param>
        private void RemoteHostChanged(object sender, VsaEventArgs<string> args)
        {
            // continuation from another thread:
            if (InvokeRequired)
            {
                // recursive call on the main GUI thread, which alone may set the main form's title:
                _RemoteHostChanged d = new _RemoteHostChanged(RemoteHostChanged);
                BeginInvoke(d, new object[] { sender, args });
                return;
            }

            string hostName = args.Item;
            // A cleared name means this instrument has exited remote mode: ShowHostMsg then opens
            // the mode menu after its delay.
            ShowHostMsg(hostName);

            // conditionally display appropriate title
            IACMainForm f = InstrumentServiceProvider.GetService<IContainerForm>() as IACMainForm;

            // The title depends on which kind of client holds the instrument. A null or blank name
            // gives the "(None)" title for either kind.
            if (_meas._xaMaster.Value)
            {
                if (string.IsNullOrWhiteSpace(hostName))
                    f.Text = "Keysight - External Client Access - (None)";
                else
                    f.Text = "Keysight - External Client Access - Remote Signal Analyzer";
            }
            else
            {
                if (String.IsNullOrWhiteSpace(hostName))
                    f.Text = "Keysight - External Client Access - (None)";
                else
                    f.Text = "Keysight - External Client Access - Remote 89600 VSA";
            }
        }

        /// <summary>
        /// Show the mode menu on the main GUI thread.
        /// </summary>
        private void ShowModeMenu()
        {
            // continuation from another thread:
            if (InvokeRequired)
            {
                // recursive call on the main GUI thread:
                _ShowModeMenu d = new _ShowModeMenu(ShowModeMenu);
                // Queued rather than run inline, so the mode key press happens on the GUI thread
                // after any message updates already queued ahead of it.
                BeginInvoke(d);
                return;
            }

            IFrontPanel fp = InstrumentServiceProvider.GetService<IFrontPanel>();
            fp.KeyEntry(KeyType.Mode);
        }

        /// <summary>
        /// Show the start message when the Glacier measurement has been stopped.
        /// </summary>
        /// <param name="sender">The sender of this event (the Glacier measurement).</param>
        /// <param name="args">The measurement being started or stopped.</param>
        private void GlacierMeasStartStop(object sender, VsaEventArgs<bool> args)
        {
            bool started = args.Item;

            // if stopped: update the result message to reflect the not started state
            if (!started)
            {
                // Only a stop refreshes the text; a start leaves the current message until the
                // host name changes.
                ShowStartMsg(false);
            }
        }
        #endregion
        #region Delegates
        /// <summary>
        /// These delegates let each method re-queue itself on the GUI thread with the same
        /// signature.
        /// </summary>
        private delegate void _ShowStartMsg(bool mentionModeMenu);
        private delegate void _ShowHostMsg(string hostName);
        private delegate void _ShowModeMenu();
        private delegate void _RemoteHostChanged(object sender, VsaEventArgs<string> args);
        #endregion

    }
}
