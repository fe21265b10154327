/*
 * Integration tests that need live processes. ProgramFixture starts the JamSpamdHelper program
 * under Mono and polls until its channel answers, and the program tests then call it through
 * JamSpamdHelper.Instance. The shutdown test has its own class, so it gets its own fixture and
 * program, and ending that program leaves the first one running. The client tests talk to spamd
 * directly through SpamDTest; they change the service table or the spamd config file and put the
 * original back in a finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using Jam.WcfSpamd;
using SpamUtils;
using Xunit;

namespace Jam.Tests
{
    /// <summary>
    /// The program (JamWcfSpamd.exe) runs, as its user starts it, while the tests call it through
    /// JamSpamdHelper.Instance; it is shut down through its service at the end.
    /// </summary>
    public class ProgramFixture : IDisposable
    {
        /// <summary>
        /// Polls TestChannel every 500 ms for up to 60 s. The exception filter only swallows
        /// failures before the deadline, so the last failure after it propagates and fails the
        /// fixture.
        /// </summary>
        public ProgramFixture()
        {
            // The exe that is started is the assembly that defines JamSpamdHelper.
            Program = TestData.StartProgram(typeof(JamSpamdHelper).Assembly.Location);
            var lEnd = DateTime.Now.AddSeconds(60);
            while (true)
            {
                try
                {
                    JamSpamdHelper.Instance.TestChannel();
                    return;
                }
                catch (Exception) when (DateTime.Now < lEnd)
                {
                    Thread.Sleep(500);
                }
            }
        }

        public Process Program { get; private set; }

        /// <summary>
        /// The program is killed only if it is still running, since the shutdown test may already
        /// have ended it.
        /// </summary>
        public void Dispose()
        {
            if (!Program.HasExited)
                Program.Kill();
        }
    }

    public class SpamdProgramTests : IClassFixture<ProgramFixture>
    {
        /// <summary>
        /// The fixture parameter is unused, but taking it is what makes xUnit start the program
        /// before these tests.
        /// </summary>
        public SpamdProgramTests(ProgramFixture pFixture)
        {
        }

        [Fact]
        public void SpamTest_ScoresASpamMailAndAPlainMail()
        {
            var lSpam = JamSpamdHelper.Instance.SpamTest(Encoding.UTF8.GetBytes(TestData.Read("spam.eml")));
            Assert.True(lSpam.Score >= 1000, "GTUBE scores 1000 or more: " + lSpam.Score);
            Assert.Contains("X-Spam-Flag: YES", lSpam.ScannedHeader);
            Assert.Contains("GTUBE", lSpam.ScannedMail);

            var lPlain = JamSpamdHelper.Instance.SpamTest(Encoding.UTF8.GetBytes(TestData.Read("plain.eml")));
            // The lower bound keeps a scan error, reported as ScanErrorScore, from passing as a
            // low score.
            Assert.True(lPlain.Score > SpamTestResults.ScanErrorScore && lPlain.Score < 5, "plain mail: " + lPlain.Score);
            Assert.Contains("X-Spam-Status: No", lPlain.ScannedHeader);
            // The header comes back decoded.
            Assert.Contains("Subject: Grüße from the meeting", lPlain.ScannedHeader);
        }

        [Fact]
        public void TrainBayes_ReturnsWhatSpamdSaid()
        {
            // A fresh message ID makes the mail new to Bayes on every run, so the first training
            // call changes something and returns true.
            var lMail = Encoding.UTF8.GetBytes(TestData.Read("plain.eml").Replace("plain-1@", "learn-" + Guid.NewGuid() + "@"));
            Assert.True(JamSpamdHelper.Instance.TrainBayes(lMail, true, true));
            // Learned again as the same class without forgetting: spamd sets nothing.
            Assert.False(JamSpamdHelper.Instance.TrainBayes(lMail, true, false));
        }

    }

    /// <summary>A program of its own, since it ends.</summary>
    public class SpamdProgramShutdownTests : IClassFixture<ProgramFixture>
    {
        /// <summary>
        /// The fixture is kept so the test can wait on its process.
        /// </summary>
        private readonly ProgramFixture m_Fixture;

        public SpamdProgramShutdownTests(ProgramFixture pFixture)
        {
            m_Fixture = pFixture;
        }

        [Fact]
        public void ShutdownApplication_EndsTheProgram()
        {
            JamSpamdHelper.Instance.ShutdownApplication();
            // Waits up to 20 s for the process to exit after the shutdown request.
            Assert.True(m_Fixture.Program.WaitForExit(20000));
        }
    }

    public class SpamdClientTests
    {
        [Fact]
        public void Scan_OnAWrongPort_ReReadsTheConfiguredPort()
        {
            // Port 1 is wrong on purpose; the scan still succeeds by reading the configured port
            // again. The third argument is the timeout in milliseconds.
            var lResults = new SpamDTest(SpamDTest.cSpamDServerName, 1, 4000, "").Scan(TestData.Read("spam.eml"));
            Assert.True(lResults.Score >= 1000);
        }

        [Fact]
        public void StartService_OnADisabledService_SetsItToManualAndStartsIt()
        {
            // The service table is a file named by this variable. Each line starts with the
            // service name and a tab, and appending "\tDisabled" marks the service as disabled.
            var lTable = Environment.GetEnvironmentVariable(ServiceController.cTableVariable);
            var lOriginal = File.ReadAllLines(lTable);
            Func<string, bool> lIsSpamd = pLine => pLine.StartsWith(SpamD.cSpamDServiceName + "\t", StringComparison.Ordinal);
            try
            {
                File.WriteAllLines(lTable, lOriginal.Select(pLine => lIsSpamd(pLine) ? pLine + "\tDisabled" : pLine));
                using (var lController = new ServiceController(SpamD.cSpamDServiceName))
                {
                    lController.Stop();
                    lController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                    // StartService must first switch the start mode to Manual, which the next
                    // assertion checks in the table, and then start the service.
                    SpamD.StartService();
                    Assert.EndsWith("\tManual", File.ReadAllLines(lTable).First(lIsSpamd));
                    lController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(60));
                }
                // A client built with default settings must reach the restarted service.
                Assert.True(new SpamDTest().Scan(TestData.Read("spam.eml")).Score >= 1000);
            }
            finally
            {
                File.WriteAllLines(lTable, lOriginal);
            }
        }

        [Fact]
        public void Scan_WhenSpamdStaysUnreachable_TimesOut()
        {
            var lConfig = SpamdOptions.ConfigFilePath;
            var lOriginal = File.ReadAllText(lConfig);
            try
            {
                // With the configured port also set to 1, re-reading the port cannot help; Reset
                // drops the cached options so the change is read.
                File.WriteAllText(lConfig, lOriginal.Replace("ListenPort=783", "ListenPort=1"));
                SpamdOptions.Reset();
                var lWatch = Stopwatch.StartNew();
                // The timeout of 3000 ms is what appears as "(3s)" in the message.
                var lError = Assert.Throws<SpamdTimeoutException>(() => new SpamDTest(SpamDTest.cSpamDServerName, 1, 3000, "").Scan(TestData.Read("plain.eml")));
                Assert.Equal("Contacting spamd timed out (3s).", lError.Message);
                Assert.IsType<System.Net.Sockets.SocketException>(lError.InnerException);
                // At least a second passes, so the client keeps trying instead of failing on the
                // first refused connection.
                Assert.True(lWatch.ElapsedMilliseconds >= 1000);
            }
            finally
            {
                File.WriteAllText(lConfig, lOriginal);
                // Resetting again makes later tests read port 783 back.
                SpamdOptions.Reset();
            }
        }
    }
}
