/*
 * Provides the shared base for heaters. It builds the right heater subclass from a full type name
 * and restores it from an XML heater node. It writes that node back with SaveXML, where most
 * settings are written only when they differ from their defaults. All error, warning, info and
 * debug messages go through one private raiser that tags each message with this heater before
 * FHMessage subscribers get it. Input values, output values and the UI control are created lazily
 * on first access. The RunAt setter saves and restores connector settings. DoWork handles
 * breakpoints by showing a modal debug dialog while test runs are active.
 */
using System;
using System.Text;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.Media;
using TelveRio.Core.Controls;
using TelveRio.Core.Adapter;

namespace TelveRio.Core.Heater
{
    #region BaseHeater
    
    /// <summary>
    /// Subclasses override LoadXML, SaveXML, DoWork, CreateHeaterControl, ShowProperties and the
    /// Reset hooks; each factory branch below creates one of them by name.
    /// </summary>
    public class BaseHeater : FH
    {
        #region Public Members

        #region RaiseMessage
        /// <summary>
        /// Rises an event msg in subscriber implements FHMessageEvent Interface. 
        /// I.e. Adding in the FHDesignPanel
        /// </summary>
        public event FHMessageEvent FHMessage;
        #endregion RaiseMessage

        #region RaiseError
        /// <summary>
        /// Rises an Error msg and pops up an error box in the main app.
        /// </summary>
        /// <param name="message">Exception message</param>
        protected void RaiseFHMessageError(string message)
        {
            // Whether this throws comes from StopExecutionOnError, which is true unless LoadXML
            // found a StopExecutionOnError node set to false or a caller changed it.
            RaiseFHMessageError(message, null, StopExecutionOnError);
        }
        /// <summary>
        /// Rises an Error msg and pops up an error box in the main app.
        /// </summary>
        /// <param name="message">Exception message</param>
        protected void RaiseFHMessageError(string message, System.Exception ex)
        {
            RaiseFHMessageError(message, ex, StopExecutionOnError);
        }

        /// <summary>
        /// Rises an Error msg and pops up an error box in the main app.
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="stopexecution">Throws an exception stoping the execution</param>
        protected void RaiseFHMessageError(string message, System.Exception ex, bool stopexecution)
        {
            // Error state and message are stored before any throw, so they stay readable on the
            // heater even when the exception leaves this method.
            IsError = true;
            InfoMessage = message;

            // Reading HeaterControl creates the control if none exists yet, so this always assigns
            // a control.
            BaseHeaterControl.ActiveHeaterControl = HeaterControl;

            // When execution stops, the exception replaces the event: subscribers receive the
            // Error message only in the non-stopping case.
            if (stopexecution)
            {
                if (ex == null)
                {
                    throw new System.Exception(message);
                }
                else
                {
                    throw new System.Exception(message, ex);
                }
            }

            FHMessageEventArgs args = new FHMessageEventArgs();
            args.MessageType = FHMessageType.Error;
            args.Message = message;
            RaiseFHMessageEvent(args);
        }

        #endregion RaiseError

        #region RaiseWarning

        /// <summary>
        /// Rises a warning msg and marks the heater as warned.
        /// </summary>
        /// <param name="message">Exception message</param>
        protected void RaiseFHMessageWarning(string message)
        {
            // Warnings never throw, whatever StopExecutionOnError is set to; they only set the
            // flag and message and notify subscribers.
            IsWarning = true;
            InfoMessage = message;

            FHMessageEventArgs args = new FHMessageEventArgs();
            args.MessageType = FHMessageType.Warning;
            args.Message = message;
            RaiseFHMessageEvent(args);
        }

        protected void RaiseFHMessageWarningNoInputParameter()
        {
            RaiseFHMessageWarning(RM.GetString("BaseHeater_1000"));
        }

        protected void RaiseFHMessageWarningNoOutputParameter()
        {
            RaiseFHMessageWarning(RM.GetString("BaseHeater_1001"));
        }

        /// <summary>
        /// The expected count is put into the resource text as format argument {0}.
        /// </summary>
        protected void RaiseFHMessageWarningInputParmaterExpected(int nPramaters)
        {
            RaiseFHMessageWarning(string.Format(RM.GetString("BaseHeater_1005"), nPramaters));
        }
        #endregion RaiseWarning

        #region RaiseInfo

        /// <summary>
        /// The same data type is reported for input and output, and the identifier travels in
        /// Message while the value goes in Value.
        /// </summary>
        protected void RaiseFHMessageInfo(string identifier, object value, DataType datatype)
        {
            FHMessageEventArgs args = new FHMessageEventArgs();
            args.MessageType = FHMessageType.Info;
            args.DataTypeIN = datatype;
            args.DataTypeOUT = datatype;
            args.Message = identifier;
            args.Value = value;
            RaiseFHMessageEvent(args);
        }

