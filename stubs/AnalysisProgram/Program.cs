// Stand-in for the outside analysis program that the Local keys start, and for its installer.
// Started with the boot pipe's short name, it writes a few boot lines into the pipe, closes it,
// then shows a small window until that is closed (or, when ANALYSIS_STANDIN_CLOSE_MS is set, until
// that many milliseconds have passed) and exits with 0.
//   AnalysisProgram install A <version>            registers key A's installation (this program)
//   AnalysisProgram install B <build> <folder>     registers a key B installation (this program)
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Agilent.SA.Glacier;
using Microsoft.Win32;
using Xsa.InstConfiguration;

namespace AnalysisStandIn
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "install")
                return Install(args);

            int pipe = PipeUtil.OpenWritePipe("\\\\.\\pipe\\" + (args.Length > 0 ? args[0] : LocalMeasurement.BootPipeShortName));
            string[] lines =
            {
                "Analysis program starting, process " + Process.GetCurrentProcess().Id,
                "Loading the measurement setup",
                "Connecting to the instrument",
                "Ready",
            };
            foreach (string line in lines)
            {
                PipeUtil.WritePipe(pipe, line);
                Thread.Sleep(300);
            }
            PipeUtil.CloseWritePipe(pipe);

            Form window = new Form { Text = "Analysis program (stand-in)", Width = 360, Height = 120 };
            window.Controls.Add(new Label { Text = "The analysis program runs. Close this window to end it.", Dock = DockStyle.Fill });
            string closeMs = Environment.GetEnvironmentVariable("ANALYSIS_STANDIN_CLOSE_MS");
            if (!string.IsNullOrEmpty(closeMs))
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = int.Parse(closeMs) };
                timer.Tick += (sender, e) => window.Close();
                timer.Start();
            }
            Application.Run(window);
            return 0;
        }

        static int Install(string[] args)
        {
            string exePath = typeof(Program).Assembly.Location;
            if (args.Length == 3 && args[1] == "A")
                Register(Registry.LocalMachine, LocalMeasurement.GlacierAKey, "Version", args[2], exePath);
            else if (args.Length == 4 && args[1] == "B")
                Register(Registry.CurrentUser, LocalMeasurement.GlacierBKey + args[3], "Build", args[2], exePath);
            else
            {
                Console.Error.WriteLine("usage: install A <version> | install B <build> <folder>");
                return 2;
            }
            // The key that the Local panel saves the chosen mode in.
            Registry.CurrentUser.CreateSubKey(RegHelper.VendorKey + "\\VSA\\VsaVector").Close();
            return 0;
        }

        static void Register(RegistryKey root, string subKey, string versionName, string version, string exePath)
        {
            using (RegistryKey key = root.CreateSubKey(RegHelper.VendorKey + "\\" + subKey.TrimEnd('\\')))
            {
                key.SetValue(versionName, version);
                key.SetValue(LocalMeasurement.ExePathValue, exePath);
            }
        }
    }
}
