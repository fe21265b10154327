// STAND-IN for sc.exe, the Windows service control manager's command line, which this machine
// lacks. It does one command, `sc.exe config NAME start= auto|demand|disabled`, on the table of the
// service manager stand-in (the file that JAM_SERVICE_TABLE names, see ServiceController.cs): it
// writes the start mode column (Automatic, Manual or Disabled) of the service's line.
using System;
using System.IO;
using System.Linq;

namespace ScStandIn
{
    public static class Program
    {
        public static int Main(string[] pArgs)
        {
            var lModes = new[] { "auto", "demand", "disabled" };
            var lNames = new[] { "Automatic", "Manual", "Disabled" };
            var lMode = pArgs.Length == 4 && pArgs[0] == "config" && pArgs[2] == "start=" ? Array.IndexOf(lModes, pArgs[3]) : -1;
            if (lMode < 0)
            {
                Console.Error.WriteLine("USAGE: sc.exe config NAME start= auto|demand|disabled");
                return 1;
            }
            var lTable = Environment.GetEnvironmentVariable("JAM_SERVICE_TABLE");
            var lLines = string.IsNullOrEmpty(lTable) || !File.Exists(lTable) ? new string[0] : File.ReadAllLines(lTable);
            var lIndex = Array.FindIndex(lLines, pLine => string.Equals(pLine.Split('\t')[0], pArgs[1], StringComparison.OrdinalIgnoreCase));
            if (lIndex < 0)
            {
                Console.Error.WriteLine("[SC] OpenService FAILED 1060: The specified service does not exist as an installed service.");
                return 1060;
            }
            var lFields = lLines[lIndex].Split('\t').Take(4).ToList();
            lFields.Add(lNames[lMode]);
            lLines[lIndex] = string.Join("\t", lFields);
            File.WriteAllLines(lTable, lLines);
            Console.WriteLine("[SC] ChangeServiceConfig SUCCESS");
            return 0;
        }
    }
}
