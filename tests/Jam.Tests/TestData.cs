using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jam.Tests
{
    /// <summary>
    /// The test data folder and the programs the tests start.
    /// </summary>
    internal static class TestData
    {
        public static string Folder
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(TestData).Assembly.Location), "data"); }
        }

        public static string Read(string pName)
        {
            return File.ReadAllText(Path.Combine(Folder, pName));
        }

        /// <summary>Starts an exe of the build under Mono (the tests run under Mono and Xvfb).</summary>
        public static Process StartProgram(string pExePath, string pArguments = "")
        {
            var lInfo = new ProcessStartInfo("mono", "\"" + pExePath + "\" " + pArguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            return Process.Start(lInfo);
        }
    }
}