        #endregion RaiseInfo

        #region RaiseDebug

        /// <summary>
        /// Built the same way as the Info message; only the message type differs, so subscribers
        /// can tell the two apart.
        /// </summary>
        protected void RaiseFHMessageDebug(string identifier, object value, DataType datatype)
        {
            FHMessageEventArgs args = new FHMessageEventArgs();
            args.MessageType = FHMessageType.Debug;
            args.DataTypeIN = datatype;
            args.DataTypeOUT = datatype;
            args.Message = identifier;
            args.Value = value;
            RaiseFHMessageEvent(args);
        }

        #endregion RaiseDebug

        #region RaiseFHmessageEvent
        /// <summary>
        /// OrginalSender and SourceDescription are filled in only when someone is subscribed; with
        /// no subscribers the args are dropped unchanged. SourceDescription is "H: " plus the
        /// display name, e.g. "H: HTrim".
        /// </summary>
        private void RaiseFHMessageEvent(FHMessageEventArgs e)
        {
            if (FHMessage != null)
            {
                e.OrginalSender = this;
                e.SourceDescription = "H: " + m_DisplayName;
                FHMessage(this, e);
            }
        }
        #endregion RaiseFHmessageEvent

        public static BaseHeater CreateHeaterFromXmlNode(XmlNode node, Flow flow, XmlDocument xml)
        {
            if (node != null)
            {
                // A temporary BaseHeater is created only to call the instance method
                // GetNodeAttribute and read the "name" attribute.
                BaseHeater H_Tmp = new BaseHeater();
                BaseHeater H = CreateHeaterFormName(H_Tmp.GetNodeAttribute(node, "name"));
                if (H != null)
                {
                    // Flow and document are assigned before LoadXML because LoadXML sets RunAt,
                    // and for Start or End the RunAt setter uses FlowObject to delete the pipes
                    // next to this heater's ID.
                    H.FlowObject = flow;
                    H.XML = xml;
                    H.LoadXML(node);
                }
                return H;
            }
            return null;
        }

        /// <summary>
        /// Type.ToString returns the full name, e.g. "TelveRio.Core.Heater.HTrim", which is the
        /// form CreateHeaterFormName compares against.
        /// </summary>
        public static BaseHeater CreateHeaterFormType(Type type)
        {
            return CreateHeaterFormName(type.ToString());
        }

