/*
 * Edits where an HLookup reads its value: an in-memory table, or an adapter chosen through
 * AdapterChoice, plus the table, field, condition, order and default value. FillValues and
 * ApplyValues copy the settings between the controls and MyHeater, which is m_Heater cast to
 * HLookup.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using TelveRio.Core.Adapter;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HLookup: on which adapter (or the in-memory tables) which field of which table
	/// is looked up ($1, $2 ... in the condition = inputs), and the default value.
	/// </summary>
	public class frmLookup : BaseHeaterWindow
	{
		private CheckBox m_InMemoryTableExecute;
		private AdapterChoice m_Adapter;
		private TextBox m_Table;
		private TextBox m_Field;
		private TextBox m_Where;
		private TextBox m_OrderBy;
		private CheckBox m_UseDefaultValue;
		private ComboBox m_DefaultValue;

		public frmLookup()
		{
			this.Text = RM.GetString("frmLookup_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_InMemoryTableExecute = panel.AddCheck(RM.GetString("frmLookup_1001"));
			m_Adapter = new AdapterChoice(panel, true);
			m_Table = panel.AddText(RM.GetString("frmLookup_1002"));
			m_Field = panel.AddText(RM.GetString("frmLookup_1003"));
			m_Where = panel.AddText(RM.GetString("frmLookup_1004"));
			m_OrderBy = panel.AddText(RM.GetString("frmLookup_1005"));
			m_UseDefaultValue = panel.AddCheck(RM.GetString("frmLookup_1006"));
			m_DefaultValue = panel.Add(RM.GetString("frmLookup_1007"), new ComboBox());
			// The editable combo offers this marker as a ready choice; any typed text is taken as
			// it stands, because only Text is read back.
			m_DefaultValue.Items.Add(" -<DBNULL>- ");
			this.ClientSize = new System.Drawing.Size(440, 290);
		}

		private HLookup MyHeater
		{
			get { return (HLookup)m_Heater; }
		}

		private void FillValues()
		{
			m_InMemoryTableExecute.Checked = MyHeater.InMemoryTableExecute;
			m_Adapter.SetValue(MyHeater.Side, MyHeater.Adapter);
			m_Table.Text = MyHeater.Table;
			m_Field.Text = MyHeater.Field;
			m_Where.Text = MyHeater.Where;
			m_OrderBy.Text = MyHeater.OrderBy;
			// No default value (null) and an empty one are different settings.
			m_UseDefaultValue.Checked = (MyHeater.DefaultValue != null);
			// A null default shows as an empty box; the check box above records whether it was
			// null.
			m_DefaultValue.Text = MyHeater.DefaultValue;
		}

		private void ApplyValues()
		{
			MyHeater.InMemoryTableExecute = m_InMemoryTableExecute.Checked;
			MyHeater.Side = m_Adapter.Side;
			// With in-memory execution, the adapter is stored as Guid.Empty whatever is chosen;
			// the side is stored in either case.
			MyHeater.Adapter = m_InMemoryTableExecute.Checked ? Guid.Empty : m_Adapter.Adapter;
			MyHeater.Table = m_Table.Text;
			MyHeater.Field = m_Field.Text;
			MyHeater.Where = m_Where.Text;
			MyHeater.OrderBy = m_OrderBy.Text;
			// When unchecked, null is stored whatever the box holds; when checked with an empty
			// box, an empty string is stored.
			MyHeater.DefaultValue = m_UseDefaultValue.Checked ? m_DefaultValue.Text : null;
		}
	}
}
