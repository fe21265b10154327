/*
 * Exercises the ClamAV layer against a running clamd: the socket client and its reply parser, the
 * helper singleton, service control through the service table named by an environment variable,
 * edits to clamd's config file, and signature updates through freshclam and its update log.
 * Several tests change shared state (the table variable, clamd.conf, the mirror's eicar.hdb, the
 * freshclam executable and its log) and put it back in finally blocks, so a failing assertion does
 * not leak into later tests. The service test stops clamd and depends on a scan starting it again.
 */
using System;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using Jam.ClamAV;
using Jam.ClamAV.Results;
using Jam.ClamAV.Settings;
using Xunit;

namespace Jam.Tests
{
    /// <summary>
    /// The ClamAV client and helper against the real clamd that servers.sh started (listed in the
    /// service table as ClamD), and the signature update through the freshclam stand-in.
    /// </summary>
    public class ClamAVTests
    {
        /// <summary>
        /// The EICAR test string; every scan of it below expects the name in cEicarName.
        /// </summary>
        public const string cEicar = @"X5O!P%@AP[4\PZX54(P^)7CC)7}$EICAR-STANDARD-ANTIVIRUS-TEST-FILE!$H+H*";
        private const string cEicarName = "Eicar-Test-Signature.UNOFFICIAL";

        /// <summary>
        /// Writes into the temp folder under a fixed name and returns the full path; a second call
        /// with the same name overwrites the file, and several tests reuse jam-eicar.txt this way.
        /// </summary>
        internal static string WriteFile(string pName, string pContent)
        {
            var lPath = Path.Combine(Path.GetTempPath(), pName);
            File.WriteAllText(lPath, pContent);
            return lPath;
        }

        /// <summary>
        /// Each read builds a new client for the configured host and port, so a Reconfigure on one
        /// instance never carries over to the next.
        /// </summary>
        private static ClamAVClient Client
        {
            get { return new ClamAVClient(ClamAVDSettings.cClamAVHostAddress, ClamAVDSettings.cClamAVHostPort); }
        }

        [Fact]
        public void Client_TalksToClamd()
        {
            var lClient = Client;
            Assert.True(lClient.IsConnected());
            Assert.StartsWith("ClamAV ", lClient.Version().RawCommandResponse);
            Assert.Contains("POOLS", lClient.Stats().RawCommandResponse);
            var lEicar = WriteFile("jam-eicar.txt", cEicar);
            var lInfected = lClient.Scan(lEicar);
            Assert.Equal(ClamAVCommandResult.ClamAVCommandResultTypes.Infected, lInfected.CommandResultType);
            Assert.Equal(cEicarName, lInfected.VirusDefinition);
            // ScanSource is the exact path that was sent, which the accented-name scan below also
            // relies on.
            Assert.Equal(lEicar, lInfected.ScanSource);
            Assert.Equal(ClamAVCommandResult.ClamAVCommandResultTypes.Clean, lClient.Scan(WriteFile("jam-clean.txt", "hello")).CommandResultType);
            // A path with non-ASCII characters reaches clamd as it is.
            var lAccented = WriteFile("jam-eicär-é.txt", cEicar);
            Assert.Equal(cEicarName, lClient.Scan(lAccented).VirusDefinition);
            // InStream sends the bytes themselves, so no file is needed.
            using (var lStream = new MemoryStream(System.Text.Encoding.ASCII.GetBytes(cEicar)))
                Assert.Equal(cEicarName, lClient.InStream(lStream).VirusDefinition);
            // Nothing listens on port 1, so Reconfigure returns false; pointing back at clamd's
            // port returns true.
            Assert.False(lClient.Reconfigure("127.0.0.1", 1));
            Assert.True(lClient.Reconfigure("127.0.0.1", ClamAVDSettings.cClamAVHostPort));
        }

