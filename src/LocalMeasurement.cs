using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Agilent.SA.Application;
using Agilent.SA.InstInterfaces;
using Agilent.SA.StateMachine;
using Agilent.SA.Types;
using Agilent.Vsa.Instrument;
using Agilent.Vsa.Instrument.Status;
using Keysight.SA.Data;
using Xsa.InstConfiguration;
using Xsa.Measurement.Core;

namespace Agilent.SA.Glacier
{
    /// <summary>
    /// The local VSA measurement: its keys start the outside analysis program, whose boot log comes
    /// back through a named pipe.
    /// </summary>
    public class LocalMeasurement : MeasurementBase
    {
        public delegate void GlacierBootStartHandler();
        public delegate void GlacierBootMsgHandler(string msg);
        public delegate void GlacierBootStopHandler(bool hadError);
        public delegate void GlacierTerminatedHandler(bool normalExit);
        public delegate void GlacierStatusHandler(StatusBitsType eStat);
        public delegate void VsaStartHandler();

        public event GlacierBootStartHandler GlacierBootStart;
        public event GlacierBootMsgHandler GlacierBootMsg;
        public event GlacierBootStopHandler GlacierBootStop;
        public event GlacierTerminatedHandler GlacierTerminated;
        public event GlacierStatusHandler GlacierStatusChange;
        public event VsaStartHandler VsaStart;

        /// <summary>The Local measurement has been started or stopped</summary>
        public event EventHandler<VsaEventArgs<bool>> StartStop;

        /// <summary>Key A's installation: its Version and ExePath, below the vendor's Software key.</summary>
        public const string GlacierAKey = "VSA\\Setup\\";

        /// <summary>Key B's installations: one sub key each, with its Build and ExePath.</summary>
        public const string GlacierBKey = "VSA\\Installation\\";

        /// <summary>The value that holds the full path of an installation's program.</summary>
        public const string ExePathValue = "ExePath";

        /// <summary>The lowest version of key A's program that this firmware works with.</summary>
        public static readonly Version MinGlacierVersion = new Version(15, 0);

        /// <summary>The boot pipe: its full name, and the short name the program is started with.</summary>
        public const string BootPipeShortName = "GlacierBoot";
        public const string BootPipeName = "\\\\.\\pipe\\" + BootPipeShortName;

        private IMessageService _msgService;
        private ImmediateAction _vsaStartAction = new ImmediateAction();
        private Process _glacierProc;
        private ManualResetEvent _bootDone = new ManualResetEvent(true);

        [DllImport("user32", EntryPoint = "SetForegroundWindow")]
        static extern bool SetForegroundWindow(int hWnd);

        public LocalMeasurement(string name, IApplication parentApp, IMessageService msgService, IMeasConfig measConfig)
            : base(name, parentApp, true, measConfig)
        {
            ScpiName = "LOCal";
            DisplayName = "Local VSA";

            _msgService = msgService;

            // :VSAStart starts the program the way key A does.
            _vsaStartAction.CallbackDelegate = new VoidVoidDelegate(OnVsaStart);
            ScpiExtender.SetImmediateActionCommand(_vsaStartAction, ":VSAStart");
            _vsaStartAction.IsArray = false;

            InstrumentStatus status = InstrumentServiceProvider.GetService<InstrumentStatus>();
            if (status != null)
                status.StatusChanged += OnStatusChanged;

            Initialize();

            IsRunning = false;
        }

        private delegate void VoidVoidDelegate();

        private void OnVsaStart()
        {
            if (VsaStart != null)
                VsaStart();
        }

        private void OnStatusChanged(StatusBitsType eStat)
        {
            if (GlacierStatusChange != null)
                GlacierStatusChange(eStat);
        }

        public bool IsRunning { get; private set; }

        /// <summary>True from a start until the boot log ends.</summary>
        public bool IsGlacierStarting { get; private set; }

        /// <summary>True while the program runs.</summary>
        public bool IsGlacierRunning { get; private set; }

        private string GlacierAVersion
        {
            get
            {
                string version;
                RegHelper.TryGetSubKeyValue(RegistryKeys.Local_Machine, "Version", GlacierAKey, out version, false);
                return version;
            }
        }

        private string GlacierAPath
        {
            get
            {
                string path;
                RegHelper.TryGetSubKeyValue(RegistryKeys.Local_Machine, ExePathValue, GlacierAKey, out path, "");
                return path;
            }
        }

        /// <summary>
        /// The program of the key B installation with the highest Build: the current user's list
        /// first, else the local machine's.
        /// </summary>
        private string GlacierBPath
        {
            get
            {
                RegistryKeys regKey = RegistryKeys.Current_User;
                string[] subKeys;
                if (!RegHelper.TryGetSubKeyNames(regKey, GlacierBKey, out subKeys))
                {
                    regKey = RegistryKeys.Local_Machine;
                    RegHelper.TryGetSubKeyNames(regKey, GlacierBKey, out subKeys);
                }
                Version latest = new Version(0, 0);
                string path = "";
                foreach (string versionKey in subKeys ?? new string[0])
                {
                    string build;
                    RegHelper.TryGetSubKeyValue(regKey, "Build", GlacierBKey + versionKey, out build, "0.0");
                    Version v = new Version(build);
                    if (v > latest)
                    {
                        latest = v;
                        RegHelper.TryGetSubKeyValue(regKey, ExePathValue, GlacierBKey + versionKey, out path, "");
                    }
                }
                return path;
            }
        }

