/*
 * Wraps one cell value together with the Field, Heater and adapter that describe it, and converts
 * it on request into a target DataType. Values can be nested: the stored value may itself be a
 * RowValue or HeaterValue, and the conversion, type and value lookups walk down into it.
 * Conversion is delegated to a DataTypeFormat, taken from a temporary override, the field or the
 * adapter, in that order. Several overloads set that override and the stored value only for the
 * span of one call. The Value setter normalizes numeric types, and the getter may fill in the
 * field's default value.
 */
using System;
using TelveRio.Core.Heater;
using TelveRio.Core.Adapter;

namespace TelveRio.Core
{
	public class RowValue
	{
		/// <summary>
		/// Copied from the Field, or from the Heater depending on Direction, whenever those are
		/// assigned.
		/// </summary>
		private DataType        m_DataType;
		private object          m_Value    = null;
		private Field			m_Field    = null;
		private BaseHeater      m_Heater   = null;
		/// <summary>
		/// Per-call override for DataTypeFormat; the overloads that set it reset it to null
		/// afterwards, not to its earlier value.
		/// </summary>
		private DataTypeFormat  m_DataTypeFormat = null;
		/// <summary>
		/// True until a non-null value is set; DBNull leaves it false even though the stored value
		/// becomes null.
		/// </summary>
		private bool            m_IsEmpty  = true;
		protected ValueDirection m_Direction;
		
		public RowValue()
		{
		}
		public RowValue(object value, Field field)
		{
			this.Field = field;
			// A null value is not assigned, so the default-value rule in the Value getter can
			// still apply later.
			if (value != null)
				this.Value = value;
		}

		
		public void Clear()
		{
			m_IsEmpty = true;
			m_Value   = null;
		}
		
		public object GetTypedValue()
		{
			return this.GetTypedValue(m_DataType, this.Value);
		}
		public object GetTypedValue(DataType type)
		{
			return this.GetTypedValue(type, this.Value);
		}
		/// <summary>
		/// Two-stage conversion: the raw stored value is first converted to writeType, and that
		/// result is then converted to type by swapping it in temporarily.
		/// </summary>
		public object GetTypedValue(DataType type, DataType writeType)
		{
			object value = this.GetTypedValue(writeType, m_Value);
			value        = this.GetTypedValue(type, this.DataTypeFormat, value);
			return value;
		}
		public object GetTypedValue(DataType type, DataTypeFormat format)
		{
			m_DataTypeFormat = format;
			object value     = this.GetTypedValue(type);
			m_DataTypeFormat = null;
			return value;
		}
		
		public Type GetDotNetDataType()
		{
			return this.GetDotNetDataTypeFC(m_Value);
		}
		private Type GetDotNetDataTypeFC(object value)
		{
			if (value is HeaterValue)
			{
				HeaterValue hv = (HeaterValue)value;
				return this.GetDotNetDataTypeFC(hv.Value);
			}
			else if (value is RowValue)
			{
				RowValue rv = (RowValue)value;
				return this.GetDotNetDataTypeFC(rv.Value);
			}
			if (value == null)
				return null;
			return value.GetType();
		}
		
		public object GetTypedValue(DataType type, DataTypeFormat format, object value)
		{
			// Reading Value here may already apply the field default. The stored value is restored
			// before returning, and the override is reset to null.
			object old        = this.Value;
			this.m_Value      = value;
			m_DataTypeFormat  = format;
			object ret        = this.GetTypedValue(type);
			m_DataTypeFormat  = null;
			this.m_Value      = old;
			return ret;
		}
		
		public object GetTypedValue(DataType type, object value)
		{
			if (value == null) 
				return value;
			
			Type system       = value.GetType();
			// Matches the exact types only, so any other subclass is converted as a plain value.
			if (system == typeof(RowValue) || system == typeof(HeaterValue))
			{
				// When this stays true, the inner value is converted with this object's format. It
				// is cleared when the inner value is a string read through a Read adapter, which
				// then uses its own format instead.
				bool bFCStringInStringInValue = true;
				DataTypeFormat format = this.DataTypeFormat;
				RowValue  rv = (RowValue)value;
				//if type of value is string and if adapter-param-read-value[string] is not empty, than follow the reading-DataType
				if (rv.Value != null && rv.Value is string && rv.Adapter != null && rv.Adapter.Definition.DefinitionType == DefinitionType.Read)
				{
					bFCStringInStringInValue = false;
					format    = rv.DataTypeFormat;
					value = rv.GetTypedValue(type, format);
				}
				if (bFCStringInStringInValue)
				{
    				// A plain RowValue first converts the inner value to its own DataType, while a
    				// derived outer object uses the requested type; either way the result then
    				// passes through the switch below as well.
    				if (this.GetType() != typeof(RowValue))
    					value = rv.GetTypedValue(type, format);
    				else 
    					value = rv.GetTypedValue(this.DataType, format);
				}
			}
			
