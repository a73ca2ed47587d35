/*
 * The heaters of one step, kept as a list and saved as a "heaters" element. Add gives each heater
 * the collection's Flow and XML document, so both should be set before LoadXML, which builds
 * heaters from their "heater" elements through the factory. SaveXML writes them back, and the
 * Reset methods forward their flags to every heater.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// The heaters of a step, saved as a "heaters" element with one "heater" element each.
	/// </summary>
	public class Heaters : List<BaseHeater>
	{
		private Flow m_Flow;
		private XmlDocument m_XML;

		public Heaters()
		{
		}

		/// <summary>
		/// Heater with the given ID, or null when the step holds none.
		/// </summary>
		public BaseHeater this[Guid id]
		{
			// Linear search that returns the first heater with a matching ID.
			get
			{
				foreach (BaseHeater heater in this)
				{
					if (heater.ID == id)
						return heater;
				}
				return null;
			}
		}

		/// <summary>
		/// Hides List.Add rather than overriding it, so calls through a List&lt;BaseHeater&gt;
		/// reference skip this. Each heater keeps the Flow and XML in place when it was added.
		/// </summary>
		public new void Add(BaseHeater heater)
		{
			heater.FlowObject = this.Flow;
			heater.XML = this.XML;
			base.Add(heater);
		}

		internal Flow Flow
		{
			get { return m_Flow; }
			set { m_Flow = value; }
		}

		public XmlDocument XML
		{
			get { return m_XML; }
			set { m_XML = value; }
		}

		public void Reset(bool InitNewRun, bool RowFiltered)
		{
			foreach (BaseHeater heater in this)
				heater.Reset(InitNewRun, RowFiltered);
		}

		public void ResetGroupBy(bool GroupBy)
		{
			foreach (BaseHeater heater in this)
				heater.ResetGroupBy(GroupBy);
		}

		public void ResetGroupOut(bool GroupOut)
		{
			foreach (BaseHeater heater in this)
				heater.ResetGroupOut(GroupOut);
		}

		public void LoadXML(XmlNode node)
		{
			// A null node loads nothing; otherwise heaters are appended to those already held, and
			// elements the factory cannot build are skipped.
			if (node == null) return;

			XmlNode root = node.SelectSingleNode("heaters");
			if (root != null)
			{
				foreach (XmlNode item in root.SelectNodes("heater"))
				{
					BaseHeater heater = BaseHeater.CreateHeaterFromXmlNode(item, this.Flow, this.XML);
					if (heater != null)
						this.Add(heater);
				}
			}
		}

		public void SaveXML(XmlNode node)
		{
			if (node == null) return;

			// Each call appends its own "heaters" element under node.
			XmlNode root = node.OwnerDocument.CreateElement("heaters");
			node.AppendChild(root);
			foreach (BaseHeater heater in this)
			{
				// The heater gets the node's document before saving, so it creates its elements in
				// that document.
				heater.XML = node.OwnerDocument;
				heater.SaveXML(root);
			}
		}
	}
}
