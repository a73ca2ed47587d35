/*
 * Opens the workbook this adapter writes to or reads from, creating it first when needed. It picks
 * the target path, which is the real file or, in test mode, a temporary file. On that path it may
 * delete or lock-check an existing file, switch the thread culture and start Excel. A missing file
 * gets a workbook with one sheet, which is saved and closed so the common open step loads it. The
 * shared s_OpenedFiles set of upper-cased paths makes later calls for the same file in the run
 * skip the delete, the lock check and the reopen.
 */
namespace TelveRio.Core.Adapter
{
    using TelveRio.Core;
    using Microsoft.Win32;
    using System;
    using System.Globalization;
    using System.IO;
    using System.Management;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows.Forms;

    public partial class ExcelAdapter : BaseAdapter
    {
        
        /// <summary>
        /// Opens an Excelfile and prepares it.
        /// 
        /// If the file does not exist yet, a new workbook with a single worksheet named as declared in the
        /// definition is created and saved before it is opened.
        /// </summary>
        /// <param name="readOnly">Opens the workbook read only.</param>
        private void OpenWorkbook(bool readOnly)
        {
            // When m_SuppressOpen is set, nothing is opened, created or recorded.
            if (!m_SuppressOpen)
            {
                string path = FullFilename;
                string password = ReplaceParameter(this.Password);
                if (!OnlyTest)
                {
                    // With overwrite on, an existing file not yet opened in this run is removed so
                    // a fresh workbook is built below; files already in s_OpenedFiles are kept so a
                    // second open in the same run does not wipe earlier output.
                    if (!readOnly && Override && System.IO.File.Exists(path) && !s_OpenedFiles.Contains(path.ToUpper()))
                    {
                        // A delete failure is traced and rethrown, so the open stops before Excel
                        // is started.
                        try
                        {
                            System.IO.File.Delete(Path.GetFullPath(FullFilename));
                        }
                        catch (Exception exception)
                        {
                            FHTrace.Write(exception);
                            throw exception;
                        }
                    }
                    else if (!Override && System.IO.File.Exists(path) && !s_OpenedFiles.Contains(path.ToUpper()) && (int)this.Definition.DefinitionType == 0)
                    {
                        // Opening with FileShare.None fails if another process holds the file, so
                        // a locked workbook is reported here, traced and rethrown, before any
                        // Excel work is done.
                        try
                        {
                            FileStream stream = File.Open(Path.GetFullPath(FullFilename), FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                            if (stream != null)
                            {
                                stream.Close();
                            }
                        }
                        catch (Exception exception2)
                        {
                            FHTrace.Write(exception2);
                            throw exception2;
                        }
                    }
                }
                else if ((Override || !File.Exists(FullFilename)))
                {
                    // In test mode the real file is left untouched and output goes to a temporary
                    // file that keeps the original extension.
                    path = Path.Combine(new string[] { Config.GetTempFileName(true) + Path.GetExtension(FullFilename) });
                    // A non-Excel extension gets ".xlsx" appended, e.g. a temp name plus ".csv"
                    // becomes "name.csv.xlsx", which then counts as Open XML format below.
                    if (!((path.ToLower().EndsWith(".xls") || path.ToLower().EndsWith(".xlsx"))))
                    {
                        path += ".xlsx";
                    }
                    this.m_TempFileName = path;
                    // The temp path is added to TempFiles.
                    TempFiles.Add(this.m_TempFileName);
                }
                string currentCulture = Thread.CurrentThread.CurrentCulture.Name.ToUpper();
                // The thread culture is switched before Excel starts so the automation calls run
                // under the chosen language; m_CultureChanged records that it was switched.
                if ((ExcelLanguage.Length > 0) && (currentCulture != ExcelLanguage.ToUpper().Trim()))
                {
                    this.m_CultureChanged = true;
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(ExcelLanguage);
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(ExcelLanguage);
                }
                this.OpenExcelApplication();
                string excelVersion = (string)ExcelApplication.Version;
                // The format flag follows only the final path's extension, so a test-mode temp
                // file follows the original file's type.
                if (Path.GetExtension(path).ToLower() == ".xls")
                {
                    this.m_IsOpenXmlFormat = false;
                }
                else
                {
                    this.m_IsOpenXmlFormat = true;
                }
                if (!readOnly && !File.Exists(path))
                {
                    object fileFormat = Type.Missing;
                    if ((!this.m_IsOpenXmlFormat && (excelVersion.CompareTo("12.0") >= 0)))
                    {
                        fileFormat = 56;
                    }
                    ExcelApplication.Workbooks.Add();
                    int sheetCount = Convert.ToInt32(ExcelApplication.ActiveWorkbook.Sheets.Count);
                    if (sheetCount == 0)
                    {
                        ExcelApplication.ActiveWorkbook.Sheets.Add();
                    }
                    // Walking from the last sheet down keeps lower indices valid while sheets are
                    // deleted; only sheet 1 survives and is renamed to the worksheet name.
                    for (int i = sheetCount; i > 0; i--)
                    {
                        if (i == 1)
                        {
                            ExcelApplication.ActiveWorkbook.Sheets[i].Name = ReplaceParameter(Worksheet);
                        }
                        else
                        {
                            ExcelApplication.ActiveWorkbook.Sheets[i].Delete();
                        }
                    }
                    // The new file is saved with the password and closed at once; the adapter's
                    // sheet and workbook references are cleared so nothing points at the closed
                    // workbook.
                    ExcelApplication.ActiveWorkbook.SaveAs(path, fileFormat, password);
                    ExcelApplication.ActiveWorkbook.Close(false);
                    this.ActiveSheet = null;
                    this.ActiveWorkbook = null;
                }
                // Paths are compared upper-cased, so "Out.xlsx" and "OUT.XLSX" count as the same
                // file and are opened only once per run.
                if (!s_OpenedFiles.Contains(path.ToUpper()) && File.Exists(path))
                {
                    if ((int)this.Definition.DefinitionType == 0)
                    {
                        readOnly = false;
                    }
                    ExcelApplication.Workbooks.Open(path, 3, readOnly, Type.Missing, password);
                }
                // The path is recorded even when a read-only request found no file and nothing was
                // opened.
                s_OpenedFiles.Add(path.ToUpper());
            }
        }
    }
}
