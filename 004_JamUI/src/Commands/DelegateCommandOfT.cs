using System;
using System.Windows.Input;

namespace Jam.UI.Commands
{
  /// <summary>
  /// Net 4.0 version of generic delegate command
  /// </summary>
  /// <typeparam name="T">Data type to encapsulate</typeparam>
  public class DelegateCommand<T> : ICommand
  {
    private readonly Predicate<T> m_CanExecute;
    private readonly Action<T>    m_Execute;


    /// <summary>
    /// cTor
    /// </summary>
    /// <param name="pExecute"></param>
    /// <param name="pCanExecute"></param>
    public DelegateCommand(Action<T> pExecute, Predicate<T> pCanExecute = null)
    {
      // Omitting pCanExecute makes the command always executable.
      if (pExecute == null)
        throw new ArgumentNullException("pExecute");

      m_Execute             = pExecute;
      m_CanExecute          = pCanExecute;
    } // cTor


    /// <summary>
    /// CanExecuteChanged is automatically triggered by CommandManager
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
      // Same as DelegateCommand: requeries come only from CommandManager, and its handlers are
      // held weakly.
      add    { CommandManager.RequerySuggested += value; }
      remove { CommandManager.RequerySuggested -= value; }
    }


    /// <summary>
    /// Can the underlying action be executed?
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    public bool CanExecute(object pParameter)
    {
      // A parameter of another type throws InvalidCastException. A null parameter throws when T is
      // a value type.
      if (m_CanExecute != null)
        return m_CanExecute((T) pParameter);

      return true;
    }


    /// <summary>
    /// Executes the underlying action.
    /// </summary>
    public void Execute(object pParameter)
    {
      // The same cast rule as CanExecute applies here.
      m_Execute((T) pParameter);
    }
  } // class DelegateCommand<T>
}
