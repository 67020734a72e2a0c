/*
 * Checks the local measurement start through HostRun and LocalEvents. Pressing the start key for
 * installation A or B launches the analysis program beside the tests, its boot lines come back as
 * events, and its end is reported with whether it ended normally. The tests also check how
 * registration drives InstallIncomplete and AllowGlacier, the error posted when nothing is
 * registered, and PipeUtil's messages between a read end and a write end of a named pipe.
 */
using System;
using System.Linq;
using System.Threading;
using Agilent.SA.Glacier;
using Xunit;

namespace Glacier.Tests
{
    public class LocalMeasurementTests
    {
        /// <summary>
        /// Expected as events in this order, after the start event and the program's starting line.
        /// </summary>
        static readonly string[] BootLines = { "boot: Loading the measurement setup", "boot: Connecting to the instrument", "boot: Ready" };

        [Fact]
        public void KeyAReadsTheBootLogAndTellsHowTheProgramEnded()
        {
            Installations.A("15.2", Installations.AnalysisProgram);
            Environment.SetEnvironmentVariable(HostRun.CloseMs, "1000");
            using (HostRun host = new HostRun())
            {
                LocalEvents events = new LocalEvents(host.Local);
                host.Local.OnStartButton("A");
                Assert.True(host.Local.IsGlacierStarting);
                // The True or False after "terminated" tells whether the program ended normally:
                // this run ends by itself, while the killed run below ends with False.
                Assert.True(events.WaitFor("terminated True"));
                string[] all = events.All;
                Assert.Equal("boot start", all[0]);
                Assert.StartsWith("boot: Analysis program starting", all[1]);
                // Skip(2) drops the two events checked above; the three boot lines must follow in
                // order, then "boot stop False" and "terminated True".
                Assert.Equal(BootLines.Concat(new[] { "boot stop False", "terminated True" }), all.Skip(2));
                Assert.False(host.Local.IsGlacierRunning);

                // Killed during the boot while every pool thread is busy: the boot reader sees the
                // end first, and the end is still told.
                events = new LocalEvents(host.Local);
                host.Local.OnStartButton("A");
                Assert.True(host.Local.IsGlacierRunning);
                ManualResetEvent busy = new ManualResetEvent(false);
                int workers, ports;
                ThreadPool.GetMinThreads(out workers, out ports);
                // Queuing two more blocking items than the pool's minimum worker count keeps the
                // pool busy, so work queued to the pool waits until busy is set.
                for (int i = 0; i < workers + 2; i++)
                    ThreadPool.QueueUserWorkItem(state => busy.WaitOne());
                events.KillProgram();
                // The pause lets the kill land while the pool is still blocked; setting busy then
                // frees the queued work.
                Thread.Sleep(400);
                busy.Set();
                Assert.True(events.WaitFor("terminated False"));
                // "boot stop True" here, against False in the normal run, marks the boot reader
                // stopping at the end; these must be the last two events, in this order.
                Assert.Equal(new[] { "boot stop True", "terminated False" }, events.All.Skip(events.All.Length - 2));
                Assert.False(host.Local.IsGlacierStarting);
            }
        }

        [Fact]
        public void KeyBStartsTheInstallationWithTheHighestBuildOfTheUsersList()
        {
            // Old_1 and the machine entry point to paths that don't exist, while New_2 at build
            // 24.5.0, above Old_1's 24.1.0, points to the real program; a start from either of the
            // others could not end normally, so the run shows which entry was used.
            Installations.B(Installations.User, "Old_1", "24.1.0", "/nonexistent/old.exe");
            Installations.B(Installations.User, "New_2", "24.5.0", Installations.AnalysisProgram);
            Installations.B(Installations.Machine, "Machine_3", "30.0.0", "/nonexistent/machine.exe");
            Environment.SetEnvironmentVariable(HostRun.CloseMs, "500");
            using (HostRun host = new HostRun())
            {
                LocalEvents events = new LocalEvents(host.Local);
                host.Local.OnStartButton("B");
                Assert.True(events.WaitFor("terminated True"));
                Assert.Contains("boot stop False", events.All);
                // No message line may appear in the host output, so nothing was posted.
                Assert.DoesNotContain(host.Lines, l => l.StartsWith("message:"));
            }
        }

