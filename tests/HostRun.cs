using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Agilent.SA.AppCommon;
using Agilent.SA.Glacier;
using Agilent.SA.InstInterfaces;
using Agilent.SA.SystemApplication;
using HostStandIn;

namespace Glacier.Tests
{
    /// <summary>The stand-in host started as its Main starts it, its console lines kept.</summary>
    sealed class HostRun : IDisposable
    {
        public const string CloseMs = "ANALYSIS_STANDIN_CLOSE_MS";
        readonly StringWriter _output = new StringWriter();
        readonly TextWriter _console = Console.Out;
        /// <summary>The pool threads that the test runner keeps busy, counted before the plug-in starts.</summary>
        readonly int _runnerWorkers = BusyWorkers();
        public readonly HostForm Form;

        public HostRun(string measName = "LOC", UiType ui = UiType.Forms)
        {
            Console.SetOut(TextWriter.Synchronized(_output));
            Form = HostProgram.Start(measName, ui);
            Form.Show();
            Pump(100);
        }

        public LocalMeasurement Local { get { return (LocalMeasurement)Form.App.GetMeasurement("LOC"); } }

        public RemoteMeasurement Remote { get { return (RemoteMeasurement)Form.App.GetMeasurement("REM"); } }

        public string[] Lines { get { return _output.ToString().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.TrimEnd('\r')).ToArray(); } }

        public ImmediateActionButton Key(string name) { return (ImmediateActionButton)Find("", name); }

        /// <summary>A control of the view (LocalView or RemoteView) or of the whole form.</summary>
        public Control Find(string view, string name)
        {
            Control parent = view == "" ? Form : Form.Controls.Find(view, true)[0];
            return parent.Controls.Find(name, true)[0];
        }

        public static void Pump(int ms)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Runs the form's queue until the condition holds (or ten seconds pass).</summary>
        public static bool WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 10000)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return condition();
        }

        public bool WaitForLine(string line) { return WaitFor(() => Lines.Contains(line)); }

        static int BusyWorkers()
        {
            int free, freeIo, max, maxIo;
            ThreadPool.GetAvailableThreads(out free, out freeIo);
            ThreadPool.GetMaxThreads(out max, out maxIo);
            return max - free;
        }

        /// <summary>
        /// The plug-in's delayed work (pool threads that sleep, then call the host) ends, and what it
        /// handed to the form's thread runs. Once the last item queued here runs, every earlier one
        /// has started.
        /// </summary>
        public void Settle()
        {
            ManualResetEvent queued = new ManualResetEvent(false);
            ThreadPool.QueueUserWorkItem(state => queued.Set());
            WaitFor(() => queued.WaitOne(0) && BusyWorkers() <= _runnerWorkers);
            Application.DoEvents();
        }

        public void Dispose()
        {
            // None of the plug-in's delayed work reaches the next test's host.
            Settle();
            Form.Close();
            Form.Dispose();
            Console.SetOut(_console);
            Installations.Clear();
            SystemInfo.ProductFamily = default(Keysight.SA.InstConfInterfaces.ProductFamilyEnum);
            Environment.SetEnvironmentVariable(CloseMs, null);
        }
    }

    /// <summary>What a LocalMeasurement raises, in order.</summary>
    sealed class LocalEvents
    {
        readonly List<string> _events = new List<string>();

        public LocalEvents(LocalMeasurement meas)
        {
            meas.GlacierBootStart += () => Add("boot start");
            meas.GlacierBootMsg += msg => Add("boot: " + msg);
            meas.GlacierBootStop += hadError => Add("boot stop " + hadError);
            meas.GlacierTerminated += normalExit => Add("terminated " + normalExit);
        }

        void Add(string e) { lock (_events) _events.Add(e); }

        public string[] All { get { lock (_events) return _events.ToArray(); } }

        public bool WaitFor(string e) { return HostRun.WaitFor(() => All.Contains(e)); }

        /// <summary>Kills the analysis program, whose process its first boot line names.</summary>
        public void KillProgram()
        {
            HostRun.WaitFor(() => All.Any(e => e.Contains("process ")));
            string first = All.First(e => e.Contains("process "));
            using (Process kill = Process.Start("kill", "-9 " + first.Substring(first.LastIndexOf(' ') + 1)))
                kill.WaitForExit();
        }
    }
}
