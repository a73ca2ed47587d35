using System;
using System.Collections.Generic;
using TelveRio.Core;

namespace TelveRio.Core.Adapter
{
    public partial class ExcelAdapter : BaseAdapter
    {
        /// <summary>
        /// Returns the sheet rows whose key-field cells all match the key values at rowIndex. Each
        /// key field gets its own list of matching rows, and the result is their intersection, kept
        /// in the order rows were found for the first key.
        /// </summary>
        private System.Collections.Generic.List<int> FindMatchingRows(int rowIndex)
        {
            // Key fields are counted first so there is one row list per key. With no key fields
            // there is nothing to match on, so an exception is thrown.
            int keyFieldCount = 0;
            foreach (ExcelAdapterField excelAdapterField in base.Fields)
            {
                if (excelAdapterField.UpdateKeyField)
                    ++keyFieldCount;
            }
            if (keyFieldCount == 0)
                throw new Exception(RM.GetString("ExcelAdapter_1014"));
            List<int>[] keyRowLists = new List<int>[keyFieldCount];
            for (int index = 0; index < keyRowLists.Length; ++index)
                keyRowLists[index] = new List<int>();
            // keyListIndex advances only for key fields, so keyRowLists[i] belongs to the i-th key
            // field in field order.
            int keyListIndex = 0;
            int fieldOffset = 0;
            foreach (ExcelAdapterField excelAdapterField in base.Fields)
            {
                // Column numbers follow field order from m_FirstColumnIndex whether or not the field is a key,
                // so fieldOffset advances for every field.
                int columnIndex = this.m_FirstColumnIndex + fieldOffset;
                ++fieldOffset;
                if (excelAdapterField.UpdateKeyField)
                {
                    // The search covers this field's column from m_FirstRowIndex down to row
                    // m_WriteRowIndex + m_CurrentRow.
                    dynamic column = this.ActiveSheet.Range(this.ActiveSheet.Cells(this.m_FirstRowIndex, columnIndex), this.ActiveSheet.Cells(this.m_WriteRowIndex + this.m_CurrentRow, columnIndex));
                    // GetSearchValue adjusts the row value (trimming, rounding or text formatting)
                    // before it is searched for.
                    object value = this.GetSearchValue(excelAdapterField, excelAdapterField.RowValues[rowIndex]);
                    // LookIn: xlValues, LookAt: xlWhole, SearchOrder: xlByRows
                    dynamic range = column.Find(value, Type.Missing, -4163, 1, 1);
                    if (range != null)
                    {
                        // FindNext wraps to the top of the range after the last hit, so the loop
                        // stops when it comes back to the first found address. Without this check
                        // it would never end.
                        string firstAddress = range.Address;
                        do
                        {
                            keyRowLists[keyListIndex].Add(range.Row);
                            range = column.FindNext(range);
                        }
                        while (range != null && firstAddress != range.Address);
                    }
                    // A key with no hits still leaves an empty list, which makes the final
                    // intersection empty.
                    ++keyListIndex;
                }
            }
            List<int> matchingRows = new List<int>();
            // A row from the first key's list is kept only if every other list contains it. For
            // example, lists {3,7} and {7,9} give {7}. With a single key, every hit for that key
            // is returned.
            foreach (int candidateRow in keyRowLists[0])
            {
                bool foundInAllKeys = true;
                for (int otherListIndex = 1; otherListIndex < keyRowLists.Length; ++otherListIndex)
                {
                    if (!keyRowLists[otherListIndex].Contains(candidateRow))
                    {
                        foundInAllKeys = false;
                        break;
                    }
                }
                if (foundInAllKeys)
                    matchingRows.Add(candidateRow);
            }
            return matchingRows;
        }

        /// <summary>
        /// Converts the row's typed value into the form searched for in the sheet. Data types not
        /// listed here pass through unchanged, and a null numeric value stays null.
        /// </summary>
        private object GetSearchValue(ExcelAdapterField field, RowValue rowValue)
        {
            object searchValue = rowValue.GetTypedValue();
            switch (field.DataType)
            {
                case DataType.String:
                    // Strings are trimmed only when AutoTrimFields is on.
                    if (searchValue != null && this.AutoTrimFields && field.DataType == DataType.String)
                    {
                        searchValue = searchValue.ToString().Trim();
                        break;
                    }
                    break;
                case DataType.Decimal:
                    if (searchValue != null)
                    {
                        // Math.Round's default rounds midpoints to even. With 2 digits, 3.14159
                        // becomes 3.14 and 2.125 becomes 2.12.
                        searchValue = Math.Round((decimal)searchValue, field.DataTypeFormat.NumberFormatInfo.NumberDecimalDigits);
                        break;
                    }
                    break;
                case DataType.Currency:
                    if (searchValue != null)
                    {
                        // Currency rounds to CurrencyDecimalDigits rather than
                        // NumberDecimalDigits.
                        searchValue = Math.Round((decimal)searchValue, field.DataTypeFormat.NumberFormatInfo.CurrencyDecimalDigits);
                        break;
                    }
                    break;
                case DataType.Double:
                    if (searchValue != null)
                    {
                        // Doubles round to the same NumberDecimalDigits as Decimal.
                        searchValue = Math.Round((double)searchValue, field.DataTypeFormat.NumberFormatInfo.NumberDecimalDigits);
                        break;
                    }
                    break;
                case DataType.Date:
                case DataType.Time:
                case DataType.DateTime:
                    // Date and time values are searched as text formatted with
                    // ExcelDataTypeFormat, not as their typed value.
                    searchValue = rowValue.GetTypedValue(DataType.String, this.ExcelDataTypeFormat);
                    break;
            }
            return searchValue;
        }
    }
}
