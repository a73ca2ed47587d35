using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;

namespace TelveRio.Core.Adapter
{
	public partial class ExcelAdapter : BaseAdapter
	{
		private DataTable GetSchema_OLD_USED(string collectionName)
		{
			this.Open(true);
			DataTable result;
			if (collectionName.ToUpper() == "WORKSHEETS")
			{
				result = this.GetWorksheets();
			}
			else
			{
				result = this.GetRows_OLD_USED();
			}
			this.method_21();
			return result;
		}

		private DataTable GetRows_OLD_USED()
		{
			bool flag = true;
			DataTable dataTable = new DataTable();
			// Reads ten rows at most; flag is true only on the first pass, and null results are
			// skipped.
			for (int i = 0; i < 10; i++)
			{
				DataRow dataRow = this.method_9(dataTable, flag);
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
			// Sheets is a one-based collection, so the loop index is shifted by one when reading
			// names.
			int num = Convert.ToInt32(this.ActiveWorkbook.Sheets.Count);
			for (int i = 0; i < num; i++)
			{
				DataRow dataRow = dataTable.NewRow();
				dataRow["Worksheet"] = this.ActiveWorkbook.Sheets[i + 1].Name;
				dataTable.Rows.Add(dataRow);
			}
			return dataTable;
		}
        public void ReleaseExcel()
		{
			// Failures while releasing are traced and never rethrown to the caller.
			try
			{
				this.method_21();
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
				// Falls back to the configured Worksheet name while no application object is held.
				if (this.object_0 != null)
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
				// Built once from m_DataTypeFormat and cached; assigning null through the setter
				// makes the next read rebuild it from the stored language.
				if (this.dataTypeFormat_0 == null)
				{
					this.dataTypeFormat_0 = this.m_DataTypeFormat.Clone();
					// Only for en-US are separators forced: "." as decimal separator and no
					// grouping, so 1234.5 is read as 1234.5 regardless of the user's own format.
					if (this.ExcelLanguage == "en-US")
					{
						this.dataTypeFormat_0.NumberFormatInfo.CurrencyGroupSeparator = "";
						this.dataTypeFormat_0.NumberFormatInfo.NumberGroupSeparator = "";
						this.dataTypeFormat_0.NumberFormatInfo.CurrencyDecimalSeparator = ".";
						this.dataTypeFormat_0.NumberFormatInfo.NumberDecimalSeparator = ".";
					}
				}
				return this.dataTypeFormat_0;
			}
			set
			{
				this.dataTypeFormat_0 = value;
			}
		}

		private string ExcelLanguage
		{
			get
			{
				// Read once; the per-user setting wins, and the general value is used only when
				// the user value is empty.
				if (this.string_6 == null)
				{
					FHRegistry fHRegistry = new FHRegistry();
					this.string_6 = fHRegistry.GetUserValueString("ExcelLanguage", "");
					if (this.string_6.Length == 0)
					{
						this.string_6 = fHRegistry.GetValue("ExcelLanguage", "").ToString();
					}
				}
				return this.string_6;
			}
			set
			{
				this.string_6 = value;
				FHRegistry fHRegistry = new FHRegistry();
				fHRegistry.SetUserValue("ExcelLanguage", this.string_6);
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
				return this.object_0;
			}
			set
			{
				this.object_0 = value;
			}
		}
	}
}
