/*
 * Evaluates a PropertyPath against a source object by binding a throwaway DependencyObject's
 * attached property to that path and then reading the property back.
 */
using System.Windows;
using System.Windows.Data;


namespace Jam.ExtensionMethods
{
    public static class PropertyPathExtensions
    {
		private static readonly DependencyProperty cDummyProperty =
			DependencyProperty.RegisterAttached(
				"Dummy",
				typeof(object),
				typeof(DependencyObject),
				new UIPropertyMetadata(null));

		public static object GetValue(
			this PropertyPath pPropertyPath,
			object pSource)
		{
			var binding = new Binding(){ Path = pPropertyPath, Source = pSource };
			var dummy = new DependencyObject();

			// Setting a binding with an explicit Source resolves it at once, so the next read
			// already holds the path's value.
			BindingOperations.SetBinding(dummy, cDummyProperty, binding);
			return dummy.GetValue(cDummyProperty);
		}
    }
}
