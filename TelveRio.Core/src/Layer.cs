/*
 * Models a named layer that holds a reference to a Flow, a description, and a list of adapter IDs
 * whose fields are hidden. The list is created lazily through the _Fields getter, changed by
 * SetHideFieldAdapter and checked by HideFieldsForAdapter. LoadXML reads the id, name, description
 * and hidden-adapter IDs from a node, and SaveXML writes the same data as a new "layer" child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace TelveRio.Core
{
    public class Layer : FH
    {
        public Layer()
        {
        }
        private List<Guid> _HideFields;

        public Flow Flow { get; set; }



        /// <summary>
        /// Returns true only when the adapter ID is in the hidden list.
        /// </summary>
        public bool HideFieldsForAdapter(Guid adapterID)
        {
            var val = _Fields.Contains(adapterID);
            if (!val) return false;

            return true;
        }
        /// <summary>
        /// Adds the ID only when hiding it and it is absent, and removes it only when showing it
        /// and it is present, so this method never adds a duplicate.
        /// </summary>
        public void SetHideFieldAdapter(Guid adapterID, bool hide)
        {
            var val = _Fields.Contains(adapterID);
            if (hide && !val)
            {
                _Fields.Add(adapterID);
            }
            else if (!hide & val)
            {
                _Fields.Remove(adapterID);
            }

        }
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// Creates the backing list on first access, so callers never get null.
        /// </summary>
        private List<Guid> _Fields
        {
            get
            {
                if (_HideFields == null)
                    _HideFields = new List<Guid>();

                return _HideFields;
            }
        }
        public override string ToString()
        {
            return Name;
        }
        #region Load Save 加载保存
        public override void LoadXML(XmlNode node)
        {
            if (node == null)
                return;

            CurrentNode = node;
            // The Guid constructor throws a FormatException when the text is not a valid GUID.
            ID = new Guid(GetNodeAttribute(node, "id"));
            Name = GetNodeAttribute(node, "name");

            var des = node.SelectSingleNode("Description");
            Description = GetNodeValue(des, Description);

            des = node.SelectSingleNode("HideFields");

            if (des != null)
            {
                var fields = des.SelectNodes("Adapter");

                if (fields != null)
                {
                    foreach (XmlNode n in fields)
                    {
                        // Each Adapter element's text becomes one hidden ID, with Guid.Empty's
                        // text passed as the default value.
                        _Fields.Add(new Guid(GetNodeValue(n, Guid.Empty.ToString())));
                    }
                }
            }
        }
        public override void SaveXML(XmlNode node)
        {
            var l = CreateNode("layer");
            CurrentNode = l;
            SetNodeAttribute(l, "name", Name);
            SetNodeAttribute(l, "id", this.ID);
            node.AppendChild(l);

            // Description and HideFields are written only when they are non-empty. When they are
            // absent, LoadXML keeps its defaults.
            if (Description.Length > 0)
            {
                XmlNode des = CreateNode("Description", Description);
                l.AppendChild(des);
            }

            if (_Fields.Count > 0)
            {
                var des = CreateNode("HideFields");

                l.AppendChild(des);

                foreach (var item in _Fields)
                {
                    XmlNode sub = CreateNode("Adapter", item);
                    des.AppendChild(sub);
                }

            }

        }





        #endregion
    }
}
