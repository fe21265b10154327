/*
 * Lets the user choose a folder by typing a path, where Tab completes the last path segment
 * against folders that exist on disk, or by picking one in a Windows Forms folder browser dialog.
 * Both routes end in the FilePath setter, which raises PropertyChanged for FilePath and
 * IsNotNullOrEmpty and copies the value into FolderDialogRoot, so the dialog opens at the most
 * recent path. Tab completion keeps a candidate list and an index in fields between key presses,
 * so repeated Tabs cycle through matches or descend into subfolders. HasError is cleared whenever
 * the grid gets focus.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jam.ExtensionMethods;

namespace Jam.UI.Controls
{
    /*
     * Handles a complete folder-selection use-case,
     * including auto-completion of partial paths and
     * a UserControl-integrated GUI for selecting a folder.
     */

    public partial class FolderPathControl : UserControl, INotifyPropertyChanged
    {
        #region Dependency properties
        // To make all properties of this control bindable:
        public static readonly DependencyProperty cFilePathLabelProperty = DependencyProperty.Register("FilePathLabel", typeof(string), typeof(FolderPathControl));
        /// <summary>
        /// Defaults to false, so the dialog offers no new-folder button unless this is turned on.
        /// </summary>
        public static readonly DependencyProperty cShowNewFolderButtonProperty = DependencyProperty.Register("ShowNewFolderButton", typeof(bool), typeof(FolderPathControl), new UIPropertyMetadata(false));
        /// <summary>
        /// Registered without metadata, so FilePath starts as null and IsNotNullOrEmpty starts as
        /// false.
        /// </summary>
        public static readonly DependencyProperty cFilePathProperty = DependencyProperty.Register("FilePath", typeof(string), typeof(FolderPathControl));
        public static readonly DependencyProperty cFolderDialogLabelProperty = DependencyProperty.Register("FolderDialogLabel", typeof(string), typeof(FolderPathControl));
        public static readonly DependencyProperty cFolderDialogDescriptionProperty = DependencyProperty.Register("FolderDialogDescription", typeof(string), typeof(FolderPathControl));
        public static readonly DependencyProperty cFolderDialogRootProperty = DependencyProperty.Register("FolderDialogRoot", typeof(string), typeof(FolderPathControl));
        /// <summary>
        /// Registered without metadata, so HasError starts as false.
        /// </summary>
        public static readonly DependencyProperty cHasErrorProperty = DependencyProperty.Register("HasError", typeof(bool), typeof(FolderPathControl));
        #endregion
        
        #region Properties

        // Is the DependencyProperty evaluated?
        public bool IsNotNullOrEmpty => !string.IsNullOrEmpty(FilePath);

        // Label text of the control:
        public string FilePathLabel
        {
            get { return (string)GetValue(cFilePathLabelProperty); }
            set { SetValue(cFilePathLabelProperty, value); }
        }

        // Is the Label to be shown?
        public bool FilePathLabelVisible => FilePathLabel.IsNotNullOrEmpty();

        // Is the Folder-Select-GUI allowed to create a new Folder?
        public bool ShowNewFolderButton
        {
            get { return (bool)GetValue(cShowNewFolderButtonProperty); }
            set { SetValue(cShowNewFolderButtonProperty, value); }
        }

        // Value that is relevant for further evaluation:
        public string FilePath
        {
            get { return (string)GetValue(cFilePathProperty); }
            // The notifications and the FolderDialogRoot copy run only for assignments through
            // this setter. A binding or style writes the dependency property without calling this
            // code.
            set
            {
                SetValue(cFilePathProperty, value);
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("FilePath"));
                    // IsNotNullOrEmpty is a computed plain property, so its change notice has to
                    // be raised here together with FilePath.
                    PropertyChanged(this, new PropertyChangedEventArgs("IsNotNullOrEmpty"));
                }
                // After Tab completion to C:\Users\, for example, the dialog opens in C:\Users\.
                FolderDialogRoot = value;
            }
        }

        // Folder-Select-GUI label:
        public string FolderDialogLabel
        {
            get { return (string)GetValue(cFolderDialogLabelProperty); }
            set { SetValue(cFolderDialogLabelProperty, value); }
        }

        // Folder-Select-GUI description:
        public string FolderDialogDescription
        {
            get { return (string)GetValue(cFolderDialogDescriptionProperty); }
            set { SetValue(cFolderDialogDescriptionProperty, value); }
        }

        // Default path for the Folder-Select-GUI:
        public string FolderDialogRoot
        {
            get { return (string)GetValue(cFolderDialogRootProperty); }
            set { SetValue(cFolderDialogRootProperty, value); }
        }

        // Should Error-Label be shown?
        public bool HasError
        {
            get { return (bool)GetValue(cHasErrorProperty); }
            set
            {
                SetValue(cHasErrorProperty, value);
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("HasError"));
            }
        }
        #endregion

        #region Methods

        public FolderPathControl()
        {
            InitializeComponent();
            // The default caption for the button that opens the dialog.
            this.FolderDialogLabel = "...";
            // Only LayoutRoot gets the control as its DataContext. Bindings inside the template
            // resolve against these properties, while the control's own inherited DataContext
            // stays in place for bindings set from outside.
            this.LayoutRoot.DataContext = this;
        }

        /*
         * RoutedEvent for OpenFolderDialogButtonClick
         * Folder-Select-GUI initialisation.
         */
        public void OpenFolderDialogButtonClick(object pSender, RoutedEventArgs pEvent)
        {
            var lDialog = new System.Windows.Forms.FolderBrowserDialog();
            lDialog.Description = FolderDialogDescription;
            lDialog.SelectedPath = FolderDialogRoot;
            lDialog.ShowNewFolderButton = ShowNewFolderButton;
            // ShowDialog blocks until the dialog closes. Only OK replaces FilePath, so Cancel
            // keeps the current text.
            System.Windows.Forms.DialogResult lResult = lDialog.ShowDialog();
            if (lResult == System.Windows.Forms.DialogResult.OK)
            {
                this.FilePath = lDialog.SelectedPath;
            }
            // Releases the Windows Forms dialog once its selected path has been read.
            lDialog.Dispose();
        }

        #region INotifyPropertyChanged Member
        /// <summary>
        /// Raised only by the FilePath and HasError setters.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Private fields

        /// <summary>
        /// Full folder paths, without a trailing separator, from the last completion lookup.
        /// </summary>
        private string[] m_DirCandidates;
        /// <summary>
        /// Index of the next candidate to fill in. A value of 0 means the next Tab rebuilds the
        /// list.
        /// </summary>
        private int m_DirCandidatesCounter;

        #endregion

        /*
         * RoutedEvent for FilePathTextBoxKeyDown
         * Key-event handling in the FilePath TextBox.
         */
        private void FilePathPreviewKeyDown(object pSender, KeyEventArgs pEvent)
        {
            // Other keys reach the TextBox unchanged.
            if (pEvent.Key != Key.Tab)
                return;

            // With no text there is nothing to complete, so Tab moves focus as usual.
            if (!IsNotNullOrEmpty)
                return;

            TextBox lTextBox = pSender as TextBox;
            if (lTextBox == null)
                return;

            // Splits at the last separator. For "C:\Us" the index is 2, so lSearchLength is 3,
            // lPath is "C:\" and lDirChoice is "Us". With no separator, -1 + 1 gives 0 and nothing
            // is completed.
            int lSearchLength = FilePath.LastIndexOf(Path.DirectorySeparatorChar.ToString(System.Globalization.CultureInfo.CurrentCulture), StringComparison.OrdinalIgnoreCase) + 1;
            if (lSearchLength > 0) // Folder muss existieren
            {
                string lPath = FilePath.Substring(0, lSearchLength);
                string lDirChoice = FilePath.Substring(lSearchLength, FilePath.Length - lSearchLength);

                // If the folder part does not exist, the key is left unhandled and Tab moves
                // focus.
                if (Directory.Exists(lPath))
                {
                    // A folder that cannot be listed, or text that is no valid search pattern,
                    // completes nothing and leaves the text as it is.
                    try
                    {
                        // The text ends in a separator: the whole list of subfolders is loaded
                        // only when the counter is back at 0 or the text is no longer the
                        // candidate last filled in, so repeated Tabs step through the same list.
                        if (string.IsNullOrEmpty(lDirChoice))
                        {
                            if (m_DirCandidatesCounter == 0 || this.FilePath != m_DirCandidates[m_DirCandidatesCounter - 1] + Path.DirectorySeparatorChar)
                            {
                                m_DirCandidatesCounter = 0;
                                m_DirCandidates = Directory.GetDirectories(lPath);
                            }
                        }
                        else
                        {
                            // lPath is always shorter than FilePath when lDirChoice is non-empty,
                            // so the filtered list is rebuilt on every Tab using the pattern
                            // prefix plus "*".
                            if (lPath != this.FilePath)
                            {
                                m_DirCandidatesCounter = 0;
                                m_DirCandidates = Directory.GetDirectories(lPath, lDirChoice + "*");
                            }
                        }
                    }
                    catch (Exception lException) when (lException is UnauthorizedAccessException || lException is ArgumentException || lException is IOException)
                    {
                        m_DirCandidatesCounter = 0;
                        m_DirCandidates = new string[0];
                    }

                    // For "C:\P" with candidates "C:\Program Files" and "C:\ProgramData", the
                    // first Tab fills in "C:\Program Files\" and sets the counter to 1. The second
                    // Tab matches that candidate, keeps the list and fills in "C:\ProgramData\",
                    // and the counter then reaches 2.
                    if (m_DirCandidatesCounter < m_DirCandidates.Length)
                        this.FilePath = m_DirCandidates[m_DirCandidatesCounter++] + Path.DirectorySeparatorChar;

                    // Wraps to 0 after the last candidate, or at once for an empty list. The next
                    // Tab then loads the subfolders of the path just filled in, so completion
                    // descends one level.
                    if (m_DirCandidatesCounter == m_DirCandidates.Length)
                        m_DirCandidatesCounter = 0;

                    // Set whenever the folder part exists, even with no match, so Tab never moves
                    // focus away from an existing folder path.
                    pEvent.Handled = true;

                    if (lTextBox != null)
                        lTextBox.CaretIndex = this.FilePath.Length;
                }
            }
        }


        /*
         * User entered the control:
         * reset, that error was noticed
         */
        private void GridGotFocus(object pSender, RoutedEventArgs pEvent)
        {
            // Any focus entering the grid clears the error flag.
            this.HasError = false;
        }
        #endregion
    }
}
