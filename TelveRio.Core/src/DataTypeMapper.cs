using System;

namespace TelveRio.Core
{
    /// <summary>
    /// The data type mapper class.
    /// </summary>
    public class DataTypeMapper
    {
        /// <summary>
        /// Converts the given .Net Type to the corresponding TelveRio-Type.
        /// </summary>
        /// <param name="t">The .Net Type.</param>
        /// <param name="datatype">The TelveRio datatype.</param>
        /// <returns>True if Type could be converted to TelveRio datatype, so <paramref name="datatype"/> is set, otherwise false and <paramref name="datatype"/> is DataType.RAW.</returns>
        public static bool DotNetToTelveRio(Type t, out DataType datatype)
        {
            bool ret = true;
            // RAW is the fallback, so an unrecognised type leaves RAW set and returns false.
            datatype = DataType.RAW;

            // Guid has no type of its own here and is carried as a string.
            if (t == typeof(string) || t == typeof(Guid))
                datatype = DataType.String;
            else if (t == typeof(int) || t == typeof(Int16) || t == typeof(Int32) || t == typeof(System.Int16) || t == typeof(System.Byte) || t == typeof(System.SByte) ||
                t == typeof(UInt16) || t == typeof(System.UInt16) || t == typeof(UInt32) || t == typeof(System.UInt32) || t == typeof(Int64) || t == typeof(System.Int64) ||
                t == typeof(UInt64) || t == typeof(System.UInt64))
                datatype = DataType.Integer;
            else if (t == typeof(decimal))
                datatype = DataType.Decimal;
            else if (t == typeof(double) || t == typeof(Single) || t == typeof(System.Single))
                datatype = DataType.Double;
            else if (t == typeof(DateTime))
                datatype = DataType.DateTime;
            else if (t == typeof(bool) || t == typeof(Boolean))
                datatype = DataType.Boolean;
            else if (t == typeof(TimeSpan))
                datatype = DataType.Time;
            else if (t == typeof(Byte[]))
                datatype = DataType.RAW;
            else
                ret = false;

            return ret;
        }
        /// <summary>
        /// Tries to evaluate the telverio datatype of the given value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="datatype">The TelveRio datatype.</param>
        /// <returns>True if datatype could be found, otherwise false.</returns>
        public static bool GetTelveRioDataType(object value, out DataType datatype)
        {
            bool ret = true;
            datatype = DataType.RAW;
            // A null value yields false and RAW, never an exception.
            if (null == value)
            {
                return false;
            }

            // Only an exact RowValue asks the value for its own type; a derived class goes through
            // the .NET type table and usually returns false.
            if (value.GetType() != typeof(RowValue))
                ret = DataTypeMapper.DotNetToTelveRio(value.GetType(), out datatype);
            else
            {
                RowValue c = (RowValue)value;
                datatype = c.GetDataTypeRecursive();
            }
            return ret;
        }

        /// <summary>
        /// Gets the telverio data type from string.
        /// </summary>
        /// <param name="sType">Type of value from XML</param>
        public static DataType GetDataTypeFromString(string sType)
        {
            DataType type = DataType.String;

            // Accepts either the numeric code or the name, so both stored forms read back the
            // same: "3" and "Currency" both give Currency.
            switch (sType)
            {
                case "0":
                case "String":
                    type = DataType.String;
                    break;
                case "1":
                case "Integer":
                    type = DataType.Integer;
                    break;
                case "2":
                case "Decimal":
                    type = DataType.Decimal;
                    break;
                case "3":
                case "Currency":
                    type = DataType.Currency;
                    break;
                case "4":
                case "Boolean":
                    type = DataType.Boolean;
                    break;
                case "5":
                case "Date":
                    type = DataType.Date;
                    break;
                case "6":
                case "Time":
                    type = DataType.Time;
                    break;
                case "7":
                case "DateTime":
                    type = DataType.DateTime;
                    break;
                case "8":
                case "RAW":
                    type = DataType.RAW;
                    break;
                // Double has only a name here, no numeric code.
                case "Double":
                    type = DataType.Double;
                    break;
                // Unknown, null or empty input falls back to String rather than failing.
                default:
                    type = DataType.String;
                    break;
            }
            return type;
        }
    }
}
