namespace TelveRio.Core.Adapter
{
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>This Type implements the DatabaseAdapter for OLE DB connections.</summary>
    public class OleDBAdapter : DatabaseAdapter
    {

        /// <summary>Initializes a new instance of the OleDBAdapter class.</summary>
        public OleDBAdapter() : base()
        {
            m_HandleDirection = AdapterDirection.Both;
            m_Description = RM.GetString("OleDBAdapter_1000");
            m_HandleWork = AdapterWork.Both;
            InitDefaultParameters();
        }

        /// <summary>Initializes the parameters of this Adapter to their default values.</summary>
        public override void InitDefaultParameters()
        {
            base.InitDefaultParameters();
            // Switches the bSetPkandAutoID parameter off, as OleDB wouldn't return the new set ID
            m_bSetPKandAutoID = false;
            FieldSeparators = "";
            SqlCommandEnding = "";
            SqlCommandScriptEnding = "";
            UseUnicodeStrings = false;
        }

        /// <summary>
        /// Hidden from property grids, since the server is given inside the connection string
        /// rather than separately.
        /// </summary>
        [Browsable(false)]
        public new string Server
        {
            get { return base.Server; }
            set { base.Server = value; }
        }

        protected override  IDbConnection GetConnection(bool open)
        {
            // Tries to leave the ConnecionHandling to the base class, if there is no definition, or a _SET_CONNECTION_
            // defined value then null is returned. Yes, this is a kind of Workaround.
            IDbConnection con = base.GetConnection(open);
            if (con != null)
                return con;

            // Reached only when the base class returns no connection; the adapter then builds its
            // own from the expanded connection string.
            con = new OleDbConnection(GetConnectionStringAndReplaceParameter());
            if (open)
                con.Open();

            return con;
        }

        protected override IDbCommand CreateCommand(string sql)
        {
            OleDbCommand cmd = null;

            // Is a Transaction defined??
            if (m_TR == null)
            {
                cmd = new OleDbCommand(sql, (OleDbConnection)m_CN);
            }
            else
            {
                // OLE DB requires a command on a connection with a pending transaction to carry
                // that transaction.
                cmd = new OleDbCommand(sql, (OleDbConnection)m_CN, (OleDbTransaction)m_TR);
            }
            return cmd;
        }

        protected override IDbDataAdapter CreateDataAdapter(string sql, IDbConnection connection)
        {
            OleDbConnection myConnection = (OleDbConnection)connection;

            // A null argument falls back to the adapter's current connection.
            if (connection == null)
            {
                myConnection = (OleDbConnection)m_CN;
            }

            OleDbCommand cmd = null;
            if (m_TR == null)
            {
                cmd = new OleDbCommand(sql, myConnection);
            }
            else
            {
                // Okay, a transction is defined, so we'll create the command with it:
                cmd = new OleDbCommand(sql, myConnection, (OleDbTransaction)m_TR);
            }

            OleDbDataAdapter da = new OleDbDataAdapter(cmd);
            // An update command is derived only for raw table definitions; the builder needs a
            // single-table select with a key.
            if (this.Definition.DefinitionType == DefinitionType.Write && this.RawFields)
            {
                OleDbCommandBuilder cmdb = new OleDbCommandBuilder(da);
                da.UpdateCommand = cmdb.GetUpdateCommand();
            }
            return da;
        }

        public override DataTable GetSchema(string schema, IDbConnection con = null)
        {
            bool closeConnection = false;
            DataTable tbl = null;
            OleDbConnection myCon = null;
            if (con == null)
            {
                // A connection opened here is owned by this call and released before returning; a
                // passed-in one is left open.
                closeConnection = true;
                myCon = (OleDbConnection)GetConnection(false);
                myCon.Open();
            }
            else
            {
                myCon = (OleDbConnection)con;
            }

            try
            {
                if (schema == null)
                {
                    // Without a collection name, the provider lists its schema collections.
                    tbl = myCon.GetSchema();
                }
                else
                {
                    tbl = myCon.GetSchema(schema);
                }
            }
            finally
            {
                if (closeConnection)
                {
                    myCon.Close();
                    myCon.Dispose();
                }
            }
            return tbl;
        }

        protected override string ConnectionString
        {
            get
            {
                // Does not need an $SERVER_HOST replacement here, because this is changed  by using the $DATABALE
                string s = this.Database;
                // Insert user
                if (this.User.Length > 0)
                    s = s.Replace("$USER", this.User);
                // Insert Password
                if (this.Password.Length > 0)
                    s = s.Replace("$PASSWORD", this.Password);
                return s;
             }
        }

        protected override DialogResult ShowConfigDialog()
        {
            // The dialog edits this adapter directly through its Adapter property.
            return (new OleDBAdapterConfig() { Adapter = this }).ShowDialog();
        }
    }
}
