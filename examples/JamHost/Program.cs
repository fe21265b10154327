// EXAMPLE of the COM host's part: the product's main application, which is not here, creates the
// COM classes of the parts and calls them. This program creates them the same way and calls them
// from its command line. Usage: see README.md.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Jam.ClamAV;
using Jam.ClamAV.Results;
using Jam.ClamAV.Settings;
using Jam.WcfSpamd;
using SpamUtils;

namespace Jam.Examples
{
    /// <summary>
    /// Program routes a command line to one handler per part; each handler writes its result to
    /// standard output. The exit code is 0 after a handled command, 1 when LogEntry fails to start
    /// for write or errors, and 2 from Usage for an unknown or short command line.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The log view, the entry dialog and the window command run Windows Forms on this thread.
        /// STAThread gives it the single-threaded apartment that Windows Forms and COM components
        /// expect.
        /// </summary>
        [STAThread]
        public static int Main(string[] pArgs)
        {
            // Every command has at least two words. Checking for two arguments first lets the
            // routing below read pArgs[0] and pArgs[1] without further range checks.
            if (pArgs.Length < 2)
                return Usage();
            // These parts are routed before the switch, and their handlers read pArgs[1]
            // themselves, so any second word reaches them.
            if (pArgs[0] == "clamav")
                return ClamAV(pArgs);
            if (pArgs[0] == "antivirus")
                return AntiVirus(pArgs);
            if (pArgs[0] == "log")
                return Log(pArgs);
            // Only "ui window" is routed here. Any other ui command falls through to the switch,
            // matches no case and ends in Usage.
            if (pArgs[0] == "ui" && pArgs[1] == "window")
                return Window(pArgs);
            // Joining the first two words with one space gives the case keys: for example, "spam
            // learn a.eml ham" becomes "spam learn".
            switch (pArgs[0] + " " + pArgs[1])
            {
                case "spam test":
                    if (pArgs.Length < 3)
                        return Usage();
                    // The whole mail file is read into memory and passed to SpamTest as bytes.
                    var lResults = JamSpamdHelper.Instance.SpamTest(File.ReadAllBytes(pArgs[2]));
                    Console.WriteLine("Score: " + lResults.Score);
                    Console.WriteLine("Test hits: " + lResults.TestHits);
                    Console.WriteLine(lResults.ScannedHeader);
                    return 0;
                case "spam learn":
                    if (pArgs.Length < 4)
                        return Usage();
                    // The category word is compared exactly, so only "spam" passes true; "ham",
                    // "Spam" or any other word passes false. The forget flag is true only when a
                    // fifth argument equal to "forget" is present.
                    var lLearned = JamSpamdHelper.Instance.TrainBayes(File.ReadAllBytes(pArgs[2]), pArgs[3] == "spam", pArgs.Length > 4 && pArgs[4] == "forget");
                    Console.WriteLine(lLearned ? "Learned." : "Not learned (already known, or spamd refused).");
                    return 0;
                case "spam settings":
                    // The words "spam settings" are dropped, so Settings receives, for example,
                    // ["get", "required_score"].
                    return Settings(pArgs.Skip(2).ToArray());
                case "spam locales":
                    // Reset is called before Parse on every run. Without a third argument, an
                    // empty string is parsed.
                    SaOkLocalesList.Reset();
                    SaOkLocalesList.Parse(pArgs.Length > 2 ? pArgs[2] : string.Empty);
                    Console.WriteLine("ok_locales " + SaOkLocalesList.Instance.BuildConfigValue());
                    return 0;
                case "spam shutdown":
                    JamSpamdHelper.Instance.ShutdownApplication();
                    Console.WriteLine("Shut down.");
                    return 0;
            }
            // Any other pair of words, such as "spam foo", ends here.
            return Usage();
        }