        [Fact]
        public void Helper_ScansAndReportsAsTheCOMHostCallsIt()
        {
            IJAMClamAVHelper lHelper = JAMClamAVHelper.Instance;
            var lInfected = lHelper.ScanFile(WriteFile("jam-eicar.txt", cEicar));
            Assert.True(lInfected.Infected);
            Assert.Equal(cEicarName, lInfected.VirusDefinition);
            // Three arbitrary bytes match no signature.
            using (var lStream = new MemoryStream(new byte[] { 1, 2, 3 }))
                Assert.False(lHelper.ScanFileStream(lStream).Infected);
            // A missing path gives HasError with a message ending in ERROR, not a clean or
            // infected result.
            var lMissing = lHelper.ScanFile("/nonexistent/file");
            Assert.True(lMissing.HasError);
            Assert.EndsWith("ERROR", lMissing.ErrorMsg);
        }

        [Fact]
        public void Replies_AreParsed()
        {
            // For a FOUND reply, the \? prefix and the trailing NUL are dropped, the text before
            // ': ' becomes ScanSource and the word before FOUND becomes VirusDefinition.
            var lFound = new ClamAVCommandResult(@"\?/tmp/x: Eicar FOUND" + "\0", ClamAVProtocol.ClamAVCommands.Scan);
            Assert.Equal(ClamAVCommandResult.ClamAVCommandResultTypes.Infected, lFound.CommandResultType);
            Assert.Equal("Eicar", lFound.VirusDefinition);
            Assert.Equal("/tmp/x", lFound.ScanSource);
            // An empty reply and a reply of no known form both give Unknown, each with its own
            // message.
            var lEmpty = new ClamAVCommandResult("", ClamAVProtocol.ClamAVCommands.Ping);
            Assert.Equal(ClamAVCommandResult.ClamAVCommandResultTypes.Unknown, lEmpty.CommandResultType);
            Assert.Equal("Response from the ClamAV service was empty", lEmpty.ErrorMessage);
            var lOdd = new ClamAVCommandResult("stream: maybe", ClamAVProtocol.ClamAVCommands.Instream);
            Assert.Equal(ClamAVCommandResult.ClamAVCommandResultTypes.Unknown, lOdd.CommandResultType);
            Assert.Equal("Response from the ClamAV service could not be parsed", lOdd.ErrorMessage);
        }

        [Fact]
        public void ServiceControl_StopsAndStartsClamd()
        {
            Assert.True(ClamAVClient.IsServiceInstalled());
            Assert.Equal(Path.Combine(Environment.GetEnvironmentVariable("ProgramFiles"), "CYSAREN Software", "ClamAV", "clamd.exe"), ClamAVClient.ServiceExePath);
            // An empty string means the stop succeeded; the wait of up to 20 s covers a stop that
            // finishes after the call returns.
            Assert.Equal(string.Empty, ClamAVClient.StopService());
            using (var lService = new ServiceController(ClamAVDSettings.cClamAVServiceName))
                lService.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(20));
            Assert.False(ClamAVClient.IsServiceRunning());
            // Ping does not start the service; a scan does.
            Assert.Equal("Could not connect to the ClamAV service, please check taht it is running", Client.Ping().ErrorMessage);
            Assert.Equal(cEicarName, Client.Scan(WriteFile("jam-eicar.txt", cEicar)).VirusDefinition);
            Assert.True(ClamAVClient.IsServiceRunning());
            // Starting the service when it already runs still returns an empty string, and clamd
            // stays up for the other tests.
            Assert.Equal(string.Empty, ClamAVClient.StartService());
        }

