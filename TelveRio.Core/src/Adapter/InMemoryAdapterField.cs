/*
 * Describes one column of an in-memory adapter and keeps its key, sort and text settings in step
 * with the XML definition. LoadXML and SaveXML mirror each other: SaveXML writes a child node only
 * when a setting differs from its default, and LoadXML passes each property's current value as the
 * fallback when reading it back. Renaming a field outside definition loading copies the new name
 * to same-named fields of the in-memory adapters in the flow that share its table ID, across the
 * read and write definitions of every step. ImageIndex picks a tree icon from the key flag, the
 * sort order and whether the owning definition reads or writes.
 */
namespace TelveRio.Core.Adapter
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Xml;

    public class InMemoryAdapterField : Field
    {
        /// <summary>
        /// Set while a cascaded rename is running, so that the setters of the sibling fields, which
        /// run this same code, do not start a cascade of their own and recurse back. Being static,
        /// it is shared by every instance.
        /// </summary>
        private static bool isRenaming;
        private bool keyField;
        private SortOrder sorting;
        private string textFill = string.Empty;
        /// <summary>
        /// -1 is the default alignment; SaveXML writes it only for string fields with a positive
        /// length.
        /// </summary>
        private int textAlignment = -1;
        public const string NotAllowedPKFieldNameCharacters = "()[]{}-.%";

        public InMemoryAdapterField()
        {
        }

        public override void LoadXML(XmlNode node)
        {
            // The common field data is loaded first; the adapter-specific child nodes are then
            // looked up under CurrentNode, and nothing more is read if it is null.
            base.LoadXML(node);
            if (CurrentNode != null)
            {
                XmlNode currentNode = null;
                currentNode = CurrentNode.SelectSingleNode("KeyField");
                // Each read hands over the current value as the fallback argument; SaveXML omits
                // nodes that hold defaults, so a missing node is expected here.
                KeyField = GetNodeValueBoolean(currentNode, KeyField);
                currentNode = CurrentNode.SelectSingleNode("Sorting");
                // The sort order is stored as the enum name and read back through
                // GetNodeValueEnum, with the current order passed as an integer fallback.
                Sorting =
                    (SortOrder)GetNodeValueEnum(currentNode, typeof(SortOrder), (int)Sorting);
                currentNode = CurrentNode.SelectSingleNode("TextAlignment");
                TextAlignment = GetNodeValueInteger(currentNode, TextAlignment);
                currentNode = CurrentNode.SelectSingleNode("TextFill");
                TextFill = GetNodeValueString(currentNode, TextFill);
            }
        }

        [Description("The internal field name")]
        [Category("Common")]
        public override string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                // The old name is captured in upper case before the assignment; it is the key for
                // finding sibling fields case-insensitively, e.g. renaming CustNo to CustomerNo
                // also renames a field named custno in another adapter on the same table.
                string upper = base.Name.ToUpper();
                base.Name = value;
                // No cascade while the adapter is loading its XML definition, or while this setter
                // is itself being run by a cascade (isRenaming).
                if ((Adapter != null) && !((InMemoryAdapter)Adapter).LoadXmlDefinition && !isRenaming)
                {
                    InMemoryAdapter mbadapter = (InMemoryAdapter)Adapter;
                    // Adapters with an empty TableID have no siblings to match, so the cascade is
                    // skipped.
                    if (mbadapter.TableID != Guid.Empty)
                    {
                        // Every step of the flow is scanned, first its read definition and then
                        // its write definition, for in-memory adapters on the same table.
                        for (int num = 0; num < mbadapter.Flow.Steps.Count; num++)
                        {
                            Step step = mbadapter.Flow.Steps[num];
                            for (int num3 = 0; num3 < step.DefinitionRead.Adapters.Count; num3++)
                            {
                                BaseAdapter definitionAdapter = step.DefinitionRead.Adapters[num3];
                                if (definitionAdapter is InMemoryAdapter)
                                {
                                    InMemoryAdapter adapter3 =
                                        (InMemoryAdapter)definitionAdapter;
                                    if (adapter3.TableID == mbadapter.TableID)
                                    {
                                        for (int i = 0; i < adapter3.Fields.Count; i++)
                                        {
                                            // The field with this ID is excluded so that the field
                                            // being renamed is not visited again; any other field
                                            // whose name matched the old one gets the new name.
                                            if ((adapter3.Fields[i].ID != ID) &&
                                                (adapter3.Fields[i].Name.ToUpper() == upper))
                                            {
                                                // The flag is raised before the nested assignment
                                                // and cleared in finally, so a failing rename is
                                                // traced, the loop goes on with the next field, and
                                                // later renames can still cascade.
                                                isRenaming = true;
                                                try
                                                {
                                                    adapter3.Fields[i].Name = value;
                                                }
                                                catch (Exception exception)
                                                {
                                                    TelveRio.Core.FHTrace.Write(exception);
                                                }
                                                finally
                                                {
                                                    isRenaming = false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // The same matching and renaming is applied to the adapters of the
                            // write definition.
                            for (int num4 = 0; num4 < step.DefinitionWrite.Adapters.Count; num4++)
                            {
                                BaseAdapter adapter4 =
                                    step.DefinitionWrite.Adapters[num4];
                                if (adapter4 is InMemoryAdapter)
                                {
                                    InMemoryAdapter adapter6 =
                                        (InMemoryAdapter)adapter4;
                                    if (adapter6.TableID == mbadapter.TableID)
                                    {
                                        for (int j = 0; j < adapter6.Fields.Count; j++)
                                        {
                                            if ((adapter6.Fields[j].ID != ID) &&
                                                (adapter6.Fields[j].Name.ToUpper() ==
                                                 upper))
                                            {
                                                isRenaming = true;
                                                try
                                                {
                                                    adapter6.Fields[j].Name = value;
                                                }
                                                catch (Exception exception2)
                                                {
                                                    TelveRio.Core.FHTrace.Write(
                                                        exception2);
                                                }
                                                finally
                                                {
                                                    isRenaming = false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public override ImageIndex ImageIndex
        {
            get
            {
                // Read definitions show key, ascending or descending icons, with the key flag
                // taking precedence over sorting; write definitions and fields without an adapter
                // only distinguish a key from a plain field.
                if ((Adapter != null) && (Adapter.Definition.DefinitionType == DefinitionType.Read))
                {
                    if (KeyField)
                    {
                        m_ImageIndex = ImageIndex.PrimaryKeyRead;
                    }
                    else if (Sorting == SortOrder.Ascending)
                    {
                        m_ImageIndex = ImageIndex.InMemorySortASC;
                    }
                    else if (Sorting == SortOrder.Descending)
                    {
                        m_ImageIndex = ImageIndex.InMemorySortDESC;
                    }
                    else
                    {
                        m_ImageIndex = ImageIndex.Field;
                    }
                }
                else if (KeyField)
                {
                    m_ImageIndex = ImageIndex.PrimaryKeyWrite;
                }
                else
                {
                    m_ImageIndex = ImageIndex.Field;
                }
                // The chosen index is stored in m_ImageIndex before it is returned, so the field
                // keeps the last computed icon.
                return m_ImageIndex;
            }
        }

        public override void SaveXML(XmlNode node)
        {
            base.SaveXML(node);
            if (CurrentNode != null)
            {
                XmlNode newChild = null;
                // Only non-default values are written: a false key flag and SortOrder.None produce
                // no nodes.
                if (KeyField)
                {
                    newChild = CreateNode("KeyField", KeyField);
                    CurrentNode.AppendChild(newChild);
                }
                if (Sorting != SortOrder.None)
                {
                    newChild = CreateNode("Sorting", Sorting.ToString());
                    CurrentNode.AppendChild(newChild);
                }
                // Text alignment and fill are persisted only for string fields with a positive
                // length; for other fields they are dropped on save.
                if ((DataType == DataType.String) && (Length > 0))
                {
                    newChild = CreateNode("TextAlignment", TextAlignment);
                    CurrentNode.AppendChild(newChild);
                    newChild = CreateNode("TextFill");
                    SetNodeValueString(newChild, TextFill);
                    CurrentNode.AppendChild(newChild);
                }
            }
        }

        public string TextFill
        {
            get
            {
                return textFill;
            }
            set
            {
                textFill = value;
            }
        }

        public int TextAlignment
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

        public bool KeyField
        {
            get
            {
                return keyField;
            }
            set
            {
                keyField = value;
            }
        }

        public SortOrder Sorting
        {
            get
            {
                return sorting;
            }
            set
            {
                sorting = value;
            }
        }
    }
}