        /// <summary>Key A's version is registered but its program is not on disk yet.</summary>
        public bool InstallIncomplete
        {
            get { return !string.IsNullOrEmpty(GlacierAVersion) && !File.Exists(GlacierAPath); }
        }

        /// <summary>False only when key A's registered version is below MinGlacierVersion.</summary>
        public bool AllowGlacier
        {
            get
            {
                string version = GlacierAVersion;
                return string.IsNullOrEmpty(version) || new Version(version) >= MinGlacierVersion;
            }
        }

        public void PostWarningMsg(GlacierError err, string msg)
        {
            if (_msgService != null)
                _msgService.PostWarning((int)err, msg);
        }

        public void PostErrorMsg(GlacierError err, string msg)
        {
            if (_msgService != null)
                _msgService.PostError((int)err, msg);
        }

        /// <summary>
        /// "A" or "B" starts that installation's program when none runs; "" brings the running
        /// program's window forward.
        /// </summary>
        public void OnStartButton(string which)
        {
            if (which == "")
            {
                if (_glacierProc != null && IsGlacierRunning)
                    SetForegroundWindow(_glacierProc.MainWindowHandle.ToInt32());
                return;
            }
            if (IsGlacierRunning || IsGlacierStarting)
                return;

            string exePath = (which == "A") ? GlacierAPath : GlacierBPath;
            if (string.IsNullOrEmpty(exePath) || !File.Exists(exePath))
            {
                StartFailed("VSA software not found: " + exePath);
                return;
            }

            int pipe = PipeUtil.OpenReadPipe(BootPipeName);
            IsGlacierStarting = true;
            _bootDone.Reset();
            Process proc = new Process();
            try
            {
                proc.StartInfo.FileName = exePath;
                proc.StartInfo.Arguments = BootPipeShortName;
                proc.StartInfo.UseShellExecute = false;
                proc.EnableRaisingEvents = true;
                proc.Exited += GlacierProcExited;
                _glacierProc = proc;
                proc.Start();
                IsGlacierRunning = true;
            }
            catch (Exception ex)
            {
                IsGlacierStarting = false;
                _glacierProc = null;
                _bootDone.Set();
                PipeUtil.CloseReadPipe(pipe);
                StartFailed("Unable to start VSA software: " + ex.Message);
                return;
            }

            if (GlacierBootStart != null)
                GlacierBootStart();
            Thread bootThread = new Thread(() => ReadBootLog(pipe, proc));
            bootThread.IsBackground = true;
            bootThread.Start();
        }

        private void StartFailed(string msg)
        {
            PostErrorMsg(GlacierError.GLACIER_ERR, msg);
            if (GlacierTerminated != null)
                GlacierTerminated(false);
        }

        /// <summary>
        /// Raises each boot message until the program closes the pipe (a normal end) or exits
        /// first (an error).
        /// </summary>
        private void ReadBootLog(int pipe, Process proc)
        {
            bool hadError;
            while (true)
            {
                string msg;
                PipeUtil.ReadPipeResult result = PipeUtil.ReadPipe(pipe, out msg);
                if (result == PipeUtil.ReadPipeResult.True)
                {
                    if (GlacierBootMsg != null)
                        GlacierBootMsg(msg);
                    continue;
                }
                // A program that dies closes the pipe as it goes: a break as it exits is its exit.
                if (result == PipeUtil.ReadPipeResult.Broken)
                {
                    hadError = proc.WaitForExit(250);
                    break;
                }
                if (proc.HasExited)
                {
                    hadError = true;
                    break;
                }
                Thread.Sleep(50);
            }
            PipeUtil.CloseReadPipe(pipe);
            IsGlacierStarting = false;
            if (GlacierBootStop != null)
                GlacierBootStop(hadError);
            _bootDone.Set();
        }

        /// <summary>
        /// Process raises Exited on the thread that first sees the end, which may be the boot
        /// reader in its HasExited or WaitForExit: the wait for the boot's end runs on a pool
        /// thread, so that the boot reader never waits for itself.
        /// </summary>
        private void GlacierProcExited(object sender, EventArgs e)
        {
            Process proc = (Process)sender;
            ThreadPool.QueueUserWorkItem(state =>
            {
                // The boot ends before the end of the program is told.
                _bootDone.WaitOne();
                bool normalExit = proc.ExitCode == 0;
                IsGlacierRunning = false;
                _glacierProc = null;
                if (GlacierTerminated != null)
                    GlacierTerminated(normalExit);
            });
        }

        private void OnMeasStartStop(bool isRunning)
        {
            if (StartStop != null)
                StartStop(this, new VsaEventArgs<bool>(isRunning));
        }

        public override void Start()
        {
            IsRunning = true;
            OnMeasStartStop(IsRunning);
        }

        public override void Stop()
        {
            IsRunning = false;
            OnMeasStartStop(IsRunning);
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
    }
}
