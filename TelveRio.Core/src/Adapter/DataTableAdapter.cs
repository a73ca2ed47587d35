/*
 * Feeds rows from a System.Data.DataTable into a flow, or collects a flow's rows into one. The
 * table can be exchanged with a user class that is loaded by reflection from AssemblyPath and
 * ClassName. On the first Read or Write call, CreateInstance loads that class. Read then asks it
 * for a table through TelveRio_GetDataTable and copies rows into each Field's RowValues by column
 * name. Write builds a table with one column per field, fills it from the fields' RowValues and
 * passes it to TelveRio_SetDataTable. The DataTable property, the row counters and the user object
 * are state shared by the batches of one run, and CleanUp with bInit false disposes the user
 * object.
 */
using System;
using System.Data;
using System.Xml;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;

namespace TelveRio.Core.Adapter
{
    public class DataTableAdapter : BaseAdapter
    {
        /// <summary>
        /// Path handed to Assembly.LoadFrom. When it is empty, CreateInstance loads nothing and the
        /// adapter works only on the DataTable property.
        /// </summary>
        private string _AssemblyPath = string.Empty;
        private string _ClassName = string.Empty;

        /// <summary>
        /// _Type and _Object are set together by CreateInstance. Read, Write and CleanUp call into
        /// the user class only when _Object is not null.
        /// </summary>
        private Type _Type = null;
        private object _Object = null;

        /// <summary>
        /// Holds the whole table on read but only the current batch on write, because Write clears
        /// its rows on every call after the first.
        /// </summary>
        private DataTable _DataTable = null;

        /// <summary>
        /// Created lazily by the UserParameter getter. LoadXML sets it to null so that loaded
        /// parameters replace the old ones instead of adding to them.
        /// </summary>
        private StringDictionary _UserParameter = null;

        public DataTableAdapter() 
            :
            base()
        {
            this.m_HandleDirection = Core.AdapterDirection.Both;
            this.m_HandleWork = AdapterWork.Both;
            this.m_Description = RM.GetString("DataTableAdapter_1000");
            InitDefaultParameters();
        }

