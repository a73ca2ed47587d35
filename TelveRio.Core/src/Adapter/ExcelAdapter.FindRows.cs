using System;
using System.Collections.Generic;
using TelveRio.Core;

namespace TelveRio.Core.Adapter
{
    public partial class ExcelAdapter : BaseAdapter
    {
        /// <summary>
        /// Returns the worksheet rows whose key columns all equal the key values of the given
        /// record row, in the order found in the first key column.
        /// </summary>
        private System.Collections.Generic.List<int> FindMatchingRows(int rowIndex)
        {
            int num = 0;
            foreach (ExcelAdapterField excelAdapterField in base.Fields)
            {
                if (excelAdapterField.UpdateKeyField)
                    ++num;
            }
            // At least one key field is required, since the intersection below starts from the
            // first list.
            if (num == 0)
                throw new Exception(RM.GetString("ExcelAdapter_1014"));
            List<int>[] numArray = new List<int>[num];
            for (int index = 0; index < numArray.Length; ++index)
                numArray[index] = new List<int>();
            int index1 = 0;
            int num2 = 0;
            foreach (ExcelAdapterField excelAdapterField in base.Fields)
            {
                // Column numbers follow field order from m_FirstColumnIndex whether or not the field is a key,
                // so num2 advances for every field.
                int index2 = this.m_FirstColumnIndex + num2;
                ++num2;
                if (excelAdapterField.UpdateKeyField)
                {
                    dynamic column = this.ActiveSheet.Range(this.ActiveSheet.Cells(this.m_FirstRowIndex, index2), this.ActiveSheet.Cells(this.m_WriteRowIndex + this.m_CurrentRow, index2));
                    object value = this.GetSearchValue(excelAdapterField, excelAdapterField.RowValues[rowIndex]);
                    // LookIn: xlValues, LookAt: xlWhole, SearchOrder: xlByRows
                    dynamic range = column.Find(value, Type.Missing, -4163, 1, 1);
                    if (range != null)
                    {
                        // Find wraps back to the first hit, so the loop stops when the first
                        // address comes round again; without this check FindNext would cycle
                        // forever.
                        string firstAddress = range.Address;
                        do
                        {
                            numArray[index1].Add(range.Row);
                            range = column.FindNext(range);
                        }
                        while (range != null && firstAddress != range.Address);
                    }
                    ++index1;
                }
            }
            List<int> intList = new List<int>();
            // A row matches only if every key column found the value in it, so the lists are
            // intersected starting from the first key column; if it is empty, the result is empty.
            foreach (int num3 in numArray[0])
            {
                bool flag = true;
                for (int index2 = 1; index2 < numArray.Length; ++index2)
                {
                    if (!numArray[index2].Contains(num3))
                    {
                        flag = false;
                        break;
                    }
                }
                if (flag)
                    intList.Add(num3);
            }
            return intList;
        }

        /// <summary>
        /// Prepares a key value so that Find compares it as the cell shows it: numbers are rounded
        /// to the format's decimal digits, for example 2.345 with two digits becomes 2.34 (banker's
        /// rounding), and dates are turned into text.
        /// </summary>
        private object GetSearchValue(ExcelAdapterField field, RowValue rowValue)
        {
            object obj = rowValue.GetTypedValue();
            switch (field.DataType)
            {
                case DataType.String:
                    // Other types are returned unchanged, and null is never rounded.
                    if (obj != null && this.AutoTrimFields && field.DataType == DataType.String)
                    {
                        obj = obj.ToString().Trim();
                        break;
                    }
                    break;
                case DataType.Decimal:
                    if (obj != null)
                    {
                        obj = Math.Round((decimal)obj, field.DataTypeFormat.NumberFormatInfo.NumberDecimalDigits);
                        break;
                    }
                    break;
                case DataType.Currency:
                    if (obj != null)
                    {
                        obj = Math.Round((decimal)obj, field.DataTypeFormat.NumberFormatInfo.CurrencyDecimalDigits);
                        break;
                    }
                    break;
                case DataType.Double:
                    if (obj != null)
                    {
                        obj = Math.Round((double)obj, field.DataTypeFormat.NumberFormatInfo.NumberDecimalDigits);
                        break;
                    }
                    break;
                case DataType.Date:
                case DataType.Time:
                case DataType.DateTime:
                    obj = rowValue.GetTypedValue(DataType.String, this.ExcelDataTypeFormat);
                    break;
            }
            return obj;
        }
    }
}
