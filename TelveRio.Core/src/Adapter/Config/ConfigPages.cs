using System;
using System.Windows.Forms;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Adapter
{
	/// <summary>
	/// Parts that the adapter dialogs share: the settings panel on a first tab, further tabs, a
	/// file name row, and the page with the adapter's fields beside the chosen field's details.
	/// </summary>
	internal static class ConfigPages
	{
		/// <summary>
		/// Moves the settings panel that FHSettingsPanel.Attach put on the form onto a first tab
		/// and returns the tabs, so that further pages can follow.
		/// </summary>
		public static TabControl Tabs(Form form, FHSettingsPanel panel)
		{
			TabControl tabs = new TabControl();
			tabs.Dock = DockStyle.Fill;
			form.Controls.Remove(panel);
			form.Controls.Add(tabs);
			// The tabs fill what the button row leaves, so they dock last.
			tabs.BringToFront();
			AddPage(tabs, RM.GetString("ConfigPages_1000"), panel);
			form.ClientSize = new System.Drawing.Size(600, 460);
			return tabs;
		}

		public static TabPage AddPage(TabControl tabs, string title, Control content)
		{
			TabPage page = new TabPage(title);
			content.Dock = DockStyle.Fill;
			page.Controls.Add(content);
			tabs.TabPages.Add(page);
			return page;
		}

		/// <summary>
		/// Adds the fields page: the adapter's fields on the left, the chosen one on the right in
		/// detail (its properties when detail is null). The buttons go above the list.
		/// </summary>
		public static ListBox AddFields(TabControl tabs, Control detail, Action<Field> show, params Button[] buttons)
		{
			if (detail == null)
			{
				FHPropertyGrid grid = new FHPropertyGrid();
				grid.Dock = DockStyle.Fill;
				// The default value is chosen below the properties: typed in, or a field of a preceding adapter.
				FHSelectDefaultValue defaultValue = new FHSelectDefaultValue();
				defaultValue.Dock = DockStyle.Bottom;
				detail = new Panel();
				detail.Controls.Add(grid);
				detail.Controls.Add(defaultValue);
				show = delegate(Field field)
				{
					grid.SelectedObject = field;
					defaultValue.Adapter = field == null ? null : field.Adapter;
					defaultValue.Field = field;
				};
			}
			SplitContainer split = new SplitContainer();
			ListBox list = new ListBox();
			list.Dock = DockStyle.Fill;
			list.IntegralHeight = false;
			split.Panel1.Controls.Add(list);
			if (buttons.Length > 0)
			{
				FlowLayoutPanel row = new FlowLayoutPanel();
				row.Dock = DockStyle.Top;
				row.AutoSize = true;
				row.Controls.AddRange(buttons);
				split.Panel1.Controls.Add(row);
			}
			detail.Dock = DockStyle.Fill;
			split.Panel2.Controls.Add(detail);
			list.SelectedIndexChanged += delegate { show(list.SelectedItem as Field); };
			AddPage(tabs, RM.GetString("ConfigPages_1001"), split);
			return list;
		}

		public static void FillFields(ListBox list, BaseAdapter adapter)
		{
			list.Items.Clear();
			foreach (Field field in adapter.Fields)
			{
				list.Items.Add(field);
			}
			if (list.Items.Count > 0)
			{
				list.SelectedIndex = 0;
			}
		}

		/// <summary>A file name row: the name and a button that chooses the file.</summary>
		public static TextBox AddFile(FHSettingsPanel panel, string label, bool save)
		{
			TextBox text = new TextBox();
			text.Dock = DockStyle.Fill;
			Button browse = Button("...", null);
			browse.Width = 30;
			browse.Dock = DockStyle.Right;
			browse.Click += delegate
			{
				FileDialog dialog = save ? (FileDialog)new SaveFileDialog() : new OpenFileDialog();
				dialog.FileName = text.Text;
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					text.Text = dialog.FileName;
				}
				dialog.Dispose();
			};
			Panel row = new Panel();
			row.Height = browse.Height;
			row.Controls.Add(text);
			row.Controls.Add(browse);
			panel.Add(label, row);
			return text;
		}

		public static TextBox AddLines(FHSettingsPanel panel, string label)
		{
			TextBox text = panel.AddText(label);
			text.Multiline = true;
			text.AcceptsReturn = true;
			text.ScrollBars = ScrollBars.Vertical;
			text.Height = 60;
			return text;
		}

		/// <summary>Shows or hides a settings row: the editor and its label.</summary>
		public static void ShowRow(FHSettingsPanel panel, Control editor, bool visible)
		{
			Control row = editor.Parent is FHSettingsPanel ? editor : editor.Parent;
			row.Visible = visible;
			panel.GetControlFromPosition(0, panel.GetRow(row)).Visible = visible;
		}

		public static Button Button(string text, EventHandler click)
		{
			Button button = new Button();
			button.Text = text;
			button.AutoSize = true;
			if (click != null)
			{
				button.Click += click;
			}
			return button;
		}

		/// <summary>The lines of a text box without empty ones, or null when none is left.</summary>
		public static System.Collections.Generic.List<string> Lines(TextBox text)
		{
			System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();
			foreach (string line in text.Lines)
			{
				if (line.Length > 0)
				{
					lines.Add(line);
				}
			}
			return lines.Count == 0 ? null : lines;
		}
	}
}
