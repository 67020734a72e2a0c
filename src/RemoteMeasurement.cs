using System;
using Agilent.SA.Application;
using Agilent.SA.InstInterfaces;
using Agilent.SA.StateMachine;
using Xsa.Measurement.Core;
using Keysight.SA.Data;
using System.Diagnostics;
using Agilent.SA.Types;
using Agilent.SA.SystemInternal;
using System.Runtime.InteropServices;

namespace Agilent.SA.Glacier
{
    /// <summary>
    /// This class represents a specific VSA measurement.
    /// </summary>
    public class RemoteMeasurement : MeasurementBase, IVsaConnectEvent
    {
        // keep a private reference to the application because we need to access it during the
        // OnStart() and the base class is going to clear that reference when OnStart() is called.
        private IApplication _app;
        private IMessageService _msgService;

        private IStringParameter _hostName = new StringParameter();
        private ImmediateAction _clrHostName = new ImmediateAction();
        public IBooleanParameter _xaMaster;

        private IStringParameter _runtimeVers = new StringParameter();

        private Process _glacierProc;

        [DllImport("user32", EntryPoint = "SetForegroundWindow")]
        static extern bool SetForegroundWindow(int hWnd);

        public IStringParameter HostName { get { return _hostName; } }

        public string HostNameValue
        {
            get { return (_hostName != null) ? _hostName.Value : ""; }
        }

        public bool IsRunning { get; private set; }

        /// <summary>The VSA is being connected with a VSA host process, HostName a string of the form hostName:procId or ""
        /// (empty, meaning no VSA host).</summary>
        public event EventHandler<VsaEventArgs<string>> HostNameChanged;

        /// <summary>The Host Vsa measurement has been started or stopped</summary>
        /// <param name="isRunning">True for running, false for stopping</param>
        public event EventHandler<VsaEventArgs<bool>> StartStop;

        /// <summary>
        /// Constructs a VsaGlacierMeasurement
        /// </summary>
        public RemoteMeasurement(string name, IApplication parentApp, IMessageService msgService, IMeasConfig measConfig)
            : base(name, parentApp, false, measConfig)
        {
            // base arguments do not provide for different names and displaynames
            ScpiName = "REMote";
            DisplayName = "External Client Access";

            // Initialize member variables
            _app = parentApp;
            _msgService = msgService;

            // HOStname can be both set and queried over SCPI. Every change runs
            // hostName_ValueChanged.
            HostName.Key = "HostName";
            HostName.DefaultValue = "";
            HostName.Value = "";
            ScpiExtender.SetScpiCommand(this._hostName, "HOStname");
            ScpiExtender.SetScpiQuery(this._hostName, "HOStname");
            _hostName.ValueChanged += hostName_ValueChanged;

            _xaMaster = new BooleanParameter();
            _xaMaster.DefaultValue = false;
            _xaMaster.Value = false;
            ScpiExtender.SetScpiCommand(_xaMaster, "XAMaster");
            ScpiExtender.SetScpiQuery(_xaMaster, "XAMaster");

            _clrHostName.CallbackDelegate = new VoidVoidDelegate(ClearHostName);
            ScpiExtender.SetImmediateActionCommand(_clrHostName, ":CLRHostname");
            _clrHostName.IsArray = false;

            ScpiExtender.SetScpiQuery(_runtimeVers, "CLRVersion");
            // CLRVersion reports the runtime version the assembly was built against.
            _runtimeVers.Value = GetType().Assembly.ImageRuntimeVersion;

            Initialize();

            // default is false
            IsRunning = false;
        }

        private delegate void VoidVoidDelegate();
        private void ClearHostName() { _hostName.Value = ""; }

        protected override void Initialize()
        {
            base.Initialize();
            _viewAdapter.InitializeDisplayTitle("Remote VSA", MeasurementViewAdapter.DisplayTitleScpi.RemoteMeasurement);
        }

        private void OnMeasStartStop(bool isRunning)
        {
            if (StartStop != null)
                StartStop(this, new VsaEventArgs<bool>(isRunning));
        }