        /// <summary>
        /// Matches the exact full type name, the value the constructor stores as Name and SaveXML
        /// writes as the "name" attribute. Every known name creates a new instance and any other
        /// name throws, so this never returns null.
        /// </summary>
        public static BaseHeater CreateHeaterFormName(string HeaterName)
        {
            BaseHeater H = null;

            if (HeaterName == typeof(BaseHeater).ToString())
            {
                H = new BaseHeater();
            }
            else if (HeaterName == typeof(HTrim).ToString())
            {
                H = new HTrim(HTrim.TrimType.TrimAll);
            }
            else if (HeaterName == "TelveRio.Core.Heater.HTrimStart")
            {
                H = new HTrim(HTrim.TrimType.TrimStart);
            }
            else if (HeaterName == "TelveRio.Core.Heater.HTrimEnd")
            {
                H = new HTrim(HTrim.TrimType.TrimEnd);
            }
            else if (HeaterName == typeof(HAppend).ToString())
            {
                H = new HAppend();
            }
            else if (HeaterName == typeof(HSubString).ToString())
            {
                H = new HSubString();
            }
            else if (HeaterName == typeof(HToLower).ToString())
            {
                H = new HToLower();
            }
            else if (HeaterName == typeof(HToUpper).ToString())
            {
                H = new HToUpper();
            }
            else if (HeaterName == typeof(HReplace).ToString())
            {
                H = new HReplace();
            }
            else if (HeaterName == typeof(HLength).ToString())
            {
                H = new HLength();
            }
            else if (HeaterName == typeof(HFormat).ToString())
            {
                H = new HFormat();
            }
            else if (HeaterName == typeof(HReverse).ToString())
            {
                H = new HReverse();
            }
            else if (HeaterName == typeof(HSplit).ToString())
            {
                H = new HSplit();
            }
            else if (HeaterName == typeof(HRegEx).ToString())
            {
                H = new HRegEx();
            }
            else if (HeaterName == typeof(HOccur).ToString())
            {
                H = new HOccur();
            }
            else if (HeaterName == typeof(HIndexOf).ToString())
            {
                H = new HIndexOf();
            }
            else if (HeaterName == typeof(HAddition).ToString())
            {
                H = new HAddition();
            }
            else if (HeaterName == typeof(HSubtraction).ToString())
            {
                H = new HSubtraction();
            }
            else if (HeaterName == typeof(HMultiplication).ToString())
            {
                H = new HMultiplication();
            }
            else if (HeaterName == typeof(HDivision).ToString())
            {
                H = new HDivision();
            }
            else if (HeaterName == typeof(HAutoID).ToString())
            {
                H = new HAutoID();
            }
            else if (HeaterName == typeof(HRound).ToString())
            {
                H = new HRound();
            }
            else if (HeaterName == typeof(HMin).ToString())
            {
                H = new HMin();
            }
            else if (HeaterName == typeof(HMax).ToString())
            {
                H = new HMax();
            }
            else if (HeaterName == typeof(HModulo).ToString())
            {
                H = new HModulo();
            }
            else if (HeaterName == typeof(HNow).ToString())
            {
                H = new HNow();
            }
            else if (HeaterName == typeof(HYear).ToString())
            {
                H = new HYear();
            }
            else if (HeaterName == typeof(HMonth).ToString())
            {
                H = new HMonth();
            }
            else if (HeaterName == typeof(HDay).ToString())
            {
                H = new HDay();
            }
            else if (HeaterName == typeof(HHour).ToString())
            {
                H = new HHour();
            }
            else if (HeaterName == typeof(HMinute).ToString())
            {
                H = new HMinute();
            }
            else if (HeaterName == typeof(HSecond).ToString())
            {
                H = new HSecond();
            }
            else if (HeaterName == typeof(HAdd).ToString())
            {
                H = new HAdd();
            }
            else if (HeaterName == typeof(HDiff).ToString())
            {
                H = new HDiff();
            }
            else if (HeaterName == typeof(HClone).ToString())
            {
                H = new HClone();
            }
            else if (HeaterName == typeof(HXValue).ToString())
            {
                H = new HXValue();
            }
            else if (HeaterName == typeof(HGuid).ToString())
            {
                H = new HGuid();
            }
            else if (HeaterName == typeof(HNull).ToString())
            {
                H = new HNull();
            }
            else if (HeaterName == typeof(HTestData).ToString())
            {
                H = new HTestData();
            }
            else if (HeaterName == typeof(HFile).ToString())
            {
                H = new HFile();
            }
            else if (HeaterName == typeof(HSql).ToString())
            {
                H = new HSql();
            }
            else if (HeaterName == typeof(HPath).ToString())
            {
                H = new HPath();
            }
            else if (HeaterName == typeof(HHash).ToString())
            {
                H = new HHash();
            }
            else if (HeaterName == typeof(HBase64).ToString())
            {
                H = new HBase64();
            }
            else if (HeaterName == typeof(HCmd).ToString())
            {
                H = new HCmd();
            }
            else if (HeaterName == typeof(HLastKnown).ToString())
            {
                H = new HLastKnown();
            }
            else if (HeaterName == typeof(HIfThenElse).ToString())
            {
                H = new HIfThenElse();
            }
            else if (HeaterName == typeof(HScript).ToString())
            {
                H = new HScript();
            }
            else if (HeaterName == typeof(HFilter).ToString())
            {
                H = new HFilter();
            }
            else if (HeaterName == typeof(HGroupBy).ToString())
            {
                H = new HGroupBy();
            }
            else if (HeaterName == typeof(HGroupOut).ToString())
            {
                H = new HGroupOut();
            }
            else if (HeaterName == typeof(HSort).ToString())
            {
                H = new HSort();
            }
            else if (HeaterName == typeof(HLookup).ToString())
            {
                H = new HLookup();
            }
            else if (HeaterName == typeof(HParameter).ToString())
            {
                H = new HParameter();
            }
            else if (HeaterName == typeof(HStop).ToString())
            {
                H = new HStop();
            }
            else if (HeaterName == typeof(HSystem).ToString())
            {
                H = new HSystem();
            }
            else if (HeaterName == typeof(HCustomScript).ToString())
            {
                H = new HCustomScript();
            }
            else if (HeaterName == typeof(HMessage).ToString())
            {
                H = new HMessage();
            }
            else
            {
                // The unknown name is put into the resource text as format argument {0}.
                throw new Exception(string.Format(RM.GetString("BaseHeater_1002"), HeaterName));
            }

            return H;
        }

