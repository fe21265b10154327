/*
 * Provides a custom-styled WPF window base class. It binds the system window commands to its own
 * handlers and applies the WindowStyle resource. It also loads and saves its placement through
 * window preferences when settings exist. It exposes brush properties for styling, plus attached
 * properties that let a Button close its window or set its DialogResult on click, and let a window
 * move focus forward once loaded. The attached-property callbacks hook events at the moment the
 * value is set, so a button must already sit inside a window by then.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Microsoft.Windows.Shell;

using Jam.Reflection;
using Jam.UI.Preferences;


namespace Jam.UI.Windows{public class Window : System.Windows.Window
{
#region Dependency Properties
public static readonly DependencyProperty ActiveBorderProperty;
public static readonly DependencyProperty CloseOnClickProperty;
public static readonly DependencyProperty DialogResultOnClickProperty;
[Obsolete ("Use DialogResultOnClick instead. (02.11.2015)" )]
public static readonly DependencyProperty DialogResultProperty;
public static readonly DependencyProperty FocusBrushProperty;
public static readonly DependencyProperty FocusFirstElementOnLoadProperty;
public static readonly DependencyProperty HighlightBrushProperty;
public static readonly DependencyProperty InactiveBorderProperty;
#endregion
#region Static Constructor
/// <summary>
/// Brushes are plain dependency properties with no metadata, while the behaviours are attached
/// properties whose change callbacks hook the target's events; DialogResult and DialogResultOnClick
/// share one callback.
/// </summary>
static Window(){ActiveBorderProperty=DependencyProperty.Register ("ActiveBorder",typeof(Brush),typeof(Window),null);CloseOnClickProperty=DependencyProperty.RegisterAttached ("CloseOnClick",typeof(bool),typeof(Window),new UIPropertyMetadata (OnCloseOnClickChanged));DialogResultOnClickProperty=DependencyProperty.RegisterAttached("DialogResultOnClick",typeof(bool?),typeof(Window),new UIPropertyMetadata(OnDialogResultChanged));DialogResultProperty=DependencyProperty.RegisterAttached("DialogResult",typeof(bool?),typeof(Window),new UIPropertyMetadata(OnDialogResultChanged));FocusBrushProperty=DependencyProperty.Register("FocusBrush",typeof(Brush),typeof(Window),null);FocusFirstElementOnLoadProperty=DependencyProperty.RegisterAttached("FocusFirstElementOnLoad",typeof(bool),typeof(Window),new PropertyMetadata(OnFocusFirstElementOnLoadChanged));HighlightBrushProperty=DependencyProperty.Register("HighlightBrush",typeof(Brush),typeof(Window),null);InactiveBorderProperty=DependencyProperty.Register("InactiveBorder",typeof(Brush),typeof(Window),null);}
#endregion
#region Constructor
/// <summary>
/// Maximize and restore are enabled only when the window can resize, and minimize whenever resizing
/// is not disabled. FindResource throws if no WindowStyle resource is reachable from the window.
/// </summary>
public Window	(
	)
	{CommandBindings.Add(new CommandBinding
	(SystemCommands.CloseWindowCommand,OnCloseWindow));CommandBindings.Add(new CommandBinding(SystemCommands.MaximizeWindowCommand,OnMaximizeWindow,OnCanResizeWindow));CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand,OnMinimizeWindow,OnCanMinimizeWindow));CommandBindings.Add(new CommandBinding(SystemCommands.RestoreWindowCommand,OnRestoreWindow,OnCanResizeWindow));Style=(Style)FindResource("WindowStyle");Loaded+=OnLoaded;Closing+=OnClosing;}
#endregion
#region Public Properties
public Brush ActiveBorder { get { return ((Brush)GetValue(ActiveBorderProperty)); } set { SetValue(ActiveBorderProperty,value); } }
public Brush FocusBrush { get { return ((Brush)GetValue(FocusBrushProperty)); } set { SetValue(FocusBrushProperty,value); } }
public Brush HighlightBrush { get { return ((Brush)GetValue(HighlightBrushProperty)); } set { SetValue(HighlightBrushProperty,value); } }
/// <summary>
/// Creates a fresh DependencyObject on each read just to query the designer flag, which lets the
/// static callbacks use it.
/// </summary>
public static	bool	IsInDesignMode
	{get {return (DesignerProperties.GetIsInDesignMode(new DependencyObject()));}}
public Brush InactiveBorder { get { return ((Brush)GetValue(InactiveBorderProperty)); } set { SetValue(InactiveBorderProperty,value); } }
#endregion
#region Attached
public static bool GetCloseOnClick(
	DependencyObject	pObject
	)
	{return ((bool)pObject.GetValue(CloseOnClickProperty));}
public static void SetCloseOnClick(
	DependencyObject	pObject,
	bool				pValue
	)
	{pObject.SetValue(CloseOnClickProperty,pValue);}
[Obsolete ("Use DialogResultOnClick instead. (02.11.2015)" )]
public static bool? GetDialogResult(
	DependencyObject	pObject
	)
	{return ((bool?)pObject.GetValue(DialogResultProperty));}
[Obsolete ("Use DialogResultOnClick instead. (02.11.2015)" )]
public static void SetDialogResult(
	DependencyObject	pObject,
	bool?				pValue
	)
	{pObject.SetValue(DialogResultProperty,pValue);}
public static bool? GetDialogResultOnClick(
	DependencyObject	pObject
	)
	{return ((bool?)pObject.GetValue(DialogResultOnClickProperty));}
public static void SetDialogResultOnClick(
	DependencyObject	pObject,
	bool?				pValue
	)
	{pObject.SetValue(DialogResultOnClickProperty,pValue);}
public static bool GetFocusFirstElementOnLoad(
	DependencyObject	pDependencyObject
	)
	{return ((bool)pDependencyObject.GetValue(FocusFirstElementOnLoadProperty));}

public static void SetFocusFirstElementOnLoad(
	DependencyObject	pDependencyObject,
	bool				pValue
	)
	{pDependencyObject.SetValue(FocusFirstElementOnLoadProperty,pValue);}
#endregion
#region Handlers
/// <summary>
/// Resolves the owning window when the value is set, not on click, and captures it in the click
/// handler; a button not yet in a window's tree throws here.
/// </summary>
static	void	OnCloseOnClickChanged(
	DependencyObject			pObject,
	DependencyPropertyChangedEventArgs	pEventArgs
	)
	{
	//  Don't close in design time.
	if (IsInDesignMode)
	{
		return;
	}

	var button=pObject as Button;

	if (button==null)
	{
		throw new InvalidOperationException ("CloseOnClick property can only be attached to Button class.");
	}

	var window=Window.GetWindow (pObject);

	if (window==null)
	{
		throw new InvalidOperationException ("Could not get parent window of button.");
	}

	button.Click+=
		delegate
		{
		window.Close();
		};
	}

/// <summary>
/// On click this assigns the property's new value to the window's DialogResult, which closes a
/// window shown with ShowDialog.
/// </summary>
static	void	OnDialogResultChanged(
	DependencyObject			pObject,
	DependencyPropertyChangedEventArgs	pEventArgs)
	{
	//  Don't do anything in design time.
	if (IsInDesignMode)
	{
		return;
	}

	var button=pObject as Button;

	if (button==null)
	{
		throw new InvalidOperationException ("DialogResult property can only be attached to Button class.");
	}

	var window=Window.GetWindow (pObject);

	if (window==null)
	{
		throw new InvalidOperationException ("Could not get parent window of button.");
	}

	button.Click+=
		delegate
		{
		// The value comes from this change's arguments, so each later change adds a separate
		// handler carrying its own value.
		window.DialogResult=(bool)(pEventArgs.NewValue);
		};
	}

/// <summary>
/// Accepts only windows; on Loaded it asks the window to move focus forward, which lands on the
/// first focusable element in tab order.
/// </summary>
static void OnFocusFirstElementOnLoadChanged
	(
	DependencyObject			pDependencyObject,
	DependencyPropertyChangedEventArgs	pEventArgs
	)
	{
	  // Don't set focus in design time.
	if (IsInDesignMode)
	{
		return;
	}

	  // Bind to window.
	var window=pDependencyObject as System.Windows.Window;

	if (window==null)
	{
		throw new InvalidOperationException (string.Format (
			System.Globalization.CultureInfo.CurrentCulture,
			"Property {0} can be only attached to Window type.",
			FocusFirstElementOnLoadProperty.Name));
	}

	window.Loaded+=
		delegate (object pSender, RoutedEventArgs pArgs)
		{
		( (System.Windows.Window)pSender ).MoveFocus
		(new TraversalRequest (FocusNavigationDirection.Next));
		};

	}
void OnClosing(
	object		pSender,
	CancelEventArgs	pEventArgs
	)
	{
	// Placement is saved only when settings are available, and OnLoaded applies the same check
	// before restoring, so both sides stay in step.
	if (Jam.Reflection.ReflectionUtils.Settings!=null)
	{
		WPFWindowPreferences.SaveWindowLocation (this);
	}
	}

void OnLoaded(
	object		pSender,
	EventArgs	pEventArgs
	)
	{
	if (Jam.Reflection.ReflectionUtils.Settings!=null)
	{
		WPFWindowPreferences.LoadWindowLocation (this);
	}
	}
#endregion
#region Private Methods
/// <summary>
/// Each command handler forwards to the matching SystemCommands helper for this window.
/// </summary>
private void OnCloseWindow(
	object					pTarget,
	System.Windows.Input.ExecutedRoutedEventArgs	pEventArgs
	)
	{
	SystemCommands.CloseWindow(this);
	}
private void OnMaximizeWindow(
	object					pTarget,
	System.Windows.Input.ExecutedRoutedEventArgs	pEventArgs
	)
	{
	SystemCommands.MaximizeWindow(this);
	}
private void OnMinimizeWindow(
	object					pTarget,
	System.Windows.Input.ExecutedRoutedEventArgs	pEventArgs
	)
	{
	SystemCommands.MinimizeWindow(this);
	}
private void OnRestoreWindow(
	object					pTarget,
	System.Windows.Input.ExecutedRoutedEventArgs	pEventArgs
	)
	{
	SystemCommands.RestoreWindow(this);
	}
private void OnCanResizeWindow(
	object						pSender,
	System.Windows.Input.CanExecuteRoutedEventArgs	pEventArgs
	)
	{
	// For example, ResizeMode CanMinimize disables maximize and restore here but still allows
	// minimize below, while NoResize disables all three.
	pEventArgs.CanExecute=((ResizeMode==ResizeMode.CanResize)
		||(ResizeMode==ResizeMode.CanResizeWithGrip));
	}
private void OnCanMinimizeWindow(
	object						pSender,
	System.Windows.Input.CanExecuteRoutedEventArgs	pEventArgs
	)
	{
	pEventArgs.CanExecute=(ResizeMode!=ResizeMode.NoResize);
	}
#endregion
}}
