/*
 * Reads rows from one worksheet of an Excel workbook through a late-bound `dynamic` automation
 * object and turns each row into a `DataRow`. Calling `ReadRow` with `initialize` true resolves
 * the row and column bounds from the parameters and selects the sheet. The sheet can be chosen by
 * a wildcard pattern matched against the sheet list, by name, or by numeric index. Each call then
 * resumes scanning at `m_CurrentRowIndex`, so the index fields carry the read position between
 * calls and the first call must initialize. `Dispose`, also reached from the finalizer, releases
 * Excel and deletes every file listed in `TempFiles`.
 */
#define TRACE
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Threading;
namespace TelveRio.Core.Adapter
{
    public partial class ExcelAdapter : BaseAdapter
    {
        private bool m_IsOpen;
        private CultureInfo m_OriginalCulture;
        private CultureInfo m_OriginalUICulture;
        private string m_CurrentFileName;
        private string m_CurrentSheetName;
        private string m_TempFileName;
        private string m_ExcelLanguage;
        private int m_CurrentColumnIndex;
        private int m_CurrentRowIndex;
        private int m_RowsInserted;
        private int m_RowsUpdated;
        private List<string> m_WorksheetNames;
        private bool m_RowIsEmpty;
        private bool m_IsWriting;
        private DataTypeFormat m_ExcelDataTypeFormat;
        private string m_Password;
        protected DataTable m_dt;
        private static int s_InstanceCount;
        /// <summary>
        /// The `static` Excel fields are shared by every instance in the process, unlike the `m_`
        /// Excel fields, which belong to one adapter.
        /// </summary>
        private static dynamic s_ExcelApplication;
        private static List<string> s_OpenedFiles;
        private dynamic m_ExcelApplication;
        private dynamic m_ActiveWorkbook;
        private dynamic m_ActiveSheet;
        protected bool m_SavePassword;
        private bool m_HasHeader;
        private bool m_ReadOnly;
        private int[] m_ColumnIndexes;
        private bool m_Visible;
        private bool m_DisplayAlerts;
        private bool m_ScreenUpdating;
        private bool m_UpdateLinks;
        private bool m_AutoFit;
        private bool m_IsOpenXmlFormat;
        private bool m_CultureChanged;
        private bool m_AutoRecoverEnabled;
        private bool m_SuppressOpen;
        private bool m_FirstLineFormatBold;
        private bool m_AllowDynamicColumns;
        private bool m_Override;
        private bool m_AddNewSheetsAtBeginning;
        private bool m_Update;
        private bool m_Append = true;
        private bool m_SupportAutoUpdateFields;
        private bool m_ClearRowsBeforeImport;
        private bool m_IsFirstRead = true;
        public List<string> TempFiles = new List<string>();
        private int m_FirstColumnIndex = -1;
        private int m_LastColumnIndex = -1;
        private int m_FirstRowIndex = -1;
        private int m_WriteRowIndex = -1;
        private int m_LastRowIndex = -1;
        /// <summary>
        /// Widest sheet column reached so far; `ReadRow` only ever raises it, so in open-ended
        /// column mode later rows are scanned at least as far as earlier ones.
        /// </summary>
        private int m_MaxColumnIndex = -1;
        /// <summary>
        /// Stays -1 until `ReadRow` builds a wildcard sheet list; from 0 upward it makes `ReadRow`
        /// take the sheet name from `m_WorksheetNames` instead of the raw parameter.
        /// </summary>
        private int m_WorksheetIndex = -1;
        private string m_WorkbookName = string.Empty;
        private string m_SheetName = string.Empty;
        private string m_Range = string.Empty;
        private string m_Template = string.Empty;
        private string m_Filter = string.Empty;
        private string m_DefaultColumnFrom = "A";
        private string m_DefaultColumnTo = "";
        private string m_DefaultRowFrom = "1";
        private string m_DefaultRowTo = "-1";
        private int m_DefaultStopAfterEmptyRows = 3;
        private bool m_AutoDetectTypes = true;
        private bool m_TrimValues = true;
        private bool m_CloseExcel = true;

        public ExcelAdapter()
        {
            // The cultures are taken from the thread that constructs the adapter, which need not
            // be the thread that later reads.
            m_OriginalCulture = Thread.CurrentThread.CurrentCulture;
            m_OriginalUICulture = Thread.CurrentThread.CurrentUICulture;
            m_HandleWork = AdapterWork.Both;
            m_HandleDirection = AdapterDirection.Both;
            m_Description = RM.GetString("ExcelAdapter_1000", new object[0]);
            InitDefaultParameters();
        }

        ~ExcelAdapter()
        {
            // Routing the finalizer to `Dispose` releases Excel and the temp files even when the
            // caller never disposes explicitly.
            Dispose();
        }

