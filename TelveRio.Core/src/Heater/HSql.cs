/*
 * Runs a configured SQL statement through a data adapter and can output its single result value.
 * DoWork picks the adapter: the read or write definition's default, one selected by Guid, or a
 * private InMemoryAdapter kept for the run. It resolves placeholders through GetSQL, honours test
 * mode, and then executes with or without a return value. A returned value can be replaced by
 * DefaultValue when null or DBNull, gets its output data type from DataTypeMapper, and may be
 * copied into a named Config parameter. Reset drops the in-memory adapter on a new run, and
 * SaveXML and LoadXML persist the settings.
 */
using System;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using TelveRio.Core.Adapter;
using System.Resources;
using System.Data;

namespace TelveRio.Core.Heater
{
    /// <summary>
    /// SQL execution inside a TelveRio.
    /// </summary>
    public class HSql : BaseCommonHeaters
    {
        /// <summary>
        /// Created lazily in DoWork when InMemoryTableExecute is set and kept until Reset starts a
        /// new run, so all DoWork calls of a run use the same adapter instance.
        /// </summary>
        private InMemoryAdapter m_InMemoryAdapter;
        private DefinitionType m_Side;
        /// <summary>
        /// Guid.Empty selects the default adapter of the Read or Write definition chosen by Side.
        /// </summary>
        private Guid m_Adapter = Guid.Empty;
        private string m_SQL = string.Empty;
        private bool m_InMemoryTableExecute = false;
        private bool m_WithReturnValue = false;
        private bool m_TestModeExecution = false;
        private string m_ParameterName = string.Empty;
        /// <summary>
        /// null means no default handling; the text " -&lt;DBNULL&gt;- " stands for DBNull.Value,
        /// and any other text is resolved with ReplaceParameter.
        /// </summary>
        private string m_DefaultValue = null;

        public HSql()
        {
            m_DisplayName = "SQL";
            // No inputs and, by default, no output; the WithReturnValue setter turns the output
            // on.
            m_InValuesCount = 0;
            m_MultiIN = false;
            m_Output = false;
            m_Image = LoadBitmapResource("SQL.bmp");
        }

        /// <summary>
        /// Gets the SQL with replaced placeholders.
        /// </summary>
        /// <returns></returns>
        public string GetSQL()
        {
            return ReplaceParameter(SQL);
        }

