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
		public ODBCAdapterConfig()
		{
			this.Text = RM.GetString("ODBCAdapterConfig_1000");
			m_Database = m_Panel.AddText(RM.GetString("ODBCAdapterConfig_1001"));
			AddDatabaseRows();
		}
	}
}