        /// <summary>The COM host's calls of the ClamAV client and of JAMClamAVHelper.</summary>
        private static int ClamAV(string[] pArgs)
        {
            // The client is built from the ClamAVDSettings host and port constants. Only ping and
            // stats talk to the daemon through it; the other commands go through JAMClamAVHelper.
            var lClient = new ClamAVClient(ClamAVDSettings.cClamAVHostAddress, ClamAVDSettings.cClamAVHostPort);
            var lHelper = new JAMClamAVHelper();
            switch (pArgs[1])
            {
                case "ping":
                    return Print(lClient.Ping());
                case "version":
                    Console.WriteLine(lHelper.GetClamAVVersion());
                    return 0;
                case "stats":
                    return Print(lClient.Stats());
                case "scan":
                case "instream":
                    if (pArgs.Length < 3)
                        return Usage();
                    IAntiVirusScanResult lResult;
                    // "scan" passes an absolute path, resolved against the current directory by
                    // Path.GetFullPath. "instream" opens the file itself and passes the stream,
                    // which the using disposes once the scan returns.
                    if (pArgs[1] == "scan")
                        lResult = lHelper.ScanFile(Path.GetFullPath(pArgs[2]));
                    else
                        using (var lStream = File.OpenRead(pArgs[2]))
                            lResult = lHelper.ScanFileStream(lStream);
                    // HasError is tested before Infected, so a result with both set prints only
                    // the error.
                    Console.WriteLine(lResult.HasError ? "Error: " + lResult.ErrorMsg : lResult.Infected ? "Infected: " + lResult.VirusDefinition : "Clean");
                    return 0;
                case "start":
                    Console.WriteLine(Done(lHelper.StartService()));
                    return 0;
                case "stop":
                    Console.WriteLine(Done(lHelper.StopService()));
                    return 0;
                case "status":
                    Console.WriteLine(lHelper.IsServiceRunning() ? "Running" : "Not running");
                    return 0;
                case "update":
                    var lUpdate = lHelper.UpdateClamAVDatabase();
                    // When the update reports an error, only its message is printed here. The
                    // signature count and last update line below is printed in either case.
                    Console.WriteLine(lUpdate.HasError ? "Error: " + lUpdate.ErrorMsg : "New signatures: " + lUpdate.NewSignatureCount);
                    Console.WriteLine("Signatures: " + lHelper.GetSignatureCount() + ", last update: " + lHelper.GetLastDailyUpdate());
                    return 0;
                case "update-dialog":
                    Console.WriteLine(lHelper.UpdateClamAVQuestionDialog() ? "Updated." : "Not updated.");
                    return 0;
            }
            return Usage();
        }

        /// <summary>The antivirus test and a scan as the host runs them (Antivirus).</summary>
        private static int AntiVirus(string[] pArgs)
        {
            IAntiVirusScanResult lResult;
            // "test" calls TestVirusScanner with true. "scan" needs a file argument; otherwise the
            // command falls to Usage.
            if (pArgs[1] == "test")
                lResult = Antivirus.TestVirusScanner(true);
            else if (pArgs[1] == "scan" && pArgs.Length > 2)
                using (var lStream = File.OpenRead(pArgs[2]))
                    lResult = Antivirus.HasVirus(lStream, !(pArgs.Length > 3 && pArgs[3] == "noclamav"));
            else
                return Usage();
            // HasError is tested before Infected, as in the ClamAV command.
            Console.WriteLine(lResult.HasError ? "Error: " + lResult.ErrorMsg : lResult.Infected ? "Infected: " + lResult.VirusDefinition : "Clean");
            return 0;
        }