			object o = null;
			switch (type)
			{
				// Types without a case pass the value through unchanged.
				default:
					o = value;
					break;
				case DataType.String:
					o = this.GetTypedValueString(value);
					break;
				case DataType.Integer:
					o = this.GetTypedValueInteger(value);
					break;
				case DataType.Date:
				case DataType.Time:
				case DataType.DateTime:
					o = this.GetTypedValueDateTime(value);
					break;
				case DataType.Decimal:
				case DataType.Currency:
					o = this.GetTypedValueDecimal(value);
					break;
				case DataType.Double:
					o = this.GetTypedValueDouble(value);
					break;
				case DataType.Boolean:
					// Boolean conversion takes its format string from GetDataTypeFormatBool, for
					// example the field's own Format when one is set.
					o = this.GetTypedValueBool (value, this.GetDataTypeFormatBool());
					break;
			}
			return o;
		}
		
		public object GetInt()
		{
			// Narrowed with Convert.ToInt32, which throws OverflowException for numbers outside
			// the int range; GetLong returns the same conversion without narrowing.
			object o = this.GetTypedValue(DataType.Integer);
			if (o != null)
				return Convert.ToInt32(o);
			return o;
		}
		public object GetInteger()
		{
			return this.GetInt();
		}
		public object GetLong()
		{
			return this.GetTypedValue(DataType.Integer);
		}
		public object GetBool()
		{
			return this.GetTypedValue(DataType.Boolean);
		}
		public object GetBoolean()
		{
			return this.GetTypedValue(DataType.Boolean);
		}
		public object GetDateTime()
		{
			return this.GetTypedValue(DataType.DateTime);
		}
		public object GetString()
		{
			return this.GetTypedValue(DataType.String);
		}
		public object GetDecimal()
		{
			return this.GetTypedValue(DataType.Decimal);
		}
		public object GetDouble()
		{
			return this.GetTypedValue(DataType.Double);
		}
		
		public object GetValue()
		{
			return this.GetValue(this.Value);
		}
		
		public DataType GetDataTypeRecursive()
		{
			return this.GetDataTypeRecursive(this);
		}
		/// <summary>
		/// Follows nested values down to the innermost one and returns its DataType, ignoring the
		/// DataTypes of the outer objects.
		/// </summary>
		private DataType GetDataTypeRecursive(RowValue rv)
		{
			if (rv.Value != null)
			{
				Type type = rv.Value.GetType();
				if (type == typeof(RowValue) || type == typeof(HeaterValue))
				{
					RowValue ValueAsRowValue = (RowValue)rv.Value;
					return this.GetDataTypeRecursive(ValueAsRowValue);
				}
			}
			return rv.DataType;
		}
		
		private object GetValue(object value)
		{
			if (value is RowValue || value is HeaterValue)
			{
				RowValue rv = (RowValue)value;
				return this.GetValue(rv.Value);
			}
			return value;
		}
		
