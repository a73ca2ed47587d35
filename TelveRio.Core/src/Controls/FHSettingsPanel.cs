using System;
using System.Windows.Forms;

namespace TelveRio.Core.Controls
{
	/// <summary>
	/// The shape that the settings dialogs share: one row a setting (label and editor) above OK and
	/// Cancel. The dialog fills the editors when it loads and applies them on OK.
	/// </summary>
	public class FHSettingsPanel : TableLayoutPanel
	{
		public FHSettingsPanel()
		{
			this.ColumnCount = 2;
			this.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			this.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.Dock = DockStyle.Fill;
			this.AutoScroll = true;
			this.Padding = new Padding(6);
		}

		/// <summary>
		/// Puts a settings panel with OK and Cancel on the form: fill runs when the form loads, apply
		/// when OK is pressed; the form then closes with OK.
		/// </summary>
		public static FHSettingsPanel Attach(Form form, Action fill, Action apply)
		{
			FHSettingsPanel panel = new FHSettingsPanel();
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.FlowDirection = FlowDirection.RightToLeft;
			buttons.Dock = DockStyle.Bottom;
			buttons.AutoSize = true;
			Button cancel = new Button();
			cancel.Name = "btnCancel";
			cancel.Text = RM.GetString("FHSettingsPanel_1001");
			cancel.DialogResult = DialogResult.Cancel;
			Button ok = new Button();
			ok.Name = "btnOK";
			ok.Text = RM.GetString("FHSettingsPanel_1000");
			ok.Click += delegate
			{
				apply();
				form.DialogResult = DialogResult.OK;
			};
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			form.Controls.Add(panel);
			form.Controls.Add(buttons);
			form.AcceptButton = ok;
			form.CancelButton = cancel;
			form.ClientSize = new System.Drawing.Size(420, 260);
			form.Load += delegate { fill(); };
			return panel;
		}

		public T Add<T>(string label, T editor) where T : Control
		{
			Label text = new Label();
			text.Text = label;
			text.AutoSize = true;
			text.Anchor = AnchorStyles.Left;
			editor.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.RowCount = this.RowCount + 1;
			this.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			this.Controls.Add(text, 0, this.RowCount - 1);
			this.Controls.Add(editor, 1, this.RowCount - 1);
			return editor;
		}

		public TextBox AddText(string label)
		{
			return Add(label, new TextBox());
		}

		public CheckBox AddCheck(string label)
		{
			return Add(label, new CheckBox());
		}

		public NumericUpDown AddNumber(string label, decimal minimum, decimal maximum)
		{
			NumericUpDown number = new NumericUpDown();
			number.Minimum = minimum;
			number.Maximum = maximum;
			return Add(label, number);
		}

		/// <summary>
		/// An editor over the whole width that takes the free height (text blocks, lists, grids);
		/// a label, when given, stands in the row above it.
		/// </summary>
		public T AddFill<T>(string label, T editor) where T : Control
		{
			if (label != null)
			{
				Label text = new Label();
				text.Text = label;
				text.AutoSize = true;
				this.RowCount = this.RowCount + 1;
				this.RowStyles.Add(new RowStyle(SizeType.AutoSize));
				this.Controls.Add(text, 0, this.RowCount - 1);
				this.SetColumnSpan(text, 2);
			}
			editor.Dock = DockStyle.Fill;
			this.RowCount = this.RowCount + 1;
			this.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.Controls.Add(editor, 0, this.RowCount - 1);
			this.SetColumnSpan(editor, 2);
			return editor;
		}

		/// <summary>A text of several lines over the whole width.</summary>
		public TextBox AddTextBlock(string label)
		{
			TextBox block = new TextBox();
			block.Multiline = true;
			block.AcceptsReturn = true;
			block.ScrollBars = ScrollBars.Both;
			block.WordWrap = false;
			return AddFill(label, block);
		}

		/// <summary>
		/// A table whose rows the user adds and deletes. A column is given as its header text (a
		/// text column) or as a ready DataGridViewColumn.
		/// </summary>
		public DataGridView AddGrid(string label, params object[] columns)
		{
			DataGridView grid = new DataGridView();
			grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			foreach (object column in columns)
			{
				DataGridViewColumn gridColumn = column as DataGridViewColumn;
				if (gridColumn == null)
				{
					gridColumn = new DataGridViewTextBoxColumn();
					gridColumn.HeaderText = (string)column;
				}
				grid.Columns.Add(gridColumn);
			}
			return AddFill(label, grid);
		}

		/// <summary>The name of a definition parameter: typed, or picked from the parameters.</summary>
		public ComboBox AddParameter(string label)
		{
			ComboBox combo = new ComboBox();
			foreach (Parameter parameter in Config.Parameters)
			{
				combo.Items.Add(parameter.Name);
			}
			return Add(label, combo);
		}

		/// <summary>A drop-down list of fixed items, such as the names of an enum.</summary>
		public ComboBox AddChoice(string label, params object[] items)
		{
			ComboBox combo = new ComboBox();
			combo.DropDownStyle = ComboBoxStyle.DropDownList;
			combo.Items.AddRange(items);
			return Add(label, combo);
		}
	}
}
