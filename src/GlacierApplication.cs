using System;
using Agilent.SA.InstInterfaces;
using Agilent.SA.InstConfiguration;
using Agilent.SA.Serialize;
using Agilent.SA.Application;
using Keysight.SA.Data;
using Agilent.SA.Types;
using System.Windows.Forms;
using Agilent.SA.Glacier;
using Xsa.Measurement.Core;

namespace Agilent.SA.Glacier
{
    /// <summary>
    /// xSA application hosting the local and remote VSA measurements.
    /// </summary>
    public  class GlacierApplication : ApplicationBase
    {
        /// <summary>
        /// Constructs a GlacierApplication object.
        /// </summary>
        public GlacierApplication()
        {
            // Set xSA application name. This is the name the user sees in the application
            // listing UI
            ApplicationName = "89601 VSA";
            // Set context for help sensitive commands.

            HelpContext = 3556;
        }

        /// <summary>
        /// The measurements are created in Initialize. They are null until that has been called.
        /// </summary>
        LocalMeasurement _locMeas;

        RemoteMeasurement _remMeas;

        IMessageService _msgService;


        public override void Initialize(IApplicationInfo appInfo, string measName)
        {
            base.Initialize(appInfo, measName);

            _msgService = Agilent.SA.InstInterfaces.InstrumentServiceProvider.GetService<Agilent.SA.InstInterfaces.IMessageService>();

            // "LOC" and "REM" are the names the display and Initialize look measurements up by.
            // Renaming either one breaks those lookups.
            _locMeas = new LocalMeasurement("LOC", this, _msgService, new MeasConfig());
            _remMeas = new RemoteMeasurement("REM", this, _msgService, new MeasConfig());


            //Add measurements to application
            AddMeasurement(_locMeas);
            AddMeasurement(_remMeas);

            // Initialize the default or selected measurement sm
            IPresentation pres = Agilent.SA.InstInterfaces.InstrumentServiceProvider.GetService<Agilent.SA.InstInterfaces.IPresentation>();
            if (pres != null)
            {
                // Under a remote presentation, a requested name containing "REM" selects the
                // remote measurement. In every other case, including when there is no presentation
                // service, the local measurement is selected.
                switch (pres.CurrentPresentation)
                {
                    case UiType.Remote:
                        if (measName.Contains("REM"))
                            SetDefaultOrSelectedMeasurement(_remMeas, measName);
                        else
                            SetDefaultOrSelectedMeasurement(_locMeas, measName);
                        break;

                    default:
                        SetDefaultOrSelectedMeasurement(_locMeas, measName);
                        break;
                }
            }
            else
                SetDefaultOrSelectedMeasurement(_locMeas, measName);
        }

        /// <summary>
        /// Marks that _autoAlign and _alignAlert hold the user's settings. It keeps a second save
        /// from overwriting them with Off and None, and it makes a restore happen at most once.
        /// </summary>
        bool _alignStateSaved = false;

        AutoAlignType _autoAlign = AutoAlignType.Normal;

        AlignAlertMode _alignAlert;

        private void AutoAlignRestore()
        {
            // Without a save, the fields still hold their defaults, and writing them back would
            // override the user's settings.
            if (!_alignStateSaved)
                return;
          
            // Cleared before the service lookup. If the service is missing, the saved values are
            // dropped rather than restored later.
            _alignStateSaved = false;

            ISystemDataService sysData = InstrumentServiceProvider.GetService<ISystemDataService>();
            if (sysData != null)
            {
                IEnumParameter pm = sysData["Auto Align Type"] as IEnumParameter;
                if (pm != null)
                    pm.Value = _autoAlign;

                pm = sysData["Alert Mode"] as IEnumParameter;
                if (pm != null)
                    pm.Value = _alignAlert;
            }
        }

        private void AutoAlignOff()
        {
            this.AutoAlignOff(true);
        }

        /// <summary>
        /// With saveSettings false, alignment is forced off and nothing is saved, so a later
        /// restore does nothing.
        /// </summary>
        internal void AutoAlignOff(bool saveSettings)
        {
            // By default, if we are creating a preset application we don't want to save the settings;
            // Otherwise, we only save when this function is from outside

            ISystemDataService sysData = InstrumentServiceProvider.GetService<ISystemDataService>();
            if (sysData != null)
            {
                // The flag is set even if one or both parameters are missing. A restore then
                // writes back whatever the fields hold for the missing ones.
                if(saveSettings)
                    _alignStateSaved = true;

                IEnumParameter pm = sysData["Auto Align Type"] as IEnumParameter;
                if (pm != null)
                {
                    if(saveSettings)
                        _autoAlign = (AutoAlignType)pm.Value;
                    pm.Value = AutoAlignType.Off;
                }

                pm = sysData["Alert Mode"] as IEnumParameter;
                if (pm != null)
                {
                    if(saveSettings)
                        _alignAlert = (AlignAlertMode)pm.Value;
                    pm.Value = AlignAlertMode.None;
                }
            }
        }

        /// <summary>
        /// Makes the preset path call Start only before the first DoStart.
        /// </summary>
        bool _firstStart = true;
		
        public override void PresetDataObjects(SaveRecallType type)
        {
        
        }

        public override void PresetDataObjects(IDataDictionary dictionary, SaveRecallType type)
        {
            // Only the dictionary overload starts the application, and only when it is selected
            // and has not started yet.
            if (IsSelected && _firstStart)
                Start();
        }

        protected override void DoStart()
        {
            //hide the system data bar
            _firstStart = false;
            IFormsPresentation cp = InstrumentServiceProvider.GetService<IContainerForm>() as Agilent.SA.InstInterfaces.IFormsPresentation;
            if (cp != null)
                cp.SystemDataBarVisible(false);

            //Turn auto align off while the application runs.
            if (!_alignStateSaved)
                AutoAlignOff();

            base.DoStart();
        }

        protected override void DoStop()
        {
            // The base stop runs before restoring, so the measurements stop before alignment comes
            // back on.
            base.DoStop();
            
            //Restore auto align to the state that the user had it before the application launch.
            AutoAlignRestore();
            
            // Turn on the system data display.
            IFormsPresentation cp = InstrumentServiceProvider.GetService<IContainerForm>() as Agilent.SA.InstInterfaces.IFormsPresentation;
            if (cp != null)
                cp.SystemDataBarVisible(true);

        }





        /// The main entry point for the application.
        [STAThread]
        static void Main()
        {
            // Started on its own, it only shows this notice and exits.
            MessageBox.Show("This application must be launched from xSA.exe");
        }
    }
}
