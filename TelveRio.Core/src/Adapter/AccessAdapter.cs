/*
 * Connects the adapter framework to Access database files through OLE DB. If the first open fails,
 * it retries through ODBC and then through the Jet provider. GetConnection sets two private flags
 * before each attempt, and the ConnectionString getter reads them to choose one of three
 * connection strings: the highest ACE provider that OleDbEnumerator reports, the Jet provider, or
 * an ODBC driver name read from the registry. CreateCommand, CreateDataAdapter and GetSchema then
 * check whether the connection is an OleDbConnection or an OdbcConnection, so every object they
 * build belongs to the same family. Values and queries follow Access SQL: bracketed field names,
 * no statement terminators, hash-delimited date literals and TOP 1 for test queries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using TelveRio.Core.Adapter;
using Microsoft.Win32;

namespace TelveRio.Core.Adapter
{
    [Description("Microsoft Access Adapter")]
    public class AccessAdapter : DatabaseAdapter
    {
		/// <summary>
		/// GetConnection sets this after the OLE DB open fails, and ConnectionString then returns
		/// an ODBC "Driver={...}" string instead of an OLE DB one. GetConnection resets it to false
		/// at the start of every call.
		/// </summary>
		private bool m_ForceOdbcConnect = false;
		/// <summary>
		/// Set only for the last retry in GetConnection. It makes ConnectionString skip provider
		/// enumeration and fall through to the Jet provider name.
		/// </summary>
		private bool m_ForceJetConnect = false;
        /// <summary>
        /// Backing field for UseDatabaseProvider, which LoadXML and SaveXML persist under a
        /// "UseDatabaseProvider" element.
        /// </summary>
        private string m_UseDatabaseProvider = string.Empty;

        public AccessAdapter()
        {
            m_HandleDirection = AdapterDirection.Both;
            m_Description = RM.GetString("AccessAdapter_1000");
            m_HandleWork = AdapterWork.Both;

            // Applies the Access-specific defaults defined in InitDefaultParameters below on top
            // of the base settings.
            InitDefaultParameters();
        }

        /// <summary>
        /// Database provider to use instead of the automatic detection
        /// </summary>
        [DefaultValue("")]
        [Description("Use this Database Driver instead if automatic detection. e.g. Microsoft.ACE.OLEDB.12.0")]
        public string UseDatabaseProvider
        {
            set {
                m_UseDatabaseProvider = value;
            }
            get {
                return m_UseDatabaseProvider;
            }
        }

        /// <summary>
        /// Current filename while processing
        /// </summary>
        /// <returns></returns>
        public override string CurrentProcessingFilename()
        {
            // The database file path serves as the name of the file being processed.
            return this.Database;
        }

        /// <summary>
        /// Load the configuration
        /// </summary>
        /// <param name="node"></param>
        public override void LoadXML(XmlNode node)
        {
            base.LoadXML(node);
            if (node == null || CurrentNode == null)
                return;
            XmlNode subNode = null;

            subNode = CurrentNode.SelectSingleNode("UseDatabaseProvider");
            UseDatabaseProvider = GetNodeValueString(subNode, this.UseDatabaseProvider);
        }

        /// <summary>
        /// Save the configuration
        /// </summary>
        /// <param name="node"></param>
        public override void SaveXML(XmlNode node)
        {
            base.SaveXML(node);
            if (node == null || CurrentNode == null)
                return;
            XmlNode subNode = null;

            // The element is appended under CurrentNode after base.SaveXML has written the shared
            // settings, and LoadXML reads it back from the same place.
            subNode = CreateNode("UseDatabaseProvider", this.UseDatabaseProvider);
            CurrentNode.AppendChild(subNode);
        }

        /// <summary>
        /// Configure the adapter with default parameter
        /// </summary>
        public override void InitDefaultParameters()
        {
            base.InitDefaultParameters();

            // With Access pfc will fail when calling CopyKeyValueToAutoIDField before inserting the correct record.
            m_bSetPKandAutoID = false;

            // Field names are wrapped in square brackets, and statements and scripts get no
            // terminator character.
            this.FieldSeparators = "[]";
            this.SqlCommandEnding = "";
            this.SqlCommandScriptEnding = "";
			UseUnicodeStrings = false;
		}

		/// <summary>
		/// Try connection with the current configuration. Reports an error on failure.
		/// </summary>
		/// <returns></returns>
		public override bool TryConnect()
		{
			IDbConnection cn = null;
			try
			{
                cn = GetConnection(true); // With a file-based database the connection fails now if the file does not exist.
				// The connection is opened only to prove the settings work, so it is closed and
				// disposed at once.
				cn.Close();
				cn.Dispose();
				return true;
			}
			catch (Exception ex)
			{
                // The failure is traced and shown to the user, and the method reports false
                // instead of rethrowing.
                FHTrace.Write(ex);
                MessageBox.Show(ex.Message, Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return false;
		}

        /// <summary>
        /// Return a col = TOP 1 record to test the table or the doing SQL
        /// </summary>
        /// <returns></returns>
        protected override string GetLimitedSQLAndReplaceParameter()
        {
            int iSelect;
            string sql = this.GetSqlAndReplaceParameter();
            // A SELECT counts only if it starts within the first ten characters, which allows a
            // short prefix but leaves a SELECT that appears only later in the text unchanged. For
            // example, "SELECT a FROM t" finds index 0, which moves to 6, giving "SELECT TOP 1  a
            // FROM t".
            iSelect = sql.IndexOf("SELECT", StringComparison.OrdinalIgnoreCase);
            if (iSelect>=0 && iSelect < 10)
            {
                // Six is the length of "SELECT", so TOP 1 is inserted directly after the keyword.
                iSelect += 6;
                sql = sql.Substring(0, iSelect) + " TOP 1 " + sql.Substring(iSelect);
            }
            return sql;
        }

        /// <summary>
        /// Return a connection, but only if no transaction has already been started
        /// </summary>
        /// <param name="open"></param>
        /// <returns></returns>
        protected override IDbConnection GetConnection(bool open)
        {
            // A connection returned by the base class is used as is, and none of the
            // Access-specific fallbacks run.
            IDbConnection conn = base.GetConnection(open);
            if (conn != null)
                return conn;

            IDbConnection cn = null;
            // Both flags are cleared so that the first attempt uses the OLE DB provider chosen by
            // ConnectionString's enumeration.
            m_ForceOdbcConnect = false;
            m_ForceJetConnect = false;
			// The connection string is requested again before each attempt because the flags
			// change what ConnectionString returns.
			cn = new OleDbConnection(this.GetConnectionStringAndReplaceParameter());
			// With open set to false, an unopened OLE DB connection is returned and no fallback is
			// tried.
			if (open)
			{
				try
				{
					cn.Open();
				}
				catch (Exception ex)
				{
                    FHTrace.Write(ex);
                    FHTrace.Write("Trying an ODBC connection ...");
                    // The ODBC flag must be set before the connection string is rebuilt on the
                    // next line.
                    m_ForceOdbcConnect = true;
                    try
                    {
                        cn = new OdbcConnection(this.GetConnectionStringAndReplaceParameter());
                        cn.Open();
                        // A working ODBC connection is returned with m_ForceOdbcConnect still
                        // true.
                        return cn;
                    }
                    catch (Exception ex2)
                    { 
                        FHTrace.Write(ex2);
                    }

                    if (Config.Is64Bit())
                        throw ex; // The JET driver does not work with Windows 64 bit Operationsystem

                    FHTrace.Write("Trying an JET connection ...");
                    // Last attempt: the Jet flag forces the Jet provider. If this Open throws, the
                    // exception goes to the caller.
                    m_ForceOdbcConnect = false;
                    m_ForceJetConnect = true;
					cn = new OleDbConnection(this.GetConnectionStringAndReplaceParameter());
					cn.Open();
				}
			}
            return cn;
        }

        /// <summary>
        /// Create a SQL command for the current connection
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        protected override IDbCommand CreateCommand(string sql)
        {
            IDbCommand cmd = null;
            // When a transaction is active, a command on that connection must carry it, or ADO.NET
            // refuses to execute the command.
            if (m_TR != null)
            {
                // Any connection that is not OLE DB is cast to the ODBC types, so m_CN has to be
                // one of the two kinds.
                if (m_CN is OleDbConnection)
                    cmd = new OleDbCommand(sql, (OleDbConnection)m_CN, (OleDbTransaction)m_TR);
                else
                    cmd = new OdbcCommand(sql, (OdbcConnection)m_CN, (OdbcTransaction)m_TR);
            }
            else
            {
                if (m_CN is OleDbConnection)
                    cmd = new OleDbCommand(sql, (OleDbConnection)m_CN);
                else
                    cmd = new OdbcCommand(sql, (OdbcConnection)m_CN);
            }
            return cmd;
        }

        /// <summary>
        /// Create a SQL dataadapter for the current connection
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        protected override IDbDataAdapter CreateDataAdapter(string sql, IDbConnection connection)
        {
            IDbConnection cn = connection;
            // Without an explicit connection, the adapter's shared m_CN is used, and so is any
            // transaction that CreateCommand attaches to it.
            if (connection == null)
                cn = this.m_CN;

            IDbCommand cmd = CreateCommand(sql, cn);
            IDbDataAdapter da = null;
			// The data adapter type must match the command built for cn, because the casts below
			// expect the same family.
			if (cn is OleDbConnection)
				da = new OleDbDataAdapter((OleDbCommand)cmd);
			else
				da = new OdbcDataAdapter((OdbcCommand)cmd);

            // An update command is built only for a write definition with raw fields; the command builder
            // needs the select to return key columns or GetUpdateCommand throws.
            if (this.Definition.DefinitionType == DefinitionType.Write && this.RawFields)
            {
                if (cn is OleDbConnection)
                {
                    OleDbCommandBuilder ocmd = new OleDbCommandBuilder((OleDbDataAdapter)da);
                    da.UpdateCommand = ocmd.GetUpdateCommand();
                }
                else
                {
                    OdbcCommandBuilder ocmd = new OdbcCommandBuilder((OdbcDataAdapter)da);
                    da.UpdateCommand = ocmd.GetUpdateCommand();
                }
            }
            return da;
        }

        /// <summary>
        /// Get schema information
        /// </summary>
        /// <param name="schema"></param>
        /// <param name="con"></param>
        /// <returns></returns>
        public override DataTable GetSchema(string schema, IDbConnection con = null)
        {
            bool closeCON = false;
            DataTable dt = null;
            IDbConnection cn = null;
            if (con == null)
            {
                closeCON = true;
                // Here GetConnection is called with open set to false, so its ODBC and Jet retries
                // are skipped and a failing Open throws straight away.
                cn = this.GetConnection(false);
                cn.Open();
            }
            else
                cn = con;

            try
            {
                // A null schema asks for the default collection, the list of metadata collections
                // the connection supports.
                if (schema != null)
                {
                    if (cn is OleDbConnection)
                        dt = ((OleDbConnection)cn).GetSchema(schema);
                    else
                        dt = ((OdbcConnection)cn).GetSchema(schema);
                }
                else
                {
                    if (cn is OleDbConnection)
                        dt = ((OleDbConnection)cn).GetSchema();
                    else
                        dt = ((OdbcConnection)cn).GetSchema();
                }
            }
            finally
            {
                // Only a connection opened in this method is closed, and a connection passed in by
                // the caller stays open.
                if (closeCON)
                {
                    cn.Close();
                    cn.Dispose();
                }
            }
            return dt;
        }

        /// <summary>
        /// Return the ID (auto incremental key) of the last inserted record
        /// </summary>
        /// <returns></returns>
        protected override object GetLastInsertID()
        {
            object retValue = null;

            try
            {
                // @@Identity returns the last autonumber value generated on this connection, so it
                // has to run on the same m_CN as the insert. Errors are traced, and null is
                // returned.
                IDbCommand cmd = this.CreateCommand("select @@Identity");
                retValue = cmd.ExecuteScalar();
                cmd.Dispose();
            }
            catch(Exception ex)
            {
                FHTrace.Write(ex);
            }
            return retValue;
        }

		/// <summary>
		/// Truncate the destination before inserting data
		/// </summary>
		[Browsable(false)]
		public override bool UseTruncate { 
			// Truncation is disabled: the setter ignores the assigned value and the getter resets
			// the field, so the property always reads false.
			set {
				m_UseTruncate = false;
			}
			get {
				m_UseTruncate = false;
				return m_UseTruncate;
			}
		}

        /// <summary>
        /// Format the given value as a string. 
        /// </summary>
        /// <param name="rv"></param>
        /// <param name="bRaiseNullWarning"></param>
        /// <returns></returns>
        public override string FormatField(RowValue rv, bool bRaiseNullWarning)
        {
            string strValue = string.Empty;
            object v = rv.GetTypedValue();

            // force right standard date string
            if (v != null && v is DateTime)
            {
                DateTime dv = (DateTime)v;
                // The current field's data type picks the literal: Date gives year-month-day, Time
                // gives 24-hour hour:minute:second, and DateTime joins both with a space.
                switch (this.CurrentField.DataType)
                {
                    case DataType.Date:
                        strValue += dv.ToString("#yyyy-MM-dd#", base.GetDateTimeFormatInfo());
                        break;
                    case DataType.Time:
                        strValue += dv.ToString("#HH:mm:ss#", base.GetDateTimeFormatInfo());
                        break;
                    case DataType.DateTime:
                        strValue += dv.ToString("#yyyy-MM-dd HH:mm:ss#", base.GetDateTimeFormatInfo());
                        break;
                }

            }
            else
                strValue = base.FormatField(rv, bRaiseNullWarning);

            return strValue;
        }

        /// <summary>
        /// The server to use
        /// </summary>
        [Browsable(false)]
        public new string Server
        {
            set {
                base.Server = value;
            }
            get {
                return base.Server;
            }
        }

        /// <summary>
        /// Return a list of matching ODBC Access Drivers
        /// </summary>
        /// <returns></returns>
        private List<string> GetOdbcDrivers()
        {
            // Driver names are the value names under the ODBC Drivers key. Only names that contain
            // "Microsoft Access" and carry none of the text or CSV markers are kept.
            List<string> drivers = new List<string>();

            // Windows 32-bit path: LOCAL_MACHINE\Software\ODBC\ODBCINST.INI
            // Windows 64-bit path: LOCAL_MACHINE\Software\WOW6432Node\ODBC\ODBCINST.INI
            string path = "Software";
            if (Config.Is32Bit()) 
                path += @"\WOW6432Node";
            try
            {
                RegistryKey baseKey = Registry.LocalMachine.OpenSubKey(path);

                // A missing key at any level leaves the list empty. Registry errors are traced,
                // and whatever was collected before the error is returned.
                if (baseKey != null)
                {
                    baseKey = baseKey.OpenSubKey("ODBC");
                    if (baseKey != null)
                    {
                        baseKey = baseKey.OpenSubKey("ODBCINST.INI");
                        if (baseKey != null)
                        {
                            baseKey = baseKey.OpenSubKey("ODBC Drivers");
                            if (baseKey != null)
                            {
                                foreach (string s in baseKey.GetValueNames())
                                {
                                    if (s.IndexOf("Microsoft Access", StringComparison.OrdinalIgnoreCase) >= 0
                                        && s.IndexOf("Text", StringComparison.OrdinalIgnoreCase) < 0
                                        && s.IndexOf("*.csv", StringComparison.OrdinalIgnoreCase) < 0
                                        && s.IndexOf("*.txt", StringComparison.OrdinalIgnoreCase) < 0)
                                    {
                                        drivers.Add(s);
                                        FHTrace.Write("Found ODBC Driver [{0}]", s);
                                    }
                                }
                            }
                            baseKey.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FHTrace.Write(ex);
            }
            return drivers;

        }

        /// <summary>
        /// Return an ODBC Access ConnectionString
        /// </summary>
        /// <returns></returns>
        private string GetOdbcConnectionString()
        {
            // This default is used when no registry driver mentions the needed extension.
            string retValue = "Driver={Microsoft Access Driver (*.mdb, *.accdb)}"; // version independent default.
            string extension = "*.mdb";
            // ".accd" also matches names like .accdb and .accde. For example, "data.accdb"
            // searches for "*.accdb", and a driver named "Microsoft Access Driver (*.mdb,
            // *.accdb)" yields "Driver={Microsoft Access Driver (*.mdb, *.accdb)}".
            if (this.Database.IndexOf(".accd", StringComparison.OrdinalIgnoreCase) >= 0)
                extension = "*.accdb";
            foreach (string s in this.GetOdbcDrivers())
            {
                if (s.IndexOf(extension, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    retValue = "Driver={" + s + "}";
                    break;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Connection string for the current configuration
        /// </summary>
        /// <returns></returns>
		protected override string ConnectionString {
			get
			{
				// This ends up holding either an OLE DB provider name or a full ODBC
				// "Driver={...}" fragment, and the final branch tells the two apart by that
				// prefix.
				string foundProvider = string.Empty;
                string message = string.Empty;
                string drivers = string.Empty;
                bool bJetProvider = false;

                FHTrace.Write("m_ForceOdbcConnect={0}, m_ForceJetConnect={1}", m_ForceOdbcConnect, m_ForceJetConnect);
                // Fill found driver-description into drivers.
                if (this.m_ForceOdbcConnect == false)
                {
                    if (this.m_ForceJetConnect == false)
                    {
                        try
                        {
                            // Lists the registered OLE DB providers and keeps the ACE provider
                            // that sorts highest as a string. For example,
                            // "Microsoft.ACE.OLEDB.16.0" beats "Microsoft.ACE.OLEDB.12.0" because
                            // '6' sorts after '2'.
                            OleDbEnumerator enumerator = new OleDbEnumerator();
                            DataTable sources = enumerator.GetElements();
                            string p;

                            foreach (DataRow row in sources.Rows)
                            {
                                if (!sources.Columns.Contains("SOURCES_NAME"))
                                {
                                    // Without a SOURCES_NAME column nothing can be matched, so the
                                    // scan stops and the Jet fallback below applies.
                                    break;
                                }

                                p = row["SOURCES_NAME"].ToString();
                                drivers += p + Environment.NewLine;
                                if (p.StartsWith("Microsoft.ACE.OLEDB.", StringComparison.CurrentCultureIgnoreCase)
                                        && p.CompareTo(foundProvider) > 0)
                                {
                                    foundProvider = p;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            FHTrace.Write(ex);
                        }
                    }

                    // The Jet provider is used when Jet is forced, when enumeration fails, or when
                    // no ACE provider is registered.
                    if (foundProvider.Length == 0)
                    {
                        bJetProvider = true;
                        foundProvider = "Microsoft.Jet.OLEDB.4.0";
                    }
                }
                else
                {
                    foundProvider = GetOdbcConnectionString();
                }

                // Only for jet provider

                if (bJetProvider)
                {
                    // For Jet, the 64-bit check and the file extension check each set a resource
                    // message. That message is thrown as an exception instead of a connection
                    // string being returned.
                    if (Config.Is64Bit())
                    {
                        message = RM.GetString("AccessAdapter_1003");
                    }
                    else
                    {
                        if (!Database.Trim().EndsWith(".MDB", StringComparison.CurrentCultureIgnoreCase)
                            && !Database.Trim().EndsWith(".MDE", StringComparison.CurrentCultureIgnoreCase))
                        {
                            message = RM.GetString("AccessAdapter_1004");
                        }
                    }
                }

                if (message.Length == 0)
                {
                    if (foundProvider.StartsWith("Driver={")) // The ODBC version
                    {
                        // The ODBC form passes the file as Dbq, with user Admin and the configured
                        // password.
                        return string.Format("{0}; Dbq={1}; Uid=Admin; Pwd={2};", foundProvider, Database, Password);
                    }
                    else
                    {
                        // The builder formats the provider and data source as connection string
                        // pairs. The database password key is added only when a password is set.
                        OleDbConnectionStringBuilder builder = new OleDbConnectionStringBuilder();
                        builder.Provider = foundProvider;
                        builder.DataSource = Database;
                        if (Password.Length != 0) {
                            builder.Add("Jet OLEDB:Database Password", Password);
                        }
                        return builder.ConnectionString;
                    }
                }
                else
                {
                    throw new Exception(message);
                }
            }
		}

        /// <summary>
        /// Access the build-in ConfigDialog to configure the current Adapter
        /// </summary>
        /// <returns></returns>
        protected override DialogResult ShowConfigDialog()
        {
            AccessAdapterConfig AdapterDlg = new AccessAdapterConfig();
            // The dialog edits this adapter instance directly, and its result goes back to the
            // caller.
            AdapterDlg.Adapter = this;
            return AdapterDlg.ShowDialog();
        }
    }
}
