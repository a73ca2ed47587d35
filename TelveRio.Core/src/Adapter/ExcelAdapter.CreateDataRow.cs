/*
 * Builds a data-table row for one record and mirrors each visible field's value into the active
 * Excel sheet. Along the way it formats cells, places pictures from file paths and raises warnings
 * for values that cannot be typed. A field linked to another field takes that field's last value
 * before conversion.
 */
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
					// A non-empty link id overwrites this record's stored RowValue itself, not
					// just the value used for this row.
					if (excelAdapterField.TakeValueFromField != Guid.Empty)
					{
						rowValue.Value = this.Definition.Adapters.GetLastFieldValue(excelAdapterField.TakeValueFromField);
					}
					object cellValue = rowValue.GetTypedValue();
					// A non-empty value that failed typing becomes an empty string for strings.
					// Any other type raises a warning and skips the field, leaving both the table
					// cell and the sheet cell unset.
					if (cellValue == null && !rowValue.IsEmpty)
					{
						if (rowValue.DataType == TelveRio.Core.DataType.String)
						{
							cellValue = string.Empty;
						}
						else
						{
							string warningFormat = RM.GetString("ExcelAdapter_1011");
							string warningText = string.Format(warningFormat, rowValue.GetValue(), rowValue.DataType.ToString());
							RaiseFHMessageWarning(this.AggregateRows, warningText, excelAdapterField);
							continue;
						}
					}
					else if (cellValue == null && rowValue.IsEmpty && markNotSet && this.m_SupportAutoUpdateFields)
					{
						// The placeholder goes only into the data row; the sheet cell is not
						// written.
						dataRow[excelAdapterField.Name] = "FH: [not set]";
						continue;
					}
					// The typed value from above served only the null checks and is replaced here.
					cellValue = GetSearchValue(excelAdapterField, rowValue);

					if (excelAdapterField.DataType == TelveRio.Core.DataType.String && excelAdapterField.ImportAsText)
					{
						// The "@" format keeps the value as text in Excel, so "007" keeps its
						// leading zeros.
						ActiveSheet.Cells(excelRow, m_FirstColumnIndex + i).NumberFormat = "@";
					}
					else if (excelAdapterField.DataType == TelveRio.Core.DataType.Currency)
					{
						ActiveSheet.Cells(excelRow, m_FirstColumnIndex + i).Style = "Currency";
					}

					dataRow[excelAdapterField.Name] = cellValue;
					if (excelAdapterField.ImportPicture)
					{
						// A blank value gives an empty path, which File.Exists rejects, so it
						// reaches the warning.
						string fullPath = Convert.ToString(cellValue).Trim().Length == 0 ? string.Empty : Path.GetFullPath(cellValue.ToString());
						if (File.Exists(fullPath))
						{
							dynamic Cell = ActiveSheet.Cells(excelRow, m_FirstColumnIndex + i);
							// The picture is sized to the cell's bounds. Value2 is never written
							// on this branch, whether the file exists or not.
							ActiveSheet.Shapes.AddPicture(fullPath, false, true, Cell.Left, Cell.Top, Cell.Width, Cell.Height);
							continue;
						}
						string pictureWarningFormat = RM.GetString("ExcelAdapter_1024");
						string pictureWarningText = string.Format(pictureWarningFormat, fullPath);
						RaiseFHMessageWarning(this.AggregateRows, pictureWarningText, excelAdapterField);
					}
					else
					{
						ActiveSheet.Cells(excelRow, m_FirstColumnIndex + i).Value2 = cellValue;
					}
				}
			}
			return dataRow;
		}
	}
}
