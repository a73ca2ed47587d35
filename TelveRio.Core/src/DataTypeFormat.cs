/*
 * Holds a culture plus format strings used to turn values of a declared data type into display
 * text, and to convert loosely typed input into bool, decimal, double, long or DateTime. LoadXML
 * reads a DataTypeFormat element into this state and SaveXML writes it back; Clone makes a copy by
 * going through SaveXML and then LoadXML. Several setters do more than store their value: the date
 * and time format setters also write into the culture's DateTimeFormat patterns. For that reason
 * the matching Short flag has to be set before its format string, which is the order LoadXML uses.
 * Format getters fill empty values lazily from resources or from culture defaults and cache the
 * result.
 */
namespace TelveRio.Core
{
	using System;
	using System.Globalization;

	/// <summary>
	/// Class for DataTypeFormat.
	/// </summary>
	public class DataTypeFormat : FH
	{
		private string formatStringBool = string.Empty;
		/// <summary>
		/// Every separator, pattern and currency change is written into this object, so it has to
		/// be a writable instance.
		/// </summary>
		private CultureInfo cultureInfo = null;
		/// <summary>
		/// Null means "derive from FormatStringBool on the next read". Once derived, the value
		/// stays cached until a setter assigns null again.
		/// </summary>
		private string formatStringBoolTrue = null;
		private string formatStringBoolFalse = null;
		private string formatStringInteger = string.Empty;
		private string formatStringDecimal = string.Empty;
		private string formatStringCurrency = string.Empty;
		/// <summary>
		/// Decides whether FormatStringDate's setter writes the short or the long date pattern of
		/// the culture.
		/// </summary>
		private bool dateShort = true;
		private string formatStringDate = string.Empty;
		private bool timeShort = true;
		private string formatStringTime = string.Empty;
		private bool dateTimeShort = true;
		private string formatStringDateTime = string.Empty;

		/// <summary>
		/// Initializes a new instance of the <see cref="DataTypeFormat"/> class.
		/// </summary>
		public DataTypeFormat()
		{
			// Builds a new culture from the current culture's name instead of using
			// CultureInfo.CurrentCulture itself. The new instance can be changed by LoadXML
			// without affecting the thread's culture.
			cultureInfo = new CultureInfo(CultureInfo.CurrentCulture.Name);
		}

