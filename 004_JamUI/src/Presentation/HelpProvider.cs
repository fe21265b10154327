/*
 * Routes the WPF Help command on every FrameworkElement to a compiled HTML help file or to a PDF.
 * Initialize registers the class command binding and looks for both files next to the executing
 * assembly or in its parent folder. ShowHelp then picks a target from the command parameter: none
 * uses the sender's TopicName, "ContextSensitive" uses the focused element in the sender's window,
 * "PDF" opens the PDF, and any other string is taken as a topic name. Topic names are turned into
 * ".html" page names before Windows Forms Help opens them from HelpFilePath.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Jam.IO;
using JamUtilsCore;

namespace Jam.UI.Presentation {
	public static class HelpProvider {

		#region Constants



		private const string cContextSensitive = "ContextSensitive";
		private const string cPdf = "PDF";
		private const string cTableOfContents = "TOC";



		#endregion


		#region Readonly fields



		/// <summary>
		/// Matches space, slash, backslash, colon, asterisk, question mark, double quote, angle
		/// brackets, pipe and hyphen; ShowHelpTopic(String) turns each match into an underscore.
		/// </summary>
		private static readonly Regex cEscapeRegex = new Regex("[ /\\\\:*?\"<>|-]", RegexOptions.Compiled);
		/// <summary>
		/// Inherits lets a topic set on a container apply to all its descendants unless one
		/// overrides it. The default "TOC" means an element with no topic opens the table of
		/// contents.
		/// </summary>
		private static readonly DependencyProperty cTopicNameProperty = DependencyProperty.RegisterAttached("TopicName", typeof(String), typeof(HelpProvider), new FrameworkPropertyMetadata(cTableOfContents) { Inherits = true });



		#endregion


		#region Class properties



		/// <summary>
		/// Stays null when SetHelpFilePaths finds no file; the show methods then throw
		/// InvalidOperationException.
		/// </summary>
		public static String HelpFilePath { get; set; }

		public static String PdfHelpFilePath { get; set; }



		#endregion


		#region Class methods



		/// <summary>
		/// Must run before the Help command is used, because the binding and the file paths are set
		/// up only here.
		/// </summary>
		public static void Initialize() {
			CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement), new CommandBinding(ApplicationCommands.Help, ShowHelp));
			SetHelpFilePaths();
		}


		#region Private methods



		/// <summary>
		/// Returns null when nothing in the window has focus, and ShowHelpTopic then throws
		/// ArgumentNullException.
		/// </summary>
		private static DependencyObject GetFocusedElement(DependencyObject pDependencyObject) {
			Window window = Window.GetWindow(pDependencyObject);
			IInputElement inputElement = FocusManager.GetFocusedElement(window);

			return inputElement as DependencyObject;
		}



		public static String GetTopicName(DependencyObject pDependencyObject) {
			return (String) pDependencyObject.GetValue(cTopicNameProperty);
		}



		public static void SetTopicName(DependencyObject pDependencyObject, String pValue) {
			pDependencyObject.SetValue(cTopicNameProperty, pValue);
		}



		private static void SetHelpFilePaths() {
			String exeFileName = CoreObject.Product + ".chm";
			String pdfFileName = CoreObject.Product + ".pdf";

			String assemblyPath = Paths.GetExecutingAssemblyPath();

			// Tries the assembly folder first, then its parent; for a product named X in
			// bin\Release it checks bin\Release\X.chm, then bin\X.chm, else yields null.
			Func<String, String> applyPath = (fileName) => {
				String path = Path.Combine(assemblyPath, fileName);
				if (File.Exists(path))
					return path;

				path = Path.Combine(assemblyPath, "..", fileName);
				if (File.Exists(path))
					return path;

				return null;
			};


			HelpFilePath = applyPath(exeFileName);
			PdfHelpFilePath = applyPath(pdfFileName);
		}



		private static void ShowHelp(Object pSender, ExecutedRoutedEventArgs pEvent) {
			DependencyObject element = pSender as DependencyObject;
			if (element == null)
				return;

			// The parameter is compared case-sensitively, so "pdf" is not the PDF case and opens a
			// topic page "pdf.html".
			String helpType = pEvent.Parameter as String;
			if (String.IsNullOrEmpty(helpType)) {
				ShowHelpTopic(element);
				return;
			}

			if (helpType.Equals(cContextSensitive)) {
				DependencyObject focusedElement = GetFocusedElement(element);
				ShowHelpTopic(focusedElement);

				return;
			}

			if (helpType.Equals(cPdf)) {
				ShowPdfHelp();
				return;
			}

			ShowHelpTopic(helpType);
		}



		public static void ShowHelpTableOfContents() {
			if (String.IsNullOrEmpty(HelpFilePath))
				throw new InvalidOperationException("Help file not configured. HelpFilePath property must be set first.");

			System.Windows.Forms.Help.ShowHelp(null, HelpFilePath, System.Windows.Forms.HelpNavigator.TableOfContents);
		}



		public static void ShowHelpTopic(DependencyObject pDependencyObject) {
			if (pDependencyObject == null)
				throw new ArgumentNullException("pDependencyObject");

			String topicName = GetTopicName(pDependencyObject);
			// An element that inherits only the default value lands here and opens the contents
			// page.
			if (topicName.Equals(cTableOfContents, StringComparison.Ordinal)) {
				ShowHelpTableOfContents();
				return;
			}

			ShowHelpTopic(topicName);
		}



		public static void ShowHelpTopic(String pTopicName) {
			if (String.IsNullOrEmpty(HelpFilePath))
				throw new InvalidOperationException("Help file not configured. HelpFilePath property must be set first.");


			// For example, "Save As." loses the dot, becomes "Save_As" and then "Save_As.html".
			if (pTopicName.EndsWith(".", StringComparison.Ordinal))
				pTopicName = pTopicName.Substring(0, pTopicName.Length - 1);

			pTopicName = cEscapeRegex.Replace(pTopicName, "_");
			// Names that already end in ".html" or ".htm", in any case, are passed on unchanged.
			if (!pTopicName.EndsWith(".html", StringComparison.OrdinalIgnoreCase) && !pTopicName.EndsWith(".htm", StringComparison.OrdinalIgnoreCase))
				pTopicName += ".html";

			System.Windows.Forms.Help.ShowHelp(null, HelpFilePath, System.Windows.Forms.HelpNavigator.Topic, pTopicName);
		}



		public static void ShowPdfHelp() {
			if (String.IsNullOrEmpty(PdfHelpFilePath))
				throw new InvalidOperationException("PDF help file not configured. PdfHelpFilePath property must be set first.");

			System.Diagnostics.Process.Start(PdfHelpFilePath);
		}



		#endregion


		#endregion

	}

}
