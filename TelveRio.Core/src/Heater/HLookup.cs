/*
 * Looks up a single value through an adapter, using a where clause built from the inputs. DoWork
 * picks the adapter. It is either a private in-memory adapter that lasts across rows until Reset
 * starts a new run, or the read-side or write-side adapter, the default one or one chosen by GUID.
 * Placeholders "$n" in Where become the nth input as formatted by that adapter, and parameters are
 * expanded before Lookup runs. A null or DBNull result is replaced by DefaultValue when one is
 * set, and the output DataType follows the final result's CLR type.
 */
using TelveRio.Core.Adapter;
using System;

namespace TelveRio.Core.Heater
{
    public class HLookup : BaseCommonHeaters
    {
        public HLookup()
        {
            m_DisplayName = "Lookup";
            m_MultiIN = true;
            m_Image = BaseHeater.LoadBitmapResource("Lookup.bmp");
        }

        /// <summary>
        /// Guid.Empty selects the main adapter of the chosen side instead of an entry in its
        /// Adapters collection.
        /// </summary>
        private Guid adapterId = Guid.Empty;
        private string table = string.Empty;
        private string field = string.Empty;
        private string where = string.Empty;
        private string orderBy = string.Empty;

        /// <summary>
        /// Created on first use in in-memory mode and dropped by Reset on a new run, so it keeps
        /// its state across the rows of one run.
        /// </summary>
        private InMemoryAdapter inMemoryAdapter;

        private DefinitionType side;
        private bool inMemoryTableExecute;
        /// <summary>
        /// Null means no default. The literal " -&lt;DBNULL&gt;- " means DBNull, and any other text
        /// is expanded with ReplaceParameter.
        /// </summary>
        private string defaultValue;

        public override void DoWork(Pipe pipe)
        {
            if (InValues.Count > 0)
            {
                BaseAdapter baseAdapter = null;
                // The Where template is copied so the stored property keeps its "$n" placeholders
                // for the next row.
                string text = Where;
                int i;
                baseAdapter = null;
                if (!this.InMemoryTableExecute)
                {
                    if (this.Adapter == Guid.Empty)
                    {
                        if (this.Side == TelveRio.Core.DefinitionType.Read)
                        {
                            baseAdapter = FlowObject.DefinitionRead.Adapter;
                        }
                        else
                        {
                            baseAdapter = FlowObject.DefinitionWrite.Adapter;
                        }
                    }
                    else if (this.Side == TelveRio.Core.DefinitionType.Read)
                    {
                        baseAdapter = FlowObject.DefinitionRead.Adapters[this.Adapter];
                    }
                    else
                    {
                        baseAdapter = FlowObject.DefinitionWrite.Adapters[this.Adapter];
                    }
                }
                else
                {
                    if (this.inMemoryAdapter == null)
                    {
                        // Only created when missing, so repeated DoWork calls in a run reuse the
                        // same instance.
                        this.inMemoryAdapter = new InMemoryAdapter(true);
                    }
                    baseAdapter = this.inMemoryAdapter;
                }

                // Placeholders are replaced from the highest number downwards, so "$10" is
                // replaced before "$1" could match its start.
                for (i = InValues.Count; i >= 1; i--)
                {
                    HeaterValue heaterValue = InValues[i - 1];
                    // Each input's DataType is refreshed from its value before FormatField runs,
                    // so the formatting follows the current row's type.
                    heaterValue.DataType = heaterValue.GetDataTypeRecursive();
                    // For example, "ID = $1" with one input becomes "ID = " followed by whatever
                    // the adapter's FormatField returns for that input.
                    text = text.Replace("$" + i.ToString(), baseAdapter.FormatField(heaterValue, false));
                }
                HeaterValue outValue = OutValues[pipe];
                object lookupResult = null;
                // ReplaceParameter runs on every part, including the where text after the inputs
                // were put in.
                string table = ReplaceParameter(this.Table);
                string field = ReplaceParameter(this.Field);
                string where = ReplaceParameter(text);
                string orderBy = ReplaceParameter(this.OrderBy);
                try
                {
                    // A failed lookup is logged and reported, and lookupResult stays null, so the default
                    // value below still applies.
                    lookupResult = baseAdapter.Lookup(table, field, where, orderBy);
                }
                catch (System.Exception ex)
                {
                    FHTrace.Write(ex);
                    RaiseFHMessageWarning(ex.Message);
                }
                // An empty string still counts as a configured default; only null turns the
                // replacement off.
                if (this.DefaultValue != null)
                {
                    if (lookupResult == null || lookupResult == System.DBNull.Value)
                    {
                        // The exact marker text, with its spaces, gives DBNull instead of a
                        // string.
                        if (this.DefaultValue != " -<DBNULL>- ")
                        {
                            lookupResult = ReplaceParameter(this.DefaultValue);
                        }
                        else
                        {
                            lookupResult = System.DBNull.Value;
                        }
                    }
                }
                if (lookupResult == null)
                {
                    // With no result and no default, the output type falls back to String.
                    this.m_DataTypeOUT = DataType.String;
                }
                else
                {
                    // DotNetToTelveRio writes the mapped type straight into m_DataTypeOUT through
                    // its out parameter.
                    DataTypeMapper.DotNetToTelveRio(lookupResult.GetType(), out this.m_DataTypeOUT);
                }
                outValue.Value = lookupResult;
                base.DoWork(pipe);
            }
            else
            {
                this.RaiseFHMessageWarningNoInputParameter();
                base.DoWork(pipe);
            }
        }

