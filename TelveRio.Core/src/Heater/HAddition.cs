using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Resources;
using TelveRio.Core;
using System.Data;

namespace TelveRio.Core.Heater
	{
	/// <summary>
	/// Heater that add two input values.
	/// </summary>
	public class HAddition : BaseArithmeticOperation
		{
		#region Constructors
		//_______________________________________
		public HAddition()
			: base()
			{
			this.m_DisplayName = "Addition";
			this.m_Image = LoadBitmapResource("Addition.bmp");
			this.m_SupportGroupBy = true;
			}
		#endregion

		#region Overwritten Methods

		#region DoWork
		//_______________________________________
		/// <summary>
		/// Overwritten method that do the actual work of the method.
		/// </summary>
		/// <param name="pipe">The pipe the heaters output must be put on.</param>
		public override void DoWork(Pipe pipe)
			{
			// With no inputs, a warning is raised and the pipe is passed on without setting an
			// output value.
			if (InValues.Count == 0)
				{
				this.RaiseFHMessageWarningNoInputParameter();
				base.DoWork(pipe);
				return;
				}

			decimal value = 0;
			object val = null;

			// The operand is the starting amount of the sum. GetNumberValue turns a non-number
			// into 1 and raises a warning.
			if (this.IsOperand)
				{
				// if the operand refer to a compiler/procedure parameter, then return it's real value.
				string realOperandValue = this.ReplaceParameter(this.Operand);
				val = this.GetNumberValue(realOperandValue);
				if (val != null)
					value = (decimal)val;
				else
					this.RaiseWarning_NoValidNumber(this.Operand);
				}

			// Normal mode sums the inputs of this row. The else branch keeps a running sum per
			// value of the first input.
			if (!this.EqualFirstInputValue)
				{
				System.DateTime ddateTime = new DateTime();
				bool hasDateTime = false;

				foreach (HeaterValue hv in this.InValues)
					{
					if (!hv.IsEmpty)
						{
						bool isDateTime = false;
						object date = null;

						// An untyped value is tried as a DateTime first. If it parses, it becomes
						// the date base and is not added.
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
							if (isDateTime)
								{
								ddateTime = (DateTime)date;
								hasDateTime = true;
								this.m_DataTypeOUT = DataType.DateTime;
								}
							else
								{
								Type t = hv.Value.GetType();
								// A typed row value with a date or time type becomes the date
								// base, and the output type follows that type. If several dates
								// arrive, the last one wins.
								if (t == typeof(RowValue) || t == typeof(HeaterValue))
									{
									RowValue rowValue = (RowValue)hv.Value;
									if (rowValue.DataType == DataType.Time
										|| rowValue.DataType == DataType.Date
										|| rowValue.DataType == DataType.DateTime)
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
										// Cleared so that the date itself is never added to the
										// numeric sum.
										val1 = null;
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
							}
						else
							{
							val1 = hv.GetTypedValue(DataType.Decimal);
							}

						// A non-number warns only while no date has been seen. After a date
						// appears, invalid values are skipped silently.
						if (val1 == null)
							{
							if (!hasDateTime)
								this.RaiseWarning_NoValidNumber(hv.GetValue());
							}
						else
							value += Convert.ToDecimal(val1);
						}
					}
				// Send output
				HeaterValue outItem = this.OutValues[pipe];

				// The numeric sum is applied to the date as an offset: hours for Time, days for
				// Date and DateTime. For example, a date with inputs 3 and 1.5 moves 4.5 days
				// later.
				if (hasDateTime)
					{
					switch (this.m_DataTypeOUT)
						{
						case DataType.Time:
							ddateTime = ddateTime.AddHours(Convert.ToDouble(value));
							break;
						case DataType.Date:
						case DataType.DateTime:
							ddateTime = ddateTime.AddDays(Convert.ToDouble(value));
							break;
						}
					outItem.Value = ddateTime;
					}
				else if (this.Overall && !this.ActAsGroupBy)
					{
					// Overall without group-by keeps a total over the whole run. Only Reset clears
					// it, at the start of a new run.
					this.sumOfSum += value;
					outItem.Value = this.sumOfSum;
					}
				else
					{
					// With group-by, row sums accumulate in groupSum until ResetGroupBy clears it.
					// For example, rows 2 and 3 in one group give 2, then 5. Without group-by,
					// groupSum just holds this row's value.
					if (this.ActAsGroupBy)
						value += this.groupSum;
					outItem.Value = this.groupSum = value;
					}
				}
			else
				{
				// In this mode the first input is the key and the remaining inputs are summed.
				bool firstItem = true;
				string firstValue = string.Empty;
				foreach (HeaterValue hv in this.InValues)
					{
					if (!firstItem)
						{
						val = hv.GetDecimal();
						if (val != null)
							value += Convert.ToDecimal(val);
						else
							this.RaiseWarning_NoValidNumber(hv.GetValue());
						}
					else
						{
						firstItem = false;
						firstValue = hv.GetString().ToString();
						}
					}
				// A known key adds its stored total only when there are no out pipes. With out
				// pipes, the output is only this row's sum and the stored total does not change.
				if (this.hashtableResults.Contains(firstValue))
					{
					// A stored total that is not a number reads as 1, with a warning.
					decimal oldValue = this.GetNumberValue(this.hashtableResults[firstValue]);
					if (this.OutValues.Count <= 0)  // dont update the hashtable result when Out pipes are used.
						{
						value += oldValue;
						this.hashtableResults[firstValue] = value;
						}
					}
				else
					this.hashtableResults.Add(firstValue, value);
				// Send output
				this.OutValues[pipe].Value = value;
				}
			base.DoWork(pipe);
			}
		#endregion

		#region ShowProperties
		/// <summary>
		/// Overwritten method that shows the properties form.
		/// </summary>
		/// <returns>Returns the result of the dialog.</returns>
		public override DialogResult ShowProperties()
			{
			// get a reference to the dialog form
			frmAddition dialog = new frmAddition();
			// set the heater to the dialog form, then the dialog form have access to the heater properties.
			dialog.Heater = this;
			// "move" the dialog to the mouse position
			dialog.Location = dialog.PointToScreen(Control.MousePosition);
			return dialog.ShowDialog();
			}
		#endregion

		#region ResetGroupBy
		//_______________________________________
		/// <summary>
		/// Overwritten virtual method that are called by the procedure compiler when the procedure have
		/// processed one or more records, and the group have changed (Actuel Group field value have changed).
		/// If the Heater have Memory, then this method must reset the Heater memory.
		/// </summary>
		/// <param name="GroupBy">Indicates if the current group is a GroupBy group.</param>
		public override void ResetGroupBy(bool GroupBy)
			{
			// Only a group change that is not a GroupBy group clears the group sum.
			if (!GroupBy)
				this.groupSum = 0;
			}
		#endregion

		#region Reset
		//_______________________________________
		/// <summary>
		/// Overwritten method that reset the class members between runs.
		/// </summary>
		/// <param name="InitNewRun">Indicate if the method has been called before a new run.</param>
		public override void Reset(bool InitNewRun, bool RowFiltered)
			{
			base.Reset(InitNewRun, RowFiltered);
			// The overall total and the keyed totals persist across rows and are cleared only when
			// a new run starts.
			if (InitNewRun)
				{
				// only init the sum value when a new run have started.
				this.sumOfSum = 0;
				this.hashtableResults = new Hashtable();
				}
			}
		#endregion

		#region LoadXML
		//_______________________________________
		/// <summary>
		/// Overwritten method that are called by the base class for every class attributes when a procedure is loaded.
		/// Load specific attributes.
		/// Base class does not have any attributes.
		/// Every class must have its own methods.
		/// </summary>
		/// <param name="node">Node to the procedure.</param>
		public override void LoadXML(XmlNode node)
			{
			base.LoadXML(node);

			if (this.CurrentNode != null)
				{
				XmlNode child = null;

				// GET IF ADDITION SHOULD WORK LIKE "SUM"
				child = this.CurrentNode.SelectSingleNode("Overall");
				this.Overall = this.GetNodeValueBoolean(child, this.Overall);

				// EACH VALUE THAT FOMS THE BASE FOR THE SUM IS EQUAL THE FIRST
				child = this.CurrentNode.SelectSingleNode("EqualFirstInputValue");
				this.EqualFirstInputValue = this.GetNodeValueBoolean(child, this.EqualFirstInputValue);
				}
			}
		#endregion

		#region SaveXML
		//_______________________________________
		/// <summary>
		/// Overwritten method that could save the class specific attributes to the
		/// current procedure node.
		/// Call the base class method before implementing the class procedures.
		/// </summary>
		/// <param name="node">A node object that belong to the current procedure.</param>
		public override void SaveXML(XmlNode node)
			{
			base.SaveXML(node);

			if (this.CurrentNode != null)
				{
				XmlNode child = null;

				// SAVE OVERALL VALUE
				if (this.Overall && !this.ActAsGroupBy)
					{
					child = this.CreateNode("Overall", this.Overall);
					this.CurrentNode.AppendChild(child);
					}

				// SAVE FIRST VALUE EQUAL
				if (this.EqualFirstInputValue)
					{
					child = this.CreateNode("EqualFirstInputValue", this.EqualFirstInputValue);
					this.CurrentNode.AppendChild(child);
					}
				}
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
					tt += this.DisplayName + @" | Value + " + this.Operand;
					return tt;
					}
				return base.ToolTipText;
				}
			}
		#endregion

		#region Overall
		/// <summary>
		/// Sets/gets if addition should also "sum" values in another way
		/// only add when both the sum value and the current input value are numbers.
		/// </summary>
		public bool Overall
			{
			get
				{
				return this.overall;
				}
			set
				{
				this.overall = value;
				}
			}
		#endregion

		#region EqualFirstInputValue
		//_______________________________________
		/// <summary>
		/// Sets/gets if all values are equal the first value.
		/// </summary>
		public bool EqualFirstInputValue
			{
			get
				{
				return this.equalFirstInputValue;
				}
			set
				{
				this.equalFirstInputValue = value;
				}
			}
		#endregion

		#endregion

		#region Methods
		//_______________________________________
		/// <summary>
		/// Help method that convert a object to a decimal value.
		/// </summary>
		/// <param name="obj">Object to convert.</param>
		/// <returns>Returns a decimal or 1 if no valid value is given.</returns>
		private decimal GetNumberValue(object obj)
			{
			// A value that cannot be converted becomes 1, with a warning.
			decimal value = 1;
			HeaterValue hv = this.InValues.CreateDummyHeaterValue();
			hv.Value = obj;
			object tmpVal = hv.GetDecimal();
			if (tmpVal != null)
				value = Convert.ToDecimal(tmpVal);
			else
				this.RaiseWarning_NoValidNumber(hv.Value);
			return value;
			}
		#endregion

		#region Fields
		private bool overall = false;
		private bool equalFirstInputValue = false;
		private decimal sumOfSum = 0;
		private decimal groupSum = 0;
		private Hashtable hashtableResults = new Hashtable();
		#endregion
		}
	}
