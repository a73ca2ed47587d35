/*
 * Stores rows in DataTables kept in one static table manager that every instance shares, so one
 * step of a flow can write a table that a later step reads. Write prepares the table once, checks
 * field names and can set a primary key. After that it updates rows matched by key fields,
 * inserts, or skips each buffered row, and records the action in a display table. Read makes a
 * filtered, sorted copy of the table once and then hands rows out batch by batch into the field
 * buffers. Table choice and options go to and from XML through SaveXML and LoadXML. Rows written
 * since the last AcceptChanges, which InitStep calls, are left out of the filtered copy.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;

namespace TelveRio.Core.Adapter
{
    /// <summary>
    /// Each instance keeps its own cursor and working tables, but all of them resolve tables by
    /// Guid through GetTables, so two adapters with the same TableID work on the same table entry.
    /// </summary>
    public class InMemoryAdapter : BaseAdapter
    {
        /// <summary>
        /// A filter in DataTable expression syntax, passed unchanged to the DataView in
        /// ApplyFilterAndSorting; an empty string applies no filter.
        /// </summary>
        string mystr_Where = string.Empty;
        /// <summary>
        /// Text that GetWriteValue puts in place of line breaks when ReplaceLineBreaks is on; an
        /// empty string simply removes them.
        /// </summary>
        string mystr_ReplaceLineBreaksWith = string.Empty;

        /// <summary>
        /// Guid.Empty means no table has been chosen yet; the TableID getter then adopts the first
        /// table in the manager.
        /// </summary>
        Guid mguid_TableID = Guid.Empty;
        /// <summary>
        /// With these defaults every row is inserted and none is looked up by key; Update and
        /// IgnoreAvailable both need at least one key field.
        /// </summary>
        bool mbool_Insert = true;
        bool mbool_Update = false;
        /// <summary>
        /// Controls the warning raised when one input row matches more than one stored row during
        /// an update.
        /// </summary>
        bool mbool_RaiseUpdateWarning = true;
        bool mbool_IgnoreAvailable = false;
        bool mbool_ReplaceLineBreaks = false;

        /// <summary>
        /// When this is true and key fields exist, Write makes them the stored table's PrimaryKey,
        /// so a later insert with an existing key combination throws a ConstraintException.
        /// </summary>
        bool mbool_CreateUniqueKey = true;

        /// <summary>
        /// The table that rows come from. On write it is the shared stored table itself. On read it
        /// is the filtered and sorted copy made by ApplyFilterAndSorting, which later writes to the
        /// stored table don't reach.
        /// </summary>
        DataTable mtbl_CurrentDataTable;
        /// <summary>
        /// On write, it holds one row per processed input row with its row number and action. On
        /// read, ShowResults builds it from a copy. Either way it is what the result window shows.
        /// </summary>
        DataTable mtbl_DisplayTable;

        /// <summary>
        /// Changes only Execute's error handling: when set, failures are rethrown instead of
        /// reported as adapter messages.
        /// </summary>
        bool mbool_DummyAdapter;
        /// <summary>
        /// Static, so all instances in the process share one registry; ClearTables and SetTables
        /// replace it for every one of them.
        /// </summary>
        static InMemoryTableManager mobj_Tables;
        /// <summary>
        /// Counted once per input row, not per stored row touched; both counters are reset by
        /// Write's init call.
        /// </summary>
        long mlng_TotalInserts;
        long mlng_TotalUpdates;
        /// <summary>
        /// Registers the adapter as mass-data for both directions and applies default field
        /// permissions. Definition may still be null here, which InitDefaultParameters treats like
        /// a write definition.
        /// </summary>
        public InMemoryAdapter(bool bDummyAdapter = false)
        {
            mbool_DummyAdapter = bDummyAdapter;

            m_HandleWork = AdapterWork.Massdata;
            m_HandleDirection = AdapterDirection.Both;
            m_Description = RM.GetString("InMemoryAdapter_1000");

            InitDefaultParameters();
        }

        /// <summary>
        /// Drops all stored tables for every instance, and the next GetTables call starts a new,
        /// empty manager. Calling it when no manager exists does nothing.
        /// </summary>
        public static void ClearTables()
        {
            if (mobj_Tables != null)
            {
                mobj_Tables.Reset();
                mobj_Tables = null;
            }
        }

        /// <summary>
        /// Rebuilds this adapter's field list from the stored table's columns, which discards
        /// earlier field settings. It then pulls DataType, Length, TextAlignment and TextFill from
        /// each other in-memory adapter of the flow onto same-named fields. The TableID getter
        /// calls it only after storing the ID, so the TableID read here doesn't enter the
        /// defaulting branch again.
        /// </summary>
        private void AlignFields()
        {
            DataTable tbl_InMemory_Work = GetTables().GetTable(TableID).Table;

            if (tbl_InMemory_Work == null) return;

            this.Fields.Clear();
            foreach (DataColumn dc_CurrentColumn in tbl_InMemory_Work.Columns)
            {
                InMemoryAdapterField myobj_Field = new InMemoryAdapterField();
                myobj_Field.Name = dc_CurrentColumn.ColumnName;

                this.Fields.Add(myobj_Field);
            }

            if (this.Flow.Steps != null)
            {
                foreach (Step myobj_Step in this.Flow.Steps)
                {
                    foreach (BaseAdapter obj_CheckAdapter in myobj_Step.DefinitionRead.Adapters)
                    {
                        // The other adapter is the source here: AlignTableFieldProperties copies
                        // from the adapter it is given into every adapter sharing that table, and
                        // that includes the fields just created above.
                        if (obj_CheckAdapter.ID != ID && obj_CheckAdapter is InMemoryAdapter)
                        {
                            AlignTableFieldProperties((InMemoryAdapter)obj_CheckAdapter);
                        }
                    }

                    foreach (BaseAdapter obj_CheckAdapter in myobj_Step.DefinitionWrite.Adapters)
                    {
                        if (obj_CheckAdapter.ID != ID && obj_CheckAdapter is InMemoryAdapter)
                        {
                            AlignTableFieldProperties((InMemoryAdapter)obj_CheckAdapter);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Copies four layout properties from each field of Adapter to every field with the same
        /// name (compared upper-cased) in every in-memory read or write adapter on the same
        /// TableID, Adapter itself included. Every field involved must be an InMemoryAdapterField,
        /// or the cast throws. Example: a source field Amount with Length 10 sets Length 10 on
        /// AMOUNT in another step's reader of that table.
        /// </summary>
        public static void AlignTableFieldProperties(InMemoryAdapter Adapter)
        {
            if (Adapter != null)
            {
                for (int int_Field = 0; int_Field < Adapter.Fields.Count; int_Field++)
                {
                    Field myobj_Field = Adapter.Fields[int_Field];

                    #region Find and change the definition in all other in memory adapters inside the flow

                    for (int int_Step = 0; int_Step < Adapter.Flow.Steps.Count; int_Step++)
                    {
                        Step myobj_Step = Adapter.Flow.Steps[int_Step];

                        // Find in read adpatpers
                        for (int int_ReadAdapter = 0; int_ReadAdapter < myobj_Step.DefinitionRead.Adapters.Count; int_ReadAdapter++)
                        {
                            BaseAdapter myobj_OtherAdapter = myobj_Step.DefinitionRead.Adapters[int_ReadAdapter];
                            if (myobj_OtherAdapter is InMemoryAdapter)
                            {
                                InMemoryAdapter myobj_SecondAdapter = (InMemoryAdapter)myobj_OtherAdapter;
                                if (myobj_SecondAdapter.TableID == Adapter.TableID)
                                {
                                    for (int int_SecondAdapterField = 0; int_SecondAdapterField < myobj_SecondAdapter.Fields.Count; int_SecondAdapterField++)
                                    {
                                        if (myobj_Field.Name.ToUpper() == myobj_SecondAdapter.Fields[int_SecondAdapterField].Name.ToUpper())
                                        {
                                            InMemoryAdapterField myobj_SourceField = (InMemoryAdapterField)myobj_Field;
                                            InMemoryAdapterField myobj_DestinationField = (InMemoryAdapterField)myobj_SecondAdapter.Fields[int_SecondAdapterField];

                                            myobj_DestinationField.DataType = myobj_SourceField.DataType;
                                            myobj_DestinationField.Length = myobj_SourceField.Length;
                                            myobj_DestinationField.TextAlignment = myobj_SourceField.TextAlignment;
                                            myobj_DestinationField.TextFill = myobj_SourceField.TextFill;
                                        }
                                    }
                                }
                            }
                        }

                        // Find in write adpatpers
                        for (int int_WriteAdapter = 0; int_WriteAdapter < myobj_Step.DefinitionWrite.Adapters.Count; int_WriteAdapter++)
                        {
                            BaseAdapter myobj_OtherAdapter = myobj_Step.DefinitionWrite.Adapters[int_WriteAdapter];
                            if (myobj_OtherAdapter is InMemoryAdapter)
                            {
                                InMemoryAdapter myobj_SecondAdapter = (InMemoryAdapter)myobj_OtherAdapter;
                                if (myobj_SecondAdapter.TableID == Adapter.TableID)
                                {
                                    for (int int_SecondAdapterField = 0; int_SecondAdapterField < myobj_SecondAdapter.Fields.Count; int_SecondAdapterField++)
                                    {
                                        if (myobj_Field.Name.ToUpper() == myobj_SecondAdapter.Fields[int_SecondAdapterField].Name.ToUpper())
                                        {
                                            InMemoryAdapterField myobj_SourceField = (InMemoryAdapterField)myobj_Field;
                                            InMemoryAdapterField myobj_DestinationField = (InMemoryAdapterField)myobj_SecondAdapter.Fields[int_SecondAdapterField];

                                            myobj_DestinationField.DataType = myobj_SourceField.DataType;
                                            myobj_DestinationField.Length = myobj_SourceField.Length;
                                            myobj_DestinationField.TextAlignment = myobj_SourceField.TextAlignment;
                                            myobj_DestinationField.TextFill = myobj_SourceField.TextFill;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    #endregion

                }
            }
        }

        /// <summary>
        /// Returns how many rows were placed into the field buffers, and 0 once the table is
        /// exhausted. m_Rows is the cursor into the table and survives across calls, while
        /// m_CurrentRow indexes the buffer and restarts at 0 on each call. Example: with 5 rows and
        /// MaxRows 2, the calls return 2, 2, 1, then 0; a MaxRows of 0 or less reads to the end in
        /// one call.
        /// </summary>
        protected override int Read(int MaxRows, bool bInit)
        {
            if (bInit)
            {
                InitWork();

                m_Rows = 0;
                m_AggregateRows = 0;
                // Filtering and sorting run only on the init call; later calls keep walking the
                // same copy.
                if (GetTables().ContainsTable(TableID))
                {
                    mtbl_CurrentDataTable = GetTables().GetTable(TableID).Table;

                    this.ApplyFilterAndSorting();
                }
                else
                {
                    string err_msg = string.Format(RM.GetString("InMemoryAdapter_1003"), TableID);
                    this.RaiseFHMessageError(err_msg, true);
                }
            }

            m_CurrentRow = 0;
            while (MaxRows <= 0 || m_CurrentRow < MaxRows)
            {
                if (mtbl_CurrentDataTable.Rows.Count > m_Rows)
                {
                    foreach (Field myobj_CurrentField in this.Fields)
                    {
                        CurrentField = (InMemoryAdapterField)myobj_CurrentField;

                        RowValue myobj_RV = CurrentField.RowValues[m_CurrentRow];
                        // Values are read by column name, so every field needs a same-named column
                        // in the copy; DBNull is not a string and passes through untrimmed.
                        object obj_Value = mtbl_CurrentDataTable.Rows[m_Rows][CurrentField.Name];

                        if (AutoTrimFields)
                        {
                            if (obj_Value != null && obj_Value is string)
                            {
                                obj_Value = obj_Value.ToString().Trim();
                            }
                        }

                        CurrentField.RowValues[m_CurrentRow].Value = obj_Value;
                    }
                    m_Rows++;
                    m_CurrentRow++;

                    m_AggregateRows++;

                    // Raised once per row, before the Cancel check, so a cancelled read still
                    // reports the last row it copied.
                    RaiseEventAfterRowProcceeded();
                }
                else
                {
                    break;
                }

                if (Cancel)
                {
                    break;
                }
            }

            return m_CurrentRow;
        }
        /// <summary>
        /// Takes MaxRows buffered rows, or fewer if Cancel is set, into the stored table and
        /// returns how many it took. The init call prepares the table, the display table, the name
        /// checks and the key. Each pass after that decides between update, insert and skip, in
        /// that order, and records the decision.
        /// </summary>
        protected override int Write(int MaxRows, bool bInit)
        {
            DataRow myobj_DisplayRow = null;

            if (bInit)
            {
                InitWork();

                m_Rows = 0;
                m_AggregateRows = 0;
                mlng_TotalInserts = 0;
                mlng_TotalUpdates = 0;

                GetTables().InitFlow(Flow);

                // A write may be the first to name a table, so the entry is created on demand.
                if (!GetTables().ContainsTable(TableID))
                {
                    InMemoryTable mytbl_NewTable = new InMemoryTable(TableName, TableID);
                    GetTables().Add(mytbl_NewTable);
                }

                mtbl_CurrentDataTable = GetTables().GetTable(TableID).Table;
                // The display table is rebuilt on each init call, so the result window shows only
                // rows of the latest run.
                mtbl_DisplayTable = new DataTable(GetTables().GetTable(TableID).Name);
                // These names start with a space, so no field name that passes the letter check
                // below can match them.
                mtbl_DisplayTable.Columns.Add(" FH Row ", typeof(long));
                mtbl_DisplayTable.Columns.Add(" FH Action ", typeof(string));


                int int_KeyFields = 0;
                List<DataColumn> myobj_KeyColumns = new List<DataColumn>();

                // Columns definition of in memory data table
                foreach (Field myobj_Field in this.Fields)
                {
                    InMemoryAdapterField myobj_InMemoryField = (InMemoryAdapterField)myobj_Field;

                    if (myobj_InMemoryField.KeyField)
                    {
                        int_KeyFields++;
                        // Key columns are looked up in the stored table by field name; InitStep
                        // adds a column for each field.
                        myobj_KeyColumns.Add(mtbl_CurrentDataTable.Columns[myobj_InMemoryField.Name]);
                    }

                    if (myobj_InMemoryField.Name.Length > 0)
                    {
                        bool nomessy_start = false;
                        // Only ASCII letters count, so names like 1Amount, _id or Ärger fail. Key
                        // fields get an error and other fields only a warning; key names go into
                        // FindKeyRows' filter.
                        if ((myobj_InMemoryField.Name[0] >= 'a' && myobj_InMemoryField.Name[0] <= 'z') || (myobj_InMemoryField.Name[0] >= 'A' && myobj_InMemoryField.Name[0] <= 'Z'))
                            nomessy_start = true;

                        if (!nomessy_start)
                        {
                            string str_Message = string.Empty;

                            if (myobj_InMemoryField.KeyField)
                            {
                                str_Message = string.Format(RM.GetString("InMemoryAdapter_1006"), myobj_InMemoryField.Name);
                                this.RaiseFHMessageError(str_Message, myobj_InMemoryField, true);
                            }
                            else
                            {
                                str_Message = string.Format(RM.GetString("InMemoryAdapter_1007"), myobj_InMemoryField.Name);
                                this.RaiseFHMessageWarning(str_Message, myobj_InMemoryField);
                            }
                        }

                        bool messy_name = false;

                        // These characters carry meaning in DataTable expressions, and field names
                        // are put unescaped into the filter of FindKeyRows and the sort of
                        // ApplyFilterAndSorting. Example: Net-Price in a filter reads as Net minus
                        // Price.
                        if (myobj_InMemoryField.Name.IndexOfAny("()[]{}-.%".ToCharArray()) >= 0)
                            messy_name = true;

                        if (messy_name)
                        {
                            string str_Message = string.Empty;

                            if (myobj_InMemoryField.KeyField)
                            {
                                str_Message = string.Format(RM.GetString("InMemoryAdapter_1009"), myobj_InMemoryField.Name, "()[]{}-.%");
                                this.RaiseFHMessageError(str_Message, myobj_InMemoryField, true);
                            }
                            else
                            {
                                str_Message = string.Format(RM.GetString("InMemoryAdapter_1008"), myobj_InMemoryField.Name, "()[]{}-.%");
                                this.RaiseFHMessageWarning(str_Message, myobj_InMemoryField);
                            }
                        }
                    }

                    if (myobj_Field.Visible)
                    {
                        // Typed Object so a column can hold either the value or one of the text
                        // markers from GetDisplayValue.
                        DataColumn dc = new DataColumn(myobj_Field.Name, typeof(Object));
                        mtbl_DisplayTable.Columns.Add(dc);
                    }
                }
                // Both modes find rows through FindKeyRows, which has nothing to match on without
                // key fields.
                if (Update || IgnoreAvailable)
                {
                    if (int_KeyFields == 0)
                        this.RaiseFHMessageError(RM.GetString("InMemoryAdapter_1005"), true);
                }

                // Primary key creation
                if (CreateUniqueKey && myobj_KeyColumns.Count > 0)
                    mtbl_CurrentDataTable.PrimaryKey = myobj_KeyColumns.ToArray();
            }

            m_CurrentRow = 0;
            while (MaxRows <= 0 || m_CurrentRow < MaxRows)
            {
                myobj_DisplayRow = mtbl_DisplayTable.NewRow();

                string str_InsertOrUpdate = string.Empty;
                int int_FoundRows = 0;

                // Each input row is first looked up by its key values in the stored table.
                if (Update)
                {
                    DataRow[] myobj_FoundRows = this.FindKeyRows();

                    if (myobj_FoundRows != null && myobj_FoundRows.Length > 0)
                    {
                        // Counted once, even when several stored rows match.
                        TotalUpdates++;

                        str_InsertOrUpdate = "update";

                        foreach (DataRow myobj_Row in myobj_FoundRows)
                        {
                            int_FoundRows++;

                            foreach (Field myobj_CurrentField in this.Fields)
                            {
                                CurrentField = (InMemoryAdapterField)myobj_CurrentField;

                                RowValue myobj_RV = CurrentField.RowValues[m_CurrentRow];
                                object obj_Value = GetWriteValue(myobj_RV);

                                // Key fields are never rewritten, since they are what matched. An
                                // empty value leaves the stored column as it was instead of
                                // clearing it.
                                if (!CurrentField.KeyField)
                                {
                                    if (!myobj_RV.IsEmpty)
                                        myobj_Row[CurrentField.Name] = obj_Value;

                                    if (CurrentField.Visible)
                                    {
                                        myobj_DisplayRow[CurrentField.Name] = GetDisplayValue(obj_Value, myobj_RV);
                                    }
                                }
                                else if (CurrentField.Visible)
                                {
                                    myobj_DisplayRow[CurrentField.Name] = obj_Value;
                                }
                            }
                        }
                        // Every matching row has already been updated at this point; the warning
                        // only reports that the key matched more than one row.
                        if (int_FoundRows > 1)
                        {
                            if (RaiseUpdateWarning)
                            {
                                RaiseFHMessageWarning(RM.GetString("InMemoryAdapterConfig_1004"));
                            }
                        }

                    }
                }

                // An insert happens only when no stored row was updated, so with both Update and
                // Insert on a row is updated if found and inserted otherwise.
                if (int_FoundRows == 0 && Insert)
                {
                    bool bool_DoInsert = true;

                    // Skips rows whose key already exists; this is reached only when Update is off
                    // or found nothing.
                    if (IgnoreAvailable)
                    {
                        DataRow[] myobj_FoundRows = this.FindKeyRows();

                        if (myobj_FoundRows != null && myobj_FoundRows.Length > 0)
                        {
                            str_InsertOrUpdate = "ignored";
                            bool_DoInsert = false;
                        }
                    }

                    if (bool_DoInsert)
                    {
                        TotalInserts++;

                        str_InsertOrUpdate = "insert";

                        // Fields with an empty value keep the column default, which is DBNull
                        // unless the column defines another default.
                        DataRow myobj_Row = mtbl_CurrentDataTable.NewRow();
                        foreach (Field myobj_CurrentField in this.Fields)
                        {
                            CurrentField = (InMemoryAdapterField)myobj_CurrentField;

                            RowValue myobj_RV = CurrentField.RowValues[m_CurrentRow];
                            object obj_Value = GetWriteValue(myobj_RV);

                            if (!myobj_RV.IsEmpty)
                                    myobj_Row[CurrentField.Name] = obj_Value;

                            if (CurrentField.Visible)
                            {
                                myobj_DisplayRow[CurrentField.Name] = GetDisplayValue(obj_Value, myobj_RV);
                            }
                        }
                        // With a primary key set, a duplicate key combination throws here.
                        mtbl_CurrentDataTable.Rows.Add(myobj_Row);
                    }
                }

                if (myobj_DisplayRow != null)
                {
                    // One-based and counted across calls, since m_Rows is reset only on init; the
                    // first row of a second batch of 100 shows 101.
                    myobj_DisplayRow[" FH Row "] = m_Rows + 1;
                    // The action is update, insert or ignored, or empty when the row was neither
                    // updated nor inserted, for example with Insert off and no match.
                    myobj_DisplayRow[" FH Action "] = str_InsertOrUpdate;
                    mtbl_DisplayTable.Rows.Add(myobj_DisplayRow);
                }

                WriteToLogfile(m_CurrentRow, str_InsertOrUpdate.ToUpper());

                m_Rows++;
                m_CurrentRow++;

                m_AggregateRows++;

                RaiseEventAfterRowProcceeded();

                if (Cancel)
                {
                    break;
                }
            }

            return m_CurrentRow;
        }

        /// <summary>
        /// Wipes every stored table in the shared manager, for all adapters and not only this
        /// one's.
        /// </summary>
        public override void InitDefinition()
        {
            GetTables().Reset();
        }

        /// <summary>
        /// Makes sure this adapter's table exists and has an Object column for each field before
        /// the step runs. AcceptChanges then marks all rows unchanged. That makes rows written
        /// before this call visible to the OriginalRows view in ApplyFilterAndSorting, and gives
        /// modified rows their current values there.
        /// </summary>
        public override void InitStep()
        {
            base.InitStep();

            InMemoryTable myobj_Table = GetTables().GetTable(TableID);

            if (myobj_Table == null)
            {
                myobj_Table = new InMemoryTable(TableName, TableID);
                GetTables().Add(myobj_Table);
            }

            foreach (Field myobj_CurrentField in this.Fields)
            {
                // Existing columns keep their type; only missing names are added.
                if (!myobj_Table.Table.Columns.Contains(myobj_CurrentField.Name))
                {
                    DataColumn new_column = new DataColumn(myobj_CurrentField.Name, typeof(Object));
                    myobj_Table.Table.Columns.Add(new_column);
                }
            }

            myobj_Table.Table.AcceptChanges();
        }

        /// <summary>
        /// Writes the chosen table and the ID and name of every table in the shared manager, so
        /// each saved adapter carries the whole table list. Write options are saved only for write
        /// definitions and Where only for read ones. ReplaceLineBreaks is saved only when it is on;
        /// when the node is missing, LoadXML keeps the current value.
        /// </summary>
        public override void SaveXML(XmlNode node)
        {
            base.SaveXML(node);

            if (node != null && CurrentNode != null)
            {
                XmlNode myobj_Node = null;

                // Saving tables data
                myobj_Node = CreateNode("Tables");
                SetNodeAttribute(myobj_Node, "UsedTableID", TableID.ToString());

                foreach (InMemoryTable myobj_Table in GetTables())
                {
                    XmlNode convobj_node = CreateNode("Table");
                    SetNodeAttribute(convobj_node, "ID", myobj_Table.ID);
                    SetNodeAttribute(convobj_node, "Name", myobj_Table.Name);

                    myobj_Node.AppendChild(convobj_node);
                }
                CurrentNode.AppendChild(myobj_Node);

                if (this.Definition.DefinitionType == DefinitionType.Write)
                {
                    myobj_Node = CreateNode("Insert", Insert);
                    CurrentNode.AppendChild(myobj_Node);

                    myobj_Node = CreateNode("Update", Update);
                    CurrentNode.AppendChild(myobj_Node);

                    myobj_Node = CreateNode("IgnoreAvailable", IgnoreAvailable);
                    CurrentNode.AppendChild(myobj_Node);

                    myobj_Node = CreateNode("CreateUniqueKey", CreateUniqueKey);
                    CurrentNode.AppendChild(myobj_Node);
                }
                else
                {
                    myobj_Node = CreateNode("Where", Where);
                    CurrentNode.AppendChild(myobj_Node);
                }

                if (ReplaceLineBreaks)
                {
                    myobj_Node = CreateNode("ReplaceLineBreaks", ReplaceLineBreaks);
                    SetNodeAttributeString(myobj_Node, "Value", ReplaceLineBreaksWith);
                    CurrentNode.AppendChild(myobj_Node);
                }

                myobj_Node = CreateNode("RaiseUpdateWarning", RaiseUpdateWarning);
                CurrentNode.AppendChild(myobj_Node);
            }
        }
        /// <summary>
        /// Restores table choice and options; LoadXmlDefinition reads true while it runs. Tables
        /// listed in the file are added to the shared manager when not already present, so loading
        /// several adapters builds one common table list. The adapter then takes missing fields
        /// from the nearest earlier step that writes the same table.
        /// </summary>
        public override void LoadXML(XmlNode node)
        {
            mbool_LoadXmlDefinition = true;
            base.LoadXML(node);

            if (node != null && CurrentNode != null)
            {
                XmlNode myobj_Node = null;

                #region Tables Datas
                myobj_Node = CurrentNode.SelectSingleNode("Tables");
                if (myobj_Node != null)
                {
                    // A missing attribute gives Guid.Empty, which the fallback below replaces.
                    // Malformed text makes the Guid constructor throw a FormatException.
                    TableID = new Guid(GetNodeAttributeString(myobj_Node, "UsedTableID", Guid.Empty.ToString()));

                    foreach (XmlNode convobj_node in myobj_Node)
                    {
                        // A Table entry without an ID gets a new random Guid, so it won't match a
                        // saved UsedTableID.
                        string str_TableID = GetNodeAttributeString(convobj_node, "ID", Guid.NewGuid().ToString());
                        string str_Name = GetNodeAttributeString(convobj_node, "Name", "");

                        Guid myguid_TableID = new Guid(str_TableID);
                        // An entry that already exists with the same ID keeps its name.
                        if (!GetTables().ContainsTable(myguid_TableID))
                        {
                            InMemoryTable mytbl_NewTable = new InMemoryTable(str_Name, myguid_TableID);
                            GetTables().Add(mytbl_NewTable);

                        }
                    }
                }

                // Ensures at least one table exists, so the fallback below has one to pick.
                if (GetTables().Count == 0)
                {
                    GetTables().Add(new InMemoryTable("Default"));
                }

                if (TableID == Guid.Empty)
                {
                    TableID = GetTables()[0].ID;
                }

                InMemoryTable myobj_Table = GetTables().GetTable(TableID);
                if (myobj_Table != null)
                {
                    GetTables().RegisterAdapter(this);

                    bool bool_Finish = false;

                    // Walks back from the step before this one and stops at the first step that
                    // writes this table. Example: for an adapter in step 3, if step 2 writes the
                    // table its fields are added and steps 1 and 0 are never checked. If only step
                    // 0 writes it, step 0's fields are used.
                    for (int int_StepNr = Definition.Step.Index - 1; int_StepNr >= 0; int_StepNr--)
                    {
                        bool_Finish = false;
                        foreach (BaseAdapter obj_CheckAdapter in this.Definition.Flow.Steps[int_StepNr].DefinitionWrite.Adapters)
                        {
                            if (obj_CheckAdapter is InMemoryAdapter)
                            {
                                InMemoryAdapter myobj_Adapter = (InMemoryAdapter)obj_CheckAdapter;
                                if (myobj_Adapter.TableID == TableID)
                                {
                                    foreach (Field myobj_CheckField in myobj_Adapter.Fields)
                                    {
                                        // Only names not yet present are added; fields this
                                        // adapter already has keep their own settings.
                                        if (!this.Fields.Contains(myobj_CheckField.Name))
                                        {
                                            Field myobj_NewField = this.CreateDefaultField();
                                            myobj_CheckField.CopyFieldAttributes(myobj_NewField, true);
                                            this.Fields.Add(myobj_NewField);
                                        }
                                    }
                                    bool_Finish = true;
                                }
                            }
                        }

                        if (bool_Finish)
                        {
                            break;
                        }
                    }
                }
                #endregion
                #region Other Settings
                myobj_Node = null;

                // Each option keeps its current value when its node is missing, so older files
                // load with the defaults.
                myobj_Node = CurrentNode.SelectSingleNode("Insert");
                Insert = GetNodeValueBoolean(myobj_Node, Insert);

                myobj_Node = CurrentNode.SelectSingleNode("Update");
                Update = GetNodeValueBoolean(myobj_Node, Update);


                myobj_Node = CurrentNode.SelectSingleNode("IgnoreAvailable");
                IgnoreAvailable = GetNodeValueBoolean(myobj_Node, IgnoreAvailable);

                myobj_Node = CurrentNode.SelectSingleNode("CreateUniqueKey");
                CreateUniqueKey = GetNodeValueBoolean(myobj_Node, CreateUniqueKey);

                myobj_Node = CurrentNode.SelectSingleNode("Where");
                Where = GetNodeValueString(myobj_Node, Where);

                myobj_Node = CurrentNode.SelectSingleNode("ReplaceLineBreaks");
                ReplaceLineBreaks = GetNodeValueBoolean(myobj_Node, ReplaceLineBreaks);
                ReplaceLineBreaksWith = GetNodeAttributeString(myobj_Node, "Value", ReplaceLineBreaksWith);

                myobj_Node = CurrentNode.SelectSingleNode("RaiseUpdateWarning");
                RaiseUpdateWarning = GetNodeValueBoolean(myobj_Node, RaiseUpdateWarning);

                #endregion

                mbool_LoadXmlDefinition = false;
                // Runs again now that Definition is known, so a read definition gets its
                // restricted field permissions.
                InitDefaultParameters();
            }
        }

        /// <summary>
        /// Builds a SELECT statement with the arguments inserted as given, so callers quote values
        /// themselves, and adds ORDER BY only for a non-empty orderby. Example: T, Name, ID = 5 and
        /// an empty orderby give SELECT Name FROM T WHERE ID = 5.
        /// </summary>
        public override object Lookup(string table, string fieldname, string where, string orderby)
        {
            string str_SQL = string.Empty;

            str_SQL = string.Format("SELECT {0} FROM {1} WHERE {2}", fieldname, table, where);
            if (orderby != null && orderby.Length > 0) str_SQL = str_SQL + " ORDER BY " + orderby;

            return Execute(str_SQL, true);
        }

        /// <summary>
        /// Passes the statement to the shared manager and returns its result, or null when it
        /// fails. A call without withreturn gets a warning but still runs. Failures are traced; a
        /// dummy adapter rethrows them as a new Exception carrying only the message, and other
        /// adapters raise an error message.
        /// </summary>
        public override object Execute(string sql, bool withreturn)
        {
            if (!withreturn) this.RaiseFHMessageWarning(RM.GetString("InMemoryAdapterConfig_1005"));

            object obj_Result = null;
            try
            {
                obj_Result = GetTables().Execute(sql);
            }
            catch (Exception ex)
            {
                FHTrace.Write(ex);

                if (mbool_DummyAdapter)
                {
                    throw new Exception(ex.Message);
                }

                this.RaiseFHMessageError(ex.Message, true);
            }

            return obj_Result;
        }

        /// <summary>
        /// Fields created here are InMemoryAdapterField, which the casts throughout this class rely
        /// on.
        /// </summary>
        public override Field NewField()
        {
            return new InMemoryAdapterField();
        }

        /// <summary>
        /// Read definitions may remove fields but not add them, since their fields mirror the
        /// stored table. Every other case, including having no Definition yet, may add fields.
        /// </summary>
        public override void InitDefaultParameters()
        {
            if (this.Definition != null && this.Definition.DefinitionType == DefinitionType.Read)
            {
                AllowDeleteFields = true;
                AllowAutoAddedFields = false;
                AllowNewFields = false;
            }
            else
            {
                AllowDeleteFields = true;
                AllowAutoAddedFields = true;
                AllowNewFields = true;
            }

            AllowSubStructures = false;
            AllowMultiFieldNames = false;
            AllowMoveFieldsOnRead = true;
            AllowFieldNameChanges = true;
        }

        /// <summary>
        /// Opens a modeless result window. For a read it shows the filtered copy without hidden or
        /// unknown columns, next to the full stored table. For a write that hasn't both started and
        /// finished, it first offers a test run of the whole flow; declining shows no window.
        /// </summary>
        public override void ShowResults(bool bNoRun, string step = "")
        {
            InMemoryAdapterResult myform_Result = new InMemoryAdapterResult();
            myform_Result.Step = step;

            if (Definition.DefinitionType == DefinitionType.Read)
            {
                myform_Result.ReadMode = true; // read mode

                if (mtbl_CurrentDataTable != null)
                {
                    ApplyFilterAndSorting();// Do post definitions - order by , filter, ...

                    mtbl_DisplayTable = mtbl_CurrentDataTable.Copy();
                    mtbl_DisplayTable.TableName = mtbl_CurrentDataTable.TableName;

                    // Hide all fields which not set to visible
                    foreach (Field myobj_CurrentField in this.Fields)
                    {
                        List<string> myarray_Remove = new List<string>();

                        foreach (DataColumn dc_CurrentColumn in mtbl_DisplayTable.Columns)
                        {
                            // A column is dropped when no field has its name or when that field is
                            // hidden.
                            if (!this.Fields.Contains(dc_CurrentColumn.ColumnName) || !this.Fields[dc_CurrentColumn.ColumnName].Visible)
                            {
                                myarray_Remove.Add(dc_CurrentColumn.ColumnName);
                            }
                        }

                        foreach (String str_ColumnName in myarray_Remove)
                        {
                            mtbl_DisplayTable.Columns.Remove(str_ColumnName);
                        }
                    }

                    myform_Result.DataTableDisplay = mtbl_DisplayTable;
                }

                if (GetTables().ContainsTable(TableID))
                {
                    myform_Result.DataTableResult = GetTables().GetTable(TableID).Table;
                }
            }
            else
            {
                if (!HasStartWork || !HasEndWork)
                {
                    // Button2, No, is the default answer.
                    if (MessageBox.Show(RM.GetString("InMemoryAdapter_1010"), Config.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        // OnlyTest is static, so the test run affects all adapters; the finally
                        // block restores the earlier value even when the run throws.
                        bool onlyTest = BaseAdapter.OnlyTest;
                        BaseAdapter.OnlyTest = true;
                        try
                        {
                            Fitter myobj_Fitter = new Fitter(this.Definition.Flow);
                            myobj_Fitter.AdapterWork = AdapterWork.Massdata;
                            myobj_Fitter.InitDefinition();
                            myobj_Fitter.DoWork(1000);
                        }
                        catch (Exception ex)
                        {
                            FHTrace.Write(ex);
                            throw (ex);
                        }
                        finally
                        {
                            BaseAdapter.OnlyTest = onlyTest;
                        }
                    }
                    else
                    {
                        return;
                    }
                }

                myform_Result.WriteMode = true; // write mode

                // Counts and tables come from the latest Write, whether that was a normal run or
                // the test run just done.
                myform_Result.Inserts = TotalInserts;
                myform_Result.Updates = TotalUpdates;

                myform_Result.DataTableDisplay = mtbl_DisplayTable;
                myform_Result.DataTableResult = mtbl_CurrentDataTable;
            }

            myform_Result.Show(Config.Designer);
            // The form is shown with the designer as owner and is then tracked in
            // Config.ResultWindows.
            Config.ResultWindows.Add(myform_Result);
        }

        protected override System.Windows.Forms.DialogResult ShowConfigDialog()
        {
            InMemoryAdapterConfig myform_Config = new InMemoryAdapterConfig();
            myform_Config.Adapter = this;

            // Modal; the dialog gets this adapter through its Adapter property.
            return myform_Config.ShowDialog();
        }

        /// <summary>
        /// Typed view of the base class's current field. Read, Write and FindKeyRows' callers set
        /// it field by field, and GetWriteValue takes width, fill and alignment from it rather than
        /// from the RowValue's own field.
        /// </summary>
        protected InMemoryAdapterField CurrentField
        {
            get { return (InMemoryAdapterField)m_CurrentField; }
            set { m_CurrentField = value; }
        }

        [Browsable(false)]
        public bool RaiseUpdateWarning
        {
            get { return mbool_RaiseUpdateWarning; }
            set { mbool_RaiseUpdateWarning = value; }
        }

        bool mbool_LoadXmlDefinition = false;
        [Browsable(false)]
        public bool LoadXmlDefinition
        {
            get { return mbool_LoadXmlDefinition; }
        }

        /// <summary>
        /// Reading this can change state. When no ID is set and tables exist, it adopts the first
        /// table's ID, and if that table holds rows it rebuilds the fields through AlignFields.
        /// With no tables it stays Guid.Empty.
        /// </summary>
        [Browsable(false)]
        public Guid TableID
        {
            get
            {
                if (mguid_TableID == Guid.Empty)
                {
                    if (GetTables().Count > 0)
                    {
                        mguid_TableID = GetTables()[0].ID;

                        if (GetTables()[0].Table.Rows.Count > 0)
                        {
                            this.AlignFields();
                        }
                    }
                }

                return mguid_TableID;
            }
            set { mguid_TableID = value; }
        }
        [Description("The used InMemory table name"), Category("Common")]
        public string TableName
        {
            // Resolved from the manager on each call; it is empty when the ID names no table.
            get
            {
                InMemoryTable myobj_Result = GetTables().GetTable(TableID);
                if (myobj_Result != null)
                {
                    return myobj_Result.Name;
                }

                return string.Empty;
            }
        }
        [DefaultValue(true), Description("Should the data inserted?"), Category("Common")]
        public bool Insert
        {
            get { return mbool_Insert; }
            set { mbool_Insert = value; }
        }
        [DefaultValue(true), Description("Should the data updated?"), Category("Common")]
        public bool Update
        {
            get { return mbool_Update; }
            set { mbool_Update = value; }
        }

        [DefaultValue(""), Description("Resdrict read data with SQL WHERE clausel."), Category("Common")]
        public string Where
        {
            get { return mystr_Where; }
            set { mystr_Where = value; }
        }

        /// <summary>
        /// This takes effect only on the insert path: with Update on, a found row is updated, not
        /// skipped.
        /// </summary>
        [DefaultValue(false), Description("Skip already available records."), Category("Common")]
        public bool IgnoreAvailable
        {
            get { return mbool_IgnoreAvailable; }
            set { mbool_IgnoreAvailable = value; }
        }

        [DefaultValue(false), Description("Automatically replace existing line breaks?"), Category("Common")]
        public bool ReplaceLineBreaks
        {
            get { return mbool_ReplaceLineBreaks; }
            set { mbool_ReplaceLineBreaks = value; }
        }

        [DefaultValue(""), Description("Replace existing line breaks in field contents with this value"), Category("Common")]
        public string ReplaceLineBreaksWith
        {
            get { return mystr_ReplaceLineBreaksWith; }
            set { mystr_ReplaceLineBreaksWith = value; }
        }

        [DefaultValue(true), Description("Define whether the key is unique"), Category("Common")]
        public bool CreateUniqueKey
        {
            get { return mbool_CreateUniqueKey; }
            set { mbool_CreateUniqueKey = value; }
        }

        /// <summary>
        /// Creates the shared manager on first use, so the result is never null, even after
        /// SetTables(null).
        /// </summary>
        internal static InMemoryTableManager GetTables()
        {
            if (mobj_Tables == null)
            {
                mobj_Tables = new InMemoryTableManager();
            }
            return mobj_Tables;
        }

        /// <summary>
        /// Replaces the manager for all instances.
        /// </summary>
        internal static void SetTables(InMemoryTableManager obj_Tables)
        {
            mobj_Tables = obj_Tables;
        }

        [Browsable(false)]
        public long TotalInserts
        {
            get { return mlng_TotalInserts; }
            set { mlng_TotalInserts = value; }
        }

        [Browsable(false)]
        public long TotalUpdates
        {
            get { return mlng_TotalUpdates; }
            set { mlng_TotalUpdates = value; }
        }
        /// <summary>
        /// Puts in text markers so the display table tells apart a value set to null, a value never
        /// set, and raw data; everything else is shown as it is. Example: an Integer field whose
        /// raw text is blank has no typed value, counts as empty and shows the not-set marker.
        /// </summary>
        object GetDisplayValue(object obj_Value, RowValue myobj_RV)
        {
            InMemoryAdapterField myobj_Field = (InMemoryAdapterField)myobj_RV.Field;

            if (!IsEmpty(myobj_RV) && obj_Value == null)
            {
                obj_Value = "FH: [NULL]";
            }
            else if (IsEmpty(myobj_RV) && obj_Value == null)
            {
                obj_Value = "FH: [not set]";
            }
            else if (myobj_RV.DataType == DataType.RAW)
            {
                obj_Value = "FH: [RAW DATA]";
            }

            return obj_Value;
        }

        /// <summary>
        /// For non-string types, a whitespace-only raw value that yields no typed value also counts
        /// as empty, for example blanks in a Date field. Strings rely on RowValue.IsEmpty alone, so
        /// blanks there are a value.
        /// </summary>
        bool IsEmpty(RowValue rv)
        {
            if (rv.DataType != DataType.String)
            {
                object objVal = rv.GetValue();
                object objTypedVal = rv.GetTypedValue();
                if (objVal != null && objTypedVal == null && objVal.ToString().Trim().Length == 0)
                    return true;
            }

            return rv.IsEmpty;
        }

        /// <summary>
        /// Turns a buffered value into what is stored. It takes the typed value, trims and replaces
        /// line breaks in strings, then fits the result to the field's width. Layout comes from
        /// CurrentField, which the caller must set to the field that owns myobj_RV.
        /// </summary>
        object GetWriteValue(RowValue myobj_RV)
        {
            object value = myobj_RV.GetTypedValue();

            if (value != null)
            {
                if (value is string)
                {
                    if (AutoTrimFields)
                    {
                        value = value.ToString().Trim();
                    }

                    if (ReplaceLineBreaks)
                    {
                        string str_Temp = value.ToString();

            // Only one kind of break is replaced. If CRLF occurs, only CRLF pairs are replaced.
            // Otherwise, with no LF present, lone CR is replaced, and with LF present, LF is
            // replaced. Example with |: a CRLF b gives a|b, while a LF b CR c gives a|b CR c.
            if (str_Temp.IndexOf("\r\n") >= 0)
            {
                str_Temp = str_Temp.Replace("\r\n", ReplaceLineBreaksWith);
            }
            else if (str_Temp.IndexOf("\n") < 0)
            {
                if (str_Temp.IndexOf("\r") >= 0)
                {
                    str_Temp = str_Temp.Replace("\r", ReplaceLineBreaksWith);
                }
            }
            else
            {
                str_Temp = str_Temp.Replace("\n", ReplaceLineBreaksWith);
            }

                        value = str_Temp;
                    }
                }
            }

            // Fit Textfield with fix width
            if (CurrentField.DataType == DataType.String)
            {
                // An empty (null) value is not filled to the width; it stays empty.
                if (CurrentField.Length != 0 && value != null)
                {
                    // Reached only for strings with a fixed width; a Length of 0 means no width.
                    string str_Val = value.ToString();

                    // Too long: the value is warned about and cut to its first Length characters,
                    // whatever the alignment. Example: Length 3 and abcdef give abc.
                    if (str_Val.Length > CurrentField.Length)
                    {
                        string str_Message = string.Format(RM.GetString("InMemoryAdapter_1004"), CurrentField.Length, str_Val.Length);
                        RaiseFHMessageWarning(str_Message, CurrentField);

                        str_Val = str_Val.Substring(0, CurrentField.Length);
                    }

                    // An empty fill would never lengthen the string, and the loop below would not
                    // end, so a space is used and stored back on the field.
                    if (CurrentField.TextFill.Length == 0) CurrentField.TextFill = " ";

                    // Left alignment appends the fill, right alignment prepends it, and any other
                    // value pads both sides. A fill longer than one character, or two-sided
                    // padding, can overshoot the width.
                    while (str_Val.Length < CurrentField.Length)
                    {
                        if (CurrentField.TextAlignment == (int)TextAlignment.Left) // left
                        {
                            str_Val = str_Val + CurrentField.TextFill;

                        }
                        else if (CurrentField.TextAlignment == (int)TextAlignment.Right)  //right
                        {
                            str_Val = CurrentField.TextFill + str_Val;
                        }
                        else // middle
                        {
                            str_Val = CurrentField.TextFill + str_Val + CurrentField.TextFill;
                        }
                    }

                    // Overshoot is trimmed: right alignment keeps the last Length characters, all
                    // others keep the first. Example: Length 5, ab, centered, fill star: *ab*,
                    // then **ab**, cut to **ab*.
                    if (str_Val.Length > CurrentField.Length)
                    {
                        if (CurrentField.TextAlignment == (int)TextAlignment.Right)
                        {
                            //right
                            int int_Start = str_Val.Length - CurrentField.Length;
                            str_Val = str_Val.Substring(int_Start, CurrentField.Length);

                        }
                        else
                        {
                            // middle
                            str_Val = str_Val.Substring(0, CurrentField.Length);
                        }
                    }

                    value = str_Val;
                }
            }

            // A raw value that produced no typed value is reported here, and null is returned in
            // its place.
            if (value == null && myobj_RV.GetValue() != null)
            {
                string err = string.Format(RM.GetString("InMemoryAdapter_1002"), myobj_RV.GetValue().ToString(), myobj_RV.DataType.ToString());
                RaiseFHMessageWarning(err, CurrentField);
            }

            return value;
        }

        /// <summary>
        /// Builds a DataTable.Select filter that ANDs "Name = value" for every key field of the
        /// current row, then returns the matching rows. Strings have ' doubled and are quoted;
        /// an empty one finds the rows stored without a value (IS NULL). Dates use
        /// #yyyy-MM-dd HH:mm:ss#. Numbers are written with the invariant culture, as the filter
        /// expects them.
        /// </summary>
        DataRow[] FindKeyRows()
        {
            // Conditions are joined with AND in field order. Example: key Id (Integer, 7) and key
            // Code (String, A'B) give Id = 7 AND Code = 'A''B'.
            string str_SQL = string.Empty;

            foreach (InMemoryAdapterField myobj_CurrentField in this.Fields)
            {
                if (myobj_CurrentField.KeyField)
                {
                    if (str_SQL.Length > 0)
                    {
                        str_SQL += " AND ";
                    }

                    object objValue = myobj_CurrentField.RowValues[m_CurrentRow].GetTypedValue();

                    // Trimmed the same way as in Read and GetWriteValue, so keys compare against
                    // the values as they were stored.
                    if (AutoTrimFields)
                    {
                        if (objValue != null && objValue is string)
                        {
                            objValue = objValue.ToString().Trim();
                        }
                    }


                    switch (myobj_CurrentField.DataType)
                    {
                        case DataType.Integer:
                            {
                                // Convert turns null into 0, false or DateTime.MinValue, so an
                                // empty non-string key searches for that value.
                                long lng_Val = Convert.ToInt64(objValue);
                                str_SQL += myobj_CurrentField.Name + " = " + lng_Val.ToString("0");
                                break;
                            }
                        case DataType.Decimal:
                        case DataType.Currency:
                            {
                                decimal dec_Val = Convert.ToDecimal(objValue);
                                str_SQL += myobj_CurrentField.Name + " = " + dec_Val.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                break;
                            }
                        case DataType.Double:
                            {
                                double dou_Val = Convert.ToDouble(objValue);
                                str_SQL += myobj_CurrentField.Name + " = " + dou_Val.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                break;
                            }
                        case DataType.Boolean:
                            {
                                str_SQL += myobj_CurrentField.Name + " = ";

                                if (Convert.ToBoolean(objValue))
                                {
                                    str_SQL += "true";
                                }
                                else
                                {
                                    str_SQL += "false";
                                }

                                break;
                            }
                        case DataType.String:
                            {
                                str_SQL += myobj_CurrentField.Name + (objValue == null ? " IS NULL" : " = '" + objValue.ToString().Replace("'", "''") + "'");
                                break;
                            }
                        case DataType.Date:
                        case DataType.Time:
                        case DataType.DateTime:
                            {
                                DateTime dt_Val = Convert.ToDateTime(objValue);
                                // The filter carries the time only to the second; fractions of a
                                // second are dropped.
                                str_SQL += myobj_CurrentField.Name + " = #" + dt_Val.ToString("yyyy-MM-dd HH:mm:ss") + "#";
                                break;
                            }
                        default:
                            {
                                // Other types raise an error message in place of a condition.
                                RaiseFHMessageError(string.Format("not supported data type [{0}]", myobj_CurrentField.DataType.ToString()), false);
                                break;
                            }
                    }
                }
            }

            // Select looks at current rows, including ones added earlier in this run, so with
            // Update on a second input row with the same key updates the row the first one
            // inserted.
            return mtbl_CurrentDataTable.Select(str_SQL);
        }
        /// <summary>
        /// Replaces mtbl_CurrentDataTable with a new table that holds only rows passing Where,
        /// sorted by the fields that have a sort direction, in field order. Example: Name ascending
        /// and Date descending give Name ASC, Date DESC. With no sorted field the sort is empty and
        /// table order is kept.
        /// </summary>
        void ApplyFilterAndSorting()
        {
            if (mtbl_CurrentDataTable == null)
                return;

            String str_OrderBy = string.Empty;

            foreach (InMemoryAdapterField myobj_CurrentField in this.Fields)
            {
                if (myobj_CurrentField.Sorting != SortOrder.None)
                {
                    if (str_OrderBy.Length > 0)
                        str_OrderBy += ", ";

                    str_OrderBy += myobj_CurrentField.Name + " ";

                    if (myobj_CurrentField.Sorting == SortOrder.Ascending)
                    {
                        str_OrderBy += "ASC";
                    }
                    else if (myobj_CurrentField.Sorting == SortOrder.Descending)
                    {
                        str_OrderBy += "DESC";
                    }
                }
            }

            // OriginalRows shows rows as they were at the last AcceptChanges: rows added since
            // then are skipped, and changed rows show their earlier values.
            DataView dv = new DataView(mtbl_CurrentDataTable, Where, str_OrderBy, DataViewRowState.OriginalRows);

            // ToTable makes a copy, so the stored table stays as it is and later writes to it
            // don't appear here.
            mtbl_CurrentDataTable = dv.ToTable();
            // The copy's rows get an original version too, so filtering the copy again for the
            // result window keeps them.
            mtbl_CurrentDataTable.AcceptChanges();
        }
    }
}
