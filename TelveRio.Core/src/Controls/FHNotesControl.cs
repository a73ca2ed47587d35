/*
 * A notes editor made of a text box inside a group box, whose Text property reads and writes the
 * text box rather than the control's own caption.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TelveRio.Core.Controls
{
	/// <summary>
	/// Summary description for NotesControl.
	/// </summary>
	public class FHNotesControl : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox txtNotes;

		public FHNotesControl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// The group box is docked to fill when the control loads, not in InitializeComponent.
		/// </summary>
		private void FHNotesControl_Load(object sender, EventArgs e)
		{
			this.groupBox1.Dock = DockStyle.Fill;
		}

		/// <summary>
		/// Hides UserControl.Text without overriding it, so code holding a Control reference still
		/// gets the base caption.
		/// </summary>
		public string Text
		{
			get
			{
				return this.txtNotes.Text;
			}
			set
			{
				this.txtNotes.Text = value;
			}
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FHNotesControl));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.txtNotes = new System.Windows.Forms.TextBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.txtNotes);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// txtNotes
			// 
			this.txtNotes.AcceptsReturn = true;
			this.txtNotes.AcceptsTab = true;
			resources.ApplyResources(this.txtNotes, "txtNotes");
			this.txtNotes.Name = "txtNotes";
			// 
			// FHNotesControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox1);
			this.Name = "FHNotesControl";
			this.Load += new System.EventHandler(this.FHNotesControl_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
