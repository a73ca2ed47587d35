using System;
using System.Text;
using System.Windows.Forms;
using System.Resources;
using TelveRio.Core;

namespace TelveRio.Core.Heater
	{
	/// <summary>
	/// Heater that divides the input value with another value.
	/// </summary>
	public class HDivision : BaseArithmeticOperation
		{
		#region Constructors
		//_______________________________________
		public HDivision()
			: base()
			{
			this.m_DisplayName = "Division";
			this.m_Image = LoadBitmapResource("Division.bmp");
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

			decimal value = 0;
			bool firstRecord = true;
			foreach (HeaterValue hv in this.InValues)
				{
				// Empty and null inputs are skipped. Inputs that are not numbers only raise a
				// warning and do not stop the division.
				if (!hv.IsEmpty && hv.Value != null)
					{
					decimal value1 = 0;
					object val = hv.GetTypedValue(DataType.Decimal);
					if (val != null)
						{
						value1 = (decimal)val;
						if (!firstRecord)
							{
							// Division by zero raises a warning, outputs the text "#DIV/0!" and
							// returns without calling base.DoWork.
							if (value1 != 0)
								{
								// Divide with next value
								value /= value1;
								}
							else
								{
								if (value1 == 0)
									{
									this.RaiseFHMessageWarning(RM.GetString("HDivision_1000"));
									this.OutValues[pipe].Value = "#DIV/0!";
									return;
									}
								}
							}
						else
							{
							firstRecord = false;
							// Set first value,
							value = value1;
							}
						}
					else
						this.RaiseWarning_NoValidNumber(hv.GetValue());
					}
				}

			#region operand
			if (this.IsOperand)
				{
				// if the operand refer to a compiler/procedure parameter, then return it's real value.
				string realOperandValue = this.ReplaceParameter(this.Operand);
				// The operand divides the result last. If there was no valid input, the operand
				// becomes the result. A zero operand is handled like a zero input.
				object val = this.InValues[0].GetTypedValue(DataType.Decimal, realOperandValue);
				if (val != null)
					{
					decimal tempVal = (decimal)val;
					if (tempVal != 0)
						{
						if (!firstRecord)
							// Divide with operand
							value /= tempVal;
						else
							// Set first value
							value = tempVal;
						}
					else
						{
						this.RaiseFHMessageWarning(RM.GetString("HDivision_1000"));
						this.OutValues[pipe].Value = "#DIV/0!";
						return;
						}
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
					tt += this.DisplayName + @" | Value / " + this.Operand;
					return tt;
					}
				return base.ToolTipText;
				}
			}
		#endregion

		#endregion
		}
	}