        [Fact]
        public void Errors_NotInstalledRefusedAndTooLarge()
        {
            // The table path is saved first so that the finally block can restore the variable
            // even when an assertion fails.
            var lTable = Environment.GetEnvironmentVariable(ServiceController.cTableVariable);
            try
            {
                // An empty table has no ClamD line, so Ping reports the service as not installed
                // instead of trying a connection.
                Environment.SetEnvironmentVariable(ServiceController.cTableVariable, WriteFile("jam-empty-table.tsv", ""));
                Assert.Equal("The ClamAV service is not installed, please install the service before trying to use it.", Client.Ping().ErrorMessage);
                Assert.Equal("ERROR: ClamD service is not installed", ClamAVClient.StartService());
                Assert.Equal(string.Empty, ClamAVClient.ServiceExePath);
            }
            finally
            {
                Environment.SetEnvironmentVariable(ServiceController.cTableVariable, lTable);
            }
            // With the table restored the service counts as installed, so an unused port gives the
            // connect error instead.
            Assert.Equal("Could not connect to the ClamAV service, please check taht it is running", new ClamAVClient("127.0.0.1", 1).Ping().ErrorMessage);
            // One byte over cMaxStreamSize gives the too-large message.
            using (var lStream = new MemoryStream(new byte[ClamAVDSettings.cMaxStreamSize + 1]))
                Assert.Equal("Stream is to large for the ClamAV service", Client.InStream(lStream).ErrorMessage);
        }

        [Fact]
        public void ConfigValues_AreReplacedReEnabledOrAppended()
        {
            // The existing LogFile line is replaced in place, and the \n endings are kept.
            Assert.Equal("LogFile /new\nFoo 1\n", ClamAVDSettings.UpdateConfigValueInConfigContent("LogFile", "/new", "LogFile /old\nFoo 1\n"));
            // A commented-out #LogFile line is enabled again with the new value, keeping the \r\n
            // endings.
            Assert.Equal("Foo 1\r\nLogFile /new\r\n", ClamAVDSettings.UpdateConfigValueInConfigContent("LogFile", "/new", "Foo 1\r\n#LogFile /var/log/clamd.log\r\n"));
            // With no LogFile line, the pair is appended after Environment.NewLine, with no
            // newline after it.
            Assert.Equal("Foo 1\n" + Environment.NewLine + "LogFile /new", ClamAVDSettings.UpdateConfigValueInConfigContent("LogFile", "/new", "Foo 1\n"));
            // Longer keys that start with the name keep their own lines.
            Assert.Equal("LogFile /new\nLogFileMaxSize 2M\n", ClamAVDSettings.UpdateConfigValueInConfigContent("LogFile", "/new", "LogFile /old\nLogFileMaxSize 2M\n"));

            // Works on the real clamd.conf in the bin folder, whose content the finally block
            // writes back.
            var lConfig = Path.Combine(ClamAVDSettings.ClamAVBinFolder, ClamAVDSettings.cClamdConfigFileName);
            var lOriginal = File.ReadAllText(lConfig);
            try
            {
                // DatabaseDirectory is commented out and there is no LogFile line, so the update
                // must enable the first and append the second.
                File.WriteAllText(lConfig, "TCPSocket 3310\n#DatabaseDirectory C:\\db\n");
                ClamAVDSettings.UpdateDbAndLogDirInConfigFile();
                var lUpdated = File.ReadAllText(lConfig);
                Assert.Contains("\nDatabaseDirectory " + ClamAVDSettings.ClamAVDBFolder + "\n", lUpdated);
                Assert.EndsWith("LogFile " + ClamAVDSettings.ClamAVLogFilePath, lUpdated);
                // An unchanged file is not written again.
                var lWritten = new DateTime(2020, 1, 1);
                // Setting the write time back makes any rewrite visible, since the time must be
                // unchanged after the second update.
                File.SetLastWriteTime(lConfig, lWritten);
                ClamAVDSettings.UpdateDbAndLogDirInConfigFile();
                Assert.Equal(lWritten, File.GetLastWriteTime(lConfig));
            }
            finally
            {
                File.WriteAllText(lConfig, lOriginal);
            }
        }

