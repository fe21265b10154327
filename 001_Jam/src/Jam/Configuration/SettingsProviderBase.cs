/*
 * Gives the product's settings providers an application name that is taken from an assembly's
 * simple name on first read, unless a caller sets one.
 */
using System.Configuration;
using System.Reflection;

namespace Jam.Configuration
{
    /// <summary>
    /// Base of the product's settings providers; the application name is the program's.
    /// </summary>
    public abstract class SettingsProviderBase : SettingsProvider
    {
        #region Fields

        private string m_ApplicationName;

        #endregion

        #region Properties

        public override string ApplicationName
        {
            get
            {
                // A null or empty name, even one set explicitly, is replaced by the assembly name
                // on the next read.
                if (string.IsNullOrEmpty(m_ApplicationName))
                {
                    // GetEntryAssembly returns null when the process was entered from unmanaged
                    // code, so the name of the assembly holding this class is used then.
                    var lAssembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                    m_ApplicationName = lAssembly.GetName().Name;
                }
                return m_ApplicationName;
            }
            set { m_ApplicationName = value; }
        }

        #endregion
    }
}
