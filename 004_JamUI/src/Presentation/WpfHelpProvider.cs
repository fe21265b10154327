/*
 * Older help routing whose static constructor registers the TopicName attached property and a
 * class binding for the Help command on all FrameworkElements, so both exist once the type is
 * first touched. The command is enabled only when the sender has its own TopicName, because the
 * property is not inherited. Running it shows that topic from m_HelpFile. The DependencyObject
 * overload instead walks up the logical tree to the nearest topic and falls back to the contents
 * page. The HelpFile getter throws while the file is unset, but the display methods read
 * m_HelpFile directly.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Jam.UI.Presentation {
	// Inside the namespace, so the alias wins over the namespace Jam.Forms.
	using Forms = System.Windows.Forms;

	/// <summary>
	/// Marks the type so that code using it gets a compiler warning pointing to HelpProvider.
	/// </summary>
	[Obsolete("Use HelpProvider instead (03.12.15)")]
	public static class WpfHelpProvider {

		#region Class fields


		/// <summary>
		/// Registered without metadata, so its default is null and it does not pass down to child
		/// elements.
		/// </summary>
		public static readonly DependencyProperty cHelpTopicProperty;
	

		private const String cWpfPropertyName = "TopicName";

		private static String m_HelpFile;

		#endregion


		#region Class properties


		public static String HelpFile {
			get {
				if (String.IsNullOrEmpty(m_HelpFile))
					throw new ArgumentException("Help file is not yet set.");

				return m_HelpFile;
			}
			set { m_HelpFile = value; }
		}


		#endregion


		#region Class constructor


		static WpfHelpProvider() {
			cHelpTopicProperty = DependencyProperty.RegisterAttached(cWpfPropertyName, typeof(String), typeof(WpfHelpProvider));
			CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement), new CommandBinding(ApplicationCommands.Help, ShowHelpExecuted, ShowHelpCanExecute));
		}


		#endregion

		#region Class methods


		public static String GetTopicName(DependencyObject pDependencyObject) {
			return (String)pDependencyObject.GetValue(cHelpTopicProperty);
		}



		public static void SetTopicName(DependencyObject pDependencyObject, String pValue) {
			pDependencyObject.SetValue(cHelpTopicProperty, pValue);
		}



		public static void ShowHelpTableOfContents() {
			Forms.Help.ShowHelp(null, m_HelpFile, Forms.HelpNavigator.TableOfContents);
		}



		public static void ShowHelpTopic(DependencyObject pOriginElement) {
			DependencyObject element = pOriginElement;
			String topicName;
			// For example, a TextBox without a topic inside a Grid with topic "Editor" yields
			// "Editor" on the second pass.
			do {
				topicName = GetTopicName(element);
				if (topicName != null)
					break;

				element = LogicalTreeHelper.GetParent(element);
			} while (element != null);

			if (topicName != null)
				ShowHelpTopic(topicName);
			else
				Forms.Help.ShowHelp(null, m_HelpFile, Forms.HelpNavigator.TableOfContents);
		}



		public static void ShowHelpTopic(String pHelpTopic) {
			if (pHelpTopic.EndsWith(".", StringComparison.Ordinal))
				pHelpTopic = pHelpTopic.Substring(0, pHelpTopic.Length - 1);

			// Replace illegal characters by underscore
			pHelpTopic = pHelpTopic.Replace(" ", "_").Replace("\\", "_").Replace("/", "_").Replace(":", "_").Replace("*", "_").Replace("?", "_").Replace("\"", "_").Replace(">", "_").Replace("<", "_").Replace("|", "_").Replace("-", "_") +
				(pHelpTopic.IndexOf(".html", StringComparison.OrdinalIgnoreCase) == -1 ? ".html" : String.Empty);

			Forms.Help.ShowHelp(null, m_HelpFile, Forms.HelpNavigator.Topic, pHelpTopic);
		}


		private static void ShowHelpCanExecute(Object pSender, CanExecuteRoutedEventArgs pEvent) {
			FrameworkElement element = pSender as FrameworkElement;
			// Enables Help only when the sender itself carries a topic.
			pEvent.CanExecute = GetTopicName(element) != null;
		}


		private static void ShowHelpExecuted(Object pSender, ExecutedRoutedEventArgs pEvent) {
			ShowHelpTopic(GetTopicName(pSender as FrameworkElement));
		}


		#endregion
	}

}
