/*
 * Reads the product's identity from attributes of the assembly that holds CoreObject, and looks
 * them up again on every property access with no caching. Text values come through two private
 * lookups: one for AssemblyProduct or AssemblyCopyright and one for keyed AssemblyMetadata
 * entries. When nothing matches, the lookups return an empty string or null, and each property
 * then supplies its own default.
 */
using System;
using System.Linq;
using System.Reflection;
using Jam.Enumerations;

namespace JamUtilsCore
{
    /// <summary>
    /// The product's identity, as the product states it about itself in the assembly attributes
    /// of its core (AssemblyProduct, AssemblyCopyright, the version, and AssemblyMetadata entries
    /// for the rest).
    /// </summary>
    public static class CoreObject
    {
        #region Fields

        /// <summary>
        /// Every lookup reads this assembly, so attributes of a calling or entry assembly are never
        /// consulted.
        /// </summary>
        private static readonly Assembly cCore = typeof(CoreObject).Assembly;

        #endregion

        #region Properties

        public static int ArticleGroupId
        {
            // A missing key gives 0, but a present value that is not an integer makes int.Parse
            // throw FormatException.
            get { return int.Parse(Metadata("ArticleGroupId") ?? "0"); }
        }

        public static int ArticleNumber
        {
            get { return int.Parse(Metadata("ArticleNumber") ?? "0"); }
        }

        public static string Copyright
        {
            get { return Attribute<AssemblyCopyrightAttribute>(pAttribute => pAttribute.Copyright); }
        }

        public static string Edition
        {
            get { return Metadata("Edition") ?? string.Empty; }
        }

        public static string Homepage
        {
            get { return Metadata("Homepage") ?? string.Empty; }
        }

        /// <summary>
        /// The product's picture; the core states none.
        /// </summary>
        public static System.Drawing.Image Image
        {
            get { return null; }
        }

        public static string Ordering
        {
            get { return Metadata("Ordering") ?? string.Empty; }
        }

        public static string Product
        {
            get { return Attribute<AssemblyProductAttribute>(pAttribute => pAttribute.Product); }
        }

        public static string ProductMailAddress
        {
            get { return Metadata("ProductMailAddress") ?? string.Empty; }
        }

        public static string ProductPage
        {
            get { return Metadata("ProductPage") ?? string.Empty; }
        }

        public static ProductType ProductType
        {
            // Enum.Parse here is case-sensitive, so "readytodistribute" or an unknown name throws
            // ArgumentException; only a missing key falls back to ReadyToDistribute.
            get { return (ProductType)Enum.Parse(typeof(ProductType), Metadata("ProductType") ?? ProductType.ReadyToDistribute.ToString()); }
        }

        public static string SupportAddress
        {
            get { return Metadata("SupportAddress") ?? string.Empty; }
        }

        public static Version Version
        {
            get { return cCore.GetName().Version; }
        }

        /// <summary>
        /// Major and minor version, e.g. "1.0".
        /// </summary>
        public static string VersionShort
        {
            get { return Version.ToString(2); }
        }

        #endregion

        #region Methods

        private static string Attribute<TAttribute>(Func<TAttribute, string> pValue) where TAttribute : Attribute
        {
            // Inherited attributes are not searched; with several matches the first one returned
            // wins, and none gives an empty string.
            var lAttribute = cCore.GetCustomAttributes(typeof(TAttribute), false).OfType<TAttribute>().FirstOrDefault();
            return lAttribute == null ? string.Empty : pValue(lAttribute);
        }

        private static string Metadata(string pKey)
        {
            // Keys compare ordinally and case-sensitively; when a key appears more than once the
            // first returned entry wins, and an absent key yields null, which each caller replaces
            // with its own default.
            return cCore.GetCustomAttributes(typeof(AssemblyMetadataAttribute), false).OfType<AssemblyMetadataAttribute>()
                .Where(pAttribute => pAttribute.Key == pKey).Select(pAttribute => pAttribute.Value).FirstOrDefault();
        }

        #endregion
    }
}
