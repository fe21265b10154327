using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interactivity;
using System.Windows.Navigation;

namespace Jam.UI.Behaviors
{
/// <summary>
/// Encapsulates a <see cref="TextBlock"/> and allows its assignment in a <see cref="DataTemplate"/>.
/// </summary>
public class HyperlinkTextBehavior : Behavior<TextBlock>
	{
	/// <summary>
	/// The mechanism used to store and access data.
	/// </summary>
	public static readonly DependencyProperty cTextProperty = DependencyProperty.Register(
		"Text", typeof( string ), typeof( HyperlinkTextBehavior ) );

	/// <summary>
	/// Tracks the match against recognized URL formatting.
	/// </summary>
	private readonly Regex m_UrlRegex = new Regex( @"((([A-Za-z]{3,9}:(?:\/\/)?)(?:[\-;:&=\+\$,\w]+@)?[A-Za-z0-9\.\-]+|(?:www\.|[\-;:&=\+\$,\w]+@)[A-Za-z0-9\.\-]+)((?:\/[\+~%\/\.\w\-_]*)?\??(?:[\-\+=&;%@\.\w_]*)#?(?:[\.\!\/\\\w]*))?)",
		RegexOptions.Compiled );
	/// <summary>
	/// Tracks the match against recognized path formatting.
	/// </summary>
	private readonly Regex m_PathRegex = new Regex( @"(?:[a-zA-Z]\:|\\\\[\w\.]+\\[\w.$]+)\\(?:[\w]+\\)*([\w.])*",
		RegexOptions.Compiled );

	/// <summary>
	/// Called when the behavior is being attached to its AssociatedObject, but before it has
	/// actually occurred.
	/// </summary>
	protected override void OnAttached()
		{
		base.OnAttached();

		AssociatedObject.IsVisibleChanged += AssociatedObject_IsVisibleChanged;
		}

	void AssociatedObject_IsVisibleChanged( object sender, DependencyPropertyChangedEventArgs e )
		{
		// Links are built only on becoming visible, when Text is expected to be bound.
		if ( (bool) e.NewValue == true )
			{
			// Tag marks the text block as processed so later visibility changes do not rebuild its
			// inlines; any other use of Tag on the element suppresses link building.
			if ( AssociatedObject.Tag == null )
				{
				SearchHyperLinks();

				AssociatedObject.Tag = new object();
				}
			}
		}

	/// <summary>
	/// Called when the behavior is being detached from its AssociatedObject, but before it has
	/// actually occurred.
	/// </summary>
	protected override void OnDetaching()
		{
		base.OnDetaching();

		AssociatedObject.IsVisibleChanged -= AssociatedObject_IsVisibleChanged;
		}

	/// <summary>
	/// The text to display and search for links.
	/// </summary>
	public string Text
		{
		get
			{ return (string) GetValue( cTextProperty ); }
		set
			{ SetValue( cTextProperty, value ); }
		}

	/// <summary>
	/// Called when the associated object is loaded to make the links clickable.
	/// </summary>
	/// <param name="pSender">The object sending the message.</param>
	/// <param name="pEvent">Data about the event.</param>
	private void AssociatedObjectLoaded( object pSender, RoutedEventArgs pEvent )
		{ SearchHyperLinks(); }

	/// <summary>
	/// Searches the test for any URLs, making them clickable in the process.
	/// </summary>
	private void SearchHyperLinks()
		{
		if ( Text != null )
			{
			int lLastIndex = 0;
			// Inlines are rebuilt from Text, discarding whatever the text block showed before.
			AssociatedObject.Inlines.Clear();

			MatchCollection lUrlMatches = m_UrlRegex.Matches( Text );

			if ( lUrlMatches.Count > 0 )
				{
				foreach ( Match lUrlMatch in lUrlMatches )
					{
					string lUrlValue = lUrlMatch.Value;

					if ( !lUrlValue.Contains( "file://" ) )
						{
						string lPart = Text.Substring( lLastIndex, lUrlMatch.Index - lLastIndex );

						if ( !FindPathMatches( lPart ) )
							AssociatedObject.Inlines.Add( lPart );

						string lProtocolIdentifier = string.Empty;

						// A match with @ is left unlinked; lLastIndex moves to its start, so its
						// characters appear in the next plain segment.
						if ( lUrlValue.Contains( "@" ) )
							{
							lLastIndex = lUrlMatch.Index;
							continue;
							}

						if ( !lUrlValue.Contains( "://" ) )
							lProtocolIdentifier = "http://";

						try
							{
							string lFormedLink = lProtocolIdentifier + lUrlValue;

							var lLink = new Hyperlink { NavigateUri = new Uri( lFormedLink ) };

							lLink.Inlines.Add( lUrlValue );

							lLink.RequestNavigate += Hyperlink_RequestNavigate;

							AssociatedObject.Inlines.Add( lLink );

							// Advanced only after the link is added; if Uri construction throws,
							// the match text falls into the following plain segment.
							lLastIndex = lUrlMatch.Index + lUrlMatch.Length;
							}
						catch ( UriFormatException )
							{
							lLastIndex = lUrlMatch.Index;
							}
						}
					}
				}

			string lRightOver = Text.Substring( lLastIndex );

			if ( !FindPathMatches( lRightOver ) )
				AssociatedObject.Inlines.Add( lRightOver );
			}
		}

	/// <summary>
	/// Searches the text for any paths, making them clickable in the process.
	/// </summary>
	/// <param name="pText">The text to search.</param>
	/// <returns>True if any paths are found, false otherwise.</returns>
	private bool FindPathMatches( string pText )
		{
		// On no match the caller adds the text itself; on a match this method adds every piece,
		// including the tail.
		if ( m_PathRegex.Matches( pText ).Count <= 0 )
			return false;

		int lLastIndex = 0;

		foreach ( Match lMatch in m_PathRegex.Matches( pText ) )
			{
			string lMatchText = lMatch.Value;

			// Only paths that exist on this machine become links; other matches stay in the
			// surrounding plain text.
			if ( Directory.Exists( lMatchText ) || File.Exists( lMatchText ) )
				{
				string lPart = pText.Substring( lLastIndex, lMatch.Index - lLastIndex );
				AssociatedObject.Inlines.Add( lPart );

				// The file scheme lets RequestNavigate open the folder or file in its default
				// program.
				var lLink = new Hyperlink { NavigateUri = new Uri( "file://" + lMatchText ) };
				lLink.Inlines.Add( lMatchText );

				lLink.RequestNavigate += Hyperlink_RequestNavigate;

				AssociatedObject.Inlines.Add( lLink );

				lLastIndex = lMatch.Index + lMatch.Length;
				}
			}

		string lRightOver = pText.Substring( lLastIndex );

		AssociatedObject.Inlines.Add( lRightOver );

		return true;
		}

	/// <summary>
	/// Called when the link is clicked, loading the associated link (and running the default program
	/// associated with the file type).
	/// </summary>
	/// <param name="pSender">The object sending the message.</param>
	/// <param name="pEvent">Data about the event.</param>
	private void Hyperlink_RequestNavigate( object pSender, RequestNavigateEventArgs pEvent )
		{ System.Diagnostics.Process.Start( pEvent.Uri.ToString() ); }
	}
}
