using Agilent.SA.Application;
using Agilent.SA.Application.Controls;
using Agilent.SA.InstInterfaces;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Agilent.SA.Glacier
{
    /// <summary>
    /// Glacier (external) application; this is proxy for VSA.
    /// </summary>
    public class RemoteMeasViewContainer : MeasurementViewContainer
    {
        // Attributes
        private System.ComponentModel.Container components;

        // Views/Panels
        private RemoteView _measView;
        private RemoteSfkPanel _sfkPanel;

        private RemoteMeasurement _meas;            // this remote VSA measurement

        /// <summary>
        /// The constructor for a glacier application measurement view.  This measurement view is a proxy for 
        /// the VSA and not a true measurement.
        /// </summary>
        /// <param name="theMeas">The measurement object that is the parent of this view</param>
        /// <param name="parentView">Any view that contains this view, typically the DisplayContainer</param>
        public RemoteMeasViewContainer(IMeasurement theMeas, IApplicationView parentView)
            : base(theMeas, parentView)
        {
            // Panels are created before the event hookups at the end, because the handlers use
            // _sfkPanel.
            InitializeComponent();

            // The handlers below need theMeas to be a RemoteMeasurement.
            _meas = theMeas as RemoteMeasurement;

            CreatePanels();
            AddDisplays();

            ActiveView(_measView);
            this.DefaultPanel = _sfkPanel;

            _meas.StartStop += GlacierMeasStartStop;
            _meas.HostNameChanged += RemoteHostChanged;
            _sfkPanel.LocalButton.Click += LocalButton_Click;
        }

        //
        // Private methods
        // 

        /// <summary>
        /// Instantiate the glacier view
        /// </summary>
        private void AddDisplays()
        {
            _measView = new RemoteView(this._meas);
            _measView.ViewName = "RemoteView";
            AddView(_measView);
        }

        /// <summary>
        /// Creates the soft function key panel specific to the glacier.
        /// </summary>
        private void CreatePanels()
        {
            // -----------------------------------------------------------------
            // Create the S/W function key panel
            // -----------------------------------------------------------------
            _sfkPanel = new RemoteSfkPanel();
            _sfkPanel.Title = "Remote";
            _sfkPanel.LocalButton.ButtonStyle = AppCommon.ImmediateActionStyle.Normal;
        }

        /// <summary>
        /// 	The Dispose() method assumes the responsibility of cleaning up nonmanaged resources.  Always call Dispose() before you release your last reference to a Component.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The measurement keeps delegates to this view, so unhooking them stops events from
            // reaching a disposed control.
            if (disposing)
            {
                if(_meas != null)
                {
                    _meas.StartStop -= GlacierMeasStartStop;
                    _meas.HostNameChanged -= RemoteHostChanged;
                }
                if(_sfkPanel != null)
                    _sfkPanel.LocalButton.Click -= LocalButton_Click;
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // RemoteMeasViewContainer
            // 
            this.Name = "RemoteMeasViewContainer";
            this.Size = new System.Drawing.Size(772, 540);
            this.ResumeLayout(false);
        }
        #endregion

        // Event handler that get the IVsaConnect events
        // 
        private delegate void _GlacierMeasStartStop(object sender, VsaEventArgs<bool> args);
        /// <summary>
        /// StartStop can be raised on a worker thread. BeginInvoke moves the handling to the UI
        /// thread without blocking the thread that raised it.
        /// </summary>
        private void GlacierMeasStartStop(object sender, VsaEventArgs<bool> args)
        {
            if (this.InvokeRequired)
            {
                _GlacierMeasStartStop del = GlacierMeasStartStop;
                this.BeginInvoke(del, new object[] { sender, args });
                return;
            }
            bool isRunning = args.Item;
            // Only a start brings the Remote panel forward; a stop leaves the current panel in
            // place.
            if (isRunning)
                PanelBase.SetContext(_sfkPanel);
        }
        private delegate void _RemoteHostChanged(object sender, VsaEventArgs<string> args);
        private void RemoteHostChanged(object sender, VsaEventArgs<string> args)
        {
            string hostName = args.Item;

            if (this.InvokeRequired)
            {
                _RemoteHostChanged del = RemoteHostChanged;
                this.BeginInvoke(del, new object[] { sender, args });
                return;
            }

            if (_sfkPanel != null)
            {
                // The Local key is usable only while no client holds the instrument. A non-empty
                // host disables it and shows the Remote panel.
                if (hostName.Length == 0)	// switch local displays
                    _sfkPanel.LocalButton.Enabled = true;
                else
                {
                    _sfkPanel.LocalButton.Enabled = false;
                    PanelBase.SetContext(_sfkPanel);
                }
            }
        }

        private void LocalButton_Click(object sender, EventArgs e)
        {
            // Hands the display back to the local measurement.
            if (_meas != null)
                _meas.SwitchToLocalMeas();
        }

    }
}
