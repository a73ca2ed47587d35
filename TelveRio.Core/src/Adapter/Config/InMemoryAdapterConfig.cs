using System;
using System.Data;
using System.Windows.Forms;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Adapter
{
	/// <summary>
	/// Settings of an in-memory adapter: the table it uses (a new name makes a new table), the
	/// WHERE clause when reading, what happens to the rows when writing, line breaks. Reading, the
	/// fields can be taken from the table's columns.
	/// </summary>
	public class InMemoryAdapterConfig : BaseConfigurator
	{
		private FHSettingsPanel m_Panel;
		private ComboBox m_Table;
		private TextBox m_Where;
		private CheckBox m_Insert;
		private CheckBox m_Update;
		private CheckBox m_IgnoreAvailable;
		private CheckBox m_CreateUniqueKey;
		private CheckBox m_ReplaceLineBreaks;
		private TextBox m_ReplaceLineBreaksWith;
		private Button m_ReadFields;
		private ListBox m_Fields;

		public InMemoryAdapterConfig()
		{
			this.Text = RM.GetString("InMemoryAdapterConfig_1000");
			m_Panel = FHSettingsPanel.Attach(this, FillSettings, ApplySettings);
			m_Table = m_Panel.Add(RM.GetString("InMemoryAdapterConfig_1001"), new ComboBox());
			m_Where = m_Panel.AddText(RM.GetString("InMemoryAdapterConfig_1002"));
			m_Insert = m_Panel.AddCheck(RM.GetString("InMemoryAdapterConfig_1003"));
			// 1004 to 1008 are the adapter's messages.
			m_Update = m_Panel.AddCheck(RM.GetString("InMemoryAdapterConfig_1009"));
			m_IgnoreAvailable = m_Panel.AddCheck(RM.GetString("InMemoryAdapterConfig_1010"));
			m_CreateUniqueKey = m_Panel.AddCheck(RM.GetString("InMemoryAdapterConfig_1011"));
			m_ReplaceLineBreaks = m_Panel.AddCheck(RM.GetString("InMemoryAdapterConfig_1012"));
			m_ReplaceLineBreaksWith = m_Panel.AddText(RM.GetString("InMemoryAdapterConfig_1013"));
			m_ReadFields = ConfigPages.Button(RM.GetString("InMemoryAdapterConfig_1014"), delegate { this.ReadFields(); });
			m_Fields = ConfigPages.AddFields(ConfigPages.Tabs(this, m_Panel), null, null, m_ReadFields);
		}

		private InMemoryAdapter InMemoryAdapter
		{
			get { return (InMemoryAdapter)this.Adapter; }
		}

		private void FillSettings()
		{
			InMemoryAdapter a = this.InMemoryAdapter;
			foreach (InMemoryTable table in InMemoryAdapter.GetTables())
			{
				m_Table.Items.Add(table.Name);
			}
			m_Table.Text = a.TableName;
			m_Where.Text = a.Where;
			m_Insert.Checked = a.Insert;
			m_Update.Checked = a.Update;
			m_IgnoreAvailable.Checked = a.IgnoreAvailable;
			m_CreateUniqueKey.Checked = a.CreateUniqueKey;
			m_ReplaceLineBreaks.Checked = a.ReplaceLineBreaks;
			m_ReplaceLineBreaksWith.Text = a.ReplaceLineBreaksWith;
			// SaveXML keeps the WHERE clause for reading and the row handling for writing only.
			ConfigPages.ShowRow(m_Panel, m_Where, this.ReadMode);
			foreach (Control row in new Control[] { m_Insert, m_Update, m_IgnoreAvailable, m_CreateUniqueKey })
			{
				ConfigPages.ShowRow(m_Panel, row, this.WriteMode);
			}
			m_ReadFields.Visible = this.ReadMode;
			ConfigPages.FillFields(m_Fields, a);
		}

		private void ApplySettings()
		{
			InMemoryAdapter a = this.InMemoryAdapter;
			string name = m_Table.Text.Trim();
			if (name.Length > 0)
			{
				InMemoryTable table = InMemoryAdapter.GetTables()[name];
				if (table == null)
				{
					table = new InMemoryTable(name);
					InMemoryAdapter.GetTables().Add(table);
				}
				a.TableID = table.ID;
			}
			a.Where = m_Where.Text;
			a.Insert = m_Insert.Checked;
			a.Update = m_Update.Checked;
			a.IgnoreAvailable = m_IgnoreAvailable.Checked;
			a.CreateUniqueKey = m_CreateUniqueKey.Checked;
			a.ReplaceLineBreaks = m_ReplaceLineBreaks.Checked;
			a.ReplaceLineBreaksWith = m_ReplaceLineBreaksWith.Text;
		}

		/// <summary>
		/// Adds a field for each column of the chosen table that has none yet; the columns come
		/// from the fields of the flow's in-memory adapters that use the table.
		/// </summary>
		private void ReadFields()
		{
			ApplySettings();
			InMemoryAdapter a = this.InMemoryAdapter;
			InMemoryAdapter.GetTables().InitFlow(a.Flow);
			InMemoryTable table = InMemoryAdapter.GetTables().GetTable(a.TableID);
			foreach (DataColumn column in table.Table.Columns)
			{
				if (!a.Fields.Contains(column.ColumnName))
				{
					Field field = a.CreateDefaultField();
					field.Name = column.ColumnName;
					a.Fields.Add(field);
				}
			}
			ConfigPages.FillFields(m_Fields, a);
		}
	}
}
