/*
 * Reads rows from, or writes rows to, a relational database through the ADO.NET interfaces, and
 * leaves connections, commands, data adapters and schema queries to derived classes. In a read
 * definition Read runs the configured query once and streams each record into the fields'
 * RowValues and, while results are collected, into a capped preview DataTable. In a write
 * definition Write turns each row of field values into SQL text through FormatField, CreateSelect,
 * CreateWhere, CreateUpdate and CreateInsert, and probes the primary key to choose between delete,
 * update, skip and insert. Both start with a bInit call that opens the connection, runs
 * PrepareConnectionSQL and builds per-run state, and CleanUp(false) later settles the transaction
 * and releases the connection, command, reader and script file. Adapters of one definition can
 * share a connection and its transaction, and a static list limits EmptyTable to one pass per
 * adapter in batch runs.
 */
namespace TelveRio.Core.Adapter
{
    using System;
    using System.CodeDom;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// Derived classes supply the provider objects through GetSchema, CreateCommand,
    /// CreateDataAdapter and ConnectionString, and can override the virtual hooks such as
    /// GetConnection, GetLastInsertID, IsAutoIncrement and GetQuotedFieldName to match their
    /// database.
    /// </summary>
    public abstract class DatabaseAdapter : BaseAdapter
    {
        /// <summary>
        /// Main connection for Read, Write and the commands they create. After GetConnection it can
        /// be the very object held by an earlier adapter, in which case m_UseSharedConnectionFrom
        /// names that adapter.
        /// </summary>
        protected IDbConnection m_CN;
        /// <summary>
        /// Separate connection that Execute uses in read definitions, obtained on first use,
        /// because during reading m_CN carries the open m_DR. CleanUp closes and clears it.
        /// </summary>
        protected IDbConnection m_ExecuteCN;
        /// <summary>
        /// In Read this is the query whose reader is m_DR; in Write it is one reusable command
        /// whose CommandText is rewritten for every select, update, delete and insert of the run,
        /// bound to m_TR.
        /// </summary>
        protected IDbCommand m_CMD;
        protected IDataReader m_DR;
        protected IDbDataAdapter m_DA;
        /// <summary>
        /// Current transaction, either begun on m_CN by this adapter or borrowed from the adapter
        /// whose connection is shared. CleanUp commits, rolls back or disposes it only when it is
        /// not borrowed.
        /// </summary>
        protected IDbTransaction m_TR;
        /// <summary>
        /// Script writer opened by Write when SaveSqlScriptToFile is set; the statement text built
        /// for a row is written here followed by a blank line, whether or not it is executed.
        /// </summary>
        protected StreamWriter m_File;
        /// <summary>
        /// Set by GetConnection to the earlier adapter whose connection was reused, or null. While
        /// it is set, Write borrows that adapter's transaction and CleanUp leaves the commit to it.
        /// </summary>
        protected DatabaseAdapter m_UseSharedConnectionFrom;
        /// <summary>
        /// Static across all instances: holds the IDs of adapters that already emptied their table,
        /// so in batch runs EmptyTable clears a table only on the first pass of each adapter. The
        /// static constructor creates it.
        /// </summary>
        private static List<Guid> s_EmptiedTables;
        protected bool m_UseTruncate;
        protected DataTable m_dt;
        protected bool m_SavePassword;
        /// <summary>
        /// -1 disables transactions, 0 runs one transaction that CleanUp commits at the end, and a
        /// positive N commits and opens a new transaction after every N written rows.
        /// </summary>
        protected int m_AutoCommitAfter;
        protected bool m_OnlyWriteSqlScript;
        protected bool m_Update;
        protected bool m_Delete;
        protected bool m_EmptyTable;
        protected bool m_IgnoreAvailable;
        protected bool m_ResumeOnError;
        /// <summary>
        /// Number of columns placed in the statement last built by CreateInsert or CreateUpdate.
        /// Write reads it right after building to decide whether the statement can run and which
        /// action the row reports.
        /// </summary>
        protected int m_FieldCountInSqlStatement;
        private bool m_UseColumnOrdinals;
        /// <summary>
        /// Per-run counters shown in the result window. When a statement fails under ResumeOnError,
        /// Write moves the matching counter back by one so that the failed row nets zero.
        /// </summary>
        protected int m_RowsUpdated;
        protected int m_RowsInserted;
        protected int m_RowsDeleted;
        private bool m_Encryption;
        private bool m_UseUnicodeStrings;
        protected bool m_bRawFields;
        protected bool m_bAutoIDFields;
        protected bool m_bAutoIDIsPrimaryKey;
        protected bool m_bUseValueFromOtherAdapter;
        /// <summary>
        /// Value returned by GetLastInsertID after the last insert; while it is null,
        /// GetLogOutputForField and the result table show a placeholder instead of an ID.
        /// </summary>
        protected object m_LastInsertID;

        /// <summary>
        /// Returns provider schema information for the named collection; the parameterless overload
        /// passes null for both arguments.
        /// </summary>
        public abstract DataTable GetSchema(string schema, IDbConnection cn = null);

        /// <summary>
        /// Builds a command for sql with no connection argument. The two-argument overload points
        /// it at another connection by swapping m_CN around this call.
        /// </summary>
        protected abstract IDbCommand CreateCommand(string sql);

        /// <summary>
        /// Provider data adapter used by Write to read the target table's schema and by DoRawFields
        /// to save RAW columns through a DataSet.
        /// </summary>
        protected abstract IDbDataAdapter CreateDataAdapter(string sql, IDbConnection connection);

        /// <summary>
        /// Raw connection string of the derived class; GetConnectionStringAndReplaceParameter
        /// substitutes parameters into it.
        /// </summary>
        protected abstract string ConnectionString { get; }

        /// <summary>
        /// WHERE clause of the previous row in IgnoreAvailable mode. It is compared
        /// case-insensitively with the current one so that a repeated key is skipped when the
        /// definition has several adapters.
        /// </summary>
        protected string m_LastWhereStatement = string.Empty;
        /// <summary>
        /// INSERT text kept by CreateInsert only while IgnoreAvailable and AutoIDFields are both
        /// on. Write compares the next row's INSERT text with it to skip repeats when the key is
        /// assigned by the database.
        /// </summary>
        protected string m_LastInsertStatement = string.Empty;
        /// <summary>
        /// Suffix appended to executed statements, while m_SqlCommandScriptEnding is appended to
        /// statements written to the script file. Both start empty and SaveXML writes them only
        /// when set.
        /// </summary>
        private string m_SqlCommandEnding = string.Empty;
        private string m_SqlCommandScriptEnding = string.Empty;
        protected bool m_bSetPKandAutoID = true;
        private bool m_RaiseUpdateWarning = true;
        private bool m_RaiseDeleteWarning = true;
        protected string m_SQL = string.Empty;
        protected string m_PrepareConnectionSQL = string.Empty;
        protected string m_Server = string.Empty;
        protected string m_User = string.Empty;
        /// <summary>
        /// Copy of the last value given to the Password setter; the getter falls back to it
        /// whenever m_Password is empty.
        /// </summary>
        private string m_PasswordBackup = string.Empty;
        protected string m_Password = string.Empty;
        protected string m_Database = string.Empty;
        protected int m_ConnectionTimeout = 5;
        /// <summary>
        /// Seconds. The CommandTimeout setter replaces values below 0 or above 20000 with 180.
        /// </summary>
        protected int m_CommandTimeout = 180;
        protected bool m_Insert = true;
        protected string m_SaveSQLScriptToFile = string.Empty;
        protected string m_FieldSeparators = string.Empty;
        /// <summary>
        /// Literal that FormatField puts before quoted strings when UseUnicodeStrings is on, giving
        /// for example N'text'.
        /// </summary>
        protected string m_UnicodeStringPrefix = "N";

        /// <summary>
        /// Sets the base adapter flags for database work as soon as an instance is created.
        /// </summary>
        public DatabaseAdapter()
        {
            this.InitDefaultParameters();
        }

        /// <summary>
        /// While an INSERT is logged, an auto-increment field whose database ID has not been
        /// fetched shows a placeholder instead of its empty row value; every other case uses the
        /// base text.
        /// </summary>
        protected override string GetLogOutputForField(Field field, int row, string prefix)
        {
            if (((field is DatabaseAdapterField) && ((DatabaseAdapterField) field).AutoIncrement) && ((prefix == "INSERT") && (this.LastInsertID == null)))
            {
                return "? DB AutoID";
            }
            return base.GetLogOutputForField(field, row, prefix);
        }

        /// <summary>
        /// Database rows are flat: sub-structures are disallowed, while one field may carry several
        /// names and fields may be moved while reading.
        /// </summary>
        public override void InitDefaultParameters()
        {
            base.m_AllowSubStructures = false;
            base.m_AllowMultiFieldNames = true;
            base.m_AllowMoveFieldsOnRead = true;
        }

        /// <summary>
        /// Resets the result table and the insert and update counters for a new run; RowsDeleted is
        /// reset by Write itself.
        /// </summary>
        public override void InitWork()
        {
            this.m_dt = null;
            this.m_RowsInserted = 0;
            this.m_RowsUpdated = 0;
            // A definition with fields but no SQL, meaning no query for reading or no table name
            // for writing, cannot run, so a localized message naming READ or WRITE is thrown
            // before the base initialization.
            if ((this.SQL.Length == 0) && (this.Fields.Count > 0))
            {
                string definitionTypeName = string.Empty;
                if (this.Definition.DefinitionType == DefinitionType.Read)
                {
                    definitionTypeName = "READ";
                }
                else
                {
                    definitionTypeName = "WRITE";
                }
                throw new Exception(string.Format(RM.GetString("DatabaseAdapter_1012"), definitionTypeName));
            }
            base.InitWork();
        }

        /// <summary>
        /// Appends connection, behaviour and script settings as child nodes of CurrentNode after
        /// the base has written its own part; nothing is added when the base leaves CurrentNode
        /// null.
        /// </summary>
        public override void SaveXML(XmlNode node)
        {
            base.SaveXML(node);
            if (base.CurrentNode != null)
            {
                XmlNode newChild = base.CreateNode("Server", Server);
                base.CurrentNode.AppendChild(newChild);
                newChild = base.CreateNode("Database", Database);
                base.CurrentNode.AppendChild(newChild);
                newChild = base.CreateNode("User", User);
                base.CurrentNode.AppendChild(newChild);
                // The password is written only when SavePassword is on, and then encrypted through
                // Crypt. An encryption failure is traced and the definition is saved without a
                // Password node.
                if (this.SavePassword)
                {
                    newChild = base.CreateNode("SavePassword", this.SavePassword);
                    base.CurrentNode.AppendChild(newChild);
                    try
                    {
                        Crypt crypt = new Crypt("4.3.8");
                        newChild = base.CreateNode("Password", crypt.Encrypt(this.m_Password, true));
                        base.CurrentNode.AppendChild(newChild);
                    }
                    catch (System.Exception exception)
                    {
                        FHTrace.Write(exception);
                    }
                }
                newChild = base.CreateNode("ConnectionTimeout", ConnectionTimeout);
                base.CurrentNode.AppendChild(newChild);
                newChild = base.CreateNode("CommandTimeout", CommandTimeout);
                base.CurrentNode.AppendChild(newChild);
                // AutoCommitAfter, Encryption and both SQL endings are written only when they
                // differ from their defaults, so on loading a missing node keeps the current
                // value.
                if (this.AutoCommitAfter != 0)
                {
                    newChild = base.CreateNode("AutoCommitAfter", this.AutoCommitAfter);
                    base.CurrentNode.AppendChild(newChild);
                }
                newChild = base.CreateNode("SQL", SQL);
                base.CurrentNode.AppendChild(newChild);
                newChild = base.CreateNode("Insert", Insert);
                base.CurrentNode.AppendChild(newChild);
                newChild = base.CreateNode("Update", Update);
                base.CurrentNode.AppendChild(newChild);
                newChild = base.CreateNode("Delete", Delete);
                base.CurrentNode.AppendChild(newChild);
                newChild = base.CreateNode("EmptyTable", EmptyTable);
                base.CurrentNode.AppendChild(newChild);
                // UseTruncate is stored as an attribute of the EmptyTable node rather than as its
                // own element.
                base.SetNodeAttribute(newChild, "UseTruncate", UseTruncate);
                newChild = base.CreateNode("IgnoreAvailable", IgnoreAvailable);
                base.CurrentNode.AppendChild(newChild);
                newChild = base.CreateNode("SaveSqlScriptToFile", SaveSqlScriptToFile);
                base.CurrentNode.AppendChild(newChild);
                newChild = base.CreateNode("OnlyWriteSqlScript", OnlyWriteSqlScript);
                base.CurrentNode.AppendChild(newChild);
                if (Encryption)
                {
                    newChild = base.CreateNode("Encryption", Encryption);
                    base.CurrentNode.AppendChild(newChild);
                }
                newChild = base.CreateNode("UseUnicodeStrings", UseUnicodeStrings);
                base.CurrentNode.AppendChild(newChild);
                newChild = base.CreateNode("FieldSeparators", FieldSeparators);
                base.CurrentNode.AppendChild(newChild);
                if (this.SqlCommandEnding.Length > 0)
                {
                    newChild = base.CreateNode("SqlCommandEnding", this.SqlCommandEnding);
                    base.CurrentNode.AppendChild(newChild);
                }
                if (this.SqlCommandScriptEnding.Length > 0)
                {
                    newChild = base.CreateNode("SqlCommandScriptEnding", this.SqlCommandScriptEnding);
                    base.CurrentNode.AppendChild(newChild);
                }
                newChild = base.CreateNode("ResumeOnError", ResumeOnError);
                base.CurrentNode.AppendChild(newChild);
                newChild = base.CreateNode("UseColumnOrdinals", UseColumnOrdinals);
                base.CurrentNode.AppendChild(newChild);
                newChild = base.CreateNode("PrepareConnectionSQL", PrepareConnectionSQL);
                base.CurrentNode.AppendChild(newChild);
                newChild = base.CreateNode("RaiseUpdateWarning", RaiseUpdateWarning);
                base.CurrentNode.AppendChild(newChild);
                newChild = base.CreateNode("RaiseDeleteWarning", RaiseDeleteWarning);
                base.CurrentNode.AppendChild(newChild);
            }
        }