        [Fact]
        public void InstallIncompleteAndAllowGlacierFollowKeyAsRegistration()
        {
            using (HostRun host = new HostRun())
            {
                Assert.False(host.Local.InstallIncomplete);
                Assert.True(host.Local.AllowGlacier);

                // An exe path that doesn't exist makes the installation incomplete, while version
                // 15.2 still allows the program.
                Installations.A("15.2", "/nonexistent/vsa.exe");
                Assert.True(host.Local.InstallIncomplete);
                Assert.True(host.Local.AllowGlacier);

                // The properties are read again after each write, so they follow the registry
                // without a new host.
                Installations.A("15.0", Installations.AnalysisProgram);
                Assert.False(host.Local.InstallIncomplete);
                Assert.True(host.Local.AllowGlacier);

                // 15.0 is allowed and 14.9 is refused, so the lowest allowed version lies above
                // 14.9 and at most 15.0.
                Installations.A("14.9", Installations.AnalysisProgram);
                Assert.False(host.Local.AllowGlacier);
            }
        }

        [Fact]
        public void AStartWithNothingRegisteredPostsAnErrorAndEnds()
        {
            using (HostRun host = new HostRun())
            {
                LocalEvents events = new LocalEvents(host.Local);
                host.Local.OnStartButton("A");
                // With nothing registered the start fails at once: there are no boot events, only
                // an abnormal end, and an error message is posted.
                Assert.Equal(new[] { "terminated False" }, events.All);
                Assert.Contains(host.Lines, l => l.StartsWith("message: error 32601:"));
                Assert.False(host.Local.IsGlacierStarting || host.Local.IsGlacierRunning);
            }
        }

        [Fact]
        public void PipeCarriesEachWrittenTextToTheServerEnd()
        {
            const string name = "\\\\.\\pipe\\GlacierTest";
            // Opening the write end before any read end exists returns INVALID_PIPE.
            Assert.Equal(PipeUtil.INVALID_PIPE, PipeUtil.OpenWritePipe(name));
            int server = PipeUtil.OpenReadPipe(name);
            string text;
            // A read returns False when no message is waiting.
            Assert.Equal(PipeUtil.ReadPipeResult.False, PipeUtil.ReadPipe(server, out text));

            int client = PipeUtil.OpenWritePipe(name);
            PipeUtil.WritePipe(client, "first line");
            PipeUtil.WritePipe(client, "second");
            // Each WritePipe call arrives as its own message, read in the order written.
            Assert.Equal(PipeUtil.ReadPipeResult.True, PipeUtil.ReadPipe(server, out text));
            Assert.Equal("first line", text);
            Assert.Equal(PipeUtil.ReadPipeResult.True, PipeUtil.ReadPipe(server, out text));
            Assert.Equal("second", text);
            Assert.Equal(PipeUtil.ReadPipeResult.False, PipeUtil.ReadPipe(server, out text));

            // An empty text is an empty message; a text of more than 128 chars comes in two parts.
            PipeUtil.WritePipe(client, "");
            Assert.Equal(PipeUtil.ReadPipeResult.True, PipeUtil.ReadPipe(server, out text));
            Assert.Equal("", text);
            // 128 + 4 = 132 chars; the first read returns one part and the second the rest, and
            // only their concatenation is checked.
            string longText = new string('a', 128) + "tail";
            PipeUtil.WritePipe(client, longText);
            Assert.Equal(PipeUtil.ReadPipeResult.True, PipeUtil.ReadPipe(server, out text));
            string rest;
            Assert.Equal(PipeUtil.ReadPipeResult.True, PipeUtil.ReadPipe(server, out rest));
            Assert.Equal(longText, text + rest);

            PipeUtil.CloseWritePipe(client);
            // Once the write end is closed a read reports Broken instead of False.
            Assert.Equal(PipeUtil.ReadPipeResult.Broken, PipeUtil.ReadPipe(server, out text));
            PipeUtil.CloseReadPipe(server);
        }
    }
}
