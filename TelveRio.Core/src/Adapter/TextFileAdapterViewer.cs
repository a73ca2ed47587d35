/*
 * Shows a text file in a read-only rich text box, reading it through a TextFileAdapter, with a
 * panel above that lists the file path, row count and encoding. The caller sets Adapter, Filename
 * and optionally Step before the form loads. On load, the first LoadFileContent fills the box up
 * to the line cap. Read all then lifts the cap and reads the same file again. A context menu on
 * the box offers select all, copy and a search window that works on this box.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Text;

using TelveRio.Core;

namespace TelveRio.Core.Adapter
{
	/// <summary>
	/// Window that shows a text file read through its adapter, capped at maxDisplayRows lines until
	/// the user chooses to read all.
	/// </summary>
	public class TextFileAdapterViewer : BaseWindow
	{
		/// <summary>
		/// After Load this holds the adapter's row total. Read all then overwrites it with the
		/// reload's line count, but txtRows is not updated again.
		/// </summary>
		private int totalRows;
		/// <summary>
		/// A negative value removes the cap; btnReadAll sets -1. Zero shows no lines.
		/// </summary>
		private int maxDisplayRows = 100000;
		/// <summary>
		/// Only controls whether lblOnlyTest is visible.
		/// </summary>
		private bool onlyTest;
		private string step = string.Empty;
		private string filename = string.Empty;


		/// <summary>
		/// When not empty, it is added to the window title on load after " - ".
		/// </summary>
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

		/// <summary>
		/// Must be set before load. It is opened through the adapter, and its full path goes into
		/// txtFilename, which the open-folder button reads.
		/// </summary>
		public string Filename
		{
			get
			{
				return this.filename;
			}
			set
			{
				this.filename = value;
			}
		}

		/// <summary>
		/// Must be set before the form loads, because Load and LoadFileContent use it directly.
		/// </summary>
		public TextFileAdapter Adapter
		{
			get
			{
				return this.adapter;
			}
			set
			{
				this.adapter = value;
				// The test flag is taken when the adapter is assigned, so lblOnlyTest reflects
				// BaseAdapter.OnlyTest at that moment.
				this.onlyTest = BaseAdapter.OnlyTest;
			}
		}

		private TextFileAdapter adapter;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox txtDisplayRows;
		private System.Windows.Forms.TextBox txtRows;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtFilename;
		private System.Windows.Forms.Label lblRead;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnReadAll;
		private System.Windows.Forms.TextBox txtCodepage;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label lblOnlyTest;
		private System.Windows.Forms.Button btnOpenFolder;
		private System.Windows.Forms.RichTextBox textBox1;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem SelectAllToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem copyStrgCToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem searchToolStripMenuItem;

		public TextFileAdapterViewer()
		{
			this.InitializeComponent();
		}

		private void TextFileAdapterViewer_Load(object sender, EventArgs e)
		{
			this.LoadFileContent();
			// This replaces the count LoadFileContent just made, which stops at the cap. The
			// adapter's count covers the whole file, so the cap decision below uses the real size.
			this.totalRows = this.Adapter.AggregateRows;
			if (this.Adapter.FirstLineFieldNames)
			{
				// The header line holds field names rather than data, but it is still a line in
				// the file, so it is counted here.
				this.totalRows++;
			}
			this.txtRows.Text = this.totalRows.ToString();
			this.txtDisplayRows.Text = this.maxDisplayRows.ToString();
			// The read-all controls appear only when a positive cap actually cut lines off, e.g.
			// 250000 rows against 100000.
			if (this.maxDisplayRows > 0 && this.totalRows > this.maxDisplayRows)
			{
				this.txtDisplayRows.Visible = true;
				this.lblRead.Visible = true;
				this.btnReadAll.Visible = true;
			}
			else
			{
				this.txtDisplayRows.Visible = false;
				this.lblRead.Visible = false;
				this.btnReadAll.Visible = false;
			}
			this.lblOnlyTest.Visible = this.onlyTest;
			this.txtFilename.Text = Path.GetFullPath(this.Filename);
			// Shows the code page number, encoding name and body name, each taken from a fresh
			// GetEncoding call on the adapter's code page.
			this.txtCodepage.Text = Encoding.GetEncoding(this.Adapter.CodePage).CodePage.ToString() + ", " + Encoding.GetEncoding(this.Adapter.CodePage).EncodingName + ", " + Encoding.GetEncoding(this.Adapter.CodePage).BodyName;
			if (this.Step.Length != 0)
			{
				this.Text = this.Text + " - " + this.Step;
			}
			// The menu is attached to the box here, on load, rather than during designer setup.
			this.textBox1.ContextMenuStrip = this.contextMenuStrip1;
		}

		private void btnReadAll_Click(object sender, EventArgs e)
		{
			this.btnReadAll.Visible = false;
			this.lblRead.Visible = false;
			this.txtDisplayRows.Visible = false;
			// -1 makes LoadFileContent read to the end of the file.
			this.maxDisplayRows = -1;
			this.LoadFileContent();
		}

		private void btnOpenFolder_Click(object sender, EventArgs e)
		{
			// The folder path is quoted so that a path containing spaces reaches Explorer as one
			// argument.
			Process.Start("explorer.exe", "\"" + Path.GetDirectoryName(this.txtFilename.Text) + "\"");
		}

		/// <summary>
		/// Reads lines up to the cap into the text box. totalRows ends as the number of lines read,
		/// plus one when the cap stopped the loop.
		/// </summary>
		private void LoadFileContent()
		{
			// The previous cursor is saved so it can be put back once the lines are shown.
			Cursor cursor = this.Cursor;
			this.Cursor = Cursors.WaitCursor;
			List<string> list = new List<string>();
			StreamReader streamReader = this.Adapter.GetStreamReader(this.Filename, true);
			this.totalRows = 0;
			string text;
			// With a negative cap the first test fails, so every line is added. With a cap of zero
			// the first line already breaks.
			while ((text = streamReader.ReadLine()) != null)
			{
				this.totalRows++;
				// The check runs after counting, so with a cap of 100000 the 100001st line
				// triggers the break and exactly 100000 lines are shown.
				if (this.maxDisplayRows >= 0 && (this.totalRows > this.maxDisplayRows || this.maxDisplayRows <= 0))
				{
					break;
				}
				list.Add(text);
			}
			streamReader.Close();
			// Assigning Lines replaces the box's content, so a read-all reload does not append to
			// the capped view.
			this.textBox1.Lines = list.ToArray();
			this.Cursor = cursor;
		}

		private void searchToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The search window gets this box and the current selection as its starting search
			// text. It is owned by this window.
			new TextFileAdapterViewerSearch
			{
				TextBox = this.textBox1,
				SearchText = this.textBox1.SelectedText,
				Owner = this
			}.Show();
		}

		private void SelectAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.textBox1.SelectAll();
		}

		private void copyStrgCToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Clipboard.SetText rejects an empty string, so copy does nothing without a selection.
			if (!string.IsNullOrEmpty(this.textBox1.SelectedText))
			{
				Clipboard.SetText(this.textBox1.SelectedText);
			}
		}

		/// <summary>
		/// The components container holds the context menu strip, so disposing it also disposes the
		/// menu.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls, takes their text and layout from the form's resources, and wires
		/// the click handlers and the Load handler.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(TextFileAdapterViewer));
			this.panel1 = new System.Windows.Forms.Panel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnOpenFolder = new System.Windows.Forms.Button();
			this.lblOnlyTest = new System.Windows.Forms.Label();
			this.txtCodepage = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.btnReadAll = new System.Windows.Forms.Button();
			this.txtFilename = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txtDisplayRows = new System.Windows.Forms.TextBox();
			this.txtRows = new System.Windows.Forms.TextBox();
			this.lblRead = new System.Windows.Forms.Label();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.SelectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyStrgCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.searchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.textBox1 = new System.Windows.Forms.RichTextBox();
			this.panel1.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.contextMenuStrip1.SuspendLayout();
			base.SuspendLayout();
			this.panel1.Controls.Add(this.groupBox1);
			componentResourceManager.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			componentResourceManager.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.btnOpenFolder);
			this.groupBox1.Controls.Add(this.lblOnlyTest);
			this.groupBox1.Controls.Add(this.txtCodepage);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.btnReadAll);
			this.groupBox1.Controls.Add(this.txtFilename);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.txtDisplayRows);
			this.groupBox1.Controls.Add(this.txtRows);
			this.groupBox1.Controls.Add(this.lblRead);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			componentResourceManager.ApplyResources(this.btnOpenFolder, "btnOpenFolder");
			this.btnOpenFolder.Name = "btnOpenFolder";
			this.btnOpenFolder.UseVisualStyleBackColor = true;
			this.btnOpenFolder.Click += new System.EventHandler(this.btnOpenFolder_Click);
			componentResourceManager.ApplyResources(this.lblOnlyTest, "lblOnlyTest");
			this.lblOnlyTest.ForeColor = System.Drawing.Color.Red;
			this.lblOnlyTest.Name = "lblOnlyTest";
			componentResourceManager.ApplyResources(this.txtCodepage, "txtCodepage");
			this.txtCodepage.Name = "txtCodepage";
			this.txtCodepage.ReadOnly = true;
			componentResourceManager.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			componentResourceManager.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			componentResourceManager.ApplyResources(this.btnReadAll, "btnReadAll");
			this.btnReadAll.Name = "btnReadAll";
			this.btnReadAll.UseVisualStyleBackColor = true;
			this.btnReadAll.Click += new System.EventHandler(this.btnReadAll_Click);
			componentResourceManager.ApplyResources(this.txtFilename, "txtFilename");
			this.txtFilename.Name = "txtFilename";
			this.txtFilename.ReadOnly = true;
			componentResourceManager.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			this.txtDisplayRows.ForeColor = System.Drawing.Color.Red;
			componentResourceManager.ApplyResources(this.txtDisplayRows, "txtDisplayRows");
			this.txtDisplayRows.Name = "txtDisplayRows";
			this.txtDisplayRows.ReadOnly = true;
			componentResourceManager.ApplyResources(this.txtRows, "txtRows");
			this.txtRows.Name = "txtRows";
			this.txtRows.ReadOnly = true;
			this.lblRead.ForeColor = System.Drawing.Color.Red;
			componentResourceManager.ApplyResources(this.lblRead, "lblRead");
			this.lblRead.Name = "lblRead";
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.SelectAllToolStripMenuItem,
				this.copyStrgCToolStripMenuItem,
				this.searchToolStripMenuItem
			});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			componentResourceManager.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
			this.SelectAllToolStripMenuItem.Name = "SelectAllToolStripMenuItem";
			componentResourceManager.ApplyResources(this.SelectAllToolStripMenuItem, "SelectAllToolStripMenuItem");
			this.SelectAllToolStripMenuItem.Click += new System.EventHandler(this.SelectAllToolStripMenuItem_Click);
			this.copyStrgCToolStripMenuItem.Name = "copyStrgCToolStripMenuItem";
			componentResourceManager.ApplyResources(this.copyStrgCToolStripMenuItem, "copyStrgCToolStripMenuItem");
			this.copyStrgCToolStripMenuItem.Click += new System.EventHandler(this.copyStrgCToolStripMenuItem_Click);
			this.searchToolStripMenuItem.Name = "searchToolStripMenuItem";
			componentResourceManager.ApplyResources(this.searchToolStripMenuItem, "searchToolStripMenuItem");
			this.searchToolStripMenuItem.Click += new System.EventHandler(this.searchToolStripMenuItem_Click);
			this.textBox1.AcceptsTab = true;
			this.textBox1.DetectUrls = false;
			componentResourceManager.ApplyResources(this.textBox1, "textBox1");
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			componentResourceManager.ApplyResources(this, "$this");
			base.Controls.Add(this.textBox1);
			base.Controls.Add(this.panel1);
			base.Name = "TextFileAdapterViewer";
			base.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.TextFileAdapterViewer_Load);
			this.panel1.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.contextMenuStrip1.ResumeLayout(false);
			base.ResumeLayout(false);
		}
	}
}
