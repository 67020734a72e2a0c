using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Agilent.SA.AppCommon;
using Agilent.SA.Application.Controls;
using Agilent.SA.Glacier;
using Agilent.SA.InstInterfaces;
using HostStandIn;
using Keysight.SA.Data;
using Xunit;

namespace Glacier.Tests
{
    public class HostTests
    {
        /// <summary>
        /// Find indexes the first match, so a view without rtbMessage throws
        /// IndexOutOfRangeException rather than giving null.
        /// </summary>
        static string Message(HostRun host) { return host.Find("RemoteView", "rtbMessage").Text; }

        /// <summary>
        /// Lines splits the whole captured output anew on each call, so a count taken earlier marks
        /// a start. For example, with 12 lines counted before an action, After(host, 12) yields
        /// only the lines printed since.
        /// </summary>
        static string[] After(HostRun host, int line) { return host.Lines.Skip(line).ToArray(); }

        [Fact]
        public void InitializeSelectsTheMeasurementThatThePresentationAsksFor()
        {
            // Asking for REM under a Forms presentation still makes the local measurement current,
            // though the remote one exists and its container stays hidden.
            using (HostRun host = new HostRun("REM"))
            {
                Assert.Same(host.Local, host.Form.App.CurrentMeasurement);
                Assert.NotNull(host.Remote);
                Assert.True(host.Form.Display.Controls.OfType<LocalMeasViewContainer>().Single().Visible);
                Assert.False(host.Form.Display.Controls.OfType<RemoteMeasViewContainer>().Single().Visible);
            }
            using (HostRun host = new HostRun("REM", UiType.Remote))
            {
                Assert.Same(host.Remote, host.Form.App.CurrentMeasurement);
                Assert.True(host.Form.Display.Controls.OfType<RemoteMeasViewContainer>().Single().Visible);
                Assert.False(host.Form.Display.Controls.OfType<LocalMeasViewContainer>().Single().Visible);
            }
            // A Remote presentation alone does not pick the remote measurement: LOC stays local.
            using (HostRun host = new HostRun("LOC", UiType.Remote))
                Assert.Same(host.Local, host.Form.App.CurrentMeasurement);
        }

        [Fact]
        public void StartingTurnsAlignmentOffAndStoppingRestoresTheUsersSettings()
        {
            using (HostRun host = new HostRun())
            {
                // Starting hides the system data bar first, then forces Auto Align Type Off and
                // Alert Mode None.
                Assert.Equal(new[] { "system data bar: hidden", "system data: Auto Align Type = Off", "system data: Alert Mode = None" },
                    host.Lines.Where(l => l.StartsWith("system data")));
                int line = host.Lines.Length;
                // Stop brings back the values SystemData was built with, Normal and
                // TimeTemperature, and shows the bar last, the reverse of the start order.
                host.Form.App.Stop();
                Assert.Equal(new[] { "system data: Auto Align Type = Normal", "system data: Alert Mode = TimeTemperature", "system data bar: shown" },
                    After(host, line).Where(l => l.StartsWith("system data")));

                // The preset starts the application only the first time.
                line = host.Lines.Length;
                // A second preset after a stop prints no hiding line, because the start happens on
                // the first preset only.
                host.Form.App.PresetDataObjects(null, Agilent.SA.Serialize.SaveRecallType.State);
                Assert.DoesNotContain("system data bar: hidden", After(host, line));

                // A remote host forces alignment off and keeps nothing to restore.
                HostProgram.Execute("HOStname PC1");
                // The count from before the second preset still covers this line, and 619 showed
                // that the preset printed nothing to hide the bar.
                Assert.Contains("system data: Auto Align Type = Off", After(host, line));
                line = host.Lines.Length;
                host.Form.App.Stop();
                // With a host name set, the application keeps no earlier settings to restore, so
                // Stop prints no return to Normal.
                Assert.DoesNotContain("system data: Auto Align Type = Normal", After(host, line));
                HostProgram.Execute(":CLRHostname");
            }
            using (HostRun host = new HostRun())
            {
                // A second application, given null info and never marked selected, prints nothing
                // on its preset. The host's lines therefore come only from the application that
                // Start set up.
                GlacierApplication app = new GlacierApplication();
                app.Initialize(null, "LOC");
                int line = host.Lines.Length;
                app.PresetDataObjects(null, Agilent.SA.Serialize.SaveRecallType.State);
                Assert.Empty(After(host, line));
            }
        }

        [Fact]
        public void OnlyThreeHotkeysReachTheHost()
        {
            using (HostRun host = new HostRun())
            {
                // Six keys go in, and only Control+F, Control+Shift+M and Control+Shift+Y reach
                // the host; Control+G and the same letters without Control stop in the display.
                foreach (Keys keys in new[] { Keys.Control | Keys.F, Keys.Control | Keys.Shift | Keys.M, Keys.Control | Keys.Shift | Keys.Y,
                    Keys.Control | Keys.G, Keys.F, Keys.Shift | Keys.M })
                    host.Form.Display.ProcessKeys(keys);
                // Keys is a flags enum, so its text lists the key first and then the modifiers,
                // for example "M, Shift, Control".
                Assert.Equal(new[] { "host key: F, Control", "host key: M, Shift, Control", "host key: Y, Shift, Control" },
                    host.Lines.Where(l => l.StartsWith("host key:")));
            }
        }

