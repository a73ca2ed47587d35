/*
 * Represents one directed link between two objects known by Guid, with a link kind, an optional
 * layer Guid, a selection flag and two end points for drawing. Rectangle derives a hit or draw box
 * from the points. LoadXML and SaveXML read and write the in, out, type and layer attributes of a
 * pipe element.
 */
using System;
using System.Xml;
using System.Drawing;
using TelveRio.Core.Heater;
namespace TelveRio.Core
{
	public class Pipe : FH
	{
		#region private
		private Flow flow;
		/// <summary>
		/// Guid.Empty stands for no layer: SaveXML then omits the layer attribute, and LoadXML
		/// leaves the field untouched when that attribute is missing or empty.
		/// </summary>
		private Guid guid = Guid.Empty;
		private Guid guidIn;
		private Guid guidOut;
		private PipeType pipetype;
		private bool bold;
		private Point point1;
		private Point point2;
		#endregion

		#region constructor
		public Pipe() { }
		public Pipe(Guid guidIn, Guid guidOut, PipeType type)
		{
			this.guidIn = guidIn;
			this.guidOut = guidOut;
			this.pipetype = type;
		}
		~Pipe()
		{
			this.Dispose();
		}
		public void Dispose()
		{
		}
		#endregion

		#region public
		internal Flow Flow
		{
			get { return flow; }
			set { flow = value; }
		}
		public Guid Layer
		{
			get
			{
				return guid;
			}
			set
			{
				guid = value;
			}
		}

		public Guid GuidIn
		{
			get { return guidIn; }
		}

		public Guid GuidOut
		{
			get { return guidOut; }
		}

		public PipeType PipeType
		{
			get { return pipetype; }
		}

		public bool Bold
		{
			get { return bold; }
			set { bold = value; }
		}

		public Point Point1
		{
			get { return point1; }
			set { point1 = value; }
		}

		public Point Point2
		{
			get { return point2; }
			set { point2 = value; }
		}
		/// <summary>
		/// Bounding box of the two points, padded so that a short side grows to about 10 units.
		/// Example: (5,20) and (9,20) give height 0, padded by 5 each way to y 15..25, and width 4,
		/// padded by 3 to x 2..12. Integer halving loses one unit on odd gaps, so a width of 3 ends
		/// as 9.
		/// </summary>
		public Rectangle Rectangle
		{
			get
			{
				int x0 = Math.Min(point1.X, point2.X);
				int x1 = Math.Max(point1.X, point2.X);
				int y0 = Math.Min(point1.Y, point2.Y);
				int y1 = Math.Max(point1.Y, point2.Y);
				int l = y1 - y0;
				if (l <= 10)
				{
					l = (10 - l) / 2;
					y0 -= l;
					y1 += l;
				}
				l = x1 - x0;
				if (l <= 10)
				{
					l = (10 - l) / 2;
					x0 -= l;
					x1 += l;
				}

				return new Rectangle(x0, y0, x1 - x0, y1 - y0);
			}
		}
		#endregion

		#region xml
		public override void LoadXML(System.Xml.XmlNode node)
		{
			guidIn = new Guid(GetNodeAttribute(node, "in"));
			guidOut = new Guid(GetNodeAttribute(node, "out"));
			// The link kind is stored as its integer value, matching what SaveXML writes.
			pipetype = (PipeType)Convert.ToInt32(GetNodeAttribute(node, "type"));
			string layer = GetNodeAttribute(node, "layer", "");
			if (layer.Length > 0)
			{
				this.Layer = new Guid(layer);
			}
		}
		public override void SaveXML(System.Xml.XmlNode node)
		{
			XmlNode root = this.CreateNode("pipe");
			node.AppendChild(root);
			SetNodeAttribute(root, "out", guidOut.ToString());
			SetNodeAttribute(root, "in", guidIn.ToString());
			SetNodeAttribute(root, "type", Convert.ToInt32(pipetype).ToString());
			if (this.Layer != Guid.Empty)
			{
				SetNodeAttribute(root, "layer", this.Layer);
			}
		}
		#endregion
	}
}
