/*
 * Passes the first input through, but when that input is null or an empty string, outputs the last
 * non-empty value seen instead. It also derives the output data type from the runtime type of the
 * raw input value and sets it on the output.
 */
using System;

namespace TelveRio.Core.Heater
{
    /// <summary>
    /// Set a last known value if input value is string empty or null.
    /// </summary>
    public class HLastKnown : BaseCommonHeaters
    {
        /// <summary>
        /// Holds the most recent non-empty value across DoWork calls; it starts as null, so empty
        /// inputs before any value output null.
        /// </summary>
        public object m_LastKnown;

        public HLastKnown()
        {
            m_DisplayName = "LastKnown";
            m_Image = LoadBitmapResource("LastKnown.bmp");
        }

        /// <summary>
        /// The heater process work
        /// </summary>
        /// <param name="pipe"></param>
        public override void DoWork(Pipe pipe)
        {
            if (InValues.Count == 0)
            {
                RaiseFHMessageWarningNoInputParameter();
                base.DoWork(pipe);
                return;
            }

            HeaterValue val = InValues[0];
            #region Get InValue
            // The type is taken from val.Value, while the value passed on comes from GetValue
            // below.
            if (val.Value == null)
                m_DataTypeOUT = DataType.RAW;
            else
            {
                Type t = val.Value.GetType();
                if (t == typeof(RowValue) || t == typeof(HeaterValue))
                {
                    // Wrapped values report their type through GetDataTypeRecursive instead of
                    // their own CLR type.
                    RowValue rv = (RowValue)val.Value;
                    m_DataTypeOUT = rv.GetDataTypeRecursive();
                }
                else if ((t == typeof(System.Int32)) || (t == typeof(System.Int64)))
                    m_DataTypeOUT = DataType.Integer;
                else if (t == typeof(System.Decimal))
                    m_DataTypeOUT = DataType.Decimal;
                else if ((t == typeof(System.Double)) || (t == typeof(System.Single)))
                    m_DataTypeOUT = DataType.Double;
                else if (t == typeof(System.DateTime))
                    m_DataTypeOUT = DataType.DateTime;
                else if (t == typeof(bool))
                    m_DataTypeOUT = DataType.Boolean;
                else
                    m_DataTypeOUT = DataType.String;
            }
            #endregion

            HeaterValue ret = OutValues[pipe];
            object value = val.GetValue();

            #region Last Known Value
            // Example: inputs "A", "", null, "B" give outputs "A", "A", "A", "B".
            if (value != null && value.ToString().Length > 0)
            {
                ret.Value = value;
                m_LastKnown = value;
            }
            else
                ret.Value = m_LastKnown;
            #endregion

            // datatype
            ret.DataType = m_DataTypeOUT;

            base.DoWork(pipe);
        }

        /// <summary>
        /// HLastKnown help file
        /// </summary>
        public override int HelpFile
        {
            get
            {
                return 1121;
            }
        }
    }
}
