/*
 * Holds an ordered list of Field objects that can nest, since each field carries its own Fields
 * list, and keeps every member tied to the same adapter, XML document and parent field as its
 * owning list. Add and Insert rename a field when the adapter forbids repeated names. Several
 * lookups, removal, row-value reset and counting walk the whole nested tree, while name checks and
 * index lookups stay on one level. LoadXML and SaveXML read and write a "fields" element with one
 * "field" child per member.
 */
using TelveRio.Core.Adapter;
using System;
using System.Collections.Generic;
using System.Xml;

namespace TelveRio.Core {
    public class Fields : List<Field>, IDisposable {
        #region Privates
        /// <summary>
        /// Only the fallback value: the Adapter getter returns the parent field's adapter when one
        /// is set.
        /// </summary>
        private BaseAdapter adapter;
        private Field parentField;
        private XmlDocument xmlDocument;
        #endregion

        #region Constructors
        public Fields() {}
        #endregion
        #region Functions
        ~Fields() { }

        /// <summary>
        /// Only empties this level of the list; the nested fields are not disposed one by one.
        /// </summary>
        public void Dispose() { this.Clear(); }

        /// <summary>
        /// This hides List&lt;Field&gt;.Add rather than overriding it, so a call through a
        /// List&lt;Field&gt; reference skips the renaming and the context copying. With no adapter,
        /// or one that allows repeated names, the name is kept as given.
        /// </summary>
        public void Add(Field field) {

            int suffixNumber = 1;
            string uniqueName = field.Name;
            // The suffix is always added to the original name, and Contains ignores case. For
            // example, with "Price" and "Price_1" present, adding "price" tries "price_1" and ends
            // with "price_2".
            if (this.Adapter != null && !this.Adapter.AllowMultiFieldNames) { while (Contains(uniqueName)) { uniqueName = field.Name + "_" + suffixNumber.ToString(); ++suffixNumber; } }
            field.Name = uniqueName;
            field.XML = this.XML;
            field.Adapter = this.Adapter;
            field.ParentField = this.ParentField;
            base.Add(field);
        }

        public void Insert(int index, Field field) {
            field.XML = this.XML;
            field.Adapter = this.Adapter;
            field.ParentField = this.ParentField;
            int suffixNumber = 1;
            string uniqueName = field.Name;
            if (this.Adapter != null && !this.Adapter.AllowMultiFieldNames) { while (Contains(uniqueName)) { uniqueName = field.Name + "_" + suffixNumber.ToString(); ++suffixNumber; } }
            field.Name = uniqueName;
            field.ParentField = this.ParentField;
            base.Insert(index, field);
        }

        /// <summary>
        /// Matches by ID. If no field matches, fieldinsert goes to the front of the list rather
        /// than to the end.
        /// </summary>
        public void InsertAfter(Field insertafter, Field fieldinsert) {
            int i = 0;
            int idx = -1;
            foreach (Field f in this) {
                if (f.ID == insertafter.ID) { idx = i; break; }
                i++;
            }
            if (idx >= 0) { idx = idx + 1; } else { idx = 0; }
            Insert(idx, fieldinsert);
        }

        public bool Remove(Field field) { return this.Remove(field, this); }

        /// <summary>
        /// Tries this level first. Then it searches depth first through each child's list and stops
        /// at the first list that removes the field. An empty level returns false without searching
        /// any deeper.
        /// </summary>
        private bool Remove(Field field, Fields fields) {
            if (fields != null && fields.Count > 0) {
                bool removed;
                if (!(removed = base.Remove(field))) {
                    foreach (Field f in fields) {
                        if (removed = f.Fields.Remove(field, f.Fields)) { break; }
                    }
                }
                return removed;
            }
            return false;
        }

        public BaseAdapter Adapter {
            // The parent field's adapter takes priority, so setting this property has no effect on
            // the getter while the parent field has an adapter.
            get { if (this.ParentField != null && this.ParentField.Adapter != null) return this.ParentField.Adapter; return this.adapter; }
            set {
                this.adapter = value;
                foreach (Field f in this) { f.Adapter = this.adapter; }
            }
        }

        public Field ParentField {
            get { return this.parentField; }
            set {
                this.parentField = value;
                foreach (Field f in this) { f.ParentField = this.ParentField; }
            }
        }

        public XmlDocument XML {
            get { if (this.ParentField != null && this.ParentField.XML != null) return this.ParentField.XML; return this.xmlDocument; }
            set {
                this.xmlDocument = value;
                foreach (Field f in this) { f.XML = this.xmlDocument; }
            }
        }