        public override void LoadXML(XmlNode node)
        {
            if (node != null)
            {
                CurrentNode = node;
                // The id attribute is parsed as a Guid, so a node whose id is not valid Guid text
                // makes the Guid constructor throw here.
                ID = new Guid(this.GetNodeAttribute(node, "id"));

                // Layer is optional: an empty or missing attribute leaves the current Layer, which
                // is Guid.Empty by default, as it is.
                string layerString = GetNodeAttribute(node, "layer", "");
                if (layerString.Length > 0)
                {
                    Layer = new Guid(layerString);
                }

                // "x" and "y" serve as defaults that mark a missing attribute; a position is
                // applied only when both are present.
                string x = this.GetNodeAttribute(node, "x", "x");
                string y = this.GetNodeAttribute(node, "y", "y");
                if (x != "x" && y != "y")
                {
                    // Text that is not a valid number is traced and ignored, so the control keeps
                    // its current location.
                    try
                    {
                        int tx = Convert.ToInt32(x);
                        int ty = Convert.ToInt32(y);
                        this.HeaterControl.Location = new Point(tx, ty);
                    }
                    catch (Exception ex)
                    {
                        FHTrace.Write(ex);
                    }
                }
                XmlNode listNode;
                string value;

                listNode = node.SelectSingleNode("DataTypeIN");
                // The fallback is the current data type, so a missing node keeps whatever the
                // subclass set before loading.
                value = GetNodeValueString(listNode, DataTypeIN.ToString());
                m_DataTypeIN = DataTypeMapper.GetDataTypeFromString(value);

                listNode = node.SelectSingleNode("DataTypeOUT");
                value = GetNodeValueString(listNode, DataTypeOUT.ToString());
                m_DataTypeOUT = DataTypeMapper.GetDataTypeFromString(value);

                listNode = node.SelectSingleNode("RunAt");
                string hRunAt = GetNodeValue(listNode, RunAt.ToString());
                // Any missing or unrecognised value becomes Standard. Assigning through the
                // property runs the RunAt setter and its connector save and restore logic.
                switch (hRunAt)
                {
                    case "Start":
                        RunAt = HeaterRunAt.Start;
                        break;
                    case "End":
                        RunAt = HeaterRunAt.End;
                        break;
                    case "EachRow":
                        RunAt = HeaterRunAt.EachRow;
                        break;
                    default:
                        RunAt = HeaterRunAt.Standard;
                        break;
                }

                listNode = node.SelectSingleNode("ActAsGroupBy");
                // The group flags are written to the fields directly, so the property setters that
                // clear the other flag do not run here.
                m_ActAsGroupBy = GetNodeValueBoolean(listNode, false);

                listNode = node.SelectSingleNode("ActAsGroupOut");
                m_ActAsGroupOut = GetNodeValueBoolean(listNode, false);

                listNode = node.SelectSingleNode("StopExecutionOnError");
                // The current StopExecutionOnError value is the default, because SaveXML writes
                // this node only when it is false.
                m_StopExecutionOnError = GetNodeValueBoolean(listNode, StopExecutionOnError);

                listNode = node.SelectSingleNode("Notes");
                Notes = GetNodeValue(listNode, Notes);
                // A Description node is read only when there is no Notes node at all; an existing
                // but empty Notes node leaves Notes empty.
                if (Notes.Length == 0)
                {
                    if (listNode == null)
                    {
                        listNode = node.SelectSingleNode("Description");
                        Notes = GetNodeValue(listNode, Notes);
                    }
                }
                else
                {
                    // Width and Height attributes are read only when the notes text is non-empty,
                    // matching SaveXML, which writes the Notes node only then.
                    NotesWidth = GetNodeAttributeInteger(listNode, "Width", NotesWidth);
                    NotesHeight = GetNodeAttributeInteger(listNode, "Height", NotesHeight);
                }
            }
        }

        /// <summary>
        /// Appends a new "heater" element under the given node and makes it CurrentNode. Name, id
        /// and both data types are always written; layer, notes, StopExecutionOnError, RunAt and
        /// the group flags are written only when they differ from the defaults LoadXML falls back
        /// to.
        /// </summary>
        public override void SaveXML(XmlNode node)
        {
            XmlNode n = CreateNode("heater");
            CurrentNode = n;

            this.SetNodeAttribute(n, "name", this.Name);
            this.SetNodeAttribute(n, "id", ID);

            if (m_Layer != System.Guid.Empty)
            {
                this.SetNodeAttribute(n, "layer", m_Layer);
            }

            if (this.HeaterControl != null)
            {
                this.SetNodeAttribute(n, "x", HeaterControl.Location.X);
                this.SetNodeAttribute(n, "y", HeaterControl.Location.Y);
            }

            XmlNode nx;
            if (Notes.Length != 0)
            {
                nx = CreateNode("Notes", Notes);
                n.AppendChild(nx);
                // Non-positive sizes, including the initial -1, are left out, so LoadXML keeps its
                // defaults for them.
                if (NotesWidth > 0)
                {
                    SetNodeAttribute(nx, "Width", NotesWidth);
                }
                if (NotesHeight > 0)
                {
                    SetNodeAttribute(nx, "Height", NotesHeight);
                }
            }

            // Only the non-default false value is stored, because loading defaults this setting to
            // true.
            if (!StopExecutionOnError)
            {
                nx = CreateNode("StopExecutionOnError", StopExecutionOnError);
                n.AppendChild(nx);
            }

            nx = CreateNode("DataTypeIN", this.DataTypeIN.ToString());
            n.AppendChild(nx);

            nx = CreateNode("DataTypeOUT", this.DataTypeOUT.ToString());
            n.AppendChild(nx);

            if (RunAt != HeaterRunAt.Standard)
            {
                nx = CreateNode("RunAt", this.RunAt.ToString());
                n.AppendChild(nx);
            }

            if (ActAsGroupBy)
            {
                nx = CreateNode("ActAsGroupBy", ActAsGroupBy);
                n.AppendChild(nx);
            }
            if (ActAsGroupOut)
            {
                nx = CreateNode("ActAsGroupOut", ActAsGroupOut);
                n.AppendChild(nx);
            }
            node.AppendChild(n);
        }

