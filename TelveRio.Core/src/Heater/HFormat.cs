/*
 * Turns one input value into a string laid out by type-specific format, optional fixed length,
 * alignment and fill character. DoWork hands the first input to GetFormattedStringValue, which
 * parses it as DataType and renders it back to a string with this heater's DataTypeFormat, then
 * pads and trims it to Length. A helper TextFileAdapter and TextFileAdapterField carry the format;
 * they are built lazily and dropped by Reset with InitNewRun, so they are rebuilt from the current
 * settings. GetSample sends a sample value down the same path, and SaveXML and LoadXML persist the
 * settings.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using TelveRio.Core.Adapter;

namespace TelveRio.Core.Heater
{
	public class HFormat : BaseStringHeater
	{
		public HFormat()
		{
			this.m_DisplayName	= "Format";
			this.m_Image 		= LoadBitmapResource("Format.bmp");
			this.m_MultiIN		= false;
		}

		#region Properties

		/// <summary>
		/// Built on first use by TempAdapter and TempField, which copy DataType and Format at that
		/// moment; Reset(true, ...) clears both so later setting changes take effect.
		/// </summary>
		private TextFileAdapter		m_Adapter			= null;
		private TextFileAdapterField m_Field			= null;

		protected DataType			m_DataType;
		protected DataTypeFormat	m_DataTypeFormat	= null;
		protected TextAlignment		m_TextAlignment;
		/// <summary>
		/// A single space by default; the TextFill setter turns null or empty back into a space, so
		/// padding always adds at least one character per step.
		/// </summary>
		protected string			m_TextFill			= " ";
		protected int				m_Length;
		/// <summary>
		/// Only GetSample uses this, as the Boolean sample value.
		/// </summary>
		private bool outBoolean							= false;

		public string Format
		{
			// Picks the format string that matches DataType from DataTypeFormat; String and any
			// type not listed give an empty string.
			get
			{
				string format = string.Empty;
				switch (this.DataType)
				{
					case DataType.Integer:
						format = this.DataTypeFormat.FormatStringInteger;
						break;
					case DataType.Decimal:
						format = this.DataTypeFormat.FormatStringDecimal;
						break;
					case DataType.Currency:
						format = this.DataTypeFormat.FormatStringCurrency;
						break;
					case DataType.Boolean:
						format = this.DataTypeFormat.FormatStringBool;
						break;
					case DataType.Date:
						format = this.DataTypeFormat.FormatStringDate;
						break;
					case DataType.Time:
						format = this.DataTypeFormat.FormatStringTime;
						break;
					case DataType.DateTime:
						format = this.DataTypeFormat.FormatStringDateTime;
						break;
				}
				return format;
			}
		}
		public DataType DataType
		{
			get{ return this.m_DataType;}
			set{ this.m_DataType = value;}
		}

		public DataTypeFormat DataTypeFormat
		{
			get
			{
				// On first access it takes the write adapter's DataTypeFormat through Clone, or a
				// new DataTypeFormat when there is no write adapter; the result is cached in
				// m_DataTypeFormat from then on.
				if (this.m_DataTypeFormat == null && this.FlowObject != null && this.FlowObject.DefinitionWrite != null && this.FlowObject.DefinitionWrite.Adapter != null)
				{
					this.m_DataTypeFormat =  this.FlowObject.DefinitionWrite.Adapter.DataTypeFormat.Clone();
				}
				else if (this.m_DataTypeFormat == null)
				{
					this.m_DataTypeFormat = new DataTypeFormat();
				}
				// Gives the format object this heater's XML when it has none.
				if (this.m_DataTypeFormat.XML == null)
				{
					this.m_DataTypeFormat.XML = this.XML;
				}
				return this.m_DataTypeFormat;
			}
			set{ this.m_DataTypeFormat	= value;}
		}

		public TextAlignment TextAlignment
		{
			get{ return this.m_TextAlignment;}
			set{ this.m_TextAlignment = value;}
		}

		public string TextFill
		{
			get{ return this.m_TextFill;}
			set
			{ 
				this.m_TextFill = value;
				if (this.m_TextFill == null || this.m_TextFill.Length == 0)
				{
					this.m_TextFill = " ";
				}
			}
		}

		public int Length
		{
			get{ return this.m_Length;}
			// Values outside 1..9999 become 0, and 0 means no padding or trimming; for example
			// 10000 is stored as 0.
			set
			{ 
				this.m_Length = value;
				if (this.m_Length <= 0 || this.m_Length > 9999)
				{
					this.m_Length = 0;
				}
			}
		}

		private TextFileAdapter TempAdapter
		{
			get
			{ 
				// Created once, with this heater's DataTypeFormat assigned before any field is
				// added.
				if (this.m_Adapter == null)
				{
					this.m_Adapter = new TextFileAdapter();
					this.m_Adapter.DataTypeFormat = this.DataTypeFormat;
				}
				return this.m_Adapter;
			}
		}
		private TextFileAdapterField TempField
		{
			get
			{ 
				// DataType and Format are read only here, at creation; adding the field to
				// TempAdapter.Fields also creates the adapter.
				if (this.m_Field == null)
				{
					this.m_Field = new TextFileAdapterField();
					this.m_Field.DataType = this.DataType;
					this.m_Field.Format = this.Format;
					m_Field.Name = "TempField";
					this.TempAdapter.Fields.Add(this.m_Field);
				}
				return this.m_Field;
			}
		}
		private string GetFormattedStringValue(object value)
		{
			object v;
			string outString		= null;
			v						= null;

			// Wraps the input with the helper field, so both conversions below use that field's
			// type and format.
			RowValue row = new RowValue(value, (TelveRio.Core.Field) this.TempField);

			// The input is first parsed with the write adapter's format and only then rendered
			// with this heater's format, e.g. a value read as 1234.45 can be written with a
			// different decimal format. Without a write adapter the helper field's format, this
			// heater's, parses it.
			bool hasWriteAdapter = this.FlowObject != null && this.FlowObject.DefinitionWrite != null && this.FlowObject.DefinitionWrite.Adapter != null;
			v   = row.GetTypedValue(this.DataType, hasWriteAdapter ? this.FlowObject.DefinitionWrite.Adapter.DataTypeFormat : null);
			// The parsed value replaces the raw one, so the second conversion renders a typed
			// value and not the input text.
			row.Value = v;
			v   = row.GetTypedValue(DataType.String, this.DataTypeFormat);

			// A null result means the conversion failed or there was no value; DoWork turns that
			// into a warning when the input was non-null.
			if (v != null)
			{
				outString				= v.ToString();

				// Trailing blanks are removed first, so padding on the left lines the visible text
				// up against the right edge.
				if (this.TextAlignment == TextAlignment.Right)
				{
					outString = outString.TrimEnd();
				}
				if (this.Length > 0)
				{
					#region Fill empty spaces
					// Each step adds one whole TextFill at the front (any alignment but Left) or
					// at the back (Left). A multi-character fill can overshoot: "42" with fill
					// "ab" and Length 5 runs three steps to "ababab42", and the trim below cuts it
					// to "bab42".
					for (int i=outString.Length; i<this.Length; i++)
					{
						if (this.TextAlignment != TextAlignment.Left)
						{
							outString = this.TextFill + outString;
						}
						else
						{
							outString = outString + this.TextFill;
						}
					}
					#endregion

					#region Trim
					// Non-Left alignments keep the rightmost Length characters, Left keeps the
					// leftmost; "1234567" with Length 4 becomes "4567" right-aligned and "1234"
					// left-aligned.
					if (outString.Length > this.Length)
					{
						if (this.TextAlignment != TextAlignment.Left)
						{
							outString = outString.Substring(outString.Length-this.Length, this.Length);
						}
						else
						{
							outString = outString.Substring(0, this.Length);
						}

					}
					#endregion
				}

				return outString;
			}
			return null;
		}
		#endregion

		#region DoWork
		public override void DoWork(Pipe pipe)
		{
			// With no input a warning is raised and the base work still runs, without setting an
			// output value.
			if (this.InValues.Count == 0)
			{
				this.RaiseFHMessageWarningNoInputParameter();
				base.DoWork(pipe);
				return;
			}

			object inValue	= this.InValues[0].GetValue();
			// The HeaterValue itself is passed, not inValue; inValue only feeds the warning text.
			string outValue = this.GetFormattedStringValue(this.InValues[0]);

			if (inValue != null && outValue == null)
			{
				string msg = RM.GetString("HFormat_1000");
				msg = string.Format(msg, inValue.ToString(), this.DataType.ToString());
				this.RaiseFHMessageWarning(msg);
			}

			// The output is set even when formatting gave null.
			this.OutValues[pipe].Value = outValue;
			base.DoWork(pipe);
		}
		#endregion

		public string GetSample(string defaultvalue)
		{
			// Resetting as a new run drops the cached helper field and adapter, so the sample uses
			// the current DataType and Format.
			this.Reset(true, false);
			object sample = null;

			// A non-empty defaultvalue wins over the type-specific samples below.
			if (defaultvalue != null && defaultvalue.Length > 0)
			{
				sample = defaultvalue;
			}
			else
			{
				switch (this.DataType)
				{
					case DataType.String:
						sample = "TestString";
						break;
					case DataType.Integer:
						sample = 1234;
						break;
					case DataType.Decimal:
					case DataType.Currency:
						sample = 1234.45;
						break;
					case DataType.Boolean:
						this.outBoolean = false;
						sample = this.outBoolean;
						break;
					case DataType.Date:
					case DataType.Time:
					case DataType.DateTime:
						sample = DateTime.Now;
						break;
				}
			}

			return this.GetFormattedStringValue(sample);
		}

		#region internal functions
		public override void Reset(bool InitNewRun, bool RowFiltered)
		{
			base.Reset(InitNewRun, RowFiltered);

			if (InitNewRun)
			{
				this.m_Field	= null;
				this.m_Adapter	= null;
			}
			
		}
		#endregion

		#region Save in XML
		public override void SaveXML(XmlNode node)
		{
			#region Version 4
			#region Heater
			// Returns early when the base class has no node to write into.
			base.SaveXML(node);
			if (this.CurrentNode == null)
			{
				return;
			}
			#endregion

			XmlNode RdWrNode = null;

			#region DataType
			// DataType is always written; alignment, fill and length only when Length is above 0,
			// since LoadXML's defaults cover the rest.
			RdWrNode = this.CreateNode("DataType", (int) this.m_DataType);
			this.CurrentNode.AppendChild(RdWrNode);
			#endregion

			#region Version 2.6
			if (this.m_Length > 0)
			{
				#region TextAlignment
				RdWrNode	= this.CreateNode("TextAlignment", (int) this.m_TextAlignment);
				this.CurrentNode.AppendChild(RdWrNode);
				#endregion

				#region TextFill
				RdWrNode	= this.CreateNode("TextFill", this.m_TextFill);
				this.CurrentNode.AppendChild(RdWrNode);
				#endregion

				#region Length
				RdWrNode	= this.CreateNode("Length", this.m_Length);
				this.CurrentNode.AppendChild(RdWrNode);
				#endregion
			}
			#endregion

			// Reading DataTypeFormat here may create it, so its settings are written even if it
			// was never opened.
			this.DataTypeFormat.SaveXML(this.CurrentNode);

			#endregion
		}
		#endregion

		#region Load from XML
		public override void LoadXML(XmlNode node)
		{
			#region Version 4
			#region Heater
			base.LoadXML(node);

			if (this.CurrentNode == null)
			{
				return;
			}
			#endregion

			// The format is loaded before DataType; the getter may first clone the write adapter's
			// format, and the loaded values are then applied to it.
			this.DataTypeFormat.LoadXML(this.CurrentNode);

			XmlNode RdWrNode = null;

			#region DataType
			RdWrNode = this.CurrentNode.SelectSingleNode("DataType");
			// Missing nodes fall back to String, Left, a space and 0, the same values SaveXML
			// omits when Length is 0.
			this.DataType = (DataType) this.GetNodeValueInteger(RdWrNode, Convert.ToInt32(DataType.String));
			#endregion

			#region Version 2.6
			#region TextAlignment
			RdWrNode		= this.CurrentNode.SelectSingleNode("TextAlignment");
			this.TextAlignment	= (TextAlignment) this.GetNodeValueInteger(RdWrNode, Convert.ToInt32(TextAlignment.Left));
			#endregion

			#region TextFill
			RdWrNode		= this.CurrentNode.SelectSingleNode("TextFill");
			this.TextFill		= this.GetNodeValue(RdWrNode, " ");
			#endregion

			#region Length
			RdWrNode		= this.CurrentNode.SelectSingleNode("Length");
			this.Length     = this.GetNodeValueInteger(RdWrNode, 0);
			#endregion
			#endregion
			#endregion
		}
		#endregion

		#region Show
		public override DialogResult ShowProperties()
		{
			// Opens the settings dialog bound to this heater, placed from the mouse position, and
			// returns its dialog result.
			frmFormat m_DialogHeater	= new frmFormat() { Heater = this };
            m_DialogHeater.Location = m_DialogHeater.PointToScreen(Control.MousePosition);
			return m_DialogHeater.ShowDialog();
		}
		#endregion

		public override int HelpFile
		{
			get { return 1077; }
		}

	}
}