		/// <summary>
		/// Loads the XML.
		/// </summary>
		/// <param name="root">XmlNode</param>
		public override void LoadXML(System.Xml.XmlNode root)
		{
			System.Xml.XmlNode xn = root.SelectSingleNode("DataTypeFormat");
			if (xn == null)
			{
				// Without a DataTypeFormat child, every setting keeps its current value.
				return;
			}

			System.Xml.XmlNode xnn = null;
			xnn = xn.SelectSingleNode("Culture");
			if (xnn != null)
			{
				string text = GetNodeValue(xnn, "");
				if (text.Length > 0)
				{
					// Looks for an exact name match among all cultures. An unknown name leaves the
					// existing culture in place, and the separator and pattern settings below are
					// then applied to that culture.
					CultureInfo[] acultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
					foreach (CultureInfo culture in acultures)
					{
						if (culture.Name == text)
						{
							cultureInfo = culture;
							break;
						}
					}
				}
			}

			xnn = xn.SelectSingleNode("Boolean");
			if (xnn == null)
			{
				// Both "Boolean" and "Bool" are accepted; if both are present, "Boolean" wins.
				xnn = xn.SelectSingleNode("Bool");
			}
			if (xnn != null)
			{
				FormatStringBool = GetNodeValue(xnn, "");
				// The fallback reads FormatStringBoolTrue, which is derived from the
				// FormatStringBool value just set. A missing attribute therefore resolves to the
				// first text of the new bool format.
				FormatStringBoolTrue = GetNodeAttributeString(xnn, "OutputTrue", FormatStringBoolTrue);
				FormatStringBoolFalse = GetNodeAttributeString(xnn, "OutputFalse", FormatStringBoolFalse);
			}

			xnn = xn.SelectSingleNode("Date");
			if (xnn != null)
			{
				// DateShort must be set before FormatStringDate, because the setter uses it to
				// choose which culture pattern to overwrite.
				DateShort = GetNodeAttributeBoolean(xnn, "Short", true);
				FormatStringDate = GetNodeValue(xnn, "");
			}

			xnn = xn.SelectSingleNode("Time");
			if (xnn != null)
			{
				TimeShort = GetNodeAttributeBoolean(xnn, "Short", true);
				FormatStringTime = GetNodeValue(xnn, "");
			}

			xnn = xn.SelectSingleNode("DateTime");
			if (xnn != null)
			{
				DateTimeShort = GetNodeAttributeBoolean(xnn, "Short", true);
				FormatStringDateTime = GetNodeValue(xnn, "");
			}

			xnn = xn.SelectSingleNode("DateTimeSeparator");
			if (xnn != null)
			{
				CultureInfo.DateTimeFormat.DateSeparator = GetNodeAttribute(xnn, "Date", CultureInfo.DateTimeFormat.DateSeparator);
				CultureInfo.DateTimeFormat.TimeSeparator = GetNodeAttribute(xnn, "Time", CultureInfo.DateTimeFormat.TimeSeparator);
			}

			xnn = xn.SelectSingleNode("Decimal");
			if (xnn == null)
			{
				xnn = xn.SelectSingleNode("Double");
			}
			if (xnn != null)
			{
				CultureInfo.NumberFormat.NumberNegativePattern = GetNodeAttributeInteger(xnn, "NegativePattern", CultureInfo.NumberFormat.NumberNegativePattern);
				CultureInfo.NumberFormat.NumberDecimalDigits = GetNodeAttributeInteger(xnn, "DecimalDigits", CultureInfo.NumberFormat.NumberDecimalDigits);
				CultureInfo.NumberFormat.NumberDecimalSeparator = GetNodeAttribute(xnn, "DecimalSeparator", CultureInfo.NumberFormat.NumberDecimalSeparator);
				CultureInfo.NumberFormat.NumberGroupSeparator = GetNodeAttribute(xnn, "GroupSeparator", CultureInfo.NumberFormat.NumberGroupSeparator);
				// A node with no text gives "N". The same node also carries the number separators
				// and digits written into the culture.
				FormatStringDecimal = GetNodeValue(xnn, "N");
			}

			xnn = xn.SelectSingleNode("Currency");
			if (xnn != null)
			{
				CultureInfo.NumberFormat.CurrencyPositivePattern = GetNodeAttributeInteger(xnn, "PositivePattern", CultureInfo.NumberFormat.CurrencyPositivePattern);
				CultureInfo.NumberFormat.CurrencyNegativePattern = GetNodeAttributeInteger(xnn, "NegativePattern", CultureInfo.NumberFormat.CurrencyNegativePattern);
				CultureInfo.NumberFormat.CurrencyDecimalDigits = GetNodeAttributeInteger(xnn, "DecimalDigits", CultureInfo.NumberFormat.CurrencyDecimalDigits);
				CultureInfo.NumberFormat.CurrencyDecimalSeparator = GetNodeAttribute(xnn, "DecimalSeparator", CultureInfo.NumberFormat.CurrencyDecimalSeparator);
				CultureInfo.NumberFormat.CurrencyGroupSeparator = GetNodeAttribute(xnn, "GroupSeparator", CultureInfo.NumberFormat.CurrencyGroupSeparator);
				CultureInfo.NumberFormat.CurrencySymbol = GetNodeAttribute(xnn, "Symbol", CultureInfo.NumberFormat.CurrencySymbol);
				FormatStringCurrency = GetNodeValue(xnn, "C");
			}
		}

