// Stand-in for the instrument's host program: it registers the services that the plug-in asks
// for, starts the plug-in's application as the host does, shows its display and softkeys, routes
// SCPI lines typed on standard input, and prints what the plug-in does to the host on its console.
//   Host [measName] [forms|remote]       (default: LOC forms)
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Agilent.SA.AppCommon;
using Agilent.SA.Application;
using Agilent.SA.Application.Controls;
using Agilent.SA.Glacier;
using Agilent.SA.IACUI;
using Agilent.SA.InstConfiguration;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Serialize;
using Agilent.SA.Types;
using Agilent.Vsa.Instrument;
using Agilent.Vsa.Instrument.Status;
using Keysight.SA.Data;

namespace HostStandIn
{
    /// <summary>The main form: a display area, a softkey area, a system data bar and a message line.</summary>
    public class HostForm : Form, IContainerForm, IFormsPresentation, IACMainForm, IMessageService
    {
        public readonly Panel DisplayArea = new Panel { Dock = DockStyle.Fill };
        public readonly Panel SoftkeyArea = new Panel { Dock = DockStyle.Right, Width = 150 };
        public readonly Label SystemDataBar = new Label { Dock = DockStyle.Top, Height = 22, Text = "System data", BackColor = Color.LightSteelBlue };
        public readonly Label MessageLine = new Label { Dock = DockStyle.Bottom, Height = 22 };

        public HostForm()
        {
            Size = new Size(860, 600);
            Controls.Add(DisplayArea);
            Controls.Add(SoftkeyArea);
            Controls.Add(SystemDataBar);
            Controls.Add(MessageLine);
            PanelBase.ContextChanged += ShowSoftkeys;
        }

        public GlacierApplication App { get; set; }

        public GlacierAppDisplay Display { get; set; }

        void ShowSoftkeys(object sender, EventArgs e)
        {
            SoftPanel panel = (SoftPanel)sender;
            SoftkeyArea.Controls.Clear();
            panel.Dock = DockStyle.Fill;
            SoftkeyArea.Controls.Add(panel);
            Console.WriteLine("softkeys: " + panel.Title);
        }

        /// <summary>
        /// The host takes its title and its front panel keys on the form's thread alone: a call
        /// from another thread is marked so on the console.
        /// </summary>
        public static string ThreadMark(Control owner) { return owner.InvokeRequired ? " (off the form's thread)" : ""; }

        void OnFormThread(Action action)
        {
            if (InvokeRequired)
                BeginInvoke(action);
            else
                action();
        }