        /// <summary>
        /// Reads back the nodes written by SaveXML. A missing node leaves the passed default, which
        /// is mostly the property's current value, while Server, User, Database, SQL,
        /// SaveSqlScriptToFile and a few flags fall back to fixed empty or false values.
        /// </summary>
        public override void LoadXML(XmlNode node)
        {
            base.LoadXML(node);
            if (base.CurrentNode != null)
            {
                XmlNode settingNode = null;
                settingNode = base.CurrentNode.SelectSingleNode("Server");
                this.Server = base.GetNodeValue(settingNode, "");
                settingNode = base.CurrentNode.SelectSingleNode("User");
                this.User = base.GetNodeValue(settingNode, "");
                settingNode = base.CurrentNode.SelectSingleNode("Database");
                this.Database = base.GetNodeValue(settingNode, "");
                settingNode = base.CurrentNode.SelectSingleNode("SavePassword");
                this.SavePassword = base.GetNodeValueBoolean(settingNode, false);
                // A Password node is read only when SavePassword is true. It is decrypted with a
                // Crypt built from the flow's version, and a decrypt failure is traced and leaves
                // the password as it was.
                if (this.SavePassword)
                {
                    settingNode = base.CurrentNode.SelectSingleNode("Password");
                    if (settingNode != null)
                    {
                        string encryptedPassword = base.GetNodeValue(settingNode, "");
                        if (encryptedPassword.Length != 0)
                        {
                            try
                            {
                                Crypt crypt = new Crypt(this.Definition.Flow.Version);
                                this.Password = crypt.Decrypt(encryptedPassword, true);
                            }
                            catch (System.Exception exception)
                            {
                                FHTrace.Write(exception);
                            }
                        }
                    }
                }
                settingNode = base.CurrentNode.SelectSingleNode("ConnectionTimeout");
                this.ConnectionTimeout = base.GetNodeValueInteger(settingNode, this.ConnectionTimeout);
                settingNode = base.CurrentNode.SelectSingleNode("CommandTimeout");
                this.CommandTimeout = base.GetNodeValueInteger(settingNode, this.CommandTimeout);
                settingNode = base.CurrentNode.SelectSingleNode("AutoCommitAfter");
                this.AutoCommitAfter = base.GetNodeValueInteger(settingNode, this.AutoCommitAfter);
                settingNode = base.CurrentNode.SelectSingleNode("SQL");
                this.SQL = base.GetNodeValue(settingNode, string.Empty);
                settingNode = base.CurrentNode.SelectSingleNode("Insert");
                this.Insert = base.GetNodeValueBoolean(settingNode, Insert);
                settingNode = base.CurrentNode.SelectSingleNode("Update");
                this.Update = base.GetNodeValueBoolean(settingNode, Update);
                settingNode = base.CurrentNode.SelectSingleNode("Delete");
                this.Delete = base.GetNodeValueBoolean(settingNode, Delete);
                // A Truncate node is read first and an EmptyTable node, when present, overrides
                // it, so either node alone can set EmptyTable.
                settingNode = base.CurrentNode.SelectSingleNode("Truncate");
                this.EmptyTable = base.GetNodeValueBoolean(settingNode, EmptyTable);
                settingNode = base.CurrentNode.SelectSingleNode("EmptyTable");
                this.EmptyTable = base.GetNodeValueBoolean(settingNode, EmptyTable);
                // UseTruncate comes from the attribute of the EmptyTable node; without that node
                // the current value stays.
                this.UseTruncate = base.GetNodeAttributeBoolean(settingNode, "UseTruncate", UseTruncate);
                settingNode = base.CurrentNode.SelectSingleNode("IgnoreAvailable");
                this.IgnoreAvailable = base.GetNodeValueBoolean(settingNode, false);
                settingNode = base.CurrentNode.SelectSingleNode("SaveSqlScriptToFile");
                this.SaveSqlScriptToFile = base.GetNodeValue(settingNode, string.Empty);
                settingNode = base.CurrentNode.SelectSingleNode("OnlyWriteSqlScript");
                this.OnlyWriteSqlScript = base.GetNodeValueBoolean(settingNode, false);
                settingNode = base.CurrentNode.SelectSingleNode("Encryption");
                this.Encryption = base.GetNodeValueBoolean(settingNode, false);
                settingNode = base.CurrentNode.SelectSingleNode("UseUnicodeStrings");
                this.UseUnicodeStrings = base.GetNodeValueBoolean(settingNode, UseUnicodeStrings);
                settingNode = base.CurrentNode.SelectSingleNode("FieldSeparators");
                this.FieldSeparators = base.GetNodeValue(settingNode, FieldSeparators);
                settingNode = base.CurrentNode.SelectSingleNode("SqlCommandEnding");
                this.SqlCommandEnding = base.GetNodeValue(settingNode, this.SqlCommandEnding);
                settingNode = base.CurrentNode.SelectSingleNode("SqlCommandScriptEnding");
                this.SqlCommandScriptEnding = base.GetNodeValue(settingNode, this.SqlCommandScriptEnding);
                settingNode = base.CurrentNode.SelectSingleNode("ResumeOnError");
                this.ResumeOnError = base.GetNodeValueBoolean(settingNode, this.ResumeOnError);
                settingNode = base.CurrentNode.SelectSingleNode("UseColumnOrdinals");
                this.UseColumnOrdinals = base.GetNodeValueBoolean(settingNode, this.UseColumnOrdinals);
                settingNode = base.CurrentNode.SelectSingleNode("PrepareConnectionSQL");
                this.PrepareConnectionSQL = base.GetNodeValueString(settingNode, PrepareConnectionSQL);
                settingNode = base.CurrentNode.SelectSingleNode("RaiseUpdateWarning");
                this.RaiseUpdateWarning = base.GetNodeValueBoolean(settingNode, this.RaiseUpdateWarning);
                settingNode = base.CurrentNode.SelectSingleNode("RaiseDeleteWarning");
                this.RaiseDeleteWarning = base.GetNodeValueBoolean(settingNode, this.RaiseDeleteWarning);
            }
        }

