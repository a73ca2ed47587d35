/*
 * When the form loads, FillTargets gathers every other adapter of exactly the same runtime type
 * from the read and write definitions of each step, and lists each one with its step, definition
 * type and name. On OK, CopySettings reads the source adapter's XML, takes out its fields node and
 * loads what remains into each checked adapter. Each checked adapter then gets its own ID, display
 * name and notes back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using TelveRio.Core.Adapter;

namespace TelveRio.Core.Controls
{
	/// <summary>
	/// Copies the settings of one adapter to the checked adapters of the same kind in every step
	/// of the flow. The fields, the ID, the display name and the notes of an adapter stay its own.
	/// </summary>
	public class frmCopyAdapterSettings : BaseDialog
	{
		private BaseAdapter m_Adapter;
		private CheckedListBox m_Targets;
		/// <summary>
		/// Kept in the same order as the items of m_Targets, so a checked index finds its adapter
		/// here.
		/// </summary>
		private List<BaseAdapter> m_Adapters = new List<BaseAdapter>();

		public frmCopyAdapterSettings(BaseAdapter adapter)
		{
			m_Adapter = adapter;
			this.Text = RM.GetString("frmCopyAdapterSettings_1000", adapter.DisplayName);
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillTargets, CopySettings);
			m_Targets = panel.Add(RM.GetString("frmCopyAdapterSettings_1001"), new CheckedListBox());
			m_Targets.CheckOnClick = true;
			m_Targets.IntegralHeight = false;
			m_Targets.Height = 180;
		}

		private void FillTargets()
		{
			foreach (Step step in m_Adapter.Flow.Steps)
			{
				foreach (Definition definition in new Definition[] { step.DefinitionRead, step.DefinitionWrite })
				{
					foreach (BaseAdapter adapter in definition.Adapters)
					{
						// An exact type match leaves out adapters of derived or base types, and
						// the source itself is never listed.
						if (adapter != m_Adapter && adapter.GetType() == m_Adapter.GetType())
						{
							m_Adapters.Add(adapter);
							m_Targets.Items.Add(step.ToString() + " - " + definition.DefinitionType.ToString() + " - " + adapter.DisplayName);
						}
					}
				}
			}
		}

		private void CopySettings()
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(m_Adapter.GetAdapterNodeText());
			// The settings are taken as the first child of the root element.
			XmlNode settings = document.DocumentElement.FirstChild;
			XmlNode fields = settings.SelectSingleNode("fields");
			if (fields != null)
			{
				// Without the fields node, the copy carries no field definitions into the targets.
				settings.RemoveChild(fields);
			}
			foreach (int index in m_Targets.CheckedIndices)
			{
				BaseAdapter target = m_Adapters[index];
				// These three values are saved before loading and set again after it, in case
				// LoadXML replaced them with the source's.
				Guid id = target.ID;
				string displayName = target.DisplayName;
				string notes = target.Notes;
				target.LoadXML(settings);
				target.ID = id;
				target.DisplayName = displayName;
				target.Notes = notes;
			}
		}
	}
}
