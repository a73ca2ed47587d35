/*
 * Wraps a drag-and-drop payload with its sender, a DragDropType tag and pointer offsets. It reads
 * that payload back from Windows Forms drag events. Sender, type and data are fixed by the
 * constructor; only the offsets change later.
 */
using System;
using System.Windows.Forms;

namespace TelveRio.Core
{
	public class DragDropData
	{
		private int offsetX;

		private int offsetY;

		private object sender;

		private DragDropType type;

		private object data;

		public int OffsetX
		{
			get
			{
				return this.offsetX;
			}
			set
			{
				this.offsetX = value;
			}
		}

		public int OffsetY
		{
			get
			{
				return this.offsetY;
			}
			set
			{
				this.offsetY = value;
			}
		}

		public object Sender
		{
			get
			{
				return this.sender;
			}
		}

		public DragDropType Type
		{
			get
			{
				return this.type;
			}
		}

		public object Data
		{
			get
			{
				return this.data;
			}
		}

		public static DragDropData GetData(DragEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof(DragDropData)))
			{
				return (DragDropData)e.Data.GetData(typeof(DragDropData));
			}
			// When the drag carries no DragDropData, the effect is set to None so the target
			// refuses the drop, and null is returned.
			e.Effect = DragDropEffects.None;
			return null;
		}

		public DragDropData(object sender, DragDropType type, object data)
		{
			this.sender = sender;
			this.type = type;
			this.data = data;
		}
	}
}
