/*
 * Dialog that edits the description of one layer of a flow. FHSettingsPanel.Attach gets two
 * delegates: the first adds the layer's name to the title and loads its description into the text
 * block, and the second writes the text block back as the description.
 */
using System;
using System.Windows.Forms;

namespace TelveRio.Core.Controls
{
	/// <summary>
	/// Edits the description of the layer that ActiveLayer names.
	/// </summary>
	public class frmLayerDescription : BaseDialog
	{
		private TextBox m_Description;

		public Flow Flow { get; set; }

		public Guid ActiveLayer { get; set; }

		public frmLayerDescription()
		{
			this.Text = RM.GetString("frmLayerDescription_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, delegate
			{
				this.Text = this.Text + " - " + this.Layer.Name;
				m_Description.Text = this.Layer.Description;
			}, delegate
			{
				this.Layer.Description = m_Description.Text;
			});
			// The delegates read m_Description, which is only assigned here after Attach returns,
			// so they work only when called later; Layer looks the layer up in Flow by ActiveLayer
			// on every use.
			m_Description = panel.AddTextBlock(RM.GetString("frmLayerDescription_1001"));
		}

		private Layer Layer
		{
			get { return this.Flow.Layers[this.ActiveLayer]; }
		}
	}
}
