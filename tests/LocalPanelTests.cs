/*
 * Drives the host's local panel through HostRun: the start keys for installations A and B, the
 * boot log and message box of LocalView, the mode keys, and the panel context. Each test registers
 * installations, builds a HostRun that finds controls by name, presses keys with PerformClick, and
 * checks captions, visibility, enablement, registry writes, the host's output lines and the
 * message text. PanelBase.SetContext re-enters a panel, so key states are worked out again from
 * the registry and the running program.
 */
using System;
using System.Windows.Forms;
using Agilent.SA.AppCommon;
using Agilent.SA.Application.Controls;
using Agilent.SA.SystemApplication;
using HostStandIn;
using Keysight.SA.InstConfInterfaces;
using Microsoft.Win32;
using Xunit;

namespace Glacier.Tests
{
    public class LocalPanelTests
    {
        /// <summary>
        /// The tests look for this text in the message box to see whether the select-mode prompt is
        /// shown.
        /// </summary>
        const string SelectMode = "Select the desired mode using the appropriate softkey.";

        static string Message(HostRun host) { return host.Find("LocalView", "rtbMessage").Text; }

        [Fact]
        public void KeyCaptionsShowTheInstalledVersions()
        {
            Action register = () =>
            {
                Installations.A("15.2", Installations.AnalysisProgram);
                Installations.B(Installations.User, "Old_1", "24.1.0", Installations.AnalysisProgram);
                Installations.B(Installations.User, "X_Update 1", "24.5.0", Installations.AnalysisProgram);
                Installations.B(Installations.Machine, "Y_Machine", "30.0.0", Installations.AnalysisProgram);
            };
            // A host built before anything is registered shows neither start key.
            using (HostRun host = new HostRun())
                Assert.False(host.Key("_startGlacierA").Visible || host.Key("_startGlacierB").Visible);
            register();
            using (HostRun host = new HostRun())
            {
                // Version 15.2 shows as "15.02", the minor part in two digits; for key B, build
                // 24.5.0 in folder "X_Update 1" shows as "24.05 Update 1", so neither Old_1's
                // lower build nor the machine entry's 30.0.0 is shown.
                Assert.Equal("(Rev 15.02)", host.Key("_startGlacierA").SupplementalText);
                Assert.True(host.Key("_startGlacierA").Visible);
                // Mono's registry keeps key names in lower case.
                Assert.Equal("(Rev 24.05 Update 1)", host.Key("_startGlacierB").SupplementalText, ignoreCase: true);
                Assert.True(host.Key("_startGlacierB").Visible);
            }
            register();
            // With the product family set to Modular, key A is hidden while key B stays shown,
            // though both are registered.
            SystemInfo.ProductFamily = ProductFamilyEnum.Modular;
            using (HostRun host = new HostRun())
            {
                Assert.False(host.Key("_startGlacierA").Visible);
                Assert.True(host.Key("_startGlacierB").Visible);
            }
        }

        [Fact]
        public void PressingAKeyStartsTheProgramAndTheViewFollowsItsBoot()
        {
            Installations.A("15.2", Installations.AnalysisProgram);
            Installations.B(Installations.User, "X_1", "24.5.0", Installations.AnalysisProgram);
            Environment.SetEnvironmentVariable(HostRun.CloseMs, "1000");
            using (HostRun host = new HostRun())
            {
                ImmediateActionButton keyA = host.Key("_startGlacierA"), keyB = host.Key("_startGlacierB");
                Control bootlog = host.Find("LocalView", "txtBootlog");
                LocalEvents events = new LocalEvents(host.Local);
                keyA.PerformClick();
                // Both keys are disabled from the click on and enabled again only after the
                // program ends.
                Assert.False(keyA.Enabled || keyB.Enabled);
                // While booting, the boot log is visible and holds each boot line after " >> ".
                Assert.True(HostRun.WaitFor(() => bootlog.Visible && bootlog.Text.Contains(" >> Connecting to the instrument")));
                // Once booted, the host gets a Meas front-panel key press, after which the boot
                // log is hidden and the select-mode text shown.
                Assert.True(host.WaitForLine("front panel key: IDD_BTN_MEAS"));
                Assert.False(bootlog.Visible);
                Assert.Contains(SelectMode, Message(host));
                Assert.True(events.WaitFor("terminated True"));
                Assert.True(HostRun.WaitFor(() => keyA.Enabled && keyB.Enabled));

                // Key B's program ends abnormally: the start message comes back.
                events = new LocalEvents(host.Local);
                keyB.PerformClick();
                Assert.False(keyA.Enabled || keyB.Enabled);
                events.KillProgram();
                Assert.True(events.WaitFor("terminated False"));
                // Besides the keys coming back, the select-mode text must be gone and the boot log
                // visible again.
                Assert.True(HostRun.WaitFor(() => keyA.Enabled && keyB.Enabled && !Message(host).Contains(SelectMode)));
                Assert.True(bootlog.Visible);
            }
        }

