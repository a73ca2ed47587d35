/*
 * Displays the rows of an in-memory table with their total and, in write mode, the insert and
 * update counts. The caller sets DataTableDisplay, DataTableResult, the counters, the mode and
 * Step before the form loads, because the Load handler copies them into the labels and text boxes
 * only once. The first tab binds DataTableDisplay directly to its grid; the second grid receives
 * DataTableResult only when the selected tab changes. ReadMode and WriteMode are two views of one
 * flag.
 */
namespace TelveRio.Core.Adapter
{
    using TelveRio.Core;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Resources;
    using System.Windows.Forms;

    public class InMemoryAdapterResult : BaseWindow
    {
        private DataTable dataTableResult;
        private long inserts;
        private long updates;
        private bool writeMode;
        private IContainer components;
        private DataGridView dataGridView1;
        private GroupBox groupBox1;
        private Label lblUpdate;
        private Label lblInsert;
        private Label lblGesamt;
        private TextBox txtUpdate;
        private TextBox txtGesamt;
        private TextBox txtInsert;
        private Button btnOK;
        private GroupBox groupBox2;
        private Label lblTablename;
        private GroupBox groupBox3;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private DataGridView dataGridView2;
        private string step = string.Empty;
        private bool readMode = true;

        public InMemoryAdapterResult()
        {
            this.InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        private void InMemoryAdapterResult_Load(object sender, EventArgs e)
        {
            // The row total and the table name come from the bound table; the wording of the name
            // prefix follows Config.IsLanguageDE.
            if (DataTableDisplay != null)
            {
                txtGesamt.Text = DataTableDisplay.Rows.Count.ToString();
                if (Config.IsLanguageDE())
                {
                    lblTablename.Text = "InMemory Tabelle : " + DataTableDisplay.TableName;
                }
                else
                {
                    lblTablename.Text = "InMemory Table : " + DataTableDisplay.TableName;
                }
            }
            // The insert and update boxes are made visible only in write mode; otherwise they keep
            // the visibility set by the designer resources.
            if (WriteMode)
            {
                txtInsert.Visible = true;
                txtUpdate.Visible = true;
                lblInsert.Visible = true;
                lblUpdate.Visible = true;
                txtInsert.Text = Inserts.ToString();
                txtUpdate.Text = Updates.ToString();
            }
            // A non-empty Step is appended to the window title, e.g. a title Result and step Load
            // give Result - Load.
            if (Step.Length > 0)
            {
                Text = Text + " - " + Step;
            }
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(InMemoryAdapterResult));
            this.dataGridView1 = new DataGridView();
            this.groupBox1 = new GroupBox();
            this.groupBox3 = new GroupBox();
            this.txtGesamt = new TextBox();
            this.txtInsert = new TextBox();
            this.lblUpdate = new Label();
            this.txtUpdate = new TextBox();
            this.lblInsert = new Label();
            this.lblGesamt = new Label();
            this.groupBox2 = new GroupBox();
            this.lblTablename = new Label();
            this.btnOK = new Button();
            this.tabControl1 = new TabControl();
            this.tabPage1 = new TabPage();
            this.tabPage2 = new TabPage();
            this.dataGridView2 = new DataGridView();
            ((ISupportInitialize)this.dataGridView1).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            ((ISupportInitialize)this.dataGridView2).BeginInit();
            base.SuspendLayout();
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.groupBox3);
            this.groupBox1.Controls.Add(this.groupBox2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.txtGesamt);
            this.groupBox3.Controls.Add(this.txtInsert);
            this.groupBox3.Controls.Add(this.lblUpdate);
            this.groupBox3.Controls.Add(this.txtUpdate);
            this.groupBox3.Controls.Add(this.lblInsert);
            this.groupBox3.Controls.Add(this.lblGesamt);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            resources.ApplyResources(this.txtGesamt, "txtGesamt");
            this.txtGesamt.Name = "txtGesamt";
            this.txtGesamt.ReadOnly = true;
            this.txtGesamt.TabStop = false;
            resources.ApplyResources(this.txtInsert, "txtInsert");
            this.txtInsert.Name = "txtInsert";
            this.txtInsert.ReadOnly = true;
            this.txtInsert.TabStop = false;
            resources.ApplyResources(this.lblUpdate, "lblUpdate");
            this.lblUpdate.Name = "lblUpdate";
            resources.ApplyResources(this.txtUpdate, "txtUpdate");
            this.txtUpdate.Name = "txtUpdate";
            this.txtUpdate.ReadOnly = true;
            this.txtUpdate.TabStop = false;
            resources.ApplyResources(this.lblInsert, "lblInsert");
            this.lblInsert.Name = "lblInsert";
            resources.ApplyResources(this.lblGesamt, "lblGesamt");
            this.lblGesamt.Name = "lblGesamt";
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.lblTablename);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            resources.ApplyResources(this.lblTablename, "lblTablename");
            this.lblTablename.Name = "lblTablename";
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.TabStop = false;
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.SelectedIndexChanged += new EventHandler(this.tabControl1_SelectedIndexChanged);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Controls.Add(this.dataGridView1);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Controls.Add(this.dataGridView2);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.dataGridView2, "dataGridView2");
            this.dataGridView2.AllowUserToAddRows = false;
            this.dataGridView2.AllowUserToDeleteRows = false;
            this.dataGridView2.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView2.Name = "dataGridView2";
            this.dataGridView2.ReadOnly = true;
            resources.ApplyResources(this, "$this");
            base.Controls.Add(this.tabControl1);
            base.Controls.Add(this.btnOK);
            base.Controls.Add(this.groupBox1);
            base.Name = "InMemoryAdapterResult";
            base.Load += new EventHandler(this.InMemoryAdapterResult_Load);
            ((ISupportInitialize)this.dataGridView1).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            ((ISupportInitialize)this.dataGridView2).EndInit();
            base.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The result grid is rebound on every tab switch, including a switch back to the first
            // tab, so a DataTableResult set after loading still appears once the user changes
            // tabs.
            this.dataGridView2.DataSource = DataTableResult;
        }

        public DataTable DataTableDisplay
        {
            get
            {
                // Returns null when nothing is bound; a bound source is cast to DataTable, which
                // is what the setter assigns.
                if (this.dataGridView1.DataSource != null)
                {
                    return (DataTable)this.dataGridView1.DataSource;
                }
                return null;
            }
            set
            {
                this.dataGridView1.DataSource = value;
            }
        }

        public DataTable DataTableResult
        {
            get
            {
                return this.dataTableResult;
            }
            set
            {
                this.dataTableResult = value;
            }
        }

        public long Inserts
        {
            get
            {
                return this.inserts;
            }
            set
            {
                this.inserts = value;
            }
        }

        public long Updates
        {
            get
            {
                return this.updates;
            }
            set
            {
                this.updates = value;
            }
        }

        public bool ReadMode
        {
            get
            {
                return this.readMode;
            }
            set
            {
                // Setting either mode flips the other, so exactly one of them is true; the default
                // is read mode.
                this.readMode = value;
                this.writeMode = !value;
            }
        }

        public bool WriteMode
        {
            get
            {
                return this.writeMode;
            }
            set
            {
                this.writeMode = value;
                this.readMode = !value;
            }
        }

        public string Step
        {
            get
            {
                return this.step;
            }
            set
            {
                this.step = value;
            }
        }
    }
}
