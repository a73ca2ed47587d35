/*
 * A read-only view of name/value pairs, with an optional extension group below it. AddData inserts
 * or replaces a pair and then redraws every pair as a "name : value" line, with names padded to
 * the longest name ever added. On Load, the content group fills the control, or, when
 * ShowExtension is set, the parent's area is split, with two thirds for content and a third for
 * the extension.
 */
using TelveRio.Core;
using TelveRio.Core.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TelveRio.Core.Controls
{
	/// <summary>
	/// Summary description for FHSendDataInformation.
	/// </summary>
	public class FHSendDataInformation : UserControl
	{
		/// <summary>
		/// Only grows: Clear leaves it unchanged, so padding stays at the longest name seen so far.
		/// </summary>
		private int nameLength;
		private bool showExtension;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox grpContent;
		private System.Windows.Forms.TextBox txtContent;
		private System.Windows.Forms.GroupBox grpExtension;
		private System.Windows.Forms.Label lblExtension;
		private Dictionary<string, string> dataList = new Dictionary<string, string>();


		public FHSendDataInformation()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

        
		private void FHSendDataInformation_Load(object sender, System.EventArgs e)
		{
			this.grpExtension.Visible = ShowExtension;

			// ShowExtension is read only here, so it must be set before the control loads.
			if(ShowExtension == false)
			{
				this.grpContent.Dock = DockStyle.Fill;
			}
			else
			{
				// Example: a parent 300 pixels high gives content a height of 200, and the
				// extension a top of 205 and a height of 90; integer division drops remainders.
				int h = this.Parent.Height;
				int w = this.Parent.Width;

				

				this.grpContent.Location= new Point(1, 1);
				this.grpContent.Width = w-10;
				this.grpContent.Height = (h/3)*2;


				this.grpExtension.Location= new Point(1, ((h/3)*2) + 5);
				this.grpExtension.Width = w-10;
				this.grpExtension.Height = (h/3) - 10;

			}

		}

		public void AddData(string name, string value)
		{
			nameLength = System.Math.Max(nameLength, name.Length);

			if(dataList.ContainsKey(name) == false)
			{
				dataList.Add(name, value);
			}
			else
			{
				dataList[name] = value;
			}

			UpdateContent();
		}

		public void Clear()
		{
			dataList.Clear();	
			UpdateContent();
		}

		public bool ShowExtension
		{
			set => showExtension = value;

			get => showExtension;
		}


		private void UpdateContent()
		{
			string val = string.Empty;
			// This local shadows the txtContent field, which is therefore reached through this.
			string txtContent = string.Empty;
			foreach(KeyValuePair<string, string> pair in dataList)
			{
				// Example: with nameLength 5, the pair ("Id", "42") becomes "Id    : 42" followed
				// by a newline; lines follow the dictionary's enumeration order.
				val = string.Format("{0} : {1}{2}", pair.Key.PadRight(nameLength), pair.Value, System.Environment.NewLine);
				txtContent = txtContent + val;
			}
			this.txtContent.Text =  txtContent;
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FHSendDataInformation));
			this.grpContent = new System.Windows.Forms.GroupBox();
			this.txtContent = new System.Windows.Forms.TextBox();
			this.grpExtension = new System.Windows.Forms.GroupBox();
			this.lblExtension = new System.Windows.Forms.Label();
			this.grpContent.SuspendLayout();
			this.grpExtension.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpContent
			// 
			this.grpContent.Controls.Add(this.txtContent);
			resources.ApplyResources(this.grpContent, "grpContent");
			this.grpContent.Name = "grpContent";
			this.grpContent.TabStop = false;
			// 
			// txtContent
			// 
			resources.ApplyResources(this.txtContent, "txtContent");
			this.txtContent.Name = "txtContent";
			this.txtContent.ReadOnly = true;
			// 
			// grpExtension
			// 
			this.grpExtension.Controls.Add(this.lblExtension);
			resources.ApplyResources(this.grpExtension, "grpExtension");
			this.grpExtension.Name = "grpExtension";
			this.grpExtension.TabStop = false;
			// 
			// lblExtension
			// 
			resources.ApplyResources(this.lblExtension, "lblExtension");
			this.lblExtension.Name = "lblExtension";
			// 
			// FHSendDataInformation
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.grpExtension);
			this.Controls.Add(this.grpContent);
			this.Name = "FHSendDataInformation";
			this.Load += new System.EventHandler(this.FHSendDataInformation_Load);
			this.grpContent.ResumeLayout(false);
			this.grpContent.PerformLayout();
			this.grpExtension.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
