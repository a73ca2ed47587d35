/*
 * Reads rows from a workbook file into the adapter's fields, one RowValue per field per row. Read
 * checks and opens the file on the first call. If FirstLineFieldNames is set, ConfigureHeaders
 * reads each worksheet's first row as a header. Read then pulls rows with ReadRow and moves to the
 * next worksheet when one runs out. With AllowDynamicColumns, ConfigureHeaders matches each field
 * to a header column through GetFieldColumnsPositionOverview and stores the positions in
 * m_ColumnIndexes, which Read uses to pick cells; otherwise cells are taken by position.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using TelveRio.Core;

namespace TelveRio.Core.Adapter
{
    /// <summary>
    /// Summary description for ExcelAdapter.
    /// </summary>
    public partial class ExcelAdapter : BaseAdapter
    {
        /// <summary>
        /// Gets the field columns overview positions.
        /// </summary>
        /// <param name="sourceColumn">The source column.</param>
        /// <param name="targetFieldColumn">The target field column.</param>
        bool GetFieldColumnsPositionOverview(int sourceColumn, string targetFieldColumn)
        {
            // Returns true when the header text matches the field at index sourceColumn, first by
            // its Name ignoring case, then by each semicolon-separated entry of NameAlias.
            ExcelAdapterField field = (ExcelAdapterField)this.Fields[sourceColumn];
            if (string.Compare(field.Name, targetFieldColumn, true) != 0)
            {
                if (field.NameAlias.Length > 0)
                {
                    targetFieldColumn = targetFieldColumn.ToUpper();
                    foreach(string item in field.NameAlias.Split(new char[] { ';' }))
                    {
                        string pattern = item.Trim();
                        if (pattern.Contains(@"*"))
                        {
                            // Parts between asterisks must appear in the header in order, and the
                            // first part must be a prefix unless the pattern starts with '*'.
                            // Nothing anchors the end, so 'Cust*No' matches 'CUSTOMER NO.' and
                            // '*Date' matches any header containing 'DATE'.
                            string[] parts = pattern.ToUpper().Split('*');
                            bool allOk = true;
                            bool isFirst = true;
                            int startindex = 0;
                            foreach (string item2 in parts)
                            {
                                // An empty part, from a leading, doubled or trailing asterisk,
                                // only drops the prefix requirement for what follows.
                                if (item2.Length == 0)
                                {
                                    isFirst = false;
                                }
                                else if (isFirst)
                                {
                                    isFirst = false;
                                    if (targetFieldColumn.StartsWith(item2) == false)
                                    {
                                        allOk = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    // A prefix match does not move startindex, so the second part
                                    // is searched from position 0. Each later part is searched
                                    // after the end of the previously found part.
                                    startindex = targetFieldColumn.IndexOf(item2, startindex);
                                    if (startindex < 0)
                                    {
                                        allOk = false;
                                        break;
                                    }
                                    startindex += item2.Length;
                                }
                            }
                            if (allOk)
                            {
                                return true;
                            }
                        }
                        else if (string.Compare(pattern, targetFieldColumn, true) == 0)
                        {
                            // An alias without '*' must equal the whole header apart from case.
                            return true;
                        }
                    }
                    return false;
                }
                else
                {
                    // With no aliases, a field matches only by its Name.
                    return false;
                }
            }

            return true;

        }
        private void CheckUserInterActive()
        {
            // Only runs without an interactive user. It checks the systemprofile Desktop folder
            // under both the System and SystemX86 folders and warns with each missing path,
            // without stopping the read.
            if (!System.Environment.UserInteractive)
            {
                string errorTemplate = RM.GetString("ExcelAdapter_1013");

                string avalidPath = string.Empty;

                avalidPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.System), @"config\systemprofile\Desktop");
                if (!System.IO.Directory.Exists(avalidPath))
                {
                    RaiseFHMessageWarning( String.Format(errorTemplate,avalidPath));
                }

                avalidPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.SystemX86), @"config\systemprofile\Desktop");
                if (!System.IO.Directory.Exists(avalidPath))
                {
                    RaiseFHMessageWarning(String.Format(errorTemplate, avalidPath));
                }
            }
        }

        /// <summary>
        /// Configures the headers.
        /// </summary>
        private void ConfigureHeaders()
        {
            // The next row is taken as the header. A null result leaves m_dt and m_ColumnIndexes
            // untouched.
            DataRow newHeader = ReadRow(m_dt, true);
            if (newHeader != null)
            {
                if (AllowDynamicColumns)
                {
                    // assign a not valid column to empty position of columns
                    m_ColumnIndexes = new int[Math.Max(this.Fields.Count,newHeader.Table.Columns.Count)];
                    // -1 marks a field without a matching column, which Read turns into an empty
                    // RowValue. The array is rebuilt on every call, so each worksheet gets its own
                    // mapping.
                    for (int pos = 0; pos < m_ColumnIndexes.Length; pos++)
                    {
                        m_ColumnIndexes[pos] = -1;
                    }

                    // test for not unique field columns
                    List<string> allFoundColumnnames = new List<string>();
                    for (int i = 0; i < newHeader.Table.Columns.Count; i++)
                    {
                        if (newHeader[i] != null)
                        {
                            string columnName = newHeader[i].ToString();
                            columnName = columnName.ToUpper();
                            // Names are compared upper-cased, so 'Name' and 'NAME' count as
                            // duplicates, and empty headers are never reported. A duplicate only
                            // warns; matching below still picks the first column that fits.
                            if (columnName.Length > 0 && allFoundColumnnames.Contains(columnName))
                            {
                                string msg = String.Format(RM.GetString("ExcelAdapter_1005"), newHeader[i].ToString());
                                RaiseFHMessageWarning(msg);
                            }
                            else
                            {
                                allFoundColumnnames.Add(columnName);
                            }
                        }
                    }

                    for (int i = 0; i < this.Fields.Count; i++)
                    {
                        bool bFoundColumn = false;
                        // Columns are tried left to right and the first match wins, so two fields
                        // can map to the same column. A null header cell is matched as an empty
                        // string.
                        for (int j = 0; j < newHeader.Table.Columns.Count; j++)
                        {
                            string columnName = "";
                            if (newHeader[j] != null)
                            {
                                columnName = newHeader[j].ToString();
                            }
                            if (GetFieldColumnsPositionOverview(i, columnName) == true)
                            {
                                bFoundColumn = true;
                                m_ColumnIndexes[i] = j;
                                break;
                            }
                        }

                        // not available, so mark as not found
                        if (bFoundColumn == false)
                        {
                            ExcelAdapterField field = (ExcelAdapterField)this.Fields[i];
                            // A missing field is only a warning if the field asks for it; its
                            // values stay empty either way.
                            if (field.RaiseWarningIfNotAvailable == true)
                            {
                                string msg = String.Format(RM.GetString("ExcelAdapter_1004"), field.Name);
                                RaiseFHMessageWarning( msg , this.Fields[i]);
                            }
                        }
                    }

                }

                // The header row is kept in m_dt ahead of the data rows whether or not dynamic
                // columns are on.
                m_dt.Rows.Add(newHeader);
            }
        }

        /// <summary>
        /// Reads the specified max rows.
        /// </summary>
        /// <param name="MaxRows">The max rows.</param>
        /// <param name="bInit">if set to <c>true</c> [b init].</param>
        protected override int Read(int MaxRows, bool bInit)
        {
            int firstLines = 0;

            // Counts the rows of this call only and is the return value.
            m_CurrentRow = 0;

            if (bInit)
            {
                // Setup happens only when bInit is set; later calls continue from where the
                // previous call stopped.
                InitWork();
                this.CheckUserInterActive();
                m_ColumnIndexes = null;
                if (FullFilename.Trim().Length == 0)
                {
                    throw (new Exception(String.Format(RM.GetString("ExcelAdapter_1002"), "READ")));
                }
                if (Worksheet.Length == 0)
                {
                    throw (new Exception(RM.GetString("ExcelAdapter_1001")));
                }
                if (System.IO.File.Exists(FullFilename) == false)
                {
                    throw (new Exception(String.Format(RM.GetString("ExcelAdapter_1023"), "READ", FullFilename)));
                }
                else
                {
                    try
                    {
                        // FileShare.None fails if another process holds the file open, so a locked
                        // file is reported before Open runs. The test stream is closed at once.
                        System.IO.FileStream fileCheck = System.IO.File.Open(System.IO.Path.GetFullPath(FullFilename), System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);
                        if (fileCheck != null)
                        {
                            fileCheck.Close();
                        }
                    }
                    catch (System.Exception exc)
                    {
                        FHTrace.Write(exc);
                        throw (exc);
                    }
                }
                // m_Rows counts rows since setup, while m_CurrentRow restarts on each call.
                m_Rows = 0;

                Open(true);
                m_dt = new System.Data.DataTable();
                if (FirstLineFieldNames)
                {
                    firstLines = 1;
                    ConfigureHeaders();
                    // The header row is already consumed, so the first data row is read with bInit
                    // false.
                    bInit = false;
                }
            }

            bool isFileTest = true;
            System.Data.DataRow dr = ReadRow(m_dt, bInit);
            while (true)
            {
                if (dr == null)
                {
                    // When a worksheet runs out, reading moves to the next one while the index is
                    // valid and not on the last name. A negative index ends reading at the first
                    // null row.
                    if (this.m_WorksheetIndex >= 0 && this.m_WorksheetIndex < this.m_WorksheetNames.Count - 1)
                    {
                        this.m_WorksheetIndex++;
                        // With headers, each new worksheet's header is configured before its data.
                        // Without headers, the next ReadRow gets bInit true for the new worksheet.
                        if (this.FirstLineFieldNames)
                        {
                            firstLines++;
                            ConfigureHeaders();
                        }
                        else
                        {
                            bInit = true;
                        }
                        dr = ReadRow(m_dt, bInit);
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
                bInit = false;
                // Warns once per call, on the first row wider than the field list; the extra
                // columns are not read.
                if (dr.Table.Columns.Count > this.Fields.Count)
                {
                    if (isFileTest == true)
                    {
                        RaiseFHMessageWarning(RM.GetString("ExcelAdapter_1003"));
                        isFileTest = false;
                    }
                }
                for (int i = 0; i < this.Fields.Count; i++)
                {
                    RowValue rvalue = null;
                    // With a header mapping, cells come from the mapped column. Without one (no
                    // header row), cells are taken by position, and fields past the row's last
                    // column get an empty RowValue.
                    if (this.AllowDynamicColumns && this.m_ColumnIndexes!=null)
                    {
                        int posColumn = this.m_ColumnIndexes[i];
                        if (posColumn >= 0)
                        {
                            rvalue = new RowValue(dr[posColumn], this.Fields[i]);
                        }
                        else
                        {
                            rvalue = new RowValue();
                        }
                    }
                    else if ( i >= dr.Table.Columns.Count)
                    {
                        rvalue = new RowValue();
                    }
                    else 
                    {
                        rvalue = new RowValue(dr[i], this.Fields[i]);
                    }
                    if (this.AutoTrimFields == true)
                    {
                        object currentValue = rvalue.GetValue();
                        // Only string values are trimmed; numbers and dates pass through
                        // unchanged.
                        if (currentValue is string && currentValue != null)
                        {
                            rvalue.Value = ((string)currentValue).Trim();
                        }

                    }
                    // Each field gets one value per row, so the RowValues lists stay aligned row
                    // by row.
                    this.Fields[i].RowValues.Add(rvalue);
                }
                WriteToLogfile(m_CurrentRow);
                firstLines++;
                this.m_Rows++;
                this.m_CurrentRow++;
                this.m_AggregateRows++;

                // Caps the rows kept in m_dt, counted since setup. The first row makes m_Rows 1;
                // row 100000 makes it 100000 and is not stored, so at most 99,999 data rows are
                // kept. Later rows still reach the fields.
                if (m_Rows < 100000)
                {
                    m_dt.Rows.Add(dr);
                }
                RaiseEventAfterRowProcceeded();

                // In MassDataMode each call stops after one row, leaving the caller to call Read
                // again.
                if (this.Cancel == true || BaseAdapter.MassDataMode == true)
                {
                    break;
                }
                // A MaxRows of zero or less means there is no limit. m_CurrentRow restarts at 0 on
                // every call, so the limit applies per call. It is checked before the next row is
                // fetched, so the next call goes on with that row.
                if (MaxRows > 0 && MaxRows <= m_CurrentRow)
                {
                    break;
                }

                dr = ReadRow(m_dt, bInit);
            }
            // Zero means no row was read in this call, so the file and all its worksheets are
            // exhausted.
            return m_CurrentRow;
        }
    }
}
