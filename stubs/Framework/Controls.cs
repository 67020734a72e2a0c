// Stand-in for the host program's framework: display and softkey controls
// (Agilent.SA.Application.Controls, Agilent.SA.AppCommon). Only the members that the plug-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Agilent.SA.AppCommon;
using Agilent.SA.Application;
using Keysight.SA.Data;
using Syncfusion.Windows.Forms.Tools;

namespace Agilent.SA.Application.Controls
{
    public enum InstrumentStyle { Default }

    public interface IApplicationView { }

    /// <summary>
    /// The application's display: one container per measurement, the current one shown.
    /// </summary>
    public class ApplicationView : UserControl, IApplicationView
    {
        readonly Dictionary<IMeasurement, MeasurementViewContainer> _views = new Dictionary<IMeasurement, MeasurementViewContainer>();
        MeasurementViewContainer _active;
        protected MeasurementViewContainer _currentMeasView;

        /// <summary>Raised with each key that reaches the host's key handling.</summary>
        public event Action<Keys> KeysProcessed;

        public ApplicationView(InstrumentStyle style, IApplication app)
        {
            Application = app;
            if (app is ApplicationBase appBase)
                appBase.CurrentMeasurementChanged += (sender, e) => ShowCurrentMeasurement();
        }

        public IApplication Application { get; }

        public void AddView(IMeasurement meas, MeasurementViewContainer view)
        {
            _views[meas] = view;
            view.Dock = DockStyle.Fill;
            view.Visible = false;
            Controls.Add(view);
        }

        /// <summary>Shows the container and tells it that its active view was displayed.</summary>
        public MeasurementViewContainer ActiveMeasurementView
        {
            get { return _active; }
            set
            {
                if (_active != null && _active != value)
                    _active.Visible = false;
                _active = value;
                if (value == null)
                    return;
                value.Visible = true;
                value.BringToFront();
                value.OnActiveViewDisplayed();
            }
        }

        void ShowCurrentMeasurement()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(ShowCurrentMeasurement));
                return;
            }
            if (Application.CurrentMeasurement != null && _views.TryGetValue(Application.CurrentMeasurement, out MeasurementViewContainer view))
                ActiveMeasurementView = view;
        }

        /// <summary>Where the host sends the key presses of its form.</summary>
        public void ProcessKeys(Keys keys) { InternalProcessKeys(keys); }

        protected virtual void InternalProcessKeys(Keys keys) { KeysProcessed?.Invoke(keys); }
    }

    public class MeasurementViewContainer : UserControl
    {
        /// <summary>Raised when the host shows this container.</summary>
        public event EventHandler ActiveViewDisplayed;

        public MeasurementViewContainer(IMeasurement theMeas, IApplicationView parentView) { }

        public SoftPanel DefaultPanel { get; set; }

        protected void AddView(ResultsView view)
        {
            view.Dock = DockStyle.Fill;
            view.Visible = false;
            Controls.Add(view);
        }

        protected void ActiveView(ResultsView view)
        {
            foreach (Control c in Controls)
                c.Visible = c == view;
        }

        internal void OnActiveViewDisplayed() { ActiveViewDisplayed?.Invoke(this, EventArgs.Empty); }

        public new bool InvokeRequired { get { return WindowThread.InvokeRequired(this); } }
    }

    public class ResultsView : UserControl
    {
        protected DockingManager _dockingManager = new DockingManager();

        public string ViewName { get; set; }

        public new bool InvokeRequired { get { return WindowThread.InvokeRequired(this); } }
    }

    /// <summary>
    /// InvokeRequired as Windows answers it: a control without a window of its own asks the nearest
    /// parent that has one. Mono answers false for it, so a hidden view would run another thread's
    /// call there, beside the form's thread painting the view's text box.
    /// </summary>
    static class WindowThread
    {
        public static bool InvokeRequired(Control control)
        {
            while (control != null && !control.IsHandleCreated)
                control = control.Parent;
            return control != null && control.InvokeRequired;
        }
    }

    /// <summary>The softkey context: the panel whose keys the host shows.</summary>
    public static class PanelBase
    {
        /// <summary>The host's softkey area: a call from another thread is handed to its thread.</summary>
        public static Control SoftkeyHost { get; set; }

        public static SoftPanel Current { get; private set; }

        public static event EventHandler ContextChanged;

        public static void SetContext(SoftPanel panel)
        {
            Control host = SoftkeyHost;
            if (host != null && host.InvokeRequired)
            {
                host.BeginInvoke(new Action<SoftPanel>(SetContext), panel);
                return;
            }
            SoftPanel previous = Current;
            Current = panel;
            if (previous != null && previous != panel)
                previous.OnContext(false);
            panel.OnContext(true);
            ContextChanged?.Invoke(panel, EventArgs.Empty);
        }
    }
}