		/// <summary>
		/// Saves the XML.
		/// </summary>
		/// <param name="root">XmlNode</param>
		public override void SaveXML(System.Xml.XmlNode root)
		{
			System.Xml.XmlNode xnn;
			// Every element is always written, and the getters fill in defaults. A saved file
			// therefore holds resolved values such as "N" or the culture's short date pattern
			// rather than empty text.
			System.Xml.XmlNode xn = CreateNode("DataTypeFormat");

			xnn = null;
			xnn = CreateNode("Culture", CultureInfo.Name);
			xn.AppendChild(xnn);

			xnn = CreateNode("Boolean", FormatStringBool);
			SetNodeAttributeString(xnn, "OutputTrue", FormatStringBoolTrue);
			SetNodeAttributeString(xnn, "OutputFalse", FormatStringBoolFalse);
			xn.AppendChild(xnn);

			xnn = CreateNode("Date", FormatStringDate);
			SetNodeAttribute(xnn, "Short", DateShort);
			xn.AppendChild(xnn);

			xnn = CreateNode("Time", FormatStringTime);
			SetNodeAttribute(xnn, "Short", TimeShort);
			xn.AppendChild(xnn);

			xnn = CreateNode("DateTime", FormatStringDateTime);
			SetNodeAttribute(xnn, "Short", DateTimeShort);
			xn.AppendChild(xnn);

			xnn = CreateNode("DateTimeSeparator");
			SetNodeAttribute(xnn, "Date", CultureInfo.DateTimeFormat.DateSeparator);
			SetNodeAttribute(xnn, "Time", CultureInfo.DateTimeFormat.TimeSeparator);
			xn.AppendChild(xnn);

			// Written under the name "Decimal"; LoadXML also accepts "Double" when reading.
			xnn = CreateNode("Decimal", FormatStringDecimal);
			SetNodeAttribute(xnn, "NegativePattern", CultureInfo.NumberFormat.NumberNegativePattern);
			SetNodeAttribute(xnn, "DecimalDigits", CultureInfo.NumberFormat.NumberDecimalDigits);
			SetNodeAttribute(xnn, "DecimalSeparator", CultureInfo.NumberFormat.NumberDecimalSeparator);
			SetNodeAttribute(xnn, "GroupSeparator", CultureInfo.NumberFormat.NumberGroupSeparator);
			xn.AppendChild(xnn);

			xnn = CreateNode("Currency", FormatStringCurrency);
			SetNodeAttribute(xnn, "NegativePattern", CultureInfo.NumberFormat.CurrencyNegativePattern);
			SetNodeAttribute(xnn, "PositivePattern", CultureInfo.NumberFormat.CurrencyPositivePattern);
			SetNodeAttribute(xnn, "DecimalDigits", CultureInfo.NumberFormat.CurrencyDecimalDigits);
			SetNodeAttribute(xnn, "DecimalSeparator", CultureInfo.NumberFormat.CurrencyDecimalSeparator);
			SetNodeAttribute(xnn, "GroupSeparator", CultureInfo.NumberFormat.CurrencyGroupSeparator);
			SetNodeAttribute(xnn, "Symbol", CultureInfo.NumberFormat.CurrencySymbol);
			xn.AppendChild(xnn);

			root.AppendChild(xn);
		}

		/// <summary>
		/// Gets the number format info.
		/// </summary>
		/// <value>The number format info.</value>
		public NumberFormatInfo NumberFormatInfo
		{
			get
			{
				return CultureInfo.NumberFormat;
			}
		}

		/// <summary>
		/// Gets the date time format info.
		/// </summary>
		/// <value>The date time format info.</value>
		public DateTimeFormatInfo DateTimeFormatInfo
		{
			get
			{
				return CultureInfo.DateTimeFormat;
			}
		}

		/// <summary>
		/// Gets or sets the culture info.
		/// </summary>
		/// <value>The culture info.</value>
		public CultureInfo CultureInfo
		{
			get
			{
				return cultureInfo;
			}
			set
			{
				cultureInfo = value;
			}
		}