        /// <summary>
        /// The product log as the host uses it: LogEntry writes and reports errors; the legacy
        /// log view and the entry dialog show the log.
        /// </summary>
        private static int Log(string[] pArgs)
        {
            switch (pArgs[1])
            {
                case "write":
                case "errors":
                    if (pArgs.Length < 3)
                        return Usage();
                    // A failure in LogEntry's type initialization surfaces as a
                    // TypeInitializationException. Its inner exception carries the message that is
                    // printed, and the command returns 1.
                    try
                    {
                        var lLog = new Jam.SmartPop2Exchange.Data.LogEntry();
                        // TYPE is parsed case-insensitively into EventLogEntryTypeCOM, so
                        // "warning" is accepted; without it, Information is used.
                        if (pArgs[1] == "write")
                            lLog.WriteSimpleEntry(pArgs[2], pArgs.Length > 3 ? (Jam.Interop.EventLogEntryTypeCOM)Enum.Parse(typeof(Jam.Interop.EventLogEntryTypeCOM), pArgs[3], true) : Jam.Interop.EventLogEntryTypeCOM.Information);
                        else
                            Console.Write(lLog.GetErrorsOfTheLastMinutes(int.Parse(pArgs[2])));
                    }
                    catch (TypeInitializationException ex)
                    {
                        Console.WriteLine("LogEntry cannot start here: " + ex.InnerException.Message);
                        return 1;
                    }
                    return 0;
                case "view":
                case "item":
                    // As Sp2eLogview does first: LogEntry names the log, and then, under Mono,
                    // fails on the overflow policy.
                    try
                    {
                        // Unlike write and errors, a failure here is only reported, and the view
                        // or dialog is still opened.
                        Jam.SmartPop2Exchange.Data.LogEntry.InitWindowsEventLogName();
                    }
                    catch (TypeInitializationException ex)
                    {
                        Console.WriteLine("LogEntry cannot start here: " + ex.InnerException.Message);
                    }
                    if (pArgs[1] == "item")
                        return LogItem();
                    // RefreshLog fills the view before Application.Run shows the form, and Run
                    // blocks until the form is closed.
                    using (var lForm = new System.Windows.Forms.Form { Text = "Log", Width = 900, Height = 500 })
                    {
                        var lView = new Jam.SmartPop2Exchange.Forms.Sp2eLogviewWinForms { Dock = System.Windows.Forms.DockStyle.Fill };
                        lForm.Controls.Add(lView);
                        lView.RefreshLog();
                        System.Windows.Forms.Application.Run(lForm);
                    }
                    return 0;
            }
            return Usage();
        }

        /// <summary>
        /// The entry dialog over the log's entries, newest first, stepping through them.
        /// </summary>
        private static int LogItem()
        {
            // This view is never shown. It is created only to load the log and hand over its entry
            // list.
            using (var lView = new Jam.SmartPop2Exchange.Forms.Sp2eLogviewWinForms())
            {
                lView.RefreshLog();
                var lEntries = lView.LogList.Entries;
                // With no entries the dialog is not opened, so no index is ever requested from an
                // empty list.
                if (lEntries.Count == 0)
                {
                    Console.WriteLine("The log has no entries.");
                    return 0;
                }
                // The dialog receives an accessor from index to entry, a start index of 0 and the
                // count. With 3 entries it can ask for indexes 0 to 2.
                System.Windows.Forms.Application.Run(new Jam.SmartPop2Exchange.Forms.LogItemPropsForm(pIndex => lEntries[pIndex], 0, lEntries.Count));
            }
            return 0;
        }

        /// <summary>
        /// A form placed where the user settings say (WinFormsWindowPreferences); given bounds
        /// are applied and saved for the next run.
        /// </summary>
        private static int Window(string[] pArgs)
        {
            // The form is never shown. It only carries bounds between the stored preferences and
            // the console.
            using (var lForm = new System.Windows.Forms.Form { StartPosition = System.Windows.Forms.FormStartPosition.Manual })
            {
                // The same key, "JamHost", is used for load and save, so bounds saved in one run
                // are the ones restored in the next.
                Jam.UI.Preferences.WinFormsWindowPreferences.LoadWindowLocation(lForm, "JamHost");
                Console.WriteLine("Restored: " + lForm.Bounds);
                // All four numbers are needed. With fewer, only the restored bounds are printed;
                // "ui window 10 20 800 600" sets left 10, top 20, width 800 and height 600.
                if (pArgs.Length >= 6)
                {
                    lForm.SetBounds(int.Parse(pArgs[2]), int.Parse(pArgs[3]), int.Parse(pArgs[4]), int.Parse(pArgs[5]));
                    Jam.UI.Preferences.WinFormsWindowPreferences.SaveWindowLocation(lForm, "JamHost");
                    Console.WriteLine("Saved: " + lForm.Bounds);
                }
            }
            return 0;
        }

