/*
 * Finds how far data runs down the active worksheet, converts between column letters and numbers,
 * and saves or closes the workbook. FindRow() checks each field column with FindRow(int, int),
 * which jumps through blocks of filled cells with Excel's End(xlDown). It only stops once a run of
 * StopProcessingAfterEmptyRows empty rows follows the data. CloseExcel counts open uses of a file
 * by its upper-cased name in s_OpenedFiles, then clears the sheet, workbook and application
 * references. Save and close errors go to FHTrace and are not rethrown.
 */
namespace TelveRio.Core.Adapter
{
    using System;

    public partial class ExcelAdapter : BaseAdapter
    {
        /// <summary>
        /// Is valid line
        /// </summary>
        private bool IsValidLine(dynamic range)
        {
            // Empty cells give back a null Value2, so any filled cell counts as a valid line.
            return range.Value2 != null;
        }

        /// <summary>
        /// Determines the row after the data of the given column
        /// </summary>
        private int FindRow(int firstRow, int columnIndex)
        {
            // This is Excel's XlDirection down value, so End(xlDown) behaves like Ctrl+Down from
            // the cell.
            const int xlDown = -4121;
            int start_sheet_row = -1;
            int sheet_row = firstRow;
            int column = columnIndex;
            bool count_empty_rows = true;
            // The loop runs again only when the look-ahead below finds data past a gap.
            while (count_empty_rows)
            {
                count_empty_rows = false;
                dynamic lastCell = ActiveSheet.Cells(sheet_row, column).End(xlDown);
                int lastRow = lastCell.Row;
                // Reaching the sheet limit (1048576 or 65536 rows) means no data below; a null
                // start cell then returns firstRow, or the row where scanning stopped.
                if (lastRow >= GetMaxRowCount())
                {
                    dynamic range = ActiveSheet.Cells(sheet_row, column);
                    if (range.Value2 == null)
                    {
                        if (start_sheet_row >= 0)
                        {
                            return sheet_row;
                        }
                        return firstRow;
                    }
                    start_sheet_row = sheet_row;
                }
                else
                {
                    // The block ends at lastRow, which becomes the candidate last data row.
                    sheet_row = lastRow;
                    start_sheet_row = lastRow;
                }
                if ((start_sheet_row < 0 || start_sheet_row >= GetMaxRowCount()))
                {
                    start_sheet_row = firstRow;
                }
                // Example with StopProcessingAfterEmptyRows = 3 and data in rows 2–5 and 7. The
                // scan from row 2 ends at 5. Rows 6–8 are probed and row 7 has data, so the loop
                // repeats. The next pass ends at 7, rows 8–10 are empty, and the method returns 8.
                for (int empty_index = 1; empty_index <= StopProcessingAfterEmptyRows; empty_index++)
                {
                    int emptyRow = (start_sheet_row + empty_index);
                    if (ActiveSheet.Cells(emptyRow, column).Value2 != null)
                    {
                        // Stepping one row past the block end starts the next End(xlDown) on an
                        // empty cell, which jumps to the next filled cell below.
                        sheet_row++;
                        count_empty_rows = true;
                        break;
                    }
                }
            }
            // This is the first row after the last data found.
            return start_sheet_row + 1;
        }

        /// <summary>
        /// These are Excel's sheet row limits: 1048576 for the Open XML format and 65536 for the
        /// older format.
        /// </summary>
        private int GetMaxRowCount()
        {
            if (m_IsOpenXmlFormat)
            {
                return 1048576;
            }
            return 65536;
        }

        private int FindRow()
        {
            // Starts at m_FirstRowIndex and keeps the largest end row over all field columns, so the longest
            // column decides.
            int max = this.m_FirstRowIndex;
            for (int ind = this.m_FirstColumnIndex; ind < (this.m_FirstColumnIndex + this.Fields.Count); ind++)
            {
                // Each later column starts its scan at the largest end row found so far, not at
                // m_FirstRowIndex.
                int num3 = this.FindRow(max, ind);
                if (max < num3)
                {
                    max = num3;
                }
            }
            return max;
        }

        private string GetColumnName(int columnNumber)
        {
            string result = string.Empty;
            int firstLetter = Convert.ToInt32('A');
            int code;
            char textvalue;
            if (columnNumber <= 26)
            {
                // Column numbers are 1-based, so 1 gives "A" and 26 gives "Z".
                result = ((char)(firstLetter + (columnNumber - 1))).ToString();
                return result;
            }
            // The division is done on integers before the cast, so for 28 this is 27 / 26 = 1,
            // which gives 'A'.
            code = Convert.ToInt32(Math.Truncate((double)((columnNumber - 1) / 26)));
            code += firstLetter - 1;
            textvalue = (char)code;
            result = textvalue.ToString();
            code = Convert.ToInt32(columnNumber % 26);
            // A remainder of 0 means the last letter is 'Z'. For example, 52 gives "AZ", while 28
            // gives "AB".
            if (code == 0)
            {
                code = 26;
            }
            code += firstLetter - 1;
            textvalue = (char)code;
            return (result + textvalue.ToString());
        }

        /// <summary>
        /// Only the first two letters are read, so results follow the one- or two-letter scheme of
        /// GetColumnName.
        /// </summary>
        private int GetColumnIndex(string columnName)
        {
            if ((columnName != null) && (columnName.Length > 0))
            {
                string secondLetter;
                int secondValue;
                int result = -1;
                columnName = columnName.ToUpper();
                string firstLetter = columnName.Substring(0, 1);
                secondLetter = string.Empty;
                if (columnName.Length >= 2)
                {
                    secondLetter = columnName.Substring(1, 1);
                }
                result = firstLetter[0] - Convert.ToInt32('A');
                result++;
                if (secondLetter.Length > 0)
                {
                    secondValue = secondLetter[0] - Convert.ToInt32('A');
                    secondValue++;
                    // For example, "ab" is upper-cased to "AB", then A = 1 and B = 2 give 1 * 26 +
                    // 2 = 28.
                    result = (result * 26) + secondValue;
                }
                return result;
            }
            // A null or empty name gives -1.
            return -1;
        }

        private void SaveExcel()
        {
            try
            {
                if (ActiveWorkbook != null)
                {
                    ActiveWorkbook.Save();
                }
            }
            catch (Exception exception)
            {
                // Save errors are written to the trace and swallowed, so the caller goes on.
                FHTrace.Write(exception);
            }
        }

        private void CloseExcel()
        {
            try
            {
                if (m_ExcelApplication != null)
                {
                    // The workbook is closed only once no other entry in s_OpenedFiles still holds its
                    // upper-cased name; one matching entry is removed first.
                    string str = FullFilename.ToUpper();
                    for (int i = 0; i < s_OpenedFiles.Count; i++)
                    {
                        if (s_OpenedFiles[i] != str)
                        {
                            continue;
                        }
                        s_OpenedFiles.RemoveAt(i);
                        break;
                    }
                    if (!s_OpenedFiles.Contains(str) && (ActiveWorkbook != null))
                    {
                        // Passing false closes the workbook without saving any changes.
                        ActiveWorkbook.Close(false);
                    }
                }
            }
            catch (Exception exception)
            {
                FHTrace.Write(exception);
            }
            finally
            {
                // These references are cleared and CloseExcelApplication runs even when closing
                // the workbook threw.
                m_ExcelApplication = null;
                ActiveSheet = null;
                ActiveWorkbook = null;
                this.CloseExcelApplication();
            }
        }

    }
}
