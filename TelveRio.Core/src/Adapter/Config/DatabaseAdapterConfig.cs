/*
 * Holds the rows that every database adapter dialog shares and copies them to and from a
 * DatabaseAdapter. The constructor attaches the settings panel. A derived constructor then sets
 * m_Database, adds its own connection rows and calls AddDatabaseRows, which appends the shared
 * rows and the test and read buttons, and moves the panel onto a first tab beside the fields page.
 * FillSettings and ApplySettings first call the virtual FillConnection and ApplyConnection for the
 * derived rows, then handle the shared ones. TestConnection and ReadFields both apply the rows
 * before they use the adapter.
 */
using System;
using System.Data;
using System.Windows.Forms;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Adapter
{
	/// <summary>
	/// The shape that the database adapter dialogs share: the derived dialog adds its connection
	/// rows, then AddDatabaseRows adds user, password, the table or SQL statement, the timeouts and
	/// what a writing adapter does (insert, update, delete, ...), a connection test and the reading
	/// of the fields from the database.
	/// </summary>
	public class DatabaseAdapterConfig : BaseConfigurator
	{
		protected FHSettingsPanel m_Panel;
		/// <summary>The derived dialog's row for the Database setting (its meaning differs per adapter).</summary>
		protected Control m_Database;
		private TabControl m_Tabs;
		private ListBox m_Fields;
		private TextBox m_User;
		private TextBox m_Password;
		private CheckBox m_SavePassword;
		private TextBox m_SQL;
		private TextBox m_PrepareConnectionSQL;
		private NumericUpDown m_ConnectionTimeout;
		private NumericUpDown m_CommandTimeout;
		private TextBox m_FieldSeparators;
		private CheckBox m_UseUnicodeStrings;
		private CheckBox m_Insert;
		private CheckBox m_Update;
		private CheckBox m_Delete;
		private CheckBox m_EmptyTable;
		private CheckBox m_UseTruncate;
		private CheckBox m_IgnoreAvailable;
		private NumericUpDown m_AutoCommitAfter;
		private CheckBox m_ResumeOnError;
		private CheckBox m_RaiseUpdateWarning;
		private CheckBox m_RaiseDeleteWarning;
		private CheckBox m_OnlyWriteSqlScript;
		private TextBox m_SaveSqlScriptToFile;

		public DatabaseAdapterConfig()
		{
			// FillSettings reads m_Database and the shared rows, which exist only once the derived
			// constructor has set m_Database and called AddDatabaseRows.
			m_Panel = FHSettingsPanel.Attach(this, FillSettings, ApplySettings);
		}

		protected DatabaseAdapter DatabaseAdapter
		{
			get { return (DatabaseAdapter)this.Adapter; }
		}

		protected void AddDatabaseRows()
		{
			m_User = m_Panel.AddText(RM.GetString("DatabaseAdapterConfig_1000"));
			m_Password = m_Panel.AddText(RM.GetString("DatabaseAdapterConfig_1001"));
			m_Password.UseSystemPasswordChar = true;
			m_SavePassword = m_Panel.AddCheck(RM.GetString("DatabaseAdapterConfig_1002"));
			m_SQL = ConfigPages.AddLines(m_Panel, RM.GetString("DatabaseAdapterConfig_1003"));
			m_PrepareConnectionSQL = ConfigPages.AddLines(m_Panel, RM.GetString("DatabaseAdapterConfig_1004"));
			// Ranges are 0 to int.MaxValue for the connection timeout, 0 to 20000 for the command
			// timeout and -1 to int.MaxValue for auto commit. FillSettings sets Value from the
			// adapter, and a NumericUpDown throws ArgumentOutOfRangeException for a value outside
			// its range. The (int) casts in ApplySettings cannot overflow, since no maximum
			// exceeds int.MaxValue.
			m_ConnectionTimeout = m_Panel.AddNumber(RM.GetString("DatabaseAdapterConfig_1005"), 0, int.MaxValue);
			m_CommandTimeout = m_Panel.AddNumber(RM.GetString("DatabaseAdapterConfig_1006"), 0, 20000);
			m_FieldSeparators = m_Panel.AddText(RM.GetString("DatabaseAdapterConfig_1007"));
			m_UseUnicodeStrings = m_Panel.AddCheck(RM.GetString("DatabaseAdapterConfig_1008"));
			m_Insert = m_Panel.AddCheck(RM.GetString("DatabaseAdapterConfig_1009"));
			m_Update = m_Panel.AddCheck(RM.GetString("DatabaseAdapterConfig_1010"));
			m_Delete = m_Panel.AddCheck(RM.GetString("DatabaseAdapterConfig_1011"));
			m_EmptyTable = m_Panel.AddCheck(RM.GetString("DatabaseAdapterConfig_1012"));
			m_UseTruncate = m_Panel.AddCheck(RM.GetString("DatabaseAdapterConfig_1013"));
			m_IgnoreAvailable = m_Panel.AddCheck(RM.GetString("DatabaseAdapterConfig_1014"));
			m_AutoCommitAfter = m_Panel.AddNumber(RM.GetString("DatabaseAdapterConfig_1015"), -1, int.MaxValue);
			m_ResumeOnError = m_Panel.AddCheck(RM.GetString("DatabaseAdapterConfig_1016"));
			m_RaiseUpdateWarning = m_Panel.AddCheck(RM.GetString("DatabaseAdapterConfig_1022"));
			m_RaiseDeleteWarning = m_Panel.AddCheck(RM.GetString("DatabaseAdapterConfig_1023"));
			m_OnlyWriteSqlScript = m_Panel.AddCheck(RM.GetString("DatabaseAdapterConfig_1017"));
			m_SaveSqlScriptToFile = ConfigPages.AddFile(m_Panel, RM.GetString("DatabaseAdapterConfig_1018"), true);
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.AutoSize = true;
			buttons.Controls.Add(ConfigPages.Button(RM.GetString("DatabaseAdapterConfig_1019"), delegate { this.TestConnection(); }));
			buttons.Controls.Add(ConfigPages.Button(RM.GetString("DatabaseAdapterConfig_1020"), delegate { this.ReadFields(); }));
			// The empty label leaves column 0 blank, so the two buttons sit in the editor column
			// with the other rows.
			m_Panel.Add(string.Empty, buttons);
			// Built after every row, derived and shared, so the first tab carries them all; the
			// fields page follows it.
			m_Tabs = ConfigPages.Tabs(this, m_Panel);
			m_Fields = ConfigPages.AddFields(m_Tabs, null, null);
		}

		/// <summary>Fills the rows that the derived dialog added.</summary>
		protected virtual void FillConnection()
		{
		}

		protected virtual void ApplyConnection()
		{
		}

		private void FillSettings()
		{
			DatabaseAdapter a = this.DatabaseAdapter;
			FillConnection();
			m_Database.Text = a.Database;
			m_User.Text = a.User;
			m_Password.Text = a.Password;
			m_SavePassword.Checked = a.SavePassword;
			m_SQL.Text = a.SQL;
			m_PrepareConnectionSQL.Text = a.PrepareConnectionSQL;
			m_ConnectionTimeout.Value = a.ConnectionTimeout;
			m_CommandTimeout.Value = a.CommandTimeout;
			m_FieldSeparators.Text = a.FieldSeparators;
			m_UseUnicodeStrings.Checked = a.UseUnicodeStrings;
			m_Insert.Checked = a.Insert;
			m_Update.Checked = a.Update;
			m_Delete.Checked = a.Delete;
			m_EmptyTable.Checked = a.EmptyTable;
			m_UseTruncate.Checked = a.UseTruncate;
			m_IgnoreAvailable.Checked = a.IgnoreAvailable;
			m_AutoCommitAfter.Value = a.AutoCommitAfter;
			m_ResumeOnError.Checked = a.ResumeOnError;
			m_RaiseUpdateWarning.Checked = a.RaiseUpdateWarning;
			m_RaiseDeleteWarning.Checked = a.RaiseDeleteWarning;
			m_OnlyWriteSqlScript.Checked = a.OnlyWriteSqlScript;
			m_SaveSqlScriptToFile.Text = a.SaveSqlScriptToFile;
			// What happens to the rows matters only when writing.
			foreach (Control row in new Control[] { m_Insert, m_Update, m_Delete, m_EmptyTable, m_UseTruncate, m_IgnoreAvailable, m_AutoCommitAfter, m_ResumeOnError, m_RaiseUpdateWarning, m_RaiseDeleteWarning, m_OnlyWriteSqlScript, m_SaveSqlScriptToFile })
			{
				// ShowRow hides the label as well. For the script file row it hides the panel that
				// AddFile wrapped around the text box and its button.
				ConfigPages.ShowRow(m_Panel, row, this.WriteMode);
			}
			ConfigPages.FillFields(m_Fields, a);
		}

		protected void ApplySettings()
		{
			DatabaseAdapter a = this.DatabaseAdapter;
			// Derived rows are applied first, then the shared ones, in the same order as
			// FillSettings.
			ApplyConnection();
			a.Database = m_Database.Text;
			a.User = m_User.Text;
			a.Password = m_Password.Text;
			a.SavePassword = m_SavePassword.Checked;
			a.SQL = m_SQL.Text;
			a.PrepareConnectionSQL = m_PrepareConnectionSQL.Text;
			a.ConnectionTimeout = (int)m_ConnectionTimeout.Value;
			a.CommandTimeout = (int)m_CommandTimeout.Value;
			a.FieldSeparators = m_FieldSeparators.Text;
			a.UseUnicodeStrings = m_UseUnicodeStrings.Checked;
			a.Insert = m_Insert.Checked;
			a.Update = m_Update.Checked;
			a.Delete = m_Delete.Checked;
			a.EmptyTable = m_EmptyTable.Checked;
			a.UseTruncate = m_UseTruncate.Checked;
			a.IgnoreAvailable = m_IgnoreAvailable.Checked;
			a.AutoCommitAfter = (int)m_AutoCommitAfter.Value;
			a.ResumeOnError = m_ResumeOnError.Checked;
			a.RaiseUpdateWarning = m_RaiseUpdateWarning.Checked;
			a.RaiseDeleteWarning = m_RaiseDeleteWarning.Checked;
			a.OnlyWriteSqlScript = m_OnlyWriteSqlScript.Checked;
			a.SaveSqlScriptToFile = m_SaveSqlScriptToFile.Text;
		}

		private void TestConnection()
		{
			// Writes the rows into the adapter first, so the test connects with the values on
			// screen; only a success shows a message here.
			ApplySettings();
			// TryConnect reports a failure itself.
			if (this.DatabaseAdapter.TryConnect())
			{
				MessageBox.Show(RM.GetString("DatabaseAdapterConfig_1021"), Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// Adds a field for each column of the table or SQL statement that has none yet, with the
		/// column's type, key, identity, null and size settings.
		/// </summary>
		private void ReadFields()
		{
			ApplySettings();
			DatabaseAdapter a = this.DatabaseAdapter;
			DataTable columns;
			try
			{
				// On failure the error is traced and shown, and no field is added.
				columns = a.GetFields();
			}
			catch (Exception ex)
			{
				FHTrace.Write(ex);
				MessageBox.Show(ex.Message, Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			foreach (FHDataColumn column in columns.Columns)
			{
				// Existing fields are kept as they are; only columns without a field get one.
				if (HasField(column))
				{
					continue;
				}
				DatabaseAdapterField field = (DatabaseAdapterField)a.NewField();
				field.Name = column.FHColumnName;
				// The field joins the adapter's fields before its settings are copied from the
				// column.
				a.Fields.Add(field);
				DataType dataType;
				DataTypeMapper.DotNetToTelveRio(column.DataType, out dataType);
				field.DataType = dataType;
				// A MaxLength of zero or below becomes 0, e.g. -1 → 0.
				field.Length = column.MaxLength > 0 ? column.MaxLength : 0;
				field.PrimaryKey = column.PrimaryKey;
				field.AutoIncrement = column.AutoIncrement;
				field.AllowDBNull = column.AllowDBNull;
				field.NumericScale = column.NumericScale;
				field.ColumnOrdinal = column.FHOrdinal;
				field.IsByteArray = column.IsByteArray;
			}
			// Refills the list and selects its first field, whether or not any field was added.
			ConfigPages.FillFields(m_Fields, a);
		}

		/// <summary>
		/// A column has its field when one has its name, or its position where the names repeat
		/// (UseColumnOrdinals).
		/// </summary>
		private bool HasField(FHDataColumn column)
		{
			foreach (Field field in this.Adapter.Fields)
			{
				// With UseColumnOrdinals the column position decides, so two columns of the same
				// name still get two fields. Otherwise the name decides, ignoring case: a field
				// "CustomerID" matches a column "customerid". The cast expects every field of the
				// adapter to be a DatabaseAdapterField.
				if (this.DatabaseAdapter.UseColumnOrdinals ? ((DatabaseAdapterField)field).ColumnOrdinal == column.FHOrdinal : string.Equals(field.Name, column.FHColumnName, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}
	}
}
