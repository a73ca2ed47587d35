namespace TelveRio.Core.Adapter
{
    using System;
    using System.Data;
    using System.Data.Odbc;
    using System.Windows.Forms;

    /// <summary>This Type implements the DatabaseAdapter for ODBC connections.</summary>
    public class ODBCAdapter : DatabaseAdapter
    {

        /// <summary>Initializes a new instance of the ODBCAdapter class.</summary>
        public ODBCAdapter() : base()
        {
            m_HandleDirection = AdapterDirection.Both;
            m_Description = RM.GetString("ODBCAdapter_1000");
            m_HandleWork = AdapterWork.Both;
            InitDefaultParameters();
        }

        /// <summary>Initializes the parameters of this Adapter to their default values.</summary>
        public override void InitDefaultParameters()
        {
            base.InitDefaultParameters();

            // Switches the bSetPkandAutoID parameter off, as ODBC wouldn't return the new set ID
            m_bSetPKandAutoID = false;
            FieldSeparators = "";
            SqlCommandEnding = "";
            SqlCommandScriptEnding = "";
            UseUnicodeStrings = false;
        }

        protected override IDbConnection GetConnection(bool open)
        {
            // Tries to leave the ConnecionHandling to the base class, if there is no definition, or a _SET_CONNECTION_
            // defined value then null is returned. Yes, this is a kind of Workaround.
            IDbConnection con = base.GetConnection(open);
            if (con != null)
                return con;

            // Reached only when the base class returns no connection; the adapter then builds its
            // own from the expanded connection string.
            con = new OdbcConnection(GetConnectionStringAndReplaceParameter());
            if (open)
                con.Open();
            return con;
        }

        protected override IDbCommand CreateCommand(string sql)
        {
            OdbcCommand cmd = null;

            // Is a Transaction defined??
            if (m_TR != null)
            {
                // A command on a connection with an open transaction must be enlisted in it, or
                // the ODBC provider rejects execution.
                cmd = new OdbcCommand(sql, (OdbcConnection)m_CN, (OdbcTransaction)m_TR);
            }
            else
            {
                // No transaction defined so no further things are required here..
                cmd = new OdbcCommand(sql, (OdbcConnection)m_CN);
            }
            return cmd;
        }

        protected override IDbDataAdapter CreateDataAdapter(string sql, IDbConnection connection)
        {
            OdbcConnection myConnection = (OdbcConnection)connection;

            // A null argument falls back to the adapter's current connection, which must then
            // already be set.
            if (connection == null)
            {
                myConnection = (OdbcConnection)m_CN;
            }

            OdbcCommand cmd = null;
            if (m_TR == null)
            {
                cmd = new OdbcCommand(sql, myConnection);
            }
            else
            {
                // Okay, a transction is defined, so we'll create the command with it:
                cmd = new OdbcCommand(sql, myConnection, (OdbcTransaction)m_TR) ;
            }

            OdbcDataAdapter da = new OdbcDataAdapter(cmd);
            // An update command is generated only for raw table definitions; the command builder
            // needs a single-table select with a key to derive it.
            if (this.Definition.DefinitionType == DefinitionType.Write && this.RawFields)
            {
                OdbcCommandBuilder cmdb = new OdbcCommandBuilder(da);
                da.UpdateCommand = cmdb.GetUpdateCommand() ;
            }
            return da;
        }

        public override DataTable GetSchema(string schema, IDbConnection con = null)
        {
            bool closeConnection = false;
            DataTable tbl = null;
            OdbcConnection myCon = null;
            if (con == null)
            {
                // A connection opened here belongs to this call and is closed and disposed before
                // returning; a caller-supplied one stays open.
                closeConnection = true;
                myCon = (OdbcConnection)GetConnection(false);
                myCon.Open();
            }
            else
            {
                myCon = (OdbcConnection)con;
            }

            try
            {
                if (schema == null)
                {
                    // Without a collection name, the provider returns the list of available schema
                    // collections.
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
                string s = string.Empty;
                // A value containing "=" is taken as a full connection string; anything else is
                // treated as a data source name, so "Sales" becomes "DSN=Sales".
                if (Database.IndexOf("=") >= 0)
                {
                    // Database is a connection string and insert $User and $Pwd.
                    s = this.Database;
                }
                else
                {
                    // Database is a DSN for ODBC
                    s = "DSN=" + this.Database;
                }

                // Insert user
                if (s.IndexOf("$USER") >= 0)
                {
                    // Placeholders are case sensitive: only "$USER" in capitals is replaced, once
                    // per occurrence.
                    s = s.Replace("$USER", this.User);
                }
                else
                {
                    // With no placeholder, the user is appended as a UID pair; an empty user adds
                    // nothing, so the driver or data source supplies its own.
                    if (this.User.Length > 0)
                        s += "; UID=" + this.User;
                }

                // Insert Password
                if (s.IndexOf("$PASSWORD") >= 0)
                {
                    s = s.Replace("$PASSWORD", this.Password);
                }
                else
                {
                    // Appended after any UID, so "Sales" with user "bob" and password "x" yields
                    // "DSN=Sales; UID=bob; PWD=x".
                    if (Password.Length > 0)
                        s += "; PWD=" + this.Password;
                }
                return s;
            }
        }

        protected override DialogResult ShowConfigDialog()
        {
            // The dialog edits this adapter directly through its Adapter property.
            return (new ODBCAdapterConfig() { Adapter = this }).ShowDialog();
        }
    }
}
