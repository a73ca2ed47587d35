/*
 * Tracks the smallest input value across DoWork calls, comparing as decimal or, when the first
 * value read converts only to a date, as DateTime. The running minimum sits in fields that Reset
 * and ResetGroupBy clear by mode: per row, over the whole run (Overall), per group-by group, or
 * per key, where EqualIncommingValues turns the first non-empty input into a key and a hashtable
 * keeps each key's minimum. After the input checks pass, DoWork writes the current minimum,
 * possibly null, to the pipe's output. The mode flags are shown in a frmMinMax dialog and saved as
 * XML child nodes.
 */
using TelveRio.Core;
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Minimum value heater
	/// </summary>
	public class HMin : BaseNumberHeater
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public HMin()
		{
			m_DisplayName = "Min";
			m_Image = LoadBitmapResource("Min.bmp");
			m_SupportGroupBy = true;
		}

		#region Properties

		private bool m_EqualIncommingValues = false;
		/// <summary>
		/// EqualIncommingValues
		/// </summary>
		public bool EqualIncommingValues
		{
			get { return m_EqualIncommingValues; }
			set { m_EqualIncommingValues = value; }
		}

		private bool m_Overall = false;
		/// <summary>
		/// Overall
		/// </summary>
		public bool Overall
		{
			get { return m_Overall; }
			set { m_Overall = value; }
		}

		/// <summary>
		/// HelpFile
		/// </summary>
		public override int HelpFile
		{
			get { return 1088; }
		}

		#endregion

		#region Method's

		/// <summary>
		/// Running minimum, boxed as decimal or DateTime per m_IsDateTime; null until a valid value
		/// is seen, and kept between rows unless Reset clears it.
		/// </summary>
		private object m_CurrentMinValue = null;
		/// <summary>
		/// The comparison type is decided once per run from the first value processed; only Reset
		/// with InitNewRun true allows a new decision.
		/// </summary>
		bool m_IsFirstValue = true;
		bool m_IsDateTime = false;
		/// <summary>
		/// Minimum per key in EqualIncommingValues mode, keyed by the first input's text; a new run
		/// replaces it with an empty table.
		/// </summary>
		Hashtable m_HashTable = new Hashtable();

		/// <summary>
		/// DoWork
		/// </summary>
		public override void DoWork(Pipe pipe)
		{
			if (uint.Equals(InValues.Count, 0))
			{
				RaiseFHMessageWarningNoInputParameter();
				base.DoWork(pipe);
				return;
			}

			// Key mode needs the key input plus at least one value to compare.
			if (EqualIncommingValues && InValues.Count < 2)
			{
				RaiseFHMessageWarningInputParmaterExpected(2);
				base.DoWork(pipe);
				return;
			}

			string key = null;
			foreach (HeaterValue hv_In in InValues)
			{
				if (hv_In.IsEmpty)
					continue;

				// The first non-empty input only supplies the key and the minimum stored for it.
				// Example: inputs "B", 3 compare 3 against the minimum kept for "B".
				if (EqualIncommingValues && key == null)
				{
					key = hv_In.GetValue().ToString();
					m_CurrentMinValue = m_HashTable[key];
					continue;
				}

				// Decimal is tried first, so a value convertible to both types counts as a number;
				// a first value convertible to neither leaves the heater numeric, and it is warned
				// about below.
				if (m_IsFirstValue)
				{
					m_IsFirstValue = false;
					object item = hv_In.GetTypedValue(DataType.Decimal);

					if (item == null)
					{
						item = hv_In.GetTypedValue(DataType.DateTime);
						if (item != null)
						{
							m_IsDateTime = true;
							m_DataTypeOUT = DataType.DateTime;
						}
					}
					else
					{
						m_DataTypeOUT = DataType.Decimal;
						m_IsDateTime = false;
					}
				}

				// Each value input starts again from the key's stored minimum, or from null for a
				// key not stored yet.
				if (EqualIncommingValues)
				{
					if (m_HashTable.ContainsKey(key))
						m_CurrentMinValue = m_HashTable[key];
					else
						m_CurrentMinValue = null;
				}

				if (m_IsDateTime == false)
				{
					#region Numeric
					object v_Value = hv_In.GetTypedValue(DataType.Decimal);

					if (v_Value == null)
					{
						RaiseWarning_NoValidNumber(hv_In.GetValue());
					}
					else
					{
						// Example: a running minimum of 8 and a new value of 5 give 5; an equal or
						// larger value keeps 8.
						if (m_CurrentMinValue != null)
						{
							decimal val_Old = (decimal)m_CurrentMinValue;
							decimal val_New = (decimal)v_Value;
							if (val_New < val_Old)
								m_CurrentMinValue = val_New;
						}
						else
							m_CurrentMinValue = v_Value;
					} 
					#endregion
				}
				else
				{
					#region DateTime
					object v_Value = hv_In.GetTypedValue(DataType.DateTime);
					if (v_Value == null)
					{
						RaiseWarning_NoValidDateTime(hv_In.GetValue());
					}
					else
					{

						if (m_CurrentMinValue != null)
						{
							DateTime val_Old = (DateTime)m_CurrentMinValue;
							DateTime val_New = (DateTime)v_Value;
							if (val_New < val_Old)
								m_CurrentMinValue = val_New;
						}
						else
							m_CurrentMinValue = v_Value;
					} 
					#endregion
				}
			}

			// If every input of the row is empty, key stays null and nothing is stored.
			if (EqualIncommingValues && key != null)
			{
				// Storing after the loop lets the next row with the same key continue from this
				// minimum.
				if (m_HashTable.ContainsKey(key))
					m_HashTable[key] = m_CurrentMinValue;
				else
					m_HashTable.Add(key, m_CurrentMinValue);
			}

			// Null goes out when no valid value has been seen in the current scope.
			OutValues[pipe].Value = m_CurrentMinValue;
			base.DoWork(pipe);
		}

		/// <summary>
		/// Reset
		/// </summary>
		/// <param name="InitNewRun"></param>
		/// <param name="RowFiltered"></param>
		public override void Reset(bool InitNewRun, bool RowFiltered)
		{
			base.Reset(InitNewRun, RowFiltered);
			// Between rows the minimum is cleared only in plain per-row mode; Overall keeps it for
			// the run and group-by clears it in ResetGroupBy. The per-key table is not touched
			// here.
			if (bool.Equals(InitNewRun, false))
			{
				if ((ActAsGroupBy == false) && (m_Overall == false))
					m_CurrentMinValue = null;
				return;
			}
			else
			{
				// A new run clears the comparison type, the minimum and all per-key minima.
				m_IsFirstValue = true;
				m_CurrentMinValue = null;
				m_IsDateTime = false;
				m_HashTable = new Hashtable();
			}
		}

		/// <summary>
		/// ResetGroupBy
		/// </summary>
		/// <param name="GroupBy"></param>
		public override void ResetGroupBy(bool GroupBy)
		{
			base.ResetGroupBy(GroupBy);
			// Acting as group-by, a call with GroupBy false starts the next group with no minimum.
			if ((bool.Equals(ActAsGroupBy, true)) && !bool.Equals(GroupBy, true))
				m_CurrentMinValue = null;
		}

		/// <summary>
		/// ToolTipText
		/// </summary>
		public override string ToolTipText
		{
			get
			{
				string tooltip = string.Empty;

				if (Notes.Length != 0)
					tooltip = Notes + "\n------------------------------\n";

				tooltip += DisplayName + " | " + RM.GetString("HMinMax_1000") + " - ";

				// Mode text precedence matches the behavior: group-by, then per-row or per-key,
				// then Overall.
				if (ActAsGroupBy)
					tooltip += RM.GetString("HMinMax_1002");
				else if (!Overall)
				{
					if (EqualIncommingValues)
						tooltip += RM.GetString("HMinMax_1004");
					else
						tooltip += RM.GetString("HMinMax_1001");
				}
				else
					tooltip += RM.GetString("HMinMax_1003");

				return tooltip;
			}
		}

		/// <summary>
		/// ShowProperties
		/// </summary>
		/// <returns></returns>
		public override DialogResult ShowProperties()
		{
			frmMinMax frm = new frmMinMax();
			frm.Heater = this;
			frm.Location = frm.PointToScreen(Cursor.Position);
			return frm.ShowDialog();
		}

		/// <summary>
		/// LoadXML
		/// </summary>
		/// <param name="node"></param>
		public override void LoadXML(XmlNode node)
		{
			base.LoadXML(node);
			if (CurrentNode != null)
			{
				XmlNode childNode = null;
				childNode = CurrentNode.SelectSingleNode("Overall");
				// Each flag comes from its own child node, with the current setting passed along
				// as the default.
				Overall = GetNodeValueBoolean(childNode, Overall);

				childNode = CurrentNode.SelectSingleNode("EqualIncommingValues");
				EqualIncommingValues = GetNodeValueBoolean(childNode, EqualIncommingValues);
			}
		}

		/// <summary>
		/// SaveXML
		/// </summary>
		/// <param name="node"></param>
		public override void SaveXML(XmlNode node)
		{
			base.SaveXML(node);
			if (CurrentNode != null)
			{
				XmlNode childNode = null;
				// Only one flag node is written, Overall taking precedence, and none when acting
				// as group-by.
				if (Overall && !ActAsGroupBy)
				{
					childNode = CreateNode("Overall");
					SetNodeValue(childNode, Overall);
					CurrentNode.AppendChild(childNode);
				}
				else if (EqualIncommingValues && !ActAsGroupBy)
				{
					childNode = CreateNode("EqualIncommingValues");
					SetNodeValue(childNode, EqualIncommingValues);
					CurrentNode.AppendChild(childNode);
				}
			}
		}
		#endregion
	}
}
