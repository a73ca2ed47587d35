namespace TelveRio.Core.Controls
{
    partial class FHTestData
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FHTestData));
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.chkUnique = new System.Windows.Forms.CheckBox();
            this.cboRandomValueType = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.panelDateTime = new System.Windows.Forms.Panel();
            this.chkUseTime = new System.Windows.Forms.CheckBox();
            this.chkUseDate = new System.Windows.Forms.CheckBox();
            this.lblDateTimeBis = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.txtTimeTo = new System.Windows.Forms.MaskedTextBox();
            this.txtDateTo = new System.Windows.Forms.MaskedTextBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.txtDateFrom = new System.Windows.Forms.MaskedTextBox();
            this.txtTimeFrom = new System.Windows.Forms.MaskedTextBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.label12 = new System.Windows.Forms.Label();
            this.panelNumber = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtNumberTo = new System.Windows.Forms.TextBox();
            this.txtNumberFrom = new System.Windows.Forms.TextBox();
            this.panelList = new System.Windows.Forms.Panel();
            this.btnListDelete = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.lboListValues = new System.Windows.Forms.ListBox();
            this.btnAddDialog = new System.Windows.Forms.Button();
            this.txtListValue = new System.Windows.Forms.TextBox();
            this.btnListAdd = new System.Windows.Forms.Button();
            this.panelString = new System.Windows.Forms.Panel();
            this.label7 = new System.Windows.Forms.Label();
            this.chkFixedLength = new System.Windows.Forms.CheckBox();
            this.txtCharsToUse = new System.Windows.Forms.TextBox();
            this.lblBis = new System.Windows.Forms.Label();
            this.txtLenTo = new System.Windows.Forms.TextBox();
            this.txtLenForm = new System.Windows.Forms.TextBox();
            this.panelDefaultValue = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.txtDefaultValue = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panelDateTime.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.panelNumber.SuspendLayout();
            this.panelList.SuspendLayout();
            this.panelString.SuspendLayout();
            this.panelDefaultValue.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.chkUnique);
            this.groupBox2.Controls.Add(this.cboRandomValueType);
            this.groupBox2.Controls.Add(this.groupBox1);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // chkUnique
            // 
            resources.ApplyResources(this.chkUnique, "chkUnique");
            this.chkUnique.Name = "chkUnique";
            this.chkUnique.UseVisualStyleBackColor = true;
            this.chkUnique.CheckedChanged += new System.EventHandler(this.chkUnique_CheckedChanged);
            // 
            // cboRandomValueType
            // 
            this.cboRandomValueType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboRandomValueType.FormattingEnabled = true;
            resources.ApplyResources(this.cboRandomValueType, "cboRandomValueType");
            this.cboRandomValueType.Name = "cboRandomValueType";
            this.cboRandomValueType.SelectedIndexChanged += new System.EventHandler(this.cboRandomValueType_SelectedIndexChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.panelDateTime);
            this.groupBox1.Controls.Add(this.panelNumber);
            this.groupBox1.Controls.Add(this.panelList);
            this.groupBox1.Controls.Add(this.panelString);
            this.groupBox1.Controls.Add(this.panelDefaultValue);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // panelDateTime
            // 
            this.panelDateTime.Controls.Add(this.chkUseTime);
            this.panelDateTime.Controls.Add(this.chkUseDate);
            this.panelDateTime.Controls.Add(this.lblDateTimeBis);
            this.panelDateTime.Controls.Add(this.groupBox4);
            this.panelDateTime.Controls.Add(this.groupBox3);
            this.panelDateTime.Controls.Add(this.groupBox5);
            resources.ApplyResources(this.panelDateTime, "panelDateTime");
            this.panelDateTime.Name = "panelDateTime";
            // 
            // chkUseTime
            // 
            resources.ApplyResources(this.chkUseTime, "chkUseTime");
            this.chkUseTime.Name = "chkUseTime";
            this.chkUseTime.UseVisualStyleBackColor = true;
            this.chkUseTime.CheckedChanged += new System.EventHandler(this.chkUseTime_CheckedChanged);
            // 
            // chkUseDate
            // 
            resources.ApplyResources(this.chkUseDate, "chkUseDate");
            this.chkUseDate.Name = "chkUseDate";
            this.chkUseDate.UseVisualStyleBackColor = true;
            this.chkUseDate.CheckedChanged += new System.EventHandler(this.chkUseDate_CheckedChanged);
            // 
            // lblDateTimeBis
            // 
            resources.ApplyResources(this.lblDateTimeBis, "lblDateTimeBis");
            this.lblDateTimeBis.Name = "lblDateTimeBis";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.txtTimeTo);
            this.groupBox4.Controls.Add(this.txtDateTo);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // txtTimeTo
            // 
            resources.ApplyResources(this.txtTimeTo, "txtTimeTo");
            this.txtTimeTo.Name = "txtTimeTo";
            this.txtTimeTo.ValidatingType = typeof(System.DateTime);
            this.txtTimeTo.Validating += new System.ComponentModel.CancelEventHandler(this.txtTimeTo_Validating);
            // 
            // txtDateTo
            // 
            resources.ApplyResources(this.txtDateTo, "txtDateTo");
            this.txtDateTo.Name = "txtDateTo";
            this.txtDateTo.ValidatingType = typeof(System.DateTime);
            this.txtDateTo.Validating += new System.ComponentModel.CancelEventHandler(this.txtDateTo_Validating);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.txtDateFrom);
            this.groupBox3.Controls.Add(this.txtTimeFrom);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // txtDateFrom
            // 
            resources.ApplyResources(this.txtDateFrom, "txtDateFrom");
            this.txtDateFrom.Name = "txtDateFrom";
            this.txtDateFrom.ValidatingType = typeof(System.DateTime);
            this.txtDateFrom.Validating += new System.ComponentModel.CancelEventHandler(this.txtDateFrom_Validating);
            // 
            // txtTimeFrom
            // 
            resources.ApplyResources(this.txtTimeFrom, "txtTimeFrom");
            this.txtTimeFrom.Name = "txtTimeFrom";
            this.txtTimeFrom.ValidatingType = typeof(System.DateTime);
            this.txtTimeFrom.Validating += new System.ComponentModel.CancelEventHandler(this.txtTimeFrom_Validating);
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.label12);
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // panelNumber
            // 
            this.panelNumber.Controls.Add(this.label4);
            this.panelNumber.Controls.Add(this.label6);
            this.panelNumber.Controls.Add(this.label5);
            this.panelNumber.Controls.Add(this.label3);
            this.panelNumber.Controls.Add(this.txtNumberTo);
            this.panelNumber.Controls.Add(this.txtNumberFrom);
            resources.ApplyResources(this.panelNumber, "panelNumber");
            this.panelNumber.Name = "panelNumber";
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            this.label6.Click += new System.EventHandler(this.label6_Click);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            this.label5.Click += new System.EventHandler(this.label5_Click);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            this.label3.Click += new System.EventHandler(this.label3_Click);
            // 
            // txtNumberTo
            // 
            resources.ApplyResources(this.txtNumberTo, "txtNumberTo");
            this.txtNumberTo.Name = "txtNumberTo";
            this.txtNumberTo.TextChanged += new System.EventHandler(this.txtNumberTo_TextChanged);
            this.txtNumberTo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtNumberTo_KeyPress);
            // 
            // txtNumberFrom
            // 
            resources.ApplyResources(this.txtNumberFrom, "txtNumberFrom");
            this.txtNumberFrom.Name = "txtNumberFrom";
            this.txtNumberFrom.TextChanged += new System.EventHandler(this.txtNumberFrom_TextChanged);
            this.txtNumberFrom.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtNumberFrom_KeyPress);
            // 
            // panelList
            // 
            this.panelList.Controls.Add(this.btnListDelete);
            this.panelList.Controls.Add(this.label8);
            this.panelList.Controls.Add(this.lboListValues);
            this.panelList.Controls.Add(this.btnAddDialog);
            this.panelList.Controls.Add(this.txtListValue);
            this.panelList.Controls.Add(this.btnListAdd);
            resources.ApplyResources(this.panelList, "panelList");
            this.panelList.Name = "panelList";
            // 
            // btnListDelete
            // 
            resources.ApplyResources(this.btnListDelete, "btnListDelete");
            this.btnListDelete.Name = "btnListDelete";
            this.btnListDelete.UseVisualStyleBackColor = true;
            this.btnListDelete.Click += new System.EventHandler(this.btnListDelete_Click);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // lboListValues
            // 
            this.lboListValues.FormattingEnabled = true;
            resources.ApplyResources(this.lboListValues, "lboListValues");
            this.lboListValues.Name = "lboListValues";
            // 
            // btnAddDialog
            // 
            resources.ApplyResources(this.btnAddDialog, "btnAddDialog");
            this.btnAddDialog.Name = "btnAddDialog";
            this.btnAddDialog.UseVisualStyleBackColor = true;
            this.btnAddDialog.Click += new System.EventHandler(this.btnAddDialog_Click);
            // 
            // txtListValue
            // 
            resources.ApplyResources(this.txtListValue, "txtListValue");
            this.txtListValue.Name = "txtListValue";
            // 
            // btnListAdd
            // 
            resources.ApplyResources(this.btnListAdd, "btnListAdd");
            this.btnListAdd.Name = "btnListAdd";
            this.btnListAdd.UseVisualStyleBackColor = true;
            this.btnListAdd.Click += new System.EventHandler(this.btnListAdd_Click);
            // 
            // panelString
            // 
            this.panelString.Controls.Add(this.label7);
            this.panelString.Controls.Add(this.chkFixedLength);
            this.panelString.Controls.Add(this.txtCharsToUse);
            this.panelString.Controls.Add(this.lblBis);
            this.panelString.Controls.Add(this.txtLenTo);
            this.panelString.Controls.Add(this.txtLenForm);
            resources.ApplyResources(this.panelString, "panelString");
            this.panelString.Name = "panelString";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // chkFixedLength
            // 
            resources.ApplyResources(this.chkFixedLength, "chkFixedLength");
            this.chkFixedLength.Name = "chkFixedLength";
            this.chkFixedLength.UseVisualStyleBackColor = true;
            this.chkFixedLength.CheckedChanged += new System.EventHandler(this.chkFixedLength_CheckedChanged);
            // 
            // txtCharsToUse
            // 
            resources.ApplyResources(this.txtCharsToUse, "txtCharsToUse");
            this.txtCharsToUse.Name = "txtCharsToUse";
            this.txtCharsToUse.TextChanged += new System.EventHandler(this.txtCharsToUse_TextChanged);
            this.txtCharsToUse.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtCharsToUse_KeyPress);
            // 
            // lblBis
            // 
            resources.ApplyResources(this.lblBis, "lblBis");
            this.lblBis.Name = "lblBis";
            // 
            // txtLenTo
            // 
            resources.ApplyResources(this.txtLenTo, "txtLenTo");
            this.txtLenTo.Name = "txtLenTo";
            this.txtLenTo.TextChanged += new System.EventHandler(this.txtLenTo_TextChanged);
            this.txtLenTo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtLenTo_KeyPress);
            // 
            // txtLenForm
            // 
            resources.ApplyResources(this.txtLenForm, "txtLenForm");
            this.txtLenForm.Name = "txtLenForm";
            this.txtLenForm.TextChanged += new System.EventHandler(this.txtLenForm_TextChanged);
            this.txtLenForm.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtLenForm_KeyPress);
            // 
            // panelDefaultValue
            // 
            this.panelDefaultValue.Controls.Add(this.label2);
            this.panelDefaultValue.Controls.Add(this.txtDefaultValue);
            this.panelDefaultValue.Controls.Add(this.label1);
            resources.ApplyResources(this.panelDefaultValue, "panelDefaultValue");
            this.panelDefaultValue.Name = "panelDefaultValue";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // txtDefaultValue
            // 
            resources.ApplyResources(this.txtDefaultValue, "txtDefaultValue");
            this.txtDefaultValue.Name = "txtDefaultValue";
            this.txtDefaultValue.TextChanged += new System.EventHandler(this.txtDefaultValue_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // FHTestData
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Name = "FHTestData";
            this.Load += new System.EventHandler(this.FHTestData_Load);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.panelDateTime.ResumeLayout(false);
            this.panelDateTime.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.panelNumber.ResumeLayout(false);
            this.panelNumber.PerformLayout();
            this.panelList.ResumeLayout(false);
            this.panelList.PerformLayout();
            this.panelString.ResumeLayout(false);
            this.panelString.PerformLayout();
            this.panelDefaultValue.ResumeLayout(false);
            this.panelDefaultValue.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox chkUnique;
        private System.Windows.Forms.ComboBox cboRandomValueType;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Panel panelDateTime;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label lblDateTimeBis;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.MaskedTextBox txtTimeTo;
        private System.Windows.Forms.MaskedTextBox txtDateTo;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.MaskedTextBox txtDateFrom;
        private System.Windows.Forms.MaskedTextBox txtTimeFrom;
        private System.Windows.Forms.Panel panelNumber;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtNumberTo;
        private System.Windows.Forms.TextBox txtNumberFrom;
        private System.Windows.Forms.Panel panelList;
        private System.Windows.Forms.Button btnAddDialog;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button btnListDelete;
        private System.Windows.Forms.Button btnListAdd;
        private System.Windows.Forms.TextBox txtListValue;
        private System.Windows.Forms.ListBox lboListValues;
        private System.Windows.Forms.Panel panelString;
        private System.Windows.Forms.CheckBox chkFixedLength;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtCharsToUse;
        private System.Windows.Forms.Label lblBis;
        private System.Windows.Forms.TextBox txtLenTo;
        private System.Windows.Forms.TextBox txtLenForm;
        private System.Windows.Forms.Panel panelDefaultValue;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtDefaultValue;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox chkUseTime;
        private System.Windows.Forms.CheckBox chkUseDate;
    }
}
