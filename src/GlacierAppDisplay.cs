using System.ComponentModel;
using Agilent.SA.Application.Controls;
using Agilent.SA.InstInterfaces;

namespace Agilent.SA.Glacier
{
	/// <summary>
    /// Summary description for GlacierAppDisplay.
	/// </summary>
    public class GlacierAppDisplay : ApplicationView
	{
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private Container components = null;

        /// <summary>
        /// Builds one view per measurement that exists. The local view comes from the measurement
        /// named "LOC", and the remote view comes from the measurement named "REM". Either one may
        /// be missing.
        /// </summary>
        public GlacierAppDisplay(InstrumentStyle theStyle, Agilent.SA.Application.IApplication theApp) : base(theStyle, theApp)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            // Setup the window based on the views in the application

            if (Application != null)
            {
                Agilent.SA.Application.IMeasurement localMeas =Application.GetMeasurement("LOC");

                if (localMeas != null)
                {
                    _currentMeasView = new LocalMeasViewContainer(localMeas, this);
                    AddView(localMeas, _currentMeasView);
                }

                Agilent.SA.Application.IMeasurement remoteMeas = Application.GetMeasurement("REM");

                if (remoteMeas != null)
                {
                    RemoteMeasViewContainer remViewContainer = new RemoteMeasViewContainer(remoteMeas, this);
                    AddView(remoteMeas, remViewContainer);
                    if (remoteMeas == Application.CurrentMeasurement)
                        _currentMeasView = remViewContainer;
                }

                // Only the current measurement's view becomes active.
                if (_currentMeasView != null)
                    ActiveMeasurementView = _currentMeasView;
            }

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
        protected override void Dispose(bool disposing)
		{
            // The components field is never assigned, so it stays null and only the base class
            // disposes anything.
            if (disposing && components != null)
            {
                components.Dispose();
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
            // GpVsaAppDisplay
            // 
            
            this.Size = new System.Drawing.Size(800, 273);
            this.Name = "GpVsaAppDisplay";
            this.ResumeLayout(false);
		}
		#endregion

        #region Hotkey handling
        /// <summary>
        /// Only Ctrl+F, Ctrl+Shift+M and Ctrl+Shift+Y reach the base handler. Every other key
        /// returns early and is ignored by this display.
        /// </summary>
        protected override void InternalProcessKeys(System.Windows.Forms.Keys e)
        {
        	switch (e)
        	{
				case System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F:
					break;

        		case System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.M:
        			break;

        		case System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y:
        			break;

        		default:
        			return;
        	}

        	base.InternalProcessKeys(e);
        }
        #endregion
    }
}
