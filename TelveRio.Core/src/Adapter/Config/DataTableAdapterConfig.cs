/*
 * Edits a DataTable adapter in a dialog. FillSettings copies the assembly path, class name and
 * user parameters into the rows and lists the fields; ApplySettings writes the rows back. The
 * parameters travel as text, one "name=value" a line, so the two methods must agree on that
 * format.
 */
using System;
using System.Windows.Forms;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Adapter
{
	/// <summary>
	/// Settings of a DataTable adapter: the assembly and class that supply or receive the table,
	/// and the user parameters handed to that class (one "name=value" a line).
	/// </summary>
	public class DataTableAdapterConfig : BaseConfigurator
	{
		private TextBox m_AssemblyPath;
		private TextBox m_ClassName;
		private TextBox m_UserParameter;
		private ListBox m_Fields;

		public DataTableAdapterConfig()
		{
			this.Text = RM.GetString("DataTableAdapterConfig_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillSettings, ApplySettings);
			m_AssemblyPath = ConfigPages.AddFile(panel, RM.GetString("DataTableAdapterConfig_1001"), false);
			m_ClassName = panel.AddText(RM.GetString("DataTableAdapterConfig_1002"));
			m_UserParameter = ConfigPages.AddLines(panel, RM.GetString("DataTableAdapterConfig_1003"));
			m_Fields = ConfigPages.AddFields(ConfigPages.Tabs(this, panel), null, null);
		}

		private void FillSettings()
		{
			DataTableAdapter a = (DataTableAdapter)this.Adapter;
			m_AssemblyPath.Text = a.AssemblyPath;
			m_ClassName.Text = a.ClassName;
			System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();
			foreach (string name in a.UserParameter.Keys)
			{
				lines.Add(name + "=" + a.UserParameter[name]);
			}
			m_UserParameter.Lines = lines.ToArray();
			ConfigPages.FillFields(m_Fields, a);
		}

		private void ApplySettings()
		{
			DataTableAdapter a = (DataTableAdapter)this.Adapter;
			a.AssemblyPath = m_AssemblyPath.Text;
			a.ClassName = m_ClassName.Text;
			// The dictionary is rebuilt from the text. A line without "=", or one that starts with
			// it, is dropped. The name is trimmed but the value is not, and a repeated name keeps
			// its last value. Example: " host =a=b" gives host → "a=b".
			a.UserParameter.Clear();
			foreach (string line in m_UserParameter.Lines)
			{
				int equals = line.IndexOf('=');
				if (equals > 0)
				{
					a.UserParameter[line.Substring(0, equals).Trim()] = line.Substring(equals + 1);
				}
			}
		}
	}
}
