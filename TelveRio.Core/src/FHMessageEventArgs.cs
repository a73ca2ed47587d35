/*
 * Describes one message raised during processing. It records where the message came from (source,
 * description, original sender, field), its text and FHMessageType, and the value with its
 * incoming and outgoing DataType. All members are plain settable fields.
 */
using TelveRio.Core.Heater;
using System;

namespace TelveRio.Core
{
	public class FHMessageEventArgs : EventArgs
	{
		/// <summary>
		/// Step defaults to 1 rather than 0.
		/// </summary>
		private int step = 1;

		private string source;

		private string sourceDescription;

		private object orginalSender;

		private Field field;

		/// <summary>
		/// The message text defaults to an empty string, while the source strings, Field and Value
		/// start null.
		/// </summary>
		private string message = string.Empty;

		/// <summary>
		/// Both DataType fields have no initializer, so they start at the enum's zero value.
		/// </summary>
		private DataType dataTypeIn;

		private DataType dataTypeOut;

		private object value;

		/// <summary>
		/// Row defaults to -1 and keeps it unless set, so a handler can check for -1 to see that no
		/// row was given.
		/// </summary>
		private int row = -1;

		private FHMessageType messageType;

		public int Step
		{
			get
			{
				return this.step;
			}
			set
			{
				this.step = value;
			}
		}

		public string Source
		{
			get
			{
				return this.source;
			}
			set
			{
				this.source = value;
			}
		}

		public string SourceDescription
		{
			get
			{
				return this.sourceDescription;
			}
			set
			{
				this.sourceDescription = value;
			}
		}

		public object OrginalSender
		{
			get
			{
				return this.orginalSender;
			}
			set
			{
				this.orginalSender = value;
			}
		}

		public Field Field
		{
			get
			{
				return this.field;
			}
			set
			{
				this.field = value;
			}
		}

		public string Message
		{
			get
			{
				return this.message;
			}
			set
			{
				this.message = value;
			}
		}

		public DataType DataTypeIN
		{
			get
			{
				return this.dataTypeIn;
			}
			set
			{
				this.dataTypeIn = value;
			}
		}

		public DataType DataTypeOUT
		{
			get
			{
				return this.dataTypeOut;
			}
			set
			{
				this.dataTypeOut = value;
			}
		}

		public object Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;
			}
		}

		public int Row
		{
			get
			{
				return this.row;
			}
			set
			{
				this.row = value;
			}
		}

		public FHMessageType MessageType
		{
			get
			{
				return this.messageType;
			}
			set
			{
				this.messageType = value;
			}
		}

		public FHMessageEventArgs()
		{
		}
	}
}
