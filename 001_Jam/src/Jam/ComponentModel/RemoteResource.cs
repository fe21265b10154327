using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Jam.ComponentModel
{
    /// <summary>
    /// Looks texts up in the resources of the assemblies added to it.
    /// </summary>
    public class RemoteResource
    {
        #region Fields

        private static readonly RemoteResource cDefault = new RemoteResource();
        private readonly List<ResourceManager> m_Managers = new List<ResourceManager>();

        #endregion

        #region Properties

        public static RemoteResource Default
        {
            get { return cDefault; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the resources of the assembly (each of its .resources) to the look-ups.
        /// </summary>
        public void AddResourceSource(Assembly pAssembly)
        {
            foreach (var lName in pAssembly.GetManifestResourceNames().Where(pName => pName.EndsWith(".resources", StringComparison.Ordinal)))
                m_Managers.Add(new ResourceManager(lName.Substring(0, lName.Length - ".resources".Length), pAssembly));
        }

        /// <summary>
        /// The text of the resource "EnumType_Value" (e.g. EventLogEntryType_Error), or the value's
        /// name when no source has one.
        /// </summary>
        public string GetEnumTranslation(Type pEnumType, string pValue)
        {
            foreach (var lManager in m_Managers)
            {
                var lText = lManager.GetString(pEnumType.Name + "_" + pValue);
                if (!string.IsNullOrEmpty(lText))
                    return lText;
            }
            return pValue;
        }

        #endregion
    }

    /// <summary>
    /// Event data carrying a number, e.g. an index.
    /// </summary>
    public class IntEventArgs : EventArgs
    {
        public IntEventArgs(int pValue)
        {
            Value = pValue;
        }

        public int Value { get; private set; }
    }
}
