// Stand-in for the host program's framework (service registry, services, SCPI, logging, types).
// Only the members that the plug-in calls, doing the plain thing its callers need.
using System;
using System.Collections.Generic;

namespace Agilent.SA.InstInterfaces
{
    /// <summary>Services that the host registers and the plug-in asks for by type.</summary>
    public static class InstrumentServiceProvider
    {
        static readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public static T GetService<T>() where T : class
        {
            lock (_services)
                return _services.TryGetValue(typeof(T), out object service) ? service as T : null;
        }

        /// <summary>Registers (or, with null, removes) the service asked for as T.</summary>
        public static void AddService<T>(T service) where T : class
        {
            lock (_services)
            {
                if (service == null)
                    _services.Remove(typeof(T));
                else
                    _services[typeof(T)] = service;
            }
        }
    }

    public interface IMessageService
    {
        void PostWarning(int code, string message);
        void PostError(int code, string message);
    }

    public enum UiType { Forms, Remote }

    public interface IPresentation { UiType CurrentPresentation { get; } }

    /// <summary>The main form of the host, as registered.</summary>
    public interface IContainerForm { }

    public interface IFormsPresentation { void SystemDataBarVisible(bool visible); }

    public interface ISystemDataService { object this[string name] { get; } }

    public interface IScpiServer { bool DeviceClearInProgress { get; } }

    public enum KeyType { IDD_BTN_MEAS, Mode }

    public interface IFrontPanel { void KeyEntry(KeyType key); }

    public interface IVsaConnectEvent { }

    public class VsaEventArgs<T> : EventArgs
    {
        public VsaEventArgs(T item) { Item = item; }
        public T Item { get; }
    }
}

namespace Agilent.SA.IACUI
{
    public interface IACMainForm { string Text { get; set; } }
}

namespace Agilent.SA.Types
{
    using Keysight.SA.Data;

    /// <summary>
    /// Records what each SCPI name reaches, so the host can route a typed command to it.
    /// </summary>
    public static class ScpiExtender
    {
        public static readonly Dictionary<string, object> Commands = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public static readonly Dictionary<string, object> Queries = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public static readonly Dictionary<string, ImmediateAction> Actions = new Dictionary<string, ImmediateAction>(StringComparer.OrdinalIgnoreCase);

        public static void SetScpiCommand(object parameter, string name) { lock (Commands) Commands[name] = parameter; }

        public static void SetScpiQuery(object parameter, string name) { lock (Queries) Queries[name] = parameter; }

        public static void SetImmediateActionCommand(ImmediateAction action, string name) { lock (Actions) Actions[name] = action; }
    }
}

namespace Agilent.SA.SystemInternal
{
    public class MessageLogger
    {
        public static MessageLogger Instance { get; } = new MessageLogger();

        public void PublishException(string message, Exception ex)
        {
            Console.Error.WriteLine("{0}: {1}", message, ex.Message);
        }
    }
}

namespace Agilent.SA.StateMachine
{
    public class MeasStateMachine
    {
        public enum MeasState { Idle, Running }
    }
}

namespace Agilent.SA.InstConfiguration
{
    public enum AutoAlignType { Normal, Off }

    public enum AlignAlertMode { None, TimeTemperature }
}

namespace Agilent.SA.Serialize
{
    public enum SaveRecallType { State }

    public interface IDataDictionary { }
}

namespace Xsa.Measurement.Core
{
    public interface IMeasConfig { }

    public class MeasConfig : IMeasConfig { }
}

namespace Keysight.SA.InstConfInterfaces
{
    public enum ProductFamilyEnum { Benchtop, Modular }
}

namespace Agilent.SA.SystemApplication
{
    public static class SystemInfo
    {
        public static Keysight.SA.InstConfInterfaces.ProductFamilyEnum ProductFamily { get; set; }
    }
}

namespace Agilent.Vsa.Instrument.Status
{
    [Flags]
    public enum StatusBitsType { STB_ERR = 0x04 }
}

namespace Agilent.Vsa.Instrument
{
    using Agilent.Vsa.Instrument.Status;

    /// <summary>The instrument's status source: the host reports status bits, listeners hear them.</summary>
    public class InstrumentStatus
    {
        public event Action<StatusBitsType> StatusChanged;

        public void Report(StatusBitsType status) { StatusChanged?.Invoke(status); }
    }
}

namespace Syncfusion.Windows.Forms.Tools
{
    /// <summary>Stand-in of the docking manager that views hold: it keeps the layout it is given.</summary>
    public class DockingManager : System.ComponentModel.Component, System.ComponentModel.ISupportInitialize
    {
        public System.IO.MemoryStream DockLayoutStream { get; set; }

        public void BeginInit() { }

        public void EndInit() { }
    }
}
