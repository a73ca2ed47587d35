/*
 * Splits the single input text at the Delimiter, after its parameters are replaced, and writes the
 * part at the 1-based Index. An Index outside the parts raises a warning with the index and the
 * part count, and writes an empty text. With no input nothing is written, and base.DoWork runs in
 * every case. LoadXML and SaveXML keep Delimiter and Index in child nodes, and ShowProperties
 * opens frmSplit.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Splits the input text at Delimiter and outputs the part at the 1-based Index.
	/// </summary>
	public class HSplit : BaseStringHeater
	{
		private string m_Delimiter = ";";
		private int m_Index = 1;

		public HSplit()
		{
			m_DisplayName = "Split";
			m_Image = LoadBitmapResource("Split.bmp");
			m_MultiIN = false;
		}

		public override int HelpFile
		{
			get { return 1062; }
		}

		/// <summary>
		/// Text between the parts; may hold parameters.
		/// </summary>
		public string Delimiter
		{
			get { return m_Delimiter; }
			set { m_Delimiter = value; }
		}

		/// <summary>
		/// 1-based number of the part to output.
		/// </summary>
		public int Index
		{
			get { return m_Index; }
			set { m_Index = value; }
		}

		public override void DoWork(Pipe pipe)
		{
			string text = GetInText();
			if (text != null)
			{
				// Empty parts are kept, so "a;;b" split at ";" gives three parts, the second of
				// them empty.
				string[] parts = text.Split(new string[] { ReplaceParameter(Delimiter) }, StringSplitOptions.None);
				// For example, "x;y" with Index 3 has only 2 parts, so it takes the warning path.
				if (Index > 0 && Index <= parts.Length)
				{
					OutValues[pipe].Value = parts[Index - 1];
				}
				else
				{
					// {0} = Index, {1} = number of parts
					RaiseFHMessageWarning(string.Format(RM.GetString("HSplit_1000"), Index, parts.Length));
					OutValues[pipe].Value = string.Empty;
				}
			}
			base.DoWork(pipe);
		}

		public override DialogResult ShowProperties()
		{
			frmSplit frm = new frmSplit();
			frm.Heater = this;
			frm.Location = frm.PointToScreen(Control.MousePosition);
			return frm.ShowDialog();
		}

		public override void LoadXML(XmlNode node)
		{
			base.LoadXML(node);
			if (CurrentNode != null)
			{
				XmlNode xml = CurrentNode.SelectSingleNode("Delimiter");
				Delimiter = GetNodeValueString(xml, Delimiter);
				xml = CurrentNode.SelectSingleNode("Index");
				// A missing node keeps the current Index, which is 1 on a new heater.
				Index = GetNodeValueInteger(xml, Index);
			}
		}

		public override void SaveXML(XmlNode node)
		{
			base.SaveXML(node);
			if (CurrentNode != null)
			{
				XmlNode xml = CreateNode("Delimiter");
				SetNodeValueString(xml, Delimiter);
				CurrentNode.AppendChild(xml);
				xml = CreateNode("Index", Index);
				CurrentNode.AppendChild(xml);
			}
		}
	}
}