        public override void Dispose()
        {
            ReleaseExcel();
            foreach (string fileName in TempFiles)
            {
                // The existence check skips files already removed, and each delete has its own
                // catch, so one locked file is logged and the remaining files are still tried.
                if (File.Exists(fileName))
                {
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch (Exception ex)
                    {
                        FHTrace.Write(ex);
                    }
                }
            }
            // The base cleanup runs only after Excel is released and the temp files are handled.
            base.Dispose();
        }

        private bool IsNumeric(string value)
        {
            int result;
            // Parses with the current culture, so "3" is numeric but "3.0" and "" are not;
            // `ReadRow` uses this to decide whether a sheet name may be tried as an index.
            return int.TryParse(value, out result);
        }

        /// <summary>
        /// Returns the next non-empty row as a `NewRow` that is not added to `table`, so the caller
        /// must add it. Returns null once the row passes `RowTo`, or, when there is no `RowTo`,
        /// after `StopProcessingAfterEmptyRows` consecutive empty rows.
        /// </summary>
        private DataRow ReadRow(DataTable table, bool initialize)
        {
            DataRow dataRow = null;
            if (initialize)
            {
                m_FirstColumnIndex = GetColumnIndex(ReplaceParameter(ColumnFrom));
                // A last column index of zero or below is treated further down as "no fixed last
                // column", and the width then grows with the data.
                m_LastColumnIndex = GetColumnIndex(ReplaceParameter(ColumnTo));
                m_CurrentColumnIndex = m_FirstColumnIndex;
                m_MaxColumnIndex = m_LastColumnIndex;
                // `Convert.ToInt32` throws on non-numeric `RowTo` or `RowFrom` text; a `RowTo` of
                // zero or below means no fixed last row.
                m_LastRowIndex = Convert.ToInt32(ReplaceParameter(RowTo));
                m_FirstRowIndex = Convert.ToInt32(ReplaceParameter(RowFrom));
                m_CurrentRowIndex = m_FirstRowIndex;
                bool found = false;
                string text = ReplaceParameter(Worksheet).Trim();
                // The wildcard list is built only once, because later initializing calls find
                // `m_WorksheetNames` already set; a pattern of just "*" takes every sheet.
                if (m_WorksheetNames == null && text.Contains("*"))
                {
                    DataTable worksheets = GetWorksheets();
                    if (worksheets != null)
                    {
                        m_WorksheetIndex = 0;
                        m_WorksheetNames = new List<string>();
                        foreach (DataRow sheetRow in worksheets.Rows)
                        {
                            if (text != "*")
                            {
                                string sheetName = sheetRow["Worksheet"].ToString().ToUpper();
                                char[] separator = new char[] { '*' };
                                // The pattern is split on '*' and compared in upper case. A
                                // non-empty first part must be a prefix, and each later part must
                                // occur after the previous match. For example "SALES*EU" matches
                                // "SALES_EU" and also "SALES_EU_OLD", since nothing anchors the
                                // end, but not "EU_SALES".
                                string[] parts = text.ToUpper().Split(separator);
                                bool matches = true;
                                bool isFirst = true;
                                int position = 0;
                                for (int i = 0; i < parts.Length; i++)
                                {
                                    string part = parts[i];
                                    if (part.Length > 0)
                                    {
                                        if (isFirst)
                                        {
                                            isFirst = false;
                                            if (!sheetName.StartsWith(part))
                                            {
                                                matches = false;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            position = sheetName.IndexOf(part, position);
                                            if (position < 0)
                                            {
                                                matches = false;
                                                break;
                                            }
                                            position += part.Length;
                                        }
                                    }
                                    else
                                    {
                                        // An empty part, as from a leading '*', ends the prefix
                                        // requirement, so "*EU" matches any sheet containing "EU".
                                        isFirst = false;
                                    }
                                }
                                if (matches)
                                {
                                    m_WorksheetNames.Add(sheetRow["Worksheet"].ToString());
                                }
                            }
                            else
                            {
                                m_WorksheetNames.Add(sheetRow["Worksheet"].ToString());
                            }
                        }
                    }
                }
                if (m_WorksheetIndex >= 0)
                {
                    text = m_WorksheetNames[m_WorksheetIndex];
                }
                try
                {
                    // The lookup by name is tried first, so a sheet named "2" is found by its name
                    // before the text is ever read as an index.
                    ActiveSheet = ActiveWorkbook.Worksheets[text];
                    found = true;
                }
                catch (Exception ex)
                {
                    FHTrace.Write(ex);
                    if (IsNumeric(text))
                    {
                        try
                        {
                            int index = Convert.ToInt32(text);
                            // Runs only when the name lookup throws and the text parses as an
                            // integer; Excel's `Worksheets` collection is indexed from 1.
                            ActiveSheet = ActiveWorkbook.Worksheets[index];
                            found = true;
                        }
                        catch (Exception ex2)
                        {
                            FHTrace.Write(ex2);
                        }
                    }
                }
                if (!found)
                {
                    throw new Exception(string.Format(RM.GetString("ExcelAdapter_1007", new object[0]), text, FullFilename));
                }
            }
            // The empty-row counter starts at zero on every call, so blank rows skipped by an
            // earlier call do not count toward the stop limit.
            int emptyRows = 0;
            while (true)
            {
                m_RowIsEmpty = true;
                m_CurrentColumnIndex = m_FirstColumnIndex;
                // `column` is the `DataTable` position and `m_CurrentColumnIndex` the sheet
                // column; they differ by the starting column offset.
                int column = 0;
                while (true)
                {
                    bool cellIsEmpty = true;
                    dynamic cell = ActiveSheet.Cells(m_CurrentRowIndex, m_CurrentColumnIndex);
                    object value = cell.Value2;
                    if (value != null)
                    {
                        cellIsEmpty = false;
                        m_RowIsEmpty = false;
                        // `Value2` returns dates as plain doubles. When the number format contains
                        // one of the listed token pairs, the double is converted as an OLE
                        // Automation date; for example, "dd/mm/yyyy" becomes "DD/MM/YYYY", which
                        // contains "DD".
                        if (value.GetType() == typeof(double))
                        {
                            string format = cell.NumberFormat.ToString().ToUpper();
                            if (format != "STANDARD")
                            {
                                if (format.IndexOf("HH") >= 0 || format.IndexOf("MM") >= 0 || format.IndexOf("DD") >= 0 || format.IndexOf("SS") >= 0 || format.IndexOf("YY") >= 0 || format.IndexOf("JJ") >= 0 || format.IndexOf("TT") >= 0)
                                {
                                    value = DateTime.FromOADate(Convert.ToDouble(value));
                                }
                            }
                        }
                    }
                    if (m_MaxColumnIndex < m_CurrentColumnIndex)
                    {
                        m_MaxColumnIndex = m_CurrentColumnIndex;
                    }
                    if (ColumnTo == string.Empty)
                    {
                        // With no `ColumnTo`, the scan stops at the first empty cell at or beyond
                        // the widest column seen. If earlier rows reached column 4, an empty
                        // column 3 still yields a value slot and scanning continues.
                        if (cellIsEmpty && m_CurrentColumnIndex >= m_MaxColumnIndex)
                        {
                            break;
                        }
                    }
                    if (table.Columns.Count <= column)
                    {
                        // Columns are added by position the first time any row reaches them, typed
                        // as `object` and named after the sheet column, so the column count only
                        // grows.
                        table.Columns.Add(GetColumnName(m_CurrentColumnIndex), typeof(object));
                    }
                    if (!m_RowIsEmpty)
                    {
                        // The row is created only after the first non-empty cell. Cells before
                        // that are never assigned and keep the row's default value.
                        if (dataRow == null)
                        {
                            dataRow = table.NewRow();
                        }
                        dataRow[column] = value;
                    }
                    m_CurrentColumnIndex++;
                    column++;
                    // With a fixed last column, the range is inclusive: from column 1 to column 3,
                    // it reads 1, 2 and 3, then stops.
                    if (m_LastColumnIndex > 0 && m_CurrentColumnIndex > m_LastColumnIndex)
                    {
                        break;
                    }
                    // In open-ended mode this ends a row that is still empty once it reaches the
                    // widest column; rows with data stop through the empty-cell rule above.
                    if (m_LastColumnIndex <= 0 && m_CurrentColumnIndex >= m_MaxColumnIndex && m_RowIsEmpty)
                    {
                        break;
                    }
                }
                // The row index advances before the checks, so the next call starts at the
                // following row.
                m_CurrentRowIndex++;
                if (!m_RowIsEmpty)
                {
                    emptyRows = 0;
                }
                else
                {
                    emptyRows++;
                }
                // `m_CurrentRowIndex - 1` is the row just read. With `RowTo` 10, row 10 is
                // returned, but the next call reads row 11, finds 11 > 10 and returns null,
                // discarding any data in row 11.
                if (m_LastRowIndex > 0 && m_CurrentRowIndex - 1 > m_LastRowIndex)
                {
                    return null;
                }
                // Without `RowTo`, fewer consecutive empty rows than the limit are skipped; with a
                // limit of 3, two blank rows followed by data still return the data row.
                if (m_LastRowIndex <= 0 && m_RowIsEmpty && emptyRows >= StopProcessingAfterEmptyRows)
                {
                    return null;
                }
                if (!m_RowIsEmpty)
                {
                    return dataRow;
                }
            }
        }
    }
}
