/*
 * Reads workbook metadata for the Excel adapter. A schema request opens the workbook, returns
 * either a one-column table of worksheet names or up to ten rows read through ReadRow, then closes
 * the workbook. Number formats for Excel come from a cached copy of DataTypeFormat, which is
 * adjusted when the Excel language stored in the registry is en-US.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;

namespace TelveRio.Core.Adapter
{
	public partial class ExcelAdapter : BaseAdapter
	{
		private DataTable GetWorkbookSchema(string collectionName)
		{
			this.Open(true);
			DataTable result;
			// The name is upper-cased before the comparison, so "worksheets" also selects the
			// sheet list; every other name returns the row sample.
			if (collectionName.ToUpper() == "WORKSHEETS")
			{
				result = this.GetWorksheets();
			}
			else
			{
				result = this.GetRows_OLD_USED();
			}
			this.CloseExcel();
			return result;
		}

		private DataTable GetRows_OLD_USED()
		{
			bool flag = true;
			DataTable dataTable = new DataTable();
			// ReadRow is called exactly ten times, and only the first call gets true. Null results
			// are skipped, so the table holds zero to ten rows.
			for (int i = 0; i < 10; i++)
			{
				DataRow dataRow = this.ReadRow(dataTable, flag);
				if (dataRow != null)
				{
					dataTable.Rows.Add(dataRow);
				}
				flag = false;
			}
			return dataTable;
		}

		private DataTable GetWorksheets()
		{
			DataTable dataTable = new DataTable();
			dataTable.Columns.Add("Worksheet");
			int num = Convert.ToInt32(this.ActiveWorkbook.Sheets.Count);
			for (int i = 0; i < num; i++)
			{
				DataRow dataRow = dataTable.NewRow();
				// Sheets is indexed from 1, so loop index 0 reads sheet 1 and index num-1 reads
				// sheet num.
				dataRow["Worksheet"] = this.ActiveWorkbook.Sheets[i + 1].Name;
				dataTable.Rows.Add(dataRow);
			}
			return dataTable;
		}
        public void ReleaseExcel()
		{
			try
			{
				// Errors raised while closing are written to the trace and not rethrown.
				this.CloseExcel();
			}
			catch (Exception ex)
			{
				FHTrace.Write(ex);
			}
		}
		public string SheetName
		{
			get
			{
				// While an application object exists, the live active sheet name is used instead
				// of the stored Worksheet value.
				if (this.m_ExcelApplication != null)
				{
					return this.ActiveSheet.Name;
				}
				return this.Worksheet;
			}
		}

		private DataTypeFormat ExcelDataTypeFormat
		{
			get
			{
				// Built once from DataTypeFormat and cached; assigning null through the setter
				// makes the next read rebuild it from the stored language.
				if (this.m_ExcelDataTypeFormat == null)
				{
					this.m_ExcelDataTypeFormat = this.DataTypeFormat.Clone();
					// For en-US, both group separators are cleared and both decimal separators
					// become ".".
					if (this.ExcelLanguage == "en-US")
					{
						this.m_ExcelDataTypeFormat.NumberFormatInfo.CurrencyGroupSeparator = "";
						this.m_ExcelDataTypeFormat.NumberFormatInfo.NumberGroupSeparator = "";
						this.m_ExcelDataTypeFormat.NumberFormatInfo.CurrencyDecimalSeparator = ".";
						this.m_ExcelDataTypeFormat.NumberFormatInfo.NumberDecimalSeparator = ".";
					}
				}
				return this.m_ExcelDataTypeFormat;
			}
			set
			{
				this.m_ExcelDataTypeFormat = value;
			}
		}

		private string ExcelLanguage
		{
			get
			{
				// The user value is tried first, and the GetValue result is used when it is empty.
				// An empty result is cached as "", not null, so the registry is read only once.
				if (this.m_ExcelLanguage == null)
				{
					FHRegistry fHRegistry = new FHRegistry();
					this.m_ExcelLanguage = fHRegistry.GetUserValueString("ExcelLanguage", "");
					if (this.m_ExcelLanguage.Length == 0)
					{
						this.m_ExcelLanguage = fHRegistry.GetValue("ExcelLanguage", "").ToString();
					}
				}
				return this.m_ExcelLanguage;
			}
			set
			{
				// An already built ExcelDataTypeFormat keeps its separators until it is set to
				// null.
				this.m_ExcelLanguage = value;
				FHRegistry fHRegistry = new FHRegistry();
				fHRegistry.SetUserValue("ExcelLanguage", this.m_ExcelLanguage);
			}
		}

		[System.ComponentModel.Browsable(false)]
		public DataTable DataTable
		{
			get
			{
				if (this.m_dt == null)
				{
					this.m_dt = new DataTable("TelveRio");
				}
				return this.m_dt;
			}
		}

		private dynamic ExcelApplication
		{
			get
			{
				return this.m_ExcelApplication;
			}
			set
			{
				this.m_ExcelApplication = value;
			}
		}
	}
}