        /// <summary>
        /// The helper's start and stop calls report success as a null or empty string and failure
        /// as its text.
        /// </summary>
        private static string Done(string pError)
        {
            return string.IsNullOrEmpty(pError) ? "Done." : "Error: " + pError;
        }

        /// <summary>
        /// For an invalid result, ErrorMessage is printed when present, else the raw response. The
        /// exit code is 0 in both cases.
        /// </summary>
        private static int Print(ClamAVCommandResult pResult)
        {
            Console.WriteLine(pResult.IsInvalid ? "Error: " + (pResult.ErrorMessage ?? pResult.RawCommandResponse) : pResult.RawCommandResponse);
            return 0;
        }

        /// <summary>get NAME | set NAME VALUE...: a list takes one item an argument, the word list one word a line.</summary>
        private static int Settings(string[] pArgs)
        {
            // A verb and a name are required. "get NAME", "set NAME" without values, and any other
            // verb only print the current value.
            if (pArgs.Length < 2)
                return Usage();
            var lSettings = new SpamSettings();
            var lName = pArgs[1];
            if (pArgs[0] == "set" && pArgs.Length > 2)
            {
                var lValues = pArgs.Skip(2).ToArray();
                // The setting's declared type is looked up by name in Properties, and it decides
                // how the values are stored.
                var lType = lSettings.Properties[lName].PropertyType;
                // For a list setting, each argument becomes one item: "set whitelist_from a@x b@y"
                // stores two items.
                if (lType == typeof(StringCollection))
                {
                    var lList = new StringCollection();
                    lList.AddRange(lValues);
                    lSettings[lName] = lList;
                }
                else
                    lSettings[lName] = Convert.ChangeType(string.Join(Environment.NewLine, lValues), lType, System.Globalization.CultureInfo.InvariantCulture);
                lSettings.Save();
                Console.WriteLine("Saved to " + SpamD.UserPrefsPath);
            }
            // After a set, the value printed is read back from the same settings instance.
            var lValue = lSettings[lName];
            // A list setting is printed one item per line; any other value is formatted with the
            // invariant culture.
            Console.WriteLine(lValue is StringCollection ? string.Join(Environment.NewLine, ((StringCollection)lValue).Cast<string>()) : Convert.ToString(lValue, System.Globalization.CultureInfo.InvariantCulture));
            return 0;
        }

        /// <summary>
        /// Usage goes to standard error and returns 2, which keeps it apart from the 0 and 1 of
        /// handled commands.
        /// </summary>
        private static int Usage()
        {
            Console.Error.WriteLine("usage: JamHost clamav ping|version|stats|scan FILE|instream FILE|start|stop|status|update|update-dialog");
            Console.Error.WriteLine("       JamHost log write MESSAGE [TYPE] | log errors MINUTES | log view | log item");
            Console.Error.WriteLine("       JamHost ui window [LEFT TOP WIDTH HEIGHT]");
            Console.Error.WriteLine("       JamHost antivirus test | antivirus scan FILE [noclamav]");
            Console.Error.WriteLine("       JamHost spam test MAILFILE | spam learn MAILFILE spam|ham [forget] | spam settings get NAME | spam settings set NAME VALUE... | spam locales \"ja ru\" | spam shutdown");
            return 2;
        }
    }
}
