using System;
using System.Linq;
using System.Text;

namespace TelveRio.Core.Heater
{
	public abstract class BaseStringHeater : BaseHeater
	{
		public BaseStringHeater()
			: base()
		{
			this.m_BackColor = System.Drawing.Color.Red;
			this.m_HeaterCategory = HeaterCategory.String;
			this.m_DataTypeIN = DataType.String;
			this.m_DataTypeOUT = DataType.String;
		}

		/// <summary>
		/// The input as text; null, with a warning when no input is connected.
		/// </summary>
		protected string GetInText()
		{
			if (InValues.Count == 0)
			{
				RaiseFHMessageWarningNoInputParameter();
				return null;
			}
			object value = InValues[0].GetTypedValue();
			return value == null ? null : value.ToString();
		}

		/// <summary>
		/// Reverses the order of characters in the current System.String instance.
		/// </summary>
		/// <returns></returns>
		protected string ReverseString(string input)
		{
			if (input == null || input.Length == 0)
				return input;

			StringBuilder reverse = new StringBuilder();
			for (int i = input.Length - 1; i >= 0; i--)
				reverse.Append(input[i]);

			return reverse.ToString();
		}
	}
}
