/*
 * Finds successive occurrences of the typed text in a caller-supplied RichTextBox, selecting and
 * scrolling to each match. The search offset persists between Find Next clicks, so repeated clicks
 * walk forward through the text; TextBox must be assigned before the first click.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using TelveRio.Core;


namespace TelveRio.Core.Adapter
{
	public class TextFileAdapterViewerSearch : BaseWindow
	{
		public RichTextBox TextBox
		{
			get
			{
				return this.textBox;
			}
			set
			{
				this.textBox = value;
			}
		}

		public string SearchText
		{
			get
			{
				return this.txtSearch.Text;
			}
			set
			{
				this.txtSearch.Text = value;
			}
		}

		private RichTextBox textBox;

		/// <summary>
		/// Offset where the next search starts; after a miss it is -1, which the next click resets
		/// to 0 so searching restarts from the beginning.
		/// </summary>
		private int searchPosition;

		private IContainer components;
		private TextBox txtSearch;
		private Button btnFindNext;
		private CheckBox chkIgnoreCase;

		public TextFileAdapterViewerSearch()
		{
			this.InitializeComponent();
		}

		private void TextFileAdapterViewerSearch_Load(object sender, EventArgs e)
		{
		}

		private void btnFindNext_Click(object sender, EventArgs e)
		{
			if (this.searchPosition < 0)
			{
				this.searchPosition = 0;
			}
			StringComparison comparisonType = this.chkIgnoreCase.Checked ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
			this.searchPosition = this.TextBox.Text.IndexOf(this.SearchText, this.searchPosition, comparisonType);
			if (this.searchPosition < 0)
			{
				MessageBox.Show(RM.GetString("TextFileAdapterViewerSearch_1000", new object[0]), Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}
			this.TextBox.SelectionStart = this.searchPosition;
			this.TextBox.SelectionLength = this.SearchText.Length;
			// Keeps the highlight visible while focus stays on this search window.
			this.TextBox.HideSelection = false;
			this.TextBox.ScrollToCaret();
			// Skips the whole match, e.g. a three-character hit at 10 moves the next start to 13,
			// so overlapping matches are not found.
			this.searchPosition += this.SearchText.Length;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(TextFileAdapterViewerSearch));
			this.txtSearch = new TextBox();
			this.btnFindNext = new Button();
			this.chkIgnoreCase = new CheckBox();
			base.SuspendLayout();
			componentResourceManager.ApplyResources(this.txtSearch, "txtSearch");
			this.txtSearch.Name = "txtSearch";
			componentResourceManager.ApplyResources(this.btnFindNext, "btnFindNext");
			this.btnFindNext.Name = "btnFindNext";
			this.btnFindNext.UseVisualStyleBackColor = true;
			this.btnFindNext.Click += new EventHandler(this.btnFindNext_Click);
			componentResourceManager.ApplyResources(this.chkIgnoreCase, "chkIgnoreCase");
			this.chkIgnoreCase.Name = "chkIgnoreCase";
			this.chkIgnoreCase.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this, "$this");
			base.Controls.Add(this.chkIgnoreCase);
			base.Controls.Add(this.btnFindNext);
			base.Controls.Add(this.txtSearch);
			base.FormBorderStyle = FormBorderStyle.FixedSingle;
			base.Name = "TextFileAdapterViewerSearch";
			this.Load += new EventHandler(this.TextFileAdapterViewerSearch_Load);
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
