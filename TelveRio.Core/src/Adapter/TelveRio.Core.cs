/*
 * Two parts of the adapter layer live here: a WinForms dialog that shows the rows and insert,
 * update and delete counts of an adapter run, and a SQL Server adapter built on SqlClient. Callers
 * set the dialog's properties before showing it. Its Load handler copies them once into the grid,
 * counters and labels, and its script button either reruns a read with DoWork(1000) or opens the
 * written script or target file. The SQL Server adapter supplies the engine-specific pieces that
 * the DatabaseAdapter base calls into: the connection string, commands bound to the open
 * connection and transaction, session settings sent after connecting, a TOP 1 probe query, schema
 * lookups and XML persistence of its options. PrepareConnection and ConnectionString read those
 * options, so they have to be set directly, by LoadXML or by the config dialog before a connection
 * is prepared.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace TelveRio.Core.Adapter
{
    /// <summary>
    /// Results dialog. Most properties only store values, and the Load handler is the single place
    /// they reach the controls, so set them before Show or ShowDialog. The three row-counter
    /// setters are the exception, since they change control visibility immediately.
    /// </summary>
    public class ShowDataTableResults : BaseWindow
    {
        /// <summary>
        /// Copy of the static BaseAdapter.OnlyTest, taken when Adapter is assigned. Load uses it to
        /// choose between the red test-run message and the black normal message.
        /// </summary>
        private bool onlyTest;

        // Fields
        private IContainer components;
        /// <summary>
        /// These string fields start empty so that the Length checks in Load work even when a
        /// property is never assigned.
        /// </summary>
        private string step = string.Empty;
        private string sql = string.Empty;
        /// <summary>
        /// Path of the written SQL script. It matters only in database mode: there an empty value
        /// hides the script button for write definitions, and a non-empty one is made absolute
        /// before it is opened.
        /// </summary>
        private string saveSqlScriptToFile = string.Empty;
        /// <summary>
        /// In non-database mode this value is what txtSQL shows and what the script button opens.
        /// </summary>
        private string database = string.Empty;
        private string filenameSuffix = string.Empty;
        private string message = string.Empty;

        // Methods
        public ShowDataTableResults()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Chooses the source for both txtSQL and the script button: true uses sql and
        /// saveSqlScriptToFile, false uses database.
        /// </summary>
        private bool databaseMode;
        private DataTable dataTable;
        /// <summary>
        /// Total row count reported for the run. It may exceed the rows actually held in dataTable,
        /// and Load then warns that only part of the result is shown.
        /// </summary>
        private int aggregateRows;
        private int rowsInserted;
        private int rowsUpdated;
        private int rowsDeleted;
        private BaseAdapter adapter;

        /// <summary>
        /// Fills the dialog once from the stored properties. Whenever Adapter is set, DataTable
        /// must be set too, because its row count is read without a null check. A non-empty Message
        /// always replaces lblMessage's text, and it also goes into lblAchtung when no truncation
        /// warning takes that label.
        /// </summary>
        private void ShowDataTableResults_Load(object sender, EventArgs e)
        {
            bool showMessageLabel = false;
            // With no adapter, the grid and counters are left unfilled and the script button is
            // hidden. The message and title logic below still runs.
            if (Adapter != null)
            {
                dataGridView1.DataSource = dataTable;
                txtGesamt.Text = AggregateRows.ToString();
                txtInsert.Text = RowsInserted.ToString();
                txtUpdate.Text = RowsUpdated.ToString();
                txtDelete.Text = RowsDeleted.ToString();

                // Example: AggregateRows 5000 against a 1000-row table shows the warning formatted
                // with "1000". With 800 total and 1000 rows, no warning appears and Message is
                // shown there instead.
                if (AggregateRows > dataTable.Rows.Count)
                {
                    string s = String.Format(RM.GetString("ShowDataTableResults_1000"), dataTable.Rows.Count.ToString());
                    lblAchtung.Text = s;
                    lblAchtung.Visible = true;
                }
                else if (this.Message.Length > 0)
                {
                    lblAchtung.Text = this.Message;
                    lblAchtung.Visible = true;
                }

                // Database mode shows the SQL text. File mode shows the database value, which that
                // mode treats as the file path the script button opens.
                if (databaseMode)
                {
                    txtSQL.Text = sql;
                }
                else
                {
                    txtSQL.Text = database;
                }
                // Example: a shown value "D" with suffix "S" becomes "D - S".
                if (FilenameSuffix.Length > 0)
                {
                    txtSQL.Text += " - " + FilenameSuffix;
                }

                // For definitions that are not Write, the button is relabelled and loads a preview
                // instead of opening a script. Only the Write branch sets showMessageLabel, so lblMessage stays
                // hidden for read definitions.
                if (Adapter.Definition.DefinitionType != DefinitionType.Write)
                {
                    btnShowScript.Text = RM.GetString("ShowDataTableResults_1002");
                }
                else
                {
                    // In database mode, a write with no script path has nothing to open, so the
                    // button is hidden. In file mode it stays visible and is relabelled.
                    if (saveSqlScriptToFile.Length == 0 && databaseMode)
                    {
                        btnShowScript.Visible = false;
                    }
                    if (databaseMode == false)
                    {
                        btnShowScript.Text = RM.GetString("ShowDataTableResults_1001");
                    }
                    showMessageLabel = true;
                }
            }
            else
            {
                btnShowScript.Visible = false;
            }
            if (!onlyTest)
            {
                lblMessage.ForeColor = Color.Black;
                lblMessage.Text = RM.GetString("ShowDataTableResults_1004");
            }
            else
            {
                lblMessage.ForeColor = Color.Red;
                lblMessage.Text = RM.GetString("ShowDataTableResults_1003");
            }
            // A non-empty Message replaces the test or live text chosen just above, but lblMessage
            // is still only visible when showMessageLabel is set.
            if (Message.Length > 0)
            {
                lblMessage.Text = Message;
            }
            // lblMessage only becomes visible here, so its text is ignored unless the Write branch
            // ran.
            lblMessage.Visible = showMessageLabel;
            // The step name is appended to the window title, for example "Title - Step".
            if (Step.Length > 0)
            {
                Text += " - " + Step;
            }
        }

        // Properties
        public bool DatabaseMode
        {
            get { return this.databaseMode; }
            set { this.databaseMode = value; }
        }

        public string Step
        {
            get { return this.step; }
            set { step = value; }
        }

        public string SQL
        {
            get { return this.sql; }
            set { sql = value; }
        }

        public string SaveSqlScriptToFile
        {
            get { return this.saveSqlScriptToFile; }
            set { saveSqlScriptToFile = value; }
        }

        public string Database
        {
            get { return this.database; }
            set { database = value; }
        }

        public string FilenameSuffix
        {
            get { return this.filenameSuffix; }
            set { filenameSuffix = value; }
        }

        public DataTable DataTable
        {
            get { return this.dataTable; }
            set { this.dataTable = value; }
        }

        public int AggregateRows
        {
            get { return this.aggregateRows; }
            set { this.aggregateRows = value; }
        }

        /// <summary>
        /// Assigning any of the three counters makes its label and text box visible at once, even
        /// when the value is 0. A caller therefore shows a counter simply by assigning it.
        /// </summary>
        public int RowsInserted
        {
            get { return this.rowsInserted; }
            set
            {
                this.rowsInserted = value;
                this.lblInsert.Visible = true;
                this.txtInsert.Visible = true;
            }
        }

        
        public int RowsUpdated
        {
            get { return this.rowsUpdated; }
            set
            {
                this.rowsUpdated = value;
                this.lblUpdate.Visible = true;
                this.txtUpdate.Visible = true;
            }
        }

        public int RowsDeleted
        {
            get { return this.rowsDeleted; }
            set
            {
                this.rowsDeleted = value;
                this.lblDelete.Visible = true;
                this.txtDelete.Visible = true;
            }
        }

        

        /// <summary>
        /// Assigning the adapter also snapshots BaseAdapter.OnlyTest. A later change to that static
        /// value has no effect here unless Adapter is assigned again.
        /// </summary>
        public BaseAdapter Adapter
        {
            get { return this.adapter; }
            set
            {
                this.adapter = value;
                this.onlyTest = BaseAdapter.OnlyTest;
            }
        }

        /// <summary>
        /// For read definitions, DoWork(1000) runs and the grid is rebound to the dataTable field.
        /// txtGesamt then shows that table's row count instead of AggregateRows. For writes, the
        /// path comes from DatabaseMode: GetFullPath resolves a relative script path against the
        /// current directory. File.Exists is false for an empty path, so both a missing and an
        /// unset path end in the warning box.
        /// </summary>
        private void btnShowScript_Click(object sender, EventArgs e)
        {
            if (Adapter == null) return;

            if (Adapter.Definition.DefinitionType != DefinitionType.Write)
            {
                Adapter.DoWork(1000);
                dataGridView1.DataSource = dataTable;
                txtGesamt.Text = dataTable.Rows.Count.ToString();
            }
            else
            {
                string s = String.Empty;
                if (databaseMode)
                {
                    s = saveSqlScriptToFile;
                    if (s.Length > 0) s = System.IO.Path.GetFullPath(s);
                }
                else
                {
                    s = database;
                }

                if (System.IO.File.Exists(s))
                {
                    System.Diagnostics.Process.Start(s);
                }
                else
                {
                    MessageBox.Show(RM.GetString("ShowDataTableResults_1005"),
                        Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        public String Message
        {
            set { this.message = value; }
            get { return this.message; }
        }

        /// <summary>
        /// btnOK also carries DialogResult.OK and serves as both AcceptButton and CancelButton, so
        /// Enter and Esc act like the click. The explicit Close also ends the form when it was
        /// shown modelessly, where DialogResult alone does not close it.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Disposes the designer component container, if one was created, before the base form
        /// releases its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if ((disposing) && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private Button btnOK;
        private DataGridView dataGridView1;
        private Label lblMessage;
        private GroupBox groupBox1;
        private Button btnShowScript;
        private TextBox txtInsert;
        private TextBox txtGesamt;
        private Label lblUpdate;
        private Label lblInsert;
        private Label lblGesamt;
        private TextBox txtUpdate;
        private TextBox txtSQL;
        private Label lblAchtung;
        private Label lblDelete;
        private TextBox txtDelete;

        /// <summary>
        /// Builds the layout, with most texts, sizes and positions loaded from the form's
        /// resources. The grid is read-only and does not allow adding or deleting rows. It uses
        /// Courier New 8.25 with light-gray alternating rows. lblMessage and lblAchtung start red,
        /// and the counters, SQL text box and script button sit inside groupBox1.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShowDataTableResults));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.btnOK = new System.Windows.Forms.Button();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.lblMessage = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lblDelete = new System.Windows.Forms.Label();
            this.txtDelete = new System.Windows.Forms.TextBox();
            this.txtSQL = new System.Windows.Forms.TextBox();
            this.lblUpdate = new System.Windows.Forms.Label();
            this.lblInsert = new System.Windows.Forms.Label();
            this.lblGesamt = new System.Windows.Forms.Label();
            this.txtUpdate = new System.Windows.Forms.TextBox();
            this.txtGesamt = new System.Windows.Forms.TextBox();
            this.txtInsert = new System.Windows.Forms.TextBox();
            this.btnShowScript = new System.Windows.Forms.Button();
            this.lblAchtung = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.TabStop = false;
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // dataGridView1
            // 
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowTemplate.DefaultCellStyle.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dataGridView1.TabStop = false;
            // 
            // lblMessage
            // 
            resources.ApplyResources(this.lblMessage, "lblMessage");
            this.lblMessage.ForeColor = System.Drawing.Color.Red;
            this.lblMessage.Name = "lblMessage";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.lblDelete);
            this.groupBox1.Controls.Add(this.txtDelete);
            this.groupBox1.Controls.Add(this.txtSQL);
            this.groupBox1.Controls.Add(this.lblUpdate);
            this.groupBox1.Controls.Add(this.lblInsert);
            this.groupBox1.Controls.Add(this.lblGesamt);
            this.groupBox1.Controls.Add(this.txtUpdate);
            this.groupBox1.Controls.Add(this.txtGesamt);
            this.groupBox1.Controls.Add(this.txtInsert);
            this.groupBox1.Controls.Add(this.btnShowScript);
            this.groupBox1.Controls.Add(this.lblMessage);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // lblDelete
            // 
            resources.ApplyResources(this.lblDelete, "lblDelete");
            this.lblDelete.Name = "lblDelete";
            // 
            // txtDelete
            // 
            resources.ApplyResources(this.txtDelete, "txtDelete");
            this.txtDelete.Name = "txtDelete";
            this.txtDelete.ReadOnly = true;
            this.txtDelete.TabStop = false;
            // 
            // txtSQL
            // 
            this.txtSQL.AcceptsReturn = true;
            this.txtSQL.AcceptsTab = true;
            resources.ApplyResources(this.txtSQL, "txtSQL");
            this.txtSQL.Name = "txtSQL";
            this.txtSQL.ReadOnly = true;
            this.txtSQL.TabStop = false;
            // 
            // lblUpdate
            // 
            resources.ApplyResources(this.lblUpdate, "lblUpdate");
            this.lblUpdate.Name = "lblUpdate";
            // 
            // lblInsert
            // 
            resources.ApplyResources(this.lblInsert, "lblInsert");
            this.lblInsert.Name = "lblInsert";
            // 
            // lblGesamt
            // 
            resources.ApplyResources(this.lblGesamt, "lblGesamt");
            this.lblGesamt.Name = "lblGesamt";
            // 
            // txtUpdate
            // 
            resources.ApplyResources(this.txtUpdate, "txtUpdate");
            this.txtUpdate.Name = "txtUpdate";
            this.txtUpdate.ReadOnly = true;
            this.txtUpdate.TabStop = false;
            // 
            // txtGesamt
            // 
            resources.ApplyResources(this.txtGesamt, "txtGesamt");
            this.txtGesamt.Name = "txtGesamt";
            this.txtGesamt.ReadOnly = true;
            this.txtGesamt.TabStop = false;
            // 
            // txtInsert
            // 
            resources.ApplyResources(this.txtInsert, "txtInsert");
            this.txtInsert.Name = "txtInsert";
            this.txtInsert.ReadOnly = true;
            this.txtInsert.TabStop = false;
            // 
            // btnShowScript
            // 
            resources.ApplyResources(this.btnShowScript, "btnShowScript");
            this.btnShowScript.Name = "btnShowScript";
            this.btnShowScript.UseVisualStyleBackColor = true;
            this.btnShowScript.Click += new System.EventHandler(this.btnShowScript_Click);
            // 
            // lblAchtung
            // 
            resources.ApplyResources(this.lblAchtung, "lblAchtung");
            this.lblAchtung.ForeColor = System.Drawing.Color.Red;
            this.lblAchtung.Name = "lblAchtung";
            // 
            // ShowDataTableResults
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.btnOK;
            this.Controls.Add(this.lblAchtung);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.btnOK);
            this.Name = "ShowDataTableResults";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.ShowDataTableResults_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}

namespace TelveRio.Core.Adapter
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlClient;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// SqlClient Database-Adapter.
    /// </summary>
    public class SqlServerAdapter : DatabaseAdapter
    {
        /// <summary>
        /// FieldSuffix written twice. It is built on the first GetQuotedFieldName call and reused
        /// for every later call.
        /// </summary>
        string _DoubledFieldSuffix;

        /// <summary>
        /// Creates a SqlServerAdapter instance with its default values.
        /// </summary>
        public SqlServerAdapter()
        {
            // The adapter handles both directions and both kinds of work. InitDefaultParameters
            // runs last, so the SQL Server defaults are already in place when construction
            // returns.
            m_HandleDirection = AdapterDirection.Both;
            m_Description = RM.GetString("SqlServerAdapter_1000");
            m_HandleWork = AdapterWork.Both;

            InitDefaultParameters();
        }

        #region Adapter dependent
        /// <summary>
        /// Returns the fieldname with quotation characters.
        /// </summary>
        /// <param name="fieldname">Name to convert</param>
        /// <returns>the converted name</returns>
        protected override string GetQuotedFieldName(String fieldname)
        {
            // Escapes the closing quote character by doubling each occurrence. Example: with a
            // suffix of "]", the name "a]b" becomes "a]]b", which stays one identifier inside
            // brackets.
            if (_DoubledFieldSuffix == null)
            {
                _DoubledFieldSuffix = FieldSuffix + FieldSuffix;
            }

            return fieldname.Replace(FieldSuffix, _DoubledFieldSuffix);
        }

        /// <summary>
        /// Initializes the adapter parameters with the default values.
        /// </summary>
        public override void InitDefaultParameters()
        {
            // The base defaults are applied first so that the SQL Server values below replace them
            // instead of being overwritten. FieldSeparators "[]" gives bracket quoting. The empty
            // command endings mean no terminator is appended to executed commands or script lines.
            base.InitDefaultParameters();

            FieldSeparators = "[]";
            SqlCommandEnding = "";
            SqlCommandScriptEnding = "";
            SetDateFormat = "ymd";
            UseUnicodeStrings = true;

            m_bSetPKandAutoID = false;
        }

        /// <summary>
        /// Cleans the database environment.
        /// </summary>
        /// <param name="bInit">true will clean up also the initializing objects like the IDbConnection instance</param>
        public override void CleanUp(bool bInit)
        {
            // ClearAllPools empties every SqlClient connection pool in the process, not just this
            // adapter's, before the base cleanup runs.
            SqlConnection.ClearAllPools();
            base.CleanUp(bInit);
        }

        /// <summary>
        /// Prepares the database connection with specific base settings.
        /// </summary>
        protected override void PrepareConnection()
        {
            // The session settings below run after the base preparation, on the m_CN connection
            // and transaction that CreateCommand binds to.
            base.PrepareConnection();

            // set transaction isolation level
            string sqlText = "set transaction isolation level " + TransactionLevel.ToString().Replace("_", " ");

            // set command adapter values
            IDbCommand cmd = CreateCommand(sqlText + SqlCommandEnding);
            // The isolation level is sent for every definition type. The enum name has its
            // underscores replaced by spaces: READ_UNCOMMITTED becomes "set transaction isolation
            // level READ UNCOMMITTED".
            cmd.ExecuteNonQuery();

            // Date format and identity insert apply only to write definitions. Reads get just the
            // isolation level, and nothing is written to a script file.
            if (Definition.DefinitionType == DefinitionType.Write)
            {
                // optional: set date format
                string sDateText = "set dateformat '" + (SetDateFormat ?? "").Replace("'", "''") + "'";
                // Single quotes in the date format are doubled so the value stays inside one
                // string literal. Identity insert targets the adapter's SQL value as the table
                // name.
                string sIdentityText = "set identity_insert " + SQL + " on";

                // set sql server connection
                if (SetDateFormat.Length > 0)
                {
                    cmd.CommandText = sDateText + SqlCommandEnding;
                    cmd.ExecuteNonQuery();
                }

                // Identity insert is executed only outside test runs. It is still scripted below
                // whenever it is allowed, so a script produced in a test run carries it.
                if (Test == false && AllowIdentityInserts == true)
                {
                    cmd.CommandText = sIdentityText + SqlCommandEnding;
                    cmd.ExecuteNonQuery();
                }

                // write into script file
                if (m_File != null)
                {
                    // Each scripted statement is followed by an empty line, in the same order as
                    // the statements executed above.
                    m_File.WriteLine(sqlText + SqlCommandScriptEnding);
                    m_File.WriteLine();

                    if (SetDateFormat != null && SetDateFormat.Length > 0)
                    {
                        m_File.WriteLine(sDateText + SqlCommandScriptEnding);
                        m_File.WriteLine();
                    }

                    if (AllowIdentityInserts == true)
                    {
                        m_File.WriteLine(sIdentityText + SqlCommandScriptEnding);
                        m_File.WriteLine();
                    }
                }
            }
            // One command object carries every statement above and is disposed once here.
            cmd.Dispose();
        }

        /// <summary>
        /// Returns a SQL statement for multiple database engines 
        /// with all used locator-parameters (database, user, password, sql and so on).
        /// </summary>
        /// <returns>SQL statement</returns>
        protected override string GetLimitedSQLAndReplaceParameter()
        {
            // Builds a one-row probe query. TOP 1 is inserted after the leading SELECT, or after
            // DISTINCT when that keyword follows. If SELECT does not begin within the first ten
            // characters, the SQL is returned unchanged.
            int pos;
            string sql = GetSqlAndReplaceParameter();

            pos = sql.IndexOf("SELECT", System.StringComparison.OrdinalIgnoreCase);
            // IndexOf finds the first SELECT anywhere in the text. A statement that starts later,
            // for example behind a long comment or a WITH clause, fails the bound and is not
            // limited.
            if (pos >= 0 && pos < 10)
            {
                pos = pos + 6;
                string rest = sql.Substring(pos).TrimStart();
                // DISTINCT only counts as a whole word: it must end the text or be followed by a
                // character that is neither a letter, a digit nor an underscore. "DISTINCTROW"
                // therefore keeps TOP 1 directly after SELECT.
                if (rest.StartsWith("DISTINCT", System.StringComparison.OrdinalIgnoreCase)
                    && (rest.Length == 8 || (!char.IsLetterOrDigit(rest[8]) && rest[8] != '_')))
                {
                    // Example: "SELECT DISTINCT a FROM t" has length 24, and the trimmed rest
                    // after SELECT has length 17, so pos = 24 - 17 + 8 = 15. That yields "SELECT
                    // DISTINCT TOP 1  a FROM t".
                    pos = sql.Length - rest.Length + 8;
                }
                sql = sql.Substring(0, pos) + " TOP 1 " + sql.Substring(pos);
            }

            return sql;
        }

        /// <summary>
        /// Gets the connection to the database and opens this connection if indicated.
        /// </summary>
        /// <param name="open">if set to <c>true</c> [open].</param>
        /// <returns>the connection to the database</returns>
        protected override IDbConnection GetConnection(bool open)
        {
            // A connection supplied by the base is used as-is. Otherwise a new SqlConnection is
            // built from the parameter-replaced connection string and opened only when open is
            // true.
            IDbConnection conn = base.GetConnection(open);
            if (conn == null)
            {
                SqlConnection sqlconn = new SqlConnection(GetConnectionStringAndReplaceParameter());
                if (open == true) sqlconn.Open();
                return sqlconn;
            }
            else
                return conn;
        }

        /// <summary>
        /// Creates the IDbCommand instance.
        /// </summary>
        /// <param name="sql">the sql.</param>
        /// <returns>creates the IDbCommand</returns>
        protected override IDbCommand CreateCommand(string sql)
        {
            SqlCommand cmd = null;

            // SqlClient refuses to execute a command on a connection with a pending local
            // transaction unless the command is enlisted in it. That is why m_TR is attached
            // whenever it exists.
            if (m_TR == null)
            {
                cmd = new SqlCommand(sql, (SqlConnection)m_CN);
            }
            else
            {
                cmd = new SqlCommand(sql, (SqlConnection)m_CN, (SqlTransaction)m_TR);
            }

            return cmd;
        }

        /// <summary>
        /// Creates the IDbDataAdapter instance.
        /// </summary>
        /// <param name="sql">the sql</param>
        /// <param name="connection">the connection</param>
        /// <returns>creates the IDbDataAdapter</returns>
        protected override IDbDataAdapter CreateDataAdapter(string sql, IDbConnection connection)
        {
            SqlConnection cmdcon = (SqlConnection)connection;
            // With no connection passed, the adapter's own m_CN is used, together with m_TR when a
            // transaction is active.
            if (connection == null) cmdcon = (SqlConnection)m_CN;

            SqlCommand cmd = null;

            if (m_TR != null)
            {
                cmd = new SqlCommand(sql, cmdcon, (SqlTransaction)m_TR);
            }
            else
            {
                cmd = new SqlCommand(sql, cmdcon);
            }

            SqlDataAdapter adap = new SqlDataAdapter(cmd);
            // Only write definitions with RawFields get a generated update command. The builder
            // needs the select to return key information, or GetUpdateCommand throws.
            if (Definition.DefinitionType == DefinitionType.Write && RawFields)
            {
                SqlCommandBuilder builder = new SqlCommandBuilder(adap);
                adap.UpdateCommand = builder.GetUpdateCommand();
            }

            return adap;
        }

        /// <summary>
        /// Gets the schema.
        /// </summary>
        /// <param name="schema">The schema.</param>
        /// <param name="con">The con.</param>
        /// <returns></returns>
        public override DataTable GetSchema(string schema, IDbConnection con = null)
        {
            bool newcon = false;
            DataTable dt = null;

            SqlConnection conn;
            if (con != null)
            {
                conn = (SqlConnection)con;
            }
            else
            {
                // A connection opened here is closed and disposed again below. A connection passed
                // in by the caller is left open.
                newcon = true;
                conn = (SqlConnection)GetConnection(false);
                conn.Open();
            }
            try
            {
                // A null schema name calls the parameterless GetSchema, which returns the list of
                // available metadata collections.
                if (schema == null)
                {
                    // default if schema is null
                    dt = conn.GetSchema();
                }
                else
                {
                    dt = conn.GetSchema(schema);
                }
            }
            finally
            {
                if (newcon == true)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
            return dt;
        }

        /// <summary>
        /// Return last inserted identity.
        /// </summary>
        /// <returns>identity</returns>
        protected override object GetLastInsertID()
        {
            object ret = null;

            // DataAdapter Update funktioniert unter SQL-Server nicht. @@Identity verwenden
            try
            {
                // @@Identity returns the last identity value generated in the session in any
                // scope, including by triggers. Any failure is traced, and null is returned
                // instead of an exception.
                SqlCommand cmd = (SqlCommand)CreateCommand("select @@Identity");
                ret = cmd.ExecuteScalar();

                cmd.Dispose();
            }
            catch (Exception ex)
            {
                FHTrace.Write(ex);
            }

            return ret;
        }


        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <value>the connection string</value>
        protected override string ConnectionString
        {
            get
            {
                // PersistSecurityInfo false keeps the password out of the connection string that
                // an open connection reports. The packet size is fixed at 4096 bytes.
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.PacketSize = 4096;
                builder.DataSource = Server;
                builder.PersistSecurityInfo = false;

                // verwendete Datenbank
                builder.InitialCatalog = Database;

                builder.ConnectTimeout = this.ConnectionTimeout;

                // Encrypt and TrustServerCertificate are set only when SslEncrypt is on. Otherwise
                // the builder's defaults stay in place.
                if (this.SslEncrypt == true)
                {
                    builder.Encrypt = this.SslEncrypt;
                    builder.TrustServerCertificate = this.SslTrust;
                }

                // Windows login uses integrated security and ignores User and Password. Every
                // other mode sends them as SQL Server credentials.
                if (this.LoginMode != SqlServerLoginMode.Windows)
                {
                    builder.IntegratedSecurity = false;
                    builder.UserID = User;
                    builder.Password = Password;
                }
                else
                {
                    builder.IntegratedSecurity = true;
                }

                return builder.ConnectionString;
            }
        }
        #endregion

        #region Attributes
        /// <summary>
        /// Gets the databases.
        /// </summary>
        /// <value>the databases</value>
        [Browsable(false)]
        public string[] Databases
        {
            get
            {
                string[] databases = null;
                // The database list is read through a connection to master. Database is switched
                // temporarily so the connection string targets master, and the finally block
                // restores the previous name. On failure, the error is traced and shown in a
                // message box, and null is returned.
                string olddb = Database;

                Database = "master";
                SqlConnection conn = (SqlConnection)GetConnection(false);
                try
                {
                    conn.Open();
                    DataTable dt = conn.GetSchema("Databases");

                    databases = new string[dt.Rows.Count];

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // The "database_name" column of the Databases schema collection provides
                        // the names, in the order the server returns them.
                        databases[i] = dt.Rows[i]["database_name"].ToString();
                    }
                }
                catch (Exception ex)
                {
                    FHTrace.Write(ex);
                    MessageBox.Show(ex.Message, Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    Database = olddb;
                }

                return databases;
            }
        }

        /// <summary>
        /// Gets or sets the login mode to the sql server.
        /// </summary>
        [DefaultValue(SqlServerLoginMode.Windows)]
        public SqlServerLoginMode LoginMode
        {
            get
            {
                return this.loginMode;
            }
            set
            {
                this.loginMode = value;
            }
        }

        /// <summary>
        /// Gets or sets the set date format. The parameter is OBSOLETE.
        /// </summary>
        [DefaultValue("ymd")]
        public String SetDateFormat
        {
            get { return this.setDateFormat; }
            set { setDateFormat = value; }
        }

        /// <summary>
        /// Gets or sets a flag to indica whether the adapter is allowed to set the identity_insert flag..
        /// </summary>
        /// <value>adapter indicator</value>
        [DefaultValue(false)]
        [Description("Allow AutoIncrement (Identity) inserts")]
        public bool AllowIdentityInserts
        {
            get { return this.allowIdentityInserts; }
            set { this.allowIdentityInserts = value; }
        }

        /// <summary>
        /// Sets the level of transaction isolation.
        /// </summary>
        [DefaultValue(TransactionIsolationLevel.READ_UNCOMMITTED)]
        [Description("Sets the desired transaction isolation level")]
        public TransactionIsolationLevel TransactionLevel
        {
            get { return this.transactionLevel; }
            set { this.transactionLevel = value; }
        }

        /// <summary>
        /// Gets or sets the SSL encrypt flag.
        /// </summary>
        /// <value>flag</value>
        [DefaultValue(false)]
        [Description("Use encrypted SSL connection")]
        public bool SslEncrypt
        {
            get { return this.sslEncrypt; }
            set { this.sslEncrypt = value; }
        }

        /// <summary>
        /// Gets or sets the ssl trust flag.
        /// </summary>
        /// <value>flag</value>
        [DefaultValue(false)]
        [Description("Always trust SSL server certificate")]
        public bool SslTrust
        {
            get { return this.sslTrust; }
            set { this.sslTrust = value; }
        }
        #endregion

        #region Load and Save XML
        /// <summary>
        /// Loads XML data from the current adapter node.
        /// </summary>
        /// <param name="node">the configuration</param>
        public override void LoadXML(XmlNode node)
        {
            base.LoadXML(node);

            if (CurrentNode == null) return;
            XmlNode current = null;

            // supplement database parameters
            current = CurrentNode.SelectSingleNode("LoginMode");
            // Unlike the options below, LoginMode falls back to a fixed 0 rather than its current
            // value when the node is missing.
            this.LoginMode = (SqlServerLoginMode)GetNodeValueInteger(current, 0);

            current = CurrentNode.SelectSingleNode("SetDateFormat");
            SetDateFormat = GetNodeValueString(current, SetDateFormat);

            current = CurrentNode.SelectSingleNode("AllowIdentityInserts");
            AllowIdentityInserts = GetNodeValueBoolean(current, AllowIdentityInserts);

            current = CurrentNode.SelectSingleNode("TransactionLevel");
            // TransactionLevel is read through GetNodeValueEnum, matching SaveXML, which writes
            // the enum name rather than a number.
            this.TransactionLevel = (TransactionIsolationLevel)GetNodeValueEnum(current, typeof(TransactionIsolationLevel), (int)this.TransactionLevel);

            current = CurrentNode.SelectSingleNode("SslEncrypt");
            SslEncrypt = GetNodeValueBoolean(current, SslEncrypt);

            current = CurrentNode.SelectSingleNode("SslTrust");
            SslTrust = GetNodeValueBoolean(current, SslTrust);

        }

        /// <summary>
        /// Saves XML data to the current adapter node.
        /// </summary>
        /// <param name="node">the configuration</param>
        public override void SaveXML(XmlNode node)
        {
            base.SaveXML(node);

            if (CurrentNode == null) return;
            XmlNode current = null;

            // add database parameters
            current = CreateNode("LoginMode", Convert.ToInt32(LoginMode));
            // LoginMode is stored as its integer value, while TransactionLevel below is stored by
            // name.
            CurrentNode.AppendChild(current);

            current = CreateNode("SetDateFormat");
            SetNodeValueString(current, SetDateFormat);
            CurrentNode.AppendChild(current);

            current = CreateNode("AllowIdentityInserts", AllowIdentityInserts);
            CurrentNode.AppendChild(current);

            current = CreateNode("TransactionLevel", this.TransactionLevel.ToString());
            CurrentNode.AppendChild(current);

            // The SSL nodes are written only when encryption is on, so a configuration without
            // encryption contains neither SslEncrypt nor SslTrust.
            if (SslEncrypt == true)
            {
                current = CreateNode("SslEncrypt", SslEncrypt);
                CurrentNode.AppendChild(current);

                current = CreateNode("SslTrust", SslTrust);
                CurrentNode.AppendChild(current);
            }

        }
        #endregion

        #region Dialog functions
        /// <summary>
        /// Perform the configuration dialog.
        /// </summary>
        /// <returns>the dialog result</returns>
        protected override DialogResult ShowConfigDialog()
        {
            // The configuration dialog gets this adapter instance and is shown modally. Its result
            // is returned to the caller unchanged.
            SqlServerAdapterConfig frm = new SqlServerAdapterConfig();

            frm.Adapter = this;
            return frm.ShowDialog();
        }
        #endregion

        /// <summary>
        /// The initializers match the DefaultValue attributes above. Those attributes only inform
        /// designers and serialization, so these fields are what actually set the starting values.
        /// </summary>
        SqlServerLoginMode loginMode;
        string setDateFormat = "ymd";
        bool allowIdentityInserts;
        TransactionIsolationLevel transactionLevel = TransactionIsolationLevel.READ_UNCOMMITTED;
        bool sslEncrypt;
        bool sslTrust;
    }
}