        /// <summary>
        /// During a device clear, nothing changes: no locks are claimed, IsRunning stays as it is
        /// and StartStop is not raised.
        /// </summary>
        public override void Start()
        {
            IScpiServer scpi = InstrumentServiceProvider.GetService<IScpiServer>();
            bool clearPending = (scpi != null) && scpi.DeviceClearInProgress;
            if(!clearPending)
            {
                ClaimPhysicsLocks();
                IsRunning = true;
                OnMeasStartStop(IsRunning);
            }
        }

        /// <summary>
        /// Mirrors Start: during a device clear the locks and IsRunning are left untouched.
        /// </summary>
        public override void Stop()
        {
            IScpiServer scpi = InstrumentServiceProvider.GetService<IScpiServer>();
            bool clearPending = (scpi != null) && scpi.DeviceClearInProgress;
            if(!clearPending)
            {
                ReleasePhysicsLocks();
                IsRunning = false;
                OnMeasStartStop(IsRunning);
            }
        }

        //when an FFT acquisition is required.
        protected override void OnAcquisition()
        {

        }

        //when any time domain data traces must be processed 
        protected override void OnProcessResults()
        {

        }

        //when the measurement should abort
        protected override void OnAbort(MeasStateMachine.MeasState lastState)
        {
        }

        //when the measurement changes to a different measurement
        protected override void OnSetup()
        {
        }

        /// <summary>
        /// Accepts "host:procId", e.g. "PC1:1234". The stored value is cut to "PC1", and process
        /// 1234 on PC1 is watched so that its exit releases the instrument. A value without a colon
        /// only updates the host name, and "" also drops the watch.
        /// </summary>
        private void hostName_ValueChanged(object sender, EventArgs e)
        {
            string saveValue = _hostName.Value;
            string[] splitValue = saveValue.Split(':');

            // Any non-empty host name turns auto-align off.
            if (saveValue.Length > 0)
            {
                GlacierApplication gapp = _app as GlacierApplication;
                if (gapp != null)
                    gapp.AutoAlignOff(false);
            }

            if (splitValue.Length > 1)
            {
                _hostName.Value = splitValue[0];

                // Detach from the previously watched process first, so its later exit cannot clear
                // the new host name.
                if (_glacierProc != null)
                {
                    _glacierProc.Exited -= GlacierExited;
                    _glacierProc.Dispose();
                    _glacierProc = null;
                }

                try
                {
                    // Lookup failures and a process id that is not a number are logged, and
                    // _glacierProc stays null, so no exit will be detected.
                    int procId = Int32.Parse(splitValue[1]);
                    this._glacierProc = Process.GetProcessById(procId, splitValue[0]);
                    if (_glacierProc != null)
                    {
                        // Process raises Exited only while EnableRaisingEvents is true.
                        _glacierProc.EnableRaisingEvents = true;
                        _glacierProc.Exited += GlacierExited;
                    }
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.PublishException("VsaRemoteMeas: Unable to connect to remote VSA process", ex);
                }
            } else if((splitValue[0] == "") && _glacierProc != null) {
                this._glacierProc.Exited -= GlacierExited;
                this._glacierProc.Dispose();
                this._glacierProc = null;
            }

            if (HostNameChanged != null)
                HostNameChanged(this, new VsaEventArgs<string>(_hostName.Value));
        }

        /// <summary>
        /// Raised off the UI thread when the client process ends. It clears the host name, which
        /// re-enables the Local key, and it lifts the keyboard lockout.
        /// </summary>
        private void GlacierExited(object sender, EventArgs e)
        {
            _hostName.Value = "";
            ISystemDataService isds = InstrumentServiceProvider.GetService<ISystemDataService>();
            if (isds != null)
            {
                IBooleanParameter ibp = (isds["KeyboardLockout"] as IBooleanParameter);
                if (ibp != null)
                    ibp.Value = false;
            }
        }

        internal void SwitchToLocalMeas()
        {
            // "LOC" names the local measurement that the Local key returns to.
            _app.CurrentMeasurement = _app.GetMeasurement("LOC");
        }
    }
}
