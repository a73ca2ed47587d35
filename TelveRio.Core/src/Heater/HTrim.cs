using TelveRio.Core;
using System.Xml;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Trim String
	/// </summary>
	public class HTrim : BaseStringHeater
	{

		/// <summary>
		/// Constructor
		/// </summary>
		public HTrim(TrimType t = TrimType.TrimAll)
		{
			// Setting the property also refreshes the display name and image.
			this.Trim = t;
			UpdateHeaterAppearance();
		}

		#region Properties
		/// <summary>
		/// HelpFile
		/// </summary>
		public override int HelpFile
		{
			get { return 1055; }
		}

		private TrimType m_Trim;
		/// <summary>
		/// Trim type
		/// </summary>
		public TrimType Trim
		{
			get { return m_Trim; }
			set
			{
				m_Trim = value;
				UpdateHeaterAppearance();
			}
		}

		/// <summary>
		/// Trim Types
		/// </summary>
		public enum TrimType
		{
			/// <summary>
			/// Trim All
			/// </summary>
			TrimAll,
			/// <summary>
			/// Trim Start
			/// </summary>
			TrimStart,
			/// <summary>
			/// Trim End
			/// </summary>
			TrimEnd
		}
		#endregion

		#region Method's

		private void UpdateHeaterAppearance()
		{
			// The display name is the enum name, such as "TrimStart". DisplayName returns it only
			// when a language resource name exists.
			m_DisplayName = Trim.ToString();

			if (Trim == TrimType.TrimEnd)
				m_Image = LoadBitmapResource("TrimEnd.bmp");
			else if (Trim == TrimType.TrimStart)
				m_Image = LoadBitmapResource("TrimStart.bmp");
			else
				m_Image = LoadBitmapResource("Trim.bmp");
		}

		/// <summary>
		/// DoWork
		/// </summary>
		public override void DoWork(Pipe pipe)
		{
			if (uint.Equals(this.InValues.Count, 0))
			{
				RaiseFHMessageWarningNoInputParameter();
				base.DoWork(pipe);
				return;
			}

			HeaterValue hv_In = InValues[0];
			// Empty or null inputs skip the trim, and the output keeps its previous value.
			if ((!hv_In.IsEmpty) && (hv_In.Value != null))
			{
				object valIn = hv_In.GetTypedValue();
				if (valIn != null)
				{
					string valueToTrim = valIn.ToString();
					HeaterValue hv_Out = OutValues[pipe];

					// The parameterless Trim methods remove all Unicode white space, not only
					// spaces.
					if (Trim == HTrim.TrimType.TrimStart)
						hv_Out.Value = valueToTrim.TrimStart();
					else if (Trim == HTrim.TrimType.TrimEnd)
						hv_Out.Value = valueToTrim.TrimEnd();
					else
						hv_Out.Value = valueToTrim.Trim();
					
					base.DoWork(pipe);
				}
				else
					base.DoWork(pipe);
			}
			else
				base.DoWork(pipe);
		}

		/// <summary>
		/// ToolTipText
		/// </summary>
		public override string ToolTipText
		{
			get { return DisplayName; }
		}

		/// <summary>
		/// DisplayName
		/// </summary>
		public override string DisplayName
		{
			get
			{
				string FileResourceName = GetLanguageResourceName();
				if (FileResourceName != null)
					return m_DisplayName;
				else
					return "Trim";
			}
		}

		/// <summary>
		/// Name of the language resource that holds the display name of the trim mode.
		/// </summary>
		private string GetLanguageResourceName()
		{
			return "HTrim_" + m_DisplayName;
		}

		/// <summary>
		/// ShowProperties
		/// </summary>
		/// <returns></returns>
		public override System.Windows.Forms.DialogResult ShowProperties()
		{
			frmTrim frm = new frmTrim();
			frm.Heater = this;
			frm.Location = frm.PointToScreen(System.Windows.Forms.Cursor.Position);
			return frm.ShowDialog();
		}

		/// <summary>
		/// SaveXML
		/// </summary>
		/// <param name="node"></param>
		public override void SaveXML(XmlNode node)
		{
			base.SaveXML(node);
			if (this.CurrentNode != null)
			{
				XmlNode childNode = CreateNode("Trim", this.Trim.ToString());
				this.CurrentNode.AppendChild(childNode);
			}
		}

		/// <summary>
		/// LoadXML
		/// </summary>
		/// <param name="node"></param>
		public override void LoadXML(XmlNode node)
		{
			base.LoadXML(node);
			if (this.CurrentNode == null)
			{
				return;
			}
			XmlNode childNode = CurrentNode.SelectSingleNode("Trim");
			// Assigning through the property updates the name and image for the loaded mode.
			Trim = (TrimType)GetNodeValueEnum(childNode, typeof(TrimType), (int)Trim);
		}

		#endregion
	}
}
