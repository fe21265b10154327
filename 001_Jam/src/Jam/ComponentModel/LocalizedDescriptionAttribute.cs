using System;
using System.ComponentModel;

namespace Jam.ComponentModel
{
    /// <summary>
    /// A description read from the core's resources (Jam.Properties.Resources) under its key, in
    /// the current UI culture; the key itself when there is no such text.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        #region Fields

        private readonly string m_ResourceKey;

        #endregion

        #region Constructors

        public LocalizedDescriptionAttribute(string pResourceKey)
        {
            m_ResourceKey = pResourceKey;
        }

        #endregion

        #region Properties

        public override string Description
        {
            get { return Jam.Properties.Resources.ResourceManager.GetString(m_ResourceKey, Jam.Properties.Resources.Culture) ?? m_ResourceKey; }
        }

        #endregion
    }
}