		/// <summary>
		/// Gets or sets the bool format.
		/// </summary>
		/// <value>The bool format.</value>
		public string FormatStringBool
		{
			get
			{
				if (formatStringBool.Length == 0)
				{
					// An empty value falls back to the resource text "DataTypeFormat_1000", and
					// that text is then cached here.
					formatStringBool = RM.GetString("DataTypeFormat_1000");
				}
				return formatStringBool;
			}
			set
			{
				formatStringBool = value;
			}
		}

		/// <summary>
		/// Gets or sets the Bool True String.
		/// </summary>
		/// <value>The format string bool true.</value>
		public string FormatStringBoolTrue
		{
			get
			{
				if (formatStringBoolTrue == null)
				{
					// The bool format is a list of groups separated by ';' or ','. Each group is a
					// true text and a false text separated by '/' or '\', and only the first group
					// is used here. Example: "Yes/No;Y/N" gives "Yes".
					string[] splitbool = FormatStringBool.Split(new char[] { ';', ',' });
					if (splitbool != null && splitbool.Length > 0)
					{
						string[] splitTF = splitbool[0].Split(new char[] { '/', '\\' });
						if (splitTF != null && splitTF.Length > 0)
						{
							formatStringBoolTrue = splitTF[0];
						}
					}
				}
				if (formatStringBoolTrue == null)
				{
					return true.ToString();
				}
				return formatStringBoolTrue;
			}
			set
			{
				formatStringBoolTrue = value;
			}
		}

		/// <summary>
		/// Gets or sets the Bool False String.
		/// </summary>
		/// <value>The format string bool false.</value>
		public string FormatStringBoolFalse
		{
			get
			{
				if (formatStringBoolFalse == null)
				{
					string[] splitbool = FormatStringBool.Split(new char[] { ';', ',' });
					if (splitbool != null && splitbool.Length > 0)
					{
						string[] splitTF = splitbool[0].Split(new char[] { '/', '\\' });
						if (splitTF != null && splitTF.Length > 0)
						{
							// A first group without a separator has no false text, so false
							// formats as an empty string. Example: "Yes/No" gives "No", while
							// "Yes" alone gives "".
							if (splitTF.Length == 1)
							{
								formatStringBoolFalse = string.Empty;
							}
							else
							{
								formatStringBoolFalse = splitTF[1];
							}
						}
					}
				}
				if (formatStringBoolFalse != null)
				{
					return formatStringBoolFalse;
				}
				return false.ToString();
			}
			set
			{
				formatStringBoolFalse = value;
			}
		}

		/// <summary>
		/// Gets or sets the integer format.
		/// </summary>
		/// <value>The format string integer.</value>
		public string FormatStringInteger
		{
			get
			{
				if (formatStringInteger.Length == 0)
				{
					formatStringInteger = "N";
				}
				return formatStringInteger;
			}
			set
			{
				formatStringInteger = value;
			}
		}

		/// <summary>
		/// Gets or sets the decimal format.
		/// </summary>
		/// <value>The format string decimal.</value>
		public string FormatStringDecimal
		{
			get
			{
				if (formatStringDecimal.Length == 0)
				{
					// An empty value becomes the standard numeric format "N", which uses the
					// culture's NumberDecimalDigits.
					formatStringDecimal = "N";
				}
				return formatStringDecimal;
			}
			set
			{
				formatStringDecimal = value;
			}
		}

