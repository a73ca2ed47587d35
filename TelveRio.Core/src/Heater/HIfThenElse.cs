/*
 * Evaluates a chain of comparisons against the first input of a flow step and emits either the
 * boolean result or one of two further inputs. DoWork first settles the input's data type, then
 * walks the stored "operator;compare" entries. For each entry it writes the operator into the
 * shared Condition property, parses the compare text through a lazily built temp field, and either
 * runs a marker test or calls a typed Test helper, which reads Condition back. Negation and output
 * selection follow. SaveXML and LoadXML persist the same settings, and ToolTipText and the
 * properties dialog present them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Resources;
using System.Xml;
using TelveRio.Core.Adapter;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Conditions returns the live list that LoadXML fills in place, while Condition is scratch
	/// state that DoWork rewrites for each entry before any Test helper runs.
	/// </summary>
	public class HIfThenElse : BaseControlHeater
	{

		#region Constructors

		public HIfThenElse()
		{
			m_DisplayName = "IfThenElse";
			m_Image = LoadBitmapResource("IfThenElse.bmp");
		}

		#endregion Constructors

		#region Methods
		
		/// <summary>
		/// Verarbeitung: if - then - else
		/// </summary>
		/// <remarks>
		/// Punkt[0]: Wert der zu behandelt werden soll.
		/// Punkt[1]: Optional - Wert der bei TRUE von Punkt[0] uebergeben wird. Ist dieser Punkt nicht verbunden, wird ein boolean uebergeben.
		/// Punkt[2]: Optional - Wert der bei FALSE von Punkt[0] uebergeben wird. Mit Punkt[1] (wenn verbunden) ist es ein IF - ELSE, sonst ein IIF
		/// Parameter: Der zu testende Wert von Punkt[0]
		/// Parameter: Der Vergleichswert oder die Werte (je nach Chaining)
		/// Parameter: Die Verkettung (AND oder OR)
		/// </remarks>
		public override void DoWork(Pipe pipe)
		{
			// Without a first input nothing can be tested, so a warning is raised, base.DoWork
			// still runs, and the output value is left untouched.
			if (InValues.Count < 1)
			{
				RaiseFHMessageWarning(RM.GetString("HIfThenElse_1002"));
				// Der 1. Eingabewert muss vorhanden sein.
				base.DoWork(pipe);
				return;
			}

			// More than three inputs only produces a warning; inputs past the third are never
			// read.
			if (InValues.Count > 3)
			{
				RaiseFHMessageWarning(RM.GetString("HIfThenElse_1003"));
			}

			HeaterValue inValue = InValues[0];
			// With ChangeDataType the configured type overrides the input's own. Otherwise a
			// row-valued input supplies its type, which is also stored in m_DataTypeIN so the
			// DataType property reports it. A null value is treated as String.
			if (ChangeDataType)
				inValue.DataType = m_DataTypeIN;
			else
			{
				if (inValue.Value != null)
				{
					Type typeValue = inValue.Value.GetType();
					if (typeValue == typeof(RowValue) || typeValue == typeof(HeaterValue))
					{
						RowValue rowValue = (RowValue)inValue.Value;
						inValue.DataType = m_DataTypeIN = rowValue.DataType;
					}
				}
				else
				{
					inValue.DataType = DataType.String;
				}
			}
			
			HeaterValue valueTrue = null;
			if (InValues.Count >= 2)
			{
				valueTrue = InValues[1];
			}

			HeaterValue valueFalse = null;
			if (InValues.Count >= 3)
			{
				valueFalse = InValues[2];
			}

			// Setting the temp field's type first makes each compare text below parse into the
			// input's type; for example, with Integer the text "5" becomes the long 5 for
			// TestInteger.
			TempField.DataType = inValue.DataType;
			bool blnResult = false;
			// Conditions are evaluated in list order and blnResult is reset for each of them; with
			// AND the loop stops at the first false, with OR at the first true. If the list is
			// empty the result stays false (before negation).
			foreach (string strCond in Conditions)
			{
				blnResult = false;
				// Entries have the form operator;compare, as LoadXML builds them. Splitting at the
				// first ';' lets the compare text hold more semicolons, so "=;a;b" gives operator
				// "=" and compare "a;b". The operator goes into Condition because the Test helpers
				// read it from there.
				int lngPos = strCond.IndexOf(';');
				Condition = strCond.Substring(0, lngPos);
				string strCompare = strCond.Substring(lngPos + 1);
				// Marker matching and parsing both use the text returned by ReplaceParameter, not
				// the stored text.
				strCompare = ReplaceParameter(strCompare);

				object typedValueCompare = null;

				bool blnNull = false;
				bool blnEmpty = false;
				bool blnNumber = false;
				bool blnDateTime = false;
				// The four bracketed markers select existence tests instead of a value comparison;
				// any other text is compared as a typed value.
				switch (strCompare)
				{
					case "[-NULL-]":       blnNull = true; break;
					case "[-EMPTY-]":      blnEmpty = true; break;
					case "[-NUMBER-]":     blnNumber = true; break;
					case "[-DATETIME-]":   blnDateTime = true; break;
					default: break;
				}
				// NULL and EMPTY markers need no typed compare value, so parsing is skipped for
				// them and typedValueCompare stays null.
				if (blnNull == false && blnEmpty == false)
				{
					RowValue rowValue = new RowValue(strCompare, TempField);
					typedValueCompare = rowValue.GetTypedValue();
                }
			    var typedValueIn = inValue.GetTypedValue();

				// A compare value that does not parse for the current data type gives a warning,
				// and the comparison branch below then leaves blnResult false.
				if (blnNull == false && blnEmpty == false && typedValueCompare == null)
				{
					string strWarn = string.Format(RM.GetString("HIfThenElse_1000"), strCompare, TempField.DataType.ToString());
					RaiseFHMessageWarning(strWarn);
				}
				// Likewise, a non-null input that cannot be typed, such as "abc" under Integer,
				// warns; a null input stays silent here.
				if (blnNull == false && blnEmpty == false && typedValueIn == null && inValue.GetValue() != null)
				{
					string strWarn = string.Format(RM.GetString("HIfThenElse_1001"), inValue.GetValue().ToString(), TempField.DataType.ToString());
					RaiseFHMessageWarning(strWarn);
				}

				// [-NULL-] looks at the raw value: "=" holds for null or DBNull, "!=" for anything
				// else, and any other operator warns and leaves false.
				if (blnNull)
				{
					object objValue = inValue.GetValue();
					switch (Condition)
					{
						case "=":
							if (objValue == null || objValue == DBNull.Value)
							{
								blnResult = true;
							}
							break;
						case "!=":
							if (objValue != null && objValue != DBNull.Value)
							{
								blnResult = true;
							}
							break;
						default:
							RaiseFHMessageWarning(string.Format(RM.GetString("HIfThenElse_1008"), this.Condition));
							break;
					}
				}
				else if (blnEmpty)
				{
					// [-EMPTY-] trims the string form, so null, "" and "   " all count as empty
					// under "=".
					string strCheck = (string)inValue.GetString();
					if (strCheck == null)
					{
						strCheck = string.Empty;
					}
					else
					{
						strCheck = strCheck.Trim();
					}
					switch (Condition)
					{
						case "=":
							if (strCheck.Length == 0)
							{
								blnResult = true;
							}
							break;
						case "!=":
							if (strCheck.Length != 0)
							{
								blnResult = true;
							}
							break;
						default:
							RaiseFHMessageWarning(string.Format(RM.GetString("HIfThenElse_1009"), this.Condition));
							break;
					}
				}
				else if (blnNumber)
				{
					// [-NUMBER-] tests convertibility: "=" is true when the input yields a
					// decimal, "!=" when it yields null. [-DATETIME-] below does the same with
					// DateTime.
					decimal? decimalValue = (decimal?)inValue.GetDecimal();
					switch (Condition)
					{
						case "=":
							if (decimalValue != null)
							{
								blnResult = true;
							}
							break;
						case "!=":
							if (decimalValue == null)
							{
								blnResult = true;
							}
							break;
						default:
							RaiseFHMessageWarning(string.Format(RM.GetString("HIfThenElse_1010"), this.Condition));
							break;
					}
				}
				else if (blnDateTime)
				{
					DateTime? dateTimeValue = (DateTime?)inValue.GetDateTime();
					switch (Condition)
					{
						case "=":
							if (dateTimeValue != null)
							{
								blnResult = true;
							}
							break;
						case "!=":
							if (dateTimeValue == null)
							{
								blnResult = true;
							}
							break;
						default:
							RaiseFHMessageWarning(string.Format(RM.GetString("HIfThenElse_1011"), this.Condition));
							break;
					}
				}
				else
				{
					// Typed comparisons switch on the input's type. Decimal, Currency and Double
					// share TestDecimal, Date and Time share TestDateTime, and any other type
					// leaves false. A null on either side also leaves false.
					switch (inValue.DataType)
					{
						case DataType.String:
							if (typedValueIn != null && typedValueCompare != null)
								blnResult = TestString((string)typedValueIn, (string)typedValueCompare);
							break;
						case DataType.Integer:
							if (typedValueIn != null && typedValueCompare != null)
								blnResult = TestInteger((long)typedValueIn, (long)typedValueCompare);
							break;
						case DataType.Decimal:
						case DataType.Currency:
						case DataType.Double:
							if (typedValueIn != null && typedValueCompare != null)
								blnResult = TestDecimal((decimal)typedValueIn, (decimal)typedValueCompare);
							break;
						case DataType.Boolean:
							if (typedValueIn != null && typedValueCompare != null)
								blnResult = TestBoolean((bool)typedValueIn, (bool)typedValueCompare);
							break;
						case DataType.Date:
						case DataType.Time:
						case DataType.DateTime:
							if (typedValueIn != null && typedValueCompare != null)
								blnResult = TestDateTime((DateTime)typedValueIn, (DateTime)typedValueCompare);
							break;
						default:
							break;
					}
				}
				// blnResult holds only this condition's result. Stopping on the first false (AND) or first
				// true (OR) is what makes the final value the AND or OR of the chain.
				if (Chaining == "AND" && blnResult == false)
				{
					break;
				}
				if (Chaining == "OR" && blnResult == true)
				{
					break;
				}
			}

			// Negation applies to the whole chain's result, so an empty Conditions list with
			// NegateResult set yields true.
			if (NegateResult)
			{
				blnResult = !blnResult;
			}

			// The output slot is chosen by the pipe passed in.
			HeaterValue outValue = OutValues[pipe];
			// With no second input the boolean itself is emitted and the output type is fixed to
			// Boolean.
			if (valueTrue == null)
			{
				outValue.Value = blnResult;
				outValue.DataType = (DataType)DataType.Boolean;
				m_DataTypeOUT = DataType.Boolean;
			}
			else if (blnResult)
			{
				// The connected input object itself is stored, not its inner value; its data type
				// is picked up below.
				outValue.Value = valueTrue;
			}
			else
			{
				// A false result with no third input assigns nothing, so outValue.Value keeps
				// whatever it held before this call.
				if (valueFalse != null)
				{
					outValue.Value = valueFalse;
				}
			}

			// The output type follows the runtime type of the stored value and is remembered in
			// m_DataTypeOUT. For example, a string sets String and a double maps to Decimal. An
			// unlisted type reuses whatever m_DataTypeOUT last held.
			if (outValue.Value != null)
			{
				Type outType = outValue.Value.GetType();
				if (outType == typeof(RowValue) || outType == typeof(HeaterValue))
				{
					RowValue rowValue = (RowValue)outValue.Value;
					outValue.DataType = m_DataTypeOUT = rowValue.DataType;
				}
				else if (outType == typeof(string))
				{
					m_DataTypeOUT = DataType.String;
					outValue.DataType = m_DataTypeOUT;
				}
				else if (outType == typeof(Int64))
				{
					m_DataTypeOUT = DataType.Integer;
					outValue.DataType = m_DataTypeOUT;
				}
				else if (outType == typeof(bool))
				{
					m_DataTypeOUT = DataType.Boolean;
					outValue.DataType = m_DataTypeOUT;
				}
				else if (outType == typeof(decimal) || outType == typeof(double))
				{
					m_DataTypeOUT = DataType.Decimal;
					outValue.DataType = m_DataTypeOUT;
				}
				else if (outType == typeof(DateTime))
				{
					m_DataTypeOUT = DataType.DateTime;
					outValue.DataType = m_DataTypeOUT;
				}
				else
				{
					outValue.DataType = m_DataTypeOUT;
				}
			}
			// base.DoWork runs only after the output value and type are settled.
			base.DoWork(pipe);
		}

		/// <summary>
		/// XML-Knoten schreiben.
		/// </summary>
		public override void SaveXML(XmlNode node)
		{
			// The settings are appended under CurrentNode after base.SaveXML has run, and only
			// when CurrentNode is set.
			base.SaveXML(node);
			if (this.CurrentNode != null)
			{
				XmlNode childNode = null;
				childNode = CreateNode("Chaining", this.Chaining);
				this.CurrentNode.AppendChild(childNode);
				// Each entry becomes one Chain node with Condition and Compare children. The
				// compare text is wrapped in brackets, so "[-NULL-]" is written as "[[-NULL-]]"
				// and " a " as "[ a ]"; LoadXML strips exactly one pair again.
				foreach (string condList in Conditions)
				{
					int lngPos = condList.IndexOf(';');
					string condition = condList.Substring(0, lngPos);
					string compare = condList.Substring(lngPos + 1);
					XmlNode chainNode = CreateNode("Chain");
					this.CurrentNode.AppendChild(chainNode);
					childNode = CreateNode("Condition", condition);
					chainNode.AppendChild(childNode);
					childNode = CreateNode("Compare", "[" + compare + "]");
					chainNode.AppendChild(childNode);
				}
				childNode = CreateNode("ChangeDataType", this.ChangeDataType);
				this.CurrentNode.AppendChild(childNode);
				childNode = CreateNode("IgnoreCase", this.IgnoreCase);
				this.CurrentNode.AppendChild(childNode);
				childNode = CreateNode("IgnoreWhitespace", this.IgnoreWhitespace);
				this.CurrentNode.AppendChild(childNode);
				childNode = CreateNode("NegateResult", this.NegateResult);
				this.CurrentNode.AppendChild(childNode);
			}
		}

		/// <summary>
		/// XML-Knoten laden.
		/// </summary>
		public override void LoadXML(XmlNode node)
		{
			base.LoadXML(node);
			if (this.CurrentNode != null)
			{
				XmlNode childNode = null;
				childNode = CurrentNode.SelectSingleNode("Chaining");
				// A missing Chaining node falls back to "AND"; the setter upper-cases the value
				// and rejects anything but AND or OR.
				this.Chaining = GetNodeValue(childNode, "AND");
				XmlNodeList chainList = CurrentNode.SelectNodes("Chain");
				// Loaded chains are appended to Conditions without clearing it first. A missing
				// Condition defaults to "=", and a missing Compare to the empty string.
				foreach (XmlNode chainNode in chainList)
				{
					childNode = chainNode.SelectSingleNode("Condition");
					string condition = GetNodeValue(childNode, "=");
					string compare = string.Empty;
					childNode = chainNode.SelectSingleNode("Compare");
					if (childNode != null)
					{
						string strText = GetNodeValue(childNode, "");
						// Exactly one surrounding bracket pair is removed, so "[[-NULL-]]" loads
						// as "[-NULL-]". Text shorter than two characters, or not wrapped on both
						// sides, is taken verbatim.
						if (strText.Length >= 2)
						{
							if (strText[0] == '[' && strText[strText.Length - 1] == ']')
							{
								compare = strText.Substring(1, strText.Length - 2);
							}
							else
							{
								compare = strText;
							}
						}
						else
						{
							compare = strText;
						}
					}
					Conditions.Add(condition + ";" + compare);
				}

				childNode = CurrentNode.SelectSingleNode("ChangeDataType");
				// Each boolean flag keeps its current value when its node is missing.
				this.ChangeDataType = GetNodeValueBoolean(childNode, this.ChangeDataType);
				childNode = CurrentNode.SelectSingleNode("IgnoreCase");
				this.IgnoreCase = GetNodeValueBoolean(childNode, this.IgnoreCase);
				childNode = CurrentNode.SelectSingleNode("IgnoreWhitespace");
				this.IgnoreWhitespace = GetNodeValueBoolean(childNode, this.IgnoreWhitespace);
				childNode = CurrentNode.SelectSingleNode("NegateResult");
				this.NegateResult = GetNodeValueBoolean(childNode, this.NegateResult);
			}
		}

		/// <summary>
		/// Einstellungen fuer den Heater.
		/// </summary>
		public override DialogResult ShowProperties()
		{
			// Opens the settings dialog modally with this heater attached and returns the dialog's
			// result.
			frmIfThenElse dlg = new frmIfThenElse();
			dlg.Heater = this;
			dlg.Location = dlg.PointToScreen(Control.MousePosition);
			return dlg.ShowDialog();
		}

		#endregion Methods

		#region Properties

		/// <summary>
		/// Hilfedatei.
		/// </summary>
		public override int HelpFile
		{
			get { return 1073; }
		}

		/// <summary>
		/// Reset-Funktion des Heaters.
		/// </summary>
		public override void Reset(bool InitNewRun, bool RowFiltered)
		{
			base.Reset(InitNewRun, RowFiltered);
			// A new run drops the cached temp field and adapter, so TempAdapter is rebuilt and
			// copies the write adapter's DataTypeFormat again.
			if (InitNewRun)
			{
				this.m_objTempField = null;
				this.m_objTextFieldAdepter = null;
			}
		}

		/// <summary>
		/// Tooltiptext
		/// </summary>
		public override string ToolTipText
		{
			get
			{
				// Lists the conditions, preceded by Notes and a divider line when Notes is
				// non-empty; with no conditions the base text is used.
				if (Conditions != null && Conditions.Count > 0)
				{
					string strText = string.Empty;
					if (Notes.Length > 0)
					{
						strText = Notes + "\n------------------------------\n";
					}
					foreach (string condList in Conditions)
					{
						int lngPos = condList.IndexOf(';');
						string condition = condList.Substring(0, lngPos);
						string compare = condList.Substring(lngPos + 1);
						// The chaining word is inserted before a condition whenever text already
						// exists, so with Notes set it also precedes the first. Without notes, AND
						// with entries "=;A" and ">;5" gives "  = A\n*AND*\n  > 5".
						if (strText.Length > 0)
						{
							strText += "\n*" + Chaining + "*\n";
						}
						strText += "  " + condition + " " + compare;
					}
					return strText;
				}
				return base.ToolTipText;
			}
		}
		
		/// <summary>
		/// Chaining-Condition disjunctive (OR) oder conjunctive (AND)?
		/// </summary>
		public string Chaining
		{
			get { return m_Verk; }
			set
			{
				// The value is upper-cased before checking, so "or" is stored as "OR"; anything
				// else warns and keeps the previous value.
				string strValue = value.ToUpper();
				if (strValue != "AND" && strValue != "OR")
				{
					this.RaiseFHMessageWarning("nur AND bzw. OR erlaubt!");
					return;
				}
				m_Verk = strValue;
			}
		}

		/// <summary>
		/// Gross- und Kleinschreibung egal oder nicht?
		/// </summary>
		public bool IgnoreCase
		{
			get { return m_blnIgnoreCase; }
			set { m_blnIgnoreCase = value; }
		}

		/// <summary>
		/// Whitespaced links und rechts entfernen?
		/// </summary>
		public bool IgnoreWhitespace
		{
			get { return m_blnIgnoreWhitespace; }
			set { m_blnIgnoreWhitespace = value; }
		}

		/// <summary>
		/// Resultat negieren?
		/// </summary>
		public bool NegateResult
		{
			get { return m_Negieren; }
			set { m_Negieren = value; }
		}

		/// <summary>
		/// Liste der Bedingungen.
		/// </summary>
		public List<string> Conditions
		{
			get { return m_Cond; }
		}

		/// <summary>
		/// Vergleichsoperator.
		/// </summary>
		public string Condition
		{
			get { return m_Operator; }
			set { m_Operator = value; }
		}

		/// <summary>
		/// Value ueber command.DataType changen?
		/// </summary>
		public bool ChangeDataType
		{
			get { return m_blnChangeDataType; }
			set { m_blnChangeDataType = value; }
		}

		/// <summary>
		/// Der Datentyp fuer den DropDown.
		/// </summary>
		public DataType DataType
		{
			get { return m_DataTypeIN; }
			set { m_DataTypeIN = value; }
		}

		#endregion Properties

		#region Functions

		/// <summary>
		/// Gibt die Temp-Adapter (Singleton) Instanz zurueck
		/// </summary>
		private TextFileAdapter TempAdapter
		{
			get
			{
				// Created on first use and cached until Reset starts a new run. Its DataTypeFormat
				// comes from the flow's write definition adapter, so FlowObject must be set by
				// then.
				if (m_objTextFieldAdepter == null)
				{
					m_objTextFieldAdepter = new TextFileAdapter();
					m_objTextFieldAdepter.DataTypeFormat = this.FlowObject.DefinitionWrite.Adapter.DataTypeFormat;
				}
				return m_objTextFieldAdepter;
			}
		}

		/// <summary>
		/// Gibt ein temp. Feld zurueck.
		/// </summary>
		private TextFileAdapterField TempField
		{
			get
			{
				// Also created lazily and added to TempAdapter.Fields, which builds the adapter if
				// needed. DoWork sets its DataType before each parse.
				if (m_objTempField == null)
				{
					m_objTempField = new TextFileAdapterField();
					m_objTempField.Name = "TempField";
					TempAdapter.Fields.Add(m_objTempField);
				}
				return m_objTempField;
			}
		}

		/// <summary>
		/// Testet den Wert auf die uebergebene Bedingung.
		/// </summary>
		/// <param name="strValue">Der Wert.</param>
		/// <param name="strCompar">Der Vergleichswert.</param>
		/// <returns>TRUE wenn die Bedingung erfuellt wird, ansonsten FALSE.</returns>
		private bool TestString(string strValue, string strCompar)
		{
            bool blnResult = false;

			// Comparison is ordinal, and case-insensitive when IgnoreCase is set; IgnoreWhitespace
			// trims both sides first. For example, "ABC " and "abc" are equal only with both flags
			// set.
			StringComparison comparison = StringComparison.Ordinal;
			if (this.IgnoreCase)
				comparison = StringComparison.OrdinalIgnoreCase;
			if (this.IgnoreWhitespace)
			{
				if (strValue != null)
				{
					strValue = strValue.Trim();
				}
				if (strCompar != null)
				{
					strCompar = strCompar.Trim();
				}
			}

			// "**" means contains, "!*" not contains, "=*" starts with and "*=" ends with. The
			// ordering operators compare ordinally, so "B" < "a" because 'B' has the lower code.
			switch (Condition)
			{
				case "**":
					if (strValue.IndexOf(strCompar, comparison) >= 0)
					{
						blnResult = true;
					}
					break;

				case "*=":
					blnResult = strValue.EndsWith(strCompar, comparison);
					break;

				case "=*":
					blnResult = strValue.StartsWith(strCompar, comparison);
					break;

				case "=":
					if (string.Compare(strValue, strCompar, comparison) == 0)
					{
						blnResult = true;
					}
					break;

				case "!=":
					if (string.Compare(strValue, strCompar, comparison) != 0)
					{
						blnResult = true;
					}
					break;

				case "!*":
					if (strValue.IndexOf(strCompar, comparison) < 0)
					{
						blnResult = true;
					}
					break;

				case "<":
					if (string.Compare(strValue, strCompar, comparison) < 0)
					{
						blnResult = true;
					}
					break;

				case ">":
					if (string.Compare(strValue, strCompar, comparison) > 0)
					{
						blnResult = true;
					}
					break;

				case ">=":
					if (string.Compare(strValue, strCompar, comparison) >= 0)
					{
						blnResult = true;
					}
					break;

				case "<=":
					if (string.Compare(strValue, strCompar, comparison) <= 0)
					{
						blnResult = true;
					}
					break;

				default:
					RaiseFHMessageWarning(string.Format(RM.GetString("HIfThenElse_1004"), this.Condition));
					break;
			}
			return blnResult;
		}

		/// <summary>
		/// Testet den Wert auf die uebergebene Bedingung.
		/// </summary>
		/// <param name="lngValue">Der Wert.</param>
		/// <param name="lngCompar">Der Vergleichswert.</param>
		/// <returns>TRUE wenn die Bedingung erfuellt wird, ansonsten FALSE.</returns>
		private bool TestInteger(long lngValue, long lngCompar)
		{
            bool blnResult = false;

			// An operator outside this set, such as the string-only "**", warns and returns false;
			// TestDecimal and TestDateTime behave the same way.
			switch (Condition)
			{
				case "=":
					if (lngValue == lngCompar)
					{
						blnResult = true;
					}
					break;

				case "!=":
					if (lngValue != lngCompar)
					{
						blnResult = true;
					}
					break;

				case "<":
					if (lngValue < lngCompar)
					{
						blnResult = true;
					}
					break;

				case ">":
					if (lngValue > lngCompar)
					{
						blnResult = true;
					}
					break;

				case ">=":
					if (lngValue >= lngCompar)
					{
						blnResult = true;
					}
					break;

				case "<=":
					if (lngValue <= lngCompar)
					{
						blnResult = true;
					}
					break;

				default:
					RaiseFHMessageWarning(string.Format(RM.GetString("HIfThenElse_1005"), this.Condition));
					break;
			}
			return blnResult;
		}

		/// <summary>
		/// Testet den Wert auf die uebergebene Bedingung.
		/// </summary>
		/// <param name="decValue">Der Wert.</param>
		/// <param name="decCompar">Der Vergleichswert.</param>
		/// <returns>TRUE wenn die Bedingung erfuellt wird, ansonsten FALSE.</returns>
		private bool TestDecimal(decimal decValue, decimal decCompar)
		{
            bool blnResult = false;

			switch (Condition)
			{
				case "=":
					if (decValue == decCompar)
					{
						blnResult = true;
					}
					break;

				case "!=":
					if (decValue != decCompar)
					{
						blnResult = true;
					}
					break;

				case "<":
					if (decValue < decCompar)
					{
						blnResult = true;
					}
					break;

				case ">":
					if (decValue > decCompar)
					{
						blnResult = true;
					}
					break;

				case ">=":
					if (decValue >= decCompar)
					{
						blnResult = true;
					}
					break;

				case "<=":
					if (decValue <= decCompar)
					{
						blnResult = true;
					}
					break;

				default:
					RaiseFHMessageWarning(string.Format(RM.GetString("HIfThenElse_1005"), this.Condition));
					break;
			}
			return blnResult;
		}

		/// <summary>
		/// Testet den Wert auf die uebergebene Bedingung.
		/// </summary>
		/// <param name="dteValue">Der Wert.</param>
		/// <param name="dteCompar">Der Vergleichswert.</param>
		/// <returns>TRUE wenn die Bedingung erfuellt wird, ansonsten FALSE.</returns>
		private bool TestDateTime(DateTime dteValue, DateTime dteCompar)
		{
            bool blnResult = false;

			// Date, Time and DateTime inputs all compare here as full DateTime values.
			switch (Condition)
			{
				case "=":
					if (dteValue == dteCompar)
					{
						blnResult = true;
					}
					break;

				case "!=":
					if (dteValue != dteCompar)
					{
						blnResult = true;
					}
					break;

				case "<":
					if (dteValue < dteCompar)
					{
						blnResult = true;
					}
					break;

				case ">":
					if (dteValue > dteCompar)
					{
						blnResult = true;
					}
					break;

				case ">=":
					if (dteValue >= dteCompar)
					{
						blnResult = true;
					}
					break;

				case "<=":
					if (dteValue <= dteCompar)
					{
						blnResult = true;
					}
					break;

				default:
					RaiseFHMessageWarning(string.Format(RM.GetString("HIfThenElse_1006"), this.Condition));
					break;
			}
			return blnResult;
		}

		/// <summary>
		/// Testet den Wert auf die uebergebene Bedingung.
		/// </summary>
		/// <param name="bolValue">Der Wert.</param>
		/// <param name="bolCompar">Der Vergleichswert.</param>
		/// <returns>TRUE wenn die Bedingung erfuellt wird, ansonsten FALSE.</returns>
		private bool TestBoolean(bool bolValue, bool bolCompar)
		{
			bool blnResult = false;

			// For the ordering operators the booleans become 0 and 1 and TestInteger applies the
			// same Condition, so true > false becomes 1 > 0, which is true.
			switch (Condition)
			{
				case "=":
					if (bolValue == bolCompar)
					{
						blnResult = true;
					}
					break;

				case "!=":
					if (bolValue != bolCompar)
					{
						blnResult = true;
					}
					break;

				case "<":
					blnResult = TestInteger(Convert.ToInt64(bolValue), Convert.ToInt64(bolCompar));
					break;

				case ">":
					blnResult = TestInteger(Convert.ToInt64(bolValue), Convert.ToInt64(bolCompar));
					break;

				case ">=":
					blnResult = TestInteger(Convert.ToInt64(bolValue), Convert.ToInt64(bolCompar));
					break;

				case "<=":
					blnResult = TestInteger(Convert.ToInt64(bolValue), Convert.ToInt64(bolCompar));
					break;

				default:
					RaiseFHMessageWarning(string.Format(RM.GetString("HIfThenElse_1007"), this.Condition));
					break;
			}
			return blnResult;
		}

		#endregion Functions

		#region Fields

		/// <summary>
		/// m_Cond holds the "operator;compare" entries, m_Operator is the operator currently being
		/// evaluated, and m_Verk defaults to AND.
		/// </summary>
		private bool m_blnIgnoreCase = false;
		private bool m_blnIgnoreWhitespace = false;
		private bool m_Negieren = false;
		private string m_Verk = "AND";
		private List<string> m_Cond = new List<string>();
		private string m_Operator = string.Empty;
		private bool m_blnChangeDataType = false;
		/// <summary>
		/// These two caches are filled lazily and cleared by Reset on a new run.
		/// </summary>
		private TextFileAdapter m_objTextFieldAdepter = null;
		private TextFileAdapterField m_objTempField = null;

		#endregion Fields
	}
}