        /// <summary>
        /// Shows what the adapter produced. For writes it either runs a test preview of the whole
        /// flow or shows the rows already collected, and for reads it runs the query itself.
        /// Nothing happens when there are no fields.
        /// </summary>
        public override void ShowResults(bool bNoRun, string step = "")
        {
            string message = string.Empty;
            if (this.Fields.Count != 0)
            {
                ShowDataTableResults form;
                if (this.Definition.DefinitionType == DefinitionType.Write)
                {
                    // Unless HasStartWork and HasEndWork are both true, the user is asked whether
                    // to run a preview; any answer but Yes returns without showing anything.
                    if (!this.HasStartWork || !this.HasEndWork)
                    {
                        if (MessageBox.Show(RM.GetString("DatabaseAdapter_1003"), Config.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                        {
                            return;
                        }
                        // The script path and the global OnlyTest flag are saved, then blanked and
                        // forced on, so the preview writes no script file and Write runs in test
                        // mode. The finally block restores both, also when the run throws.
                        string saveSqlScriptToFile = this.SaveSqlScriptToFile;
                        this.SaveSqlScriptToFile = "";
                        bool onlyTest = BaseAdapter.OnlyTest;
                        BaseAdapter.OnlyTest = true;
                        try
                        {
                            // Runs the entire flow of the definition through a new Fitter with
                            // DoWork(1000); an error is traced and rethrown after the finally
                            // block has restored the settings.
                            Fitter fitter = new Fitter(this.Definition.Flow);
                            fitter.InitDefinition();
                            fitter.DoWork(1000);
                        }
                        catch (System.Exception exception2)
                        {
                            FHTrace.Write(exception2);
                            throw exception2;
                        }
                        finally
                        {
                            this.SaveSqlScriptToFile = saveSqlScriptToFile;
                            BaseAdapter.OnlyTest = onlyTest;
                        }
                    }
                    else if ((this.m_dt != null) && (this.m_dt.Rows.Count != 0))
                    {
                        if (!bNoRun)
                        {
                            // Rows already exist from a real run; the extra message is added only
                            // when bNoRun is false.
                            message = RM.GetString("DatabaseAdapter_1004");
                        }
                    }
                    else
                    {
                        // A completed write that collected no rows only shows a warning and
                        // returns.
                        string noDataMessage = RM.GetString("DatabaseAdapter_1016");
                        MessageBox.Show(noDataMessage, Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                }
                else if (this.Definition.DefinitionType == DefinitionType.Read)
                {
                    // ShowResult switches on CollectResults so Read fills m_dt. CleanUp(true)
                    // first drops any previous table, DoWork(100000) runs the query, and
                    // CleanUp(false) closes the reader and connection afterwards.
                    BaseAdapter.ShowResult = true;
                    this.CleanUp(true);
                    this.DoWork(100000);
                    this.CleanUp(false);
                    message = RM.GetString("DatabaseAdapter_1005");
                }
                // The window receives the parameter-substituted script path, database and SQL
                // together with the counters, and is added to Config.ResultWindows after being
                // shown.
                if (this.m_dt != null)
                {
                    form = new ShowDataTableResults
                    {
                        Step = step,
                        Adapter = this,
                        SaveSqlScriptToFile = base.ReplaceParameter(this.SaveSqlScriptToFile),
                        DatabaseMode = true,
                        Database = base.ReplaceParameter(this.Database),
                        DataTable = this.DataTable,
                        AggregateRows = this.AggregateRows,
                        RowsInserted = this.RowsInserted,
                        RowsUpdated = this.RowsUpdated,
                        RowsDeleted = this.RowsDeleted,
                        SQL = this.GetSqlAndReplaceParameter(),
                        Message = message
                    };
                    form.Show(Config.Designer);
                    Config.ResultWindows.Add(form);
                }
                else if (this.Rows > 0)
                {
                    // Without a result table, a positive row count is reported in a message box,
                    // and zero rows give a warning.
                    MessageBox.Show(string.Format(RM.GetString("DatabaseAdapter_1007"), this.Rows), Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    MessageBox.Show(RM.GetString("DatabaseAdapter_1006"), Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }

        /// <summary>
        /// With open false, or with a single adapter in the definition, the base returns null, so
        /// derived classes override it to create their connections. Otherwise it scans the adapters
        /// listed before this one for a connection to reuse.
        /// </summary>
        protected virtual IDbConnection GetConnection(bool open)
        {
            // Cleared on every call, so a sharing link from a previous run does not survive into
            // the next one.
            this.m_UseSharedConnectionFrom = null;
            if (open)
            {
                if (this.Definition.Adapters.Count > 1)
                {
                    int adapterIndex = 0;
                    while (adapterIndex < this.Definition.Adapters.Count)
                    {
                        DatabaseAdapter adapter = this.Definition.Adapters[adapterIndex] as DatabaseAdapter;
                        if (adapter != null)
                        {
                            // Only adapters earlier in the list are candidates; reaching this
                            // adapter's own ID ends the search.
                            if (adapter.ID == base.ID)
                            {
                                break;
                            }
                            // Requires the same runtime type and exactly equal Server, Database,
                            // User and Password. For example, two writers of one type to the same
                            // server and database with the same login share one connection, and in
                            // Write this adapter then also borrows that adapter's transaction.
                            if ((base.GetType() == adapter.GetType()) && (adapter.Server == this.Server) && (adapter.Database == this.Database) && (adapter.User == this.User) && (adapter.Password == this.Password))
                            {
                                this.m_UseSharedConnectionFrom = adapter;
                                return adapter.m_CN;
                            }
                        }
                        adapterIndex++;
                    }
                    // No earlier match: returns whatever m_CN already holds, which is null at the
                    // start of a run after CleanUp.
                    return this.m_CN;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Runs PrepareConnectionSQL once, with the execution ending appended, through the
        /// one-argument CreateCommand. Read and Write call it right after obtaining m_CN and before
        /// their first statement; empty text skips it.
        /// </summary>
        protected virtual void PrepareConnection()
        {
            if (this.PrepareConnectionSQL.Length != 0)
            {
                IDbCommand command = this.CreateCommand(this.PrepareConnectionSQL + this.SqlCommandEnding);
                command.ExecuteNonQuery();
                command.Dispose();
            }
        }

        /// <summary>
        /// Lends connection to the one-argument CreateCommand by setting m_CN for the duration of
        /// that call and then putting the previous value back, so the caller's m_CN is unchanged.
        /// </summary>
        protected virtual IDbCommand CreateCommand(string sql, IDbConnection connection)
        {
            IDbConnection previousConnection = this.m_CN;
            this.m_CN = connection;
            IDbCommand command = this.CreateCommand(sql);
            this.m_CN = previousConnection;
            return command;
        }

        /// <summary>
        /// Hook that turns a raw reader value into what a RowValue stores; the base passes it
        /// through unchanged, DBNull included.
        /// </summary>
        protected virtual object GetValueFromDataReaderField(object DataReaderField, DatabaseAdapterField field)
        {
            return DataReaderField;
        }

        /// <summary>
        /// Builds select field from table where condition, with an optional order by clause, wraps
        /// table and field names in FieldPrefix and FieldSuffix, and returns the first column of
        /// the first row through Execute. The where text is inserted verbatim, and orderby must not
        /// be null because its Length is read.
        /// </summary>
        public override object Lookup(string table, string fieldname, string where, string orderby)
        {
            object lookupValue;
            StringBuilder builder = new StringBuilder();
            builder.Append("select ");
            builder.Append(this.FieldPrefix);
            builder.Append(fieldname);
            builder.Append(this.FieldSuffix);
            builder.Append(" from ");
            builder.Append(this.FieldPrefix);
            builder.Append(table);
            builder.Append(this.FieldSuffix);
            builder.Append(" where ");
            builder.Append(where);
            if (orderby.Length != 0)
            {
                builder.Append(" order by ");
                builder.Append(orderby);
            }
            builder.Append(this.SqlCommandEnding);
            lookupValue = null;
            try
            {
                lookupValue = this.Execute(builder.ToString(), true);
            }
            catch (System.Exception exception)
            {
                FHTrace.Write(exception);
                // A failure is traced and rethrown with the SQL text attached so the failing
                // lookup can be identified; under ResumeOnError, Execute itself reports the error
                // and returns null instead.
                throw new Exception("Lookup Error!\n\n" + builder.ToString(), exception);
            }
            return lookupValue;
        }

        /// <summary>
        /// Runs sql on a connection held by this adapter: a read definition uses m_ExecuteCN, a
        /// write definition uses m_CN, each obtained through GetConnection(true) on first use.
        /// </summary>
        public override object Execute(string sql, bool withreturn)
        {
            object result = null;
            IDbConnection connection;
            if (this.Definition.DefinitionType == DefinitionType.Read)
            {
                if (this.m_ExecuteCN == null)
                {
                    this.m_ExecuteCN = this.GetConnection(true);
                }
                connection = this.m_ExecuteCN;
            }
            else
            {
                if (this.m_CN == null)
                {
                    this.m_CN = this.GetConnection(true);
                }
                connection = this.m_CN;
            }
            // Unless AutoCommitAfter is -1, a transaction is begun on that connection the first
            // time none exists and kept in m_TR, so CleanUp commits or rolls it back.
            if (((this.m_TR == null) && (this.AutoCommitAfter != -1)))
            {
                this.m_TR = connection.BeginTransaction();
            }
            IDbCommand command = this.CreateCommand(sql, connection);
            try
            {
                command.CommandTimeout = this.CommandTimeout;
                // With withreturn false the statement runs without a result and null is returned;
                // with true the value of ExecuteScalar, the first column of the first row, is
                // returned.
                if (!withreturn)
                {
                    command.ExecuteNonQuery();
                    return result;
                }
                result = command.ExecuteScalar();
            }
            catch (System.Exception exception)
            {
                FHTrace.Write(exception);
                // Without ResumeOnError the exception is rethrown; with it the message is raised
                // as an adapter error and null is returned. The command is disposed in both cases.
                if (!this.ResumeOnError)
                {
                    throw exception;
                }
                base.RaiseFHMessageError(exception.Message, null, false);
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Virtual so that a derived adapter can supply its own statement terminator for executed
        /// SQL.
        /// </summary>
        protected virtual string SqlCommandEnding
        {
            get
            {
                return this.m_SqlCommandEnding;
            }
            set
            {
                this.m_SqlCommandEnding = value;
            }
        }

        protected virtual string SqlCommandScriptEnding
        {
            get
            {
                return this.m_SqlCommandScriptEnding;
            }
            set
            {
                this.m_SqlCommandScriptEnding = value;
            }
        }

        [Description("Use TRUNCATE TABLE instead of DELETE FROM"), Browsable(true)]
        public virtual bool UseTruncate
        {
            get
            {
                return this.m_UseTruncate;
            }
            set
            {
                this.m_UseTruncate = value;
            }
        }

        /// <summary>
        /// Builds the statement that empties the table named by SQL after parameter replacement:
        /// truncate table T when UseTruncate is on, otherwise delete from T.
        /// </summary>
        protected virtual string GetTruncateSQL()
        {
            if (this.UseTruncate)
            {
                return ("truncate table " + base.ReplaceParameter(this.SQL));
            }
            return ("delete from " + base.ReplaceParameter(this.SQL));
        }

        /// <summary>
        /// True when no visible RAW field holds a non-empty value in the given row; DoRawFields
        /// uses it to skip a needless round trip.
        /// </summary>
        private bool HasNoRawData(int row)
        {
            bool noRawData = true;
            foreach (Field field in this.Fields)
            {
                if (field.Visible && ((field.DataType == DataType.RAW) && !field.RowValues[row].IsEmpty))
                {
                    noRawData = false;
                    break;
                }
            }
            return noRawData;
        }

        /// <summary>
        /// Writes RAW values that are not sent as SQL literals through a DataSet: it selects the
        /// row by key with the write query, copies each visible non-byte-array RAW value into the
        /// single returned row and lets the provider data adapter save it. Returns the row count
        /// reported by that update, or 0.
        /// </summary>
        protected virtual int DoRawFields(int row)
        {
            // Nothing to do when Write found no such fields, or in test mode.
            if (!this.RawFields || base.Test)
            {
                return 0;
            }
            if (this.HasNoRawData(row))
            {
                return 0;
            }
            string whereStmt = this.CreateWhere(row);
            // In a write definition GetSqlAndReplaceParameter gives select * from T, so the query
            // becomes select * from T where pk = value for this row's key values.
            IDbDataAdapter selectCommand = this.CreateDataAdapter(this.GetSqlAndReplaceParameter() + " " + whereStmt, this.m_CN);
            DataSet dataSet = new DataSet();
            int affectedRows = selectCommand.Fill(dataSet);
            // Only a unique match is updated; zero or several matching rows leave affectedRows at
            // 0 and lead to the warning below.
            if (affectedRows == 1)
            {
                foreach (Field field in this.Fields)
                {
                    this.CurrentField = (DatabaseAdapterField) field;
                    if (field.Visible && ((field.DataType == DataType.RAW) && !this.CurrentField.IsByteArray))
                    {
                        // Columns are addressed by field name, so each RAW field's name has to
                        // match a column of the selected row.
                        dataSet.Tables[0].Rows[0][field.Name] = field.RowValues[row].GetValue();
                    }
                }
                affectedRows = selectCommand.Update(dataSet);
            }
            else
            {
                affectedRows = 0;
            }
            // A warning carrying the WHERE clause is raised whenever nothing was written,
            // including when the update itself reports zero rows.
            if (affectedRows == 0)
            {
                base.RaiseFHMessageWarning("Es wurden keine RAW Daten aktuallisiert! [" + whereStmt + "]");
            }
            return affectedRows;
        }

        public virtual DataTable GetSchema()
        {
            return GetSchema(null, null);
        }

        /// <summary>
        /// Turns a value into the text shown in the result table, checking in order: a field
        /// without a mapped DataColumn when bCheckDataColumn is set, a null o while the RowValue
        /// holds data, a null o with an empty RowValue, then the RAW type. Otherwise o is returned
        /// unchanged; for example a non-empty RowValue passed with o null shows the DBNULL marker.
        /// </summary>
        public virtual object GetResultText(object o, RowValue rv, bool bCheckDataColumn = true)
        {
            DatabaseAdapterField field = (DatabaseAdapterField) rv.Field;
            if (bCheckDataColumn && (field.DataColumn == null))
            {
                o = "FH: [not available]";
            }
            else if (!this.IsEmpty(rv) && (o == null))
            {
                o = "FH: [DBNULL]";
            }
            else if (this.IsEmpty(rv) && (o == null))
            {
                o = "FH: [not set]";
            }
            else if (rv.DataType == DataType.RAW)
            {
                o = "FH: [RAW DATA]";
            }
            return o;
        }

        /// <summary>
        /// New fields are created as DatabaseAdapterField, which the casts throughout this class
        /// expect.
        /// </summary>
        public override Field NewField()
        {
            return new DatabaseAdapterField();
        }

        /// <summary>
        /// A read definition runs SQL as written, while a write definition treats SQL as a table
        /// name and selects all of its columns. With no Definition or with empty SQL the text is
        /// returned unchanged.
        /// </summary>
        public virtual string GetSQL()
        {
            if ((this.Definition != null) && (this.SQL.Length != 0))
            {
                if (this.Definition.DefinitionType == DefinitionType.Read)
                {
                    return this.SQL;
                }
                return ("select * from " + this.SQL);
            }
            return this.SQL;
        }

        /// <summary>
        /// Hook for a cheaper form of the query, which GetFields tries first to fetch column
        /// metadata; the base returns the full query.
        /// </summary>
        protected virtual string GetLimitedSQLAndReplaceParameter()
        {
            return this.GetSqlAndReplaceParameter();
        }

        /// <summary>
        /// Returns a table of FHDataColumn objects describing the columns of the adapter's query as
        /// reported by the provider's schema table, and can warn when the key and auto-increment
        /// fields configured on the adapter differ from the database's. It also sets
        /// UseColumnOrdinals when the query returns one column name twice.
        /// </summary>
        public DataTable GetFields(bool bShowWarnings = true, IDbConnection cn = null)
        {
            bool closeConnection = false;
            string sqlAndReplaceParameter = this.GetSqlAndReplaceParameter();
            string limitedSQLAndReplaceParameter = this.GetLimitedSQLAndReplaceParameter();
            // Without a passed connection one is obtained here and closed at the end; a passed
            // connection is left open for the caller.
            if (cn == null)
            {
                closeConnection = true;
                cn = this.GetConnection(true);
            }
            IDbCommand command = this.CreateCommand(limitedSQLAndReplaceParameter, cn);
            IDataReader reader = null;
            try
            {
                // The limited query is tried first; if it throws, the error is traced and the full
                // query is run instead, and an error there propagates.
                reader = command.ExecuteReader(CommandBehavior.KeyInfo);
            }
            catch (System.Exception exception)
            {
                FHTrace.Write(exception);
            }
            if (reader == null)
            {
                command = this.CreateCommand(sqlAndReplaceParameter, cn);
                reader = command.ExecuteReader(CommandBehavior.KeyInfo);
            }
            DataTable schemaTable = reader.GetSchemaTable();
            reader.Close();
            reader.Dispose();
            reader = null;
            DataTable columnsTable = new DataTable("Columns");
            List<string> columnNames = new List<string>();
            // Names are compared upper-cased; for example a join returning ID and id sets
            // UseColumnOrdinals, so Read then addresses fields by ordinal instead of by name.
            this.UseColumnOrdinals = false;
            foreach (DataRow row in schemaTable.Rows)
            {
                string columnName = row["ColumnName"].ToString();
                if (!columnNames.Contains(columnName.ToUpper()))
                {
                    columnNames.Add(columnName.ToUpper());
                }
                else
                {
                    this.UseColumnOrdinals = true;
                }
                int columnOrdinal = Convert.ToInt32(row["ColumnOrdinal"]);
                // The DataColumn name gets the ordinal appended, for example Name (3), which keeps
                // duplicate names unique in the table, while FHColumnName keeps the plain name.
                FHDataColumn column = new FHDataColumn {
                    ColumnName = columnName + " (" + columnOrdinal.ToString("0") + ")",
                    DataType = (Type) row["DataType"],
                    FHOrdinal = columnOrdinal,
                    FHColumnName = columnName,
                    PrimaryKey = Convert.ToBoolean(row["IsKey"]),
                    AutoIncrement = Convert.ToBoolean(row["IsAutoincrement"])
                };
                // When the schema does not flag auto-increment, the IsAutoIncrement hook gets a
                // second chance using the same connection.
                if (!column.AutoIncrement)
                {
                    column.AutoIncrement = this.IsAutoIncrement(columnName, column.AutoIncrement, cn);
                }
                column.AllowDBNull = Convert.ToBoolean(row["AllowDBNull"]);
                if (column.DataType == typeof(string))
                {
                    // MaxLength is set only for string columns, while ColumnSize is kept for every
                    // column.
                    column.MaxLength = Convert.ToInt32(row["ColumnSize"]);
                }
                column.ColumnSize = Convert.ToInt32(row["ColumnSize"]);
                column.ProviderType = Convert.ToInt32(row["ProviderType"]);
                if (schemaTable.Columns.Contains("ProviderSpecificDataType") && (row["ProviderSpecificDataType"] != DBNull.Value))
                {
                    column.ProviderSpecificDataType = (Type) row["ProviderSpecificDataType"];
                }
                if (schemaTable.Columns.Contains("NumericScale") && (row["NumericScale"] != DBNull.Value))
                {
                    column.NumericScale = Convert.ToInt32(row["NumericScale"]);
                }
                if ((schemaTable.Columns.Contains("DataType") && (row["DataType"] != DBNull.Value)) && (row["DataType"].ToString() == "System.Byte[]"))
                {
                    column.IsByteArray = true;
                }
                // When the scale is zero, negative or missing, NumericPrecision is stored in
                // NumericScale instead; FormatField later uses NumericScale as the number of
                // fractional-second digits.
                if ((column.NumericScale <= 0) && (schemaTable.Columns.Contains("NumericPrecision") && (row["NumericPrecision"] != DBNull.Value)))
                {
                    column.NumericScale = Convert.ToInt32(row["NumericPrecision"]);
                }
                columnsTable.Columns.Add(column);
            }
            command.Dispose();
            if (closeConnection)
            {
                cn.Close();
                cn.Dispose();
            }
            if (bShowWarnings && (columnsTable != null))
            {
                bool keyMismatch = false;
                try
                {
                    // Key names are collected in field order and in column order. A field or
                    // column that is both key and auto-increment contributes its name twice, so a
                    // field id marked both ways gives the list id, id.
                    List<string> fieldKeyNames = new List<string>();
                    foreach (DatabaseAdapterField field in this.Fields)
                    {
                        if (field.PrimaryKey)
                        {
                            fieldKeyNames.Add(field.Name.ToLower());
                        }
                        if (field.AutoIncrement)
                        {
                            fieldKeyNames.Add(field.Name.ToLower());
                        }
                    }
                    List<string> columnKeyNames = new List<string>();
                    foreach (DataColumn dataColumn in columnsTable.Columns)
                    {
                        FHDataColumn fhColumn = (FHDataColumn) dataColumn;
                        if (fhColumn.PrimaryKey)
                        {
                            columnKeyNames.Add(fhColumn.FHColumnName.ToLower());
                        }
                        if (fhColumn.AutoIncrement)
                        {
                            columnKeyNames.Add(fhColumn.FHColumnName.ToLower());
                        }
                    }
                    // A mismatch is either a different count while the adapter has key fields, or
                    // the first name differing by position. With no key fields on the adapter the
                    // loop runs zero times and no warning appears, and an exception during the
                    // check is traced and shows no warning.
                    if ((fieldKeyNames.Count != 0) && (fieldKeyNames.Count != columnKeyNames.Count))
                    {
                        keyMismatch = true;
                    }
                    else
                    {
                        for (int i = 0; i < fieldKeyNames.Count; i++)
                        {
                            if (fieldKeyNames[i] != columnKeyNames[i])
                            {
                                keyMismatch = true;
                                break;
                            }
                        }
                    }
                }
                catch (System.Exception exception2)
                {
                    FHTrace.Write(exception2);
                }
                if (keyMismatch)
                {
                    MessageBox.Show(RM.GetString("DatabaseAdapter_1017"), Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            return columnsTable;
        }

        /// <summary>
        /// Hook returning the database-generated ID after an insert; the base returns null, so the
        /// result table shows the placeholder.
        /// </summary>
        protected virtual object GetLastInsertID()
        {
            return null;
        }

        /// <summary>
        /// Opens and closes a connection from GetConnection(false) to test the settings. Any
        /// exception is traced, shown in a message box and yields false.
        /// </summary>
        public virtual bool TryConnect()
        {
            IDbConnection connection = this.GetConnection(false);
            try
            {
                connection.Open();
                connection.Close();
                connection.Dispose();
                return true;
            }
            catch (System.Exception exception)
            {
                FHTrace.Write(exception);
                MessageBox.Show(exception.Message, Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }

        /// <summary>
        /// Prepares or ends a run. With bInit true it drops the previous result table, and with
        /// bInit false it settles a transaction this adapter began. In both cases it closes and
        /// disposes the reader, command, connections and script file and sets them all to null, so
        /// the next Read or Write starts with fresh objects.
        /// </summary>
        public override void CleanUp(bool bInit)
        {
            base.CleanUp(bInit);
            if ((bInit && (this.m_dt != null)))
            {
                this.m_dt.Dispose();
                this.m_dt = null;
            }
            // Only the adapter that began the transaction settles it: a commit normally, a
            // rollback when the run was cancelled or is a test.
            if ((!bInit && ((this.m_UseSharedConnectionFrom == null) && (this.m_TR != null))))
            {
                if (!base.Cancel && !base.Test)
                {
                    this.m_TR.Commit();
                }
                else
                {
                    this.m_TR.Rollback();
                }
            }
            if (this.m_DR != null)
            {
                // In read definitions the running command is cancelled before the reader is
                // closed, so closing does not have to consume the remaining rows; a failure to
                // cancel is only traced.
                if ((this.Definition.DefinitionType == DefinitionType.Read) && (this.m_CMD != null))
                {
                    try
                    {
                        this.m_CMD.Cancel();
                    }
                    catch (System.Exception exception)
                    {
                        FHTrace.Write(exception);
                    }
                }
                this.m_DR.Close();
                this.m_DR.Dispose();
            }
            if ((this.m_TR != null) && (this.m_UseSharedConnectionFrom == null))
            {
                this.m_TR.Dispose();
            }
            if (this.m_CMD != null)
            {
                this.m_CMD.Dispose();
            }
            if (this.m_DA != null)
            {
                this.m_DA = null;
            }
            // m_CN is closed whether it was created for this adapter or taken from another one by
            // GetConnection.
            if (this.m_CN != null)
            {
                this.m_CN.Close();
                this.m_CN.Dispose();
            }
            if (this.m_ExecuteCN != null)
            {
                this.m_ExecuteCN.Close();
                this.m_ExecuteCN.Dispose();
            }
            if (this.m_File != null)
            {
                this.m_File.Close();
            }
            this.m_DR = null;
            this.m_TR = null;
            this.m_CN = null;
            this.m_ExecuteCN = null;
            this.m_DA = null;
            this.m_CMD = null;
            this.m_File = null;
        }

        /// <summary>
        /// Streams the query result into the fields. The bInit call initializes, opens the
        /// connection, runs PrepareConnection and the query, and builds the preview columns; each
        /// call then reads up to rows records, or all remaining ones when rows is 0 or less, and
        /// returns how many it read in this call.
        /// </summary>
        protected override int Read(int rows, bool bInit)
        {
            if (bInit)
            {
                this.InitWork();
                if (this.m_CN == null)
                {
                    this.m_CN = this.GetConnection(true);
                }
                this.PrepareConnection();
                this.m_CMD = this.CreateCommand(this.GetSqlAndReplaceParameter());
                this.m_CMD.CommandTimeout = this.CommandTimeout;
                this.m_DR = this.m_CMD.ExecuteReader();
                this.m_dt = new DataTable("Result");
                foreach (Field field in this.Fields)
                {
                    if (field.Visible)
                    {
                        string columnName = field.Name;
                        // With UseColumnOrdinals the preview column is named Name (ordinal), the
                        // same pattern GetFields uses, so duplicate names stay distinct.
                        if (this.UseColumnOrdinals)
                        {
                            DatabaseAdapterField dbField = (DatabaseAdapterField) field;
                            columnName = columnName + " (" + dbField.ColumnOrdinal.ToString("0") + ")";
                        }
                        this.m_dt.Columns.Add(columnName);
                    }
                }
                // m_Rows and AggregateRows count across calls, while m_CurrentRow starts again at
                // 0 on every call.
                this.m_Rows = 0;
                base.AggregateRows = 0;
            }
            this.m_CurrentRow = 0;
            while (this.m_DR.Read())
            {
                if ((rows > 0) && (this.m_CurrentRow >= rows))
                {
                    break;
                }
                DataRow row = null;
                // A preview row is built only while fewer than 100000 rows were counted over the
                // whole run; past that point values still go into RowValues but no longer into
                // m_dt.
                if (this.CollectResults && (base.AggregateRows < 100000))
                {
                    row = this.m_dt.NewRow();
                }
                int index = 0;
                foreach (Field field in this.Fields)
                {
                    if (field.Visible)
                    {
                        string warningMessage;
                        object typedValue;
                        int byteCount;
                        byte[] buffer;
                        string hexByte;
                        RowValue newRowValue = null;
                        this.CurrentField = (DatabaseAdapterField) field;
                        if (this.UseColumnOrdinals)
                        {
                            // An ordinal outside the reader's column range yields DBNull, and the
                            // warning is raised only while no row has been counted yet, so it
                            // appears once per run rather than once per row.
                            if ((this.CurrentField.ColumnOrdinal >= 0) && (this.CurrentField.ColumnOrdinal < this.m_DR.FieldCount))
                            {
                                newRowValue = new RowValue(this.GetValueFromDataReaderField(this.m_DR[this.CurrentField.ColumnOrdinal], this.CurrentField), this.CurrentField);
                            }
                            else
                            {
                                newRowValue = new RowValue(DBNull.Value, this.CurrentField);
                                if (base.AggregateRows == 0)
                                {
                                    warningMessage = string.Format(RM.GetString("DatabaseAdapter_1020"), this.CurrentField.Name);
                                    base.RaiseFHMessageWarning(warningMessage, this.CurrentField);
                                }
                            }
                        }
                        else
                        {
                            // Without ordinals the reader column is looked up by the field's name.
                            newRowValue = new RowValue(this.GetValueFromDataReaderField(this.m_DR[this.CurrentField.Name], this.CurrentField), this.CurrentField);
                        }
                        // AutoTrimFields trims string values whose typed form is not null, and the
                        // trimmed text replaces the stored value.
                        if ((this.AutoTrimFields && (newRowValue.DataType == DataType.String)) && ((typedValue = newRowValue.GetTypedValue()) != null))
                        {
                            newRowValue.Value = typedValue.ToString().Trim();
                        }
                        if (this.CollectResults && (base.AggregateRows < 100000))
                        {
                            object fieldValue = newRowValue.GetValue();
                            // Byte arrays of byte-array RAW fields are shown as hex: 0x, then two
                            // lowercase digits per byte with a leading 0 for small bytes, and
                            // after 51 bytes the text ends with three dots. A 60-byte value
                            // therefore shows 0x, 102 hex digits and the dots.
                            if ((((this.CurrentField.IsByteArray && (this.CurrentField.DataType == DataType.RAW)) && ((fieldValue != null) && (fieldValue != DBNull.Value))) && (fieldValue.GetType() == typeof(byte[]))))
                            {
                                StringBuilder builder = new StringBuilder();
                                builder.Append("0x");
                                buffer = (byte[]) newRowValue.GetValue();
                                byteCount = 0;
                                foreach (byte currentByte in buffer)
                                {
                                    if (byteCount > 50)
                                    {
                                        builder.Append("...");
                                        break;
                                    }
                                    hexByte = currentByte.ToString("x");
                                    if (hexByte.Length == 1)
                                    {
                                        builder.Append("0");
                                    }
                                    builder.Append(hexByte);
                                    byteCount++;
                                }
                                row[index] = builder.ToString();
                            }
                            else if ((this.CurrentField.IsByteArray && (this.CurrentField.DataType == DataType.RAW)) && ((newRowValue.GetValue() != null) && (fieldValue.GetType() == typeof(string))))
                            {
                                row[index] = newRowValue.GetString();
                            }
                            else
                            {
                                // Other values go through GetResultText with the DataColumn check
                                // turned off, because Read does not map DataColumns to its fields.
                                row[index] = this.GetResultText(fieldValue, newRowValue, false);
                            }
                        }
                        // The RowValue is appended to the field whether or not a preview row is
                        // built, so RowValues holds every row read.
                        field.RowValues.Add(newRowValue);
                        index++;
                    }
                }
                if (this.CollectResults && (base.AggregateRows < 100000))
                {
                    this.m_dt.Rows.Add(row);
                }
                // Each row is logged, counted, and then AfterRowProcceeded is raised so listeners
                // see the new values.
                this.WriteToLogfile(this.m_CurrentRow);
                this.m_Rows++;
                this.m_CurrentRow++;
                base.AggregateRows++;
                base.RaiseEventAfterRowProcceeded();
                // Cancel, or reaching rows records in this call, stops the loop before Read
                // advances the reader again, leaving the rest for the next call.
                if (base.Cancel || ((rows > 0) && (this.m_CurrentRow >= rows)))
                {
                    break;
                }
            }
            // When results are not collected the table is disposed, so only RowValues keep the
            // data.
            if (!this.CollectResults && (this.m_dt != null))
            {
                this.m_dt.Dispose();
                this.m_dt = null;
            }
            return this.m_CurrentRow;
        }

        /// <summary>
        /// Writes the rows held in the fields' RowValues to the table named by SQL. The bInit call
        /// sets up connection, transaction, script file, schema mapping and result table; every
        /// call then decides per row between delete, update, skip and insert, executes unless in
        /// test mode, scripts the statement and records the outcome. Returns the rows handled in
        /// this call, or 1 when there are no fields.
        /// </summary>
        protected override int Write(int rows, bool bInit)
        {
            if (bInit)
            {
                this.InitWork();
                // Test mode, in which no insert, update, delete or truncate is executed, is on
                // whenever the global OnlyTest flag is set or the adapter only writes the script;
                // the existence selects still run against the database.
                if (!BaseAdapter.OnlyTest && !this.OnlyWriteSqlScript)
                {
                    base.Test = false;
                }
                else
                {
                    base.Test = true;
                }
                // The capability flags are recomputed from the table schema below on each
                // initialization.
                this.RawFields = false;
                this.AutoIDFields = false;
                this.AutoIDIsPrimaryKey = false;
                this.UseValueFromOtherAdapter = false;
                this.m_RowsInserted = 0;
                this.m_RowsUpdated = 0;
                this.m_RowsDeleted = 0;
                // AggregateRows is raised to the largest RowValues count among the fields and then
                // capped at rows when rows is positive; for example 120 values with rows 100 give
                // 100 rows to write.
                foreach (Field field in this.Fields)
                {
                    if (field.RowValues.Count > base.AggregateRows)
                    {
                        base.AggregateRows = field.RowValues.Count;
                    }
                    // A field linked to a field of another adapter makes every row copy that
                    // adapter's last value before its statement is built.
                    if (field.TakeValueFromField != Guid.Empty)
                    {
                        this.UseValueFromOtherAdapter = true;
                    }
                }
                if ((rows > 0) && (base.AggregateRows > rows))
                {
                    base.AggregateRows = rows;
                }
                if (this.m_CN == null)
                {
                    this.m_CN = this.GetConnection(true);
                }
                this.m_File = null;
                // The script file is overwritten at each initialization and written in the
                // adapter's code page.
                if (this.SaveSqlScriptToFile.Length != 0)
                {
                    this.m_File = new StreamWriter(base.ReplaceParameter(this.SaveSqlScriptToFile), false, Encoding.GetEncoding(base.CodePage));
                }
                // Unless transactions are off, the adapter begins its own transaction on m_CN, or
                // borrows the transaction of the adapter whose connection it shares, so all
                // statements on that connection run in one transaction.
                if (this.AutoCommitAfter != -1)
                {
                    if ((this.m_TR == null) && (this.m_UseSharedConnectionFrom == null))
                    {
                        this.m_TR = this.m_CN.BeginTransaction();
                    }
                    else if ((this.m_TR == null) && (this.m_UseSharedConnectionFrom != null))
                    {
                        this.m_TR = this.m_UseSharedConnectionFrom.m_TR;
                    }
                }
                this.PrepareConnection();
                if (this.Fields.Count > 0)
                {
                    // FillSchema over select * from T maps each table column to the field of the
                    // same name; only visible fields receive their DataColumn, and fields without
                    // a matching column keep none.
                    this.m_DA = this.CreateDataAdapter(this.GetSqlAndReplaceParameter(), this.m_CN);
                    DataSet dataSet = new DataSet();
                    this.m_DA.FillSchema(dataSet, SchemaType.Mapped);
                    DataTable table = dataSet.Tables[0];
                    int primaryKeyCount = 0;
                    foreach (DataColumn column in table.Columns)
                    {
                        this.CurrentField = (DatabaseAdapterField) this.Fields[column.ColumnName];
                        if (this.CurrentField != null)
                        {
                            if (this.CurrentField.PrimaryKey)
                            {
                                primaryKeyCount++;
                            }
                            if (this.CurrentField.Visible)
                            {
                                // RAW fields that are not byte arrays are written afterwards by
                                // DoRawFields, while byte-array RAW fields go into the SQL text as
                                // hex literals.
                                if ((this.CurrentField.DataType == DataType.RAW) && !this.CurrentField.IsByteArray)
                                {
                                    this.RawFields = true;
                                }
                                if (this.IsAutoIDField(this.CurrentField))
                                {
                                    this.AutoIDFields = true;
                                }
                                // AutoIDIsPrimaryKey means the key is assigned by the database, so
                                // IgnoreAvailable compares whole INSERT texts instead of WHERE
                                // clauses.
                                if (this.IsAutoIDField(this.CurrentField) && this.CurrentField.PrimaryKey)
                                {
                                    this.AutoIDIsPrimaryKey = true;
                                }
                                this.CurrentField.DataColumn = column;
                            }
                        }
                    }
                    // The result table starts with a row number column and an action column,
                    // followed by one text column per visible field.
                    this.m_dt = new DataTable(table.TableName);
                    this.m_dt.Columns.Add(" FH Row ", typeof(long));
                    this.m_dt.Columns.Add(" FH Action ");
                    foreach (Field resultColumnField in this.Fields)
                    {
                        if (resultColumnField.Visible)
                        {
                            DataColumn resultColumn = new DataColumn(resultColumnField.Name);
                            this.m_dt.Columns.Add(resultColumn);
                        }
                    }
                    // Update, Delete and IgnoreAvailable locate rows by key, so when no
                    // primary-key field matches a table column the connection is closed and an
                    // exception is thrown.
                    if ((this.Update || this.Delete) || this.IgnoreAvailable)
                    {
                        if (primaryKeyCount == 0)
                        {
                            this.m_CN.Close();
                            this.m_DA = null;
                            this.RaiseExceptionNoPrimaryKey();
                            return -1;
                        }
                    }
                }
                // One command serves every statement of the run and carries m_TR, so all
                // statements join the current transaction.
                this.m_CMD = this.CreateCommand("");
                this.m_CMD.CommandTimeout = this.CommandTimeout;
                this.m_CMD.Transaction = this.m_TR;
            }
            else
            {
                // Later calls grow AggregateRows by one instead of recounting the fields.
                base.AggregateRows++;
            }
            if (this.Fields.Count != 0)
            {
                this.m_CurrentRow = 0;
                for (int i = 0; i < base.AggregateRows; i++)
                {
                    int matchedRows = 0;
                    IDataReader reader;
                    string updateCommand = "";
                    // The table is emptied before the first row of a run: in the designer on every
                    // run, in batch calls only once per adapter ID for the whole process. Test
                    // mode writes the statement to the script without executing it, and the ID is
                    // recorded either way.
                    if (this.m_Rows == 0)
                    {
                        if (((this.EmptyTable && Config.DesignerCall) || ((this.EmptyTable && Config.BatchCall) && !s_EmptiedTables.Contains(this.ID))))
                        {
                            s_EmptiedTables.Add(this.ID);
                            if (!base.Test)
                            {
                                this.m_CMD.CommandText = this.GetTruncateSQL() + this.SqlCommandEnding;
                                this.m_CMD.ExecuteNonQuery();
                            }
                            if (this.m_File != null)
                            {
                                this.m_File.WriteLine(this.GetTruncateSQL() + this.SqlCommandScriptEnding);
                                this.m_File.WriteLine();
                            }
                        }
                    }
                    // Linked fields receive the other adapter's last value for this row before any
                    // statement is built, so keys and values can come from a row another adapter
                    // has just written.
                    if (this.UseValueFromOtherAdapter)
                    {
                        foreach (Field linkedField in this.Fields)
                        {
                            if (linkedField.TakeValueFromField != Guid.Empty)
                            {
                                linkedField.RowValues[i].Value = this.Definition.Adapters.GetLastFieldValue(linkedField.TakeValueFromField);
                            }
                        }
                    }
                    StringBuilder builder = new StringBuilder();
                    string selectStmt = string.Empty;
                    string whereStmt = string.Empty;
                    string hexByte = string.Empty;
                    string updateStmt = string.Empty;
                    string stmt = string.Empty;
                    string deleteStmt = string.Empty;
                    // Delete takes precedence over Update, and Update over IgnoreAvailable; with
                    // none of them set matchedRows stays 0 and the row goes straight to the
                    // insert.
                    if (!this.Delete)
                    {
                        if (!this.Update)
                        {
                            // IgnoreAvailable: a key select that finds a row marks it as ignored
                            // and suppresses the insert.
                            if (this.IgnoreAvailable)
                            {
                                matchedRows = 0;
                                selectStmt = this.CreateSelect(i);
                                whereStmt = this.CreateWhere(i);
                                this.m_CMD.CommandText = (selectStmt + whereStmt) + this.SqlCommandEnding;
                                reader = this.m_CMD.ExecuteReader();
                                try
                                {
                                    if (reader.Read())
                                    {
                                        updateCommand = "ignored";
                                        matchedRows = 1;
                                    }
                                    reader.Close();
                                    reader.Dispose();
                                }
                                finally
                                {
                                    if (reader != null)
                                    {
                                        reader.Dispose();
                                    }
                                }
                                // With several adapters, a row not found in the table is also
                                // skipped when it repeats the previous one, compared by INSERT
                                // text when the key is an auto ID and by WHERE clause otherwise.
                                // For example two consecutive rows with key 7 produce the same
                                // where text, so the second one is ignored.
                                if (((matchedRows == 0) && (this.Definition.Adapters.Count > 1)))
                                {
                                    if (this.AutoIDIsPrimaryKey)
                                    {
                                        // CreateInsert(i, false) builds the text without touching
                                        // m_LastInsertStatement, which the insert below refreshes
                                        // through CreateInsert(i).
                                        if (string.Compare(this.m_LastInsertStatement, this.CreateInsert(i, false), true) == 0)
                                        {
                                            updateCommand = "ignored";
                                            matchedRows = 1;
                                        }
                                    }
                                    else
                                    {
                                        if (string.Compare(this.m_LastWhereStatement, whereStmt, true) == 0)
                                        {
                                            updateCommand = "ignored";
                                            matchedRows = 1;
                                        }
                                        this.m_LastWhereStatement = whereStmt;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Update: the UPDATE text is built first so m_FieldCountInSqlStatement
                            // reflects this row, then a key select checks that the row exists.
                            updateStmt = this.CreateUpdate(i);
                            whereStmt = this.CreateWhere(i);
                            // A row with no values to set is still scripted, behind a SQL comment
                            // marker, but it is not executed.
                            if (this.m_FieldCountInSqlStatement == 0)
                            {
                                builder.Append("-- !!! No fields in SQL Statement !!! ");
                            }
                            builder.Append(updateStmt);
                            builder.Append(whereStmt);
                            selectStmt = this.CreateSelect(i);
                            this.m_CMD.CommandText = (selectStmt + whereStmt) + this.SqlCommandEnding;
                            reader = this.m_CMD.ExecuteReader();
                            try
                            {
                                if (reader.Read())
                                {
                                    // A second successful Read means the key matched more than one
                                    // record; the warning differs between real and test runs and
                                    // can be switched off with RaiseUpdateWarning.
                                    if (this.RaiseUpdateWarning && reader.Read())
                                    {
                                        if (!base.Test)
                                        {
                                            this.RaiseWarningMoreThanOneRecord(false);
                                        }
                                        else
                                        {
                                            this.RaiseWarningMoreThanOneRecordTest(false);
                                        }
                                    }
                                    matchedRows = 1;
                                }
                                else
                                {
                                    matchedRows = 0;
                                }
                                reader.Close();
                                reader.Dispose();
                            }
                            finally
                            {
                                if (reader != null)
                                {
                                    reader.Dispose();
                                }
                            }
                            // The update and the RAW pass run only for an existing row outside
                            // test mode; in test mode the select alone decides the reported
                            // action.
                            if (!base.Test && (matchedRows > 0))
                            {
                                if (this.m_FieldCountInSqlStatement != 0)
                                {
                                    this.m_CMD.CommandText = builder.ToString() + this.SqlCommandEnding;
                                    try
                                    {
                                        this.m_CMD.ExecuteNonQuery();
                                    }
                                    catch (System.Exception exception)
                                    {
                                        FHTrace.Write(exception);
                                        if (!this.ResumeOnError)
                                        {
                                            throw exception;
                                        }
                                        // Under ResumeOnError the failed update is counted down
                                        // first, so the increment when the action is recorded as
                                        // update leaves the counter unchanged.
                                        this.m_RowsUpdated--;
                                        base.RaiseFHMessageError(exception.Message, null, false);
                                    }
                                }
                                // When the UPDATE had no columns, the RAW pass decides: if it
                                // wrote nothing, matchedRows becomes 0 and the row falls through
                                // to the insert.
                                int rawRowsUpdated = this.DoRawFields(i);
                                if (this.m_FieldCountInSqlStatement == 0)
                                {
                                    matchedRows = rawRowsUpdated;
                                }
                            }
                            // Only the scripted text receives the script ending; the executed text
                            // got the execution ending.
                            builder.Append(this.SqlCommandScriptEnding);
                        }
                    }
                    else
                    {
                        // Delete: the statement is delete from T with the key's where clause,
                        // executed only when the key select finds a row.
                        deleteStmt = "delete from " + base.ReplaceParameter(this.SQL);
                        whereStmt = this.CreateWhere(i);
                        builder.Append(deleteStmt);
                        builder.Append(whereStmt);
                        selectStmt = this.CreateSelect(i);
                        this.m_CMD.CommandText = (selectStmt + whereStmt) + this.SqlCommandEnding;
                        reader = this.m_CMD.ExecuteReader();
                        try
                        {
                            if (reader.Read())
                            {
                                if (this.RaiseDeleteWarning && reader.Read())
                                {
                                    if (!base.Test)
                                    {
                                        this.RaiseWarningMoreThanOneRecord(true);
                                    }
                                    else
                                    {
                                        this.RaiseWarningMoreThanOneRecordTest(true);
                                    }
                                }
                                matchedRows = 1;
                                // Counted as soon as the row is found; a failing delete under
                                // ResumeOnError takes the count back.
                                this.m_RowsDeleted++;
                            }
                            else
                            {
                                matchedRows = 0;
                            }
                            reader.Close();
                            reader.Dispose();
                        }
                        finally
                        {
                            if (reader != null)
                            {
                                reader.Dispose();
                            }
                        }
                        // With Delete and Insert both on, a row whose key is not found reaches the
                        // insert block below, while its action stays not found.
                        if (matchedRows <= 0)
                        {
                            updateCommand = "not found";
                        }
                        else
                        {
                            updateCommand = "deleted";
                        }
                        if (!base.Test && (matchedRows > 0))
                        {
                            this.m_CMD.CommandText = deleteStmt + whereStmt;
                            try
                            {
                                this.m_CMD.ExecuteNonQuery();
                            }
                            catch (System.Exception exception2)
                            {
                                FHTrace.Write(exception2);
                                if (!this.ResumeOnError)
                                {
                                    throw exception2;
                                }
                                this.m_RowsDeleted--;
                                base.RaiseFHMessageError(exception2.Message, null, false);
                            }
                        }
                    }
                    // The insert runs for every row not matched above. The builder is replaced, so
                    // in update mode an unmatched row is scripted as its INSERT instead of the
                    // UPDATE.
                    if (this.Insert && (matchedRows <= 0))
                    {
                        builder = new StringBuilder();
                        stmt = this.CreateInsert(i);
                        if (this.m_FieldCountInSqlStatement == 0)
                        {
                            builder.Append("-- !!! No fields in SQL Statement !!! ");
                        }
                        builder.Append(stmt + this.SqlCommandScriptEnding);
                        if (!base.Test)
                        {
                            if (this.m_FieldCountInSqlStatement != 0)
                            {
                                this.m_CMD.CommandText = stmt + this.SqlCommandEnding;
                                try
                                {
                                    this.m_CMD.ExecuteNonQuery();
                                }
                                catch (System.Exception exception3)
                                {
                                    FHTrace.Write(exception3);
                                    if (!this.ResumeOnError)
                                    {
                                        throw exception3;
                                    }
                                    this.m_RowsInserted--;
                                    base.RaiseFHMessageError(exception3.Message, null, false);
                                }
                                // After the insert, also when its failure was resumed, the
                                // generated ID is fetched and stored in the first field that is
                                // both primary key and auto-increment, so LastRowValues below
                                // holds it.
                                if (this.AutoIDFields)
                                {
                                    this.LastInsertID = this.GetLastInsertID();
                                    foreach (Field candidateField in this.Fields)
                                    {
                                        DatabaseAdapterField autoIdField = (DatabaseAdapterField) candidateField;
                                        if (autoIdField.PrimaryKey && autoIdField.AutoIncrement)
                                        {
                                            autoIdField.RowValues[i].Value = this.LastInsertID;
                                            break;
                                        }
                                    }
                                }
                            }
                            // RAW values are written once the row exists, also when the INSERT had
                            // no columns and was not executed.
                            this.DoRawFields(i);
                        }
                    }
                    // When no action was fixed above, an existing row in update mode counts as
                    // update; otherwise an insert with columns counts as insert and one without
                    // becomes !NO DATA!, and with Insert off the row is not found.
                    if (updateCommand.Length == 0)
                    {
                        if ((this.Update && (matchedRows > 0)))
                        {
                            updateCommand = "update";
                            this.m_RowsUpdated++;
                        }
                        else if (this.Insert)
                        {
                            if (this.m_FieldCountInSqlStatement != 0)
                            {
                                updateCommand = "insert";
                                this.m_RowsInserted++;
                            }
                            else
                            {
                                updateCommand = "!NO DATA!";
                            }
                        }
                        else
                        {
                            updateCommand = "not found";
                        }
                    }
                    // With several adapters, each row that was neither ignored nor deleted leaves
                    // all its field values in LastRowValues, replacing those of the previous row.
                    if (((this.Definition.Adapters.Count > 1) && (updateCommand != "ignored")) && (updateCommand != "deleted"))
                    {
                        if (this.LastRowValues.Count > 0)
                        {
                            this.LastRowValues.Clear();
                        }
                        foreach (Field lastRowField in this.Fields)
                        {
                            this.LastRowValues.Add(lastRowField.RowValues[i].GetValue());
                        }
                    }
                    // The script receives the text the builder holds for the row, followed by a
                    // blank line; an ignored row leaves the builder empty and writes nothing.
                    if ((this.m_File != null) && (builder.Length != 0))
                    {
                        this.m_File.WriteLine(builder.ToString());
                        this.m_File.WriteLine();
                    }
                    DataRow row = null;
                    // Preview rows stop after 100000 written rows; byte-array RAW values are shown
                    // as the same shortened hex text as in Read.
                    if (this.CollectResults && (this.m_Rows < 100000))
                    {
                        row = this.m_dt.NewRow();
                        foreach (Field resultField in this.Fields)
                        {
                            if (resultField.Visible)
                            {
                                this.CurrentField = (DatabaseAdapterField) resultField;
                                RowValue rv = resultField.RowValues[i];
                                object typedValue = rv.GetTypedValue();
                                if ((this.CurrentField.IsByteArray && (this.CurrentField.DataType == DataType.RAW)) && ((rv.GetValue() != null) && (rv.GetValue().GetType() == typeof(byte[]))))
                                {
                                    byte[] buffer = (byte[]) rv.GetValue();
                                    builder = new StringBuilder();
                                    builder.Append("0x");
                                    int byteCount = 0;
                                    foreach (byte currentByte in buffer)
                                    {
                                        if (byteCount > 50)
                                        {
                                            builder.Append("...");
                                            break;
                                        }
                                        hexByte = currentByte.ToString("x");
                                        if (hexByte.Length == 1)
                                        {
                                            builder.Append("0");
                                        }
                                        builder.Append(hexByte);
                                        byteCount++;
                                    }
                                    row[resultField.Name] = builder.ToString();
                                }
                                else if ((this.CurrentField.IsByteArray && (this.CurrentField.DataType == DataType.RAW)) && ((rv.GetValue() != null) && (rv.GetValue().GetType() == typeof(string))))
                                {
                                    row[resultField.Name] = rv.GetString();
                                }
                                else
                                {
                                    // Other values go through GetResultText with the check that
                                    // the field has a DataColumn in the target table.
                                    row[resultField.Name] = this.GetResultText(typedValue, rv, true);
                                }
                            }
                        }
                        this.m_dt.Rows.Add(row);
                    }
                    // For an inserted row the first auto-increment field shows the fetched ID as a
                    // long, or the placeholder in test mode or when no ID came back.
                    if ((this.CollectResults && (this.m_Rows < 100000)) && (updateCommand == "insert"))
                    {
                        foreach (Field candidateField in this.Fields)
                        {
                            DatabaseAdapterField autoIdField = (DatabaseAdapterField) candidateField;
                            if (autoIdField.AutoIncrement)
                            {
                                object lastInsertID = null;
                                if (!base.Test && this.IsAutoIncrement(autoIdField.Name, autoIdField.DataColumn.AutoIncrement, this.m_CN))
                                {
                                    lastInsertID = this.LastInsertID;
                                }
                                if (!base.Test && ((lastInsertID != DBNull.Value) && (lastInsertID != null)))
                                {
                                    row[autoIdField.Name] = Convert.ToInt64(lastInsertID);
                                }
                                else
                                {
                                    row[autoIdField.Name] = "? DB AutoID";
                                }
                                break;
                            }
                        }
                    }
                    this.WriteToLogfile(this.m_CurrentRow, updateCommand.ToUpper());
                    this.m_Rows++;
                    this.m_CurrentRow++;
                    // The test uses <= after the increment, matching the < test made before it, so
                    // exactly the rows that got a preview row are numbered: the 100000th row
                    // passes both tests and the 100001st neither.
                    if (this.CollectResults && (this.m_Rows <= 100000))
                    {
                        row[" FH Row "] = this.m_Rows;
                        row[" FH Action "] = updateCommand;
                    }
                    // With AutoCommitAfter 500 the transaction is committed after rows 500, 1000
                    // and so on, and a new one is begun on m_CN and attached to the command; in
                    // test mode nothing is committed here.
                    if ((!base.Test && (this.m_AutoCommitAfter > 0)) && ((this.m_Rows % this.m_AutoCommitAfter) == 0) && (this.m_TR != null))
                    {
                        this.m_TR.Commit();
                        this.m_TR = this.m_CN.BeginTransaction();
                        this.m_CMD.Transaction = this.m_TR;
                    }
                    base.RaiseEventAfterRowProcceeded();
                    // Cancel stops the loop, and in MassDataMode it stops after one row, so each
                    // call handles a single row.
                    if (base.Cancel || BaseAdapter.MassDataMode)
                    {
                        break;
                    }
                }
                return this.m_CurrentRow;
            }
            return 1;
        }

        /// <summary>
        /// Creates an empty table on demand, so callers get a table even before any run has
        /// produced one.
        /// </summary>
        [Browsable(false)]
        public DataTable DataTable
        {
            get
            {
                if (this.m_dt == null)
                {
                    this.m_dt = new DataTable("TelveRio");
                }
                return this.m_dt;
            }
        }

        [Browsable(false)]
        public bool SetPKandAutoID
        {
            get
            {
                return this.m_bSetPKandAutoID;
            }
            set
            {
                this.m_bSetPKandAutoID = value;
            }
        }

        /// <summary>
        /// The query after parameter substitution; in a write definition this is select * from T.
        /// </summary>
        protected string GetSqlAndReplaceParameter()
        {
            return base.ReplaceParameter(this.GetSQL());
        }

        /// <summary>
        /// Connection string of the derived class after parameter substitution.
        /// </summary>
        protected string GetConnectionStringAndReplaceParameter()
        {
            return base.ReplaceParameter(this.ConnectionString);
        }

        /// <summary>
        /// Returns a culture copy for writing numbers as SQL literals: no grouping, a point as
        /// decimal separator, a leading minus, no currency symbol and just as many decimals as the
        /// value needs.
        /// </summary>
        protected NumberFormatInfo GetNumberFormatInfo(object o)
        {
            NumberFormatInfo info = null;
            if (this.CurrentField == null)
            {
                info = (NumberFormatInfo) this.DataTypeFormat.CultureInfo.NumberFormat.Clone();
            }
            else
            {
                info = (NumberFormatInfo) this.CurrentField.DataTypeFormat.CultureInfo.NumberFormat.Clone();
            }
            info.CurrencyGroupSeparator = "";
            info.NumberGroupSeparator = "";
            info.CurrencyDecimalSeparator = ".";
            info.NumberDecimalSeparator = ".";
            info.NumberNegativePattern = 1;
            info.CurrencyNegativePattern = 1;
            info.CurrencyPositivePattern = 0;
            info.CurrencySymbol = "";
            int decimalDigits = 0;
            // For decimal and double the value is formatted with 19 decimals and the digits left
            // after skipping trailing zeros are counted back to the separator. For example 12.5m
            // gives 12.5000000000000000000, one decimal remains, and FormatField writes 12.5; 100m
            // counts 0 and writes 100.
            if ((o != null) && (o is decimal))
            {
                info.NumberDecimalDigits = 19;
                info.CurrencyDecimalDigits = 19;
                decimal decimalValue = (decimal) o;
                if (decimalValue != decimal.Zero)
                {
                    string formattedDecimal = decimalValue.ToString("N", info);
                    bool skippingTrailingZeros = true;
                    for (int i = formattedDecimal.Length - 1; i >= 0; i--)
                    {
                        if (skippingTrailingZeros && (formattedDecimal[i] == '0'))
                        {
                            continue;
                        }
                        skippingTrailingZeros = false;
                        if ((formattedDecimal[i] < '0') || (formattedDecimal[i] > '9'))
                        {
                            break;
                        }
                        decimalDigits++;
                    }
                }
            }
            else if ((o != null) && (o is double))
            {
                info.NumberDecimalDigits = 19;
                info.CurrencyDecimalDigits = 19;
                double doubleValue = (double) o;
                if (doubleValue != 0.0)
                {
                    string formattedDouble = doubleValue.ToString("N", info);
                    bool skippingTrailingZeros = true;
                    for (int j = formattedDouble.Length - 1; j >= 0; j--)
                    {
                        if (skippingTrailingZeros && (formattedDouble[j] == '0'))
                        {
                            continue;
                        }
                        skippingTrailingZeros = false;
                        if ((formattedDouble[j] < '0') || (formattedDouble[j] > '9'))
                        {
                            break;
                        }
                        decimalDigits++;
                    }
                }
            }
            // Zero, long values and any other type end up with 0 decimals.
            info.NumberDecimalDigits = decimalDigits;
            info.CurrencyDecimalDigits = decimalDigits;
            return info;
        }

        /// <summary>
        /// Copy of the field's, or else the adapter's, date format with slash and colon as
        /// separators.
        /// </summary>
        protected DateTimeFormatInfo GetDateTimeFormatInfo()
        {
            DateTimeFormatInfo info = null;
            if (this.CurrentField != null)
            {
                info = (DateTimeFormatInfo) this.CurrentField.DataTypeFormat.CultureInfo.DateTimeFormat.Clone();
            }
            else
            {
                info = (DateTimeFormatInfo) this.DataTypeFormat.CultureInfo.DateTimeFormat.Clone();
            }
            info.DateSeparator = "/";
            info.TimeSeparator = ":";
            return info;
        }

        [Browsable(false)]
        public bool RaiseUpdateWarning
        {
            get
            {
                return this.m_RaiseUpdateWarning;
            }
            set
            {
                this.m_RaiseUpdateWarning = value;
            }
        }

        [Browsable(false)]
        public bool RaiseDeleteWarning
        {
            get
            {
                return this.m_RaiseDeleteWarning;
            }
            set
            {
                this.m_RaiseDeleteWarning = value;
            }
        }

        /// <summary>
        /// Mirrors the global BaseAdapter.ShowResult, so collecting preview rows is switched for
        /// all adapters at once.
        /// </summary>
        [Browsable(false)]
        private bool CollectResults
        {
            get
            {
                return BaseAdapter.ShowResult;
            }
        }

        /// <summary>
        /// In a write definition an assigned text like select * from Orders is reduced to Orders:
        /// everything after the first from is trimmed and stored, provided a * and from both appear
        /// after the first character. Read definitions, and assignments made while Definition is
        /// null, keep the text as given.
        /// </summary>
        [DefaultValue("")]
        public string SQL
        {
            get
            {
                return this.m_SQL;
            }
            set
            {
                this.m_SQL = value;
                if (((this.Definition != null) && (this.Definition.DefinitionType == DefinitionType.Write)) && ((this.m_SQL.IndexOf("*") > 0) && (this.m_SQL.IndexOf("from", StringComparison.OrdinalIgnoreCase) > 0)))
                {
                    int index = this.m_SQL.IndexOf("from", StringComparison.OrdinalIgnoreCase);
                    this.m_SQL = this.m_SQL.Substring(index + 4).Trim();
                }
            }
        }

        [Description("User defined SQL statements to initialize the connection"), DefaultValue("")]
        public string PrepareConnectionSQL
        {
            get
            {
                return this.m_PrepareConnectionSQL;
            }
            set
            {
                this.m_PrepareConnectionSQL = value;
            }
        }

        [DefaultValue("")]
        public string Server
        {
            get
            {
                return this.m_Server;
            }
            set
            {
                this.m_Server = value;
            }
        }

        [Description("The user to log on to the database"), DefaultValue("")]
        public string User
        {
            get
            {
                return this.m_User;
            }
            set
            {
                this.m_User = value;
            }
        }

        [DefaultValue(false), Description("If the password in the definition to be saved? Note: The password is stored encrypted!")]
        public bool SavePassword
        {
            get
            {
                return this.m_SavePassword;
            }
            set
            {
                this.m_SavePassword = value;
            }
        }

        [PasswordPropertyText(true), DefaultValue(""), Description("The password to log on to the database")]
        public string Password
        {
            get
            {
                // An empty m_Password is refilled from the copy the setter keeps, so clearing the
                // field alone does not lose the value.
                if (this.m_Password.Length == 0)
                {
                    this.m_Password = this.m_PasswordBackup;
                }
                return this.m_Password;
            }
            set
            {
                this.m_Password = value;
                this.m_PasswordBackup = value;
            }
        }

        [DefaultValue("")]
        public string Database
        {
            get
            {
                return this.m_Database;
            }
            set
            {
                this.m_Database = value;
            }
        }

        [DefaultValue(5), Description("Timout for the database connection")]
        public int ConnectionTimeout
        {
            get
            {
                return this.m_ConnectionTimeout;
            }
            set
            {
                this.m_ConnectionTimeout = value;
                // Zero or negative values are replaced by 5.
                if (this.m_ConnectionTimeout <= 0)
                {
                    this.m_ConnectionTimeout = 5;
                }
            }
        }

        [DefaultValue(180), Description("Timeout for the SQL command. 0 = no timeout")]
        public int CommandTimeout
        {
            get
            {
                return this.m_CommandTimeout;
            }
            set
            {
                this.m_CommandTimeout = value;
                // Values below 0 or above 20000 fall back to 180, while 0 is kept.
                if ((this.m_CommandTimeout < 0) || (this.m_CommandTimeout > 20000))
                {
                    this.m_CommandTimeout = 180;
                }
            }
        }

        [DefaultValue(0), Description("Database AutoCommit after X rows\n 0 = Do not use AutoCommit (default)\n-1 = Do not use database transactions")]
        public int AutoCommitAfter
        {
            get
            {
                return this.m_AutoCommitAfter;
            }
            set
            {
                this.m_AutoCommitAfter = value;
            }
        }

        [DefaultValue(false), Description("If this parameter TRUE no changes are written into the database. Only the insert/update script is to be created.")]
        public bool OnlyWriteSqlScript
        {
            get
            {
                return this.m_OnlyWriteSqlScript;
            }
            set
            {
                this.m_OnlyWriteSqlScript = value;
            }
        }

        [Description("If the adapter handled inserts?"), DefaultValue(true)]
        public bool Insert
        {
            get
            {
                return this.m_Insert;
            }
            set
            {
                this.m_Insert = value;
            }
        }

        [DefaultValue(false), Description("If the adapter handled updates? Note: If you use this, the table needs an PrimaryKey!")]
        public bool Update
        {
            get
            {
                return this.m_Update;
            }
            set
            {
                this.m_Update = value;
            }
        }

        [Description("Should the adapter handle to delete records? Note: If you use this, the table needs an PrimaryKey!"), DefaultValue(false)]
        public bool Delete
        {
            get
            {
                return this.m_Delete;
            }
            set
            {
                this.m_Delete = value;
            }
        }

        [Description("Empty the table before importing"), DefaultValue(false)]
        public bool EmptyTable
        {
            get
            {
                return this.m_EmptyTable;
            }
            set
            {
                this.m_EmptyTable = value;
            }
        }

        [DefaultValue(false), Description("Skip already available records. Note: If you use this, the table needs an PrimaryKey!")]
        public bool IgnoreAvailable
        {
            get
            {
                return this.m_IgnoreAvailable;
            }
            set
            {
                this.m_IgnoreAvailable = value;
            }
        }

        [DefaultValue(false), Description("Resume processing if an error occurs. Not recommended!")]
        public bool ResumeOnError
        {
            get
            {
                return this.m_ResumeOnError;
            }
            set
            {
                this.m_ResumeOnError = value;
            }
        }

        [DefaultValue(""), Description("Write sql script to file")]
        public string SaveSqlScriptToFile
        {
            get
            {
                return this.m_SaveSQLScriptToFile;
            }
            set
            {
                this.m_SaveSQLScriptToFile = value;
            }
        }

        /// <summary>
        /// Lets derived adapters read and set the column count of the last built statement.
        /// </summary>
        protected int FieldCountInSqlStatement
        {
            get
            {
                return this.m_FieldCountInSqlStatement;
            }
            set
            {
                this.m_FieldCountInSqlStatement = value;
            }
        }

        [Browsable(false)]
        public bool UseColumnOrdinals
        {
            get
            {
                return this.m_UseColumnOrdinals;
            }
            set
            {
                this.m_UseColumnOrdinals = value;
            }
        }

        [Browsable(false)]
        public int RowsUpdated
        {
            get
            {
                return this.m_RowsUpdated;
            }
            set
            {
                this.m_RowsUpdated = value;
            }
        }

        [Browsable(false)]
        public int RowsInserted
        {
            get
            {
                return this.m_RowsInserted;
            }
            set
            {
                this.m_RowsInserted = value;
            }
        }

        [Browsable(false)]
        public int RowsDeleted
        {
            get
            {
                return this.m_RowsDeleted;
            }
            set
            {
                this.m_RowsDeleted = value;
            }
        }

        [Browsable(false)]
        public bool Encryption
        {
            get
            {
                return this.m_Encryption;
            }
            set
            {
                this.m_Encryption = value;
            }
        }

        /// <summary>
        /// Normalized to exactly two characters or to none: one character is doubled, for example a
        /// backtick becomes two backticks, and longer text keeps its first two, so [] stays [].
        /// </summary>
        [Description("Used to enclose field names")]
        public string FieldSeparators
        {
            get
            {
                return this.m_FieldSeparators;
            }
            set
            {
                this.m_FieldSeparators = value;
                if (this.m_FieldSeparators.Length == 1)
                {
                    this.m_FieldSeparators = this.m_FieldSeparators + this.m_FieldSeparators;
                }
                else if (this.m_FieldSeparators.Length > 2)
                {
                    this.m_FieldSeparators = this.m_FieldSeparators.Substring(0, 2);
                }
            }
        }

        /// <summary>
        /// Empty unless FieldSeparators has two characters; for [] the prefix is [ and the suffix
        /// is ].
        /// </summary>
        [Browsable(false)]
        public string FieldPrefix
        {
            get
            {
                if (this.FieldSeparators.Length != 2)
                {
                    return "";
                }
                return this.FieldSeparators[0].ToString();
            }
        }

        [Browsable(false)]
        public string FieldSuffix
        {
            get
            {
                if (this.FieldSeparators.Length != 2)
                {
                    return "";
                }
                return this.FieldSeparators[1].ToString();
            }
        }

        [Description("Use unicode strings. With this option some database adapter use the literal N'this is the text' before a string value!")]
        public bool UseUnicodeStrings
        {
            get
            {
                return this.m_UseUnicodeStrings;
            }
            set
            {
                this.m_UseUnicodeStrings = value;
            }
        }

        /// <summary>
        /// Returns the unicode prefix literal when unicode strings are on, otherwise an empty
        /// string.
        /// </summary>
        private string GetUnicodeStringPrefix()
        {
            if (this.UseUnicodeStrings)
            {
                return this.m_UnicodeStringPrefix;
            }
            return string.Empty;
        }

        /// <summary>
        /// Typed view of the base's current field. The statement builders set it as they walk the
        /// fields, and the format helpers read its culture, scale and nullability.
        /// </summary>
        protected DatabaseAdapterField CurrentField
        {
            get
            {
                return (DatabaseAdapterField) base.CurrentField;
            }
            set
            {
                base.CurrentField = value;
            }
        }

        /// <summary>
        /// Hook that lets a provider detect auto-increment columns the schema table did not flag;
        /// the base keeps bDefault.
        /// </summary>
        protected virtual bool IsAutoIncrement(string fieldname, bool bDefault, IDbConnection cn)
        {
            return bDefault;
        }

        private bool IsAutoIDField(DatabaseAdapterField field)
        {
            return field.AutoIncrement;
        }

        /// <summary>
        /// Renders one value as a SQL literal for INSERT, UPDATE and WHERE text, choosing the form
        /// by the typed value: quoted and escaped strings, quoted dates, numbers without grouping,
        /// 1 or 0 for booleans, hex for byte arrays, and null when there is no typed value. Any
        /// other type yields an empty string.
        /// </summary>
        public override string FormatField(RowValue rv, bool bRaiseNullWarnings)
        {
            string messages = string.Empty;
            string sqlValue = string.Empty;
            object typedValue = rv.GetTypedValue();
            // A value that exists but does not convert to the field's type is reported; the
            // field's DefaultValue, converted to the same type, replaces it when that converts,
            // otherwise a second warning is raised and the value is written as null.
            if ((typedValue == null) && (rv.GetValue() != null))
            {
                this.CurrentField = (DatabaseAdapterField) rv.Field;
                string warningFormat = RM.GetString("DatabaseAdapter_1008");
                string valueText = rv.GetValue().ToString();
                DataType dataType = rv.DataType;
                messages = string.Format(warningFormat, valueText, dataType.ToString());
                base.RaiseFHMessageWarning(messages, this.CurrentField);
                if (((rv.Field != null) && (rv.Field.DefaultValue != null)) && (rv.Field.DefaultValue.Length > 0))
                {
                    typedValue = rv.GetTypedValue(rv.DataType, rv.Field.DefaultValue);
                    if (typedValue != null)
                    {
                        rv.Value = typedValue;
                    }
                    else
                    {
                        string format = RM.GetString("DatabaseAdapter_1013");
                        object valueToUse = rv.GetTypedValue(DataType.String, rv.Field.DefaultValue);
                        dataType = rv.DataType;
                        messages = string.Format(format, valueToUse, dataType.ToString());
                        base.RaiseFHMessageWarning(messages, this.CurrentField);
                    }
                }
            }
            if (typedValue != null)
            {
                if (typedValue is string)
                {
                    string stringValue = typedValue.ToString();
                    // RAW strings go into the SQL verbatim, without quotes.
                    if (rv.DataType != DataType.RAW)
                    {
                        if (this.AutoTrimFields && (stringValue != null))
                        {
                            stringValue = stringValue.Trim();
                        }
                        DatabaseAdapterField field = (DatabaseAdapterField) rv.Field;
                        // Text longer than a positive field Length is cut to that length with a
                        // warning; for example Length 5 and abcdefg give 'abcde'.
                        if (((field != null) && (stringValue.Length > field.Length)) && (field.Length > 0))
                        {
                            FHMessageEventArgs args = new FHMessageEventArgs();
                            messages = string.Format(RM.GetString("DatabaseAdapter_1009"), field.Length, stringValue.Length);
                            args.Message = messages;
                            args.Value = typedValue;
                            args.Field = field;
                            base.RaiseFHMessageWarning(args);
                            if (this.UseUnicodeStrings)
                            {
                                sqlValue = this.m_UnicodeStringPrefix + "'" + stringValue.Substring(0, field.Length).Replace("'", "''") + "'";
                            }
                            else
                            {
                                sqlValue = "'" + stringValue.Substring(0, field.Length).Replace("'", "''") + "'";
                            }
                        }
                        else if (this.UseUnicodeStrings)
                        {
                            // Single quotes are doubled, so O'Brien becomes 'O''Brien', or
                            // N'O''Brien' with unicode strings.
                            sqlValue = this.m_UnicodeStringPrefix + "'" + stringValue.Replace("'", "''") + "'";
                        }
                        else
                        {
                            sqlValue = "'" + stringValue.Replace("'", "''") + "'";
                        }
                    }
                    else
                    {
                        sqlValue = rv.GetString().ToString();
                    }
                }
                else if (typedValue is DateTime)
                {
                    sqlValue = "'";
                    DateTime time = (DateTime) typedValue;
                    DataType dateDataType = rv.DataType;
                    if (this.CurrentField != null)
                    {
                        dateDataType = rv.DataType;
                    }
                    // Types other than Time, Date and DateTime leave only the two quotes, giving
                    // ''.
                    switch (dateDataType)
                    {
                        case DataType.Time:
                            // Fractional seconds are written only for a non-zero millisecond and a
                            // positive NumericScale, with that many f specifiers: scale 3 and
                            // 13:05:09.250 give '13:05:09.250'.
                            if ((time.Millisecond != 0) && (this.CurrentField.NumericScale > 0))
                            {
                                string timeFractionPattern = string.Empty;
                                sqlValue = sqlValue + time.ToString("HH:mm:ss." + timeFractionPattern.PadLeft(this.CurrentField.NumericScale, 'f'));
                            }
                            else
                            {
                                sqlValue = sqlValue + time.ToString("HH:mm:ss");
                            }
                            break;

                        case DataType.Date:
                            sqlValue = sqlValue + time.ToString("yyyy-MM-dd");
                            break;

                        case DataType.DateTime:
                            if ((time.Millisecond != 0) && (this.CurrentField.NumericScale > 0))
                            {
                                string dateTimeFractionPattern = string.Empty;
                                sqlValue = sqlValue + time.ToString("yyyy-MM-dd HH:mm:ss." + dateTimeFractionPattern.PadLeft(this.CurrentField.NumericScale, 'f'));
                            }
                            else
                            {
                                sqlValue = sqlValue + time.ToString("yyyy-MM-dd HH:mm:ss");
                            }
                            break;
                    }
                    sqlValue = sqlValue + "'";
                }
                else if (typedValue is decimal)
                {
                    decimal decimalValue = (decimal) typedValue;
                    // Numbers use GetNumberFormatInfo, so 1234.5 is written as 1234.5 whatever the
                    // field's culture, and negatives get a leading minus.
                    sqlValue = decimalValue.ToString("N", this.GetNumberFormatInfo(decimalValue));
                }
                else if (typedValue is double)
                {
                    double doubleValue = (double) typedValue;
                    sqlValue = doubleValue.ToString("N", this.GetNumberFormatInfo(doubleValue));
                }
                else if (typedValue is long)
                {
                    long longValue = (long) typedValue;
                    sqlValue = longValue.ToString("0", this.GetNumberFormatInfo(longValue));
                }
                else if (typedValue is bool)
                {
                    if ((bool) typedValue)
                    {
                        sqlValue = "1";
                    }
                    else
                    {
                        sqlValue = "0";
                    }
                }
                else if (typedValue is byte[])
                {
                    byte[] buffer = (byte[]) typedValue;
                    StringBuilder builder = new StringBuilder();
                    for (int i = 0; i < buffer.Length; i++)
                    {
                        string hexByte = buffer[i].ToString("x");
                        if (hexByte.Length == 1)
                        {
                            builder.Append("0");
                        }
                        builder.Append(hexByte);
                    }
                    // An empty byte array is written as null, others as 0x followed by two hex
                    // digits per byte, for example bytes 1 and 171 give 0x01ab.
                    if (builder.Length == 0)
                    {
                        sqlValue = "null";
                    }
                    else
                    {
                        sqlValue = "0x" + builder.ToString();
                    }
                }
            }
            else
            {
                this.CurrentField = (DatabaseAdapterField) rv.Field;
                // A missing value is reported as an error only when the caller asks for null
                // warnings and the field disallows nulls; WHERE clauses pass false.
                if (bRaiseNullWarnings && !this.CurrentField.AllowDBNull)
                {
                    messages = string.Format(RM.GetString("DatabaseAdapter_1014"), this.CurrentField.Name);
                    base.RaiseFHMessageError(messages, this.CurrentField, false);
                }
                sqlValue = "null";
            }
            return sqlValue;
        }

        /// <summary>
        /// Builds select pk1, pk2 from T over the key fields in Fields order, each name passed
        /// through GetQuotedFieldName and the separators; Write appends CreateWhere and the ending
        /// to probe for an existing row.
        /// </summary>
        protected virtual string CreateSelect(int row)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("select ");
            bool isFirst = true;
            foreach (Field field in this.Fields)
            {
                this.CurrentField = (DatabaseAdapterField) field;
                if (this.CurrentField.PrimaryKey)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                    }
                    else
                    {
                        builder.Append(", ");
                    }
                    builder.Append(this.FieldPrefix);
                    builder.Append(this.GetQuotedFieldName(this.CurrentField.Name));
                    builder.Append(this.FieldSuffix);
                }
            }
            builder.Append(" from ");
            builder.Append(base.ReplaceParameter(this.SQL));
            return builder.ToString();
        }

        /// <summary>
        /// Builds where pk1 = v1 and pk2 = v2 from the row's key values in Fields order, with
        /// literals from FormatField and no null warnings; without any key field the text is just
        /// where.
        /// </summary>
        protected virtual string CreateWhere(int row)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(" where ");
            bool isFirst = true;
            foreach (Field field in this.Fields)
            {
                this.CurrentField = (DatabaseAdapterField) field;
                if (this.CurrentField.PrimaryKey)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                    }
                    else
                    {
                        builder.Append(" and ");
                    }
                    builder.Append(this.FieldPrefix);
                    builder.Append(this.CurrentField.Name);
                    builder.Append(this.FieldSuffix);
                    builder.Append(" = ");
                    RowValue rv = this.CurrentField.RowValues[row];
                    builder.Append(this.FormatField(rv, false));
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Builds update T set col = value for every field that is neither key nor auto-increment
        /// nor a non-byte-array RAW field, skipping empty values. m_FieldCountInSqlStatement ends
        /// at the number of set columns, and at 0 a warning with the bare update T text is raised.
        /// </summary>
        protected virtual string CreateUpdate(int row)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("update ");
            builder.Append(base.ReplaceParameter(this.SQL));
            builder.Append(" ");
            this.m_FieldCountInSqlStatement = 0;
            bool isFirst = true;
            foreach (Field field in this.Fields)
            {
                this.CurrentField = (DatabaseAdapterField) field;
                if ((!this.CurrentField.PrimaryKey && !this.CurrentField.AutoIncrement) && ((this.CurrentField.DataType != DataType.RAW) || this.CurrentField.IsByteArray))
                {
                    RowValue rv = this.CurrentField.RowValues[row];
                    if (!this.IsEmpty(rv))
                    {
                        if (isFirst)
                        {
                            builder.Append("set ");
                            isFirst = false;
                        }
                        else
                        {
                            builder.Append(", ");
                        }
                        builder.Append(this.FieldPrefix);
                        builder.Append(this.GetQuotedFieldName(this.CurrentField.Name));
                        builder.Append(this.FieldSuffix);
                        builder.Append(" = ");
                        builder.Append(this.FormatField(rv, true));
                        this.m_FieldCountInSqlStatement++;
                    }
                }
            }
            if (this.m_FieldCountInSqlStatement == 0)
            {
                string messages = RM.GetString("DatabaseAdapter_1010");
                messages = messages + "\n\n" + builder.ToString();
                base.RaiseFHMessageWarning(messages);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Hook for quoting names in the select, update and insert column lists; the base returns
        /// the name unchanged.
        /// </summary>
        protected virtual string GetQuotedFieldName(string fieldname)
        {
            return fieldname;
        }

        /// <summary>
        /// Keeps the text for IgnoreAvailable comparisons; Write uses this form for the actual
        /// insert.
        /// </summary>
        protected virtual string CreateInsert(int row)
        {
            return this.CreateInsert(row, true);
        }

        /// <summary>
        /// Column and value lists come from two passes with the same filter, namely visible, not
        /// auto-increment, not a non-byte-array RAW field and not empty, so the nth name pairs with
        /// the nth literal. An empty value is left out of the statement, with a warning when the
        /// field disallows nulls.
        /// </summary>
        protected virtual string CreateInsert(int row, bool bStoreStatement)
        {
            string messages;
            StringBuilder builder = new StringBuilder();
            builder.Append("insert into ");
            builder.Append(base.ReplaceParameter(this.SQL));
            builder.Append(" (");
            this.m_FieldCountInSqlStatement = 0;
            bool isFirst = true;
            foreach (Field field in this.Fields)
            {
                this.CurrentField = (DatabaseAdapterField) field;
                if ((field.Visible && ((field.DataType != DataType.RAW) || this.CurrentField.IsByteArray)) && !this.CurrentField.AutoIncrement)
                {
                    if (this.IsEmpty(this.CurrentField.RowValues[row]))
                    {
                        if (!this.CurrentField.AllowDBNull)
                        {
                            messages = string.Format(RM.GetString("DatabaseAdapter_1015"), this.CurrentField.Name);
                            base.RaiseFHMessageWarning(messages, this.CurrentField);
                        }
                    }
                    else
                    {
                        if (!isFirst)
                        {
                            builder.Append(", ");
                        }
                        else
                        {
                            isFirst = false;
                        }
                        builder.Append(this.FieldPrefix);
                        builder.Append(this.GetQuotedFieldName(field.Name));
                        builder.Append(this.FieldSuffix);
                        this.m_FieldCountInSqlStatement++;
                    }
                }
            }
            builder.Append(") Values(");
            isFirst = true;
            foreach (Field valueField in this.Fields)
            {
                this.CurrentField = (DatabaseAdapterField) valueField;
                if ((valueField.Visible && ((valueField.DataType != DataType.RAW) || this.CurrentField.IsByteArray)) && !this.CurrentField.AutoIncrement)
                {
                    RowValue rv = this.CurrentField.RowValues[row];
                    if (!this.IsEmpty(rv))
                    {
                        if (!isFirst)
                        {
                            builder.Append(", ");
                        }
                        else
                        {
                            isFirst = false;
                        }
                        builder.Append(this.FormatField(rv, true));
                    }
                }
            }
            builder.Append(")");
            if (this.m_FieldCountInSqlStatement == 0)
            {
                messages = RM.GetString("DatabaseAdapter_1011");
                messages = messages + "\n\n" + builder.ToString();
                base.RaiseFHMessageWarning(messages);
            }
            // With bStoreStatement the text is remembered only when IgnoreAvailable and
            // AutoIDFields are both on, and cleared otherwise.
            if (bStoreStatement)
            {
                if (this.IgnoreAvailable && this.AutoIDFields)
                {
                    this.m_LastInsertStatement = builder.ToString();
                }
                else if (this.m_LastInsertStatement.Length != 0)
                {
                    this.m_LastInsertStatement = string.Empty;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Besides rv.IsEmpty, a non-RAW value counts as empty when it exists, has no typed form
        /// and is only whitespace; for example two spaces in a numeric field are left out of INSERT
        /// and UPDATE.
        /// </summary>
        private bool IsEmpty(RowValue rv)
        {
            if (rv.DataType != DataType.RAW)
            {
                object valueToUse = rv.GetValue();
                object typedValue = rv.GetTypedValue();
                if (((valueToUse != null) && (typedValue == null)) && (valueToUse.ToString().Trim().Length == 0))
                {
                    return true;
                }
            }
            return rv.IsEmpty;
        }

        /// <summary>
        /// Throws with a localized message; Write calls it when a key-based mode finds no primary
        /// key.
        /// </summary>
        protected void RaiseExceptionNoPrimaryKey()
        {
            throw new Exception(RM.GetString("DatabaseAdapter_1000"));
        }

        /// <summary>
        /// Test-run variants of the duplicate-key warnings; bDelete selects the delete message.
        /// </summary>
        protected void RaiseWarningMoreThanOneRecordTest(bool bDelete = false)
        {
            if (!bDelete)
            {
                base.RaiseFHMessageWarning(RM.GetString("DatabaseAdapter_1001"), null);
            }
            else
            {
                base.RaiseFHMessageWarning(RM.GetString("DatabaseAdapter_1018"), null);
            }
        }

        protected void RaiseWarningMoreThanOneRecord(bool bDelete = false)
        {
            if (!bDelete)
            {
                base.RaiseFHMessageWarning(RM.GetString("DatabaseAdapter_1002"), null);
            }
            else
            {
                base.RaiseFHMessageWarning(RM.GetString("DatabaseAdapter_1019"), null);
            }
        }

        /// <summary>
        /// Set during Write initialization when a visible non-byte-array RAW field maps to a table
        /// column, and checked by DoRawFields.
        /// </summary>
        protected bool RawFields
        {
            get
            {
                return this.m_bRawFields;
            }
            set
            {
                this.m_bRawFields = value;
            }
        }

        /// <summary>
        /// True when a visible mapped field is auto-increment; it enables GetLastInsertID after
        /// inserts and the storing of INSERT texts for IgnoreAvailable.
        /// </summary>
        protected bool AutoIDFields
        {
            get
            {
                return this.m_bAutoIDFields;
            }
            set
            {
                this.m_bAutoIDFields = value;
            }
        }

        /// <summary>
        /// True when a visible mapped field is both auto-increment and primary key; IgnoreAvailable
        /// then compares INSERT texts.
        /// </summary>
        protected bool AutoIDIsPrimaryKey
        {
            get
            {
                return this.m_bAutoIDIsPrimaryKey;
            }
            set
            {
                this.m_bAutoIDIsPrimaryKey = value;
            }
        }

        /// <summary>
        /// True when any field takes its value from a field of another adapter.
        /// </summary>
        protected bool UseValueFromOtherAdapter
        {
            get
            {
                return this.m_bUseValueFromOtherAdapter;
            }
            set
            {
                this.m_bUseValueFromOtherAdapter = value;
            }
        }

        protected object LastInsertID
        {
            get
            {
                return this.m_LastInsertID;
            }
            set
            {
                this.m_LastInsertID = value;
            }
        }
        /// <summary>
        /// Creates the process-wide list before any instance can run EmptyTable.
        /// </summary>
        static DatabaseAdapter()
        {
            s_EmptiedTables = new List<Guid>();
        }
    }
}
