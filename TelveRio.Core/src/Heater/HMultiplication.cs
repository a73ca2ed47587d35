using System;
using System.Windows.Forms;
using System.Resources;
using TelveRio.Core;

namespace TelveRio.Core.Heater
	{
	/// <summary>
	/// Heater that multiply the input value with another value.
	/// </summary>
	public class HMultiplication : BaseArithmeticOperation
		{
		#region Constructors
		//_______________________________________
		public HMultiplication()
			: base()
			{
			this.m_DisplayName = "Multiplication";
			this.m_Image = LoadBitmapResource("Multiplication.bmp");
			}
		#endregion

		#region Methods

		#region DoWork
		//_______________________________________
		/// <summary>
		/// Overwritten method that do the actual work of the method.
		/// </summary>
		/// <param name="pipe">The pipe the heaters output must be put on.</param>
		public override void DoWork(Pipe pipe)
			{
			if (InValues.Count == 0)
				{
				this.RaiseFHMessageWarningNoInputParameter();
				base.DoWork(pipe);
				return;
				}

			// If there is no valid input and no operand, the output is 0.
			decimal value = 0;
			bool firstRecord = true;

			foreach (HeaterValue hv in this.InValues)
				{
				// Empty and null inputs are skipped. Inputs that are not numbers only raise a
				// warning.
				if (!hv.IsEmpty && hv.Value != null)
					{
					object val;
					decimal value1 = 0;
					val = hv.GetTypedValue(DataType.Decimal);
					if (val != null)
						{
						value1 = (decimal)val;
						// The first valid input is the starting factor. For example, inputs 2, 3
						// and 4 give 24.
						if (!firstRecord)
							// Multiple with next value
							value *= value1;
						else
							{
							firstRecord = false;
							// Set first value
							value = value1;
							}
						}
					else
						this.RaiseWarning_NoValidNumber(hv.GetValue());
					}
				}

			#region operand
			// When there isn't an operand then the value within "value" is used.
			// and nothing is changed.
			if (this.IsOperand)
				{
				// if the operand refer to a  compiler/procedure parameter, then return it's real value.
				string realOperandValue = this.ReplaceParameter(this.Operand);
				// The operand multiplies the result last. With no valid input, the operand alone
				// is the result.
				object val = this.InValues[0].GetTypedValue(DataType.Decimal, realOperandValue);
				if (val != null)
					{
					if (!firstRecord)
						// Multiply with operand
						value *= (decimal)val;
					else
						// Set first value
						value = (decimal)val;
					}
				else
					this.RaiseWarning_NoValidNumber(this.Operand);
				}
			#endregion

			// Send output
			this.OutValues[pipe].Value = value;
			base.DoWork(pipe);
			}
		#endregion

		#endregion

		#region Properties

		#region HelpFile
		/// <summary>
		/// Gets the help file for this heater.
		/// </summary>
		public override int HelpFile
			{
			get
				{
				return 1058;
				}
			}
		#endregion

		#region ToolTipText
		/// <summary>
		/// Overwritten text shown in the tooltip window. The shortcut for properties is inserted in text.
		/// </summary>
		public override string ToolTipText
			{
			get
				{
				if (this.Operand != null && this.Operand.Length != 0)
					{
					string tt = string.Empty;
					if (this.Notes.Length != 0)
						tt = this.Notes + "\n------------------------------\n";
					tt += this.DisplayName + @" | Value * " + this.Operand;
					return tt;
					}
				return base.ToolTipText;
				}
			}
		#endregion

		#endregion
		}
	}
