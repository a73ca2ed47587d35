using System;
using System.Collections;
using System.Data;
using System.Xml;
using System.Windows.Forms;
using TelveRio.Core;
using TelveRio.Core.Controls;
using TelveRio.Core.Properties;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Ajust the process flow
	/// </summary>
	public abstract class HFlowCtrl : BaseControlHeater
	{
		/// <summary>
		/// Flow Control for flow
		/// </summary>
		public enum FlowCtrlAction
		{
			IgnoreRow = 0,
			GroupByRow = 1,
			GroupOutRow = 2,
			Sort = 3,
			Stop = 4,
			Message = 5
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public HFlowCtrl(): base()
		{
			this.m_DataTypeIN = DataType.Boolean;
			this.m_DataTypeOUT = DataType.Boolean;
			this.m_MultiIN = false;
			this.m_Output = false;
		}

		/// <summary>
		/// Reset
		/// </summary>
		/// <param name="InitNewRun"></param>
		/// <param name="RowFiltered"></param>
		public override void Reset(bool InitNewRun, bool RowFiltered)
		{
			base.Reset (InitNewRun, RowFiltered);

			// HandleAction is cleared on every reset, so an action applies only to the row that
			// raised it.
			this.m_HandleAction = false;
		}

		/// <summary>
		/// Action of heater or not (allow)
		/// </summary>
		protected bool m_HandleAction;
		/// <summary>
		/// Handle action
		/// </summary>
		public bool HandleAction
		{
			get {return this.m_HandleAction;}
		}

		private FlowCtrlAction m_Action;
		/// <summary>
		/// Gets or sets the action
		/// </summary>
		public FlowCtrlAction Action
		{
			get {return this.m_Action;}
			set {this.m_Action = value;}
		}
	}

	/// <summary>
	/// Filter rows heater
	/// </summary>
	public class HFilter : HFlowCtrl
	{
		#region HEATER INTERFACE IMPLEMENTATION

		/// <summary>
		/// Constructor
		/// </summary>
		public HFilter():base()
		{
			this.Action = HFlowCtrl.FlowCtrlAction.IgnoreRow;
			this.m_DisplayName = "Filter";
			this.m_Image = LoadBitmapResource("Filter.bmp");
			
			// A per-instance GUID in the separator and the null marker keeps joined keys from
			// colliding. Without it, "a|b"+"c" and "a"+"b|c" would produce the same key.
			string guid = Guid.NewGuid().ToString().ToLower();
			this.m_Splitter = " | " + guid + " | ";
			this.m_NULLParameterValue = "null-" + guid + "-null";
		}

		/// <summary>
		/// Process
		/// </summary>
		/// <param name="pipe"></param>
		public override void DoWork(Pipe pipe)
		{
			if (this.InValues.Count <= 0)
			{
				this.RaiseFHMessageWarningNoInputParameter();
				base.DoWork (pipe);
				return;
			}

			bool isValid;
			if (this.FilterType != HFilterType.ByBoolean)
			{
				isValid = this.FilterDuplicate();
			}
			else
			{
				isValid = this.FilterByBoolean();
			}
			// True means the flow action applies to this row. It is true for a repeated key in
			// duplicate mode, or for a true input in boolean mode.
			this.m_HandleAction = isValid;

			base.DoWork(pipe);
		}

		/// <summary>
		/// Tool tip
		/// </summary>
		public override string ToolTipText
		{
			get 
			{
				if (this.FilterType == HFilterType.Duplicate)
				{
					string tooltip = string.Empty;
					if (this.Notes.Length != 0)
						tooltip = this.Notes + "\n------------------------------\n";
					
					tooltip += "Filter duplicate values - ";
					if (!this.IgnoreCase)
						tooltip += "case sensitive";
					else
						tooltip += "ignore case";

					return tooltip;
				}
				else
					return base.ToolTipText;
			}
		}

		/// <summary>
		/// Help file page
		/// </summary>
		public override int HelpFile
		{
			get 
			{
				return 1078;
			}
		}

		/// <summary>
		/// Reset
		/// </summary>
		/// <param name="InitNewRun"></param>
		/// <param name="RowFiltered"></param>
		public override void Reset(bool InitNewRun, bool RowFiltered)
		{
			base.Reset (InitNewRun, RowFiltered);

			if (InitNewRun)
			{
				// Seen keys are cleared only when a new run starts, not on per-row resets, so
				// duplicates are found across the whole run.
				this.m_Hashtable = new Hashtable();
			}
		}

		/// <summary>
		/// Show property dialog
		/// </summary>
		/// <returns></returns>
		public override DialogResult ShowProperties()
		{
			DialogResult result;
			frmFilter frm = new frmFilter();
			frm.Heater = this;
			frm.Location = frm.PointToScreen(Control.MousePosition);
			result = frm.ShowDialog();

			Config.InvalidateDesignPanel();

			return result;
		}

		/// <summary>
		/// Reads heater data from xml node
		/// </summary>
		/// <param name="node">Heater node</param>
		public override void LoadXML(System.Xml.XmlNode node)
		{
			base.LoadXML(node);
			
			if (this.CurrentNode == null)
				return;

			XmlNode xn = null;

			xn = this.CurrentNode.SelectSingleNode("IgnoreCase");
			this.IgnoreCase = this.GetNodeValueBoolean(xn, this.IgnoreCase);

			xn = this.CurrentNode.SelectSingleNode("FilterType");
			this.FilterType = (HFilterType)this.GetNodeValueEnum(xn, typeof(HFilterType), (int)this.FilterType);
		}

		/// <summary>
		/// Saves the heater data
		/// </summary>
		/// <param name="node"></param>
		public override void SaveXML(System.Xml.XmlNode node)
		{
			base.SaveXML(node);
			
			if (this.CurrentNode == null)
				return;

			XmlNode xn = null;

			// Only duplicate mode writes its settings. Without these nodes, loading leaves the
			// boolean defaults.
			if (this.FilterType == HFilterType.Duplicate)
			{
				xn = this.CreateNode("FilterType");
				this.SetNodeValue(xn, this.FilterType.ToString());
				base.CurrentNode.AppendChild(xn);

				xn = this.CreateNode("IgnoreCase");
				this.SetNodeValue(xn, this.IgnoreCase);
				base.CurrentNode.AppendChild(xn);
			}
		}

		#endregion

		#region FILTER MEMBERS

		private bool m_IgnoreCase = true;
		/// <summary>
		/// Gets or sets ignore case for filter
		/// </summary>
		public bool IgnoreCase
		{
			get{return this.m_IgnoreCase;}
			set{this.m_IgnoreCase = value;}
		}

		/// <summary>
		/// represent type of filter
		/// </summary>
		public enum HFilterType
		{
			ByBoolean = 0,
			Duplicate = 1
		}

		private HFilterType m_hFilterType = HFilterType.ByBoolean;
		/// <summary>
		/// Gets or sets the filter type
		/// </summary>
		public HFilterType FilterType
		{
			get{return this.m_hFilterType;}
			set
			{
				this.m_hFilterType = value;
				
				if (this.m_hFilterType != HFilter.HFilterType.ByBoolean)
				{
					//duplicate
					this.m_DataTypeIN = DataType.String;
					this.m_MultiIN = true;
					this.m_Output = false;
					this.m_InValuesCount = -1;
				}
				else
				{
					//byBoolean
					this.m_DataTypeIN = DataType.Boolean;
					this.m_MultiIN = false;
					this.m_Output = false;
					this.m_InValuesCount = 1;
				}
			}
		}

		public Hashtable m_Hashtable = null;
		private bool FilterDuplicate()
		{
			string rowValue = string.Empty;
			for (int i=0; i < this.InValues.Count; i++)
			{
				string value = string.Empty;

				object v = this.InValues[i].GetTypedValue();
				if (v == null)
					value = this.m_NULLParameterValue;
				else
					value = (string)v;
			
				if (rowValue.Length != 0)
					rowValue += this.m_Splitter;
				rowValue += value;
			}

			// With IgnoreCase, "Abc" and "ABC" produce the same key and count as duplicates.
			if (this.IgnoreCase)
				rowValue = rowValue.ToLower();

			//try find filter row - if contains remove from process flow
			if (!this.m_Hashtable.ContainsKey(rowValue))
			{
				//row not already exists, add to hashtable and return false - allow to pass process flow
				this.m_Hashtable.Add(rowValue, null);
				// The first occurrence is stored and passes. Only later rows with the same key
				// return true.
				return false;
			}

			//found, no insert to hashtable and return true - row is removed from process flow
			return true;
		}

		private string m_NULLParameterValue = string.Empty;
		private string m_Splitter = string.Empty;

		private bool FilterByBoolean()
		{
			object value = this.InValues[0].GetTypedValue();

			if (value == null)
			{
				string msg = RM.GetString("HFilter_1000");
				
				if (this.InValues[0].GetValue() == null)
					msg = string.Format(msg, "null"); //value from a table
				else
					msg = string.Format(msg, this.InValues[0].GetValue().ToString()); //value from a heater

				this.RaiseFHMessageWarning(msg);
				// A null or non-boolean input raises a warning and does not trigger the action.
				return false;
			}
			else
				return (bool)value;
		}

		#endregion
	}

	/// <summary>
	/// Group rows heater - only continue when value to group change
	/// </summary>
	public class HGroupBy : HFlowCtrl
	{
		private object m_GroupByObject = null;

		#region HEATER INTERFACE IMPLEMENTATION

		/// <summary>
		/// Constructor
		/// </summary>
		public HGroupBy():base()
		{
			this.Action = HFlowCtrl.FlowCtrlAction.GroupByRow;
			this.m_DisplayName = "GroupBy";
			this.m_Image = LoadBitmapResource("GroupBy.bmp");

			this.m_MultiIN = true;
		}

		/// <summary>
		/// Process
		/// </summary>
		/// <param name="pipe"></param>
		public override void DoWork(Pipe pipe)
		{
			if (this.InValues.Count <= 0)
			{
				this.RaiseFHMessageWarningNoInputParameter();
				base.DoWork (pipe);
				return;
			}

			// In substring mode the action is taken only when the joined inputs do not contain the
			// search text.
			if (this.GroupByInString.Length != 0)
			{
				string rowValue = string.Empty;
				foreach (HeaterValue val in this.InValues)
				{
					// Values are joined with no separator and null strings are dropped, so
					// "ab"+"c" and "a"+"bc" both give "abc".
					string s = (string)val.GetString();
					if (s != null)
						rowValue += s;
				}
				StringComparison stringComparisonType;
				if (!this.IgnoreCase)
					stringComparisonType = StringComparison.Ordinal;
				else
					stringComparisonType = StringComparison.OrdinalIgnoreCase;
				if (rowValue.IndexOf(this.GroupByInString, stringComparisonType) >= 0)
					this.m_HandleAction = false;
				else
					this.m_HandleAction = true;
			}
			else
			{
				object current_value = null;
				// With a single input the raw value is kept, and it is compared with the previous
				// value by ToString.
				if (this.InValues.Count == 1)
				{
					//1x input parameter - return direct, old type handling
					current_value = this.InValues[0].GetValue();
				}
				else
				{
					//nx input parameter - make single string about all parameter
					foreach (HeaterValue rv in this.InValues)
					{
						//Add split symbol except first value
						if (current_value != null)
							current_value = current_value.ToString() + " # ";

						object v = rv.GetValue();
						if (v == null || v == DBNull.Value)
							v = "[-fhnull-]";
						if (current_value != null)
							current_value = current_value.ToString() + v.ToString();
						else
							current_value = v.ToString();
					}
				}

				// A single boolean input drives the action directly, without comparing to the
				// previous row.
				if (this.InValues.Count == 1 && current_value != null && current_value is bool)
				{
					//special - return boolean from heater
					this.m_HandleAction = (bool)current_value;
				}
				else
				{
					//group flow with old handling
					if (current_value != null && this.m_GroupByObject != null && current_value.ToString() == m_GroupByObject.ToString())
						this.m_HandleAction = true;
				}
				// The current value is stored even in boolean mode, and it becomes the comparison
				// base for the next row.
				this.m_GroupByObject = current_value;
			}

			// The output carries the action flag itself.
			this.OutValues[pipe].Value = this.m_HandleAction;
			base.DoWork(pipe);
		}

		/// <summary>
		/// Show property dialog
		/// </summary>
		/// <returns></returns>
		public override DialogResult ShowProperties()
		{
			DialogResult result;
			TelveRio.Core.Controls.frmGroupBy frm = new frmGroupBy();
			frm.Heater = this;
			frm.Location = frm.PointToScreen(Control.MousePosition);
			result = frm.ShowDialog();
			return result;
		}

		/// <summary>
		/// Reads heater data from xml node
		/// </summary>
		/// <param name="node">Heater node</param>
		public override void LoadXML(System.Xml.XmlNode node)
		{
			base.LoadXML(node);
			
			if (this.CurrentNode == null)
				return;

			XmlNode xn = null;

			xn = this.CurrentNode.SelectSingleNode("IgnoreCase");
			this.IgnoreCase = this.GetNodeValueBoolean(xn, this.IgnoreCase);

			xn = this.CurrentNode.SelectSingleNode("GroupByInString");
			this.GroupByInString = this.GetNodeValueString(xn, this.GroupByInString);
		}

		/// <summary>
		/// Saves the heater data
		/// </summary>
		/// <param name="node"></param>
		public override void SaveXML(System.Xml.XmlNode node)
		{
			base.SaveXML(node);
			
			if (this.CurrentNode != null)
			{
				XmlNode xn = null;

				if (this.GroupByInString.Length != 0)
				{
					xn = this.CreateNode("GroupByInString");
					this.SetNodeValueString(xn, this.GroupByInString);
					base.CurrentNode.AppendChild(xn);

					xn = this.CreateNode("IgnoreCase");
					this.SetNodeValue(xn, this.IgnoreCase);
					base.CurrentNode.AppendChild(xn);
				}
			}
		}

		/// <summary>
		/// Reset
		/// </summary>
		/// <param name="InitNewRun"></param>
		/// <param name="RowFiltered"></param>
		public override void Reset(bool InitNewRun, bool RowFiltered)
		{
			base.Reset (InitNewRun, RowFiltered);

			if (InitNewRun)
			{
				this.m_GroupByObject = null;
			}
		}

		/// <summary>
		/// Help file page
		/// </summary>
		public override int HelpFile
		{
			get 
			{
				return 1076;
			}
		}

		#endregion

		#region GROUPBY MEMBERS

		private bool m_IgnoreCase = true;
		/// <summary>
		/// Gets or sets ignore case for filter
		/// </summary>
		public bool IgnoreCase
		{
			get{return this.m_IgnoreCase;}
			set{this.m_IgnoreCase = value;}
		}

		private string m_GroupByInString = string.Empty;
		/// <summary>
		/// Gets or sets groupByInString
		/// </summary>
		public string GroupByInString
		{
			get{return this.m_GroupByInString;}
			set{this.m_GroupByInString = value;}
		}

		#endregion
	}

	/// <summary>
	/// Group out heater
	/// </summary>
	public class HGroupOut : HFlowCtrl
	{
		private int m_GroupOut;
		private int m_GroupOutCurrentCount;
		/// <summary>
		/// Static, so it is shared by all instances. It holds whatever count was read last through
		/// GroupOutCount.
		/// </summary>
		private static int m_GroupOutLastCount;

		#region HEATER INTERFACE IMPLEMENTATION

		/// <summary>
		/// Constructor
		/// </summary>
		public HGroupOut():base()
		{
			this.Action = HFlowCtrl.FlowCtrlAction.GroupOutRow;
			this.m_DisplayName = "GroupOut";
			this.m_Image = LoadBitmapResource("GroupOut.bmp");
			this.m_DataTypeIN = DataType.Integer;
			this.m_MultiIN = false;
		}

		/// <summary>
		/// Process
		/// </summary>
		/// <param name="pipe"></param>
		public override void DoWork(Pipe pipe)
		{
			if (this.InValues.Count <= 0)
			{
				this.RaiseFHMessageWarningNoInputParameter();
				base.DoWork (pipe);
				return;
			}

			//when in-value is not null set out-value to display text
			object val = this.InValues[0].GetInteger();
			// A non-integer or null input only warns. The method returns before base.DoWork, and
			// the action is not set.
			if (val == null)
			{
				string msg = string.Empty;
				if (this.InValues[0].GetValue() != null)
				{
					msg = RM.GetString("HGroupOut_1001");
					msg = string.Format(msg, this.InValues[0].GetString().ToString());
					this.RaiseFHMessageWarning(msg);
				}
				else
				{
					msg = RM.GetString("HGroupOut_1000");
					this.RaiseFHMessageWarning(msg);
				}
				return;
			}

			// A new count is taken only when no group is being counted. Negative counts become 0.
			if (this.m_GroupOut == 0)
			{
				int gc = Convert.ToInt32(val);
				if (gc < 0)
					gc = 0;

				this.m_GroupOutCurrentCount = gc;
				this.m_HandleAction = true;
			}

			base.DoWork(pipe);
		}

		/// <summary>
		/// Reset
		/// </summary>
		/// <param name="InitNewRun"></param>
		/// <param name="RowFiltered"></param>
		public override void Reset(bool InitNewRun, bool RowFiltered)
		{
			base.Reset (InitNewRun, RowFiltered);

			//reset or count groupout
			if (InitNewRun) 
			{
				this.m_GroupOutCurrentCount = 0;
				this.m_GroupOut = 0;
			} 
			else 
			{
				// Reset counts the rows after the one that set the count. Example: a count of 3
				// makes m_GroupOut 1, 2 and 3 on the following resets. The next reset sees 3 <= 3
				// and clears both, so the following row reads a new count.
				if (this.m_GroupOutCurrentCount <= this.m_GroupOut) 
				{
					this.m_GroupOut = 0;
					this.m_GroupOutCurrentCount = 0;
				}
				if (this.m_GroupOutCurrentCount > 0) 
					this.m_GroupOut += 1;
			}
		}

		/// <summary>
		/// Help file page
		/// </summary>
		public override int HelpFile
		{
			get 
			{
				return 1075;
			}
		}

		/// <summary>
		/// Gets the group out count during reset
		/// </summary>
		public int GroupOutCount
		{
			get
			{
				// Reading this property also stores the count in the static field that
				// GlobalGroupOutCount returns.
				HGroupOut.m_GroupOutLastCount = this.m_GroupOutCurrentCount;
				return this.m_GroupOutCurrentCount;
			}
		}

		public static int GlobalGroupOutCount
		{
			get
			{
				return HGroupOut.m_GroupOutLastCount;
			}
		}

		#endregion
	}
}