        /// <summary>
        /// Called lazily by the HeaterControl getter; subclasses override this to supply their own
        /// control type.
        /// </summary>
        public virtual BaseHeaterControl CreateHeaterControl()
        {
            return new BaseHeaterControl();
        }

        #endregion Public Members

        #region Protected Members

        /// <summary>
        /// Starts at -1; the RunAt setter sets it to 0 for Start and End and restores the saved
        /// value afterwards.
        /// </summary>
        protected int m_InValuesCount = -1;

        /* Variables*/
        protected Guid m_Layer = Guid.Empty;
        protected HeaterCategory m_HeaterCategory = HeaterCategory.Others;

        protected string m_DisplayName = string.Empty;
        protected System.Drawing.Color m_BackColor = Color.White;
        protected Image m_Image = null;
        protected string m_Notes = string.Empty;
        protected int m_NotesWidth = -1;
        protected int m_NotesHeight = -1;

        protected bool m_Breakpoint = false;
        protected bool m_BreakpointActive = false;
        /// <summary>
        /// Shared by all heaters: it makes the next heater that reaches DoWork in a test run break,
        /// and that DoWork clears it again.
        /// </summary>
        static protected bool m_BreakpointGlobal = false;

        protected bool m_Output = true;

        protected bool m_MultiIN = false;
        protected TelveRio.Core.Controls.BaseHeaterControl m_HeaterControl;

        protected DataType m_DataTypeIN;
        protected DataType m_DataTypeOUT;

        protected bool m_SupportGroupBy = false;
        protected bool m_SupportGroupOut = false;
        protected bool m_ActAsGroupBy = false;
        protected bool m_ActAsGroupOut = false;

        #endregion Protected Members

        #region Private Members

        /* FH Interface*/
        private Flow m_Flow;

        private HeaterValues m_HeaterValues_IN;
        private HeaterValues m_HeaterValues_OUT;

        /// <summary>
        /// Number of DoWork calls still to pass without breaking; see SkipBreakpointCount.
        /// </summary>
        private int m_SkipBreakpoint = 0;

        #region Serialization variables
        /// <summary>
        /// Connector counts used when InValues and OutValues are first created.
        /// </summary>
        private int m_ConnectorsIn = 1;
        private int m_ConnectorsOut = 1;
        /// <summary>
        /// -99 means nothing has been saved yet; the RunAt setter then stores the real count,
        /// MultiIN and Output here.
        /// </summary>
        private int m_SaveInValueCount = -99;
        private bool m_SaveMultiIN = true;
        private bool m_SaveOutput = true;
        #endregion Serialization variables

        #endregion Private Members

        public BaseHeater()
        {
            // The full type name becomes Name, and the part after the last dot becomes the display
            // name, e.g. "TelveRio.Core.Heater.HTrim" gives "HTrim". Split never returns an
            // empty array, so the else branch is not reached.
            m_Name = this.ToString();

            string[] tmpName = m_Name.Split('.');

            if (tmpName != null && tmpName.Length > 0)
            {
                m_DisplayName = tmpName[tmpName.Length - 1];
            }
            else
            {
                m_DisplayName = m_Name;
            }
        }

        #region Public Properties

        private bool isWarning;
        public bool IsWarning
        {
            get { return isWarning; }
            set { isWarning = value; }
        }

        private bool isError;
        public bool IsError
        {
            get { return isError; }
            set { isError = value; }
        }

        /// <summary>
        /// Defaults to true, so errors throw unless loading or a caller turns this off.
        /// </summary>
        private bool m_StopExecutionOnError = true;
        public bool StopExecutionOnError
        {
            get { return m_StopExecutionOnError; }
            set { m_StopExecutionOnError = value; }
        }

        private string m_InfoMessage = String.Empty;
        public string InfoMessage
        {
            get { return m_InfoMessage; }
            set { m_InfoMessage = value; }
        }

