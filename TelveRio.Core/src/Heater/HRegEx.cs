/*
 * Searches the single input text with the Pattern, after its parameters are replaced, and writes
 * the first match, or an empty text when nothing matches. If Regex rejects the pattern, an error
 * message naming the pattern is raised and DoWork ends before base.DoWork runs. With no input text
 * the search is skipped, but base.DoWork is still called. LoadXML and SaveXML keep Pattern and
 * IgnoreCase in child nodes, and ShowProperties opens frmRegEx.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Outputs the first match of the regular expression Pattern in the input text, or an empty
	/// text when nothing matches.
	/// </summary>
	public class HRegEx : BaseStringHeater
	{
		private string m_Pattern = string.Empty;
		private bool m_IgnoreCase = false;

		public HRegEx()
		{
			m_DisplayName = "RegEx";
			m_Image = LoadBitmapResource("RegEx.bmp");
			m_MultiIN = false;
		}

		public override int HelpFile
		{
			get { return 1070; }
		}

		/// <summary>
		/// Regular expression; may hold parameters.
		/// </summary>
		public string Pattern
		{
			get { return m_Pattern; }
			set { m_Pattern = value; }
		}

		public bool IgnoreCase
		{
			get { return m_IgnoreCase; }
			set { m_IgnoreCase = value; }
		}

		public override void DoWork(Pipe pipe)
		{
			string text = GetInText();
			if (text != null)
			{
				// Parameters are replaced before matching, so their values become part of the
				// expression, including any regex metacharacters they hold.
				string pattern = ReplaceParameter(Pattern);
				Match match;
				try
				{
					// An invalid pattern throws ArgumentException from Regex.Match.
					match = Regex.Match(text, pattern, IgnoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
				}
				catch (ArgumentException ex)
				{
					// {0} = pattern
					RaiseFHMessageError(string.Format(RM.GetString("HRegEx_1000"), pattern), ex);
					// This path returns without calling base.DoWork, unlike the other paths.
					return;
				}
				// An empty pattern matches at position 0, so it also gives an empty text.
				OutValues[pipe].Value = match.Success ? match.Value : string.Empty;
			}
			base.DoWork(pipe);
		}

		public override DialogResult ShowProperties()
		{
			frmRegEx frm = new frmRegEx();
			frm.Heater = this;
			frm.Location = frm.PointToScreen(Control.MousePosition);
			return frm.ShowDialog();
		}

		public override void LoadXML(XmlNode node)
		{
			base.LoadXML(node);
			if (CurrentNode != null)
			{
				XmlNode xml = CurrentNode.SelectSingleNode("Pattern");
				Pattern = GetNodeValueString(xml, Pattern);
				xml = CurrentNode.SelectSingleNode("IgnoreCase");
				IgnoreCase = GetNodeValueBoolean(xml, IgnoreCase);
			}
		}

		public override void SaveXML(XmlNode node)
		{
			base.SaveXML(node);
			if (CurrentNode != null)
			{
				XmlNode xml = CreateNode("Pattern");
				SetNodeValueString(xml, Pattern);
				CurrentNode.AppendChild(xml);
				xml = CreateNode("IgnoreCase", IgnoreCase);
				CurrentNode.AppendChild(xml);
			}
		}
	}
}
