using System;
using System.Collections.Generic;
using System.Xml;
using TelveRio.Core.Adapter;

namespace TelveRio.Core.Adapter
{
    /// <summary>
    /// Group of Adapter
    /// </summary>
	public class Adapters : List<BaseAdapter>
	{
        private XmlDocument m_XmlDocument = null;
        private Definition m_Definition = null;

		/// <summary>
		/// Group of Adapter
		/// </summary>
		public Adapters()
		{
		}

        /// <summary>
        /// Load the XML configuration
        /// </summary>
        /// <param name="node"></param>
        public void LoadXML(XmlNode node)
        {
            string adapterTag = "Adapter";

            // Existing adapters are discarded before loading, so a load replaces the list rather
            // than merging into it.
            this.Clear();
            XmlNode adaptersNode = node.SelectSingleNode("Adapters");
            // Without an "Adapters" element the given node itself holds the adapters, and their
            // element name is lowercase "adapter".
            if (adaptersNode == null)
            {
                adaptersNode = node;
                adapterTag = adapterTag.ToLower();
            }

            XmlNodeList nodeL = adaptersNode.SelectNodes(adapterTag);
            BaseAdapter newAD;
            foreach (XmlNode n in nodeL)
            {
                // Adding through this.Add also wires XML and Definition, so Definition must be set
                // before LoadXML is called.
                newAD = BaseAdapter.CreateAdapterFromXmlNode(n, this.Definition);
                this.Add(newAD);
            }
        }

        /// <summary>
        /// Get the latest value that was read from the given field
        /// </summary>
        /// <param name="fieldID"></param>
        /// <returns></returns>
        public object GetLastFieldValue(Guid fieldID)
        {
            foreach (BaseAdapter a in this)
            {
                if (a == null)
                    continue;
                int index = 0;
                bool ok = false;
                // The field position doubles as the index into LastRowValues, so both lists must
                // be in the same order.
                foreach (Field f in a.Fields)
                {
                    if (f.ID == fieldID)
                    {
                        ok = true;
                        break;
                    }
                    index++;
                }
                // Only the first adapter that contains the field is used; null is returned when
                // that adapter has no value yet at this position.
                if (ok)
                {
                    if (a.LastRowValues.Count > index)
                    {
                        return a.LastRowValues[index];
                    }
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Lookup the given FieldID and return the according field.
        /// </summary>
        /// <param name="fieldID"></param>
        /// <returns></returns>
        public Field GetField(Guid fieldID)
        {
            foreach (BaseAdapter a in this)
            {
                if (a == null)
                    continue;
                foreach (Field f in a.Fields)
                {
                    if (f.ID == fieldID)
                    {
                        return f;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Save the XML configuration
        /// </summary>
        /// <param name="node"></param>
        public void SaveXML(XmlNode node)
        {
            // XML must be set before saving; the element is created from that document and
            // appended even when the list is empty.
            XmlNode adaptersNode = XML.CreateElement("Adapters");
            node.AppendChild(adaptersNode);
            foreach (BaseAdapter a in this)
            {
                // Null entries are allowed in the list, since Add and Insert accept null, so they
                // are skipped here.
                if (a != null)
                {
                    a.SaveXML(adaptersNode);
                }
            }
        }

        /// <summary>
        /// Reference to a XML-Interface
        /// </summary>
        public XmlDocument XML {
            get {
                return m_XmlDocument;
            }
            set {
                m_XmlDocument = value;
            }
        }

        /// <summary>
        /// Reference to the definition
        /// </summary>
        public Definition Definition
        {
            get {
                return m_Definition;
            }
            set
            {
                m_Definition = value;
            }
        }

        /// <summary>
        /// Returns an Adapter with the given ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public BaseAdapter this[Guid id]
        {
            get
            {
                foreach (BaseAdapter a in this)
                {
                    if (a != null && a.ID == id)
                        return a;
                }
                return null;
            }
        }

		/// <summary>
		/// Returns or replaces the Adapter at the given position
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public new BaseAdapter this[int index] 
		{
			get 
			{
				return base[index];
			}
			set 
			{
				// Every way of putting an adapter into the list shares this list's XML document
				// and Definition; null can still be stored.
				if (value != null)
				{
					value.XML = this.XML;
					value.Fields.XML = this.XML;
					value.Definition = this.Definition;
					value.DataTypeFormat.XML = this.XML;
				}
				base[index] = value;
			}
		}

		/// <summary>
		/// Insert an Adapter at the given position
		/// </summary>
		/// <param name="index"></param>
		/// <param name="adapter"></param>
		public new void Insert(int index, BaseAdapter adapter)
		{
			if (adapter != null)
			{
				adapter.XML = this.XML;
				adapter.Fields.XML = this.XML;
                adapter.Definition = this.Definition;
				adapter.DataTypeFormat.XML = this.XML;
			}
			base.Insert(index, adapter);
		}

        /// <summary>
        /// Add a new adapter from its name
        /// </summary>
        /// <param name="name"></param>
        public void Add(string name)
        {
            BaseAdapter a = BaseAdapter.CreateAdapterFromName(name);
            // The name is handed to BaseAdapter.CreateAdapterFromName; a null result is still
            // added as a null entry.
            this.Add(a);
        }

        /// <summary>
        /// Add a new Adapter to the list
        /// </summary>
        /// <param name="adapter"></param>
        public new void Add(BaseAdapter adapter)
		{
			if (adapter != null)
			{
				adapter.XML = this.XML;
				adapter.Fields.XML = this.XML;
                adapter.Definition = this.Definition;
				adapter.DataTypeFormat.XML = this.XML;
			}
			base.Add(adapter);
		}

        /// <summary>
        /// Remove the given adapter from the list
        /// </summary>
        /// <param name="adapter"></param>
		public new void Remove(BaseAdapter adapter)
		{
			base.Remove(adapter);
		}
	}
}
