using System;
using System.Windows.Input;
using Jam.ExtensionMethods;

namespace Jam.UI.Commands
{
  /// <summary>
  /// Delegate command class used by WPF applications
  /// </summary>
  public class DelegateCommand : ICommand
  {
    /// <summary>
    /// Null means the command can always execute.
    /// </summary>
    private readonly Predicate<object> m_CanExecute;
    private readonly Action<object>    m_Execute;
    
    /// <summary>
    /// The cast picks the Func&lt;bool&gt; overload; a bare null would be ambiguous between the two
    /// two-argument constructors.
    /// </summary>
    public DelegateCommand(Action pExecute)
      : this(pExecute, (Func<bool>) null)
    {
    }
    
    
    public DelegateCommand(Action<object> pExecute)
      : this(pExecute, (Predicate<object>) null)
    {
    }


    /// <summary>
    /// cTor initializes command
    /// </summary>
    public DelegateCommand(Action pExecute, Func<bool> pCanExecute)
    {
      if (pExecute == null)
        throw new ArgumentNullException("pExecute");

      // The parameterless action is wrapped, so any command parameter is ignored.
      m_Execute    = _ => pExecute();
      
      if (pCanExecute != null)
        m_CanExecute = _ => pCanExecute();
    }


    /// <summary>
    /// cTor initializes command
    /// </summary>
    public DelegateCommand(Action<object> pExecute, Predicate<object> pCanExecute)
    {
      if (pExecute == null)
        throw new ArgumentNullException("pExecute");

      m_Execute    = pExecute;
      m_CanExecute = pCanExecute;
    }

    
    /// <summary>
    /// CanExecuteChanged is automatically triggered by CommandManager
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
      // Handlers are forwarded to CommandManager.RequerySuggested, which holds them weakly. It
      // fires on input and focus changes or after CommandManager.InvalidateRequerySuggested().
      add    { CommandManager.RequerySuggested += value; }
      remove { CommandManager.RequerySuggested -= value; }
    }
    
    
    /// <summary>
    /// Can the underlying action be executed?
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    public bool CanExecute(object pParameter)
    {
      if (m_CanExecute != null)
        return m_CanExecute(pParameter);

      return true; // Default: True
    }


    /// <summary>
    /// Executes the underlying action.
    /// </summary>
    public void Execute(object pParameter)
    {
      // Exceptions from the action reach the caller unchanged.
      m_Execute(pParameter);
    }
  }
}