        /// <summary>
        /// Reset all rowValues
        /// </summary>
        public void ResetRowValues() { this.ResetRowValues(this); }

        /// <summary>
        /// Clears the row values at every nesting level, not only the top one.
        /// </summary>
        private void ResetRowValues(Fields field) {
            if (field != null && field.Count > 0) {
                foreach (Field f in field) {
                    f.RowValues.Clear();
                    this.ResetRowValues(f.Fields);
                }
            }
        }

        /// <summary>
        /// Only this level is searched, and the comparison ignores case.
        /// </summary>
        public bool Contains(string fieldname) {
            foreach (Field f in this) {
                if (f.Name.ToLower() == fieldname.ToLower()) return true;
            }
            return false;
        }

        public int GetFieldIndex(Field field) {
            int i = 0;
            foreach (Field f in this) {
                if (field.ID == f.ID) return i;
                i++;
            }
            return -1;
        }

        /// <summary>
        /// Goes through Add, so loaded fields get renamed and pick up this list's adapter, document
        /// and parent field. When an adapter is set, that adapter builds each field from its XML
        /// node.
        /// </summary>
        public void LoadXML(XmlNode node) {
            XmlNode fieldsNode = node.SelectSingleNode("fields");
            if (fieldsNode != null) {

                foreach (XmlNode f in fieldsNode.SelectNodes("field")) {
                    Field field;
                    if (this.Adapter == null) {
                        field = new Field();
                        field.LoadXML(f);
                    } else {
                        field = this.Adapter.CreateFieldFromXmlNode(f);
                    }
                    this.Add(field);
                }
            }
        }

        public void SaveXML(XmlNode node) {
            if (node != null && this.Count > 0) {
                // Needs XML to resolve to a document, whether its own or the parent field's. An
                // empty list writes no "fields" element at all.
                XmlNode fieldsNode = this.XML.CreateElement("fields");
                node.AppendChild(fieldsNode);
                foreach (Field f in this) {
                    f.SaveXML(fieldsNode);
                }
            }
        }

        public void FieldUp(Field field) {
            int i = -1;
            int idx = 0;
            foreach (Field f in this) {
                if (f.ID == field.ID) { i = idx; break; }
                idx++;
            }
            // Nothing moves if the field is first (i = 0) or missing (i = -1). A field at index 2
            // is removed and then inserted again at index 1.
            if (i > 0) {
                int newIndex = i - 1;
                this.RemoveAt(i);
                this.Insert(newIndex, field);
            }
        }

        public void FieldDown(Field field) {
            int i = -1;
            int idx = 0;
            foreach (Field f in this) {
                if (f.ID == field.ID) { i = idx; break; }
                idx++;
            }
            // In a list of 3, index 1 is removed, leaving 2 items, and the field is inserted again
            // at index 2, which is the end.
            if (i >= 0 && i < this.Count - 1) {
                int newIndex = i + 1;
                this.RemoveAt(i);
                this.Insert(newIndex, field);
            }
        }

        public int CountIncludeSubFields { get { return this.CountWithSubFields(this); } }
        #endregion
        /// <summary>
        /// Get Field by name search
        /// Case - insensitive
        /// </summary>
        /// <param name="name">name</param>
        public Field this[string name] {
            // Only this level is searched, and null is returned if no name matches.
            get { foreach (Field f in this) { if (f.Name.ToUpper() == name.ToUpper()) return f; } return null; }
        }
        /// <summary>
        /// Get Field by id search
        /// </summary>
        /// <param name="id">guid</param>
        public Field this[Guid id] { get { return this.GetById(this, id); } }
        /// <summary>
        /// Depth first: it checks each field before that field's children and returns the first
        /// field whose ID matches.
        /// </summary>
        private Field GetById(Fields fields, Guid id) {
            Field result = null;
            foreach (Field f in fields) {
                if (f.ID == id) { result = f; break; }
                if (f.Fields.Count > 0) {
                    result = this.GetById(f.Fields, id);
                    if (result != null) break;
                }
            }
            return result;
        }

        private int CountWithSubFields(Fields fields) {
            int count = fields.Count;
            // For example, two fields, one of them with three child fields, give 2 + 3 = 5.
            foreach (Field f in fields) { count = count + this.CountWithSubFields(f.Fields); }
            return count;
        }
    }
}
