/*
 * Adds the SQL Server connection rows in front of the shared database rows and maps them to a
 * SqlServerAdapter. The base dialog's FillSettings and ApplySettings call FillConnection and
 * ApplyConnection here first. The database combo box is also the base's m_Database, so the base
 * copies its text. Its list is filled from the server when it is first opened.
 */
using System;
using System.Windows.Forms;

namespace TelveRio.Core.Adapter
{
	/// <summary>
	/// Settings of a SQL Server adapter: server, login, database, encryption, isolation level and
	/// date format, identity inserts when writing; then the rows that all database adapters share.
	/// </summary>
	public class SqlServerAdapterConfig : DatabaseAdapterConfig
	{
		private TextBox m_Server;
		private ComboBox m_LoginMode;
		private CheckBox m_SslEncrypt;
		private CheckBox m_SslTrust;
		private ComboBox m_TransactionLevel;
		private TextBox m_SetDateFormat;
		private CheckBox m_AllowIdentityInserts;

		public SqlServerAdapterConfig()
		{
			this.Text = RM.GetString("SqlServerAdapterConfig_1000");
			m_Server = m_Panel.AddText(RM.GetString("SqlServerAdapterConfig_1001"));
			// The choices are the enum names, so FillConnection selects by ToString and
			// ApplyConnection parses back with Enum.Parse. With nothing selected, SelectedItem is
			// null and Enum.Parse throws.
			m_LoginMode = m_Panel.AddChoice(RM.GetString("SqlServerAdapterConfig_1002"), Enum.GetNames(typeof(SqlServerLoginMode)));
			ComboBox database = m_Panel.Add(RM.GetString("SqlServerAdapterConfig_1003"), new ComboBox());
			// The server names its databases when the list opens.
			database.DropDown += delegate { this.ListDatabases(database); };
			m_Database = database;
			m_SslEncrypt = m_Panel.AddCheck(RM.GetString("SqlServerAdapterConfig_1004"));
			m_SslTrust = m_Panel.AddCheck(RM.GetString("SqlServerAdapterConfig_1005"));
			m_TransactionLevel = m_Panel.AddChoice(RM.GetString("SqlServerAdapterConfig_1006"), Enum.GetNames(typeof(TransactionIsolationLevel)));
			m_SetDateFormat = m_Panel.AddText(RM.GetString("SqlServerAdapterConfig_1007"));
			m_AllowIdentityInserts = m_Panel.AddCheck(RM.GetString("SqlServerAdapterConfig_1008"));
			// Called last, so these rows come before the shared ones and m_Database is set before
			// the base uses it.
			AddDatabaseRows();
		}

		private SqlServerAdapter SqlServerAdapter
		{
			get { return (SqlServerAdapter)this.Adapter; }
		}

		protected override void FillConnection()
		{
			SqlServerAdapter a = this.SqlServerAdapter;
			m_Server.Text = a.Server;
			m_LoginMode.SelectedItem = a.LoginMode.ToString();
			m_SslEncrypt.Checked = a.SslEncrypt;
			m_SslTrust.Checked = a.SslTrust;
			m_TransactionLevel.SelectedItem = a.TransactionLevel.ToString();
			m_SetDateFormat.Text = a.SetDateFormat;
			m_AllowIdentityInserts.Checked = a.AllowIdentityInserts;
			// The identity insert row shows only when writing; the other connection rows stay
			// visible in both modes.
			ConfigPages.ShowRow(m_Panel, m_AllowIdentityInserts, this.WriteMode);
		}

		protected override void ApplyConnection()
		{
			SqlServerAdapter a = this.SqlServerAdapter;
			a.Server = m_Server.Text;
			a.LoginMode = (SqlServerLoginMode)Enum.Parse(typeof(SqlServerLoginMode), (string)m_LoginMode.SelectedItem);
			a.SslEncrypt = m_SslEncrypt.Checked;
			a.SslTrust = m_SslTrust.Checked;
			a.TransactionLevel = (TransactionIsolationLevel)Enum.Parse(typeof(TransactionIsolationLevel), (string)m_TransactionLevel.SelectedItem);
			a.SetDateFormat = m_SetDateFormat.Text;
			a.AllowIdentityInserts = m_AllowIdentityInserts.Checked;
		}

		private void ListDatabases(ComboBox database)
		{
			if (database.Items.Count > 0)
			{
				return;
			}
			// The list needs the server and the login that the rows hold now.
			ApplySettings();
			// Null leaves the list empty, so the next opening asks the server again; once filled,
			// the list is not asked for again.
			string[] databases = this.SqlServerAdapter.Databases;
			if (databases != null)
			{
				database.Items.AddRange(databases);
			}
		}
	}
}
