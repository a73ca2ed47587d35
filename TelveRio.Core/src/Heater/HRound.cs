/*
 * Rounds a single decimal input in one of four ways chosen by RoundBy and writes the result to the
 * pipe's output, setting the declared output type to Decimal or Integer on each call.
 * DecimalPlaces uses Decimals and Commercial. UserDefinedRules converts the value to a long and
 * maps it through the text rules in Rules, optionally matching only its last CompareOnlyLastDigits
 * digits. LoadXML and SaveXML persist the settings, with the rules and digit count only in
 * user-rule mode.
 */
using TelveRio.Core;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Heater to Round Decimal values
	/// </summary>
	public class HRound : BaseNumberHeater
	{
		/// <summary>
		/// Round options
		/// </summary>
		public enum RoundByOptions
		{
			/// <summary>
			/// By defined Decimals
			/// </summary>
			DecimalPlaces,
			/// <summary>
			/// Cut defined Decimals
			/// </summary>
			CutDecimalPlaces,
			/// <summary>
			/// Round to next higher integer
			/// </summary>
			NextHigherInteger,
			/// <summary>
			/// User defined rules
			/// </summary>
			UserDefinedRules
		}

		private RoundByOptions m_RoundBy;
		private bool m_Commercial = false;
		/// <summary>
		/// Zero or below means rules are compared against the whole number.
		/// </summary>
		private int m_CompareOnlyLastDigits = -1;
		/// <summary>
		/// Rule texts, parsed anew on every call of RoundUsingUserRules.
		/// </summary>
		private List<string> m_UserRules = new List<string>();

		/// <summary>
		/// Constructor
		/// </summary>
		public HRound()
		{
			m_DisplayName = "Round";
			m_Image = LoadBitmapResource("Round.bmp");
			m_MultiIN = false;
			m_InValuesCount = 1;
		}

		private int m_Decimals = 2;
		/// <summary>
		/// Decimals to round
		/// </summary>
		public int Decimals
		{
			get { return m_Decimals; }
			set { m_Decimals = value; }
		}

		/// <summary>
		/// RoundByOptions
		/// </summary>
		public RoundByOptions RoundBy
		{
			get { return m_RoundBy; }
			set { m_RoundBy = value; }
		}

		/// <summary>
		/// Commercial
		/// </summary>
		public bool Commercial
		{
			get { return m_Commercial; }
			set { m_Commercial = value; }
		}

		/// <summary>
		/// HelpFile
		/// </summary>
		public override int HelpFile
		{
			get { return 1065; }
		}

		/// <summary>
		/// DoWork
		/// </summary>
		/// <param name="pipe"></param>
		public override void DoWork(Pipe pipe)
		{
			if (uint.Equals(this.InValues.Count, 0))
			{
				RaiseFHMessageWarningNoInputParameter();
				base.DoWork(pipe);
				return;
			}

			HeaterValue hv_In = this.InValues[0];
			object v_Value = hv_In.GetTypedValue();
			if (v_Value == null)
			{
				RaiseWarning_NoValidNumber(hv_In.GetValue());
				base.DoWork(pipe);
				return;
			}

			// The unboxing cast requires the typed input value to be a decimal.
			decimal currentValue = (decimal)v_Value;
			HeaterValue hv_Out = this.OutValues[pipe];

			switch (RoundBy)
			{
				case RoundByOptions.DecimalPlaces:
					m_DataTypeOUT = DataType.Decimal;
					// Commercial rounds midpoints away from zero; otherwise Math.Round rounds them
					// to even. Example with 2 decimals: 2.345 gives 2.35 commercially and 2.34
					// otherwise.
					if (Commercial)
						hv_Out.Value = Math.Round(currentValue, Decimals, MidpointRounding.AwayFromZero);
					else
						hv_Out.Value = Math.Round(currentValue, Decimals);
					break;
				case RoundByOptions.CutDecimalPlaces:
					m_DataTypeOUT = DataType.Integer;
					// Floor moves toward negative infinity, so 2.7 gives 2 and -2.7 gives -3;
					// Decimals is not used.
					hv_Out.Value = Math.Floor(currentValue);
					break;
				case RoundByOptions.NextHigherInteger:
					m_DataTypeOUT = DataType.Integer;
					// Example: 2.1 gives 3, and -2.1 gives -2.
					hv_Out.Value = Math.Ceiling(currentValue);
					break;
				case RoundByOptions.UserDefinedRules:
					m_DataTypeOUT = DataType.Integer;
					// Convert.ToInt64 rounds to the nearest whole number with ties to even, so 2.5
					// becomes 2 and 3.5 becomes 4 before the rules are applied.
					hv_Out.Value = RoundUsingUserRules(Convert.ToInt64(currentValue));
					break;
			}

			base.DoWork(pipe);
		}

		// Round using defined rules
		private long RoundUsingUserRules(long number)
		{
			long newNumber = number;
			bool IsRuleFound = false;

			// Rules are tried in list order, and the first match wins.
			foreach (string r in Rules)
			{
				// A rule skips its first three characters, then holds the lower bound, two spaces,
				// a dash, two spaces, the upper bound, " = " and the replacement; text after the
				// prefix of "100  -  199 = 150" gives 100, 199 and 150. Missing separators or
				// non-numeric parts make Substring or Convert.ToInt64 throw.
				int MinusIndex = r.IndexOf("  -  ");
				string strLower = r.Substring(3, MinusIndex - 3);
				string tempString = r.Substring(MinusIndex + 5);
				int EqualIndex = tempString.IndexOf(" = ");
				string strHigher = tempString.Substring(0, EqualIndex);
				string strNew = tempString.Substring(EqualIndex + 3);
				long iLower = Convert.ToInt64(strLower);
				long iHigher = Convert.ToInt64(strHigher);
				long iNew = Convert.ToInt64(strNew);

				if (CompareOnlyLastDigits <= 0)
				{
					// Bounds are inclusive, and a match replaces the whole number with the rule's
					// value.
					if (number >= iLower && number <= iHigher)
					{
						IsRuleFound = true;
						newNumber = iNew;
						break;
					}
				}
				else
				{
					// Only the last CompareOnlyLastDigits digits are matched, and a shorter number
					// is matched whole. Example with 3: 12345 is matched as 345.
					string s = number.ToString("0");
					string Right;
					if (s.Length < CompareOnlyLastDigits)
						Right = s;
					else
						Right = s.Substring(s.Length - CompareOnlyLastDigits);
					long l = Convert.ToInt64(Right);

					if (l >= iLower && l <= iHigher)
					{
						IsRuleFound = true;
						// s_Middle holds the leading digits the rule leaves alone: "12" for 12345
						// with 3 digits, and empty for a number with no more digits than that.
						string s_Middle = s.Length > CompareOnlyLastDigits ? s.Substring(0, s.Length - CompareOnlyLastDigits) : string.Empty;

						// A short replacement is left-padded to the digit count and appended: with
						// 3 digits, rule value 500 turns 12345 into 12500, and 99 becomes 099,
						// giving 12099.
						if (strNew.Length <= CompareOnlyLastDigits) // Example 500
						{
							while (strNew.Length < CompareOnlyLastDigits)
								strNew = "0" + strNew;

							s_Middle += strNew;
							newNumber = Convert.ToInt64(s_Middle);
						}
						else
						{
							// Example 100233
							string s_DynamicPart = strNew.Substring(strNew.Length - CompareOnlyLastDigits);
							// A longer replacement keeps its last digits as the new tail and adds
							// its leading part above them: with 3 digits, 1500 turns 12345 into
							// 12500 plus 1000, which is 13500.
							long lDynamicNumber = Convert.ToInt64(strNew.Substring(0, strNew.Length - s_DynamicPart.Length));
							s_Middle += s_DynamicPart;
							newNumber = Convert.ToInt64(s_Middle);

							// Multiplies the leading part by 10 once per tail digit, which shifts
							// it above the tail.
							for (int i = 0; i < s_DynamicPart.Length; i++)
								lDynamicNumber = lDynamicNumber * 10;

							newNumber = newNumber + lDynamicNumber;
						}

						break;
					}
				}
			}

			// With no matching rule, the number is returned unchanged after a warning naming it.
			if (!IsRuleFound)
				RaiseFHMessageWarning(string.Format(RM.GetString("HRound_1000"), number.ToString("0")));

			return newNumber;
		}

		/// <summary>
		/// CompareOnlyLastDigits
		/// </summary>
		public int CompareOnlyLastDigits
		{
			get { return m_CompareOnlyLastDigits; }
			set { m_CompareOnlyLastDigits = value; }
		}

		/// <summary>
		/// List of rules
		/// </summary>
		public List<string> Rules
		{
			// Returns the live list, so callers edit the rules in place.
			get { return m_UserRules; }
		}

		/// <summary>
		/// ShowProperties
		/// </summary>
		/// <returns></returns>
		public override DialogResult ShowProperties()
		{
			frmRound frm = new frmRound();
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
				XmlNode childNode = CurrentNode.SelectSingleNode("Decimals");
				Decimals = GetNodeValueInteger(childNode, Decimals);

				childNode = CurrentNode.SelectSingleNode("Commercial");
				Commercial = GetNodeValueBoolean(childNode, Commercial);

				childNode = CurrentNode.SelectSingleNode("RoundBy");
				RoundBy = (RoundByOptions)GetNodeValueEnum(childNode, typeof(RoundByOptions), (int)RoundBy);

				// Rules and the digit count are only loaded in user-rule mode; the list is cleared
				// first so that a reload does not append duplicates.
				if (RoundBy == RoundByOptions.UserDefinedRules)
				{
					Rules.Clear();
					XmlNode r_Node = CurrentNode.SelectSingleNode("Rules");
					if (r_Node != null)
					{
						CompareOnlyLastDigits = GetNodeAttributeInteger(r_Node, "CompareOnlyLastDigits", CompareOnlyLastDigits);
						XmlNodeList rules = r_Node.SelectNodes("Rule");
						if (rules != null)
						{
							foreach (XmlNode n in rules)
							{
								Rules.Add(GetNodeValueString(n));
							}
						}
					}
				}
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
				XmlNode n = CreateNode("Decimals", Decimals);
				CurrentNode.AppendChild(n);

				n = CreateNode("Commercial", Commercial);
				CurrentNode.AppendChild(n);

				// RoundBy is written by name, which GetNodeValueEnum reads back.
				n = CreateNode("RoundBy", RoundBy.ToString());
				CurrentNode.AppendChild(n);

				if (RoundBy == RoundByOptions.UserDefinedRules)
				{
					XmlNode r_Node = CreateNode("Rules");
					// The attribute is left out at 0 or below, so a later load keeps the current
					// CompareOnlyLastDigits.
					if (CompareOnlyLastDigits > 0)
						SetNodeAttribute(r_Node, "CompareOnlyLastDigits", CompareOnlyLastDigits);

					foreach (string line in Rules)
					{
						n = CreateNode("Rule", line);
						r_Node.AppendChild(n);
					}
					CurrentNode.AppendChild(r_Node);
				}
			}
		}
	}
}
