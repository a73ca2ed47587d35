namespace TelveRio.Studio
{
    partial class frmModifySteps
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmModifySteps));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.txtStepname = new System.Windows.Forms.TextBox();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnNew = new System.Windows.Forms.Button();
            this.btnDown = new System.Windows.Forms.Button();
            this.btnUp = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnToggleSteps = new System.Windows.Forms.Button();
            this.btnPaste = new System.Windows.Forms.Button();
            this.btnCopy = new System.Windows.Forms.Button();
            this.lboSteps = new System.Windows.Forms.CheckedListBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.btnWriteDelete = new System.Windows.Forms.Button();
            this.btnWriteDown = new System.Windows.Forms.Button();
            this.btnWriteUp = new System.Windows.Forms.Button();
            this.lboAdaptersWrite = new System.Windows.Forms.ListBox();
            this.btnWriteAdd = new System.Windows.Forms.Button();
            this.cboAdaptersWrite = new System.Windows.Forms.ComboBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.btnReadDelete = new System.Windows.Forms.Button();
            this.btnReadDown = new System.Windows.Forms.Button();
            this.btnReadUp = new System.Windows.Forms.Button();
            this.lboAdaptersRead = new System.Windows.Forms.ListBox();
            this.btnReadAdd = new System.Windows.Forms.Button();
            this.cboAdaptersRead = new System.Windows.Forms.ComboBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.chkIgnoreWarnings = new System.Windows.Forms.CheckBox();
            this.tabCtrlProperties = new System.Windows.Forms.TabControl();
            this.tabProperties = new System.Windows.Forms.TabPage();
            this.tabLogging = new System.Windows.Forms.TabPage();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.chkStepEnd = new System.Windows.Forms.CheckBox();
            this.chkStepStart = new System.Windows.Forms.CheckBox();
            this.chkLogEachRow = new System.Windows.Forms.CheckBox();
            this.chkLogWarnings = new System.Windows.Forms.CheckBox();
            this.chkLogErrors = new System.Windows.Forms.CheckBox();
            this.txtLogText = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.tabCtrlProperties.SuspendLayout();
            this.tabProperties.SuspendLayout();
            this.tabLogging.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // txtDescription
            // 
            this.txtDescription.AcceptsReturn = true;
            this.txtDescription.AcceptsTab = true;
            resources.ApplyResources(this.txtDescription, "txtDescription");
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.TextChanged += new System.EventHandler(this.txtDescription_TextChanged);
            // 
            // txtStepname
            // 
            resources.ApplyResources(this.txtStepname, "txtStepname");
            this.txtStepname.Name = "txtStepname";
            this.txtStepname.TextChanged += new System.EventHandler(this.txtStepname_TextChanged);
            // 
            // btnDelete
            // 
            resources.ApplyResources(this.btnDelete, "btnDelete");
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnNew
            // 
            resources.ApplyResources(this.btnNew, "btnNew");
            this.btnNew.Name = "btnNew";
            this.btnNew.UseVisualStyleBackColor = true;
            this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
            // 
            // btnDown
            // 
            resources.ApplyResources(this.btnDown, "btnDown");
            this.btnDown.Name = "btnDown";
            this.btnDown.UseVisualStyleBackColor = true;
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // btnUp
            // 
            resources.ApplyResources(this.btnUp, "btnUp");
            this.btnUp.Name = "btnUp";
            this.btnUp.UseVisualStyleBackColor = true;
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnToggleSteps);
            this.groupBox1.Controls.Add(this.btnPaste);
            this.groupBox1.Controls.Add(this.btnCopy);
            this.groupBox1.Controls.Add(this.lboSteps);
            this.groupBox1.Controls.Add(this.txtStepname);
            this.groupBox1.Controls.Add(this.btnDelete);
            this.groupBox1.Controls.Add(this.btnNew);
            this.groupBox1.Controls.Add(this.btnDown);
            this.groupBox1.Controls.Add(this.btnUp);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // btnToggleSteps
            // 
            resources.ApplyResources(this.btnToggleSteps, "btnToggleSteps");
            this.btnToggleSteps.Name = "btnToggleSteps";
            this.btnToggleSteps.UseVisualStyleBackColor = true;
            this.btnToggleSteps.Click += new System.EventHandler(this.btnToggleSteps_Click);
            // 
            // btnPaste
            // 
            resources.ApplyResources(this.btnPaste, "btnPaste");
            this.btnPaste.Name = "btnPaste";
            this.btnPaste.UseVisualStyleBackColor = true;
            this.btnPaste.Click += new System.EventHandler(this.btnPaste_Click);
            // 
            // btnCopy
            // 
            resources.ApplyResources(this.btnCopy, "btnCopy");
            this.btnCopy.Name = "btnCopy";
            this.btnCopy.UseVisualStyleBackColor = true;
            this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
            // 
            // lboSteps
            // 
            this.lboSteps.FormattingEnabled = true;
            resources.ApplyResources(this.lboSteps, "lboSteps");
            this.lboSteps.Name = "lboSteps";
            this.lboSteps.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lboSteps_ItemCheck);
            this.lboSteps.SelectedIndexChanged += new System.EventHandler(this.lboSteps_SelectedIndexChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.groupBox5);
            this.groupBox2.Controls.Add(this.groupBox4);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.btnWriteDelete);
            this.groupBox5.Controls.Add(this.btnWriteDown);
            this.groupBox5.Controls.Add(this.btnWriteUp);
            this.groupBox5.Controls.Add(this.lboAdaptersWrite);
            this.groupBox5.Controls.Add(this.btnWriteAdd);
            this.groupBox5.Controls.Add(this.cboAdaptersWrite);
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // btnWriteDelete
            // 
            resources.ApplyResources(this.btnWriteDelete, "btnWriteDelete");
            this.btnWriteDelete.Name = "btnWriteDelete";
            this.btnWriteDelete.UseVisualStyleBackColor = true;
            this.btnWriteDelete.Click += new System.EventHandler(this.btnWriteDelete_Click);
            // 
            // btnWriteDown
            // 
            resources.ApplyResources(this.btnWriteDown, "btnWriteDown");
            this.btnWriteDown.Name = "btnWriteDown";
            this.btnWriteDown.UseVisualStyleBackColor = true;
            this.btnWriteDown.Click += new System.EventHandler(this.btnWriteDown_Click);
            // 
            // btnWriteUp
            // 
            resources.ApplyResources(this.btnWriteUp, "btnWriteUp");
            this.btnWriteUp.Name = "btnWriteUp";
            this.btnWriteUp.UseVisualStyleBackColor = true;
            this.btnWriteUp.Click += new System.EventHandler(this.btnWriteUp_Click);
            // 
            // lboAdaptersWrite
            // 
            this.lboAdaptersWrite.FormattingEnabled = true;
            resources.ApplyResources(this.lboAdaptersWrite, "lboAdaptersWrite");
            this.lboAdaptersWrite.Name = "lboAdaptersWrite";
            this.lboAdaptersWrite.SelectedIndexChanged += new System.EventHandler(this.lboAdaptersWrite_SelectedIndexChanged);
            // 
            // btnWriteAdd
            // 
            resources.ApplyResources(this.btnWriteAdd, "btnWriteAdd");
            this.btnWriteAdd.Name = "btnWriteAdd";
            this.btnWriteAdd.UseVisualStyleBackColor = true;
            this.btnWriteAdd.Click += new System.EventHandler(this.btnWriteAdd_Click);
            // 
            // cboAdaptersWrite
            // 
            this.cboAdaptersWrite.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboAdaptersWrite.FormattingEnabled = true;
            resources.ApplyResources(this.cboAdaptersWrite, "cboAdaptersWrite");
            this.cboAdaptersWrite.Name = "cboAdaptersWrite";
            this.cboAdaptersWrite.SelectedIndexChanged += new System.EventHandler(this.cboAdaptersWrite_SelectedIndexChanged);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.btnReadDelete);
            this.groupBox4.Controls.Add(this.btnReadDown);
            this.groupBox4.Controls.Add(this.btnReadUp);
            this.groupBox4.Controls.Add(this.lboAdaptersRead);
            this.groupBox4.Controls.Add(this.btnReadAdd);
            this.groupBox4.Controls.Add(this.cboAdaptersRead);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // btnReadDelete
            // 
            resources.ApplyResources(this.btnReadDelete, "btnReadDelete");
            this.btnReadDelete.Name = "btnReadDelete";
            this.btnReadDelete.UseVisualStyleBackColor = true;
            this.btnReadDelete.Click += new System.EventHandler(this.btnReadDelete_Click);
            // 
            // btnReadDown
            // 
            resources.ApplyResources(this.btnReadDown, "btnReadDown");
            this.btnReadDown.Name = "btnReadDown";
            this.btnReadDown.UseVisualStyleBackColor = true;
            this.btnReadDown.Click += new System.EventHandler(this.btnReadDown_Click);
            // 
            // btnReadUp
            // 
            resources.ApplyResources(this.btnReadUp, "btnReadUp");
            this.btnReadUp.Name = "btnReadUp";
            this.btnReadUp.UseVisualStyleBackColor = true;
            this.btnReadUp.Click += new System.EventHandler(this.btnReadUp_Click);
            // 
            // lboAdaptersRead
            // 
            this.lboAdaptersRead.FormattingEnabled = true;
            resources.ApplyResources(this.lboAdaptersRead, "lboAdaptersRead");
            this.lboAdaptersRead.Name = "lboAdaptersRead";
            this.lboAdaptersRead.SelectedIndexChanged += new System.EventHandler(this.lboAdaptersRead_SelectedIndexChanged);
            // 
            // btnReadAdd
            // 
            resources.ApplyResources(this.btnReadAdd, "btnReadAdd");
            this.btnReadAdd.Name = "btnReadAdd";
            this.btnReadAdd.UseVisualStyleBackColor = true;
            this.btnReadAdd.Click += new System.EventHandler(this.btnReadAdd_Click);
            // 
            // cboAdaptersRead
            // 
            this.cboAdaptersRead.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboAdaptersRead.FormattingEnabled = true;
            resources.ApplyResources(this.cboAdaptersRead, "cboAdaptersRead");
            this.cboAdaptersRead.Name = "cboAdaptersRead";
            this.cboAdaptersRead.SelectedIndexChanged += new System.EventHandler(this.cboAdaptersRead_SelectedIndexChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.txtDescription);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 500;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.chkIgnoreWarnings);
            resources.ApplyResources(this.groupBox6, "groupBox6");
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.TabStop = false;
            // 
            // chkIgnoreWarnings
            // 
            resources.ApplyResources(this.chkIgnoreWarnings, "chkIgnoreWarnings");
            this.chkIgnoreWarnings.Name = "chkIgnoreWarnings";
            this.chkIgnoreWarnings.UseVisualStyleBackColor = true;
            this.chkIgnoreWarnings.CheckedChanged += new System.EventHandler(this.chkIgnoreWarnings_CheckedChanged);
            // 
            // tabCtrlProperties
            // 
            this.tabCtrlProperties.Controls.Add(this.tabProperties);
            this.tabCtrlProperties.Controls.Add(this.tabLogging);
            resources.ApplyResources(this.tabCtrlProperties, "tabCtrlProperties");
            this.tabCtrlProperties.Name = "tabCtrlProperties";
            this.tabCtrlProperties.SelectedIndex = 0;
            // 
            // tabProperties
            // 
            this.tabProperties.Controls.Add(this.groupBox6);
            this.tabProperties.Controls.Add(this.groupBox3);
            resources.ApplyResources(this.tabProperties, "tabProperties");
            this.tabProperties.Name = "tabProperties";
            this.tabProperties.UseVisualStyleBackColor = true;
            // 
            // tabLogging
            // 
            this.tabLogging.Controls.Add(this.groupBox7);
            this.tabLogging.Controls.Add(this.txtLogText);
            resources.ApplyResources(this.tabLogging, "tabLogging");
            this.tabLogging.Name = "tabLogging";
            this.tabLogging.UseVisualStyleBackColor = true;
            // 
            // groupBox7
            // 
            resources.ApplyResources(this.groupBox7, "groupBox7");
            this.groupBox7.Controls.Add(this.chkStepEnd);
            this.groupBox7.Controls.Add(this.chkStepStart);
            this.groupBox7.Controls.Add(this.chkLogEachRow);
            this.groupBox7.Controls.Add(this.chkLogWarnings);
            this.groupBox7.Controls.Add(this.chkLogErrors);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.TabStop = false;
            // 
            // chkStepEnd
            // 
            resources.ApplyResources(this.chkStepEnd, "chkStepEnd");
            this.chkStepEnd.Name = "chkStepEnd";
            this.chkStepEnd.UseVisualStyleBackColor = true;
            this.chkStepEnd.CheckedChanged += new System.EventHandler(this.chkStepEnd_CheckedChanged);
            // 
            // chkStepStart
            // 
            resources.ApplyResources(this.chkStepStart, "chkStepStart");
            this.chkStepStart.Name = "chkStepStart";
            this.chkStepStart.UseVisualStyleBackColor = true;
            this.chkStepStart.CheckedChanged += new System.EventHandler(this.chkStepStart_CheckedChanged);
            // 
            // chkLogEachRow
            // 
            resources.ApplyResources(this.chkLogEachRow, "chkLogEachRow");
            this.chkLogEachRow.Name = "chkLogEachRow";
            this.chkLogEachRow.UseVisualStyleBackColor = true;
            this.chkLogEachRow.CheckedChanged += new System.EventHandler(this.chkLogEachRow_CheckedChanged);
            // 
            // chkLogWarnings
            // 
            resources.ApplyResources(this.chkLogWarnings, "chkLogWarnings");
            this.chkLogWarnings.Name = "chkLogWarnings";
            this.chkLogWarnings.UseVisualStyleBackColor = true;
            this.chkLogWarnings.CheckedChanged += new System.EventHandler(this.chkLogWarnings_CheckedChanged);
            // 
            // chkLogErrors
            // 
            resources.ApplyResources(this.chkLogErrors, "chkLogErrors");
            this.chkLogErrors.Name = "chkLogErrors";
            this.chkLogErrors.UseVisualStyleBackColor = true;
            this.chkLogErrors.CheckedChanged += new System.EventHandler(this.chkLogErrors_CheckedChanged);
            // 
            // txtLogText
            // 
            resources.ApplyResources(this.txtLogText, "txtLogText");
            this.txtLogText.Name = "txtLogText";
            this.txtLogText.TextChanged += new System.EventHandler(this.txtLogText_TextChanged);
            // 
            // frmModifySteps
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.tabCtrlProperties);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Name = "frmModifySteps";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmModifySteps_FormClosing);
            this.Load += new System.EventHandler(this.frmModifySteps_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.tabCtrlProperties.ResumeLayout(false);
            this.tabProperties.ResumeLayout(false);
            this.tabLogging.ResumeLayout(false);
            this.tabLogging.PerformLayout();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.TextBox txtDescription;
        private System.Windows.Forms.TextBox txtStepname;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Button btnNew;
        private System.Windows.Forms.Button btnDown;
        private System.Windows.Forms.Button btnUp;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ListBox lboAdaptersWrite;
        private System.Windows.Forms.ListBox lboAdaptersRead;
        private System.Windows.Forms.ComboBox cboAdaptersWrite;
        private System.Windows.Forms.ComboBox cboAdaptersRead;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.Button btnWriteDelete;
        private System.Windows.Forms.Button btnWriteDown;
        private System.Windows.Forms.Button btnWriteUp;
        private System.Windows.Forms.Button btnWriteAdd;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Button btnReadDelete;
        private System.Windows.Forms.Button btnReadDown;
        private System.Windows.Forms.Button btnReadUp;
        private System.Windows.Forms.Button btnReadAdd;
        private System.Windows.Forms.CheckedListBox lboSteps;
        private System.Windows.Forms.Button btnPaste;
        private System.Windows.Forms.Button btnCopy;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.CheckBox chkIgnoreWarnings;
        private System.Windows.Forms.Button btnToggleSteps;
        private System.Windows.Forms.TabControl tabCtrlProperties;
        private System.Windows.Forms.TabPage tabProperties;
        private System.Windows.Forms.TabPage tabLogging;
        private System.Windows.Forms.TextBox txtLogText;
        private System.Windows.Forms.CheckBox chkLogErrors;
        private System.Windows.Forms.CheckBox chkLogWarnings;
        private System.Windows.Forms.CheckBox chkLogEachRow;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.CheckBox chkStepStart;
        private System.Windows.Forms.CheckBox chkStepEnd;
    }
}
