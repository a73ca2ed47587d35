/*
 * Subtracts each later input from the first usable number, then subtracts the optional operand,
 * and writes the result to the output pipe. A date input switches the heater to date arithmetic.
 * The first date seen is held. A second date is subtracted from it and gives a number of days, or
 * seconds when both are Time values. A number combined with a held date shifts that date
 * backwards. m_DataTypeOUT records which kind of result is being built and picks the unit of that
 * final shift.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using TelveRio.Core;
using System.Data;

namespace TelveRio.Core.Heater
	{
	/// <summary>
	/// Heater that subtracts the input value with another value.
	/// </summary>
	public class HSubtraction : BaseArithmeticOperation
		{
		#region Constructors
		//_______________________________________
		public HSubtraction()
			: base()
			{
			this.m_DisplayName = "Subtraction";
			this.m_Image = LoadBitmapResource("Subtraction.bmp");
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
			// With no inputs the heater only warns and lets the base class finish, so no output
			// value is written here.
			if (InValues.Count == 0)
				{
				this.RaiseFHMessageWarningNoInputParameter();
				base.DoWork(pipe);
				return;
				}

			decimal value = 0;

			// firstRecord makes the first usable number the start value instead of subtracting it
			// from zero; ddateTime and hasDateTime hold a date that waits for a second date or a
			// numeric offset.
			bool firstRecord = true;
			DateTime ddateTime = new DateTime();
			bool hasDateTime = false;

			foreach (HeaterValue hv in this.InValues)
				{
				if (!hv.IsEmpty && hv.Value != null)
					{
					bool isDateTime = false;
					object date = null;

					// Only inputs with the default data type are tried as a date here; typed
					// inputs go through the RowValue check below.
					if (hv.DataType == default(DataType))
						{
						date = hv.GetTypedValue(DataType.DateTime);
						if (date != null)
							{
							isDateTime = true;
							}
						}

					object val1 = null;
					if (hv.Value != null)
						{
						if (!isDateTime)
							{
							Type t = hv.Value.GetType();
							if (t == typeof(RowValue) || t == typeof(HeaterValue))
								{
								RowValue rowValue = (RowValue)hv.Value;
								if (rowValue.DataType == DataType.Time
									|| rowValue.DataType == DataType.Date
									|| rowValue.DataType == DataType.DateTime)
									{
									// A second date ends date mode: the gap becomes a plain number
									// that later inputs and the operand subtract from, e.g. two
									// Date values three days apart give 3.
									if (hasDateTime)
										{
										object odt = rowValue.GetTypedValue(rowValue.DataType);
										if (odt == null)
											{
											this.RaiseWarning_NoValidDateTime(rowValue.GetValue());
											// An unreadable second date skips this input, and the
											// held date stays in place.
											continue;
											}
										DateTime ddt = (DateTime)odt;
										TimeSpan ts = (ddateTime - ddt);

										if (rowValue.DataType == DataType.Time && this.m_DataTypeOUT == DataType.Time)
											val1 = ts.TotalSeconds;
										else
											val1 = ts.TotalDays;

										this.m_DataTypeOUT = DataType.Decimal;
										hasDateTime = false;
										}
									else
										{
										this.m_DataTypeOUT = rowValue.DataType;

										val1 = rowValue.GetTypedValue(rowValue.DataType);
										if (val1 != null)
											{
											ddateTime = (DateTime)val1;
											hasDateTime = true;
											}
										else
											this.RaiseWarning_NoValidDateTime(rowValue.GetValue());
										// The held date is not a number, so val1 is cleared to
										// keep it out of the subtraction.
										val1 = null;
										}
									}
								else
									{
									val1 = hv.GetTypedValue(DataType.Decimal);
									}
								}
							else
								{
								val1 = hv.GetTypedValue(DataType.Decimal);
								}
							}
						else
							{
							if (hasDateTime)
								{
								val1 = (ddateTime - (DateTime)date).TotalDays;
								this.m_DataTypeOUT = DataType.Decimal;
								hasDateTime = false;
								}
							else
								{
								ddateTime = (DateTime)date;
								hasDateTime = true;
								this.m_DataTypeOUT = DataType.DateTime;
								}
							}
						}
					else
						{
						val1 = hv.GetTypedValue(DataType.Decimal);
						}

					if (val1 != null)
						{
						decimal value1 = Convert.ToDecimal(val1);
						if (!firstRecord)
							{
							// Decrement with next value
							value -= value1;
							}
						else
							{
							firstRecord = false;
							// Set first value,
							value = value1;
							}
						}
					else
						{
						// No warning while a date is held, because a date input leaves val1 null
						// on purpose.
						if (!hasDateTime)
							this.RaiseWarning_NoValidNumber(hv.GetValue());
						}
					}
				}

			#region Operand code
			if (this.IsOperand)
				{
				// if the operand refer to a  compiler/procedure parameter, then return it's real value.
				string realOperandValue = this.ReplaceParameter(this.Operand);
				// The operand text, after parameter replacement, is parsed through the first
				// input; if no input gave a number, the operand becomes the value.
				object val = this.InValues[0].GetTypedValue(DataType.Decimal, realOperandValue);
				if (val != null)
					{
					if (!firstRecord)
						// Decrement with operand
						value -= (decimal)val;
					else
						// Set first value
						value = (decimal)val;
					}
				else
					this.RaiseWarning_NoValidNumber(this.Operand);
				}
			#endregion

			// Send output
			HeaterValue outItem = this.OutValues[pipe];

			// A held date is shifted back by the total: a Date value followed by the number 2
			// gives value 2 and outputs that date minus two days; Time shifts by hours instead.
			if (hasDateTime)
				{
				switch (this.m_DataTypeOUT)
					{
					case DataType.Time:
						ddateTime = ddateTime.AddHours(Convert.ToDouble(-value));
						break;
					case DataType.Date:
					case DataType.DateTime:
						ddateTime = ddateTime.AddDays(Convert.ToDouble(-value));
						break;
					}
				outItem.Value = ddateTime;
				}
			else
				outItem.Value = value;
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
					// Builds a tooltip such as "Subtraction | Value - 5", placed after any notes
					// and a separator line.
					tt += this.DisplayName + @" | Value - " + this.Operand;
					return tt;
					}
				return base.ToolTipText;
				}
			}
		#endregion

		#endregion
		}
	}
