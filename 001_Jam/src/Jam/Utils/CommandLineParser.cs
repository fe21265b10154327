using System;
using System.Linq;

namespace Jam.Utils
{
    /// <summary>
    /// Reads the command line of the process.
    /// </summary>
    public static class CommandLineParser
    {
        /// <summary>
        /// Whether the command line holds the parameter, as "/Name", "-Name" or "Name" (any case).
        /// </summary>
        public static bool ContainsParam(string pName)
        {
            return Environment.GetCommandLineArgs().Skip(1).Any(pArg => string.Equals(pArg.TrimStart('/', '-'), pName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
