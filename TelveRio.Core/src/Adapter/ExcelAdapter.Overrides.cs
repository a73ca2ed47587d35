/*
 * Wraps an Excel workbook as a data adapter: it looks up single values with VLOOKUP, saves and
 * loads its settings as XML, shows run results, opens the workbook and cleans up after runs. Every
 * Excel access goes through Open, which opens write definitions for writing and all others
 * read-only. On writes it also selects the worksheet, and it retries once with ExcelLanguage set
 * to "en-US" if the first attempt fails. SaveXML and LoadXML write and read matching child
 * elements under the CurrentNode that the base class sets up. ShowResults, CleanUp and the run
 * code share the result table m_dt, the row counters and m_TempFileName, and CleanUp with bInit
 * true resets them for the next run.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Xml;

namespace TelveRio.Core.Adapter
{
    public partial class ExcelAdapter : BaseAdapter
    {
        /// <summary>
        /// Looks up a value with VLOOKUP in a worksheet range.
        /// Table is in the form "Worksheet!Range", where is in the form "DataType:LookupValue"
        /// and fieldname is the column index within the range.
        /// The worksheet may also be given by its number.
        /// </summary>
        public override object Lookup(string table, string fieldname, string where, string orderby)
        {
            // The resolved table text is split at the first "!": "Sheet1!A1:C20" gives the sheet
            // "Sheet1" and the range "A1:C20". Without a "!", IndexOf returns -1 and Substring(0,
            // -1) throws ArgumentOutOfRangeException before Excel is opened.
            string stablename = ReplaceParameter(table);
            int iof = stablename.IndexOf("!");
            string sDatabase = stablename.Substring(0, iof).Trim();
            string sTable = stablename.Substring(iof + 1).Trim();

            // Only the first ":" splits, so the lookup value may itself contain colons:
            // "String:a:b" gives the type "String" and the value "a:b". A where text with no ":"
            // throws in the same way as above.
            iof = where.IndexOf(":");
            string sType = where.Substring(0, iof).Trim();
            string lookupvalue = where.Substring(iof + 1);

            // The workbook must be open before ActiveWorkbook is enumerated.
            Open();

            dynamic oWorksheet = null;
            // Names are compared case-insensitively, and the first matching sheet wins.
            foreach (dynamic sheet in ActiveWorkbook.Worksheets) {
                if (((string)sheet.Name).Equals(sDatabase, StringComparison.OrdinalIgnoreCase))
                {
                    oWorksheet = sheet;
                    break;
                }
            }

            // A number is tried as a sheet index only when no sheet carries that text as its name.
            // Excel's Sheets collection is 1-based, so "2" picks the second sheet. An index out of
            // range is logged, and the lookup then fails below.
            if (oWorksheet == null && IsNumeric(sDatabase))
            {
                try
                {
                    oWorksheet = ActiveWorkbook.Sheets[Convert.ToInt32(sDatabase)];
                    sDatabase = oWorksheet.Name;
                }
                catch (Exception exc)
                {
                    FHTrace.Write(exc);
                }
            }

            if (oWorksheet == null)
                throw new Exception(String.Format(RM.GetString("ExcelAdapter_1010"), sDatabase));

            object ret = null;
            try
            {
                // A temporary field gives RowValue the declared type, so VLOOKUP receives a typed
                // value rather than the raw text.
                ExcelAdapterField field = (ExcelAdapterField)NewField();
                field.Adapter = this;
                DataType datatype;
                // The TryParse result is ignored and the match is case-sensitive, so an unknown
                // type name leaves datatype at default(DataType).
                Enum.TryParse<DataType>(sType, out datatype);
                field.DataType = datatype;
                RowValue rowvalue = new RowValue(lookupvalue, field);

                // The last argument false asks for an exact match, and fieldname is the 1-based
                // column inside the range. A value that is not found makes
                // WorksheetFunction.VLookup throw. A non-numeric fieldname also throws. Both are
                // logged, raised as a warning and end with a null result.
                ret = ExcelApplication.WorksheetFunction.VLookup(rowvalue.GetTypedValue(),
                                                                 oWorksheet.Range(sTable),
                                                                 Convert.ToInt32(fieldname), false);
            }
            catch (Exception exc)
            {
                FHTrace.Write(exc);
                RaiseFHMessageWarning(exc.Message);
            }

            return ret;
        }

        /// <summary>
        /// Lookup casts the result of this factory to ExcelAdapterField, so it must keep returning
        /// that type.
        /// </summary>
        public override Field NewField()
        {
            return new ExcelAdapterField();
        }

        public override void SaveXML(XmlNode node)
        {
            // Nothing of this adapter is written when CurrentNode is still null after the base
            // call.
            base.SaveXML(node);
            if (CurrentNode == null)
                return;

            // Workbook = Database
            XmlNode subnode = CreateNode("Workbook", Workbook);
            CurrentNode.AppendChild(subnode);
            // Sheet = Table
            subnode = CreateNode("Worksheet");
            // The worksheet is written through SetNodeValueString, and LoadXML reads it back with
            // GetNodeValueString.
            SetNodeValueString(subnode, Worksheet);
            CurrentNode.AppendChild(subnode);
            subnode = CreateNode("Override", Override);
            CurrentNode.AppendChild(subnode);
            subnode = CreateNode("Update", Update);
            // The attribute is always written as true. LoadXML reads it into
            // m_SupportAutoUpdateFields and falls back to false when it is absent.
            SetNodeAttribute(subnode, "SupportAutoUpdateFields", true);
            CurrentNode.AppendChild(subnode);
            subnode = CreateNode("Append", Append);
            CurrentNode.AppendChild(subnode);
            subnode = CreateNode("ClearRowsBeforeImport", ClearRowsBeforeImport);
            CurrentNode.AppendChild(subnode);
            subnode = CreateNode("FirstLineFieldNames", FirstLineFieldNames);
            CurrentNode.AppendChild(subnode);
            subnode = CreateNode("FirstLineFormatBold", FirstLineFormatBold);
            CurrentNode.AppendChild(subnode);
            subnode = CreateNode("AllowDynamicColumns", AllowDynamicColumns);
            CurrentNode.AppendChild(subnode);
            subnode = CreateNode("ColumnFrom", ColumnFrom);
            CurrentNode.AppendChild(subnode);
            subnode = CreateNode("ColumnTo", ColumnTo);
            CurrentNode.AppendChild(subnode);
            subnode = CreateNode("RowFrom", RowFrom);
            CurrentNode.AppendChild(subnode);
            subnode = CreateNode("RowTo", RowTo);
            CurrentNode.AppendChild(subnode);
            subnode = CreateNode("StopProcessingAfterEmptyRows", StopProcessingAfterEmptyRows);
            CurrentNode.AppendChild(subnode);
            subnode = CreateNode("AddNewSheetsAtBeginning", AddNewSheetsAtBeginning);
            CurrentNode.AppendChild(subnode);
            // The flag and the password are written only when SavePassword is set. On load a
            // missing SavePassword element keeps the current value.
            if (SavePassword)
            {
                subnode = CreateNode("SavePassword", SavePassword);
                CurrentNode.AppendChild(subnode);
                try
                {
                    // only saves when SavePassword
                    Crypt crypt = new Crypt("4.3.8");
                    // If encryption fails, the error is logged and no Password element is written,
                    // but the SavePassword element has already been appended.
                    subnode = CreateNode("Password", crypt.Encrypt(Password, true));
                    CurrentNode.AppendChild(subnode);
                }
                catch (Exception exc)
                {
                    FHTrace.Write(exc);
                }
            }
        }

        public override void LoadXML(XmlNode node)
        {
            base.LoadXML(node);
            if (CurrentNode == null)
                return;

            // Workbook = Database
            XmlNode subnode = null;
            subnode = CurrentNode.SelectSingleNode("Workbook");
            Workbook = GetNodeValue(subnode, "");
            // A missing or empty Workbook element falls back to the older Database element.
            if (Workbook.Length == 0) // compatibility
            {
                subnode = CurrentNode.SelectSingleNode("Database");
                Workbook = GetNodeValue(subnode, "");
            }

            // Sheet = Table
            subnode = CurrentNode.SelectSingleNode("Worksheet");
            Worksheet = GetNodeValueString(subnode);
            subnode = CurrentNode.SelectSingleNode("Override");
            Override = GetNodeValueBoolean(subnode, Override);
            subnode = CurrentNode.SelectSingleNode("Update");
            Update = GetNodeValueBoolean(subnode, Update);
            // The attribute is read from the Update element fetched on the line above.
            m_SupportAutoUpdateFields = GetNodeAttributeBoolean(subnode, "SupportAutoUpdateFields", false);
            subnode = CurrentNode.SelectSingleNode("Append");
            Append = GetNodeValueBoolean(subnode, Append);
            subnode = CurrentNode.SelectSingleNode("ClearRowsBeforeImport");
            ClearRowsBeforeImport = GetNodeValueBoolean(subnode, ClearRowsBeforeImport);
            // Every loaded configuration ends up with at least one write mode. For example,
            // Append=false with Update=false turns into Append=true plus
            // ClearRowsBeforeImport=true, whatever ClearRowsBeforeImport was loaded as.
            if (!Append && !Update)
            {
                Append = true;
                ClearRowsBeforeImport = true;
            }
            subnode = CurrentNode.SelectSingleNode("FirstLineFieldNames");
            FirstLineFieldNames = GetNodeValueBoolean(subnode, FirstLineFieldNames);
            subnode = CurrentNode.SelectSingleNode("FirstLineFormatBold");
            FirstLineFormatBold = GetNodeValueBoolean(subnode, FirstLineFormatBold);
            subnode = CurrentNode.SelectSingleNode("AllowDynamicColumns");
            AllowDynamicColumns = GetNodeValueBoolean(subnode, AllowDynamicColumns);
            subnode = CurrentNode.SelectSingleNode("ColumnFrom");
            // ColumnFrom and ColumnTo fall back to fixed values ("A" and empty) when missing. Most
            // of the other settings keep their current values as the default.
            ColumnFrom = GetNodeValue(subnode, "A");
            subnode = CurrentNode.SelectSingleNode("ColumnTo");
            ColumnTo = GetNodeValue(subnode, "");
            subnode = CurrentNode.SelectSingleNode("RowFrom");
            RowFrom = GetNodeValue(subnode, RowFrom);
            subnode = CurrentNode.SelectSingleNode("RowTo");
            RowTo = GetNodeValue(subnode, RowTo);
            subnode = CurrentNode.SelectSingleNode("StopProcessingAfterEmptyRows");
            StopProcessingAfterEmptyRows = GetNodeValueInteger(subnode, StopProcessingAfterEmptyRows);
            subnode = CurrentNode.SelectSingleNode("AddNewSheetsAtBeginning");
            AddNewSheetsAtBeginning = GetNodeValueBoolean(subnode, AddNewSheetsAtBeginning);
            subnode = CurrentNode.SelectSingleNode("SavePassword");
            SavePassword = GetNodeValueBoolean(subnode, SavePassword);
            if (SavePassword)
            {
                // The password is restored only when SavePassword is set and the element holds
                // text. Otherwise, or when decryption fails (which is logged), Password keeps its
                // previous value.
                subnode = CurrentNode.SelectSingleNode("Password");
                if (subnode != null)
                {
                    string s = GetNodeValue(subnode);
                    if (s.Length != 0)
                    {
                        try
                        {
                            Crypt crypt = new Crypt(Definition.Flow.Version);
                            Password = crypt.Decrypt(s, true);
                        }
                        catch (Exception err)
                        {
                            FHTrace.Write(err);
                        }
                    }
                }
            }
        }

        public override void ShowResults(bool bNoRun, string step = "")
        {
            string s = String.Empty;

            if (Definition.DefinitionType == DefinitionType.Write)
            {
                // The data table is shown only after a completed run. A completed run with no rows
                // warns the user and returns without opening a window.
                if (HasStartWork && HasEndWork)
                {
                    if ((m_dt != null) && (m_dt.Rows.Count != 0))
                    {
                        if (!bNoRun)
                            s = RM.GetString("ExcelAdapter_1019");
                    }
                    else
                    {
                        s = RM.GetString("ExcelAdapter_1018");
                        MessageBox.Show(s, Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
                else
                {
                    // The default button is No, so pressing Enter cancels the test run.
                    if (MessageBox.Show(RM.GetString("ExcelAdapter_1017"), Config.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                        return;

                    // test this definition (in no writing mode)
                    OnlyTest = true;
                    try
                    {
                        // The test runs the whole flow through a new Fitter rather than calling
                        // this adapter's DoWork directly.
                        Fitter fitter = new Fitter(Definition.Flow);
                        fitter.InitDefinition();
                        fitter.DoWork(1000);
                    }
                    catch (Exception err)
                    {
                        FHTrace.Write(err);
                        throw err;
                    }
                }
            }
            else if (Definition.DefinitionType == DefinitionType.Read)
            {
                // disabling mass data mode
                bool bMassDataMode = MassDataMode;
                // Mass data mode is switched off only for this run and restored afterwards.
                MassDataMode = false;
                DoWork(1000);
                MassDataMode = bMassDataMode;
                s = RM.GetString("ExcelAdapter_1020");
            }


            // Show Results
            if (m_dt != null)
            {
                // A filled table opens a non-modal window owned by Config.Designer, which is kept
                // in Config.ResultWindows. Without a table, only a message box with the row count
                // appears.
                ShowDataTableResults f = new ShowDataTableResults();
                f.Adapter = this;
                f.Step = step;
                f.DatabaseMode = false;
                f.DataTable = DataTable;
                f.AggregateRows = AggregateRows;

                f.RowsInserted = m_RowsInserted;
                f.RowsUpdated = m_RowsUpdated;

                // m_TempFileName takes precedence over the workbook file name for both the SQL and database
                // fields of the result window.
                if (m_TempFileName == null)
                {
                    f.SQL = FullFilename;
                    f.Database = FullFilename;
                }
                else
                {
                    f.SQL = m_TempFileName;
                    f.Database = m_TempFileName;
                }

                f.FilenameSuffix = ReplaceParameter(Worksheet);
                f.Message = s;
                f.Show(Config.Designer);

                Config.ResultWindows.Add(f);
            }
            else
            {
                if (Rows > 0)
                {
                    // With Rows = 25, the formatted message reports 25 rows. Zero or fewer rows
                    // gives the warning below instead.
                    s = String.Format(RM.GetString("ExcelAdapter_1022"), Rows);
                    MessageBox.Show(s, Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    s = RM.GetString("ExcelAdapter_1021");
                    MessageBox.Show(s, Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        protected override DialogResult ShowConfigDialog()
        {
            ExcelAdapterConfig f = new ExcelAdapterConfig();
            f.Adapter = this;
            return f.ShowDialog();
        }

        private void Open()
        {
            // Only write definitions open the workbook for writing. Read and any other definition
            // type open it read-only.
            bool readonly1 = true;
            if (Definition.DefinitionType == DefinitionType.Write)
                readonly1 = false;
            Open(readonly1);
        }

        private void Open(bool bReadOnly)
        {
            // Start a new workbook in Excel
            try
            {
                CreateExcel(bReadOnly);
            }
            catch (Exception exc)
            {
                // After a failure the Excel application reference is dropped and the language is
                // forced to "en-US" before one retry. A second failure propagates to the caller.
                FHTrace.Write(exc);
                m_ExcelApplication = null;
                ExcelLanguage = "en-US";
                CreateExcel(bReadOnly);
            }
        }

        /// <summary>
        /// Opens the workbook; for writing, the declared worksheet is selected (or added) too.
        /// </summary>
        private void CreateExcel(bool bReadOnly)
        {
            // The worksheet can be selected only after the workbook is open, and read-only opens
            // skip the selection.
            OpenWorkbook(bReadOnly);
            if (!bReadOnly)
            {
                SelectWorksheet();
            }
        }

        public bool TryConnect()
        {
            try
            {
                // This opens read-only and closes again as a connection test. Any failure is
                // logged, shown as an error box and turned into a false return instead of an
                // exception.
                Open(true);
                CloseExcel();
            }
            catch (Exception err)
            {
                FHTrace.Write(err);
                MessageBox.Show(err.Message, Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        public DataTable GetSchema()
        {
            // The empty string is passed as the schema argument.
            return GetSchema("");
        }

        public DataTable GetSchema(string schema)
        {
            return GetWorkbookSchema(schema);
        }

        public override void CleanUp(bool bInit)
        {
            if (!bInit)
            {
                // Saving happens only at the end of a run (bInit false) and only for write
                // definitions.
                if (Definition.DefinitionType == DefinitionType.Write)
                {
                    // A write definition saves unless it was a test run; a test run still saves
                    // when m_TempFileName is set.
                    if (!OnlyTest || (m_TempFileName != null))
                    {
                        SaveExcel();
                    }
                }
            }

            // SaveExcel must run before ReleaseExcel, because the workbook is released here in
            // both the init and the end-of-run case.
            base.CleanUp(bInit);
            ReleaseExcel();

            if (bInit)
            {
                // On init the previous result table is disposed, so ShowResults sees no table
                // until a new run fills it.
                if (m_dt != null)
                    m_dt.Dispose();
                m_dt = null;

                // The current indexes restart at 0. The first, last, write and maximum indexes and
                // the worksheet index go back to -1, and the counters go back to 0.
                m_CurrentColumnIndex = 0;
                m_CurrentRowIndex = 0;
                m_FirstColumnIndex = -1;
                m_LastColumnIndex = -1;
                m_FirstRowIndex = -1;
                m_WriteRowIndex = -1;
                m_LastRowIndex = -1;
                m_MaxColumnIndex = -1;
                m_RowsInserted = 0;
                m_RowsUpdated = 0;
                m_WorksheetNames = null;
                m_WorksheetIndex = -1;
                // Clearing the temp file name makes ShowResults fall back to FullFilename and
                // makes a later test run skip saving.
                m_TempFileName = null;
            }
        }
    }
}