        private HeaterRunAt runAt = HeaterRunAt.Standard;
        public HeaterRunAt RunAt
        {
            get
            {
                return runAt;
            }
            // Example: from Standard, setting Start saves the current values (e.g. count -1,
            // MultiIN false, Output true), because the saved count still holds -99. It then sets
            // the count to 0, turns MultiIN and Output off and deletes the nearby pipes. A later
            // switch to End does not save again, so the first saved values are kept. Setting
            // Standard or EachRow restores them. The saved count is never reset to -99, so those
            // first saved values are reused each time.
            set
            {
                runAt = value;
                if (runAt != HeaterRunAt.Standard && runAt != HeaterRunAt.EachRow)
                {
                    if (m_SaveInValueCount == -99)
                    {
                        m_SaveInValueCount = m_InValuesCount;
                        m_SaveMultiIN = m_MultiIN;
                        m_SaveOutput = m_Output;
                    }
                    m_InValuesCount = 0;
                    m_MultiIN = false;
                    m_Output = false;
                    if (FlowObject != null)
                    {
                        FlowObject.Pipes.DeleteNearPipes(ID);
                    }
                }
                else
                {
                    if (m_SaveInValueCount != -99)
                    {
                        m_InValuesCount = m_SaveInValueCount;
                        m_MultiIN = m_SaveMultiIN;
                        m_Output = m_SaveOutput;
                    }
                }
            }
        }


        /// <summary>
        /// Shows the notes when there are any, otherwise the display name.
        /// </summary>
        public virtual string ToolTipText
        {
            get
            {
                if (Notes.Length != 0)
                {
                    return Notes;
                }
                else
                {
                    return DisplayName;
                }
            }
        }

        /// <summary>
        /// Flow refrence to get Parameters and Pipes
        /// </summary>
        internal Flow FlowObject
        {
            get
            {
                return m_Flow;
            }
            set
            {
                m_Flow = value;
            }
        }

        public Guid Layer
        {
            get
            {
                return m_Layer;
            }
            set
            {
                m_Layer = value;
            }
        }

        public HeaterCategory HeaterCategory
        {
            get
            {
                return m_HeaterCategory;
            }
        }

        public virtual string DisplayName
        {
            get
            {
                return m_DisplayName;
            }
            protected set
            {
                m_DisplayName = value;
            }
        }

        public System.Drawing.Color BackColor
        {
            get
            {
                return m_BackColor;
            }
            protected set
            {
                m_BackColor = value;
            }
        }

        public Image Image
        {
            get
            {
                return m_Image;
            }
            protected set
            {
                m_Image = value;
            }
        }

        public string Notes
        {
            get
            {
                return m_Notes;
            }
            set
            {
                m_Notes = value;
            }
        }
        public int NotesWidth
        {
            get
            {
                return m_NotesWidth;
            }
            set
            {
                m_NotesWidth = value;
            }
        }
        public int NotesHeight
        {
            get
            {
                return m_NotesHeight;
            }
            set
            {
                m_NotesHeight = value;
            }
        }

        public bool Breakpoint
        {
            get { return m_Breakpoint; }
            set { m_Breakpoint = value; }
        }

        public bool BreakpointActive
        {
            get { return m_BreakpointActive; }
            set { m_BreakpointActive = value; }
        }

        public static bool BreakpointGlobal
        {
            get { return m_BreakpointGlobal; }
            set { m_BreakpointGlobal = value; }
        }

        /// <summary>
        /// Created on first access with the connector count stored in m_ConnectorsIn and linked
        /// back to this heater; Reset clears it only after it exists.
        /// </summary>
        public HeaterValues InValues
        {
            get
            {
                if (m_HeaterValues_IN == null)
                {
                    m_HeaterValues_IN = new HeaterValues(m_ConnectorsIn, ValueDirection.IN);
                    m_HeaterValues_IN.Heater = this;
                }
                return m_HeaterValues_IN;
            }
        }
        /// <summary>
        /// Created lazily in the same way as InValues, using m_ConnectorsOut.
        /// </summary>
        public HeaterValues OutValues
        {
            get
            {
                if (m_HeaterValues_OUT == null)
                {
                    m_HeaterValues_OUT = new HeaterValues(m_ConnectorsOut, ValueDirection.OUT);
                    m_HeaterValues_OUT.Heater = this;
                }
                return m_HeaterValues_OUT;
            }
        }

        public int ConnectorsIN
        {
            get
            {
                return m_ConnectorsIn;
            }
        }

        public int ConnectorsOUT
        {
            get
            {
                return m_ConnectorsOut;
            }
        }

        public bool MultiIN
        {
            get
            {
                return m_MultiIN;
            }
        }

        public bool Output
        {
            get
            {
                return m_Output;
            }
        }

