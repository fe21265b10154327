// EXAMPLE of the COM host's part: the product's main application, which is not here, creates the
// COM classes of the parts and calls them. This program creates them the same way and calls them
// from its command line. Usage: see README.md.
using System;
using System.IO;
using Jam.WcfSpamd;

namespace Jam.Examples
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] pArgs)
        {
            if (pArgs.Length < 2)
                return Usage();
            switch (pArgs[0] + " " + pArgs[1])
            {
                case "spam test":
                    if (pArgs.Length < 3)
                        return Usage();
                    var lResults = JamSpamdHelper.Instance.SpamTest(File.ReadAllBytes(pArgs[2]));
                    Console.WriteLine("Score: " + lResults.Score);
                    Console.WriteLine("Test hits: " + lResults.TestHits);
                    Console.WriteLine(lResults.ScannedHeader);
                    return 0;
                case "spam learn":
                    if (pArgs.Length < 4)
                        return Usage();
                    var lLearned = JamSpamdHelper.Instance.TrainBayes(File.ReadAllBytes(pArgs[2]), pArgs[3] == "spam", pArgs.Length > 4 && pArgs[4] == "forget");
                    Console.WriteLine(lLearned ? "Learned." : "Not learned (already known, or spamd refused).");
                    return 0;
                case "spam shutdown":
                    JamSpamdHelper.Instance.ShutdownApplication();
                    Console.WriteLine("Shut down.");
                    return 0;
            }
            return Usage();
        }

        private static int Usage()
        {
            Console.Error.WriteLine("usage: JamHost spam test MAILFILE | spam learn MAILFILE spam|ham [forget] | spam shutdown");
            return 2;
        }
    }
}
