/*
 * Launches an external analysis program, in an A or a B flavor, from softkey start buttons and
 * shows its boot, run and exit in a local view. The constructor builds the softkey panel and view,
 * then reads the registry to set each button's version text and visibility. It then wires panel
 * events and measurement events to handlers. Measurement callbacks can arrive off the UI thread,
 * so most handlers re-post themselves with BeginInvoke before touching controls. Starting either
 * flavor disables both buttons and subscribes to StartStop; termination removes that handler and
 * re-enables the buttons. The chosen mode is persisted as a registry value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Agilent.SA.AppCommon;
using Agilent.SA.Application;
using Agilent.SA.Application.Controls;
using Agilent.SA.InstInterfaces;
using Agilent.SA.SystemApplication;
using Agilent.Vsa.Instrument;
using Agilent.Vsa.Instrument.Status;
using System.Threading;
using Keysight.SA.Data;
using Xsa.InstConfiguration;
using Microsoft.Win32;


namespace Agilent.SA.Glacier
{
	public class LocalMeasViewContainer : MeasurementViewContainer
	{
		private System.ComponentModel.Container components = null;

		private LocalView _measView;
		private LocalSfkPanel _sfkPanel;
		private LocalMeasurement _meas;

        /// <summary>
        /// These flags are set only as side effects of the GlacierAVersion and GlacierBVersion
        /// getters and stay false until those getters run.
        /// </summary>
        private bool _isGlacierAInstalled, _isGlacierBInstalled;

		public LocalMeasViewContainer(IMeasurement theMeas, IApplicationView parentView)
			: base(theMeas, parentView)
		{
			InitializeComponent();
			_meas = theMeas as LocalMeasurement;
			CreatePanels();

			AddDisplays();

            // A modular product family hides button A only; button B's visibility depends only on
            // its install flag.
            bool isModular = (SystemInfo.ProductFamily == Keysight.SA.InstConfInterfaces.ProductFamilyEnum.Modular);

			ActiveView (_measView);

			DefaultPanel = _sfkPanel;

			_sfkPanel.StartButtonA.Click += new System.EventHandler(StartButtonA_Click);
            _sfkPanel.StartButtonA.DisabledClick += new System.EventHandler(StartButtonA_DisabledClick);
            // This getter must run before the Visible assignment on the next line, because reading
            // it is what sets _isGlacierAInstalled.
            _sfkPanel.StartButtonA.SupplementalText = GlacierAVersion;
            _sfkPanel.StartButtonA.Visible = _isGlacierAInstalled && !isModular;
            
            _sfkPanel.StartButtonB.Click += new System.EventHandler(StartButtonB_Click);
            _sfkPanel.StartButtonB.DisabledClick += new System.EventHandler(StartButtonB_DisabledClick);
            // As with button A, reading GlacierBVersion here sets _isGlacierBInstalled, which the
            // next line relies on.
            _sfkPanel.StartButtonB.SupplementalText = GlacierBVersion;
            _sfkPanel.StartButtonB.Visible = _isGlacierBInstalled;

			_sfkPanel.InActiveContext += new System.EventHandler(InActiveContext);
			_sfkPanel.ActiveContext += new System.EventHandler(ActiveContext);
			// Returning to a previous context runs the same handler as entering the context fresh.
			_sfkPanel.ActivePreviousContext += new System.EventHandler(ActiveContext);
			foreach (OneOfNSelectionButton sb in _sfkPanel.ModeButtons)
			{
				sb.Click += new System.EventHandler(modeBtnClick);
			}

			_meas.GlacierBootStart += new LocalMeasurement.GlacierBootStartHandler(GlacierBootStart);
			_meas.GlacierBootMsg += new LocalMeasurement.GlacierBootMsgHandler(StatusMsg);
			_meas.GlacierBootStop += new LocalMeasurement.GlacierBootStopHandler(GlacierBootStop);
			_meas.GlacierTerminated += new LocalMeasurement.GlacierTerminatedHandler(GlacierTerminated);
			_meas.GlacierStatusChange += new LocalMeasurement.GlacierStatusHandler(GlacierStatusChange);
            _meas.VsaStart += new LocalMeasurement.VsaStartHandler(VsaStart);
			this.ActiveViewDisplayed += new System.EventHandler(OnActiveViewDisplayed);

			// The softkey panel is made the current context once every handler is attached.
			PanelBase.SetContext(_sfkPanel);
		}

        private const string _glacierARevKey = "VSA\\Setup\\";

        private string GlacierAVersion
        {
            get
            {
                string glacierARev = "";
                // Reads the local-machine Version value under the setup key and formats major and
                // two-digit minor; for example, "12.3" yields "(Rev 12.03)". If the value is
                // missing or empty, the empty string is returned and the install flag stays false.
                if (RegHelper.TryGetSubKeyValue(RegistryKeys.Local_Machine, "Version", _glacierARevKey, out glacierARev, false)
                    && !string.IsNullOrEmpty(glacierARev))
                {
                    Version glacierAVersion = new Version(glacierARev);
                    _isGlacierAInstalled = true;
                    return string.Format("(Rev {0}.{1:d2})", glacierAVersion.Major, glacierAVersion.Minor);
                }
                return glacierARev;
            }
        }

        private const string _glacierBRevKey = "VSA\\Installation\\";

        private string GlacierBVersion
        {
            get
            {
                string revFolder = "";
                Version latestVersion = new Version(0, 0, 0, 0);
                RegistryKeys regKey = RegistryKeys.Current_User;
                string regPath = _glacierBRevKey;
                string[] subKeys;
                // The local-machine hive is tried only when listing subkeys under the current user
                // fails, and the same hive is then used for every Build lookup.
                if (!RegHelper.TryGetSubKeyNames(regKey, regPath, out subKeys))
                {
                    regKey = RegistryKeys.Local_Machine;
                    RegHelper.TryGetSubKeyNames(regKey, regPath, out subKeys);
                }
                if (subKeys != null)
                {
                    foreach (string versionKey in subKeys)
                    {
                        string keyVersion;
                        // Each version subkey's Build value is compared, with "0.0" as the default
                        // when absent, and the highest one names revFolder.
                        if (RegHelper.TryGetSubKeyValue(regKey, "Build", regPath + versionKey, out keyVersion, "0.0"))
                        {
                            Version v = new Version(keyVersion);
                            if (v > latestVersion)
                            {
                                latestVersion = v;
                                revFolder = versionKey;                              
                            }
                        }
                    }
                }
                if (!string.IsNullOrEmpty(revFolder))
                {
                    _isGlacierBInstalled = true;
                    // The folder name is split at its first underscore only, and the remainder
                    // becomes a suffix; for example, folder "20_beta" with Build "20.1.5" gives
                    // "(Rev 20.01 beta)".
                    string[] splitFolders = revFolder.Split(new char[] { '_' }, 2);
                    string additional = splitFolders.Length > 1 ? " " + splitFolders[1] : string.Empty;
                    return string.Format("(Rev {0}.{1:d2}{2})", latestVersion.Major, latestVersion.Minor, additional);
                }
                return "";
            }
        }

		private void AddDisplays()
		{
			_measView = new LocalView(_meas);
			_measView.ViewName = "LocalView";
			AddView(_measView);
		}

		private void CreatePanels()
		{
			_sfkPanel = new LocalSfkPanel();
            _sfkPanel.Title = "Local";
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_sfkPanel != null)
				{
					// Removing a new delegate instance works because delegate equality compares
					// target and method, so this detaches the handler added in the constructor.
					_sfkPanel.StartButtonA.Click -= new System.EventHandler(StartButtonA_Click);
                    _sfkPanel.StartButtonA.DisabledClick -= new System.EventHandler(StartButtonA_DisabledClick);
                    _sfkPanel.StartButtonB.Click -= new System.EventHandler(StartButtonB_Click);
                    _sfkPanel.StartButtonB.DisabledClick -= new System.EventHandler(StartButtonB_DisabledClick);
					_sfkPanel.InActiveContext -= new System.EventHandler(InActiveContext);
					_sfkPanel.ActiveContext -= new System.EventHandler(ActiveContext);
                    _sfkPanel.ActivePreviousContext -= new System.EventHandler(ActiveContext);
					foreach (OneOfNSelectionButton sb in _sfkPanel.ModeButtons)
					{
						sb.Click -= new System.EventHandler(modeBtnClick);
					}
				}
				if (_meas != null)
				{
					_meas.GlacierBootStart -= new LocalMeasurement.GlacierBootStartHandler(GlacierBootStart);
					_meas.GlacierBootMsg -= new LocalMeasurement.GlacierBootMsgHandler(StatusMsg);
					_meas.GlacierBootStop -= new LocalMeasurement.GlacierBootStopHandler(GlacierBootStop);
					_meas.GlacierTerminated -= new LocalMeasurement.GlacierTerminatedHandler(GlacierTerminated);
					_meas.GlacierStatusChange -= new LocalMeasurement.GlacierStatusHandler(GlacierStatusChange);
				    _meas.VsaStart -= new LocalMeasurement.VsaStartHandler(VsaStart);
					// StartStop is added only when a start button is used, so it is removed here
					// as well in case the program was still running.
					_meas.StartStop -= GlacierMeasStartStop;
				}
				this.ActiveViewDisplayed -= new System.EventHandler(OnActiveViewDisplayed);

				if(components != null)
				{
					components.Dispose();
				}
			}


			base.Dispose( disposing );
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
			// LocalMeasViewContainer
			// 
			this.Name="LocalMeasViewContainer";
			this.Size=new System.Drawing.Size(772, 540);
			this.ResumeLayout(false);
		}

		#endregion

		private delegate void _StatusMsg(string msg);
		/// <summary>
		/// Appends a boot message to the view. Off the UI thread it re-posts itself with the
		/// message and returns at once, without waiting.
		/// </summary>
		private void StatusMsg(string msg)
		{
			if (this.InvokeRequired)
			{
				_StatusMsg d = new _StatusMsg(StatusMsg);
				this.BeginInvoke(d, new object [] { msg });
				return;
			}
			_measView.LogBootMsg(msg);
		}

		private delegate void _GlacierBootStart();
		private void GlacierBootStart()
		{
			if (this.InvokeRequired)
			{
				_GlacierBootStart d = new _GlacierBootStart(GlacierBootStart);
				this.BeginInvoke(d);
				return;
			}
			_measView.ShowBootlog();
		}

		private delegate void _GlacierBootStop(bool hadError);
		/// <summary>
		/// On error the boot log stays visible so its messages can be read. The mode menu is shown
		/// in both cases.
		/// </summary>
		private void GlacierBootStop(bool hadError)
		{
			if (this.InvokeRequired)
			{
				_GlacierBootStop d = new _GlacierBootStop(GlacierBootStop);
				this.BeginInvoke(d, new object [] { hadError });
				return;
			}
			if (!hadError)
				_measView.HideBootlog();

			ShowModeMenu();
		}

		private void StartButtonA_Click(object sender, EventArgs e)
		{
			VsaStart();
		}

        private void StartButtonB_Click(object sender, EventArgs e)
        {
            VsaStartB();
        }

        private void StartButtonA_DisabledClick(object sender, EventArgs e)
        {
            // The message is chosen by checking the incomplete install first, then the version
            // gate, and falls back to a generic error.
            if (_meas.InstallIncomplete)
            {
                _meas.PostWarningMsg(GlacierError.GLACIER_ERR, "89600 installation incomplete");
            }
            else if (!_meas.AllowGlacier)
            {
                _meas.PostWarningMsg(GlacierError.GLACIER_ERR, "Newer version of 89600 required");
            }
            else
            {
                _meas.PostErrorMsg(GlacierError.GLACIER_ERR, "Unknown startup error");
            }
        }

        private void StartButtonB_DisabledClick(object sender, EventArgs e)
        {
        }

		private void InActiveContext(object sender, EventArgs e)
		{
			if (_meas.IsGlacierRunning)
				_measView.ShowSelectModeMsg();
		}

		private void ActiveContext(object sender, EventArgs e)
		{
			// A running program is re-shown from a thread-pool thread after a delay, so the UI
			// thread is not blocked. While the program is starting, nothing changes.
			if (_meas.IsGlacierRunning)
				ThreadPool.QueueUserWorkItem(DelayShowGlacier);
			else if (!_meas.IsGlacierStarting)
			{
                // Button A also needs a complete install, while B only needs AllowGlacier;
                // GlacierTerminated applies the same rule.
                _sfkPanel.StartButtonA.Enabled = _meas.AllowGlacier && !_meas.InstallIncomplete;
                _sfkPanel.StartButtonB.Enabled = _meas.AllowGlacier;
				_measView.ShowStartMsg();
				UpdateCurrentMode();
			}
		}

		private void UpdateCurrentMode()
		{
			// The selection is rebuilt from the registry-backed CurrentMode, so the buttons show
			// what was actually stored.
			IEnumParameter currentMode = new EnumParameter<GlacierModes>();
			currentMode.Value = CurrentMode;
			_sfkPanel.ModeButtons.SelectedEnumParameter = currentMode;
		}

		private void DelayShowGlacier(object state)
		{
			Thread.Sleep(250);	// force start of Glacier after front panel softkeys have updated

			if (_meas.IsRunning)
			{
				// Runs on a pool thread; ShowModeMenu marshals itself to the UI thread.
				_meas.OnStartButton("");
				_measView.ShowSelectModeMsg();
				ShowModeMenu();
			}
		}

		private delegate void _GlacierTerminated(bool normalExit);
		private void GlacierTerminated(bool normalExit)
		{
			if (this.InvokeRequired)
			{
				_GlacierTerminated d = new _GlacierTerminated(GlacierTerminated);
				this.BeginInvoke(d, new object [] { normalExit });
				return;
			}

			// Detaching here pairs with the subscription in VsaStart and VsaStartB, so repeated
			// starts do not stack handlers.
			_meas.StartStop -= GlacierMeasStartStop;
            _sfkPanel.StartButtonA.Enabled = _meas.AllowGlacier && !_meas.InstallIncomplete;
            _sfkPanel.StartButtonB.Enabled = _meas.AllowGlacier;
			// After an abnormal exit the start message and softkey panel are restored; after a
			// normal exit only the buttons are re-enabled.
			if (!normalExit)
			{
				_measView.ShowStartMsg();
				PanelBase.SetContext(_sfkPanel);
			}
		}

        /// <summary>
        /// Tracks the status of the 894xx or 896xx instrument for any error that could occur while the measurement are being acquired
        /// </summary>
        private void GlacierStatusChange(StatusBitsType eStat)
        {
            // Only the STB_ERR bit is tested; any other status bits in eStat are ignored.
            bool intraMeasError = (eStat & StatusBitsType.STB_ERR) != 0;
            if (intraMeasError)
            {
                _measView.ShowSelectModeMsg();
            }
        }

		private delegate void _ShowModeMenu();
		private void ShowModeMenu()
		{
			if (this.InvokeRequired)
			{
				_ShowModeMenu d = new _ShowModeMenu(ShowModeMenu);
				this.BeginInvoke(d);
				return;
			}
			// Simulates a press of the measurement front-panel key through the front-panel
			// service, then shows the select-mode message.
			IFrontPanel frontPanel = InstrumentServiceProvider.GetService<IFrontPanel>();
            frontPanel.KeyEntry(KeyType.IDD_BTN_MEAS);

			_measView.ShowSelectModeMsg();
		}

		private void GlacierMeasStartStop(object sender, VsaEventArgs<bool> args)
		{
			bool isRunning = args.Item;
			// A start triggers a delayed mode-menu display on a pool thread; a stop returns to the
			// local softkey panel.
			if (isRunning)
				ThreadPool.QueueUserWorkItem(DelayShowModeMenu);
			else
				PanelBase.SetContext(_sfkPanel);
		}

		private void DelayShowModeMenu(object state)
		{
			// push Show Menus front panel softkeys *after* custom softkey have been activated by
			// Glacier.  (Meas Functions will switch exclusively to Glacier custom softkeys)

			Thread.Sleep(1000);		// force start of Glacier after front panel softkeys have updated
			ShowModeMenu();
		}

		private delegate void _VsaStart();
		private void VsaStart()
		{
			if (this.InvokeRequired)
			{
				_VsaStart d = new _VsaStart(VsaStart);
				this.BeginInvoke(d);
				return;
			}

			// Both buttons stay disabled until GlacierTerminated re-enables them, which blocks a
			// second launch while one is active.
			_sfkPanel.StartButtonA.Enabled = false;
            _sfkPanel.StartButtonB.Enabled = false;

			_meas.OnStartButton("A");
			// StartStop is subscribed only after the start request has been made.
			_meas.StartStop += new System.EventHandler<VsaEventArgs<bool>>(GlacierMeasStartStop);
		}

        private delegate void _VsaStartB();
        private void VsaStartB()
        {
            if (this.InvokeRequired)
            {
                _VsaStartB d = new _VsaStartB(VsaStartB);
                this.BeginInvoke(d);
                return;
            }

            

            _sfkPanel.StartButtonA.Enabled = false;
            _sfkPanel.StartButtonB.Enabled = false;

            _meas.OnStartButton("B");
            _meas.StartStop += new System.EventHandler<VsaEventArgs<bool>>(GlacierMeasStartStop);
        }

		private void OnActiveViewDisplayed(object sender, System.EventArgs e)
		{
			PanelBase.SetContext(_sfkPanel);
		}


		private GlacierModes CurrentMode
		{
			get
			{
                String curmode;
                // Reads AdvancedHK for the current user under the VsaVector key. If it cannot be
                // read, the mode falls back to modeOnly.
                if (RegHelper.TryGetSoftwareSubKeyValue<String>("AdvancedHK", out curmode, "", "VSA\\VsaVector", RegistryHive.CurrentUser))
					return ParseKeyValue(curmode);
                return GlacierModes.modeOnly;
			}
            
           
			set
			{
                // The Keysight path is tried first, then the Agilent path; if neither key exists,
                // nothing is written.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Keysight\VSA\VsaVector", true);
                if (key == null)
                    key = Registry.CurrentUser.OpenSubKey(@"Software\Agilent\VSA\VsaVector", true);
                if (key != null)
				{
                    // The mode is stored as its integer text, which ParseKeyValue reads back
                    // because Enum.Parse also accepts numeric strings such as "1".
                    key.SetValue("AdvancedHK", ((int)value).ToString());
                    key.Close();
				}
			}
            
		}

        private GlacierModes ParseKeyValue(string value)
        {
            return (GlacierModes)System.Enum.Parse(typeof(GlacierModes), value);
        }

		private void modeBtnClick(object sender, System.EventArgs e)
		{
            OneOfNSelectionButton btn = sender as OneOfNSelectionButton;
            // Mode buttons start at position C, so position C maps to enum value 0 and position D
            // maps to 1.
            CurrentMode = (GlacierModes)(btn.Position - SoftKeyPosition.C);
            UpdateCurrentMode();
		}
	}
}