        public int InValuesCount
        {
            get
            {
                return m_InValuesCount;
            }
        }

        /// <summary>
        /// Created on first read through the virtual CreateHeaterControl and linked back to this
        /// heater. After the setter assigns null, the next read creates a fresh control.
        /// </summary>
        public BaseHeaterControl HeaterControl
        {
            get
            {
                if (m_HeaterControl == null)
                {
                    m_HeaterControl = this.CreateHeaterControl();
                    m_HeaterControl.Heater = this;
                }
                return m_HeaterControl;
            }
            set
            {
                m_HeaterControl = value;
            }
        }

        public DataType DataTypeIN
        {
            get
            {
                return m_DataTypeIN;
            }
        }

        public DataType DataTypeOUT
        {
            get
            {
                return m_DataTypeOUT;
            }
        }

        public bool SupportGroupBy
        {
            get
            {
                return m_SupportGroupBy;
            }
        }

        public bool SupportGroupOut
        {
            get
            {
                return m_SupportGroupOut;
            }
        }

        /// <summary>
        /// Setting one group flag to true clears the other; setting it to false leaves the other
        /// flag unchanged.
        /// </summary>
        public bool ActAsGroupBy
        {
            get
            {
                return m_ActAsGroupBy;
            }
            set
            {
                m_ActAsGroupBy = value;
                if (m_ActAsGroupBy)
                {
                    m_ActAsGroupOut = false;
                }
            }
        }

        public bool ActAsGroupOut
        {
            get
            {
                return m_ActAsGroupOut;
            }
            set
            {
                m_ActAsGroupOut = value;
                if (m_ActAsGroupOut)
                {
                    m_ActAsGroupBy = false;
                }
            }
        }

        /// <summary>
        /// Subclasses override this to return their own help id; BaseHeaterWindow passes it to
        /// Config.ShowSite.
        /// </summary>
        public virtual int HelpFile
        {
            get
            {
                return 1052;
            }
        }

        #endregion Public Properties

        #region Protected Methods
        /// <summary>
        /// With no flow assigned, the text comes back unchanged.
        /// </summary>
        protected string ReplaceParameter(string value)
        {
            if (FlowObject != null)
            {
                return FlowObject.Parameters.Replace(value);
            }
            return value;
        }

        #region RaiseWarnings No I/O

        /// <summary>
        /// A null value is shown as the text "null" in the warning.
        /// </summary>
        protected void RaiseWarning_NoValidDateTime(object value)
        {
            string v = string.Empty;
            if (value == null)
            {
                v = "null";
            }
            else
            {
                v = value.ToString();
            }

            string temp = RM.GetString("BaseHeater_1003");
            temp = string.Format(temp, v);
            RaiseFHMessageWarning(temp);
        }
        /// <summary>
        /// Same as the date warning, using the number resource text.
        /// </summary>
        protected void RaiseWarning_NoValidNumber(object value)
        {
            string v = string.Empty;
            if (value != null)
            {
                v = value.ToString();
            }
            else
            {
                v = "null";
            }

            string temp = RM.GetString("BaseHeater_1004");
            temp = string.Format(temp, v);
            RaiseFHMessageWarning(temp);
        }

        #endregion RaiseWarnings No InOut

        #endregion Protected Methods

        #region Copy Heater and XML Functions

        /// <summary>
        /// Copies by round trip: saves to a temporary node, then rebuilds through the factory with
        /// the same flow and document. The copy therefore has the same ID. Error, warning and
        /// message state are not part of the XML, so they are copied by hand.
        /// </summary>
        public BaseHeater Copy()
        {
            XmlNode n = CreateNode("CopyHeater");
            this.SaveXML(n);
            n = n.SelectSingleNode("heater");
            BaseHeater H = BaseHeater.CreateHeaterFromXmlNode(n, FlowObject, XML);
            H.IsError = this.IsError;
            H.IsWarning = this.IsWarning;
            H.InfoMessage = this.InfoMessage;
            return H;
        }

        public string CopyAsXml()
        {
            return CopyAsXml(false);
        }

        /// <summary>
        /// When no document is set, a temporary one is used to create the nodes and XML is set back
        /// to null afterwards. With CopyAllMarked, the flow's heaters whose control is marked are
        /// saved and this heater's own state is not used; this needs m_Flow to be set.
        /// </summary>
        public string CopyAsXml(bool CopyAllMarked, string rootNodeName = "CopyHeaters")
        {
            XmlNode crn;
            bool xmlChanged = false;
            XmlDocument xOld = this.XML;
            if (XML == null)
            {
                xmlChanged = true;
                XML = new XmlDocument();
            }

            crn = this.CreateNode(rootNodeName);
            if (CopyAllMarked)
            {
                foreach (TelveRio.Core.Heater.BaseHeater H in m_Flow.Heaters)
                {
                    if (H.HeaterControl != null && H.HeaterControl.Marked)
                    {
                        H.SaveXML(crn);
                    }
                }
            }
            else
            {
                SaveXML(crn);
            }
            if (xmlChanged)
            {
                XML = xOld;
            }
            return crn.OuterXml;
        }