        /// <summary>
        /// The heater process work
        /// </summary>
        /// <param name="pipe"></param>
        public override void DoWork(Pipe pipe)
        {
            String SQL = GetSQL();
            BaseAdapter adapter = null;
            if (!InMemoryTableExecute)
            {
                // Side picks between the read and write definitions in both branches.
                if (Adapter == Guid.Empty)
                {
                    // default read/write adapter
                    if (Side == DefinitionType.Read)
                        adapter = Config.DefinitionRead.Adapter;
                    else
                        adapter = Config.DefinitionWrite.Adapter;
                }
                else
                {
                    // A non-empty Guid is looked up in that definition's Adapters collection.
                    if (Side == DefinitionType.Read)
                        adapter = Config.DefinitionRead.Adapters[Adapter];
                    else
                        adapter = Config.DefinitionWrite.Adapters[Adapter];
                }
            }
            else
            {
                if (this.m_InMemoryAdapter == null)
                    this.m_InMemoryAdapter = new InMemoryAdapter(true);
                adapter = this.m_InMemoryAdapter;
            }

            // output value
            HeaterValue ret = OutValues[pipe];

            // test mode - execution
            if (!TestModeExecution && Config.RunProperties.TestMode)
            {
                // In test mode, unless TestModeExecution is set, only a warning with the resolved
                // SQL is raised and the method returns before base.DoWork; the adapter may already
                // have been chosen or created above.
                string message = string.Format(RM.GetString("HSql_1000"), SQL);
                RaiseFHMessageWarning(message);
                return;
            }

            // execute now
            try
            {
                // Without WithReturnValue the statement runs and ret keeps whatever value it had.
                if (!WithReturnValue)
                {
                    // no return value
                    adapter.Execute(SQL);
                }
                else
                {
                    // with return value
                    object value = adapter.Execute(SQL, true);
                    // Example: with DefaultValue "0" and a query returning DBNull, the output
                    // becomes "0" after ReplaceParameter; with DefaultValue " -<DBNULL>- " it
                    // stays DBNull.Value.
                    if (DefaultValue != null)
                    {
                        // default handling
                        if (value == null || value == DBNull.Value)
                        {
                            // use default
                            if (DefaultValue != " -<DBNULL>- ")
                                value = ReplaceParameter(DefaultValue);
                            else
                                value = DBNull.Value;
                        }
                    }
                    ret.Value = value;

                    // datatype handling
                    DataType dt = DataTypeOUT;
                    // The mapper decides the type from the returned value itself, overwriting the
                    // initial dt; when it cannot, both the heater and the output are marked RAW.
                    if (DataTypeMapper.GetTelveRioDataType(ret.Value, out dt))
                    {
                        m_DataTypeOUT = dt;
                        ret.DataType = dt;
                    }
                    else
                    {
                        m_DataTypeOUT = DataType.RAW;
                        ret.DataType = DataType.RAW;
                    }

                    // parameter value handling
                    if (ParameterName.Length > 0)
                    {
                        // The indexer yields null for an unknown name, in which case a parameter
                        // with that name is added before the value is stored.
                        Parameter param = Config.Parameters[ParameterName];
                        // no param there? create a new
                        if (param == null)
                        {
                            param = new Parameter();
                            param.Name = ParameterName;
                            Config.Parameters.Add(param);
                        }
                        param.Value = ret.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the adapter or the value handling is traced and reported with
                // the SQL text appended, and the method returns before base.DoWork.
                FHTrace.Write(ex);
                string sError = ex.Message + "\n\nSQL = " + SQL;
                RaiseFHMessageError(sError, ex);
                return;
            }

            base.DoWork(pipe);
        }

        /// <summary>
        /// Reset heater
        /// </summary>
        public override void Reset(bool InitNewRun, bool RowFiltered)
        {
            // base.Reset runs first; on a new run the in-memory adapter is then dropped so the
            // next DoWork creates a fresh one.
            base.Reset(InitNewRun, RowFiltered);
            if (InitNewRun)
                // reset in memory adapter
                this.m_InMemoryAdapter = null;
        }

        /// <summary>
        /// Override tool tip
        /// </summary>
        public override string ToolTipText
        {
            get
            {
                if (SQL.Length == 0) return base.ToolTipText;

                string text = string.Empty;
                if (this.Notes.Length > 0)
                    text = this.Notes + "\n------------------------------\n";
                text += RM.GetString("HSql_1001") + " : ";
                // Example: Side Read with RunAt EachRow gives "READ - EachRow" after the resource
                // label.
                text += Side.ToString().ToUpper() + " - " + RunAt.ToString();
                text += "\n\n" + SQL;
                return text;
            }
        }

        /// <summary>
        /// Show settings dialog
        /// </summary>
        /// <returns></returns>
        public override DialogResult ShowProperties()
        {
            frmSql dlg = new frmSql();
            dlg.Heater = this;
            dlg.Location = dlg.PointToScreen(Control.MousePosition);
            DialogResult dr = dlg.ShowDialog();
            // The design panel is redrawn after the dialog closes, whatever the result, since
            // settings such as WithReturnValue can add or remove the output.
            Config.InvalidateDesignPanel();
            return dr;
        }

        /// <summary>
        /// Saves element to XmlNode
        /// </summary>
        /// <param name="node"></param>
        public override void SaveXML(XmlNode node)
        {
            base.SaveXML(node);
            if (this.CurrentNode == null) return;
            XmlNode subnode = null;

            subnode = CreateNode("SQL", this.SQL);
            this.CurrentNode.AppendChild(subnode);

            // An in-memory heater stores InMemoryTableExecute instead of Side and Adapter, so that
            // flag is written only when true.
            if (!InMemoryTableExecute)
            {
                subnode = CreateNode("Side", Convert.ToInt32(this.Side));
                this.CurrentNode.AppendChild(subnode);

                subnode = CreateNode("Adapter", this.Adapter);
                this.CurrentNode.AppendChild(subnode);
            }
            else
            {
                subnode = CreateNode("InMemoryTableExecute", InMemoryTableExecute);
                this.CurrentNode.AppendChild(subnode);
            }

            subnode = CreateNode("TestModeExecution", this.TestModeExecution);
            this.CurrentNode.AppendChild(subnode);

            subnode = CreateNode("WithReturnValue", this.WithReturnValue);
            this.CurrentNode.AppendChild(subnode);

            // DefaultValue is only used with a return value, so it is omitted otherwise or when
            // null.
            if (this.WithReturnValue && this.DefaultValue != null)
            {
                subnode = CreateNode("DefaultValue", this.DefaultValue);
                this.CurrentNode.AppendChild(subnode);
            }
            if (this.ParameterName.Length > 0)
            {
                subnode = CreateNode("ParameterName", this.ParameterName);
                this.CurrentNode.AppendChild(subnode);
            }
        }

        /// <summary>
        /// Loads element from XmlNode.
        /// </summary>
        /// <param name="node"></param>
        public override void LoadXML(XmlNode node)
        {
            base.LoadXML(node);
            if (this.CurrentNode == null) return;
            XmlNode subnode = null;

            subnode = this.CurrentNode.SelectSingleNode("SQL");
            SQL = GetNodeValue(subnode, SQL);

            subnode = this.CurrentNode.SelectSingleNode("Side");
            Side = (DefinitionType)GetNodeValueInteger(subnode, Convert.ToInt32(Side));

            subnode = this.CurrentNode.SelectSingleNode("Adapter");
            // The Guid is rebuilt from its string form; without an element, the current Adapter's
            // string is parsed back to the same value.
            Adapter = new Guid(GetNodeValueString(subnode, Adapter.ToString()));

            subnode = this.CurrentNode.SelectSingleNode("TestModeExecution");
            TestModeExecution = GetNodeValueBoolean(subnode, TestModeExecution);

            subnode = this.CurrentNode.SelectSingleNode("WithReturnValue");
            // Assigning through the property runs its setter, so loading can switch the output on
            // or off and call Config.Pipes.DeleteNearPipes for this heater.
            WithReturnValue = GetNodeValueBoolean(subnode, WithReturnValue);

            subnode = this.CurrentNode.SelectSingleNode("DefaultValue");
            DefaultValue = GetNodeValue(subnode, DefaultValue);

            subnode = this.CurrentNode.SelectSingleNode("ParameterName");
            ParameterName = GetNodeValue(subnode, ParameterName);

            subnode = this.CurrentNode.SelectSingleNode("InMemoryTableExecute");
            InMemoryTableExecute = GetNodeValueBoolean(subnode, InMemoryTableExecute);
            // InMemoryTableExecute is read last and clears any loaded Adapter Guid, since DoWork
            // does not consult it in that mode.
            if (InMemoryTableExecute)
                Adapter = Guid.Empty;
        }

        /// <summary>
        /// SQL
        /// </summary>
        public string SQL
        {
            set { m_SQL = value; }
            get { return m_SQL; }
        }

        /// <summary>
        /// Read or write adapter.
        /// </summary>
        public DefinitionType Side
        {
            set { m_Side = value; }
            get { return m_Side; }
        }

        /// <summary>
        /// Adapter
        /// </summary>
        public Guid Adapter
        {
            set { m_Adapter = value; }
            get { return m_Adapter; }
        }

        /// <summary>
        /// Execute in memory
        /// </summary>
        public bool InMemoryTableExecute
        {
            set { m_InMemoryTableExecute = value; }
            get { return m_InMemoryTableExecute; }
        }

        /// <summary>
        /// Return value
        /// </summary>
        public bool WithReturnValue
        {
            set
            {
                m_WithReturnValue = value;
                // The output only exists for heaters that run at EachRow and return a value; in
                // every other case m_Output is cleared and DeleteNearPipes is called with this
                // heater's ID.
                if ((RunAt == HeaterRunAt.EachRow) && m_WithReturnValue)
                    m_Output = true;
                else
                {
                    m_Output = false;
                    // delete near connections
                    Config.Pipes.DeleteNearPipes(ID);
                }
            }
            get { return m_WithReturnValue; }
        }

        /// <summary>
        /// Test mode execution
        /// </summary>
        public bool TestModeExecution
        {
            set { m_TestModeExecution = value; }
            get { return m_TestModeExecution; }
        }

        /// <summary>
        /// Return parameter name
        /// </summary>
        public string ParameterName
        {
            set { m_ParameterName = value; }
            get { return m_ParameterName; }
        }

        /// <summary>
        /// Default value
        /// </summary>
        public string DefaultValue
        {
            set { m_DefaultValue = value; }
            get { return m_DefaultValue; }
        }

        /// <summary>
        /// HSql help file
        /// </summary>
        public override int HelpFile
        {
            get
            {
                return 1061;
            }
        }
    }
}