        [Fact]
        public void Update_RunsFreshclamAndReadsItsLog()
        {
            // The mirror's eicar.hdb, two folders above the parent of the bin folder.
            var lMirror = Path.Combine(Path.GetDirectoryName(ClamAVDSettings.ClamAVBinFolder), "..", "..", "mirror", "eicar.hdb");
            var lSignatures = File.ReadAllText(lMirror);
            try
            {
                // One more signature line makes the mirror file differ from the database copy, so
                // freshclam copies it and the count becomes 2.
                File.AppendAllText(lMirror, "0123456789abcdef0123456789abcdef:10:Jam-Test-Signature\n");
                ClamAVUpdater lDone = null;
                using (var lEvent = new ManualResetEvent(false))
                {
                    // The callback gets the finished updater and sets the event, and the test
                    // waits up to 60 s for it.
                    ClamAVUpdater.UpdateClamAVDataBaseAsync(pUpdater => { lDone = pUpdater; lEvent.Set(); });
                    Assert.True(lEvent.WaitOne(60000));
                }
                Assert.True(lDone.UpdateSucceeded, lDone.ErrorMessage);
                Assert.Equal(2, JAMClamAVHelper.Instance.GetSignatureCount());
                // A finished update sets LastClamAVUpdateCheck to the current time and leaves no
                // update scheduled.
                Assert.True(DateTime.Now - ClamAVUpdater.LastClamAVUpdateCheck < TimeSpan.FromMinutes(1));
                Assert.False(ClamAVUpdater.ClamAVUpdateScheduled());
                // Nothing new the second time.
                var lAgain = JAMClamAVHelper.Instance.UpdateClamAVDatabase();
                Assert.False(lAgain.HasError);
                // The database now equals the mirror, so freshclam copies nothing and no new
                // signatures are counted.
                Assert.Equal(0, lAgain.NewSignatureCount);
            }
            finally
            {
                // Putting the original signatures back keeps the mirror the same for the next run.
                File.WriteAllText(lMirror, lSignatures);
            }
        }

        [Fact]
        public void Update_WithoutFreshclamOrItsLog_GivesTheErrorText()
        {
            // Paths of freshclam in the bin folder and of its update log; both are moved aside and
            // put back in the finally block.
            var lFreshClam = Path.Combine(ClamAVDSettings.ClamAVBinFolder, FreshClamAVSettings.cCYSARENClamAVFreshClamEXE);
            var lLog = FreshClamAVSettings.ClamAVUpdateLogFilePath;
            // With the executable moved away, the update fails and names the path it checked.
            File.Move(lFreshClam, lFreshClam + ".away");
            try
            {
                var lResult = JAMClamAVHelper.Instance.UpdateClamAVDatabase();
                Assert.Equal("Couldnt find Freshclam.exe at path" + " " + lFreshClam, lResult.ErrorMsg);
                // A freshclam that writes no log (a script: these tests run on Linux).
                File.WriteAllText(lFreshClam, "#!/bin/sh\nexit 0\n");
                // The script needs the execute bit before it can be started as a process.
                System.Diagnostics.Process.Start("chmod", "+x \"" + lFreshClam + "\"").WaitForExit();
                // The log is moved aside only if it exists, so the finally block puts it back only
                // when a .away copy exists.
                if (File.Exists(lLog))
                    File.Move(lLog, lLog + ".away");
                lResult = JAMClamAVHelper.Instance.UpdateClamAVDatabase();
                Assert.Equal("Freshclam.exe update failed. Couldnt find file clamav_update.log at path" + " " + lLog, lResult.ErrorMsg);
                // With no log to read, the last daily update falls back to DateTime.MinValue.
                Assert.Equal(DateTime.MinValue, JAMClamAVHelper.Instance.GetLastDailyUpdate());
            }
            finally
            {
                // The script is deleted first, because File.Move does not overwrite an existing
                // target.
                File.Delete(lFreshClam);
                File.Move(lFreshClam + ".away", lFreshClam);
                if (File.Exists(lLog + ".away"))
                    File.Move(lLog + ".away", lLog);
            }
        }
    }
}
