using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Jam.ExtensionMethods
{
    /// <summary>
    /// Extension methods for any object.
    /// </summary>
    public static class ObjectExtensions
    {
        #region Methods

        public static bool IsNotNull(this object pObject)
        {
            return pObject != null;
        }

        public static bool IsNull(this object pObject)
        {
            return pObject == null;
        }

        /// <summary>
        /// The object as XML (XmlSerializer).
        /// </summary>
        public static string SerializeAsXML(this object pObject)
        {
            using (var lWriter = new StringWriter())
            {
                new XmlSerializer(pObject.GetType()).Serialize(lWriter, pObject);
                return lWriter.ToString();
            }
        }

        /// <summary>
        /// The object that SerializeAsXML wrote; pExtraTypes are the types it may hold.
        /// </summary>
        public static T DeserializeFromXML<T>(this string pXml, List<Type> pExtraTypes)
        {
            using (var lReader = new StringReader(pXml))
                return (T)new XmlSerializer(typeof(T), pExtraTypes.ToArray()).Deserialize(lReader);
        }

        #endregion
    }
}
