using System;
using System.Windows.Forms;

namespace TelveRio.Core.Adapter
{
	/// <summary>
	/// Settings of an Access adapter: the database file and, instead of the detected one, a
	/// provider; then the rows that all database adapters share.
	/// </summary>
	public class AccessAdapterConfig : DatabaseAdapterConfig
	{
		private TextBox m_UseDatabaseProvider;

		public AccessAdapterConfig()
		{
			this.Text = RM.GetString("AccessAdapterConfig_1000");
			m_Database = ConfigPages.AddFile(m_Panel, RM.GetString("AccessAdapterConfig_1001"), false);
			m_UseDatabaseProvider = m_Panel.AddText(RM.GetString("AccessAdapterConfig_1002"));
			AddDatabaseRows();
		}

		protected override void FillConnection()
		{
			AccessAdapter a = (AccessAdapter)this.Adapter;
			m_UseDatabaseProvider.Text = a.UseDatabaseProvider;
		}

		protected override void ApplyConnection()
		{
			AccessAdapter a = (AccessAdapter)this.Adapter;
			a.UseDatabaseProvider = m_UseDatabaseProvider.Text;
		}
	}
}
