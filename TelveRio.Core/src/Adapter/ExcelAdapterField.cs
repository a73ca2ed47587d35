/*
 * Extends Field with Excel options (key-field update, text or picture import, a missing-column
 * warning and a name alias) and stores them as child elements of the base node. SaveXML and
 * LoadXML call the base method first and do nothing more when base.CurrentNode is null. The
 * ImportAsText and ImportPicture setters keep both from being true at once.
 */
using System;
using System.ComponentModel;
using System.Xml;
using TelveRio.Core;

namespace TelveRio.Core.Adapter
{
	public class ExcelAdapterField : Field
	{
		#region Private Data
		/// <summary>
		/// Starts true, but the getter clears it whenever DataType is not String.
		/// </summary>
		private bool importAsText = true;
		private bool importPicture;
		private bool updateKeyField;
		/// <summary>
		/// Starts true, so SaveXML writes it only when it is false.
		/// </summary>
		private bool raiseWarningIfNotAvailable = true;
		private string nameAlias = string.Empty;
		#endregion

		public ExcelAdapterField()
		{
		}

		public override ImageIndex ImageIndex
		{
			get
			{
				if (UpdateKeyField)
				{
					return TelveRio.Core.ImageIndex.PrimaryKeyWrite;
				}
				return base.ImageIndex;
			}
		}

		public override void SaveXML(XmlNode node)
		{
			XmlNode xmlNode = null;
			base.SaveXML(node);
			if (base.CurrentNode != null)
			{
				if (UpdateKeyField)
				{
					xmlNode = CreateNode("UpdateKeyField", (object)UpdateKeyField);
					base.CurrentNode.AppendChild(xmlNode);
				}
				// ImportAsText is stored only for String fields in a Write definition.
				if (base.DataType == TelveRio.Core.DataType.String && base.Adapter.Definition.DefinitionType == DefinitionType.Write)
				{
					xmlNode = CreateNode("ImportAsText", (object)ImportAsText);
					base.CurrentNode.AppendChild(xmlNode);
				}
				// ImportPicture is always written; the other options are written only when they
				// differ from their defaults.
				xmlNode = CreateNode("ImportPicture", (object)ImportPicture);
				base.CurrentNode.AppendChild(xmlNode);
				if (!RaiseWarningIfNotAvailable)
				{
					xmlNode = CreateNode("RaiseWarningIfNotAvailable", (object)RaiseWarningIfNotAvailable);
					base.CurrentNode.AppendChild(xmlNode);
				}
				if (NameAlias.Length > 0)
				{
					xmlNode = CreateNode("NameAlias", (object)NameAlias);
					base.CurrentNode.AppendChild(xmlNode);
				}
			}
		}

		public override void LoadXML(XmlNode node)
		{
			base.LoadXML(node);
			if (base.CurrentNode != null)
			{
				XmlNode xmlNode = null;
				xmlNode = base.CurrentNode.SelectSingleNode("UpdateKeyField");
				// Each read passes the current value, so a missing element keeps the default.
				UpdateKeyField = GetNodeValueBoolean(xmlNode, UpdateKeyField);
				if (base.Adapter.Definition.Flow.Version.CompareTo("4.0.8.2") <= 0)
				{
					ImportAsText = false;
				}
				else
				{
					xmlNode = base.CurrentNode.SelectSingleNode("ImportAsText");
					ImportAsText = GetNodeValueBoolean(xmlNode, ImportAsText);
				}
				// This is read after ImportAsText, so a true ImportPicture clears importAsText and
				// forces DataType to String.
				xmlNode = base.CurrentNode.SelectSingleNode("ImportPicture");
				ImportPicture = GetNodeValueBoolean(xmlNode, ImportPicture);
				xmlNode = base.CurrentNode.SelectSingleNode("RaiseWarningIfNotAvailable");
				RaiseWarningIfNotAvailable = GetNodeValueBoolean(xmlNode, RaiseWarningIfNotAvailable);
				xmlNode = base.CurrentNode.SelectSingleNode("NameAlias");
				NameAlias = GetNodeValueString(xmlNode, NameAlias);
			}
		}

		[DefaultValue(TelveRio.Core.DataType.String)] 
		[Category("Common")]
		[Description("Name alias, used for dynamic column detection")]
		public string NameAlias
		{
			get
			{
				return this.nameAlias;
			}
			set
			{
				this.nameAlias = value;
			}
		}

		public bool ImportAsText
		{
			get
			{
				// The getter resets the stored flag, so it stays false even if DataType later
				// returns to String.
				if (this.DataType != TelveRio.Core.DataType.String)
				{
					this.importAsText = false;
				}
				return this.importAsText;
			}
			set
			{
				this.importAsText = value;
				// Setting ImportPicture to false triggers nothing more, so the two setters do not
				// loop.
				if (this.importAsText)
				{
					ImportPicture = false;
				}
			}
		}

		public bool ImportPicture
		{
			get
			{
				return this.importPicture;
			}
			set
			{
				this.importPicture = value;
				if (this.importPicture)
				{
					DataType = TelveRio.Core.DataType.String;
					this.importAsText = false;
				}
			}
		}

		public bool UpdateKeyField
		{
			get
			{
				return this.updateKeyField;
			}
			set
			{
				this.updateKeyField = value;
			}
		}

		public bool RaiseWarningIfNotAvailable
		{
			get
			{
				return this.raiseWarningIfNotAvailable;
			}
			set
			{
				this.raiseWarningIfNotAvailable = value;
			}
		}
	}
}
