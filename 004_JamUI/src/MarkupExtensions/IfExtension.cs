/*
 * Lets XAML choose between two values using a boolean binding. The extension takes the condition
 * Binding, installs itself as that binding's converter, and returns the binding's own provided
 * value for the target property. Each time the condition changes, Convert maps true to Then and
 * false to Else.
 */
using System;
using System.Windows.Markup;
using System.Windows.Data;
using System.Globalization;


namespace Jam.UI.MarkupExtensions
{
    [MarkupExtensionReturnType(typeof(object))]
	public class IfExtension : MarkupExtension, IValueConverter
	{
		#region P U B L I C - P R O P E R T I E S

		public object Else { get; set; }
		public object Then { get; set; }

		#endregion
		#region C O N S T R U C T O R S

		/// <summary>
		/// Only the binding is required here; Then and Else can be supplied afterwards as named
		/// properties.
		/// </summary>
		public IfExtension(Binding pConditionValueBinding)
		{
			if (pConditionValueBinding == null)
			{
				throw new ArgumentNullException("pConditionValueBinding");
			}

			m_ConditionValueBinding = pConditionValueBinding;
		}

		public IfExtension(Binding pConditionValueBinding, object pThenValue, object pElseValue)
		{
			if (pConditionValueBinding == null)
			{
				throw new ArgumentNullException("pConditionValueBinding");
			}
			m_ConditionValueBinding = pConditionValueBinding;
			Then = pThenValue;
			Else = pElseValue;
		}

		#endregion
		#region " Overrides "

		public override object ProvideValue(IServiceProvider pServiceProvider)
		{
			// Overwrites any converter already on the condition binding, so that binding cannot
			// carry a converter of its own.
			m_ConditionValueBinding.Converter = this;
			return m_ConditionValueBinding.ProvideValue(pServiceProvider);
		}

		#endregion
		#region I V A L U E C O N V E R T E R

		#region P U B L I C - M E T H O D S

		public object Convert(object pValue, Type pTargetType,
			object pParameter, CultureInfo pCulture)
		{
			// The condition must arrive as a boxed bool; null or any other type makes this cast
			// throw.
			bool boolValue = (bool)pValue;

			if (boolValue) return Then;

			return Else;
		}

		public object ConvertBack(object pValue, Type pTargetType, object pParameter, CultureInfo pCulture)
		{
			throw new NotSupportedException();
		}

		#endregion

		#endregion

		#region P R I V A T E - F I E L D S

		private readonly Binding m_ConditionValueBinding = null;

		#endregion
	}
}
