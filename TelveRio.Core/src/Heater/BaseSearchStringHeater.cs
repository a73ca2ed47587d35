using System;
using System.Xml;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Base of the string heaters that look for SearchText in their one input and output an
	/// integer.
	/// </summary>
	public abstract class BaseSearchStringHeater : BaseStringHeater
	{
		private string m_SearchText = string.Empty;
		private bool m_IgnoreCase = false;

		public BaseSearchStringHeater()
		{
			m_MultiIN = false;
			m_DataTypeOUT = DataType.Integer;
		}

		/// <summary>
		/// Text to look for; may hold parameters.
		/// </summary>
		public string SearchText
		{
			get { return m_SearchText; }
			set { m_SearchText = value; }
		}

		public bool IgnoreCase
		{
			get { return m_IgnoreCase; }
			set { m_IgnoreCase = value; }
		}

		protected StringComparison Comparison
		{
			get { return IgnoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture; }
		}

		public override void LoadXML(XmlNode node)
		{
			base.LoadXML(node);
			if (CurrentNode != null)
			{
				XmlNode xml = CurrentNode.SelectSingleNode("SearchText");
				SearchText = GetNodeValueString(xml, SearchText);
				xml = CurrentNode.SelectSingleNode("IgnoreCase");
				IgnoreCase = GetNodeValueBoolean(xml, IgnoreCase);
			}
		}

		public override void SaveXML(XmlNode node)
		{
			base.SaveXML(node);
			if (CurrentNode != null)
			{
				XmlNode xml = CreateNode("SearchText");
				SetNodeValueString(xml, SearchText);
				CurrentNode.AppendChild(xml);
				xml = CreateNode("IgnoreCase", IgnoreCase);
				CurrentNode.AppendChild(xml);
			}
		}
	}
}
