using System.Windows;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace Jam.UI.Behaviors
{
/// <summary>
/// Implements a behavior which monitors a UI element's focus and updates the given view model
/// appropriately.
/// </summary>
public class FocusBehavior : Behavior<UIElement>
	{
	/// <summary>
	/// The mechanism used to store and access data.
	/// </summary>
	private static readonly DependencyProperty cIsFocusedProperty;
	/// <summary>
	/// The mechanism used to store and access data.
	/// </summary>
	private static readonly DependencyProperty cIsKeyboardFocusedProperty;
	/// <summary>
	/// The mechanism used to store and access data.
	/// </summary>
	private static readonly DependencyProperty cIsKeyboardFocusWithinProperty;

	/// <summary>
	/// Whether the assigned UI element contains focus.
	/// </summary>
	public bool IsFocused
		{
		// Setting this from the model only changes the stored value; nothing here moves actual
		// focus to the element.
		get
			{ return (bool) GetValue( cIsFocusedProperty ); }
		set
			{ SetValue( cIsFocusedProperty, value ); }
		}

	/// <summary>
	/// Whether the assigned UI element has keyboard focus.
	/// </summary>
	public bool IsKeyboardFocused
		{
		get
			{ return (bool) GetValue( cIsKeyboardFocusedProperty ); }
		set
			{ SetValue( cIsKeyboardFocusedProperty, value ); }
		}

	/// <summary>
	/// Whether the assigned UI element or a child of it has keyboard focus.
	/// </summary>
	public bool IsKeyboardFocusWithin
		{
		get
			{ return (bool) GetValue( cIsKeyboardFocusWithinProperty ); }
		set
			{ SetValue( cIsKeyboardFocusWithinProperty, value ); }
		}

	/// <summary>
	/// Called after the behavior is attached to an AssociatedObject.
	/// </summary>
	/// <remarks>Override this to hook up functionality to the AssociatedObject.</remarks>
	protected override void OnAttached()
		{
		// Handlers are added here and removed in OnDetaching with the same method groups; each
		// pair must stay matched or the element keeps a reference to a detached behavior.
		AssociatedObject.GotFocus += OnGotFocus;
		AssociatedObject.LostFocus += OnLostFocus;

		AssociatedObject.IsKeyboardFocusedChanged += OnIsKeyboardFocusedChanged;
		AssociatedObject.IsKeyboardFocusWithinChanged += OnIsKeyboardFocusWithinChanged;

		base.OnAttached();
		}

	/// <summary>
	/// Called when the behavior is being detached from its AssociatedObject, but before it has
	/// actually occurred.
	/// </summary>
	/// <remarks>
	/// Override this to unhook functionality from the AssociatedObject.
	/// </remarks>
	protected override void OnDetaching()
		{
		AssociatedObject.GotFocus -= OnGotFocus;
		AssociatedObject.LostFocus -= OnLostFocus;

		AssociatedObject.IsKeyboardFocusedChanged -= OnIsKeyboardFocusedChanged;
		AssociatedObject.IsKeyboardFocusWithinChanged -= OnIsKeyboardFocusWithinChanged;

		base.OnDetaching();
		}

	/// <summary>
	/// Called when the assigned UI element is entered.
	/// </summary>
	/// <param name="pSender">The element being entered.</param>
	/// <param name="pEventArgs">Data about the event.</param>
	private void OnGotFocus( object pSender, RoutedEventArgs pEventArgs )
		{
		// GotFocus is routed and bubbles, so a child gaining logical focus also sets this to true.
		IsFocused = true;
		}

	/// <summary>
	/// Called when the assigned UI element is exited.
	/// </summary>
	/// <param name="pSender">The element being exited.</param>
	/// <param name="pEventArgs">Data about the event.</param>
	private void OnLostFocus( object pSender, RoutedEventArgs pEventArgs )
		{
		// Like GotFocus, this also fires when a child loses focus, so it can read false while the
		// element still contains focus.
		IsFocused = false;
		}

	/// <summary>
	/// Called when the assigned UI element receives keyboard focus.
	/// </summary>
	/// <param name="pSender">The element getting keyboard focus.</param>
	/// <param name="pEventArgs">Data about the event.</param>
	private void OnIsKeyboardFocusedChanged( object pSender,
		DependencyPropertyChangedEventArgs pEventArgs )
		{
		// Copies the new state rather than assuming true, so the same handler records both gaining
		// and losing keyboard focus.
		IsKeyboardFocused = (bool) pEventArgs.NewValue;
		}

	/// <summary>
	/// Called when the assigned UI element or a child of it receives keyboard focus.
	/// </summary>
	/// <param name="pSender">The element or child getting keyboard focus.</param>
	/// <param name="pEventArgs">Data about the event.</param>
	private void OnIsKeyboardFocusWithinChanged( object pSender,
		DependencyPropertyChangedEventArgs pEventArgs )
		{
		// Follows the element and its descendants, so this stays true while focus moves between
		// children of the element.
		IsKeyboardFocusWithin = (bool) pEventArgs.NewValue;
		}

	/// <summary>
	/// Static constructor - initializes the dependency properties.
	/// </summary>
	static FocusBehavior()
		{
		// Registered two-way with PropertyChanged updates, so a plain binding pushes each focus
		// change to the view model at once, and a model write flows back into this property.
		cIsFocusedProperty = DependencyProperty.Register( "IsFocused",
			typeof( bool ), typeof( FocusBehavior ),
			new FrameworkPropertyMetadata( false )
				{
				BindsTwoWayByDefault = true,
				DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
				} );

		cIsKeyboardFocusedProperty = DependencyProperty.Register( "IsKeyboardFocused",
			typeof( bool ), typeof( FocusBehavior ),
			new FrameworkPropertyMetadata( false )
				{
				BindsTwoWayByDefault = true,
				DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
				} );

		cIsKeyboardFocusWithinProperty = DependencyProperty.Register( "IsKeyboardFocusWithin",
			typeof( bool ), typeof( FocusBehavior ),
			new FrameworkPropertyMetadata( false )
				{
				BindsTwoWayByDefault = true,
				DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
				} );
		}
	}
}
