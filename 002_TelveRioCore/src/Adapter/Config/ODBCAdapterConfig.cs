using System;
using System.Windows.Forms;

namespace TelveRio.Core.Adapter
{
	/// <summary>
	/// Settings of an ODBC adapter: the data source name or a whole connection string, then the
	/// rows that all database adapters share.
	/// </summary>
	public class ODBCAdapterConfig : DatabaseAdapterConfig
	{
		private TextBox m_Database;

		public ODBCAdapterConfig()
		{
			this.Text = RM.GetString("ODBCAdapterConfig_1000");
			m_Database = m_Panel.AddText(RM.GetString("ODBCAdapterConfig_1001"));
			AddDatabaseRows();
		}

		protected override void FillConnection()
		{
			m_Database.Text = this.DatabaseAdapter.Database;
		}

		protected override void ApplyConnection()
		{
			this.DatabaseAdapter.Database = m_Database.Text;
		}
	}
}