        [Fact]
        public void AClientHoldsTheInstrumentUntilItsProcessEnds()
        {
            // A sleep process stands in for the client: its id follows the machine name in the
            // host name, and killing it ends the client.
            using (HostRun host = new HostRun())
            using (Process client = Process.Start("sleep", "30"))
            {
                // KeyboardLockout is set after the stop, so the later line showing it False can
                // only come from the client's end.
                host.Form.App.Stop();
                ((IBooleanParameter)InstrumentServiceProvider.GetService<ISystemDataService>()["KeyboardLockout"]).Value = true;
                int line = host.Lines.Length;
                HostProgram.Execute("HOStname " + Environment.MachineName + ":" + client.Id);
                // The query answers the machine name alone, without the process id.
                Assert.Equal(Environment.MachineName, HostProgram.Execute("HOStname?"));
                Control message = host.Find("RemoteView", "rtbMessage");
                // The message arrives after the command returns, so the test waits for it instead
                // of reading it at once.
                Assert.True(HostRun.WaitFor(() => message.Text.Contains("in use by the Keysight 89600 VSA Software running on host " + Environment.MachineName)));
                Assert.Contains("system data: Auto Align Type = Off", After(host, line));
                Assert.Contains("title: Keysight - External Client Access - Remote 89600 VSA", After(host, line));
                ImmediateActionButton localKey = host.Key("_localGlacier");
                // The local key stays disabled while the client holds the instrument.
                Assert.False(localKey.Enabled);

                // The client's end comes on a pool thread: the title is still set on the form's
                // thread, and the mode menu opens once, after its delay.
                line = host.Lines.Length;
                client.Kill();
                Assert.True(host.WaitForLine("front panel key: Mode"));
                Assert.True(host.WaitForLine("system data: KeyboardLockout = False"));
                Assert.Equal("", HostProgram.Execute("HOStname?"));
                Assert.True(HostRun.WaitFor(() => localKey.Enabled && message.Text.Contains("You can resume local operation")));
                // The same button object comes back enabled; it is not replaced by a new one.
                Assert.Same(localKey, host.Key("_localGlacier"));
                // Settle lets the delayed pool work finish and run on the form's thread, so the
                // title line and the count of front panel keys are final.
                host.Settle();
                Assert.Contains("title: Keysight - External Client Access - (None)", After(host, line));
                Assert.Single(After(host, line), l => l.StartsWith("front panel key:"));
            }
        }

        [Fact]
        public void ScpiSwitchesTheClientKindClearsTheHostAndAnswersTheRuntime()
        {
            using (HostRun host = new HostRun("REM", UiType.Remote))
            {
                // With XAMaster on, the client is named as a Signal Analyzer rather than the 89600
                // VSA of the earlier test.
                HostProgram.Execute("XAMaster 1");
                Assert.Equal("1", HostProgram.Execute("XAMaster?"));
                HostProgram.Execute("HOStname PC2");
                Assert.True(HostRun.WaitFor(() => Message(host).Contains("in use by the Keysight Signal Analyzer running on host PC2")));
                Assert.Contains("title: Keysight - External Client Access - Remote Signal Analyzer", host.Lines);

                HostProgram.Execute(":CLRHostname");
                Assert.Equal("", HostProgram.Execute("HOStname?"));
                Assert.Contains("title: Keysight - External Client Access - (None)", host.Lines);
                // CLRVersion? answers the runtime version that the plug-in's assembly was built
                // against.
                Assert.Equal(typeof(RemoteMeasurement).Assembly.ImageRuntimeVersion, HostProgram.Execute("CLRVersion?"));
                HostProgram.Execute("XAMaster 0");
            }
        }

        [Fact]
        public void RemoteStartAndStopHoldTheInstrumentUnlessADeviceClearRuns()
        {
            using (HostRun host = new HostRun())
            {
                ScpiServer scpi = (ScpiServer)InstrumentServiceProvider.GetService<IScpiServer>();
                scpi.DeviceClearInProgress = true;
                // While a device clear runs, Start takes no locks and does not run.
                host.Remote.Start();
                Assert.False(host.Remote.HasPhysicsLocks || host.Remote.IsRunning);
                scpi.DeviceClearInProgress = false;

                host.Remote.Start();
                Assert.True(host.Remote.HasPhysicsLocks && host.Remote.IsRunning);
                Assert.True(HostRun.WaitFor(() => PanelBase.Current.Title == "Remote"));

                // The message is cleared so that the later StartsWith can only match text written
                // by the final Stop.
                host.Find("RemoteView", "rtbMessage").Text = "";
                scpi.DeviceClearInProgress = true;
                // A Stop during a device clear keeps the locks, so a second Stop is needed to
                // release them.
                host.Remote.Stop();
                Assert.True(host.Remote.HasPhysicsLocks);
                scpi.DeviceClearInProgress = false;
                host.Remote.Stop();
                Assert.False(host.Remote.HasPhysicsLocks || host.Remote.IsRunning);
                Assert.True(HostRun.WaitFor(() => Message(host).StartsWith("Waiting for connection from a remote")));
            }
        }

        [Fact]
        public void TheLocalKeyMakesTheLocalMeasurementCurrent()
        {
            using (HostRun host = new HostRun("REM", UiType.Remote))
            {
                // Clicking the local key switches from the remote measurement, starts the local
                // one and shows its container and its softkeys.
                host.Key("_localGlacier").PerformClick();
                Assert.Same(host.Local, host.Form.App.CurrentMeasurement);
                Assert.True(host.Local.IsRunning);
                Assert.True(HostRun.WaitFor(() => host.Form.Display.Controls.OfType<LocalMeasViewContainer>().Single().Visible));
                Assert.Equal("Local", PanelBase.Current.Title);
            }
        }
    }
}
