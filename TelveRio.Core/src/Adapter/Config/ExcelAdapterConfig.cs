/*
 * Edits an Excel adapter. FillSettings copies the workbook, sheet, range, first-line and write
 * options into the rows and shows only the rows that the read or write mode uses; ApplySettings
 * writes them back. The sheet list and the fields are fetched from the workbook on demand. Both
 * first apply the rows, so the adapter reads the workbook and sheet now typed, and both trace and
 * show an error instead of letting it escape.
 */
using System;
using System.Data;
using System.Windows.Forms;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Adapter
{
	/// <summary>
	/// Settings of an Excel adapter: workbook, worksheet, the range of columns and rows, field
	/// names in the first line, password; what happens to the sheet when writing. Reading, the
	/// fields and their data types can be taken from the first rows of the sheet.
	/// </summary>
	public class ExcelAdapterConfig : BaseConfigurator
	{
		private FHSettingsPanel m_Panel;
		private TextBox m_Workbook;
		private ComboBox m_Worksheet;
		private TextBox m_ColumnFrom;
		private TextBox m_ColumnTo;
		private TextBox m_RowFrom;
		private TextBox m_RowTo;
		private CheckBox m_FirstLineFieldNames;
		private CheckBox m_FirstLineFormatBold;
		private CheckBox m_AllowDynamicColumns;
		private NumericUpDown m_StopProcessingAfterEmptyRows;
		private CheckBox m_Override;
		private CheckBox m_AddNewSheetsAtBeginning;
		private CheckBox m_Append;
		private CheckBox m_Update;
		private CheckBox m_ClearRowsBeforeImport;
		private TextBox m_Password;
		private CheckBox m_SavePassword;
		private Button m_ReadFields;
		private ListBox m_Fields;

		public ExcelAdapterConfig()
		{
			this.Text = RM.GetString("ExcelAdapterConfig_1000");
			m_Panel = FHSettingsPanel.Attach(this, FillSettings, ApplySettings);
			m_Workbook = ConfigPages.AddFile(m_Panel, RM.GetString("ExcelAdapterConfig_1001"), false);
			// A ComboBox with the default style also takes typed text, so the sheet name need not
			// come from the list.
			m_Worksheet = m_Panel.Add(RM.GetString("ExcelAdapterConfig_1002"), new ComboBox());
			// The workbook names its sheets when the list opens.
			m_Worksheet.DropDown += delegate { this.ListWorksheets(); };
			m_ColumnFrom = m_Panel.AddText(RM.GetString("ExcelAdapterConfig_1003"));
			m_ColumnTo = m_Panel.AddText(RM.GetString("ExcelAdapterConfig_1004"));
			m_RowFrom = m_Panel.AddText(RM.GetString("ExcelAdapterConfig_1005"));
			m_RowTo = m_Panel.AddText(RM.GetString("ExcelAdapterConfig_1006"));
			m_FirstLineFieldNames = m_Panel.AddCheck(RM.GetString("ExcelAdapterConfig_1007"));
			m_FirstLineFormatBold = m_Panel.AddCheck(RM.GetString("ExcelAdapterConfig_1008"));
			m_AllowDynamicColumns = m_Panel.AddCheck(RM.GetString("ExcelAdapterConfig_1009"));
			m_StopProcessingAfterEmptyRows = m_Panel.AddNumber(RM.GetString("ExcelAdapterConfig_1010"), 0, int.MaxValue);
			m_Override = m_Panel.AddCheck(RM.GetString("ExcelAdapterConfig_1011"));
			m_AddNewSheetsAtBeginning = m_Panel.AddCheck(RM.GetString("ExcelAdapterConfig_1012"));
			m_Append = m_Panel.AddCheck(RM.GetString("ExcelAdapterConfig_1013"));
			m_Update = m_Panel.AddCheck(RM.GetString("ExcelAdapterConfig_1014"));
			m_ClearRowsBeforeImport = m_Panel.AddCheck(RM.GetString("ExcelAdapterConfig_1015"));
			m_Password = m_Panel.AddText(RM.GetString("ExcelAdapterConfig_1016"));
			m_Password.UseSystemPasswordChar = true;
			m_SavePassword = m_Panel.AddCheck(RM.GetString("ExcelAdapterConfig_1017"));
			m_ReadFields = ConfigPages.Button(RM.GetString("ExcelAdapterConfig_1018"), delegate { this.ReadFields(); });
			// The read button sits above the fields list; FillSettings shows it only when reading.
			m_Fields = ConfigPages.AddFields(ConfigPages.Tabs(this, m_Panel), null, null, m_ReadFields);
		}

		private ExcelAdapter ExcelAdapter
		{
			get { return (ExcelAdapter)this.Adapter; }
		}

		private void FillSettings()
		{
			ExcelAdapter a = this.ExcelAdapter;
			m_Workbook.Text = a.Workbook;
			m_Worksheet.Text = a.Worksheet;
			m_ColumnFrom.Text = a.ColumnFrom;
			m_ColumnTo.Text = a.ColumnTo;
			m_RowFrom.Text = a.RowFrom;
			m_RowTo.Text = a.RowTo;
			m_FirstLineFieldNames.Checked = a.FirstLineFieldNames;
			m_FirstLineFormatBold.Checked = a.FirstLineFormatBold;
			m_AllowDynamicColumns.Checked = a.AllowDynamicColumns;
			m_StopProcessingAfterEmptyRows.Value = a.StopProcessingAfterEmptyRows;
			m_Override.Checked = a.Override;
			m_AddNewSheetsAtBeginning.Checked = a.AddNewSheetsAtBeginning;
			m_Append.Checked = a.Append;
			m_Update.Checked = a.Update;
			m_ClearRowsBeforeImport.Checked = a.ClearRowsBeforeImport;
			m_Password.Text = a.Password;
			m_SavePassword.Checked = a.SavePassword;
			// Range ends, dynamic columns and the empty-row stop apply only to reading; the next
			// loop shows the write-only rows, bold first line among them.
			foreach (Control row in new Control[] { m_ColumnTo, m_RowTo, m_AllowDynamicColumns, m_StopProcessingAfterEmptyRows })
			{
				ConfigPages.ShowRow(m_Panel, row, this.ReadMode);
			}
			foreach (Control row in new Control[] { m_FirstLineFormatBold, m_Override, m_AddNewSheetsAtBeginning, m_Append, m_Update, m_ClearRowsBeforeImport })
			{
				ConfigPages.ShowRow(m_Panel, row, this.WriteMode);
			}
			m_ReadFields.Visible = this.ReadMode;
			ConfigPages.FillFields(m_Fields, a);
		}

		private void ApplySettings()
		{
			ExcelAdapter a = this.ExcelAdapter;
			a.Workbook = m_Workbook.Text;
			a.Worksheet = m_Worksheet.Text;
			a.ColumnFrom = m_ColumnFrom.Text;
			a.ColumnTo = m_ColumnTo.Text;
			a.RowFrom = m_RowFrom.Text;
			a.RowTo = m_RowTo.Text;
			a.FirstLineFieldNames = m_FirstLineFieldNames.Checked;
			a.FirstLineFormatBold = m_FirstLineFormatBold.Checked;
			a.AllowDynamicColumns = m_AllowDynamicColumns.Checked;
			a.StopProcessingAfterEmptyRows = (int)m_StopProcessingAfterEmptyRows.Value;
			a.Override = m_Override.Checked;
			a.AddNewSheetsAtBeginning = m_AddNewSheetsAtBeginning.Checked;
			a.Append = m_Append.Checked;
			a.Update = m_Update.Checked;
			a.ClearRowsBeforeImport = m_ClearRowsBeforeImport.Checked;
			a.Password = m_Password.Text;
			a.SavePassword = m_SavePassword.Checked;
		}

		private void ListWorksheets()
		{
			// Asks the workbook only while the list is empty, and not at all without a workbook
			// name; a later change of workbook keeps the names already listed.
			if (m_Worksheet.Items.Count > 0 || m_Workbook.Text.Length == 0)
			{
				return;
			}
			// The schema call needs the workbook name and password from the rows, not the
			// adapter's older values.
			ApplySettings();
			try
			{
				foreach (DataRow row in this.ExcelAdapter.GetSchema("Worksheets").Rows)
				{
					// Each schema row gives one sheet name from its Worksheet column; names added
					// before an error stay in the list.
					m_Worksheet.Items.Add(row["Worksheet"].ToString());
				}
			}
			catch (Exception ex)
			{
				FHTrace.Write(ex);
				MessageBox.Show(ex.Message, Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Adds a field for each column of the range that has none yet, named after the first line
		/// when it holds the field names (else after the column), typed after the first data row.
		/// </summary>
		private void ReadFields()
		{
			ApplySettings();
			ExcelAdapter a = this.ExcelAdapter;
			DataTable rows;
			try
			{
				rows = a.GetSchema();
			}
			catch (Exception ex)
			{
				FHTrace.Write(ex);
				MessageBox.Show(ex.Message, Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// Index of the first data row: 1 when row 0 holds the names, otherwise 0.
			int firstData = a.FirstLineFieldNames ? 1 : 0;
			// Fields are matched by position. With 3 fields and 5 columns only columns 3 and 4 get
			// new fields; with at least as many fields as columns none are added.
			for (int i = a.Fields.Count; i < rows.Columns.Count; i++)
			{
				Field field = a.CreateDefaultField();
				field.Name = rows.Columns[i].ColumnName;
				// A null cell in the name row leaves the table's own column name.
				if (a.FirstLineFieldNames && rows.Rows.Count > 0 && rows.Rows[0][i] != DBNull.Value)
				{
					field.Name = rows.Rows[0][i].ToString();
				}
				a.Fields.Add(field);
				// The type follows the .NET type of the first data cell. With no such row, a null
				// cell or no mapping, the default field's type stays. Example: with names on and 2
				// rows, row 1 decides.
				if (rows.Rows.Count > firstData && rows.Rows[firstData][i] != DBNull.Value)
				{
					DataType dataType;
					if (DataTypeMapper.DotNetToTelveRio(rows.Rows[firstData][i].GetType(), out dataType))
					{
						field.DataType = dataType;
					}
				}
			}
			// Refills the list and selects its first field.
			ConfigPages.FillFields(m_Fields, a);
		}
	}
}