        public void SystemDataBarVisible(bool visible)
        {
            OnFormThread(() => SystemDataBar.Visible = visible);
            Console.WriteLine("system data bar: " + (visible ? "shown" : "hidden"));
        }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                OnFormThread(() => base.Text = value);
                Console.WriteLine("title: " + value + ThreadMark(this));
            }
        }

        public void PostWarning(int code, string message) { Post("warning", code, message); }

        public void PostError(int code, string message) { Post("error", code, message); }

        void Post(string kind, int code, string message)
        {
            string line = kind + " " + code + ": " + message;
            OnFormThread(() => MessageLine.Text = line);
            Console.WriteLine("message: " + line);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            Display?.ProcessKeys(keyData);
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            App?.Stop();
            base.OnFormClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            PanelBase.ContextChanged -= ShowSoftkeys;
            base.Dispose(disposing);
        }
    }

    public class SystemData : ISystemDataService
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public SystemData()
        {
            Add("Auto Align Type", new EnumParameter<AutoAlignType> { Value = AutoAlignType.Normal });
            Add("Alert Mode", new EnumParameter<AlignAlertMode> { Value = AlignAlertMode.TimeTemperature });
            Add("KeyboardLockout", new BooleanParameter());
        }

        void Add<T>(string name, Parameter<T> parameter)
        {
            _values[name] = parameter;
            parameter.ValueChanged += (sender, e) => Console.WriteLine("system data: " + name + " = " + parameter.Value);
        }

        public object this[string name] { get { return _values.TryGetValue(name, out object value) ? value : null; } }
    }

    public class Presentation : IPresentation
    {
        public Presentation(UiType ui) { CurrentPresentation = ui; }

        public UiType CurrentPresentation { get; }
    }

    public class FrontPanel : IFrontPanel
    {
        readonly Control _owner;

        public FrontPanel(Control owner) { _owner = owner; }

        public void KeyEntry(KeyType key) { Console.WriteLine("front panel key: " + key + HostForm.ThreadMark(_owner)); }
    }

    public class ScpiServer : IScpiServer
    {
        public bool DeviceClearInProgress { get; set; }
    }

    class AppInfo : IApplicationInfo { }

    class DataDictionary : IDataDictionary { }

    public static class HostProgram
    {
        /// <summary>Registers the services and starts the plug-in's application as the host does.</summary>
        public static HostForm Start(string measName, UiType ui)
        {
            HostForm form = new HostForm();
            InstrumentServiceProvider.AddService<IContainerForm>(form);
            InstrumentServiceProvider.AddService<IMessageService>(form);
            InstrumentServiceProvider.AddService<ISystemDataService>(new SystemData());
            InstrumentServiceProvider.AddService<IPresentation>(new Presentation(ui));
            InstrumentServiceProvider.AddService<IFrontPanel>(new FrontPanel(form));
            InstrumentServiceProvider.AddService<IScpiServer>(new ScpiServer());
            InstrumentServiceProvider.AddService(new InstrumentStatus());
            PanelBase.SoftkeyHost = form;

            GlacierApplication app = new GlacierApplication();
            app.Initialize(new AppInfo(), measName);
            form.App = app;
            form.Display = new GlacierAppDisplay(InstrumentStyle.Default, app) { Dock = DockStyle.Fill };
            form.Display.KeysProcessed += keys => Console.WriteLine("host key: " + keys);
            form.DisplayArea.Controls.Add(form.Display);

            app.IsSelected = true;
            app.PresetDataObjects(new DataDictionary(), SaveRecallType.State);
            return form;
        }

        /// <summary>
        /// Runs one line: "NAME value" sets, "NAME?" answers, "NAME" runs an immediate action, and
        /// "STATUS bits" reports an instrument status. Returns the answer, or null.
        /// </summary>
        public static string Execute(string line)
        {
            line = line.Trim();
            int space = line.IndexOf(' ');
            string name = space < 0 ? line : line.Substring(0, space);
            string value = space < 0 ? null : line.Substring(space + 1).Trim();
            if (name == "STATUS" && value != null)
            {
                StatusBitsType bits = (StatusBitsType)Enum.Parse(typeof(StatusBitsType), value);
                InstrumentServiceProvider.GetService<InstrumentStatus>().Report(bits);
                return null;
            }
            if (name.EndsWith("?") && ScpiExtender.Queries.TryGetValue(name.TrimEnd('?'), out object query))
            {
                if (query is IBooleanParameter flag)
                    return flag.Value ? "1" : "0";
                return ((IStringParameter)query).Value;
            }
            if (value != null && ScpiExtender.Commands.TryGetValue(name, out object command))
            {
                // Only "1" or "ON" (any case) gives true here, and any other text, such as "2" or
                // "XYZ", gives false without an error. A SCPI boolean parameter reads any non-zero
                // number as ON and rejects text that is neither ON nor OFF.
                if (command is IBooleanParameter flag)
                    flag.Value = value == "1" || value.Equals("ON", StringComparison.OrdinalIgnoreCase);
                else
                    ((IStringParameter)command).Value = value;
                return null;
            }
            if (value == null && ScpiExtender.Actions.TryGetValue(name, out ImmediateAction action))
            {
                action.CallbackDelegate.DynamicInvoke();
                return null;
            }
            return line.Length == 0 ? null : "error: undefined header " + name;
        }

        [STAThread]
        static void Main(string[] args)
        {
            string measName = args.Length > 0 ? args[0] : "LOC";
            UiType ui = args.Length > 1 && args[1] == "remote" ? UiType.Remote : UiType.Forms;
            Application.EnableVisualStyles();
            HostForm form = Start(measName, ui);
            form.Text = "Host (stand-in)";
            Thread scpi = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string answer = (string)form.Invoke(new Func<string>(() => Execute(line)));
                    if (answer != null)
                        Console.WriteLine(answer);
                }
            });
            scpi.IsBackground = true;
            form.Shown += (sender, e) => scpi.Start();
            Application.Run(form);
        }
    }
}
