/*
 * Represents one field in an adapter's field tree, including its name, data type, default value,
 * format, length and logging flags, and loads and saves it as a "field" XML element. A field with
 * a parent uses the parent's adapter and XML document, and its child Fields collection is created
 * on first use and given the same adapter and document. LoadXML reads attributes and child
 * elements and then loads the children from the same node. SaveXML appends a new "field" element
 * to the given node and then saves the children inside it. One static ImageList, built on first
 * request, supplies tree icons at fixed positions.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace TelveRio.Core
{
    public class Field : FH, IDisposable
    {
        /// <summary>
        /// Shared by every Field and filled only once by GetImageList, so all instances see the
        /// same icon positions.
        /// </summary>
        private static ImageList m_ImageList = null;
        protected bool m_WriteToLogFile = true;
        protected string m_Notes = string.Empty;
        protected bool m_ProvideAsParameter = false;
        protected ImageIndex m_ImageIndex = ImageIndex.Field;
        protected bool m_Visible = true;
        protected int m_Length = 0;
        private Controls.FHTreeNode m_TreeNode = null;
        private RowValues m_RowValues = null;
        private DataType m_DataType = DataType.String;
        private string m_DefaultValue = null;
        /// <summary>
        /// Guid.Empty means no source field is linked, and DefaultValueText then shows the plain
        /// DefaultValue instead.
        /// </summary>
        private Guid m_TakeValueFromField = Guid.Empty;
        protected DataTypeFormat m_DataTypeFormat = null;
        /// <summary>
        /// An empty string means no custom format, so the Format getter falls back to the default
        /// for the data type; the DataType setter resets it to empty.
        /// </summary>
        private string m_Format = string.Empty;
        /// <summary>
        /// Null for a top-level field, which then uses its own m_Adapter and m_XML instead of
        /// inheriting them.
        /// </summary>
        private Field m_ParentField = null;

        private Fields m_ChildFields = null;
        private Adapter.BaseAdapter m_Adapter = null;
        private object m_TempValue = null;

        public Field()
        {
        }

        /// <summary>
        /// Dispose can run both explicitly and again from here, so it must stay harmless on a
        /// second call; the null check on m_ChildFields provides that.
        /// </summary>
        ~Field()
        {
            Dispose();
        }

        public void Dispose()
        {
            if (m_ChildFields != null)
            {
                m_ChildFields.Clear();
            }
            m_ChildFields = null;
        }

        /// <summary>
        /// Works on a clone, so the caller's bitmap stays unflipped and both versions can be added
        /// to the list as separate entries.
        /// </summary>
        private static Bitmap MirrorImage(Image image)
        {
            Bitmap bmp = (Bitmap)image.Clone();
            bmp.RotateFlip(RotateFlipType.RotateNoneFlipX);
            return bmp;
        }

        /// <summary>
        /// The order of Add calls fixes each icon's index, and tree nodes refer to icons by that
        /// index, so inserting or removing an entry shifts every later index. The temporary Field
        /// exists only to reach this assembly through GetType().Assembly.
        /// </summary>
        public static ImageList GetImageList()
        {
            if (m_ImageList == null)
            {
                Field f = new Field();

                m_ImageList = new ImageList();
                Bitmap b;
                b = new Bitmap(f.GetType().Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps.None.bmp"));
                m_ImageList.Images.Add(b);     //0 - None
                b = new Bitmap(f.GetType().Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps.Adapter.bmp"));
                m_ImageList.Images.Add(b);     //1 - Adapter
                b = new Bitmap(f.GetType().Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps.Field.png"));
                m_ImageList.Images.Add(b);     //2 - Field
                b = new Bitmap(f.GetType().Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps.PrimaryKey.BMP"));
                // Each mirrored and plain pair adds the flipped copy first, so the flipped variant
                // always gets the lower index: 3 and 4, 5 and 6, 7 and 8, 12 and 13, 15 and 16, 18
                // and 19, 27 and 28, 29 and 30.
                m_ImageList.Images.Add(MirrorImage(b));     //3 Primary Key (disabled)
                m_ImageList.Images.Add(b);     //4 Primary Key
                b = new Bitmap(f.GetType().Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps.PrimaryKeyID.BMP"));
                m_ImageList.Images.Add(MirrorImage(b));     //5 Primary Key with ID (blind)
                m_ImageList.Images.Add(b);      //6 Primary Key with ID

                b = new Bitmap(f.GetType().Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps.ID.BMP"));
                m_ImageList.Images.Add(MirrorImage(b));   //7  ID (blind)
                m_ImageList.Images.Add(b);      //8  ID

                b = new Bitmap(f.GetType().Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps.XmlNodeEmpty.bmp"));
                m_ImageList.Images.Add(b);      //9  XmlNode None
                b = new Bitmap(f.GetType().Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps.XmlNode.png"));
                m_ImageList.Images.Add(b);      //10  XmlNode
                b = new Bitmap(f.GetType().Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps.XmlNodeParrentField.png"));
                m_ImageList.Images.Add(b);      //11  XmlNode with content
                b = new Bitmap(f.GetType().Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps.XmlAttribute.png"));
                m_ImageList.Images.Add(MirrorImage(b));      //12  XmlAttribute (blind)
                m_ImageList.Images.Add(b);      //13  XmlAttribute
                b = new Bitmap(f.GetType().Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps.XmlAttributeParrentField.png"));
                m_ImageList.Images.Add(b);      //14  XmlAttribute with content
                b = new Bitmap(f.GetType().Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps.XmlComment.png"));
                m_ImageList.Images.Add(MirrorImage(b));      //15  XmlComment (blind)
                m_ImageList.Images.Add(b);      //16  XmlComment
                b = new Bitmap(f.GetType().Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps.XmlCommentWriteGroupDataKey.png"));
                m_ImageList.Images.Add(b);      //17  Write Group Data Comment (without Value)
                b = new Bitmap(f.GetType().Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps.XmlCData.png"));
                m_ImageList.Images.Add(MirrorImage(b));      //18  XmlCData (blind)
                m_ImageList.Images.Add(b);      //19  XmlCData
                b = new Bitmap(f.GetType().Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps.XmlNodeGroupData.png"));
                m_ImageList.Images.Add(b);      //20   XmlNode Group Data - no functionality - only visualize the field structure
                b = new Bitmap(f.GetType().Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps.XmlNodeGroupDataKey.png"));
                m_ImageList.Images.Add(b);      //21  XmlNode Write Group Data
                b = new Bitmap(f.GetType().Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps.XmlNodeWriteKey.png"));
                m_ImageList.Images.Add(b);      //22  XmlNode Write Enumerator
                b = new Bitmap(f.GetType().Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps.XmlAttributeWriteKey.png"));
                m_ImageList.Images.Add(b);      //23  XmlAttribute Write Enumerator
                b = new Bitmap(f.GetType().Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps.SortASC.png"));
                m_ImageList.Images.Add(b);      //24  SortOrder ASC
                b = new Bitmap(f.GetType().Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps.SortDESC.png"));
                m_ImageList.Images.Add(b);      //25  SortOrder DESC

                // Field.png is loaded again so that index 26 has its own entry, showing the same
                // picture as index 2.
                b = new Bitmap(f.GetType().Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps.Field.png"));
                m_ImageList.Images.Add(b);      //26  Common Field

                b = new Bitmap(f.GetType().Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps.JSONObject.png"));
                m_ImageList.Images.Add(MirrorImage(b));      //27  JSON Object (blind)
                m_ImageList.Images.Add(b);      //28  JSON Object

                b = new Bitmap(f.GetType().Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps.JSONArray.png"));
                m_ImageList.Images.Add(MirrorImage(b));      //29  JSON Array (blind)
                m_ImageList.Images.Add(b);      //30  JSON Array

            }
            return m_ImageList;
        }

        [DefaultValue(true)]
        [Browsable(true)]
        public bool WriteToLogFile
        {
            // The getter returns true only when an adapter exists, the adapter's WriteLog is on
            // and the field's own flag is set, but the setter stores only the flag. A field set to
            // true can therefore still read back false, and SaveXML writes this element only when
            // the combined value is true.
            get { return (Adapter != null && Adapter.WriteLog && m_WriteToLogFile); }
            set { m_WriteToLogFile = value; }
        }

        [DefaultValue("")]
        [Browsable(true)]
        [Category("Common")]
        public string Notes
        {
            get { return m_Notes; }
            set { m_Notes = value; }
        }

        [DefaultValue(false)]
        [Browsable(true)]
        [Category("Common")]
        public bool ProvideAsParameter
        {
            get { return m_ProvideAsParameter; }
            set { m_ProvideAsParameter = value; }
        }

        public int Length
        {
            get { return m_Length; }
            // Negative lengths are clamped, so setting -5 stores 0, and 0 is the value SaveXML
            // treats as "no length".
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
        public virtual ImageIndex ImageIndex
        {
            get { return m_ImageIndex; }
        }

        [Browsable(false)]
        public virtual bool Visible
        {
            get { return m_Visible; }
            set { m_Visible = value; }
        }

        [Browsable(false)]
        public Controls.FHTreeNode TreeNode
        {
            get { return m_TreeNode; }
            set { m_TreeNode = value; }
        }

        [Browsable(false)]
        public RowValues RowValues
        {
            // Created on first access and given a back-reference to this field, so callers never
            // receive null.
            get
            {
                if (m_RowValues == null)
                {
                    m_RowValues = new RowValues();
                    m_RowValues.Field = this;
                }
                return m_RowValues;
            }
        }

        [Description("The internal data type")]
        [Category("Common")]
        [DefaultValue(DataType.String)]
        public DataType DataType
        {
            get { return m_DataType; }
            // Changing the type clears any custom format, so Format falls back to the new type's
            // default. For example, switching Integer to Date with a custom "0000" makes Format
            // return the Date default.
            set
            {
                m_DataType = value;
                m_Format = string.Empty;
            }
        }

        [Description("The default value if the field not set")]
        [DisplayName("DefaultValue")]
        [Category("Common")]
        [DefaultValue(null)]
        public string DefaultValueText
        {
            // When a source field is linked and can be found through the adapter's definition, the
            // text shows that link instead of a value, for example "[Orders - Field Total]".
            // Otherwise it shows the default value or null.
            get
            {
                if (TakeValueFromField != Guid.Empty && Adapter != null)
                {
                    Field f = Adapter.Definition.Adapters.GetField(TakeValueFromField);
                    if (f != null)
                    {
                        return ("[" + f.Adapter.DisplayName + " - Field " + f.Name + "]");
                    }
                }

                if(DefaultValue != null)
                {
                    return DefaultValue.ToString();
                }
                return null;
            }
            // Typing a value in the property grid replaces any link to another field, so the two
            // ways of supplying a default never both stay active.
            set
            {
                DefaultValue = value;
                TakeValueFromField = Guid.Empty;
            }
        }

        [Browsable(false)]
        public string DefaultValue
        {
            get { return m_DefaultValue; }
            // An empty string is stored as null, so null is the only "no default" state, and
            // SaveXML and DefaultValueText test for exactly that.
            set
            {
                m_DefaultValue = value;
                if (m_DefaultValue != null && m_DefaultValue.Length == 0)
                {
                    m_DefaultValue = null;
                }
            }
        }

        [Browsable(false)]
        public Guid TakeValueFromField
        {
            get { return m_TakeValueFromField; }
            set { m_TakeValueFromField = value; }
        }

        [Description("The field format")]
        [Category("Common")]
        public string Format
        {
            // A non-empty custom format wins. Otherwise the data type chooses a default, with
            // Double sharing the Decimal format. String and any type not listed return the empty
            // m_Format.
            get
            {
                if (m_Format.Length > 0)
                {
                    return m_Format;
                }
                switch (DataType)
                {
                    case DataType.Integer: return DataTypeFormat.FormatStringInteger;
                    case DataType.Currency: return DataTypeFormat.FormatStringCurrency;
                    case DataType.Decimal: return DataTypeFormat.FormatStringDecimal;
                    case DataType.Double: return DataTypeFormat.FormatStringDecimal;
                    case DataType.Boolean: return DataTypeFormat.FormatStringBool;
                    case DataType.Date: return DataTypeFormat.FormatStringDate;
                    case DataType.Time: return DataTypeFormat.FormatStringTime;
                    case DataType.DateTime: return DataTypeFormat.FormatStringDateTime;
                }
                return m_Format;
            }
            set
            {
                // For a Read definition, the user gets a warning and the new format is discarded.
                // LoadXML writes m_Format directly, so loaded formats bypass this check.
                if (Adapter != null && Adapter.Definition.DefinitionType == DefinitionType.Read)
                {
                    MessageBox.Show(RM.GetString("Field_1000"), Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                m_Format = value;
            }
        }

        [Browsable(false)]
        public DataTypeFormat DataTypeFormat
        {
            // Falls back to the adapter's format settings only while this field has none of its
            // own.
            get { return ((m_DataTypeFormat == null && Adapter != null) ? Adapter.DataTypeFormat : m_DataTypeFormat); }
            set { m_DataTypeFormat = value; }
        }

        public Field ParentField
        {
            get { return m_ParentField; }
            set { m_ParentField = value; }
        }

        [Browsable(false)]
        public Fields Fields
        {
            // The adapter and XML document are copied only when the collection is created. Later
            // changes arrive through the Adapter and XML setters, which push the new value into
            // the collection.
            get
            {
                if (m_ChildFields == null)
                {
                    m_ChildFields = new Fields();
                    m_ChildFields.ParentField = this;
                    m_ChildFields.Adapter = Adapter;    
                    m_ChildFields.XML = XML;      
                }
                return m_ChildFields;
            }
        }

        [Browsable(false)]
        public Adapter.BaseAdapter Adapter
        {
            get
            {
                // A parent's non-null adapter takes precedence, and because the parent applies the
                // same rule, the adapter comes from the highest ancestor that has one. The field's
                // own m_Adapter is used only when no ancestor has an adapter.
                if (ParentField != null && ParentField.Adapter != null)
                {
                    return ParentField.Adapter;
                }
                return m_Adapter;
            }
            set 
            { 
                m_Adapter = value;
                // Reading Fields here creates the child collection if it does not exist yet, so
                // setting an adapter always leaves the field with a collection.
                Fields.Adapter = m_Adapter;
            }
        }

        [Browsable(false)]
        public override XmlDocument XML
        {
            get
            {
               // Resolved the same way as Adapter: a parent's non-null document wins over this
               // field's own m_XML.
               if (ParentField != null && ParentField.XML != null)
                {
                    return ParentField.XML;
                }
                return m_XML;
            }
            set {
                m_XML = value;
                Fields.XML = m_XML;
            }
        }

        public object TempValue
        {
            get { return m_TempValue; }
            set { m_TempValue = value; }
        }

        [Description("The internal field name")]
        [Category("Common")]
        public override string Name
        {
            get { return m_Name; }
            set
            {
                // When the adapter forbids duplicates, the new name is compared case-insensitively
                // with every field in the adapter's Fields collection except this one. For
                // example, "ID" clashes with an existing "id" and throws MultiFieldNamesException.
                // LoadXML assigns m_Name directly and skips this check.
                if (Adapter != null && !Adapter.AllowMultiFieldNames)
                {
                    foreach (Field f in Adapter.Fields)
                    {
                        if (f != this && f.Name.ToLower() == value.ToLower())
                        {
                            throw new MultiFieldNamesException(string.Format(RM.GetString("Field_1001"), value));
                        }
                    }
                }
                m_Name = value;
            }
        }

        /// <summary>
        /// Copies only the name, data type, default value and, optionally, the length; a length
        /// that is not copied is reset to 0. The destination's Name setter can throw on a duplicate
        /// name, and its DataType setter clears the destination's custom format.
        /// </summary>
        public virtual void CopyFieldAttributes(Field dstField, bool bIncludeFieldLength)
        {
            dstField.Name = Name;
            dstField.DataType = DataType;
            dstField.DefaultValue = DefaultValue;
            if (bIncludeFieldLength)
            {
                dstField.Length = Length;
            }
            else
            {
                dstField.Length = 0;
            }
        }

        public int InValuesCount
        {
            get
            {
                // Returns -1 when any step from the adapter to the flow's pipes is missing;
                // otherwise returns the number of pipes going into this field's ID.
                if (Adapter == null || Adapter.Definition == null || Adapter.Definition.Flow == null || Adapter.Definition.Flow.Pipes == null)
                {
                    return -1;
                }
                return Adapter.Definition.Flow.Pipes.GetPipeCountIN(ID);
            }
        }

        #region SubNodeStuff

        private int m_SubNodeLevel = 0;
        /// <summary>
        /// The counter is an instance field that CountSubNodeLevel adds to, so it must be reset
        /// before each count. A top-level field returns 1 and its child returns 2.
        /// </summary>
        public int GetSubNodeLevel()
        {
            m_SubNodeLevel = 0;
            return CountSubNodeLevel(this);
        }

        private int CountSubNodeLevel(Field field)
        {
            if (field != null)
            {
                m_SubNodeLevel++;
                return CountSubNodeLevel(field.ParentField);
            }
            return m_SubNodeLevel;
        }
        public bool HasChilds()
        {
            // The Fields getter creates the collection when it is missing, so the null test always
            // passes, and calling this method leaves an empty collection behind.
            if (Fields != null && Fields.Count > 0)
            {
                return true;
            }
            return false;
        }
        #endregion

        public override string ToString()
        {
            return Name;
        }

        #region Loading/Saving

        public override void LoadXML(XmlNode node)
        {
            if (node != null)
            {
                CurrentNode = node;

                #region Get Field Config
                // Name and data type are written to the backing fields, which skips the
                // duplicate-name check and the format reset. A missing datatype attribute keeps
                // the current type.
                m_Name = GetNodeAttribute(node, "name");
                m_DataType = DataTypeMapper.GetDataTypeFromString(GetNodeAttributeString(node, "datatype", DataType.ToString()));
                // The id attribute must be a valid Guid, and visible must be numeric text such as
                // "1" for true or "0" for false.
                m_ID = new Guid(GetNodeAttribute(node, "id"));
                m_Visible = Convert.ToBoolean(Convert.ToInt16(GetNodeAttribute(node, "visible")));

                XmlNode n = node.SelectSingleNode("DefaultValue");
                if (n != null)
                {
                    string s = GetNodeValue(n, "");
                    // SaveXML wraps defaults in brackets, so "[abc]" loads as "abc". Text shorter
                    // than two characters is taken as it is, and "" becomes null. Longer text
                    // without both brackets is ignored, and "[]" gives an empty string, which
                    // becomes null.
                    if (s.Length < 2)
                    {
                        DefaultValue = s;
                    }
                    else if (s[0] == '[' && s[s.Length - 1] == ']')
                    {
                        DefaultValue = s.Substring(1, s.Length - 2);
                    }
                }
                n = node.SelectSingleNode("Format");
                if (n != null)
                {
                    m_Format = GetNodeValue(n, "");
                }

                n = CurrentNode.SelectSingleNode("length");
                if (n != null)
                {
                    Length = GetNodeValueInteger(n, 0);
                }

                n = CurrentNode.SelectSingleNode("TakeValueFromField");
                // The text of the empty Guid is passed as the fallback, so a missing element
                // leaves the field without a linked source.
                TakeValueFromField = new Guid(GetNodeValue(n, Guid.Empty.ToString()));

                n = CurrentNode.SelectSingleNode("WriteToLogFile");
                // The fallback is the combined getter value, which is false while no adapter with
                // WriteLog enabled is reachable.
                WriteToLogFile = GetNodeValueBoolean(n, WriteToLogFile);

                n = CurrentNode.SelectSingleNode("Notes");
                Notes = GetNodeValueString(n, Notes);

                n = CurrentNode.SelectSingleNode("ProvideAsParameter");
                ProvideAsParameter = GetNodeValueBoolean(n, ProvideAsParameter);
                #endregion
                // Child fields are read last, from the same XML node as this field.
                Fields.LoadXML(node);
            }
        }

        /// <summary>
        /// A null parent node does nothing. Optional child elements are written only when they
        /// differ from their empty or zero state, but ProvideAsParameter is always written.
        /// </summary>
        public override void SaveXML(XmlNode node)
        {
            if (node == null)
            {
                return;
            }
            XmlNode xn = CreateNode("field");
            CurrentNode = xn;
            SetNodeAttribute(xn, "name", Name);
            SetNodeAttribute(xn, "id", ID);
            SetNodeAttribute(xn, "datatype", DataType.ToString());
            SetNodeAttribute(xn, "visible", Convert.ToInt16(Visible).ToString());
            if (DefaultValue != null)
            {
                // The brackets keep leading and trailing spaces and short values intact, and
                // LoadXML strips them again on load.
                XmlNode xv = CreateNode("DefaultValue", "[" + DefaultValue + "]");
                xn.AppendChild(xv);
            }
            if (m_Format != null && m_Format.Length > 0)
            {
                XmlNode xv = CreateNode("Format", m_Format);
                xn.AppendChild(xv);
            }
            if (Length != 0)
            {
                XmlNode xv = CreateNode("length", Length);
                xn.AppendChild(xv);
            }
            if (TakeValueFromField != Guid.Empty)
            {
                XmlNode xv = CreateNode("TakeValueFromField", TakeValueFromField);
                xn.AppendChild(xv);
            }
            if (WriteToLogFile)
            {
                XmlNode xv = CreateNode("WriteToLogFile", WriteToLogFile);
                xn.AppendChild(xv);
            }
            if (Notes.Length > 0)
            { 
                XmlNode xv = CreateNode("Notes", Notes);
                xn.AppendChild(xv);
            }
            XmlNode xvP = CreateNode("ProvideAsParameter", ProvideAsParameter);
            xn.AppendChild(xvP);
            // The new element is attached to its parent before the children are saved into it, so
            // the child fields are nested under this field's element.
            node.AppendChild(xn);
            Fields.SaveXML(xn);
        }
        #endregion
    }
}
