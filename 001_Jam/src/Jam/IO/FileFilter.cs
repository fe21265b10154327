namespace Jam.IO
{
    /// <summary>
    /// The kinds of files the file dialogs offer.
    /// </summary>
    public enum FileFilters
    {
        SimpleXMLFileFilter
    }

    /// <summary>
    /// Filter strings of the file dialogs.
    /// </summary>
    public static class FileFilter
    {
        /// <summary>
        /// The dialog filter text, e.g. "XML files (*.xml)|*.xml".
        /// </summary>
        public static string GetFilterString(FileFilters pFilter)
        {
            return "XML files (*.xml)|*.xml";
        }
    }
}
