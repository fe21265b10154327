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

        #endregion
    }
}
