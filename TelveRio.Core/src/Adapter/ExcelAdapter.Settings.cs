/*
 * Part of the Excel adapter that holds its configurable settings. It finds the open workbook that
 * matches the configured file, using the adapter's filename or temporary filename. It reports
 * whether the workbook or sheet settings differ from the names last recorded, fills in fallback
 * values for a few settings, and prefixes formatted field values with their data type.
 */
#define TRACE

using System;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;

namespace TelveRio.Core.Adapter
{
  public partial class ExcelAdapter : BaseAdapter
  {
    #region Parameters

    dynamic ActiveWorkbook
    {
      get
      {
        // The lookup runs only while no workbook is cached and an Excel application exists. If
        // nothing matches, the field stays null and the search is repeated on the next read. The
        // setter can assign or clear the cached value directly.
        if ( m_ActiveWorkbook == null && m_ExcelApplication != null ) {
          // Excel's Workbooks collection is 1-based, so counting starts at 1. When the third open
          // workbook matches, the loop breaks with the index at 3.
          int workbookIndex = 1;
          bool found = false;

          foreach (dynamic wb in ExcelApplication.Workbooks)
          {
            String dWorkbookFullName = wb.FullName;

            if ( dWorkbookFullName == FullFilename || dWorkbookFullName == m_TempFileName)
            {
              found = true;
              break;
            }
            workbookIndex++;
          }
          // The first pass compares full paths. The fallback compares only file names, so a
          // workbook with the same name opened from another folder is also accepted.
          if (!found)
          {
            // The failed first pass left the index one past the last workbook, so it must be reset
            // before counting again.
            workbookIndex = 1;
            foreach (dynamic wb in ExcelApplication.Workbooks)
            {
              String dMyDocument = System.IO.Path.GetFileName(wb.FullName);

              if (dMyDocument == System.IO.Path.GetFileName(FullFilename) || dMyDocument == System.IO.Path.GetFileName(m_TempFileName))
              {
                found = true;
                break;
              }
              workbookIndex++;
            }
          }
          if (found)
          {
            // The index is used only when a match broke out of a loop, which keeps it inside the
            // collection's range.
            m_ActiveWorkbook = ExcelApplication.Workbooks[workbookIndex];
          }
        }

        return m_ActiveWorkbook;
      }
      set
      {
        m_ActiveWorkbook = value;
      }
    }

    [Description("If the password in the definition to be saved? Note: The password is stored encrypted!")]
    [DefaultValue(false)]
    public bool SavePassword
    {
      get
      {
        return m_SavePassword;
      }
      set
      {
        m_SavePassword = value;
      }
    }

    [Description("The password to open the excel workbook")]
    [PasswordPropertyText(true)]
    [DefaultValue("")]
    public string Password
    {
      get { return m_Password; }
      set { m_Password = value; }
    }

    private bool workbookChanged()
    {
      bool retVal = false;
      // Compares the configured filename with the one last recorded in m_CurrentFileName. Any
      // difference, including a change of case, counts as a change.
      if (FullFilename != m_CurrentFileName)
      {
        retVal = true;
      }
      return retVal;
    }

    private bool worksheetChanged()
    {
      bool retVal = false;
      // The configured sheet name is passed through ReplaceParameter before it is compared, so the
      // processed name is matched against m_CurrentSheetName.
      if ( ReplaceParameter(Worksheet) != m_CurrentSheetName)
      {
        retVal = true;
      }
      return retVal;
    }

    [Description("Open this Workbook")]
    [DefaultValue("")]
    [Browsable(true)]
    public string Workbook
    {
      get { return m_WorkbookName; }
      set { m_WorkbookName = value; }
    }

    [Description("Use this Worksheet")]
    [DefaultValue("")]
    [Browsable(true)]
    public string Worksheet
    {
      get { return m_SheetName; }
      set { m_SheetName = value; }
    }

