using System;
using System.IO;
using System.Data;


namespace TelveRio.Core.Adapter
{
	/// <summary>
	/// The Excel adapter for Excel data access.
	/// </summary>
	public partial class ExcelAdapter : BaseAdapter
	{
		/// <summary>
		/// Builds one data-table row for the record at rowIndex while writing the same values into
		/// sheet row excelRow; the sheet column of field i is m_FirstColumnIndex + i, so hidden fields still
		/// keep their column slot.
		/// </summary>
		private DataRow CreateDataRow(int rowIndex, int excelRow, bool markNotSet)
		{
			DataRow dataRow = this.m_dt.NewRow();
			for (int i = 0; i < this.Fields.Count; i++)
			{
				if (this.Fields[i].Visible)
				{
					ExcelAdapterField excelAdapterField = (ExcelAdapterField)this.Fields[i];
					RowValue rowValue = excelAdapterField.RowValues[rowIndex];
					// A linked field replaces this row's value with the last value of the source
					// field before conversion.
					if (excelAdapterField.TakeValueFromField != Guid.Empty)
					{
						rowValue.Value = this.Definition.Adapters.GetLastFieldValue(excelAdapterField.TakeValueFromField);
					}
					object obj = rowValue.GetTypedValue();
					// A non-empty value that fails conversion becomes an empty string for text,
					// and is otherwise skipped with a warning, leaving both cells unset.
					if (obj == null && !rowValue.IsEmpty)
					{
						if (rowValue.DataType == TelveRio.Core.DataType.String)
						{
							obj = string.Empty;
						}
						else
						{
							string @string = RM.GetString("ExcelAdapter_1011");
							string text = string.Format(@string, rowValue.GetValue(), rowValue.DataType.ToString());
							RaiseFHMessageWarning(this.AggregateRows, text, excelAdapterField);
							continue;
						}
					}
					else if (obj == null && rowValue.IsEmpty && markNotSet && this.m_SupportAutoUpdateFields)
					{
						// Only the data row gets the marker; the sheet cell is left untouched.
						dataRow[excelAdapterField.Name] = "FH: [not set]";
						continue;
					}
					obj = GetSearchValue(excelAdapterField, rowValue);

					if (excelAdapterField.DataType == TelveRio.Core.DataType.String && excelAdapterField.ImportAsText)
					{
						ActiveSheet.Cells(excelRow, m_FirstColumnIndex + i).NumberFormat = "@";
					}
					else if (excelAdapterField.DataType == TelveRio.Core.DataType.Currency)
					{
						ActiveSheet.Cells(excelRow, m_FirstColumnIndex + i).Style = "Currency";
					}

					dataRow[excelAdapterField.Name] = obj;
					if (excelAdapterField.ImportPicture)
					{
						string fullPath = Convert.ToString(obj).Trim().Length == 0 ? string.Empty : Path.GetFullPath(obj.ToString());
						if (File.Exists(fullPath))
						{
							dynamic Cell = ActiveSheet.Cells(excelRow, m_FirstColumnIndex + i);
							ActiveSheet.Shapes.AddPicture(fullPath, false, true, Cell.Left, Cell.Top, Cell.Width, Cell.Height);
							// A found picture is placed over the cell instead of writing the path
							// as its value.
							continue;
						}
						string string2 = RM.GetString("ExcelAdapter_1024");
						string text2 = string.Format(string2, fullPath);
						RaiseFHMessageWarning(this.AggregateRows, text2, excelAdapterField);
					}
					else
					{
						ActiveSheet.Cells(excelRow, m_FirstColumnIndex + i).Value2 = obj;
					}
				}
			}
			return dataRow;
		}
	}
}
