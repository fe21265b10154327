// STAND-IN for ClamAV's freshclam, whose database mirrors cannot be reached here. It reads the
// config file that --config-file names (else freshclam.conf beside it): DatabaseDirectory,
// UpdateLogFile and the DatabaseCustomURL lines, of which it takes the file:// ones. Each such
// signature file that differs from the one in the database folder is copied there. Like freshclam
// it appends a session to the update log:
//   ClamAV update process started at Mon Dec 14 12:00:00 2026
//   eicar.hdb updated (version: custom, sigs: 1, f-level: 0, builder: local)   (or "is up-to-date")
//   Database updated (1 signatures) from <folder>                             (only when one was copied)
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace FreshClamStandIn
{
    public static class Program
    {
        public static int Main(string[] pArgs)
        {
            var lConfigArg = pArgs.FirstOrDefault(pArg => pArg.StartsWith("--config-file=", StringComparison.Ordinal));
            var lConfig = lConfigArg != null ? lConfigArg.Substring("--config-file=".Length).Trim('"')
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "freshclam.conf");
            var lLines = File.ReadAllLines(lConfig).Select(pLine => pLine.Trim()).Where(pLine => pLine.Length > 0 && !pLine.StartsWith("#", StringComparison.Ordinal)).ToList();
            Func<string, string> lValue = pName => lLines.Where(pLine => pLine.StartsWith(pName + " ", StringComparison.OrdinalIgnoreCase))
                .Select(pLine => pLine.Substring(pName.Length).Trim()).FirstOrDefault();
            var lDatabase = lValue("DatabaseDirectory");
            var lLog = new StringBuilder();
            lLog.AppendLine("--------------------------------------");
            lLog.AppendLine("ClamAV update process started at " + DateTime.Now.ToString("ddd MMM d HH:mm:ss yyyy", CultureInfo.InvariantCulture));
            int lTotal = 0, lCopied = 0;
            string lSource = null;
            foreach (var lUrl in lLines.Where(pLine => pLine.StartsWith("DatabaseCustomURL file://", StringComparison.OrdinalIgnoreCase)))
            {
                var lFile = new Uri(lUrl.Substring("DatabaseCustomURL".Length).Trim()).LocalPath;
                var lName = Path.GetFileName(lFile);
                var lTarget = Path.Combine(lDatabase, lName);
                var lSigs = File.ReadAllLines(lFile).Count(pLine => pLine.Trim().Length > 0);
                lTotal += lSigs;
                var lCurrent = File.Exists(lTarget) && File.ReadAllBytes(lTarget).SequenceEqual(File.ReadAllBytes(lFile));
                if (!lCurrent)
                {
                    Directory.CreateDirectory(lDatabase);
                    File.Copy(lFile, lTarget, true);
                    lCopied++;
                    lSource = Path.GetDirectoryName(lFile);
                }
                lLog.AppendLine(lName + (lCurrent ? " is up-to-date" : " updated") + " (version: custom, sigs: " + lSigs + ", f-level: 0, builder: local)");
            }
            if (lCopied > 0)
                lLog.AppendLine("Database updated (" + lTotal + " signatures) from " + lSource);
            Console.Write(lLog);
            var lLogFile = lValue("UpdateLogFile");
            if (!string.IsNullOrEmpty(lLogFile))
                File.AppendAllText(lLogFile, lLog.ToString());
            return 0;
        }
    }
}