		/// <summary>
		/// Returns a format string for this object's DataType. The field's Format wins when it is
		/// set and no override is active; otherwise the string comes from DataTypeFormat, and types
		/// without a case, String among them, get an empty string.
		/// </summary>
		private string GetDataTypeFormatBool()
		{
			if (m_Field != null && m_Field.Format.Length != 0 && m_DataTypeFormat == null)
				return m_Field.Format;
			
			string format = string.Empty;
			switch (this.DataType)
			{
				case DataType.Integer:
					format = this.DataTypeFormat.FormatStringInteger;
					break;
				case DataType.Currency:
					format = this.DataTypeFormat.FormatStringCurrency;
					break;
				case DataType.Decimal:
				case DataType.Double:
					format = this.DataTypeFormat.FormatStringDecimal;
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
		
		private object GetTypedValueString(object value)
		{
			// Passes this object's own DataType and format string, so the text reflects the source
			// type rather than the target.
			return this.DataTypeFormat.GetString(value, m_DataType, this.GetDataTypeFormatBool());
		}
		private object GetTypedValueInteger(object value)
		{
			return this.DataTypeFormat.GetInteger(value);
		}
		private object GetTypedValueDateTime(object value)
		{
			return this.DataTypeFormat.GetDateTime(value);
		}
		private object GetTypedValueDecimal(object value)
		{
			return this.DataTypeFormat.GetDecimal(value);
		}
		private object GetTypedValueDouble(object value)
		{
			return this.DataTypeFormat.GetDouble(value);
		}
		private object GetTypedValueBool(object value, string format)
		{
			return this.DataTypeFormat.GetBool(value, format);
		}
		
		public DataType DataType
		{
			get { return m_DataType; }
			set { m_DataType = value; }
		}
		
		public bool IsEmpty
		{
			get {return m_IsEmpty;}
			set {m_IsEmpty = value;}
		}
		
		public object Value 
		{
			// When the field has a non-empty default and the current value (unwrapped if nested)
			// is null, DBNull or blank text, the default is stored through the setter after
			// adapter parameter replacement. Reading therefore changes state and clears IsEmpty.
			get
			{
				// default-values
				if (this.Field != null && this.Field.DefaultValue != null && this.Field.DefaultValue.ToString().Length != 0)
				{
					object o = m_Value;
					if (m_Value is RowValue)
						o = ((RowValue)m_Value).GetValue();
					if (o == null || o == DBNull.Value || (o is string && o.ToString().Trim().Length == 0))
					{
						this.Value = this.GetParameterReplacedStringDefaultValue(this.Field.DefaultValue);
					}
				}
				return m_Value;
			}
			set
			{
				m_Value = value;
				if (value != null)
				{
					m_IsEmpty = false;
					Type dataType = value.GetType();
					
					// Smaller integral types and ulong are stored as long, so later code sees one
					// integer type; a ulong above long.MaxValue makes Convert.ToInt64 throw
					// OverflowException. Float becomes double.
					if (dataType == typeof(byte) || 
					    dataType == typeof(char) ||
					    dataType == typeof(int) || 
					    dataType == typeof(uint) || 
					    dataType == typeof(short) || 
					    dataType == typeof(ushort) ||
					    dataType == typeof(ulong))
					{
						m_Value = Convert.ToInt64(value);
					}
					else if (dataType == typeof(float) || 
					         dataType == typeof(Single))
					{
						m_Value = Convert.ToDouble(value);
					}
					else if (m_Value == System.DBNull.Value)
						m_Value = null;
				}
				else
					m_IsEmpty = true;
			}
		}
		
		public Field Field
		{
			get{return m_Field;}
			set
			{
				m_Field    = value;
				// Assigning a field overwrites DataType with the field's type.
				if (m_Field != null)
					m_DataType = m_Field.DataType;
			}
		}
		
		public BaseHeater Heater
		{
			get{return m_Heater;}
			set
			{
				m_Heater    = value;
				if (m_Heater != null)
				{
					// Direction must be set before Heater: IN takes DataTypeIN, OUT takes
					// DataTypeOUT, and any other direction leaves DataType unchanged.
					if (m_Direction == ValueDirection.IN)
						m_DataType = m_Heater.DataTypeIN;
    				else if (m_Direction == ValueDirection.OUT)
    					m_DataType = m_Heater.DataTypeOUT;
				}
			}
		}
		
		public BaseAdapter Adapter
		{
			get
			{
				// Without a field, the adapter comes from the heater's flow object's write
				// definition; with neither, the result is null.
				if (this.Field == null)
				{
					if (this.Heater != null)
						return this.Heater.FlowObject.DefinitionWrite.Adapter;
					else
						return null;
				}
				return this.Field.Adapter;
			}
		}
		public DataTypeFormat DataTypeFormat
		{
			get
			{
				// Resolution order: the override, then the field's format, then the adapter's
				// format, otherwise null.
				if (m_DataTypeFormat == null)
				{
					if (this.Field != null && this.Field.DataTypeFormat != null)
						return this.Field.DataTypeFormat;
					if (this.Adapter == null)
						return null;
					return this.Adapter.DataTypeFormat;
				}
				return m_DataTypeFormat;
			}
		}
		
		public ValueDirection Direction
		{
			get {return m_Direction;}
			set {m_Direction = value;}
		}
		
		private string GetParameterReplacedStringDefaultValue(string value)
		{
			// replace parameters in default-value
			if (this.Field != null && this.Field.Adapter != null)
				return this.Field.Adapter.ReplaceParameter(value);
			return value;
		}
	}
	
	/// <summary>
	/// Carries the row value and the offending value; no message is passed to the base exception.
	/// </summary>
	public class RowValueFormatException : System.Exception
	{
		private RowValue m_RowValue;
		private object m_Value;
		public RowValueFormatException(RowValue rowvalue, object value)
		{
			m_RowValue = rowvalue;
			m_Value    = value;
		}
		public RowValue RowValue
		{
			get{return m_RowValue;}
		}
		public object Value
		{
			get{return m_Value;}
		}
	}
}
