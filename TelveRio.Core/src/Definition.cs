/*
 * Holds one read or write definition as a list of adapters, created on first use and tied to this
 * object's XML, along with Flow and Step references. LoadXML and SaveXML map it to a "read" or
 * "write" child element, chosen by DefinitionType, and pass that element to the adapter list.
 * GetField searches every adapter's fields, including nested ones, for an ID.
 */
using System;
using System.Xml;
using TelveRio.Core.Adapter;

namespace TelveRio.Core
{
    public class Definition : FH
    {
        /// <summary>
        /// Set only by the constructor; decides whether the "read" or "write" element is used.
        /// </summary>
        private DefinitionType definitionType;
        private Adapters adapters;
        private BaseAdapter baseAdapter;
        private Flow flow;
        private Step step;

        public Definition(DefinitionType type)
        {
            definitionType = type;

        }

        ~Definition()
        {
            Dispose();
        }

        /// <summary>
        /// The field is cleared after disposal, so a later call, such as from the finalizer after
        /// an explicit Dispose, disposes nothing again.
        /// </summary>
        public void Dispose()
        {
            if (baseAdapter != null)
            {
                baseAdapter.Dispose();
            }

            baseAdapter = null;
        }

        #region 属性

        public DefinitionType DefinitionType
        {
            get { return this.definitionType; }
        }

        /// <summary>
        /// Built on first access only; it is given this object's XML at that moment and a
        /// back-reference to this definition.
        /// </summary>
        public Adapters Adapters
        {
            get
            {

                if (this.adapters == null)
                {
                    this.adapters = new Adapters();

                    this.adapters.XML = this.XML;
                    this.adapters.Definition = this;
                }

                return this.adapters;
            }
        }

        /// <summary>
        /// The first adapter in the list, or null when the list is empty.
        /// </summary>
        public BaseAdapter Adapter
        {
            get
            {
                BaseAdapter result;
                if (this.Adapters.Count == 0)
                {
                    result = null;
                }
                else
                {
                    result = this.Adapters[0];
                }
                return result;
            }
            // Replaces index 0, and assigning null just removes it, shifting the rest up: with [A,
            // B], setting null leaves [B], so the getter then returns B.
            set
            {
                if (this.Adapters.Count > 0)
                {
                    this.Adapters.RemoveAt(0);
                }
                if (value != null)
                {
                    this.Adapters.Insert(0, value);

                }
            }
        }

        public Flow Flow
        {
            get
            {
                return this.flow;
            }
            set
            {
                this.flow = value;
            }
        }

        public Step Step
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

        #endregion

        public override void LoadXML(XmlNode node)
        {
            // A null node leaves the adapters untouched.
            if (node == null)
            {
                return;
            }

            XmlNode definitionNode = null;
            // Every type other than Read uses the "write" element, matching SaveXML. definitionNode stays
            // null when that element is missing.
            if (this.DefinitionType != DefinitionType.Read)
            {
                definitionNode = node.SelectSingleNode("write");
            }
            else
            {
                definitionNode = node.SelectSingleNode("read");
            }
            this.Adapters.LoadXML(definitionNode);

        }

        public override void SaveXML(XmlNode node)
        {
            if (node == null)
            {
                return;
            }

            XmlNode definitionNode = null;

            // A new element is appended on every call, so saving twice into the same node produces
            // two elements.
            if (this.DefinitionType == DefinitionType.Read)
            {
                definitionNode = CreateNode("read");
            }
            else
            {
                definitionNode = CreateNode("write");

            }

            node.AppendChild(definitionNode);

            Adapters.SaveXML(definitionNode);


        }


        /// <summary>
        /// Adapters are searched in list order and null entries are skipped; the first match wins,
        /// and null means no adapter holds the ID.
        /// </summary>
        public Field GetField(Guid fieldID)
        {

            foreach (BaseAdapter adapter in this.Adapters)
            {
                if (adapter != null)
                {
                    Field fiResult = FindField(fieldID, adapter.Fields);
                    if (fiResult != null)
                    {
                        return fiResult;
                    }

                }
            }

            return null;

        }
        /// <summary>
        /// Depth first: each field's subtree is searched before its next sibling, so with
        /// [A(children C), B], C is found before B is checked.
        /// </summary>
        private Field FindField(Guid fieldId, Fields fields)
        {
            if (fields == null)
            {
                return null;
            }
            foreach (Field field in fields)
            {
                if (field.ID == fieldId)
                {
                    return field;
                }
                Field nestedField = this.FindField(fieldId, field.Fields);
                if (nestedField != null)
                {
                    return nestedField;
                }
            }
            return null;
        }



    }
}
