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

    /// <summary>
    /// Resolves the open workbook lazily and caches it; once set, the lookup is skipped until the
    /// field is cleared or assigned again.
    /// </summary>
    dynamic ActiveWorkbook
    {
      get
      {
        // Only searched while the application object is set and no workbook is cached yet.
        if ( object_2 == null && object_0 != null ) {
          // Excel's Workbooks collection is 1-based, so the index starts at 1 and counts up in
          // step with the enumeration.
          int workbookIndex = 1;
          bool found = false;

          // First pass compares full paths, so a workbook opened from the same location wins over
          // one that merely shares its file name.
          foreach (dynamic wb in xlApp.Workbooks)
          {
            String dWorkbookFullName = wb.FullName;

            if ( dWorkbookFullName == GetWorkbookFilename() || dWorkbookFullName == string_5)
            {
              found = true;
              break;
            }
            workbookIndex++;
          }
          // Second pass falls back to the bare file name, for example "Data.xlsx" matches
          // "C:\Other\Data.xlsx".
          if (!found)
          {
            // The index is reset because the first pass left it past the last workbook.
            workbookIndex = 1;
            foreach (dynamic wb in xlApp.Workbooks)
            {
              String dMyDocument = System.IO.Path.GetFileName(wb.FullName);

              if (dMyDocument == System.IO.Path.GetFileName(GetWorkbookFilename()) || dMyDocument == System.IO.Path.GetFileName(string_5))
              {
                found = true;
                break;
              }
              workbookIndex++;
            }
          }
          // If neither pass matches, the cache stays null and the next read searches again.
          if (found)
          {
            object_2 = xlApp.Workbooks[workbookIndex];
          }
        }

        return object_2;
      }
      set
      {
        object_2 = value;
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
      get { return string_7; }
      set { string_7 = value; }
    }

    /// <summary>
    /// True when the resolved workbook file name differs from the stored one.
    /// </summary>
    private bool workbookChanged()
    {
      bool retVal = false;
      if (GetWorkbookFilename() != string_8)
      {
        retVal = true;
      }
      return retVal;
    }

    private bool worksheetChanged()
    {
      bool retVal = false;
      // The worksheet name passes through ReplaceParameter before comparison, so the stored value
      // is compared with the expanded name.
      if ( ReplaceParameter(Worksheet) != string_9)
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
      get { return string_10; }
      set { string_10 = value; }
    }

    [Description("Use this Worksheet")]
    [DefaultValue("")]
    [Browsable(true)]
    public string Worksheet
    {
      get { return string_11; }
      set { string_11 = value; }
    }

    [Description("From/to this column, the data are read or written")]
    [DefaultValue("A")]
    [Browsable(true)]
    public string ColumnFrom
    {
      get { return string_12; }
      set { string_12 = value; }
    }


    [Description("Up to this column, the data are read. Note: for writing this setting has no effect!")]
    [DefaultValue("")]
    [Browsable(true)]
    public string ColumnTo
    {
      get { return string_13; }
      set { string_13 = value; }
    }

    [Description("From this line, the data are read or written")]
    [DefaultValue("1")]
    [Browsable(true)]
    public string RowFrom
    {
      get { return string_14; }
      set { string_14 = value; }
    }


    [Description("Up to this line, the data are read. Note: For writing this setting has no effect! 0 = read until no more data are available.")]
    [DefaultValue("-1")]
    [Browsable(true)]
    public string RowTo
    {
      get 
      {
        // An empty value is normalised to "-1" on read, so callers never see an empty RowTo.
        if ( string_15.Length == 0 ) string_15 = "-1";
        
        return string_15; 
      }
      set 
      { string_15 = value; }
    }

    [Description("Read the first line as field names.")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool FirstLineFieldNames
    {
      get { return bool_12; }
      set { bool_12 = value; }
    }

    [Description("Format first line bold.")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool FirstLineFormatBold
    {
      get { return bool_13; }
      set { bool_13 = value; }
    }

    [Description("Allow dynamic columns")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool AllowDynamicColumns
    {
      get { return bool_14; }
      set { bool_14 = value; }
    }

    [Description("Override an existing file")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool Override
    {
      get { return bool_15; }
      set { bool_15 = value; }
    }

    [Description("")]
    [DefaultValue(3)]
    [Browsable(true)]
    public int StopProcessingAfterEmptyRows
    {
      get { return int_15; }
      // Zero or negative values are replaced by 3, so the stop count is always at least 1.
      set 
      { 
        int_15 = value;
        if ( int_15 <= 0 ) int_15 = 3;
      }
    }

    [Description("")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool AddNewSheetsAtBeginning
    {
      get { return bool_16; }
      set { bool_16 = value; }
    }

    [Description("Update rows in worksheet using defined key information")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool Update
    {
      get { return bool_17; }
      set { bool_17 = value; }
    }

    [Description("Append data to worksheet")]
    [DefaultValue(true)]
    [Browsable(true)]
    public bool Append
    {
      get { return ijYnBxgfXK; }
      set { ijYnBxgfXK = value; }
    }

    [Description("Clear the range before import")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool ClearRowsBeforeImport
    {
      get { return bool_20; }
      set { bool_20 = value; }
    }

    #endregion

    /// <summary>
    /// Prefixes the formatted value with the data type and a colon, for example "String:abc"; the
    /// base call is told not to raise null warnings.
    /// </summary>
    public override string FormatField(RowValue rv, bool bRaiseNullWarning)
    {
      string strX = base.FormatField(rv, false);

      return rv.DataType.ToString() + ":" + strX;

    }

    public override string CurrentProcessingFilename()
    {
      return GetWorkbookFilename();
    }

    /// <summary>
    /// Sets the adapter's default parameters.
    /// </summary>
    public override void InitDefaultParameters()
    {
      AllowAutoAddedFields = true;
      m_AllowSubStructures = false;
    }
  }
}
