/*
 * Extends the base Field for text file columns with an alignment, a fill string, a filling flag
 * and a name alias, and carries these through attribute copying and XML persistence. LoadXML and
 * SaveXML each run the base implementation first and then work on the child nodes of CurrentNode.
 * Loading picks the alignment format by comparing the adapter flow's version string. Saving leaves
 * out default values, so loading falls back to the current defaults when a node is absent.
 */
using System.ComponentModel;
using System.Xml;

namespace TelveRio.Core.Adapter
{
    public class TextFileAdapterField : Field
    {
        #region Members

        [Description("Text alignment: left, center or right")]
        [DefaultValue(TextAlignment.Left)]
        private TextAlignment textAlignment;

        private string nameAlias = string.Empty;

        /// <summary>
        /// Starts as a single space, which is the value SaveXML treats as default and does not
        /// write.
        /// </summary>
        private string textFill = " ";

        private bool filling = true;

        #endregion Members

        #region Methods

        public TextFileAdapterField()
        {
        }

        /// <summary>
        /// The base attributes are always copied, but alignment, fill and filling are copied only
        /// when the destination is also a TextFileAdapterField.
        /// </summary>
        public override void CopyFieldAttributes(Field dstField, bool bIncludeFieldLength)
        {
            base.CopyFieldAttributes(dstField, bIncludeFieldLength);
            if (dstField is TextFileAdapterField)
            {
                TextFileAdapterField textFileAdapterField = (TextFileAdapterField)dstField;
                textFileAdapterField.TextAlignment = TextAlignment;
                textFileAdapterField.TextFill = TextFill;
                textFileAdapterField.Filling = Filling;
            }
        }

        public override void LoadXML(XmlNode node)
        {
            base.LoadXML(node);
            // Nothing more is read when the base load produced no current node.
            if (CurrentNode == null)
            {
                return;
            }
            XmlNode xmlNode = null;
            // Versions that sort after "4.2.1" by string comparison store the alignment as an enum
            // name. Older ones store an integer, where 0 means Left and any other value, such as
            // 2, means Right.
            if (Adapter.Flow.Version.CompareTo("4.2.1") > 0)
            {
                xmlNode = CurrentNode.SelectSingleNode("textalignment");
                if (xmlNode != null)
                {
                    TextAlignment = (TextAlignment)GetNodeValueEnum(xmlNode, typeof(TextAlignment), (int)TextAlignment);
                }
            }
            else
            {
                xmlNode = CurrentNode.SelectSingleNode("textalignment");
                if (GetNodeValueInteger(xmlNode, (int)TextAlignment) == 0)
                {
                    TextAlignment = TextAlignment.Left;
                }
                else
                {
                    TextAlignment = TextAlignment.Right;
                }
            }
            // When the node exists, a missing or empty value ends up as a single space through the
            // TextFill setter.
            xmlNode = CurrentNode.SelectSingleNode("textfill");
            if (xmlNode != null)
            {
                TextFill = GetNodeValue(xmlNode, " ");
            }
            // If the node is absent, the current Filling value is passed as the fallback, which
            // keeps it unchanged when no value is found.
            xmlNode = CurrentNode.SelectSingleNode("Filling");
            Filling = GetNodeValueBoolean(xmlNode, Filling);
            xmlNode = CurrentNode.SelectSingleNode("NameAlias");
            NameAlias = GetNodeValueString(xmlNode, NameAlias);
        }

        public override void SaveXML(XmlNode node)
        {
            base.SaveXML(node);
            if (CurrentNode != null)
            {
                XmlNode xmlNode = null;
                xmlNode = CreateNode("textalignment", TextAlignment.ToString());
                CurrentNode.AppendChild(xmlNode);
                // The fill is written only when it differs from the default space.
                if (TextFill != " ")
                {
                    xmlNode = CreateNode("textfill", TextFill);
                    CurrentNode.AppendChild(xmlNode);
                }
                // Filling is saved only for a nonzero Length, so fields with Length 0 reload with
                // their current Filling value.
                if (Length != 0)
                {
                    xmlNode = CreateNode("Filling", Filling);
                    CurrentNode.AppendChild(xmlNode);
                }
                // An empty alias is not written.
                if (NameAlias.Length != 0)
                {
                    xmlNode = CreateNode("NameAlias", NameAlias);
                    CurrentNode.AppendChild(xmlNode);
                }
            }
        }

        [DefaultValue(DataType.String)]
        [Category("Common")]
        [Description("Name alias, used for dynamic column detection")]
        public string NameAlias
        {
            get
            {
                return nameAlias;
            }
            set
            {
                nameAlias = value;
            }
        }

        [DefaultValue(0)]
        [Description("The number of characters the field will be formatted. 0 = ignored")]
        public int Length
        {
            get
            {
                return m_Length;
            }
            set
            {
                m_Length = value;
                // Negative lengths are clamped, so setting -5 stores 0, which the description
                // treats as ignored.
                if (m_Length < 0)
                {
                    m_Length = 0;
                }
            }
        }

        public TextAlignment TextAlignment
        {
            get
            {
                return textAlignment;
            }
            set
            {
                textAlignment = value;
            }
        }

        [DefaultValue(" ")]
        [Description("Enter the character how the fixed length should be filled with. Default = Space")]
        public string TextFill
        {
            get
            {
                return textFill;
            }
            set
            {
                textFill = value;
                // Null or empty input becomes a single space, so TextFill is never empty.
                if (textFill == null || textFill.Length == 0)
                {
                    textFill = " ";
                }
            }
        }

        [DefaultValue(true)]
        [Description("")]
        public bool Filling
        {
            get
            {
                return filling;
            }
            set
            {
                filling = value;
            }
        }
        #endregion
    }
}
