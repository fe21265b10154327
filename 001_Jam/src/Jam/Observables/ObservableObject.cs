using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Jam.Interfaces.Observables;

namespace Jam.Observables
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged for a property named by an expression.
    /// </summary>
    public abstract class ObservableObject : IObservableObject
    {
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Whether the code runs inside a designer.
        /// </summary>
        public static bool IsInDesignMode
        {
            get { return LicenseManager.UsageMode == LicenseUsageMode.Designtime; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Raises PropertyChanged for the property that the expression reads, e.g. () => Name.
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> pProperty)
        {
            var lHandler = PropertyChanged;
            if (lHandler != null)
                lHandler(this, new PropertyChangedEventArgs(((MemberExpression)pProperty.Body).Member.Name));
        }

        #endregion
    }
}
