using System;
using System.Windows.Forms;

namespace TelveRio.Core.Adapter
{
	/// <summary>
	/// Settings of an OLE DB adapter: the connection string ($USER and $PASSWORD take the user and
	/// password), then the rows that all database adapters share.
	/// </summary>
	public class OleDBAdapterConfig : DatabaseAdapterConfig
	{
		public OleDBAdapterConfig()
		{
			this.Text = RM.GetString("OleDBAdapterConfig_1000");
			m_Database = m_Panel.AddText(RM.GetString("OleDBAdapterConfig_1001"));
			AddDatabaseRows();
		}
	}
}
