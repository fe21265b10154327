using System;

namespace Jam.Observables.Attributes
{
    /// <summary>
    /// Marks a property that raises PropertyChanged when it changes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ObservableAttribute : Attribute
    {
    }
}