        public override void Reset(bool InitNewRun, bool RowFiltered)
        {
            base.Reset(InitNewRun, RowFiltered);
            if (InitNewRun)
            {
                // Dropping the adapter here makes the next DoWork build a fresh in-memory adapter
                // for the new run.
                this.inMemoryAdapter = null;
            }
        }

        public override void SaveXML(System.Xml.XmlNode node)
        {
            base.SaveXML(node);
            if (this.CurrentNode == null)
            {
                return;
            }
            System.Xml.XmlNode childNode = null;
            // Side and Adapter are saved only outside in-memory mode; LoadXML reads them under the
            // same condition.
            if (this.InMemoryTableExecute)
            {
                childNode = base.CreateNode("InMemoryTableExecute", this.InMemoryTableExecute);
                this.CurrentNode.AppendChild(childNode);
            }
            else
            {
                childNode = base.CreateNode("Side", System.Convert.ToInt32(this.Side));
                this.CurrentNode.AppendChild(childNode);
                childNode = base.CreateNode("Adapter", this.Adapter);
                this.CurrentNode.AppendChild(childNode);
            }
            childNode = base.CreateNode("Table", this.Table);
            this.CurrentNode.AppendChild(childNode);
            childNode = base.CreateNode("Field", this.Field);
            this.CurrentNode.AppendChild(childNode);
            childNode = base.CreateNode("Where", this.Where);
            this.CurrentNode.AppendChild(childNode);
            childNode = base.CreateNode("OrderBy", this.OrderBy);
            this.CurrentNode.AppendChild(childNode);
            if (this.DefaultValue != null)
            {
                childNode = base.CreateNode("DefaultValue", this.DefaultValue);
                this.CurrentNode.AppendChild(childNode);
            }
        }

        public override void LoadXML(System.Xml.XmlNode node)
        {
            base.LoadXML(node);
            if (this.CurrentNode != null)
            {
                System.Xml.XmlNode childNode = null;
                childNode = this.CurrentNode.SelectSingleNode("InMemoryTableExecute");
                this.InMemoryTableExecute = base.GetNodeValueBoolean(childNode, this.InMemoryTableExecute);
                if (!this.InMemoryTableExecute)
                {
                    childNode = this.CurrentNode.SelectSingleNode("Side");
                    if (childNode == null)
                    {
                        // When there is no "Side" node, a node named "Site" is read instead.
                        childNode = this.CurrentNode.SelectSingleNode("Site");
                    }
                    // When both nodes are missing, the side defaults to Write.
                    this.Side = (TelveRio.Core.DefinitionType)base.GetNodeValueInteger(childNode, System.Convert.ToInt32(TelveRio.Core.DefinitionType.Write));
                    childNode = this.CurrentNode.SelectSingleNode("Adapter");
                    // The stored text is parsed by the Guid constructor, with the current Adapter
                    // as the default text.
                    this.Adapter = new Guid(base.GetNodeValueString(childNode, this.Adapter.ToString()));
                }
                else
                {
                    // In-memory mode always clears the adapter id, whatever the XML holds.
                    this.Adapter = Guid.Empty;
                }
                childNode = this.CurrentNode.SelectSingleNode("Table");
                this.Table = base.GetNodeValue(childNode, this.Table);
                childNode = this.CurrentNode.SelectSingleNode("Field");
                this.Field = base.GetNodeValue(childNode, this.Field);
                childNode = this.CurrentNode.SelectSingleNode("Where");
                this.Where = base.GetNodeValue(childNode, this.Where);
                childNode = this.CurrentNode.SelectSingleNode("OrderBy");
                this.OrderBy = base.GetNodeValue(childNode, this.OrderBy);
                childNode = this.CurrentNode.SelectSingleNode("DefaultValue");
                this.DefaultValue = base.GetNodeValue(childNode, this.DefaultValue);
            }
        }
        public override int HelpFile {
            get {
                return 1071;
            }
        }
        public override System.Windows.Forms.DialogResult ShowProperties()
        {
            TelveRio.Core.Heater.frmLookup frmLookup = new TelveRio.Core.Heater.frmLookup();
            frmLookup.Heater = this;
            frmLookup.Location = frmLookup.PointToScreen(System.Windows.Forms.Control.MousePosition);
            return frmLookup.ShowDialog();
        }
        public TelveRio.Core.DefinitionType Side
        {
            get
            {
                return this.side;
            }
            set
            {
                this.side = value;
            }
        }
        public Guid Adapter
        {
            get
            {
                return this.adapterId;
            }
            set
            {
                this.adapterId = value;
            }
        }
        public bool InMemoryTableExecute
        {
            get
            {
                return this.inMemoryTableExecute;
            }
            set
            {
                this.inMemoryTableExecute = value;
            }
        }
        public string Table
        {
            get
            {
                return this.table;
            }
            set
            {
                this.table = value;
            }
        }
        public string Field
        {
            get
            {
                return this.field;
            }
            set
            {
                this.field = value;
            }
        }
        public string Where
        {
            get
            {
                return this.where;
            }
            set
            {
                this.where = value;
            }
        }
        public string OrderBy
        {
            get
            {
                return this.orderBy;
            }
            set
            {
                this.orderBy = value;
            }
        }
        public string DefaultValue
        {
            get
            {
                return this.defaultValue;
            }
            set
            {
                this.defaultValue = value;
            }
        }
    }

}