    [Description("From/to this column, the data are read or written")]
    [DefaultValue("A")]
    [Browsable(true)]
    public string ColumnFrom
    {
      get { return m_DefaultColumnFrom; }
      set { m_DefaultColumnFrom = value; }
    }


    [Description("Up to this column, the data are read. Note: for writing this setting has no effect!")]
    [DefaultValue("")]
    [Browsable(true)]
    public string ColumnTo
    {
      get { return m_DefaultColumnTo; }
      set { m_DefaultColumnTo = value; }
    }

    [Description("From this line, the data are read or written")]
    [DefaultValue("1")]
    [Browsable(true)]
    public string RowFrom
    {
      get { return m_DefaultRowFrom; }
      set { m_DefaultRowFrom = value; }
    }


    [Description("Up to this line, the data are read. Note: For writing this setting has no effect! 0 = read until no more data are available.")]
    [DefaultValue("-1")]
    [Browsable(true)]
    public string RowTo
    {
      get 
      {
        // An empty value is rewritten to "-1" and stored in the field, so later reads return "-1"
        // as well.
        if ( m_DefaultRowTo.Length == 0 ) m_DefaultRowTo = "-1";
        
        return m_DefaultRowTo; 
      }
      set 
      { m_DefaultRowTo = value; }
    }

    [Description("Read the first line as field names.")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool FirstLineFieldNames
    {
      get { return m_HasHeader; }
      set { m_HasHeader = value; }
    }

    [Description("Format first line bold.")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool FirstLineFormatBold
    {
      get { return m_FirstLineFormatBold; }
      set { m_FirstLineFormatBold = value; }
    }

    [Description("Allow dynamic columns")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool AllowDynamicColumns
    {
      get { return m_AllowDynamicColumns; }
      set { m_AllowDynamicColumns = value; }
    }

    [Description("Override an existing file")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool Override
    {
      get { return m_Override; }
      set { m_Override = value; }
    }

    [Description("")]
    [DefaultValue(3)]
    [Browsable(true)]
    public int StopProcessingAfterEmptyRows
    {
      get { return m_DefaultStopAfterEmptyRows; }
      set 
      { 
        m_DefaultStopAfterEmptyRows = value;
        // A value of zero or below is replaced by 3. For example, setting 0 or -5 leaves the
        // property at 3.
        if ( m_DefaultStopAfterEmptyRows <= 0 ) m_DefaultStopAfterEmptyRows = 3;
      }
    }

    [Description("")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool AddNewSheetsAtBeginning
    {
      get { return m_AddNewSheetsAtBeginning; }
      set { m_AddNewSheetsAtBeginning = value; }
    }

    [Description("Update rows in worksheet using defined key information")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool Update
    {
      get { return m_Update; }
      set { m_Update = value; }
    }

    [Description("Append data to worksheet")]
    [DefaultValue(true)]
    [Browsable(true)]
    public bool Append
    {
      get { return m_Append; }
      set { m_Append = value; }
    }

    [Description("Clear the range before import")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool ClearRowsBeforeImport
    {
      get { return m_ClearRowsBeforeImport; }
      set { m_ClearRowsBeforeImport = value; }
    }

    #endregion

    public override string FormatField(RowValue rv, bool bRaiseNullWarning)
    {
      // The base formatter is always called with false, so the caller's bRaiseNullWarning flag has
      // no effect here.
      string strX = base.FormatField(rv, false);

      // The text of rv.DataType is prepended with a colon separator, giving the form
      // "<type>:<value>".
      return rv.DataType.ToString() + ":" + strX;

    }

    public override string CurrentProcessingFilename()
    {
      // Returns the configured FullFilename, not the temporary filename that ActiveWorkbook may
      // also match.
      return FullFilename;
    }

    /// <summary>
    /// Sets the adapter's default parameters.
    /// </summary>
    public override void InitDefaultParameters()
    {
      // Turns on automatic field addition and turns off sub-structures for this adapter.
      AllowAutoAddedFields = true;
      m_AllowSubStructures = false;
    }
  }
}