        #endregion Copy Heater and XML Functions

        #region DoWork

        public virtual void ResetGroupBy(bool GroupBy)
        {
        }

        public virtual void ResetGroupOut(bool GroupOut)
        {
        }

        /// <summary>
        /// InitNewRun also clears the error and warning state, the message and the breakpoint skip
        /// counter. Input and output values are cleared on every call, but only when they have
        /// already been created.
        /// </summary>
        public virtual void Reset(bool InitNewRun, bool RowFiltered)
        {
            if (InitNewRun)
            {
                isError = false;
                isWarning = false;
                m_InfoMessage = string.Empty;
                m_SkipBreakpoint = 0;
            }
            if (m_HeaterValues_OUT != null)
            {
                m_HeaterValues_OUT.Clear();
            }
            if (m_HeaterValues_IN != null)
            {
                m_HeaterValues_IN.Clear();
            }
        }

        public virtual void Reset()
        {
            Reset(false, false);
        }

        /// <summary>
        /// Set this to skip Breakpoints
        /// </summary>
        public int SkipBreakpointCount
        {
            get
            {
                return m_SkipBreakpoint;
            }
            set
            {
                m_SkipBreakpoint = value;
                if (m_SkipBreakpoint < 0)
                {
                    m_SkipBreakpoint = 0;
                }
                else if (m_SkipBreakpoint > 100000)
                {
                    m_SkipBreakpoint = 100000;
                }
            }
        }

        /// <summary>
        /// Subclasses call this so breakpoints work. While the skip count is above zero, each call
        /// only lowers it by one. Otherwise the debugger is shown only outside batch calls, in
        /// test-only runs, and when this heater or the global flag has a breakpoint.
        /// </summary>
        public virtual void DoWork(Pipe pipe)
        {
            if (SkipBreakpointCount <= 0)
            {
                if (!Config.BatchCall)
                { 
                    if (BaseAdapter.OnlyTest)
                    {
                        if (this.Breakpoint || m_BreakpointGlobal)
                        {
                            // The global flag is cleared first, so a global break stops only at
                            // the first heater that reaches this point.
                            BreakpointGlobal = false;
                            if (BaseHeaterControl.ActiveHeaterControl != null)
                            {
                                BaseHeaterControl.ActiveHeaterControl = null;
                            }
                            // Invoke runs the highlight on the design panel's UI thread and waits
                            // for it to finish before the dialog opens.
                            Config.FHDesignPanel.Invoke(new MethodInvoker(HighlightHeaterOnPanel));

                            frmDebug dlg = new frmDebug();
                            dlg.Heater = this;
                            dlg.TopMost = true;
                            // Cancel raises an error. With StopExecutionOnError true, that error
                            // throws, so the call to end debugging on the panel below is not
                            // reached; BreakpointActive is cleared before the raise for that
                            // reason.
                            if (dlg.ShowDialog() == DialogResult.Cancel)
                            {
                                this.BreakpointActive = false;
                                string msg = RM.GetString("BaseHeater_1006");
                                RaiseFHMessageError(msg);
                            }
                            this.BreakpointActive = false;
                            Config.FHDesignPanel.Invoke(new MethodInvoker(EndDebugHeaterOnPanel));
                        }

                    }
                }
            }
            else
            {
                SkipBreakpointCount--;
            }
        }

        private void HighlightHeaterOnPanel()
        {
            Config.FHDesignPanel.FHDebugHeaterStart(this);
        }

        private void EndDebugHeaterOnPanel()
        {
            Config.FHDesignPanel.FHDebugHeaterEnd(this);
        }
        #endregion DoWork

        #region Properties Forms

        /// <summary>
        /// Default for heaters without a properties dialog: plays the system Hand sound and reports
        /// Cancel.
        /// </summary>
        public virtual DialogResult ShowProperties()
        {
            SystemSounds.Hand.Play();
            return DialogResult.Cancel;
        }

        /// <summary>
        /// Opens the notes dialog modally for this heater, near the mouse position.
        /// </summary>
        public virtual DialogResult ShowNotes()
        {
            frmNotes dlg = new frmNotes();
            dlg.Heater = this;
            dlg.Location = dlg.PointToScreen(Control.MousePosition);
            return dlg.ShowDialog();
        }

        public virtual void ShowInitialProperties()
        {
        }

        #endregion Properties Forms
    }
    #endregion BaseHeater
}
