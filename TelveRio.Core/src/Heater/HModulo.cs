/*
 * Outputs the remainder of its single decimal input divided by a divisor kept as text in Modulo.
 * The text passes through ReplaceParameter and then the decimal conversion of a temporary
 * HeaterValue, and this happens again on every DoWork. WithDecimals sets only the declared output
 * type; the remainder itself is computed in decimal.
 */
using TelveRio.Core;
using System;
using System.Windows.Forms;
using System.Xml;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Modulo heater
	/// </summary>
	public class HModulo : BaseNumberHeater
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public HModulo()
		{
			m_DisplayName = "Modulo";
			m_Image = LoadBitmapResource("Modulo.bmp");
			m_MultiIN = false;
			m_InValuesCount = 1;
		}

		#region Properties

		private string m_Modulo = string.Empty;
		/// <summary>
		/// Modulo value
		/// </summary>
		public string Modulo
		{
			get { return m_Modulo; }
			set { m_Modulo = value; }
		}

		private bool m_WithDecimals = false;
		/// <summary>
		/// WithDecimals
		/// </summary>
		public bool WithDecimals
		{
			get { return m_WithDecimals; }
			set
			{
				m_WithDecimals = value;
				// Setting through the property keeps m_DataTypeOUT in step, which is why LoadXML
				// assigns WithDecimals and not the field.
				if (m_WithDecimals == false)
					m_DataTypeOUT = DataType.Integer;
				else
					m_DataTypeOUT = DataType.Decimal;
			}
		}

		/// <summary>
		/// HelpFile
		/// </summary>
		public override int HelpFile
		{
			get { return 1120; }
		}

		#endregion

		#region Method's

		/// <summary>
		/// DoWork
		/// </summary>
		public override void DoWork(Pipe pipe)
		{
			if (uint.Equals(this.InValues.Count, 0))
			{
				base.RaiseFHMessageWarningNoInputParameter();
				base.DoWork(pipe);
				return;
			}
			
			HeaterValue hv_Out = OutValues[pipe];

			// An input that does not convert to decimal raises a warning and gives no new output
			// value.
			object v_In = InValues[0].GetDecimal();
			if (v_In == null)
			{
				RaiseWarning_NoValidNumber(InValues[0].GetValue());
			}
			else
			{
				decimal currentValue = Convert.ToDecimal(v_In);
				// An unparsable divisor becomes 0 after a warning, and a divisor of 0 gives no
				// output value.
				decimal mod = (decimal)GetModuloValue(ReplaceParameter(m_Modulo));
				// Decimal % keeps the sign of the dividend: 17 % 5 gives 2, -7 % 3 gives -1, and
				// 7.5 % 2 gives 1.5 even when WithDecimals is false.
				if (mod != 0M)
					hv_Out.Value = (currentValue % mod);
			}

			base.DoWork(pipe);
		}

		private decimal GetModuloValue(object Parameter)
		{
			decimal m = 0M;
			// The dummy value is used only to reuse its decimal conversion on the parameter text;
			// on failure it warns and returns 0, which DoWork treats as having no divisor.
			HeaterValue hv_Temp = InValues.CreateDummyHeaterValue();

			hv_Temp.Value = Parameter;
			object v_Temp = hv_Temp.GetDecimal();
			if (v_Temp != null)
			{
				m = Convert.ToDecimal(v_Temp);
			}
			else
				RaiseWarning_NoValidNumber(hv_Temp.Value);

			return m;
		}

		/// <summary>
		/// ShowProperties
		/// </summary>
		/// <returns></returns>
		public override DialogResult ShowProperties()
		{
			frmModulo frm = new frmModulo();
			frm.Heater = this;
			frm.Location = frm.PointToScreen(Cursor.Position);
			return frm.ShowDialog();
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
			XmlNode childNode = null;
			childNode = this.CurrentNode.SelectSingleNode("Modulo");
			this.Modulo = this.GetNodeValueString(childNode, this.Modulo);
			childNode = this.CurrentNode.SelectSingleNode("WithDecimals");
			this.WithDecimals = this.GetNodeValueBoolean(childNode, this.WithDecimals);
		}

		/// <summary>
		/// SaveXML
		/// </summary>
		/// <param name="node"></param>
		public override void SaveXML(XmlNode node)
		{
			base.SaveXML(node);
			if (this.CurrentNode == null)
			{
				return;
			}
			XmlNode childNode = null;
			// Both settings are written every time, including an empty Modulo text.
			childNode = CreateNode("Modulo", this.Modulo);
			this.CurrentNode.AppendChild(childNode);
			childNode = CreateNode("WithDecimals", this.WithDecimals);
			this.CurrentNode.AppendChild(childNode);
		}
		#endregion
	}
}
