using System;
using System.Drawing;
using System.Windows.Forms;
using TelveRio.Core.Controls;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Edits the notes of a heater; the dialog keeps the size it was given last (NotesWidth,
	/// NotesHeight).
	/// </summary>
	public class frmNotes : BaseHeaterWindow
	{
		private FHNotesControl m_Notes;

		public frmNotes()
		{
			this.Text = RM.GetString("frmNotes_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_Notes = panel.AddFill(null, new FHNotesControl());
			this.FormBorderStyle = FormBorderStyle.Sizable;
		}

		private void FillValues()
		{
			if (m_Heater.NotesWidth > 0 && m_Heater.NotesHeight > 0)
			{
				this.Size = new Size(m_Heater.NotesWidth, m_Heater.NotesHeight);
			}
			m_Notes.Text = m_Heater.Notes;
		}

		private void ApplyValues()
		{
			m_Heater.Notes = m_Notes.Text;
			m_Heater.NotesWidth = this.Width;
			m_Heater.NotesHeight = this.Height;
		}
	}
}
