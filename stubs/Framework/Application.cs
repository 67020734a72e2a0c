// Stand-in for the host program's framework: applications and measurements
// (Agilent.SA.Application). Only the members that the plug-in calls.
using System;
using System.Collections.Generic;
using Agilent.SA.Serialize;
using Agilent.SA.StateMachine;
using Xsa.Measurement.Core;

namespace Agilent.SA.Application
{
    public interface IApplicationInfo { }

    public interface IMeasurement
    {
        string Name { get; }
        void Start();
        void Stop();
    }

    public interface IApplication
    {
        IMeasurement CurrentMeasurement { get; set; }
        IMeasurement GetMeasurement(string name);
    }

    /// <summary>
    /// An application of the host: it holds measurements, and runs the current one while started.
    /// </summary>
    public abstract class ApplicationBase : IApplication
    {
        readonly List<IMeasurement> _measurements = new List<IMeasurement>();
        IMeasurement _current;

        /// <summary>Raised when another measurement becomes the current one.</summary>
        public event EventHandler CurrentMeasurementChanged;

        public string ApplicationName { get; set; }

        public int HelpContext { get; set; }

        /// <summary>Set by the host when the user selects this application.</summary>
        public bool IsSelected { get; set; }

        bool IsStarted { get; set; }

        public virtual void Initialize(IApplicationInfo appInfo, string measName) { }

        protected void AddMeasurement(IMeasurement meas) { _measurements.Add(meas); }

        protected void SetDefaultOrSelectedMeasurement(IMeasurement meas, string measName) { _current = meas; }

        public IMeasurement GetMeasurement(string name)
        {
            return _measurements.Find(m => m.Name == name);
        }

        /// <summary>While the application runs, the old measurement stops and the new one starts.</summary>
        public IMeasurement CurrentMeasurement
        {
            get { return _current; }
            set
            {
                if (value == _current)
                    return;
                if (IsStarted)
                    _current?.Stop();
                _current = value;
                if (IsStarted)
                    _current?.Start();
                CurrentMeasurementChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public abstract void PresetDataObjects(SaveRecallType type);

        public abstract void PresetDataObjects(IDataDictionary dictionary, SaveRecallType type);

        public void Start() { DoStart(); }

        public void Stop() { DoStop(); }

        protected virtual void DoStart()
        {
            IsStarted = true;
            _current?.Start();
        }

        protected virtual void DoStop()
        {
            _current?.Stop();
            IsStarted = false;
        }
    }

    public class MeasurementViewAdapter
    {
        public enum DisplayTitleScpi { RemoteMeasurement }

        public void InitializeDisplayTitle(string title, DisplayTitleScpi scpi) { }
    }

    public abstract class MeasurementBase : IMeasurement
    {
        protected MeasurementViewAdapter _viewAdapter;

        protected MeasurementBase(string name, IApplication app, bool isDefault, IMeasConfig config)
        {
            Name = name;
        }

        public string Name { get; }

        public string ScpiName { get; set; }

        public string DisplayName { get; set; }

        /// <summary>Whether this measurement holds the instrument's hardware.</summary>
        public bool HasPhysicsLocks { get; private set; }

        protected virtual void Initialize() { _viewAdapter = new MeasurementViewAdapter(); }

        public abstract void Start();

        public abstract void Stop();

        protected void ClaimPhysicsLocks() { HasPhysicsLocks = true; }

        protected void ReleasePhysicsLocks() { HasPhysicsLocks = false; }

        protected abstract void OnAcquisition();

        protected abstract void OnProcessResults();

        protected abstract void OnAbort(MeasStateMachine.MeasState lastState);

        protected abstract void OnSetup();
    }
}