namespace Agilent.SA.AppCommon
{
    public enum ImmediateActionStyle { Normal, PreviousBranch, PreviousMenu, ShowLabel }

    public enum SoftKeyStates { Unselected, Selected, MEnabled }

    public enum SoftKeyPosition { A, B, C, D, E, F }

    /// <summary>A panel of up to six keys, placed by their Position.</summary>
    public class SoftPanel : UserControl
    {
        public event EventHandler ActiveContext;
        public event EventHandler InActiveContext;
        public event EventHandler ActivePreviousContext;

        public string Title { get; set; }

        internal void OnContext(bool active)
        {
            (active ? ActiveContext : InActiveContext)?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            int height = Height / 6;
            foreach (Control c in Controls)
                if (c is ImmediateActionButton key)
                    key.SetBounds(0, (int)key.Position * height, Width, height - 4);
        }
    }

    /// <summary>A softkey. A click while it is not Enabled raises DisabledClick instead of Click.</summary>
    public class ImmediateActionButton : Button
    {
        bool _enabled = true;
        string _supplementalText;

        public event EventHandler DisabledClick;

        public new bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                ForeColor = value ? SystemColors.ControlText : SystemColors.GrayText;
            }
        }

        public string SupplementalText
        {
            get { return _supplementalText; }
            set { _supplementalText = value; Invalidate(); }
        }

        public SoftKeyPosition Position { get; set; }
        public SoftKeyStates KeyState { get; set; }
        public ImmediateActionStyle ButtonStyle { get; set; }
        public bool BoolEnabled { get; set; }
        public bool BoolValue { get; set; }
        public object BranchContextInfo { get; set; }
        public bool DataEnabled { get; set; }
        public string DataText { get; set; }
        public bool EnumEnabled { get; set; }
        public object EnumValue { get; set; }
        public int HelpContext { get; set; }
        public string Hint { get; set; }
        public Image KeyImage { get; set; }
        public string LabelText1 { get; set; }
        public string LabelText2 { get; set; }
        public string LabelText3 { get; set; }
        public int RotarySelected { get; set; }
        public object ScpiCommands { get; set; }
        public object ScpiQueries { get; set; }
        public object SelectedBooleanParameter { get; set; }
        public object SelectedDataParameter { get; set; }
        public object SelectedEnumParameter { get; set; }
        public bool SelectedKeyState { get; set; }
        public string SupplementalText2 { get; set; }
        public ContentAlignment TextAlignment { get; set; }
        public bool UserEnabled { get; set; }

        protected override void OnClick(EventArgs e)
        {
            if (_enabled)
                base.OnClick(e);
            else
                DisabledClick?.Invoke(this, e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (KeyState == SoftKeyStates.Selected)
                e.Graphics.DrawRectangle(Pens.Blue, 2, 2, Width - 5, Height - 5);
            if (!string.IsNullOrEmpty(_supplementalText))
                TextRenderer.DrawText(e.Graphics, _supplementalText, Font, new Rectangle(0, Height / 2, Width, Height / 2), ForeColor);
        }
    }

    public class OneOfNSelectionButton : ImmediateActionButton
    {
        public object SelectedStringParameter { get; set; }
    }

    /// <summary>Keys of which one is selected: the one whose index is the parameter's value.</summary>
    public class OneOfNButtonCollection : IEnumerable<OneOfNSelectionButton>
    {
        readonly List<OneOfNSelectionButton> _buttons = new List<OneOfNSelectionButton>();
        IEnumParameter _selected;

        public void Add(OneOfNSelectionButton button) { _buttons.Add(button); }

        public IEnumParameter SelectedEnumParameter
        {
            get { return _selected; }
            set
            {
                _selected = value;
                int index = Convert.ToInt32(value.Value);
                for (int i = 0; i < _buttons.Count; i++)
                {
                    _buttons[i].KeyState = i == index ? SoftKeyStates.Selected : SoftKeyStates.Unselected;
                    _buttons[i].Invalidate();
                }
            }
        }

        public IEnumerator<OneOfNSelectionButton> GetEnumerator() { return _buttons.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// A rich text box that appends text in a given font and colour. It keeps no reference to the
    /// caller's font, which may be disposed at once: Mono's text box keeps the font it is given, so
    /// it gets a copy.
    /// </summary>
    public class RichTextBoxEx : RichTextBox
    {
        public Color HiglightColor { get; set; }

        public Color TextColor { get; set; }

        public void AppendTextAsRtf(string text) { AppendTextAsRtf(text, Font, TextColor); }

        public void AppendTextAsRtf(string text, Font font) { AppendTextAsRtf(text, font, TextColor); }

        public void AppendTextAsRtf(string text, Font font, Color color)
        {
            int start = TextLength;
            AppendText(text);
            Select(start, TextLength - start);
            SelectionFont = new Font(font, font.Style);
            SelectionColor = color;
            Select(TextLength, 0);
        }
    }
}
