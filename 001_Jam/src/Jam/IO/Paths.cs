using System;
using System.IO;

namespace Jam.IO
{
    /// <summary>
    /// The system's special folders.
    /// </summary>
    public static class Paths
    {
        #region Enumerations

        public enum SpecialFolder
        {
            CommonApplicationData,
            ProgramFiles
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the folder the way Windows states it in the environment (%ProgramData%,
        /// %ProgramFiles%), else the framework's folder of that name.
        /// </summary>
        public static string GetFolderPath(SpecialFolder pFolder)
        {
            var lPath = Environment.GetEnvironmentVariable(pFolder == SpecialFolder.ProgramFiles ? "ProgramFiles" : "ProgramData");
            if (!string.IsNullOrEmpty(lPath))
                return lPath;
            return Environment.GetFolderPath(pFolder == SpecialFolder.ProgramFiles ? Environment.SpecialFolder.ProgramFiles : Environment.SpecialFolder.CommonApplicationData);
        }

        /// <summary>
        /// The folder of the executing assembly (the core, beside the program).
        /// </summary>
        public static string GetExecutingAssemblyPath()
        {
            return Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// The folder of the product under the special folder; the machine-wide folders are found
        /// as GetFolderPath finds them.
        /// </summary>
        public static string GetProductPath(Environment.SpecialFolder pFolder, string pProductName)
        {
            string lFolder;
            if (pFolder == Environment.SpecialFolder.CommonApplicationData)
                lFolder = GetFolderPath(SpecialFolder.CommonApplicationData);
            else if (pFolder == Environment.SpecialFolder.ProgramFiles)
                lFolder = GetFolderPath(SpecialFolder.ProgramFiles);
            else
                lFolder = Environment.GetFolderPath(pFolder);
            return Path.Combine(lFolder, pProductName);
        }

        #endregion
    }
}