        [Fact]
        public void AClickOnADisabledKeyAPostsWhyItIsRefused()
        {
            Installations.A("15.2", "/nonexistent/vsa.exe");
            using (HostRun host = new HostRun())
            {
                ImmediateActionButton keyA = host.Key("_startGlacierA");
                // An exe path that doesn't exist disables key A, yet a click on it still posts a
                // warning naming the incomplete installation.
                Assert.False(keyA.Enabled);
                keyA.PerformClick();
                Assert.Contains("message: warning 32601: 89600 installation incomplete", host.Lines);

                // Version 14.2 with a real program is too old, so the click posts the
                // newer-version warning instead.
                Installations.A("14.2", Installations.AnalysisProgram);
                keyA.PerformClick();
                Assert.Contains("message: warning 32601: Newer version of 89600 required", host.Lines);

                Installations.A("15.2", Installations.AnalysisProgram);
                keyA.PerformClick();
                // With 15.2 and a real program registered, a click in this host still posts an
                // unknown startup error and leaves no start in progress.
                Assert.Contains("message: error 32601: Unknown startup error", host.Lines);
                Assert.False(host.Local.IsGlacierStarting);
            }
        }

        [Fact]
        public void ModeKeysSaveTheModeWhereTheUsersKeyIs()
        {
            // The mode value is written only when this user key already exists.
            const string modeKey = @"Software\Keysight\VSA\VsaVector";
            using (HostRun host = new HostRun())
            {
                // Without the key the click writes nothing and mode-only stays the selected key.
                host.Key("_allKeys").PerformClick();
                Assert.Null(Registry.CurrentUser.OpenSubKey(modeKey));
                Assert.Equal(SoftKeyStates.Selected, host.Key("_modeOnly").KeyState);

                Registry.CurrentUser.CreateSubKey(modeKey).Close();
                // With the key present, the few-keys mode saves AdvancedHK as the string "2" and
                // the selection moves from mode-only to few-keys.
                host.Key("_fewKeys").PerformClick();
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(modeKey))
                    Assert.Equal("2", key.GetValue("AdvancedHK"));
                Assert.Equal(SoftKeyStates.Selected, host.Key("_fewKeys").KeyState);
                Assert.Equal(SoftKeyStates.Unselected, host.Key("_modeOnly").KeyState);
            }
        }

        [Fact]
        public void PanelContextFollowsTheInstallationAndTheRunningProgram()
        {
            Installations.A("15.2", "/nonexistent/vsa.exe");
            Environment.SetEnvironmentVariable(HostRun.CloseMs, "20000");
            using (HostRun host = new HostRun())
            {
                SoftPanel local = PanelBase.Current;
                ImmediateActionButton keyA = host.Key("_startGlacierA"), keyB = host.Key("_startGlacierB");
                Control picture = host.Find("LocalView", "picFrontPanel");
                // An incomplete A installation disables key A but not key B and hides the
                // front-panel picture.
                Assert.False(keyA.Enabled);
                Assert.True(keyB.Enabled);
                Assert.False(picture.Visible);

                Installations.A("14.0", Installations.AnalysisProgram);
                // Re-entering the panel after version 14.0 is written disables both keys and shows
                // the newer-version text.
                PanelBase.SetContext(local);
                Assert.False(keyA.Enabled || keyB.Enabled);
                Assert.Contains("A newer version", Message(host));

                Installations.A("15.2", Installations.AnalysisProgram);
                // Version 15.2 with a real program enables both keys and shows the picture.
                PanelBase.SetContext(local);
                Assert.True(keyA.Enabled && keyB.Enabled);
                Assert.True(picture.Visible);

                LocalEvents events = new LocalEvents(host.Local);
                keyA.PerformClick();
                Assert.True(events.WaitFor("boot stop False"));
                Assert.True(host.WaitForLine("front panel key: IDD_BTN_MEAS"));
                host.Find("LocalView", "rtbMessage").Text = "";
                PanelBase.SetContext(new SoftPanel { Title = "Other" });
                // Leaving the panel while the program runs writes the select-mode text back into
                // the emptied message box.
                Assert.Contains(SelectMode, Message(host));

                // Coming back to the panel, and the measurement starting, each press the Meas key
                // from a pool thread's delay: the press reaches the host on the form's thread.
                Func<int> presses = () => Array.FindAll(host.Lines, l => l == "front panel key: IDD_BTN_MEAS").Length;
                // presses counts the Meas key lines in the host output; each wait passes only once
                // the count grows past its value taken before the step.
                int pressed = presses();
                PanelBase.SetContext(local);
                Assert.True(HostRun.WaitFor(() => presses() > pressed));
                pressed = presses();
                host.Local.Start();
                Assert.True(HostRun.WaitFor(() => presses() > pressed));
                // A press made off the form's thread would end its line with that suffix, and none
                // may appear.
                Assert.DoesNotContain(host.Lines, l => l.StartsWith("front panel key:") && l.EndsWith("(off the form's thread)"));
                events.KillProgram();
                Assert.True(events.WaitFor("terminated False"));
            }
        }

        [Fact]
        public void AnInstrumentErrorShowsTheSelectModeText()
        {
            using (HostRun host = new HostRun())
            {
                Assert.DoesNotContain(SelectMode, Message(host));
                HostProgram.Execute("STATUS STB_ERR");
                // In a fresh host the message lacks the select-mode text until the error status is
                // executed.
                Assert.Contains(SelectMode, Message(host));
            }
        }
    }
}