        /// <summary>
        /// A write definition with no table yet offers a test run. Answering No returns without
        /// showing anything. Answering Yes sets OnlyTest, which stops CreateInstance from loading
        /// the user class, and runs a Fitter over the definition's flow with DoWork(1000). A read
        /// definition always runs its own DoWork(1000) before the results are shown.
        /// </summary>
        public override void ShowResults(bool bNoRun, String step = "")
        {
            string aMessage = string.Empty;

            if (Definition.DefinitionType == DefinitionType.Write)
            {
                if (_DataTable == null)
                {
                    if (MessageBox.Show(RM.GetString("DatabaseAdapter_1003"), Config.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        OnlyTest = true;
                        try
                        {
                            Fitter lwFitter = new Fitter(this.Definition.Flow);
                            lwFitter.InitDefinition();
                            lwFitter.DoWork(1000);
                        }
                        catch (System.Exception ex)
                        {
                            FHTrace.Write(ex);
                            // The exception is traced before it propagates to the caller.
                            throw ex;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    if (bNoRun == false)
                    {
                        aMessage = RM.GetString("DatabaseAdapter_1004");
                    }
                }
            }
            else if (Definition.DefinitionType == DefinitionType.Read)
            {
                this.DoWork(1000);
                aMessage = RM.GetString("DatabaseAdapter_1005");
            }

            // A window is shown whenever a table exists, even an empty one. Its inserted and
            // aggregate counts both come from the table's row count, and updates are reported as
            // 0.
            if (_DataTable != null)
            {
                ShowDataTableResults w = new ShowDataTableResults();
                w.Step = step;
                w.Adapter = this;
                w.DatabaseMode = true;
                w.DataTable = this.DataTable;
                w.AggregateRows = _DataTable.Rows.Count;
                w.RowsInserted = _DataTable.Rows.Count;
                w.RowsUpdated = 0;
                w.SQL = "Datatable";
                w.Message = aMessage;

                // The window is modeless and owned by the designer. Adding it to
                // Config.ResultWindows keeps a reference to it after this method returns.
                w.Show(Config.Designer);
                Config.ResultWindows.Add(w);
            }
            else
            {

                // Without a table, the Rows counter decides between an information message that
                // shows the count and a warning.
                if (Rows > 0)
                {
                    MessageBox.Show(String.Format(RM.GetString("DatabaseAdapter_1007"), this.Rows), Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show(RM.GetString("DatabaseAdapter_1006"), Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Turns off m_AllowMultiFieldNames and m_AllowSubStructures for this adapter. The
        /// constructor calls it.
        /// </summary>
        public override void InitDefaultParameters()
        {
            this.m_AllowMultiFieldNames = false;
            this.m_AllowSubStructures = false;
        }

        #region Properties

        public DataTable DataTable
        {
            get { return _DataTable; }
            set { _DataTable = value; }
        }

        #endregion

        #region Interface implementations

        /// <summary>
        /// Delivers the next batch of rows into the fields' RowValues and returns how many it
        /// delivered. MaxRows of zero or less means no limit. On the first call the counters are
        /// reset and the user class is created. Example with no user class, a 2500-row table and
        /// MaxRows 1000: the calls return 1000, 1000, 500, then 0.
        /// </summary>
        protected override int Read(int MaxRows, bool bFirst)
        {
            if (bFirst)
            {
                this.InitWork();
                this.m_Rows = 0;
                this.m_AggregateRows = 0;
                CreateInstance();
            }

            int lwCount = 0;
            // Without a new table from the user class, a later call goes on after the rows
            // already delivered.
            int lwStart = m_Rows;

            if (this._Object != null)
            {
                BindingFlags _FHInfo = BindingFlags.InvokeMethod | BindingFlags.DeclaredOnly | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

                object o = null;
                // The user method is invoked with one argument when there are no user parameters
                // and with two otherwise. Because of DeclaredOnly, TelveRio_GetDataTable must be
                // declared on the loaded type itself; an inherited method is not found.
                if (UserParameter.Count == 0)
                {
                    o = _Type.InvokeMember("TelveRio_GetDataTable", _FHInfo, null, _Object, new object[] { MaxRows });
                }
                else
                {
                    o = _Type.InvokeMember("TelveRio_GetDataTable", _FHInfo, null, _Object, new object[] { MaxRows, UserParameter });
                }
                // A returned table replaces DataTable and is read from row 0. A null result keeps
                // the previous table and resumes at m_Rows within it.
                if (o != null)
                {
                    this.DataTable = (DataTable)o;
                    lwStart = 0;
                }
            }

            for (int ii = lwStart; ii < this.DataTable.Rows.Count; ii++)
            {
                if (ii - lwStart >= MaxRows && MaxRows > 0)
                {
                    break;
                }

                // Values are matched by field name to column name. A field with no such column
                // gets no value for this row, so its RowValues can be shorter than those of the
                // other fields.
                foreach (Field lwField in this.Fields)
                {
                    if (this.DataTable.Columns.Contains(lwField.Name))
                    {
                        lwField.RowValues.Add(new RowValue(DataTable.Rows[ii][lwField.Name], lwField));
                    }
                }

                lwCount++;
                m_Rows++;
                m_AggregateRows++;
                // Cancel is checked only after the row has been counted and announced, so a
                // cancelled batch still includes that row.
                RaiseEventAfterRowProcceeded();

                if (this.Cancel)
                {
                    break;
                }
            }

            return lwCount;
        }

        /// <summary>
        /// Turns the values collected in the fields' RowValues into DataTable rows, one batch per
        /// call, and then hands the batch to the user class. The first call resets the counters,
        /// loads the user class and builds a fresh table. Later calls empty the table, so the user
        /// class receives only the current batch each time.
        /// </summary>
        protected override int Write(int MaxRows, bool bFirst)
        {
            if (bFirst)
            {
                this.InitWork();
                m_Rows = 0;
                m_AggregateRows = 0;
                CreateInstance();
                this.DataTable = new DataTable();
                foreach (Field lwField in this.Fields)
                {
                    // Column types follow the field's DataType. String and any type not listed
                    // below stay System.String; for example, a Currency field gets a Decimal
                    // column and an Integer field an Int64 column.
                    Type lwType = typeof(System.String);

                    switch (lwField.DataType)
                    {
                        case DataType.String:
                            break;
                        case DataType.DateTime:
                        case DataType.Date:
                        case DataType.Time:
                            lwType = typeof(System.DateTime);
                            break;
                        case DataType.Currency:
                        case DataType.Decimal:
                            lwType = typeof(System.Decimal);
                            break;
                        case DataType.Integer:
                            lwType = typeof(System.Int64);
                            break;
                        case DataType.Boolean:
                            lwType = typeof(System.Boolean);
                            break;
                    }

                    this.DataTable.Columns.Add(lwField.Name, lwType);
                }
            }
            else
            {
                this.DataTable.Rows.Clear();
            }

            // The batch size is the RowValues count of the first visible field that has any
            // values. If no field qualifies, i stays 0 and no rows are written.
            int i = 0;

            foreach (Field lwField in this.Fields)
            {
                if (lwField.Visible && lwField.RowValues.Count > 0)
                {
                    i = lwField.RowValues.Count;
                    break;
                }
            }

            for (int ii = 0; ii < i; ii++)
            {
                // MaxRows of zero or less means no limit. With MaxRows 500 and 800 collected
                // values, only indexes 0 to 499 become rows.
                if (ii >= MaxRows && MaxRows > 0)
                {
                    break;
                }

                DataRow lwRow = this.DataTable.NewRow();

                // Every field, visible or not, is read at index ii, so each field must hold at
                // least i values.
                foreach (Field lwField in this.Fields)
                {
                    object o = null;
                    o = lwField.RowValues[ii].GetTypedValue();

                    // A null typed value with a non-null raw value raises a warning that names the
                    // raw value and the field's DataType. In that case, and when both values are
                    // null, the column keeps its DBNull default.
                    if (o == null && lwField.RowValues[ii].GetValue() != null)
                    {
                        string Message = String.Format(RM.GetString("DataTableAdapter_1001"),
                            lwField.RowValues[ii].GetValue(),
                            lwField.RowValues[ii].Field.DataType.ToString());
                        RaiseFHMessageWarning(Message, lwField);
                    }
                    else if (o != null)
                    {
                        lwRow[lwField.Name] = o;
                    }
                }

                this.DataTable.Rows.Add(lwRow);
                m_Rows++;
                m_AggregateRows++;
                m_CurrentRow++;
                RaiseEventAfterRowProcceeded();
                if (this.m_bCancel)
                {
                    break;
                }
            }

            // The user class receives the batch only when the run was not cancelled. User
            // parameters are passed as a second argument when any exist.
            if (!this.m_bCancel && this._Object != null)
            {
                BindingFlags _FHInfo = BindingFlags.InvokeMethod | BindingFlags.DeclaredOnly | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
                if (UserParameter.Count == 0)
                {
                    _Type.InvokeMember("TelveRio_SetDataTable", _FHInfo, null, _Object, new object[] { this.DataTable });
                }
                else
                {
                    _Type.InvokeMember("TelveRio_SetDataTable", _FHInfo, null, _Object, new object[] { this.DataTable, UserParameter });
                }
            }

            // Returns i, the count taken from the first visible field with values.
            return i;
        }

        /// <summary>
        /// Loads AssemblyPath with Assembly.LoadFrom, looks up ClassName as a type name in that
        /// assembly, and creates an instance with no constructor arguments. Nothing is loaded when
        /// no path is set or when a write definition is in a test run, so the ShowResults test
        /// never passes data to the user class.
        /// </summary>
        private void CreateInstance()
        {
            if (AssemblyPath.Length == 0)
            {
                return;
            }

            if (Definition.DefinitionType == DefinitionType.Write)
            {
                if (OnlyTest) return;
            }

            Assembly _Assembly = System.Reflection.Assembly.LoadFrom(AssemblyPath);
            _Type = _Assembly.GetType(ClassName);
            _Object = _Type.InvokeMember(ClassName, BindingFlags.CreateInstance | BindingFlags.DeclaredOnly | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, null, null);
        }

        /// <summary>
        /// With bInit false, a Dispose method declared on the user type is invoked. Any failure of
        /// that call is only traced, and the object reference is dropped either way. With bInit
        /// true the object is kept.
        /// </summary>
        public override void CleanUp(bool bInit)
        {
            base.CleanUp(bInit);

            if (!bInit)
            {
                try
                {
                    if (_Object != null)
                    {
                        _Type.InvokeMember("Dispose", BindingFlags.InvokeMethod | BindingFlags.DeclaredOnly | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, _Object, null);
                    }
                }
                catch (System.Exception ex)
                {
                    FHTrace.Write(ex);
                }

                _Object = null;
            }
        }

        public override Field NewField()
        {
            return new Field();
        }

        /// <summary>
        /// Opens the configuration dialog modally and returns the dialog's result.
        /// </summary>
        protected override DialogResult ShowConfigDialog()
        {
            DataTableAdapterConfig lwConfig = new DataTableAdapterConfig();
            lwConfig.Adapter = this;

            return lwConfig.ShowDialog();
        }

        #endregion

        #region xml

        /// <summary>
        /// Reads the assembly path and class name, each defaulting to an empty string when missing.
        /// A UserParameters element replaces all current parameters; without one, the parameters
        /// already in memory are kept.
        /// </summary>
        public override void LoadXML(XmlNode node)
        {
            base.LoadXML(node);

            if (CurrentNode != null)
            {
                XmlNode childNode = null;

                childNode = CurrentNode.SelectSingleNode("AssemblyPath");
                AssemblyPath = GetNodeValue(childNode, "");

                childNode = CurrentNode.SelectSingleNode("ClassName");
                ClassName = GetNodeValue(childNode, "");

                childNode = CurrentNode.SelectSingleNode("UserParameters");
                if (childNode != null)
                {
                    this._UserParameter = null;
                    foreach (XmlNode lwNode in childNode.SelectNodes("UserParameter"))
                    {
                        string lwName = GetNodeAttribute(lwNode, "Name");
                        string lwValue = GetNodeValue(lwNode, "");
                        // StringDictionary is case-insensitive and throws on a duplicate key, so
                        // two names that differ only in case make loading fail.
                        UserParameter.Add(lwName, lwValue);
                    }
                }
            }
        }

        /// <summary>
        /// Writes AssemblyPath and ClassName every time. The UserParameters element is written only
        /// when at least one parameter exists, with each parameter as a UserParameter element
        /// carrying a Name attribute.
        /// </summary>
        public override void SaveXML(XmlNode node)
        {
            base.SaveXML(node);

            if (CurrentNode != null)
            {
                XmlNode childNode = CreateNode("AssemblyPath", AssemblyPath);
                CurrentNode.AppendChild(childNode);

                childNode = CreateNode("ClassName", ClassName);
                CurrentNode.AppendChild(childNode);

                if (UserParameter.Count > 0)
                {
                    childNode = CreateNode("UserParameters");

                    // StringDictionary returns its keys in lower case, so the saved names are
                    // lower-cased.
                    foreach (string lwKey in UserParameter.Keys)
                    {
                        XmlNode lwNode = CreateNode("UserParameter", UserParameter[lwKey]);
                        SetNodeAttribute(lwNode, "Name", lwKey);
                        childNode.AppendChild(lwNode);
                    }

                    CurrentNode.AppendChild(childNode);
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The getter never returns null, so Read, Write and SaveXML read Count on it without a
        /// null check.
        /// </summary>
        [Browsable(false)]
        public StringDictionary UserParameter
        {
            get
            {
                if (_UserParameter == null)
                {
                    _UserParameter = new StringDictionary();
                }
                return _UserParameter;
            }
        }

        public string AssemblyPath
        {
            get { return _AssemblyPath; }
            set { _AssemblyPath = value; }
        }

        public string ClassName
        {
            get { return _ClassName; }
            set { _ClassName = value; }
        }

        /// <summary>
        /// Hides the inherited property from the property grid while still passing reads and writes
        /// through to the base.
        /// </summary>
        [Browsable(false)]
        public new bool AutoTrimFields
        {
            get { return base.AutoTrimFields; }
            set { base.AutoTrimFields = value; }
        }

        #endregion
    }
}
