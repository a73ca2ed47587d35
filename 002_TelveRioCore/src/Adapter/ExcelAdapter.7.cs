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
            if (!suppressOpen)
            {
                string path = this.GetFileName();
                string password = ReplaceParameter(this.Password);
                if (!OnlyTest)
                {
                    // With overwrite on, an existing file not yet opened in this run is removed so
                    // a fresh workbook is built below; files already in openedFiles are kept so a
                    // second open in the same run does not wipe earlier output.
                    if (!readOnly && base.Override && System.IO.File.Exists(path) && !openedFiles.Contains(path.ToUpper()))
                    {
                        try
                        {
                            System.IO.File.Delete(Path.GetFullPath(this.GetFileName()));
                        }
                        catch (Exception exception)
                        {
                            FHTrace.Write(exception);
                            throw exception;
                        }
                    }
                    else if (!base.Override && System.IO.File.Exists(path) && !openedFiles.Contains(path.ToUpper()) && (int)this.Definition.DefinitionType == 0)
                    {
                        try
                        {
                            // Opening with FileShare.None fails if another process holds the file,
                            // so a locked target is reported here instead of later inside Excel.
                            FileStream stream = File.Open(Path.GetFullPath(this.GetFileName()), FileMode.Open, FileAccess.ReadWrite, FileShare.None);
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
                else if ((base.Override || !File.Exists(this.GetFileName())))
                {
                    path = Path.Combine(new string[] { Config.GetTempFileName(true) + Path.GetExtension(this.GetFileName()) });
                    // Excel needs a known extension to pick a format, so anything else falls back
                    // to .xlsx.
                    if (!((path.ToLower().EndsWith(".xls") || path.ToLower().EndsWith(".xlsx"))))
                    {
                        path += ".xlsx";
                    }
                    this.tempFileName = path;
                    TempFiles.Add(this.tempFileName);
                }
                string currentCulture = Thread.CurrentThread.CurrentCulture.Name.ToUpper();
                // The thread culture is switched before Excel starts so the automation calls run
                // under the chosen language; cultureChanged records that it was switched.
                if ((ExcelLanguage.Length > 0) && (currentCulture != ExcelLanguage.ToUpper().Trim()))
                {
                    this.cultureChanged = true;
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(ExcelLanguage);
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(ExcelLanguage);
                }
                this.StartExcel();
                string excelVersion = (string)excelApplication.Version;
                if (Path.GetExtension(path).ToLower() == ".xls")
                {
                    this.isOpenXmlFormat = false;
                }
                else
                {
                    this.isOpenXmlFormat = true;
                }
                if (!readOnly && !File.Exists(path))
                {
                    object fileFormat = Type.Missing;
                    // Version 12.0 and later default to the newer format, so an .xls target needs
                    // the explicit legacy format code; older versions write .xls by default.
                    if ((!this.isOpenXmlFormat && (excelVersion.CompareTo("12.0") >= 0)))
                    {
                        fileFormat = 0x38;
                    }
                    excelApplication.Workbooks.Add();
                    int sheetCount = Convert.ToInt32(excelApplication.ActiveWorkbook.Sheets.Count);
                    // A new workbook may start with no sheets, so one is added; sheetCount is not
                    // updated, so the loop below then does nothing.
                    if (sheetCount == 0)
                    {
                        excelApplication.ActiveWorkbook.Sheets.Add();
                    }
                    // Counting down keeps the remaining indexes valid while sheets are deleted,
                    // leaving only sheet 1, renamed to the declared worksheet.
                    for (int i = sheetCount; i > 0; i--)
                    {
                        if (i == 1)
                        {
                            excelApplication.ActiveWorkbook.Sheets[i].Name = ReplaceParameter(Worksheet);
                        }
                        else
                        {
                            excelApplication.ActiveWorkbook.Sheets[i].Delete();
                        }
                    }
                    excelApplication.ActiveWorkbook.SaveAs(path, fileFormat, password);
                    excelApplication.ActiveWorkbook.Close(false);
                    this.ActiveSheet = null;
                    this.ActiveWorkbook = null;
                }
                if (!this.openedFiles.Contains(path.ToUpper()) && File.Exists(path))
                {
                    // For this definition type the workbook is always opened writable, whatever
                    // readOnly was passed.
                    if ((int)this.Definition.DefinitionType == 0)
                    {
                        readOnly = false;
                    }
                    excelApplication.Workbooks.Open(path, 3, readOnly, Type.Missing, password);
                }
                // Paths are stored upper-cased so later checks ignore case.
                this.openedFiles.Add(path.ToUpper());
            }
        }
    }
}