		/// <summary>
		/// Gets or sets the currency format string.
		/// </summary>
		/// <value>The format string currency.</value>
		public string FormatStringCurrency
		{
			get
			{
				if (formatStringCurrency.Length == 0)
				{
					formatStringCurrency = "C";
				}
				return formatStringCurrency;
			}
			set
			{
				formatStringCurrency = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether [date format is short].
		/// </summary>
		/// <value><c>true</c> if [date format is short]; otherwise, <c>false</c>.</value>
		public bool DateShort
		{
			get
			{
				return dateShort;
			}
			set
			{
				dateShort = value;
			}
		}

		/// <summary>
		/// Gets or sets the date format.
		/// </summary>
		/// <value>The format string date.</value>
		public string FormatStringDate
		{
			get
			{
				if (formatStringDate.Length == 0)
				{
					// The default is always the culture's short date pattern, even when DateShort
					// is false.
					formatStringDate = CultureInfo.DateTimeFormat.ShortDatePattern;
				}
				return formatStringDate;
			}
			set
			{
				// An empty value only clears the stored text; the culture pattern is left
				// unchanged. A non-empty value replaces the short or long culture pattern,
				// depending on DateShort.
				if (value.Length > 0)
				{
					if (!DateShort)
					{
						CultureInfo.DateTimeFormat.LongDatePattern = value;
					}
					else
					{
						CultureInfo.DateTimeFormat.ShortDatePattern = value;
					}
				}
				formatStringDate = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether [time format is short].
		/// </summary>
		/// <value><c>true</c> if [time format is short]; otherwise, <c>false</c>.</value>
		public bool TimeShort
		{
			get
			{
				return timeShort;
			}
			set
			{
				timeShort = value;
			}
		}

		/// <summary>
		/// Gets or sets the time format.
		/// </summary>
		/// <value>The format string time.</value>
		public string FormatStringTime
		{
			get
			{
				if (formatStringTime.Length == 0)
				{
					formatStringTime = CultureInfo.DateTimeFormat.ShortTimePattern;
				}
				return formatStringTime;
			}
			set
			{
				if (value.Length > 0)
				{
					// Same as the date setter, except the TimeShort flag picks the short or long
					// time pattern.
					if (TimeShort)
					{
						CultureInfo.DateTimeFormat.ShortTimePattern = value;
					}
					else
					{
						CultureInfo.DateTimeFormat.LongTimePattern = value;
					}
				}
				formatStringTime = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether [date time format is short].
		/// </summary>
		/// <value><c>true</c> if [date time format is short]; otherwise, <c>false</c>.</value>
		public bool DateTimeShort
		{
			get
			{
				return dateTimeShort;
			}
			set
			{
				dateTimeShort = value;
			}
		}

		/// <summary>
		/// Gets or sets the date time format.
		/// </summary>
		/// <value>The format string time.</value>
		public string FormatStringDateTime
		{
			get
			{
				if (formatStringDateTime.Length == 0)
				{
					DateTimeFormatInfo dfi = CultureInfo.DateTimeFormat;
					// Joins the culture's short date and short time patterns with a space. For
					// en-US this gives "M/d/yyyy h:mm tt".
					formatStringDateTime = dfi.ShortDatePattern + " " + dfi.ShortTimePattern;
				}
				return formatStringDateTime;
			}
			set
			{
				formatStringDateTime = value;
			}
		}

		/// <summary>
		/// Resets the format.
		/// </summary>
		public void ResetFormat()
		{
			if (cultureInfo != null)
			{
				// A fresh culture with the same name discards all separator, pattern and currency
				// changes made to the old instance.
				cultureInfo = new CultureInfo(cultureInfo.Name);
			}
			// Setting empty strings makes each getter fill in its default again. The date and time
			// setters leave the culture untouched when given an empty value.
			FormatStringBool = string.Empty;
			FormatStringDate = string.Empty;
			FormatStringDateTime = string.Empty;
			FormatStringTime = string.Empty;
			FormatStringCurrency = string.Empty;
			FormatStringDecimal = string.Empty;
			FormatStringInteger = string.Empty;
		}

		/// <summary>
		/// Clone the current DataTypeFormat.
		/// </summary>
		/// <returns>DataTypeFormat</returns>
		public DataTypeFormat Clone()
		{
			System.Xml.XmlNode xn = CreateNode("root");
			// SaveXML writes into a temporary "root" node, and the new instance then rebuilds its
			// culture by name and reapplies every saved setting from that node.
			SaveXML(xn);

			DataTypeFormat dtf = new DataTypeFormat();
			dtf.XML = XML;
			dtf.LoadXML(xn);
			return dtf;
		}

		/// <summary>
		/// Gets the bool format.
		/// </summary>
		/// <param name="value">object</param>
		/// <param name="format">string</param>
		/// <returns>object</returns>
		public object GetBool(object value, string format)
		{
			if (value == null)
			{
				return null;
			}
			// An empty format falls back to FormatStringBool.
			if (format.Length == 0)
			{
				format = FormatStringBool;
			}
			Type typ = value.GetType();
			if (typ == typeof(bool))
			{
				return value;
			}
			else if (typ == typeof(int)
				|| typ == typeof(long)
				|| typ == typeof(double)
				|| typ == typeof(decimal)
				|| typ == typeof(short)
				|| typ == typeof(int)
				|| typ == typeof(long)
				|| typ == typeof(uint)
				|| typ == typeof(ushort)
				|| typ == typeof(uint)
				|| typ == typeof(ulong)
				|| typ == typeof(float)
				|| typ == typeof(float)
			)
			{
				// Convert.ToInt64 rounds before the zero test, so 0.4 and 0.5 give false while 0.6
				// gives true.
				if (Convert.ToInt64(value) == 0)
				{
					return false;
				}
				return true;
			}
			else if (typ == typeof(string))
			{
				string[] splitbool = format.Split(new char[] { ';', ',' });
				if (splitbool == null)
				{
					return null;
				}
				foreach (string bs in splitbool)
				{
					string[] splitTF = bs.Split(new char[] { '/', '\\' });
					if (splitTF != null && splitTF.Length > 0)
					{
						// The trimmed value is compared, ignoring case, with the true text of each
						// group. With "Yes/No;Y/N", "y" gives true. Any text that matches no true
						// text, including "No", gives false.
						string tf = value.ToString().Trim();
						string ts = splitTF[0].Trim();
						if (tf.ToUpper() == ts.ToUpper())
						{
							return true;
						}
					}
				}
				return false;
			}
			// Types outside the lists above, such as DateTime, give null.
			return null;
		}

		/// <summary>
		/// Gets the string format.
		/// </summary>
		/// <param name="value">object</param>
		/// <param name="datatype">DataType</param>
		/// <param name="format">string</param>
		/// <returns>object</returns>
		public object GetString(object value, DataType datatype, string format)
		{
			if (value == null)
			{
				return value;
			}
			Type typ = value.GetType();
			if (typ == typeof(string))
			{
				return value;
			}
			else if (typ == typeof(double)
				|| typ == typeof(float)
			|| typ == typeof(float))
			{
				if (datatype == DataType.Date ||
					datatype == DataType.Time ||
					datatype == DataType.DateTime)
				{
					// With a date type, a double is treated as an OLE Automation date, so 1.5
					// becomes noon on the day after that date system's day zero.
					DateTime dt = DateTime.FromOADate(Convert.ToDouble(value));
					return dt.ToString(format, CultureInfo.DateTimeFormat);
				}
				double dbl = Convert.ToDouble(value);
				// Integer and Boolean types format with zero decimal digits. Example: 3.7 with "N"
				// for DataType.Integer gives "4".
				return dbl.ToString(format, GetNumberFormatInfo(datatype));
			}
			else if (typ == typeof(decimal))
			{
				decimal dec = (decimal)value;
				return dec.ToString(format, GetNumberFormatInfo(datatype));
			}
			else if (typ == typeof(long))
			{
				long lng = (long)value;
				return lng.ToString(format, GetNumberFormatInfo(datatype));
			}
			else if (typ == typeof(bool))
			{
				if ((bool)value == false)
				{
					return FormatStringBoolFalse;
				}
				return FormatStringBoolTrue;
			}
			else if (typ == typeof(DateTime))
			{
				DateTime dt = (DateTime)value;
				return dt.ToString(format, CultureInfo.DateTimeFormat);
			}
			else if (typ == typeof(short)
				|| typ == typeof(int)
				|| typ == typeof(uint)
				|| typ == typeof(ushort)
				|| typ == typeof(long)
				|| typ == typeof(long)
				|| typ == typeof(uint)
				|| typ == typeof(ulong)
				|| typ == typeof(byte)
				|| typ == typeof(sbyte)
			)
			{
				long lng = Convert.ToInt64(value);
				return lng.ToString(format, GetNumberFormatInfo(datatype));
			}
			else if (typ == typeof(byte[]))
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				foreach (byte bb in (byte[])value)
				{
					// Each byte becomes lowercase hex with a leading zero where needed. Example:
					// {0x0A, 0xFF} gives "0x0aff", and an empty array gives "".
					string s = bb.ToString("x");
					if (s.Length == 1)
					{
						sb.Append("0");
					}
					sb.Append(s);
				}
				if (sb.Length > 0)
				{
					sb.Insert(0, "0x");
				}
				return sb.ToString();
			}
			return value.ToString();
		}

		/// <summary>
		/// Gets the decimal format.
		/// </summary>
		/// <param name="value">object</param>
		/// <returns>object</returns>
		public object GetDecimal(object value)
		{
			if (value == null)
			{
				return value;
			}
			Type typ = value.GetType();
			if (typ == typeof(decimal))
			{
				return value;
			}
			else if (typ == typeof(int)
				|| typ == typeof(long)
				|| typ == typeof(bool)
				|| typ == typeof(double)
				|| typ == typeof(float)
			|| typ == typeof(float)
			|| typ == typeof(uint)
			|| typ == typeof(short)
			|| typ == typeof(int)
			|| typ == typeof(long)
			|| typ == typeof(ushort)
			|| typ == typeof(uint)
			|| typ == typeof(ulong)
			|| typ == typeof(byte)
			|| typ == typeof(sbyte)
			)
			{
				// bool converts to 1 or 0. A double or float outside the decimal range makes
				// Convert.ToDecimal throw OverflowException.
				return Convert.ToDecimal(value);
			}
			else if (typ == typeof(string))
			{
				decimal dec;
				// NumberStyles.Any together with this instance's number format accepts the
				// configured group and decimal separators, the currency symbol and signs. Text
				// that does not parse gives null.
				if (decimal.TryParse(value.ToString().TrimStart(), NumberStyles.Any, NumberFormatInfo, out dec))
				{
					return dec;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the double format.
		/// </summary>
		/// <param name="value">object</param>
		/// <returns>object</returns>
		public object GetDouble(object value)
		{
			if (value == null)
			{
				return value;
			}
			Type typ = value.GetType();
			if (typ == typeof(double))
			{
				return value;
			}
			else if (typ == typeof(int)
				|| typ == typeof(long)
				|| typ == typeof(bool)
				|| typ == typeof(decimal)
				|| typ == typeof(float)
			|| typ == typeof(float)
			|| typ == typeof(uint)
			|| typ == typeof(short)
			|| typ == typeof(int)
			|| typ == typeof(long)
			|| typ == typeof(ushort)
			|| typ == typeof(uint)
			|| typ == typeof(ulong)
			|| typ == typeof(byte)
			|| typ == typeof(sbyte)
			)
			{
				return Convert.ToDouble(value);
			}
			else if (typ == typeof(string))
			{
				double dbl;
				if (double.TryParse(value.ToString().TrimStart(), NumberStyles.Any, NumberFormatInfo, out dbl))
				{
					return dbl;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the integer format.
		/// </summary>
		/// <param name="value">object</param>
		/// <returns>object</returns>
		public object GetInteger(object value)
		{
			if (value == null)
			{
				return value;
			}
			Type typ = value.GetType();
			if (typ == typeof(long))
			{
				return value;
			}
			else if (typ == typeof(short)
				|| typ == typeof(int)
				|| typ == typeof(ushort)
				|| typ == typeof(uint)
				|| typ == typeof(ulong)
				|| typ == typeof(uint)
				|| typ == typeof(int)
				|| typ == typeof(bool)
				|| typ == typeof(byte)
				|| typ == typeof(sbyte)
			)
			{
				// A ulong above long.MaxValue makes Convert.ToInt64 throw OverflowException.
				return Convert.ToInt64(value);
			}
			else if (typ == typeof(decimal)
				|| typ == typeof(double)
				|| typ == typeof(float)
			|| typ == typeof(float)
			)
			{
				// Fractions are truncated toward zero through decimal, so -2.7 gives -2.
				return Convert.ToInt64(Math.Truncate(Convert.ToDecimal(value)));
			}
			else if (typ == typeof(string))
			{
				decimal dec;
				if (decimal.TryParse(value.ToString().TrimStart(), NumberStyles.Any, NumberFormatInfo, out dec))
				{
					// The text is parsed as decimal and then truncated. With en-US separators,
					// "1,234.9" gives 1234.
					return Convert.ToInt64(Math.Truncate(dec));
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the binary format.
		/// </summary>
		/// <param name="value">object</param>
		/// <returns>object</returns>
		public object GetBinary(object value)
		{
			return value;
		}

		/// <summary>
		/// Gets the DateTime format.
		/// </summary>
		/// <param name="value">object</param>
		/// <returns>object</returns>
		public object GetDateTime(object value)
		{
			if (value == null)
			{
				return value;
			}
			Type typ = value.GetType();
			if (typ == typeof(DateTime))
			{
				return value;
			}
			else if (typ == typeof(double))
			{
				return DateTime.FromOADate(Convert.ToDouble(value));
			}
			else if (typ == typeof(decimal))
			{
				return DateTime.FromOADate(Convert.ToDouble(value));
			}
			else if (typ == typeof(string))
			{
				string s = value.ToString().Trim();
				DateTime dt;
				// The configured date-time format is tried first, then the date format, then the
				// time format, and finally a free parse with the same culture. With a time-only
				// format and no date in the text, TryParseExact fills in the current date.
				if (DateTime.TryParseExact(s, FormatStringDateTime, DateTimeFormatInfo, DateTimeStyles.None, out dt))
				{
					return dt;
				}
				if (DateTime.TryParseExact(s, FormatStringDate, DateTimeFormatInfo, DateTimeStyles.None, out dt))
				{
					return dt;
				}
				if (DateTime.TryParseExact(s, FormatStringTime, DateTimeFormatInfo, DateTimeStyles.None, out dt))
				{
					return dt;
				}
				if (DateTime.TryParse(s, DateTimeFormatInfo, DateTimeStyles.None, out dt))
				{
					return dt;
				}
			}
			else if (typ == typeof(TimeSpan))
			{
				TimeSpan t = (TimeSpan)value;
				// Only hours, minutes and seconds are kept, on 0001-01-01. A span of 1.02:03:04
				// gives 02:03:04, dropping the day and any milliseconds.
				return new DateTime(1, 1, 1, t.Hours, t.Minutes, t.Seconds);
			}
			return null;
		}

		private NumberFormatInfo GetNumberFormatInfo(DataType dataType)
		{
			// Works on a clone, so setting the digits to zero for integer and boolean output never
			// changes the culture's shared number format.
			NumberFormatInfo nfi = (NumberFormatInfo)NumberFormatInfo.Clone();
			if (dataType == DataType.Integer || dataType == DataType.Boolean)
			{
				nfi.CurrencyDecimalDigits = 0;
				nfi.NumberDecimalDigits = 0;
			}
			return nfi;
		}
	}
}
