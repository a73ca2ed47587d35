/*
 * Edits an HFormat: target data type, alignment, fill text, length and the type-specific format.
 * The constructor stacks the controls on a settings panel, lets the format control fill the
 * remaining space, and hands FillValues and ApplyValues to the panel. Both methods go through
 * MyHeater, which casts m_Heater to HFormat on every access.
 */
using System;
using System.Windows.Forms;
using TelveRio.Core.Adapter;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HFormat: target data type, its format, alignment, fill character and length.
	/// </summary>
	public class frmFormat : BaseHeaterWindow
	{
		private ComboBox m_DataType;
		private ComboBox m_TextAlignment;
		private TextBox m_TextFill;
		private NumericUpDown m_Length;
		private FHFormatControl m_Format;

		public frmFormat()
		{
			this.Text = RM.GetString("frmFormat_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			// Index = DataType
			m_DataType = panel.AddChoice(RM.GetString("frmFormat_1001"), Enum.GetNames(typeof(DataType)));
			// Index = TextAlignment
			m_TextAlignment = panel.AddChoice(RM.GetString("frmFormat_1002"), RM.GetString("frmFormat_1003"), RM.GetString("frmFormat_1004"), RM.GetString("frmFormat_1005"));
			m_TextFill = panel.AddText(RM.GetString("frmFormat_1006"));
			// A stored Length outside 0 to 9999 makes the Value assignment in FillValues throw;
			// ApplyValues truncates the decimal back to int.
			m_Length = panel.AddNumber(RM.GetString("frmFormat_1007"), 0, 9999);
			m_Format = panel.AddFill(null, new FHFormatControl());
			this.ClientSize = new System.Drawing.Size(600, 520);
		}

		private HFormat MyHeater
		{
			get { return (HFormat)m_Heater; }
		}

		private void FillValues()
		{
			// Enum.GetNames lists members by value, so the index equals the DataType value only
			// while the members are numbered 0, 1, 2 ... without gaps.
			m_DataType.SelectedIndex = (int)MyHeater.DataType;
			m_TextAlignment.SelectedIndex = (int)MyHeater.TextAlignment;
			m_TextFill.Text = MyHeater.TextFill;
			m_Length.Value = MyHeater.Length;
			m_Format.DataTypeFormat = MyHeater.DataTypeFormat;
		}

		private void ApplyValues()
		{
			MyHeater.DataType = (DataType)m_DataType.SelectedIndex;
			MyHeater.TextAlignment = (TextAlignment)m_TextAlignment.SelectedIndex;
			MyHeater.TextFill = m_TextFill.Text;
			MyHeater.Length = (int)m_Length.Value;
			MyHeater.DataTypeFormat = m_Format.DataTypeFormat;
		}
	}
}
