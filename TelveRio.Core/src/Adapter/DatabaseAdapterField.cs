/*
 * Extends Field with database column metadata: primary key, auto-increment, null permission,
 * numeric scale, byte-array flag and column ordinal. These values are kept in step with a bound
 * DataColumn, with the field's visibility and with its designer icon. When the owning
 * DatabaseAdapter has SetPKandAutoID set, assigning DataColumn can mark the field as key or
 * auto-increment from the table's schema. On write definitions, both the PrimaryKey and Visible
 * setters keep a primary-key field visible. LoadXML and SaveXML store the metadata next to the
 * base field's XML.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Xml;
using System.Windows.Forms;
using System.ComponentModel;

namespace TelveRio.Core.Adapter
{
	/// <summary>
	/// Database derived FieldClass
	/// </summary>
	public class DatabaseAdapterField: Field
	{
		/// <summary>
		/// The column this field was bound to. Its setter can derive the key and auto-increment
		/// flags from it.
		/// </summary>
		protected DataColumn m_DataColumn = null;
		protected bool m_IsByteArray = false;
		protected bool m_PrimaryKey = false;
		protected bool m_AutoIncrement = false;
		/// <summary>
		/// NumericScale and ColumnOrdinal start at -1, and LoadXML keeps their current values when
		/// their elements are missing.
		/// </summary>
		protected int  m_NumericScale = -1;
		protected bool m_AllowDBNull = true;
        protected int m_ColumnOrdinal = -1;

        public DatabaseAdapterField() : base()
		{
		}


        /// <summary>
        /// Copies the key, auto-increment, null and scale settings on top of the base attributes,
        /// but only when the target is also a DatabaseAdapterField. IsByteArray, ColumnOrdinal and
        /// DataColumn are not copied.
        /// </summary>
        public override void CopyFieldAttributes(Field dstField, bool bIncludeFieldLength)
        {
            base.CopyFieldAttributes(dstField, bIncludeFieldLength);
            if (dstField is DatabaseAdapterField)
            {
                DatabaseAdapterField lwDstField = (DatabaseAdapterField)dstField;
                lwDstField.PrimaryKey = PrimaryKey;
                lwDstField.AutoIncrement = AutoIncrement;
                lwDstField.AllowDBNull = AllowDBNull;
                lwDstField.NumericScale = NumericScale;
            }
        }

		#region xml section
        /// <summary>
        /// When an element is missing, PrimaryKey and AutoIncrement fall back to false and the
        /// other values keep their current settings.
        /// </summary>
        public override void LoadXML(XmlNode node)
        {
            base.LoadXML(node);

            if (CurrentNode != null)
            {
                XmlNode childNode = null;

                childNode = CurrentNode.SelectSingleNode("ColumnOrdinal");
                ColumnOrdinal = GetNodeValueInteger(childNode, ColumnOrdinal);

                childNode = CurrentNode.SelectSingleNode("PrimaryKey");
                // Set through the property so that a key on a write definition also forces the
                // field visible. The other values go straight to their backing fields.
                this.PrimaryKey = GetNodeValueBoolean(childNode, false);

                childNode = CurrentNode.SelectSingleNode("AutoIncrement");
                this.m_AutoIncrement = GetNodeValueBoolean(childNode, false);

                childNode = CurrentNode.SelectSingleNode("AllowDBNull");
                this.m_AllowDBNull = GetNodeValueBoolean(childNode, this.AllowDBNull);

                childNode = CurrentNode.SelectSingleNode("NumericScale");
                this.m_NumericScale = GetNodeValueInteger(childNode, this.NumericScale);

                childNode = CurrentNode.SelectSingleNode("IsByteArray");
                this.IsByteArray = GetNodeValueBoolean(childNode, this.IsByteArray);
            }
        }

        /// <summary>
        /// PrimaryKey and AutoIncrement are written only when true, and LoadXML matches this by
        /// reading a missing element as false. The other values are always written.
        /// </summary>
        public override void SaveXML(XmlNode node)
		{
			base.SaveXML (node);

            if (CurrentNode == null) return;

            XmlNode childNode = null;

            childNode = CreateNode("ColumnOrdinal", ColumnOrdinal);
            CurrentNode.AppendChild(childNode);

            if (this.m_PrimaryKey)
			{
				childNode = CreateNode("PrimaryKey", this.m_PrimaryKey);
                CurrentNode.AppendChild(childNode);
			}

			if (this.m_AutoIncrement)
			{
				childNode = CreateNode("AutoIncrement", this.m_AutoIncrement);
                CurrentNode.AppendChild(childNode);
			}

			childNode = CreateNode("AllowDBNull", this.AllowDBNull);
            CurrentNode.AppendChild(childNode);

			childNode = CreateNode("NumericScale", this.NumericScale);
            CurrentNode.AppendChild(childNode);

			childNode = CreateNode("IsByteArray", this.IsByteArray);
            CurrentNode.AppendChild(childNode);
		}

		#endregion

        #region Interface extends

        /// <summary>
        /// Chooses the icon from the definition type and the key/auto-increment pair. Both flags
        /// give PrimaryKeyId, key only gives PrimaryKey, auto-increment only gives AutoIncrement
        /// and neither gives Field, each in a Read or Write variant. Anything that is not a read
        /// definition, including a field with no adapter, uses the Write variants. The choice is
        /// stored in m_ImageIndex before it is returned.
        /// </summary>
        public override ImageIndex ImageIndex
        {
            get 
            {
                if (this.Adapter != null && this.Adapter.Definition.DefinitionType == DefinitionType.Read)
                {
                    if (this.m_PrimaryKey && this.m_AutoIncrement)
                    {
                        this.m_ImageIndex = ImageIndex.PrimaryKeyIdRead;
                    }
                    else if (!this.m_PrimaryKey)
                    {
                        if (!this.m_AutoIncrement)
                        {
                            this.m_ImageIndex = ImageIndex.Field;
                        }
                        else
                        {
                            this.m_ImageIndex = ImageIndex.AutoIncrementRead;
                        }
                    }
                    else
                    {
                        this.m_ImageIndex = ImageIndex.PrimaryKeyRead;
                    }
                } 
                else
                {
                    if (this.m_PrimaryKey && this.m_AutoIncrement)
                    {
                        this.m_ImageIndex = ImageIndex.PrimaryKeyIdWrite;
                    }
                    else if (!this.m_PrimaryKey)
                    {
                        if (this.m_AutoIncrement)
                        {
                            this.m_ImageIndex = ImageIndex.AutoIncrementWrite;
                        }
                        else
                        {
                            this.m_ImageIndex = ImageIndex.Field;
                        }
                    }
                    else
                    {
                        this.m_ImageIndex = ImageIndex.PrimaryKeyWrite;
                    }
                }
                return m_ImageIndex;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Hides the base Length only for callers that use the DatabaseAdapterField type. A
        /// negative value is stored as 0, so setting -5 reads back 0.
        /// </summary>
        [Description("The max. length of database fields such as varchar(x). 0 = will be ignored!"), DefaultValue(0)]
        public new int Length
        {
            get { return m_Length; }
            set 
            { 
                m_Length = value;
                if (m_Length < 0)
                {
                    m_Length = 0;
                } 
            }
        }

        [Browsable(false)]
        public DataColumn DataColumn
        {
            get { return m_DataColumn; }
            // This applies only when the owning DatabaseAdapter has SetPKandAutoID set. Binding a
            // column can turn the key and auto-increment flags on but never off, while binding
            // null clears both. The field becomes a key when its name matches, ignoring case, a
            // column in the table's PrimaryKey array. The flags are written to their backing
            // fields, so the visibility rule in the PrimaryKey setter is not applied here. Adapter
            // is cast to DatabaseAdapter, so this setter needs a DatabaseAdapter owner.
            set
            {
                m_DataColumn = value;
                if (((DatabaseAdapter)this.Adapter).SetPKandAutoID)
                {
                    if (m_DataColumn != null)
                    {
                        if (!m_PrimaryKey)
                        {
                            if ((m_DataColumn.Table != null) && (m_DataColumn.Table.PrimaryKey != null))
                            {
                                foreach (DataColumn lwColumn in m_DataColumn.Table.PrimaryKey)
                                {
                                    if (lwColumn.ColumnName.ToLower() == this.Name.ToLower())
                                    {
                                        m_PrimaryKey = true;
                                        break;
                                    }
                                }
                            }
                        }

                        if (!m_AutoIncrement)
                        {
                            m_AutoIncrement = m_DataColumn.AutoIncrement;
                        }
                    }
                    else
                    {
                        m_AutoIncrement = false;
                        m_PrimaryKey = false;
                    }
                }

            }
        }

        [Browsable(false)]
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            // On a write definition a primary-key field cannot be hidden; setting false is
            // reversed at once.
            set
            {
                base.Visible = value;
                if (!base.Visible && PrimaryKey && Adapter != null && Adapter.Definition.DefinitionType == DefinitionType.Write)
                {
                    base.Visible = true;
                }
                
            }
        }

        public bool IsByteArray
		{
			get { return m_IsByteArray; }
			set { m_IsByteArray = value; }
		}


        [Description("Is the field a part of the PrimaryKey from the table")]
		public bool PrimaryKey
		{
			get { return m_PrimaryKey; }
			// Marking a hidden field as a key on a write definition makes it visible. Clearing the
			// key does not hide it again.
			set 
			{ 
				m_PrimaryKey = value; 
				if (!Visible && m_PrimaryKey && Adapter != null && Adapter.Definition.DefinitionType == DefinitionType.Write)
				{
					Visible = true;
				}
					
			}
		}

        public int NumericScale
		{
			get { return m_NumericScale; }
			set { m_NumericScale = value; }
		}

        [Description("Will the field automatically set through the database")]
		public bool AutoIncrement
		{
			get { return m_AutoIncrement; }
			set { m_AutoIncrement = value; }
		}

        [Description("Allows the field to be set to DBNull?"), DefaultValue(true)]
        public bool AllowDBNull
		{
			get { return m_AllowDBNull; }
			set { m_AllowDBNull = value; }
		}

        /// <summary>
        /// Hidden from the property grid, but loaded and saved with the field's XML.
        /// </summary>
        [Browsable(false)]
        public int ColumnOrdinal
        {
            get { return m_ColumnOrdinal; }
            set { m_ColumnOrdinal = value; }
        }

		#endregion

	}
}
