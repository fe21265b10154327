/*
 * A WPF user control that fills in a file or folder path, either from a dialog or by Tab
 * completion of subfolder names typed into its text box. The static constructor registers the
 * dependency properties, and the CLR properties below read and write them for XAML and bindings.
 * The dialog command opens a file dialog when IsFileDialog is true and a folder browser otherwise,
 * writes the choice to FileFolderPath, and then runs ValidationCommand with the control as its
 * parameter. The Tab handler keeps its candidate list and position in two fields between key
 * presses, so repeated Tab presses step through matching subfolders.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Jam.ExtensionMethods;
using Jam.UI.Commands;

namespace Jam.UI.Controls
{
    public partial class FileFolderSelectionControl : UserControl
    {
        #region Class Members

        /// <summary>
        /// Created on first read of OpenDialogCommand and reused afterwards, so every binding gets
        /// the same command instance.
        /// </summary>
        private ICommand m_OpenDialogCommand;
        /// <summary>
        /// XAML and bindings find each property by the name it is registered under, not by the
        /// field name. For example, cPathCheckIsRunning is registered as ValidationIsRunning and
        /// cFolderDialogRootProperty as DialogRootFolder.
        /// </summary>
        public static readonly DependencyProperty cIsFileDialogProperty;
        public static readonly DependencyProperty cTextBoxDescriptionProperty;
        public static readonly DependencyProperty cFileFolderPathProperty;
        public static readonly DependencyProperty cOpenDialogButtonTextProperty;
        public static readonly DependencyProperty cDialogDescriptionProperty;
        public static readonly DependencyProperty cFolderDialogRootProperty;
        public static readonly DependencyProperty cHasErrorProperty;
        public static readonly DependencyProperty cValidationStatusIconTooltipProperty;
        public static readonly DependencyProperty cPathCheckIsRunning;
        public static readonly DependencyProperty cButtonMinWidth;
        public static readonly DependencyProperty cValidationCommandProperty;
        public static readonly DependencyProperty cShowNewFolderButton;
        public static readonly DependencyProperty cFileDialogDefaultExtensionProperty;
        public static readonly DependencyProperty cFileDialogFilterProperty;
        /// <summary>
        /// Full subfolder paths from the last Tab lookup, as returned by Directory.GetDirectories.
        /// They are kept between key presses so that further Tab presses cycle through them.
        /// </summary>
        private string[] m_DirCandidates;
        /// <summary>
        /// Index of the next candidate to fill in. It goes back to zero when a new list is built,
        /// when the list is empty, and after the last candidate has been used.
        /// </summary>
        private int m_DirCandidatesCounter = 0;

        #endregion Class Members

        /// <summary>
        /// Registers each property once per type. The metadata sets the defaults the getters return
        /// until something assigns a value.
        /// </summary>
        static FileFolderSelectionControl()
        {
            cIsFileDialogProperty =
                DependencyProperty.Register("IsFileDialog", typeof(Boolean), typeof(FileFolderSelectionControl),
                new PropertyMetadata(false));
            cTextBoxDescriptionProperty =
                DependencyProperty.Register("TextBoxDescription", typeof(String), typeof(FileFolderSelectionControl));
            // Binds two-way by default, so a plain binding in XAML also carries picked or
            // completed paths back to the source.
            cFileFolderPathProperty =
                DependencyProperty.Register("FileFolderPath", typeof(String), typeof(FileFolderSelectionControl), new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });
            cOpenDialogButtonTextProperty =
                DependencyProperty.Register("OpenDialogButtonText", typeof(String), typeof(FileFolderSelectionControl), new PropertyMetadata("..."));
            cDialogDescriptionProperty =
                DependencyProperty.Register("DialogDescription", typeof(String), typeof(FileFolderSelectionControl));
            cFolderDialogRootProperty =
                DependencyProperty.Register("DialogRootFolder", typeof(String), typeof(FileFolderSelectionControl));
            // Nullable with a default of null, so the value can be unset as well as true or false.
            cHasErrorProperty = DependencyProperty.Register("HasError", typeof(Nullable<Boolean>), typeof(FileFolderSelectionControl), new PropertyMetadata(null));
            cValidationStatusIconTooltipProperty =
                DependencyProperty.Register("ValidationStatusIconTooltip", typeof(String), typeof(FileFolderSelectionControl));
            cPathCheckIsRunning =
                DependencyProperty.Register("ValidationIsRunning", typeof(Boolean), typeof(FileFolderSelectionControl));
            // Defaults to 100 when no width is given.
            cButtonMinWidth =
                DependencyProperty.Register("ButtonMinWidth", typeof(Int32), typeof(FileFolderSelectionControl), new UIPropertyMetadata(100));
            cValidationCommandProperty =
                DependencyProperty.Register("ValidationCommand", typeof(ICommand), typeof(FileFolderSelectionControl), new PropertyMetadata(null));
            cShowNewFolderButton =
                DependencyProperty.Register("FolderDialogShowNewFolderButton", typeof(Boolean), typeof(FileFolderSelectionControl), new UIPropertyMetadata(false));
            // Empty by default. OpenDialog applies the extension and the filter only when they are
            // non-empty, so the dialog keeps its own defaults otherwise.
            cFileDialogDefaultExtensionProperty =
                DependencyProperty.Register("FileDialogDefaultExtension", typeof(String), typeof(FileFolderSelectionControl), new PropertyMetadata(String.Empty));
            cFileDialogFilterProperty =
                DependencyProperty.Register("FileDialogFilter", typeof(String), typeof(FileFolderSelectionControl), new PropertyMetadata(String.Empty));
        }

        #region Class Properties

        public Boolean IsFileDialog
        {
            get { return (Boolean)GetValue(cIsFileDialogProperty); }
            set { SetValue(cIsFileDialogProperty, value); }
        }

        public String TextBoxDescription
        {
            get { return (String)GetValue(cTextBoxDescriptionProperty); }
            set { SetValue(cTextBoxDescriptionProperty, value); }
        }

        public String FileFolderPath
        {
            get { return (String)GetValue(cFileFolderPathProperty); }
            // Bindings and styles call SetValue directly and skip this setter. DialogRootFolder
            // therefore follows only assignments made in code, such as those in OpenDialog and the
            // Tab handler.
            set
            {
                SetValue(cFileFolderPathProperty, value);
                // A path with an extension is treated as a file and its folder is kept, so
                // "C:\Data\a.txt" gives "C:\Data". A path without one is kept as given. A null or
                // empty value leaves the previous root in place.
                if (value.IsNotNullOrEmpty()) 
                    DialogRootFolder = System.IO.Path.HasExtension(value) ? System.IO.Path.GetDirectoryName(value) : value;
            }
        }

        public String OpenDialogButtonText
        {
            get { return (String)GetValue(cOpenDialogButtonTextProperty); }
            set { SetValue(cOpenDialogButtonTextProperty, value); }
        }

        public String DialogDescription
        {
            get { return (String)GetValue(cDialogDescriptionProperty); }
            set { SetValue(cDialogDescriptionProperty, value); }
        }

        public String DialogRootFolder
        {
            get { return (String)GetValue(cFolderDialogRootProperty); }
            set { SetValue(cFolderDialogRootProperty, value); }
        }

        public Nullable<Boolean> HasError
        {
            get { return (Nullable<Boolean>)GetValue(cHasErrorProperty); } 
            set { SetValue(cHasErrorProperty, value); }    
        }

        public String ValidationStatusIconTooltip
        {
            get { return (String)GetValue(cValidationStatusIconTooltipProperty); }
            set { SetValue(cValidationStatusIconTooltipProperty, value); }
        }

        public Boolean ValidationIsRunning
        {
            get { return (Boolean)GetValue(cPathCheckIsRunning); }
            set { SetValue(cPathCheckIsRunning, value); }
        }

        public Int32 ButtonMinWidth
        {
            get { return (Int32)GetValue(cButtonMinWidth); }
            set { SetValue(cButtonMinWidth, value); }
        }

        public ICommand ValidationCommand
        {
            get { return (ICommand)GetValue(cValidationCommandProperty); }
            set { SetValue(cValidationCommandProperty, value); }
        }

        public Boolean FolderDialogShowNewFolderButton
        {
            get { return (Boolean)GetValue(cShowNewFolderButton); }
            set { SetValue(cShowNewFolderButton, value); }
        }

        public String FileDialogDefaultExtension
        {
            get { return (String)GetValue(cFileDialogDefaultExtensionProperty); }
            set { SetValue(cFileDialogDefaultExtensionProperty, value); }
        }

        public String FileDialogFilter
        {
            get { return (String)GetValue(cFileDialogFilterProperty); }
            set { SetValue(cFileDialogFilterProperty, value); }
        }
        #endregion Class Properties

        #region Commands

        public ICommand OpenDialogCommand
        {
            get
            {
                if (m_OpenDialogCommand.IsNull())
                    m_OpenDialogCommand = new DelegateCommand(OpenDialog);
                return m_OpenDialogCommand;
            }
        }

        #endregion Commands

        #region Constructors

        public FileFolderSelectionControl()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Copies each non-empty setting onto the dialog, shows it modally, and assigns the result
        /// through the FileFolderPath property so that DialogRootFolder moves to the new location
        /// for the next dialog.
        /// </summary>
        private void OpenDialog()
        {
            if (IsFileDialog)
            {
                var lFileDialog = new Microsoft.Win32.OpenFileDialog();
                if (FileDialogDefaultExtension.IsNotNullOrEmpty())
                    lFileDialog.DefaultExt = FileDialogDefaultExtension;
                if (FileDialogFilter.IsNotNullOrEmpty())
                    lFileDialog.Filter = FileDialogFilter;
                if (DialogRootFolder.IsNotNullOrEmpty())
                    lFileDialog.InitialDirectory = DialogRootFolder;
                if (DialogDescription.IsNotNullOrEmpty())
                    lFileDialog.Title = DialogDescription;
                // Only a single selection is allowed, so FileName holds the one chosen file.
                lFileDialog.Multiselect = false;
                // A result of true means the user confirmed. False or no value leaves the path as
                // it was.
                Nullable<Boolean> lResult = lFileDialog.ShowDialog();
                if (lResult.HasValue)
                { 
                    if (lResult.Value)
                    {
                        if (lFileDialog.FileName != null) 
                            FileFolderPath = lFileDialog.FileName;
                    }
                }
            }
            else
            {
                // The folder picker comes from Windows Forms and reports its outcome as a
                // DialogResult rather than a nullable bool.
                var lFolderDialog = new System.Windows.Forms.FolderBrowserDialog 
                { ShowNewFolderButton = FolderDialogShowNewFolderButton };
                if (DialogDescription.IsNotNullOrEmpty())
                    lFolderDialog.Description = DialogDescription;
                // Presetting SelectedPath makes the browser open at the last chosen or typed
                // location.
                if (DialogRootFolder.IsNotNullOrEmpty())
                    lFolderDialog.SelectedPath = DialogRootFolder;
                var lResult = lFolderDialog.ShowDialog();
                if (lResult == System.Windows.Forms.DialogResult.OK) 
                FileFolderPath = lFolderDialog.SelectedPath;
                else
                    return;
            }
            // This is reached after the file branch whatever the dialog returned, and after the
            // folder branch only on OK. The control itself is passed as the command parameter.
            if (ValidationCommand.IsNotNull())
                ValidationCommand.Execute(this);
        }

        /// <summary>
        /// Completes folder names on Tab. The text after the last separator is the prefix to match,
        /// and the text up to it is the folder to search.
        /// </summary>
        private void FilePathPreviewKeyDown(object pSender, KeyEventArgs pEvent)
        {
            if (pEvent.Key == Key.Tab)
            {
                if (String.IsNullOrEmpty(FileFolderPath))
                    return;
                var lTextBox = pSender as TextBox;
                if (lTextBox == null) 
                    return;
                // For "C:\Da" the last separator is at index 2, so lIndex is 3, lDirStartPath is
                // "C:\" and lDir is "Da". A path without a separator gives 0 and completes
                // nothing.
                Int32 lIndex = FileFolderPath.LastIndexOf(
                    System.IO.Path.DirectorySeparatorChar.ToString(System.Globalization.CultureInfo.CurrentCulture), StringComparison.OrdinalIgnoreCase) + 1;
                if (lIndex > 0)
                {
                    String lDirStartPath = FileFolderPath.Substring(0, lIndex);
                    String lDir = FileFolderPath.Substring(lIndex);
                    if (System.IO.Directory.Exists(lDirStartPath))
                    {
                        // A folder that cannot be listed, or text that is no valid search
                        // pattern, completes nothing and leaves the text as it is.
                        try
                        {
                            // A path ending in a separator with no cycle in progress, or other
                            // than the candidate last filled in, lists every subfolder of it.
                            if (String.IsNullOrEmpty(lDir) && (m_DirCandidatesCounter == 0 ||
                                FileFolderPath != m_DirCandidates[m_DirCandidatesCounter - 1] + System.IO.Path.DirectorySeparatorChar))
                            {
                                m_DirCandidatesCounter = 0;
                                m_DirCandidates = System.IO.Directory.GetDirectories(lDirStartPath);
                            }
                            // A non-empty prefix always builds a new list. For "C:\Da" this might
                            // hold "C:\Data" and "C:\Dance".
                            if (lDirStartPath != FileFolderPath)
                            {
                                m_DirCandidatesCounter = 0;
                                m_DirCandidates = System.IO.Directory.GetDirectories(lDirStartPath, lDir + "*");
                            }
                        }
                        catch (Exception lException) when (lException is UnauthorizedAccessException || lException is ArgumentException || lException is System.IO.IOException)
                        {
                            m_DirCandidatesCounter = 0;
                            m_DirCandidates = new string[0];
                        }
                        // An empty list completes nothing and resets the counter.
                        if (m_DirCandidatesCounter >= m_DirCandidates.Length) 
                        {
                            m_DirCandidatesCounter = 0;
                        }
                        else
                        {
                            // Fills in the next candidate with a trailing separator. With
                            // "C:\Data" and "C:\Dance", the first Tab gives "C:\Data\". On the
                            // next Tab, lDir is empty and the path matches the last candidate
                            // filled in, so the list is kept and "C:\Dance\" follows. After that
                            // the counter wraps to zero, so a further Tab lists the subfolders of
                            // "C:\Dance\".
                            FileFolderPath = m_DirCandidates[m_DirCandidatesCounter++] +
                                                System.IO.Path.DirectorySeparatorChar;
                            if (m_DirCandidatesCounter == m_DirCandidates.Length) 
                                m_DirCandidatesCounter = 0;
                        }
                    }
                }
                // Tab is consumed whenever the path is non-empty, even if nothing was completed,
                // so focus stays in the box. Only an empty path lets Tab move focus on.
                pEvent.Handled = true;
                // Moves the caret to the end so the user can keep typing after the completed
                // folder name.
                if (lTextBox != null) 
                    lTextBox.CaretIndex = FileFolderPath.Length;
            }
        }

        #endregion Methods
    }
}
