using System.ComponentModel;

namespace Jam.Interfaces.Observables
{
    /// <summary>
    /// An object that tells its observers when a property changes.
    /// </summary>
    public interface IObservableObject : INotifyPropertyChanged
    {
    }
}
