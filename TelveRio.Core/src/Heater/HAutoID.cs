using System;
using System.Collections;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Resources;
using TelveRio.Core;

namespace TelveRio.Core.Heater
	{
	/// <summary>
	/// Heater that counts the processed rows.
	/// </summary>
	public class HAutoID : BaseNumberHeater
		{
		#region Constructors
		//_______________________________________
		public HAutoID()
			: base()
			{
			this.m_DisplayName = "AutoID";
			this.m_Image = LoadBitmapResource("AutoID.bmp");

			// By default the heater has no inputs and works as a plain row counter.
			this.m_MultiIN = false;
			this.m_InValuesCount = 0;

			this.m_SupportGroupBy = true;
			this.m_SupportGroupOut = true;
			}
		#endregion

		#region Methods
		//_______________________________________
		/// <summary>
		/// Help method that convert an object value to decimal.
		/// </summary>
		/// <param name="obj">Object value to convert.</param>
		/// <returns>Returns a decimal value.</returns>
		private decimal GetNumberValue(object obj)
			{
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

		#region DoWork
		//_______________________________________
		/// <summary>
		/// Overwritten method that do the actual work of the method.
		/// </summary>
		/// <param name="pipe">The pipe the heaters output must be put on.</param>
		public override void DoWork(Pipe pipe)
			{
			// Per-value mode: the string forms of all inputs are joined to form the key.
			if (this.EffectsOnSameInputValue)
				{
				StringBuilder sb = new StringBuilder();
				foreach (HeaterValue hv in this.InValues)
					{
					// The separator keeps inputs "a","bc" distinct from "ab","c".
					if (sb.Length != 0)
						sb.Append("--#FH#--");
					sb.Append(hv.GetString());
					}
				string groupValue = sb.ToString();

				// Without a marker, each distinct key has its own counter. It starts at StartValue
				// and steps each time the key repeats. For example, with start 1 and step 1, keys
				// A, B, A give 1, 1, 2.
				if (this.EqualInputValue_CountOnlyThisValue.Length == 0)
					{
					if (!this.hashtableResults.Contains(groupValue))
						{
						this.hashtableResults.Add(groupValue, this.m_startvalue);
						this.baseValue = this.GetNumberValue(this.ReplaceParameter(this.StartValue));
						}
					else
						{
						this.baseValue = this.GetNumberValue(this.hashtableResults[groupValue]);
						// With out pipes, a repeated key returns its stored value without
						// advancing it.
						if (this.OutValues.Count <= 0) // dont update the hashtable result when Out pipes are used.
							{
							this.baseValue += this.GetNumberValue(this.ReplaceParameter(this.Step));
							this.hashtableResults[groupValue] = this.baseValue;
							}
						}
					}
				else
					{
					// first count for values not the same.
					if (this.isEqualInputValue_Next)
						{
						// do it after prev record.
						this.isEqualInputValue_Next = false;
						this.baseValue += this.GetNumberValue(this.ReplaceParameter(this.Step));
						}

					if (groupValue == this.EqualInputValue_CountOnlyThisValue)
						{
						if (this.EqualInputValue_IncrementAfterCurrentRecord)
							this.isEqualInputValue_Next = true;
						else
							this.baseValue += this.GetNumberValue(this.ReplaceParameter(this.Step));
						}
					}
				}
			else if (this.EffectsOnGroupChange)
				{
				// set if effect on group change
				string groupValue = string.Empty;
				if (this.GroupChangeMarker.Length != 0)
					{
					// An EndsWith marker seen on the previous row restarts the count at StartValue
					// on this row.
					if (this.mustResetAndCount)
						{
						this.isFirstTime = true;
						this.mustResetAndCount = false;
						this.baseValue = this.GetNumberValue(this.ReplaceParameter(this.StartValue));
						}

					string markerValue = this.ReplaceParameter(this.GroupChangeMarker);
					foreach (HeaterValue hv in this.InValues)
						{
						if (hv.GetString().ToString() == markerValue)
							{
							// A StartsWith marker row begins a new group at StartValue.
							if (this.GroupChangeStartsWith)
								{
								//reset and count real.
								this.isFirstTime = true;
								this.baseValue = this.GetNumberValue(this.ReplaceParameter(this.StartValue));
								}
							else if (this.GroupChangeEndsWith)
								this.mustResetAndCount = true;
							break;
							}
						}

					// isFirstTime suppresses the step on a row that starts a group, so that row
					// outputs StartValue.
					if (this.isFirstTime)
						this.isFirstTime = false;
					else
						this.baseValue += this.GetNumberValue(this.ReplaceParameter(this.Step));
					}
				else
					{
					//automatic detect new group.
					foreach (HeaterValue hv in this.InValues)
						{
						// Auto-detect: the joined input strings form the group key, and the
						// counter steps whenever the key changes. For example, keys A, A, B, B, C
						// give 1, 1, 2, 2, 3.
						groupValue += hv.GetString().ToString() + "!#-FH-#!";
						}

					if (!this.isFirstTime && this.groupValue != groupValue)
						{
						this.baseValue += this.GetNumberValue(this.ReplaceParameter(this.Step));
						}
					else
						this.isFirstTime = false;

					this.groupValue = groupValue;
					}
				}

			HeaterValue outItem = this.OutValues[pipe];
			// With Decimals above 0, the value is rounded to that many places. Otherwise it is
			// converted to Int64, and Convert rounds halves to even, so 2.5 becomes 2.
			if (this.Decimals > 0)
				{
				this.m_DataTypeOUT = DataType.Decimal;
				outItem.DataType = DataType.Decimal;
				outItem.Value = Convert.ToDecimal(Math.Round(this.baseValue, this.Decimals));
				}
			else
				{
				this.m_DataTypeOUT = DataType.Integer;
				outItem.DataType = DataType.Integer;
				outItem.Value = Convert.ToInt64(this.baseValue);
				}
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
				return 1082;
				}
			}
		#endregion

		#region ShowProperties
		//_______________________________________
		/// <summary>
		/// Overwritten method that shows the properties form.
		/// </summary>
		/// <returns>Returns the result of the dialog.</returns>
		public override DialogResult ShowProperties()
			{
			// create a dialog object.
			frmAutoID dialog = new frmAutoID();
			// set the heater to the dialog object
			dialog.Heater = this;
			// "move" the dialog to the mouse position
			dialog.Location = dialog.PointToScreen(Control.MousePosition);
			return dialog.ShowDialog();
			}
		#endregion

		#region SetFormDefaults
		/// <summary>
		/// Method is used to set the form to its initial config.
		/// </summary>
		public void SetFormDefaults()
			{
			this.m_MultiIN = false;
			this.m_InValuesCount = 0;
			// The input pipes are removed to match the zero-input configuration.
			this.FlowObject.Pipes.DeleteNearINPipes(this.ID);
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

				// GET START VALUE
				child = this.CurrentNode.SelectSingleNode("StartValue");
				if (child != null)
					this.StartValue = this.GetNodeValue(child, this.StartValue);

				// GET STEP VALUE
				child = this.CurrentNode.SelectSingleNode("Step");
				if (child != null)
					this.Step = this.GetNodeValue(child, this.Step);

				// GET RESET IF GREATER
				child = this.CurrentNode.SelectSingleNode("ResetIfGreater");
				this.ResetIfGreater = this.GetNodeValueString(child, this.ResetIfGreater);

				// GET COUNT EVERY VALUE
				child = this.CurrentNode.SelectSingleNode("CountEvery");
				this.CountEvery = this.GetNodeValueString(child, this.CountEvery);

				// GET IGNORE FILTERED RECORDS
				if (this.FlowObject.Version.CompareTo("4.0.4") > 0)
					{
					child = this.CurrentNode.SelectSingleNode("IgnoreFilteredRecords");
					this.IgnoreFilteredRecords = this.GetNodeValueBoolean(child, this.IgnoreFilteredRecords);
					}
				else
					this.IgnoreFilteredRecords = false;

				// GET DECIMALS
				child = this.CurrentNode.SelectSingleNode("Decimals");
				if (child != null)
					this.Decimals = this.GetNodeValueInteger(child, 0);

				// GET EFFECTS ON SAME INPUT VALUE
				child = this.CurrentNode.SelectSingleNode("EffectsOnSameInputValue");
				this.EffectsOnSameInputValue = this.GetNodeValueBoolean(child, this.EffectsOnSameInputValue);
				if (this.EffectsOnSameInputValue)
					{
					// Marker and AfterRecord are read only when per-value mode is on, matching
					// SaveXML.
					this.EqualInputValue_CountOnlyThisValue = this.GetNodeAttributeString(child, "Marker", this.EqualInputValue_CountOnlyThisValue);
					this.EqualInputValue_IncrementAfterCurrentRecord = this.GetNodeAttributeBoolean(child, "AfterRecord", this.EqualInputValue_IncrementAfterCurrentRecord);
					}

				// GET EFFECTS ON GROUP CHANGE
				child = this.CurrentNode.SelectSingleNode("EffectsOnGroupChange");
				this.EffectsOnGroupChange = this.GetNodeValueBoolean(child, this.EffectsOnGroupChange);
				this.GroupChangeMarker = this.GetNodeAttributeString(child, "Marker", this.GroupChangeMarker);
				// EndsWith and StartsWith are read only when a marker is set.
				if (this.GroupChangeMarker.Length != 0)
					{
					this.GroupChangeEndsWith = this.GetNodeAttributeBoolean(child, "EndsWith", this.GroupChangeEndsWith);
					this.GroupChangeStartsWith = this.GetNodeAttributeBoolean(child, "StartsWith", this.GroupChangeStartsWith);
					}

				// GET COUNT BACKWARDS
				child = this.CurrentNode.SelectSingleNode("ReverseCount");
				this.ReverseCount = this.GetNodeValueBoolean(child, this.ReverseCount);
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

			if (this.CurrentNode == null)
				return;

			// SAVE THE START VALUE
			XmlNode child = this.CreateNode("StartValue", this.StartValue);
			this.CurrentNode.AppendChild(child);

			// SAVE THE STEP VALUE
			child = this.CreateNode("Step", this.Step);
			this.CurrentNode.AppendChild(child);

			// SAVE THE RESET IF GREATER VALUE
			if (this.ResetIfGreater.Length != 0)
				{
				child = this.CreateNode("ResetIfGreater", this.ResetIfGreater);
				this.CurrentNode.AppendChild(child);
				}

			// SAVE COUNT EVERY VALUE
			child = this.CreateNode("CountEvery", this.CountEvery);
			this.CurrentNode.AppendChild(child);

			// SAVE THE IGNORE FILTERED RECORDS
			child = this.CreateNode("IgnoreFilteredRecords", this.IgnoreFilteredRecords);
			this.CurrentNode.AppendChild(child);

			// SAVE THE DECIMALS VALUE
			if (this.Decimals != 0)
				{
				child = this.CreateNode("Decimals", this.Decimals);
				this.CurrentNode.AppendChild(child);
				}

			// SAVE THE EFFECTS ON SAME INPUT VALUE
			child = this.CreateNode("EffectsOnSameInputValue", this.EffectsOnSameInputValue);
			this.CurrentNode.AppendChild(child);
			if (this.EffectsOnSameInputValue && this.EqualInputValue_CountOnlyThisValue.Length != 0)
				{
				this.SetNodeAttributeString(child, "Marker", this.EqualInputValue_CountOnlyThisValue);
				if (this.EqualInputValue_IncrementAfterCurrentRecord)
					this.SetNodeAttribute(child, "AfterRecord", this.EqualInputValue_IncrementAfterCurrentRecord);
				}

			// SAVE THE EFFECTS ON GROUP CHANGE
			child = this.CreateNode("EffectsOnGroupChange", this.EffectsOnGroupChange);
			this.CurrentNode.AppendChild(child);
			if (this.EffectsOnGroupChange && this.GroupChangeMarker.Length != 0)
				{
				if (this.GroupChangeStartsWith)
					this.SetNodeAttribute(child, "StartsWith", true);
				if (this.GroupChangeEndsWith)
					this.SetNodeAttribute(child, "EndsWith", true);
				// setting the attribute killing the index. Must be placed after the others.
				this.SetNodeAttributeString(child, "Marker", this.GroupChangeMarker);
				}

			// SAVE THE COUNT BACKWARD
			child = this.CreateNode("ReverseCount", this.ReverseCount);
			this.CurrentNode.AppendChild(child);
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
			// Resets to StartValue only for a group-by heater that is neither group-out nor in
			// per-value mode, and only on a change of a group that is not a GroupBy group.
			if (!this.m_ActAsGroupOut && !this.EffectsOnSameInputValue)
				{
				if (this.m_ActAsGroupBy && !GroupBy)
					this.baseValue = this.GetNumberValue(this.ReplaceParameter(this.StartValue));
				}
			}
		#endregion

		#region ResetGroupOut
		//_______________________________________
		/// <summary>
		/// Overwritten virtual method that are called by the procedure compiler when the procedure have
		/// processed one or more records, and the group have changed (Actuel Group field value have changed).
		/// If the Heater have Memory, then this method must reset the Heater memory.
		/// </summary>
		/// <param name="GroupOut">Indicates if the current group is a GroupOut group.</param>
		public override void ResetGroupOut(bool GroupOut)
			{
			if (!this.m_ActAsGroupBy && !this.EffectsOnSameInputValue)
				{
				// On bool operands, & gives the same result as &&.
				if (this.m_ActAsGroupOut & GroupOut)
					this.baseValue = this.GetNumberValue(this.ReplaceParameter(this.StartValue));
				}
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
			// A new run reloads the counter, the CountEvery state, the group tracking and the
			// keyed table.
			if (InitNewRun)
				{
				// only init the sum value when a new run have started.
				this.baseValue = this.GetNumberValue(this.ReplaceParameter(this.StartValue));
				// countValue starts from StartValue, so the CountEvery cycle depends on StartValue
				// too.
				this.countValue = this.baseValue;

				this.countEveryValue = this.GetNumberValue(this.ReplaceParameter(this.CountEvery));

				this.groupValue = null;
				this.isFirstTime = true;
				this.isEqualInputValue_Next = false;

				// An empty ResetIfGreater disables wrap-around.
				if (this.ResetIfGreater.Length == 0)
					this.m_GreaterThenEnabled = false;
				else
					this.m_GreaterThenEnabled = true;

				this.hashtableResults = new Hashtable();
				}
			else if (!this.EffectsOnSameInputValue && !this.EffectsOnGroupChange)
				{
				// Filtered rows advance the counter too, unless IgnoreFilteredRecords is set.
				if (!this.IgnoreFilteredRecords || (this.IgnoreFilteredRecords && !RowFiltered))
					{
					// The counter steps once countValue passes CountEvery. For example, with start
					// 1 and CountEvery 3, it steps every third row, and countValue resets to
					// StartValue.
					if (this.countEveryValue != 1)
						{
						this.countValue++;
						if (this.countValue > this.countEveryValue)
							{
							this.countValue = this.GetNumberValue(this.ReplaceParameter(this.StartValue));
							this.baseValue += this.GetNumberValue(this.ReplaceParameter(this.Step));
							}
						}
					else
						this.baseValue += this.GetNumberValue(this.ReplaceParameter(this.Step));
					}

				// Wrap-around: with a positive step the counter resets once it rises above the
				// limit, and with a negative step once it falls below. For example, start 1, step
				// 1 and limit 3 give 1, 2, 3, 1. The raw start value is used here, not the
				// reverse-count start.
				if (this.m_GreaterThenEnabled)
					{
					decimal step = this.GetNumberValue(this.ReplaceParameter(this.Step));
					decimal res = this.GetNumberValue(this.ReplaceParameter(this.ResetIfGreater));

					if (step >= 0)
						{
						if (this.baseValue > res)
							this.baseValue = this.GetNumberValue(this.ReplaceParameter(this.m_startvalue));
						}
					else
						{
						if (this.baseValue < res)
							this.baseValue = this.GetNumberValue(this.ReplaceParameter(this.m_startvalue));
						}
					}
				}
			}
		#endregion
		#endregion

		#region Properties

		#region StartValue
		//_______________________________________
		/// <summary>
		/// The start value.
		/// </summary>
		public string StartValue
			{
			get
				{
				// A reverse-counting group-out heater starts at the global group-out count plus
				// one.
				if (this.m_ActAsGroupOut && this.ReverseCount)
					return (HGroupOut.GlobalGroupOutCount + 1).ToString("0");
				return this.m_startvalue;
				}
			set
				{
				this.m_startvalue = value;
				}
			}
		#endregion

		#region Step
		//_______________________________________
		/// <summary>
		/// Gets/sets the step value.
		/// </summary>
		public string Step
			{
			get
				{
				return this.step;
				}
			set
				{
				this.step = value;
				}
			}
		#endregion

		#region ResetIfGreater
		//_______________________________________
		/// <summary>
		/// Gets/sets value to become greater then to reset count.
		/// </summary>
		public string ResetIfGreater
			{
			get
				{
				return this.greaterThenResetValue;
				}
			set
				{
				this.greaterThenResetValue = value;
				}
			}
		#endregion

		#region CountEvery
		//_________________________________________________________________________
		/// <summary>
		/// Now many row before increment.
		/// </summary>
		public string CountEvery
			{
			get
				{
				return this.countEvery;
				}
			set
				{
				this.countEvery = value;
				}
			}
		#endregion

		#region Decimals
		//_______________________________________
		/// <summary>
		/// The number of decimals used when step has decimals.
		/// </summary>
		public int Decimals
			{
			get
				{
				return this.decimals;
				}
			set
				{
				this.decimals = value;
				}
			}
		#endregion

		#region IgnoreFilteredRecords
		//_______________________________________
		/// <summary>
		/// Ignore filtered records.
		/// </summary>
		public bool IgnoreFilteredRecords
			{
			get
				{
				return this.ignoreFilteredRecords;
				}
			set
				{
				this.ignoreFilteredRecords = value;
				}
			}
		#endregion

		#region EffectsOnSameInputValue
		//_______________________________________
		/// <summary>
		/// Creates and ID for each uniqe value at next input.
		/// </summary>
		public bool EffectsOnSameInputValue
			{
			get
				{
				return this.effectsOnSameInputValue;
				}
			set
				{
				this.effectsOnSameInputValue = value;
				if (this.effectsOnSameInputValue)
					{
					// Per-value mode takes any number of inputs (-1) and switches off group-by,
					// group-out and group-change.
					this.m_MultiIN = true;
					this.m_InValuesCount = -1;
					this.ActAsGroupBy = false;
					this.ActAsGroupOut = false;
					this.EffectsOnGroupChange = false;
					}
				}
			}
		#endregion

		#region EqualInputValue_CountOnlyThisValue
		//_____________________________________________________________________________
		/// <summary>
		/// Marker on rows to count.
		/// </summary>
		public string EqualInputValue_CountOnlyThisValue
			{
			get
				{
				return this.equalInputValue_CountOnlyThisValue;
				}
			set
				{
				this.equalInputValue_CountOnlyThisValue = value;
				}
			}
		#endregion

		#region EqualInputValue_IncrementAfterCurrentRecord
		//__________________________________________________________________________________
		/// <summary>
		/// Count after input record or fromRows where value matches.
		/// </summary>
		public bool EqualInputValue_IncrementAfterCurrentRecord
			{
			get
				{
				return this.equalInputValue_IncrementAfterCurrentRecord;
				}
			set
				{
				this.equalInputValue_IncrementAfterCurrentRecord = value;
				}
			}
		#endregion

		#region EffectsOnGroupChange
		//_______________________________________
		/// <summary>
		/// Increment value once every group.
		/// group is defined by a string or the change of the string value.
		/// </summary>
		public bool EffectsOnGroupChange
			{
			get
				{
				return this.effectsOnGroupChange;
				}
			set
				{
				this.effectsOnGroupChange = value;
				if (this.effectsOnGroupChange)
					{
					// Group-change mode takes any number of inputs and switches off the other
					// modes.
					this.m_MultiIN = true;
					this.m_InValuesCount = -1;
					this.ActAsGroupBy = false;
					this.ActAsGroupOut = false;
					this.EffectsOnSameInputValue = false;
					}
				}
			}
		#endregion

		#region GroupChangeAutoDetect
		//________________________________________________________________________
		/// <summary>
		/// Automatic detect new group.
		/// </summary>
		public bool GroupChangeAutoDetect
			{
			get
				{
				// Groups are auto-detected exactly when no marker is set.
				if (this.GroupChangeMarker.Length != 0)
					return false;
				return true;
				}
			}
		#endregion

		#region GroupChangeStartsWith
		//_____________________________________
		/// <summary>
		/// Is the group marker first.
		/// </summary>
		public bool GroupChangeStartsWith
			{
			get
				{
				return this.groupChangeStartsWith;
				}
			set
				{
				this.groupChangeStartsWith = value;
				}
			}
		#endregion

		#region GroupChangeEndsWith
		//__________________________________
		/// <summary>
		/// Is the group marker last.
		/// </summary>
		public bool GroupChangeEndsWith
			{
			get
				{
				return this.groupChangeEndsWith;
				}
			set
				{
				this.groupChangeEndsWith = value;
				}
			}
		#endregion

		#region GroupChangeMarker
		//___________________________________
		/// <summary>
		/// Marker ending with or just like.
		/// </summary>
		public string GroupChangeMarker
			{
			get
				{
				return this.groupChangeMarker;
				}
			set
				{
				this.groupChangeMarker = value;
				}
			}
		#endregion

		#region ReverseCount
		//___________________________________
		/// <summary>
		/// Gets/sets if the count should run in back.
		/// </summary>
		public bool ReverseCount 
			{
			get 
				{
				return this.reverseCount;
				}
			set 
				{
				this.reverseCount = value;
				}
			}
		#endregion
		#endregion

		#region Fields
		private decimal baseValue = 0;

		private Hashtable hashtableResults = new Hashtable();

		private decimal countValue = 0;
		private bool m_GreaterThenEnabled = false;
		private decimal countEveryValue = 1;

		private string groupValue = null;

		private bool effectsOnGroupChange = false;
		private bool groupChangeStartsWith = false;
		private bool groupChangeEndsWith = false;
		private string groupChangeMarker = string.Empty;

		private bool effectsOnSameInputValue = false;
		private string equalInputValue_CountOnlyThisValue = string.Empty;
		private bool equalInputValue_IncrementAfterCurrentRecord = false;

		private bool isFirstTime = true;
		private bool mustResetAndCount = false;
		private bool isEqualInputValue_Next = false;

		private string m_startvalue = "1";
		private string step = "1";
		private string greaterThenResetValue = string.Empty;
		private string countEvery = "1";
		/// <summary>
		/// New heaters ignore filtered records unless this is turned off.
		/// </summary>
		private bool ignoreFilteredRecords = true;
		private int decimals = 0;

		private bool reverseCount = false;
		#endregion
		}
	}
