/*
 * Makes the worksheet named by the substituted Worksheet parameter current, then stores the column
 * range from ColumnFrom and ColumnTo. A name match, ignoring case, wins; otherwise a numeric value
 * is tried as a sheet index; otherwise a new sheet is added and renamed.
 */
using System;

namespace TelveRio.Core.Adapter
{
    public partial class ExcelAdapter : BaseAdapter
    {
        private void SelectWorksheet()
        {
            object value = ExcelApplication;
            // With no Excel application, nothing is selected and the column fields stay unchanged.
            if(value != null)
            {
                var rep = ReplaceParameter((string)Worksheet);
                var found = false;
                if(ActiveWorkbook != null)
                {
                    foreach(dynamic sheet in ActiveWorkbook.Worksheets)
                    {
                        if(((string)sheet.Name).Equals(rep, StringComparison.OrdinalIgnoreCase))
                        {
                            ActiveSheet = sheet;
                            found = true;
                            break;
                        }
                    }
                }
                if(!found && IsNumeric(rep))
                    try
                    {
                        // Excel indexes sheets from 1, so "2" picks the second sheet; a failed
                        // lookup is traced and falls through to creating a sheet.
                        ActiveSheet = ActiveWorkbook.Sheets[Convert.ToInt32(rep)];
                        found = true;
                    }
                    catch(Exception ex)
                    {
                        FHTrace.Write(ex);
                    }
                if(!found)
                {
                    // Adding before sheet 1 puts the new sheet first; with three sheets, the
                    // after-branch adds it behind sheet 3.
                    if(AddNewSheetsAtBeginning == true && ActiveWorkbook.Worksheets.Count > 0)
                        ActiveWorkbook.Worksheets.Add(ActiveWorkbook.Worksheets[1]);
                    else if(ActiveWorkbook.Worksheets.Count > 0)
                        ActiveWorkbook.Worksheets.Add(Type.Missing, ActiveWorkbook.Worksheets[ActiveWorkbook.Worksheets.Count]);
                    else
                        ActiveWorkbook.Worksheets.Add();
                    ActiveSheet.Name = rep;
                }
                m_FirstColumnIndex = GetColumnIndex(ReplaceParameter(ColumnFrom));
                m_LastColumnIndex = GetColumnIndex(ReplaceParameter(ColumnTo));
                // The maximum starts equal to the last column.
                m_MaxColumnIndex = m_LastColumnIndex;
                return;
            }
        }
    }
}
