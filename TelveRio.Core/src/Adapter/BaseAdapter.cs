/*
 * Provides the abstract base for adapters that read or write rows inside a Definition, along with
 * the factory that builds adapters from names or XML. A runner calls InitWork, then InitStep, then
 * DoWork. DoWork dispatches to the derived Read or Write depending on the definition type. Derived
 * code reports progress through RaiseEventAfterRowProcceeded, RaiseFHMessage and WriteToLogfile,
 * which share the row counters, the cancel flag and the last-message state that InitWork resets.
 * Configuration round-trips through SaveXML and LoadXML, and Copy and ShowConfigurator reuse that
 * round trip to clone an adapter. OnlyTest, MassDataMode and ShowResult are static, so every
 * adapter in the process shares them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;

namespace TelveRio.Core.Adapter
{
    /// <summary>
    /// BaseAdapter class from with every Adapter is derived
    /// This class is also the public root class 
    /// </summary>
    /// <example>
    /// The following example creates a new adapter from name and dispose it after usage
    /// <code>
    /// BaseAdapter adapter = BaseAdapter.CreateAdapterFromName("TelveRio.Core.TextFileAdapter");
    /// if(adapter != null)
    /// {
	///	    // do something with the adapter;
	///	    adapter.Dispose();
    /// }
    /// </code>
    /// </example>
    public abstract class BaseAdapter : FH,IDisposable
    {
        public BaseAdapter()
        {
            // ShortName is the text after the last dot of base.ToString(). Example:
            // "X.Y.TextFileAdapter" gives "TextFileAdapter". With no dot, LastIndexOf returns -1
            // and Substring(0) keeps the whole string.
            m_Name = base.ToString();
            int p = m_Name.LastIndexOf('.');
            m_ShortName = m_Name.Substring(p + 1);
        }

        #region Destroy
        /// <summary>
        /// The base Dispose does not suppress finalization. A derived Dispose override can
        /// therefore run once on an explicit call and again later from the finalizer thread.
        /// </summary>
        ~BaseAdapter()
        {
            Dispose();
        }

        /// <summary>
        /// Attention, any direct call to the Dispose method will prevent the inherited adapter from any futher work (if not written in inherited adapter)!
        /// </summary>
        public virtual void Dispose()
        {
        }
        #endregion


        #region public strings
        /// <summary>
        /// Representation of adapter details
        /// </summary>
        /// <returns>String as readable representation of the adapter</returns>
        public override string ToString()
        {
            // Produces "DisplayName - Name". When no display name was set, the first part is
            // ShortName.
            return String.Format("{0} - {1}", DisplayName, Name);
        }

        #region Events
        public event AfterRowProceededEvent AfterRowProcceeded;

        /// <summary>
        /// Handlers receive the shared EventArgs instance, which is reused until InitWork clears
        /// it. Once any handler sets Cancel, it stays set, and every later call copies it into
        /// m_bCancel again. Nothing here ever sets m_bCancel back to false.
        /// </summary>
        public void RaiseEventAfterRowProcceeded()
        {
            if (AfterRowProcceeded != null)
            {
                AfterRowProcceeded(this, EventArgs);
                if (EventArgs.Cancel)
                {
                    m_bCancel = true;
                }
            }
        }

        public event FHMessageEvent FHMessage;

        /// <summary>
        /// Holds the most recent message forwarded to listeners, so an immediate repeat can be
        /// dropped. InitWork clears it at the start of a run.
        /// </summary>
        FHMessageEventArgs m_LastMessage;

        public void RaiseFHMessageWarning(FHMessageEventArgs ea)
        {
            // Forces the type to Warning, overriding whatever the caller set on the passed
            // arguments.
            ea.MessageType = FHMessageType.Warning;
            RaiseFHMessage(ea);
        }

        public void RaiseFHMessageWarning(string message)
        {
            // A row of -1 tells RaiseFHMessage to fill in the current row itself.
            RaiseFHMessageWarning(-1, message);
        }

        public void RaiseFHMessageWarning(int row, string message)
        {
            FHMessageEventArgs ea = new FHMessageEventArgs();
            ea.MessageType = FHMessageType.Warning;
            ea.Message = message;
            ea.Row = row;
            RaiseFHMessage(ea);
        }

        public void RaiseFHMessageWarning(string message, Field currentfield)
        {
            RaiseFHMessageWarning(-1, message, currentfield);
        }

        public void RaiseFHMessageWarning(int row, string message, Field currentfield)
        {
            FHMessageEventArgs ea = new FHMessageEventArgs();
            ea.MessageType = FHMessageType.Warning;
            ea.Field = currentfield;
            ea.Message = message;
            ea.Row = row;
            RaiseFHMessage(ea);
        }

        public void RaiseFHMessageError(string message, bool throwexception = false)
        {
            // Row -1 lets RaiseFHMessage choose the row. The flag decides whether the call throws
            // after reporting.
            RaiseFHMessageError(-1, message, throwexception);
        }

        public void RaiseFHMessageError(int row, string message, bool throwexception = false)
        {
            FHMessageEventArgs ea = new FHMessageEventArgs();
            ea.MessageType = FHMessageType.Error;
            ea.Message = message;
            ea.Row = row;
            // The message is reported first and thrown afterwards. The throw still happens when no
            // handler is attached or the message is dropped as a duplicate, because RaiseFHMessage
            // returning early does not skip it.
            RaiseFHMessage(ea);
            if (throwexception)
            {
                throw new Exception(message);
            }
        }

        public void RaiseFHMessageError(string message, Field currentfield, bool throwexception = false)
        {
            // Same as the row-less error overload, but the field is carried along, so the source
            // description names the field.
            RaiseFHMessageError(-1, message, currentfield, throwexception);
        }

        public void RaiseFHMessageError(int row, string message, Field currentfield, bool throwexception = false)
        {
            FHMessageEventArgs ea = new FHMessageEventArgs();
            ea.MessageType = FHMessageType.Error;
            ea.Field = currentfield;
            ea.Message = message;
            ea.Row = row;
            // The reporting order matches the row-only overload: raise, then throw a plain
            // Exception with the same text when requested.
            RaiseFHMessage(ea);
            if (throwexception)
            {
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Central message pipeline. It filters, fills in a missing row and source, drops immediate
        /// duplicates, counts the message and finally invokes FHMessage.
        /// </summary>
        public void RaiseFHMessage(FHMessageEventArgs ea)
        {
            // Without subscribers, the method returns before counting. Warnings and Errors
            // therefore count only messages that reach a listener.
            if (FHMessage == null)
            {
                return;
            }

            // Reading Step.IgnoreWarnings needs a Definition with a Step. An ignored warning is
            // neither counted nor remembered as the last message.
            if (ea.MessageType == FHMessageType.Warning && this.Definition.Step.IgnoreWarnings)
            {
                return;
            }

            // Only negative rows are replaced. In single-record mode the row is CurrentRow + 1, so
            // CurrentRow 4 reports row 5. In mass-data mode it is AggregateRows as is.
            if (ea.Row < 0)
            {
                if (!m_MassDataMode)
                {
                    ea.Row = CurrentRow + 1;
                }
                else
                {
                    ea.Row = AggregateRows;
                }
            }

            if (ea.Field == null)
            {
                // Adapter-level messages are tagged "A:" followed by the display name.
                ea.SourceDescription = "A:" + DisplayName;
            }
            else
            {
                ea.SourceDescription = "F:" + ea.Field.Name;
                // Field messages are tagged "F:" with the field name. The adapter is appended only
                // when the definition has more than one adapter. Example: field "Id" on adapter
                // "Src" in a two-adapter definition gives "F:Id, A:Src".
                if (this.Definition.Adapters.Count > 1)
                {
                    ea.SourceDescription = ea.SourceDescription + ", A:" + DisplayName;
                }
            }

            ea.OrginalSender = this;
            // Source carries the definition type name, such as "Read" for DefinitionType.Read.
            ea.Source = this.Definition.DefinitionType.ToString();

            // suppress the same message raised twice in a row
            if (m_LastMessage != null && m_LastMessage.Row == ea.Row && m_LastMessage.SourceDescription == ea.SourceDescription && m_LastMessage.Message == ea.Message)
            {
                // The comparison ignores the message type. An error whose row, source and text
                // equal the preceding warning's is dropped as well.
                return;
            }

            // Only Warning and Error are counted. Info messages, such as those from
            // WriteToLogfile, reach the listener uncounted.
            if (ea.MessageType == FHMessageType.Warning)
            {
                m_Warnings++;
            }
            else if (ea.MessageType == FHMessageType.Error)
            {
                m_Errors++;
            }

            // The message is stored before listeners run, so a handler that raises the same
            // message again from inside the event gets it dropped.
            m_LastMessage = ea;
            FHMessage(this, ea);
        }
        #endregion

        /// <summary>
        /// Created lazily by CreatedFiles. InitWork sets it to null, so each run starts with a
        /// fresh empty list.
        /// </summary>
        protected List<string> m_CreatedFiles;
        /// <summary>
        /// These capability flags default to false. Derived adapters switch them on; only
        /// AllowSubStructures is persisted by SaveXML and LoadXML.
        /// </summary>
        protected bool m_AllowSubStructures;
        protected bool m_AllowMoveFieldsOnRead;
        protected bool m_AllowMultiFieldNames;

        /// <summary>
        /// AllowFieldNameChanges, AllowDeleteFields and AllowNewFields default to true, unlike the
        /// other capability flags.
        /// </summary>
        protected bool m_AllowFieldNameChanges = true;

        /// <summary>
        /// Files created by the adapter
        /// </summary>
        [Browsable(false)]
        public List<string> CreatedFiles
        {
            get
            {
                // The list is created on first access, so callers never receive null.
                if (m_CreatedFiles == null)
                {
                    m_CreatedFiles = new List<string>();
                }

                return m_CreatedFiles;
            }
        }

        // all adapters with substruct functionality must implement this
        [Browsable(false)]
        public bool AllowSubStructures
        {
            get
            {
                return m_AllowSubStructures;
            }
            set
            {
                m_AllowSubStructures = value;
            }
        }

        [Browsable (false)]
        public bool AllowMoveFieldsOnRead
        {
            get
            {
                return m_AllowMoveFieldsOnRead;
            }
            set
            {
                m_AllowMoveFieldsOnRead = value;
            }
        }

        [Browsable(false)]
        public bool AllowFieldNameChanges
        {
            get
            {
                return m_AllowFieldNameChanges;
            }
            set
            {
                m_AllowFieldNameChanges = value;
            }
        }

        protected bool m_AllowDeleteFields = true;
        [Browsable(false)]
        public bool AllowDeleteFields
        {
            get
            {
                return m_AllowDeleteFields;
            }
            set
            {
                m_AllowDeleteFields = value;
            }
        }

        [Browsable(false)]
        public bool AllowMultiFieldNames
        {
            get
            {
                return m_AllowMultiFieldNames;
            }
            set
            {
                m_AllowMultiFieldNames = value;
            }
        }

        protected bool m_AllowNewFields = true;
        [Browsable(false)]
        public bool AllowNewFields
        {
            get
            {
                return m_AllowNewFields;
            }
            set
            {
                m_AllowNewFields = value;
            }			
        }

        /// <summary>
        /// Backs AllowAutoAddedFields. It defaults to false and is not persisted here.
        /// </summary>
        bool m_AllowAutoAdd;
        [Browsable(false)]
        public bool AllowAutoAddedFields
        {
            get { return m_AllowAutoAdd; }
            set { m_AllowAutoAdd = value; }
        }

        protected string m_Description = string.Empty;

        /// <summary>
        /// Static and true by default, so it holds for every adapter. While it is set,
        /// WriteToLogfile tags each log line " !TestMode!" whatever the instance Test flag says.
        /// </summary>
        private static bool m_OnlyTest = true;
        [Browsable(false)]
        public static bool OnlyTest
        {
            get { return BaseAdapter.m_OnlyTest; }
            set { BaseAdapter.m_OnlyTest = value; }
        }

        /// <summary>
        /// Static, true by default, with an internal setter. ReadRecord and WriteRecord set it to
        /// true again. It decides which counter RaiseFHMessage uses for messages without a row.
        /// </summary>
        static bool m_MassDataMode = true ;
        [Browsable(false)]
        public static bool MassDataMode
        {
            get { return m_MassDataMode; }
            internal set { m_MassDataMode = value; }
        }

        /// <summary>
        /// Static display flag shared by all adapters. It defaults to false.
        /// </summary>
        static bool m_ShowResult = false;
        [Browsable(false)]
        public static bool ShowResult
        {
            get { return m_ShowResult; }
            set { m_ShowResult = value; }
        }

        [Browsable(false)]
        public string Description
		{
			// Read-only. Derived adapters fill m_Description, and GetAdapterList shows it for
			// adapters loaded from DLLs.
			get { return this.m_Description; }
		}

        protected string m_Notes = string.Empty;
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

        /// <summary>
        /// Set once in the constructor and never changed. DisplayName falls back to it.
        /// </summary>
        string m_ShortName = string.Empty;
        [DisplayName("Name"),Category("Common"),Description("The Name of the Adapter"),ReadOnly(true)]
        public string ShortName
        {
            get { return m_ShortName; }
        }

        protected AfterRowProceededEventArgs m_EventArgs;
        protected AfterRowProceededEventArgs EventArgs
        {
            get
            {
                // Created on first use with Adapter set to this instance, then reused for every
                // row until InitWork sets it to null.
                if (m_EventArgs == null)
                {
                    m_EventArgs = new AfterRowProceededEventArgs();
                    m_EventArgs.Adapter = this;
                }
                return m_EventArgs; 
            }
        }

        /// <summary>
        /// Row count kept by derived adapters. WriteToLogfile prints it as m_Rows + 1.
        /// </summary>
        protected int m_Rows = 0;
        [Browsable(false)]
        public int Rows
        {
            get { return m_Rows; }
        }

        /// <summary>
        /// RaiseFHMessage uses CurrentRow + 1 as the row of row-less messages in single-record
        /// mode.
        /// </summary>
        protected int m_CurrentRow = 0;
        [Browsable(false)]
        public int CurrentRow
        {
            get { return m_CurrentRow; }
        }

        /// <summary>
        /// Starts at -1 before the first InitWork, which sets it to 0. Row-less messages in
        /// mass-data mode report it directly, while log messages report it plus one.
        /// </summary>
        protected int m_AggregateRows = -1;
        [Browsable(false)]
        public int AggregateRows
        {
            get { return m_AggregateRows; }
            protected set { m_AggregateRows = value; }
        }

        /// <summary>
        /// Increased only in RaiseFHMessage and reset by InitWork.
        /// </summary>
        int m_Warnings = 0;
        [Browsable(false)]
        public int Warnings
        {
            get { return m_Warnings; }
        }

        
        /// <summary>
        /// Allows Adapters to cancel the workflow
        /// </summary>
        protected bool Cancel
        {
            get { return this.m_bCancel; }
        }

        /// <summary>
        /// Set by an AfterRowProcceeded handler or by CleanUp(bool, bool), and cleared by InitWork.
        /// </summary>
        protected bool m_bCancel = false;

        /// <summary>
        /// Per-instance test flag, cleared by InitWork. It is combined with the static OnlyTest
        /// when tagging log lines.
        /// </summary>
        protected bool m_bTest = false;
        protected bool Test
        {
            get { return m_bTest; }
            set { m_bTest = value; }
        }

        int m_Errors = 0;
        [Browsable(false)]
        public int Errors
        {
            get { return this.m_Errors; }
        }

        [Description("The chosen locale"), Category("Common")]
        public string Culture
        {
            get
            {
                // Reading the culture goes through the DataTypeFormat getter, so it creates the
                // format object if none exists yet.
                return this.DataTypeFormat.CultureInfo.Name;
            }
        }
        #endregion

        #region Shared Properties
        /// <summary>
        /// Automatically removes blanks from beginning and the end of content
        /// Will be evaluated before we test if it is a number or datetime or string
        /// </summary>
        [Category("Common"),Description("Automatically remove blanks from the beginning and the end of content."), DefaultValue(false)]
        public bool AutoTrimFields
        {
            get { return m_AutoTrimFields; }
            set { m_AutoTrimFields = value; }
        }
        /// <summary>
        /// Public field behind AutoTrimFields. SaveXML and LoadXML persist it under
        /// "AutoTrimFields".
        /// </summary>
        public bool m_AutoTrimFields;

        /// <summary>
        /// Possibility to overwrite the adapter´s FileName. Not implemented in all adapters!
        /// </summary>
        [Browsable(false)]
        public virtual string Filename
        {
            get
            {
                // The base rejects both get and set. Only adapters that override Filename support
                // it.
                throw new Exception("The adapter doesn´t support override filenames!");
                    
            }
            set
            {
                throw new Exception("The adapter doesn´t support override filenames!");
            }
        }

        protected DataTypeFormat m_DataTypeFormat;

        [Browsable(false)]
        public DataTypeFormat DataTypeFormat
        {
            get 
            {
                // The format object is created lazily. On every read, the adapter's XML document
                // is attached if the format has none, which also covers a format assigned through
                // the setter.
                if (m_DataTypeFormat == null)
                {
                    m_DataTypeFormat = new DataTypeFormat();
                }
                if (m_DataTypeFormat.XML == null)
                {
                    m_DataTypeFormat.XML = this.XML;
                } 
                return m_DataTypeFormat; 
            }
            set { m_DataTypeFormat = value; }
        }

        /// <summary>
        /// Both values are set by derived adapters. GetAdapterList reads HandleDirection to decide
        /// whether a DLL adapter is offered for reading, for writing or for both.
        /// </summary>
        protected AdapterWork m_HandleWork = AdapterWork.None;
        [Browsable(false)]
        public AdapterWork HandleWork
        {
            get { return m_HandleWork; }
        }

        protected AdapterDirection m_HandleDirection = AdapterDirection.Both;

        [Browsable(false)]
        public AdapterDirection HandleDirection
        {
            get { return m_HandleDirection; }
        }
        #endregion

        [Browsable(false)]
        public override string Name
        {
            get
            {
                return this.m_Name;
            }
        }

        string m_DisplayName = string.Empty;
        [Category("Common"), Description("The displayed Name of the Adapter")]
        public string DisplayName
        {
            get
            {
                // A null or empty display name falls back to ShortName and caches it, so assigning
                // an empty string restores ShortName on the next read. SaveXML omits DisplayName
                // when it equals ShortName.
                if (m_DisplayName == null || m_DisplayName.Length == 0)
                    m_DisplayName = ShortName;

                return m_DisplayName;
            }
            set { m_DisplayName = value; }
        }

        Definition m_Definition;
        [Browsable(false)]
        public Definition Definition
        {
            get { return m_Definition; }
            set { m_Definition = value; }
        }

        [Browsable(false)]
        public Flow Flow
        {
            get
            {
                // Returns null instead of throwing when the adapter is not attached to a
                // Definition.
                if (this.Definition == null)
                {
                    return null;
                }
                return this.Definition.Flow;
            }
        }
        /// <summary>
        /// Starts as the code page of Encoding.Default. LoadXML uses the same value when the XML
        /// has no "codepage" element.
        /// </summary>
        int intCodePage = Encoding.Default.CodePage;

        [Category("Common"), Description("Codepage of the Adapter")]
        public int CodePage
        {
            get
            {
                return this.intCodePage;
            }
            set
            {
                try
                {
                    // Encoding.GetEncoding is called only to validate. An unsupported code page
                    // throws before the assignment, so the previous value stays. The error is
                    // traced and then rethrown to the caller.
                    System.Text.Encoding enc = Encoding.GetEncoding(value);
                    intCodePage = value;
                }
                catch (Exception ex)
                {
                    FHTrace.Write(ex);
                    throw ex;
                }
            }
        }

        Fields m_Fields;
        [Browsable(false)]
        public Fields Fields
        {
            get
            {
                // Lazily created. Adapter and XML are re-bound on every access, so the collection
                // follows this adapter even after the XML document was replaced.
                if (m_Fields == null)
                {
                    m_Fields = new Fields();
                }
                if (m_Fields.Adapter != this)
                {
                    m_Fields.Adapter = this;
                }

                if (m_Fields.XML != this.XML)
                {
                    m_Fields.XML = this.XML;
                }

                return m_Fields;
            }

            set
            {
                // Binds the collection and each top-level field to this adapter and its XML
                // document. Subfields are not visited here.
                m_Fields = value;
                m_Fields.Adapter = this;
                m_Fields.XML = this.XML;

                foreach (Field field in m_Fields)
                {
                    field.Adapter = this;
                    field.XML = this.XML;
                }                
            }
        }

        [Browsable(false)]
        public int RowValuesCount
        {
            get
            {
                // Counts the rows of the first field that has any values, searching subfields too.
                // See GetRowValuesCount.
                return GetRowValuesCount(this.Fields);                
            }
        }

        /// <summary>
        /// Holds the tree node the adapter is shown under. This class only stores it.
        /// </summary>
        TreeNode treeNode = null;
        [Browsable(false)]
        public TreeNode TreeNode
        {
            get { return this.treeNode; }
            set { this.treeNode = value; }
        }

        string m_LogFile = string.Empty;
        [Browsable(false)]
        public string LogFile
        {
            get { return m_LogFile; } 
            set { m_LogFile = value; }
        }

        List<object> m_Lastrowvalues;
        [Browsable(false)]
        public List<object> LastRowValues
        {
            get
            {
                // Created on first access. InitWork clears and discards it, so each run starts
                // empty.
                if (m_Lastrowvalues == null)
                {
                    m_Lastrowvalues = new List<object>();
                }

                return m_Lastrowvalues;
            }
        }


        #region new log feature
        string stdlistseperator = null;
        private string StdListSeperator
        {
            get
            {
                // Read once per instance from the user's Windows regional setting "sList" under
                // Control Panel\International, defaulting to ",". It is used only between the
                // header columns of file log lines.
                if (stdlistseperator == null)
                {
                    FHRegistry reg = new FHRegistry();
                    reg.RegKey = @"Control Panel\International\";
                    stdlistseperator = reg.GetUserValue("sList", ",").ToString();
                }
                return stdlistseperator;
            }
        }

        //Extended Log
        /// <summary>
        /// Determines if this adapter should write a logfile
        /// </summary>
        bool m_WriteLog = false;
        [Browsable(false)]
        public bool WriteLog
        {
            get { return m_WriteLog; }
            set { m_WriteLog = value; }
        }

        /// <summary>
        /// The "#" default is restored on read whenever the value is null or empty. It separates
        /// field values inside "Fields(...)" in every log line.
        /// </summary>
        string m_FieldDelimiter = "#";
        /// <summary>
        /// Sets the delimiters used for different fields in log entries
        /// </summary>
        [Browsable(false)]
        public string LogFieldDelimiter
        {
            get
            {
                if(m_FieldDelimiter == null || m_FieldDelimiter.Length == 0)
                    m_FieldDelimiter = "#";
                return m_FieldDelimiter; 
            }
            set{ m_FieldDelimiter = value; }
        }

        /// <summary>
        /// Empty by default, so logged values are unquoted. When set, it wraps every header column
        /// and every field value.
        /// </summary>
        string m_FieldQuoteSign = string.Empty;
        /// <summary>
        /// Sets the quote signes used for different fields in log entries
        /// </summary>
        [Browsable(false)]
        public string LogFieldQuoteSign
        {
            get { return m_FieldQuoteSign; }
            set { m_FieldQuoteSign = value; }
        }

        /// <summary>
        /// True by default. When false, CleanUp(true) deletes an existing log file at the start of
        /// a step.
        /// </summary>
        bool m_AppendToLog = true;
        [Browsable(false)]
        public bool AppendToLog
        {
            get { return m_AppendToLog; }
            set { m_AppendToLog = value; }
        }

        #endregion
        #region Initialization methodes

        public abstract void InitDefaultParameters();

        /// <summary>
        /// Makes it possible for the Adapter to give the path and name of the current file to be processed (returned if no filename in control)
        /// </summary>
        /// <returns></returns>
        public virtual string CurrentProcessingFilename()
        {
            // Base answer for adapters without a file: a text naming the display name instead of a
            // path.
            return string.Format("no file for Adapter [{0}]",DisplayName);
        }

        public virtual void ShowResults(bool bNoRun, string step="")
        {
            // The base shows a localized error box built from RM key "BaseAdapter_1000" and the
            // adapter Name. Adapters that can show results override it.
            MessageBox.Show(String.Format(RM.GetString("BaseAdapter_1000"),Name),Config.AppName, MessageBoxButtons.OK,MessageBoxIcon.Error);
        }

        /// <summary>
        /// Gives the Adapter the chance to initialize the definition
        /// </summary>
        public virtual void InitDefinition()
        {}

        /// <summary>
        /// Deletes the log file only when the call is initializing, logging is on and appending is
        /// off. In every other case the file is left alone.
        /// </summary>
        public virtual void CleanUp(bool bInit)
        {
            // delete logfile?
            if (bInit && WriteLog && AppendToLog == false)
            {
                if(File.Exists(this.LogFile))
                    File.Delete(this.LogFile);
            }
        }

        public virtual void CleanUp(bool bInit, bool bCancel)
        {
            // The cancel flag is stored before delegating, so an override of CleanUp(bool) can
            // read it through Cancel.
            m_bCancel = bCancel;
            CleanUp(bInit);
        }
        #endregion

        public virtual string FormatField(RowValue rv, bool bRaiseNullWarning)
        {
            // A null from GetString becomes an empty string. Any other value is converted with
            // ToString.
            object val = rv.GetString();
            if (val == null)
            {
                return string.Empty;
            }
            else
            {
                return val.ToString();
            }
        }

        /// <summary>
        /// Lookup is a method to simply connect a field of the step write to a table.
        /// </summary>
        /// <param name="table">The table to lookup the information</param>
        /// <param name="fieldname">The name of the field with the search criteria in it</param>
        /// <param name="where">A Where clause to specify the lookup</param>
        /// <param name="orderby">order by clause to handle different result sets</param>
        /// <returns>The result of the lookup or DBNull.value</returns>
        public virtual object Lookup(string table, string fieldname, string where, string orderby)
        {
            // Adapters without lookup support throw a localized exception from RM key
            // "BaseAdapter_1001" with their Name.
            throw new Exception(RM.GetString("BaseAdapter_1001", Name));
        }

        /// <summary>
        /// This method executes a SQL "command" without returning a resultset
        /// </summary>
        /// <param name="sql"></param>
        public virtual void Execute(string sql)
        {
            // Forwards with withreturn false. An adapter that overrides only the two-argument
            // Execute therefore handles both calls.
            Execute(sql, false);
        }

        /// <summary>
        /// This method executes a SQL "command" with the possibility to return a resultset
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="withreturn"></param>
        /// <returns></returns>
        public virtual object Execute(string sql, bool withreturn)
        {
            // The base throws a localized exception from RM key "BaseAdapter_1002". Only adapters
            // that run SQL override this.
            throw new Exception(RM.GetString("BaseAdapter_1002", Name));
        }
        /// <summary>
        /// This method is called by the replace process after a row is read by each adapter to 
        /// allow the adapters to replace parameters in their parameter fields after the current row 
        /// could be handled or changed
        /// </summary>
        public virtual void ReplaceParameterNextRow()
        {

        }

        public bool IsReadMode()
        {
            // Returns false when no Definition is set. Both IsReadMode and IsWriteMode return
            // false if the definition type is neither Read nor Write.
            if (this.Definition != null)
            {
                if (this.Definition.DefinitionType != DefinitionType.Read)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        public bool IsWriteMode()
        {
            if (this.Definition == null)
            {
                return false;
            }
            if (this.Definition.DefinitionType == DefinitionType.Write)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Needs a Definition. Every type other than Read goes to Write, and both are called with
        /// bInit true.
        /// </summary>
        public int DoWork(int MaxRows)
        {
            int rows = 0;
            if (this.Definition.DefinitionType == DefinitionType.Read)
            {
                rows = Read(MaxRows, true);
            }
            else
            {
                rows = Write(MaxRows, true);
            }
            return rows;
        }

        protected abstract int Read(int MaxRows, bool bInit);
        protected abstract int Write(int MaxRows, bool bInit);
        
        public bool ReadRecord(bool bInit)
        {
            // Sets the shared mass-data flag, reads at most one row, and reports success only when
            // exactly one row was read.
            BaseAdapter.m_MassDataMode = true;
            int rows = Read(1, bInit);
            if(rows != 1)
                return false;
            return true;
        }

        public bool WriteRecord(bool bInit)
        {
            // Mirrors ReadRecord: sets the shared flag, writes one row, and returns true only for
            // exactly one row written.
            BaseAdapter.m_MassDataMode = true;
            int rows = Write(1, bInit);
            if(rows != 1)
                return false;
            return true;
        }

        #region Adapter Factory
        /// <summary>
        /// Clones through serialization. SaveXML appends an "Adapter" child under a scratch node,
        /// the factory rebuilds a new instance bound to the same Definition, and the saved id gives
        /// the clone the same ID.
        /// </summary>
        public BaseAdapter Copy()
        {
            XmlNode node = CreateNode("CopyAdapter");
            SaveXML(node);
            // SaveXML names its node "Adapter", so this selection finds the node it just wrote.
            node = node.SelectSingleNode("Adapter");

            return BaseAdapter.CreateAdapterFromXmlNode(node, this.Definition);
        }

        /// <summary>
        /// Serializes the adapter to an XML string. When no document is attached, a temporary one
        /// is set so CreateNode has an owner, and it is removed again before returning.
        /// </summary>
        public string GetAdapterNodeText()
        {
            XmlDocument xmldoc = this.XML;
            bool bCreateDocument = false;
            if (this.XML == null)
            {
                bCreateDocument = true;
                this.XML = new XmlDocument();    
            }
            XmlNode node = CreateNode("CopyAdapters");
            SaveXML(node);

            if (bCreateDocument)
            {
                this.XML = xmldoc;
            }

            // Returns the whole "CopyAdapters" wrapper, with the adapter node inside it.
            return node.OuterXml;
        }

        /// <summary>
        /// Helper method for replacing systemvariables and runtimevariables on demand to the adapter
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string ReplaceParameter(string value)
        {
            // When a Definition is set, its Flow must be too, because the flow parameters do the
            // replacing. Without a Definition the text comes back unchanged.
            if (this.Definition != null)
                return this.Definition.Flow.Parameters.Replace(value);
            return value;
        }

        /// <summary>
        /// Creates a default Field for the passed Adapter
        /// </summary>
        /// <returns></returns>
        public Field CreateDefaultField()
        {
            return newField(this);
        }

        Field newField(BaseAdapter adapter)
        {
            // Without a Definition the name is plain "NewColumn". With one, the count includes
            // subfields: three existing fields give "NewColumn4".
            string newColumnBasename = "NewColumn";
            if (Definition != null)
            {
                int count = this.Fields.CountIncludeSubFields + 1;
                newColumnBasename += count.ToString();
            }

            Field field = adapter.NewField();
            field.Name = newColumnBasename;

            return field;
        }

        /// <summary>
        /// Creates a Filed for the passed Adapter
        /// </summary>
        /// <returns></returns>
        public Field CreateFieldFromXmlNode(XmlNode node)
        {
            // Adapter and XML are set before LoadXML, so the field's own loading can already reach
            // its adapter and document.
            Field field = this.NewField();
            field.Adapter = this;
            field.XML = this.XML;
            field.LoadXML(node);
            return field;
        }

        protected Field m_CurrentField;
        protected Field CurrentField
        {
            get { return m_CurrentField; }
            set { m_CurrentField = value; }
        }


        #region Fields Helper
        /// <summary>
        /// Returns the fields rowcount
        /// </summary>
        /// <param name="_fields"></param>
        /// <returns></returns>
        private int GetRowValuesCount(Fields _fields)
        {
            // Walks fields in order and stops at the first nonzero count. A field with no values
            // of its own is searched recursively through its subfields. Example: a first field
            // with no values whose subfield holds 5 values gives 5. No values anywhere gives 0.
            int rowcount = 0;
            foreach (Field field in _fields)
            {
                if(field.RowValues.Count != 0)
                {
                    rowcount = field.RowValues.Count;
                }
                if(rowcount == 0 && field.Fields.Count > 0)
                {
                    rowcount = GetRowValuesCount(field.Fields);
                }
                if (rowcount != 0)
                {
                    break;
                }
            }
            return rowcount;
        }
        #endregion

        //Helper
        static public BaseAdapter CreateAdapterFromXmlNode(XmlNode node, Definition definition)
        {
            // A null node yields null. No exception is thrown.
            if (node == null)
            {
                return null;
            }

            // The name attribute is taken from the node itself or, failing that, from its
            // lowercase "adapter" child. Without either the result is null.
            XmlAttribute nodeName = node.Attributes["name"];

            if (nodeName == null)
            {
                // look for inner adapter node

                XmlNode adaptNode = node.SelectSingleNode("adapter");

                if (adaptNode != null)
                {
                    nodeName = adaptNode.Attributes["name"];
                }
                else
                {
                    return null;
                }
            }

            if (nodeName != null)
            {
                // CreateAdapterFromName can throw for unknown names. It can also return null when
                // a DLL adapter fails to load, in which case nothing is loaded.
                BaseAdapter retVal = CreateAdapterFromName(nodeName.Value);
                if (retVal != null)
                {
                    retVal.Definition = definition;
                    // The adapter adopts the node's document as its XML. LoadXML receives the
                    // original node and finds the adapter element itself.
                    retVal.XML = node.OwnerDocument;
                    retVal.LoadXML(node);                    
                }
                return retVal;
            }
            return null;
        }

        static public BaseAdapter CreateAdapterFromName(string name)
        {
            // this is really tricky, we may outsource this to seperate assemblies, so assemblies could miss in the installation!
            // so we have oden hardcoped adapters like this and some outsourced cause the adapter is under constructions time of installation!
            BaseAdapter adapter = null;
            // "(BETA)" is removed and the name trimmed, so "ExcelAdapter (BETA)" matches
            // ExcelAdapter.
            name = name.Replace("(BETA)", "").Trim();

            // Built-in adapters match either their exact full name or, ignoring case, a name
            // ending with their class name. The first match in this order wins;
            // "my.textfileadapter" gives a TextFileAdapter. DLL-based adapters below need an exact
            // full or short name.
            if ((name == "TelveRio.Core.Adapter.TextFileAdapter") || name.EndsWith("TextFileAdapter", StringComparison.OrdinalIgnoreCase))
                adapter = new TextFileAdapter();
            else if ((name == "TelveRio.Core.Adapter.TestDataAdapter") || name.EndsWith("TestDataAdapter", StringComparison.OrdinalIgnoreCase))
                adapter = new TestDataAdapter();
            else if ((name == "TelveRio.Core.Adapter.SqlServerAdapter") || name.EndsWith("SqlServerAdapter", StringComparison.OrdinalIgnoreCase))
                adapter = new SqlServerAdapter();
            else if ((name == "TelveRio.Core.Adapter.ExcelAdapter") || name.EndsWith("ExcelAdapter", StringComparison.OrdinalIgnoreCase))
                adapter = new ExcelAdapter();
            else if ((name == "TelveRio.Core.Adapter.AccessAdapter") || name.EndsWith("AccessAdapter", StringComparison.OrdinalIgnoreCase))
                adapter = new AccessAdapter();
            else if ((name == "TelveRio.Core.Adapter.DataTableAdapter") || name.EndsWith("DataTableAdapter", StringComparison.OrdinalIgnoreCase))
                adapter = new DataTableAdapter();
            else if ((name == "TelveRio.InMemory.InMemoryAdapter") || name.EndsWith("InMemoryAdapter", StringComparison.OrdinalIgnoreCase))
                adapter = new InMemoryAdapter(false);
            else if ((name == "TelveRio.Core.Adapter.OracleAdapter") || (name == "OracleAdapter") || (name == "TelveRio.Oracle.OracleAdapter"))
                adapter = GetDLLAdapter("TelveRio.Oracle.OracleAdapter", "TelveRio.Oracle.dll");
            else if ((name == "TelveRio.MySQL.MySQLAdapter") || (name == "MySQLAdapter"))
                adapter = GetDLLAdapter("TelveRio.MySQL.MySQLAdapter", "TelveRio.MySQL.dll");
            else if ((name == "TelveRio.PostgreSQL.PostgreSQLAdapter") || (name == "PostgreSQLAdapter"))
                adapter = GetDLLAdapter("TelveRio.PostgreSQL.PostgreSQLAdapter", "TelveRio.PostgreSQL.dll");
            else if ((name == "TelveRio.SQLite.SQLiteAdapter") || (name == "SQLiteAdapter"))
                adapter = GetDLLAdapter("TelveRio.SQLite.SQLiteAdapter", "TelveRio.SQLite.dll");
            else if ((name == "TelveRio.XML.XMLAdapter") || (name == "XMLAdapter"))
                adapter = GetDLLAdapter("TelveRio.XML.XMLAdapter", "TelveRio.XML.dll");
            else if ((name == "TelveRio.JSON.JSONAdapter") || (name == "JSONAdapter"))
                adapter = GetDLLAdapter("TelveRio.JSON.JSONAdapter", "TelveRio.JSON.dll");
            else if ((name == "TelveRio.REST.RESTAdapter") || (name == "RESTAdapter"))
            {
                // The REST adapter is loaded only when Config.IsFramework48Installed returns true.
                // Otherwise a localized exception from RM key "BaseAdapter_1008" names the
                // adapter.
                if (Config.IsFramework48Installed())
                {
                    adapter = GetDLLAdapter("TelveRio.REST.RESTAdapter", "TelveRio.REST.dll");
                }
                else
                {
                    string msg = string.Format(RM.GetString("BaseAdapter_1008"), name);
                    throw new Exception(msg);
                }
                 
            }
            else if ((name == typeof(ODBCAdapter).ToString()) || (name == "ODBCAdapter"))
                adapter = new ODBCAdapter();
            else if ((name == typeof(OleDBAdapter).ToString()) || (name == "OleDBAdapter"))
                adapter = new OleDBAdapter();
            else if (name.EndsWith("Adapter", StringComparison.OrdinalIgnoreCase))
            {
                // Fallback for any other name ending in "Adapter": the last dotted segment, cut
                // before its first "Adapter", selects a DLL named "TelveRio.Adapter.<part>.dll".
                string str = string.Empty;

                int p = name.LastIndexOf(".");
                if (p >= 0)
                {
                    str = name.Substring(p + 1);
                }
                else
                {
                    str = name ;
                }

                // The match ignores case. Example: "Some.CsvAdapter" gives segment "CsvAdapter",
                // then "Csv", then "TelveRio.Adapter.Csv.dll".
                p = str.IndexOf("Adapter", System.StringComparison.OrdinalIgnoreCase);
                str = str.Substring(0, p);

                //load dynamic DLLs for adapters
                adapter = BaseAdapter.FHDLLAdapter("TelveRio.Adapter." + str + ".dll");
            }
            else
                throw new Exception(string.Format(RM.GetString("BaseAdapter_1003"), name)); 

            // Null when a DLL adapter could not be loaded. The error has already been shown or
            // printed by GetDLLAdapter.
            return adapter;
        }

        static BaseAdapter FHDLLAdapter(string fileName)
        {
            // 17 is the length of "TelveRio.Adapter.". Example: for
            // "C:\dir\TelveRio.Adapter.Csv.dll" the text between the prefix and the next dot is
            // "Csv".
            int index = fileName.IndexOf("TelveRio.Adapter.", StringComparison.CurrentCultureIgnoreCase);
            if (index >= 0)
            {                
                int p = fileName.IndexOf('.', index + 17);
                if (p < 0)
                {
                    return null;
                }
                string adap = fileName.Substring(index + 17, p - index - 17);
                // Class names follow the pattern "TelveRio.Adapter.<X>.<X>Adapter". The full
                // fileName is passed on, and Path.Combine returns a rooted second path unchanged,
                // so paths from Directory.GetFiles load as given.
                return GetDLLAdapter("TelveRio.Adapter." + adap + "." + adap + "Adapter", fileName);
            }
            return null;
        }

        public static string GetAdapterDirectory()
        {
            // Adapter DLLs are searched next to the assembly that contains BaseAdapter.
            return Path.GetDirectoryName(Assembly.GetAssembly(typeof(BaseAdapter)).Location);
        }


        /// <summary>
        /// Loads an adapter class from a DLL after a version check and returns null on any failure.
        /// Errors go to a message box, or to the console in batch mode.
        /// </summary>
        static BaseAdapter GetDLLAdapter(string proxyClass, string dllMask)
        {
            object ob = null;

            string errormsg = string.Empty;
            // Load failures, a missing type (Assembly.GetType returns null, so InvokeMember then
            // fails) and constructor exceptions all land in the catch below.
            try
            {
                // try to load the DLL in the directory of the base adapter (core dll)
                Assembly dll = Assembly.LoadFrom(Path.Combine(BaseAdapter.GetAdapterDirectory(), dllMask)); 
                Version dllVersion = dll.GetName().Version;

                // check load assembly version to make sure that the core dll and the adapter dll are making pairs
                string[] version = "4.3.8".Split('.');
                // Only major and minor of "4.3.8" are checked, 4 and 3. The third part is ignored.
                int major = Convert.ToInt32(version[0]);
                int minor = Convert.ToInt32(version[1]);

                // A DLL at version 4.5 is accepted. A DLL at 4.2 fails the minor check with RM key
                // "BaseAdapter_1005", and one at 5.x fails the major check with
                // "BaseAdapter_1004".
                if (major != dllVersion.Major)
                {
                    errormsg = string.Format(RM.GetString("BaseAdapter_1004"), proxyClass, dllVersion.Major, major);
                }
                else if (minor <= dllVersion.Minor)
                {
                    // InvokeMember with CreateInstance calls the type's parameterless constructor,
                    // including a non-public one.
                    ob = dll.GetType(proxyClass).InvokeMember(
                        proxyClass, 
                            BindingFlags.DeclaredOnly |
                            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | 
                            BindingFlags.CreateInstance, null, null, null); 
                }
                else
                {
                    errormsg = string.Format(RM.GetString("BaseAdapter_1005"), proxyClass, major, minor);
                }
            }
            catch (Exception e)
            {
                // The exception is traced, and the message names only the class part after the
                // last dot.
                FHTrace.Write(e);
                string strproxy = string.Empty;
                int p = proxyClass.LastIndexOf(".");
                if (p > 0)
                {
                    strproxy = proxyClass.Substring(p + 1);
                }
                else
                {
                    strproxy = proxyClass;
                }
                errormsg = string.Format(RM.GetString("BaseAdapter_1003"), strproxy);
                // In batch mode the full exception text is appended, since it goes to the console
                // instead of a dialog.
                if (Config.BatchCall)
                    errormsg += Environment.NewLine + e.ToString();
            }
            if (errormsg.Length > 0)
            {
                if (!Config.BatchCall)
                {
                    MessageBox.Show(errormsg, Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    Console.WriteLine("\n!!! Error !!! " + errormsg);
                }
            }
            // Null whenever errormsg was set, because ob is assigned only on the successful path.
            return (BaseAdapter)ob;
        }

        /// <summary>
        /// Fills two parallel lists, names and descriptions, in the same order. The fixed core list
        /// comes first, then every adapter DLL found on disk whose direction fits.
        /// </summary>
        static void GetAdapterList(bool read, List<string> adapterName, List<string> adapterDesc)
        {
            //Setting from basic core Adapters
            
            adapterName.Add("TextFileAdapter");     adapterDesc.Add(RM.GetString("TextFileAdapter_1000"));
            adapterName.Add("ExcelAdapter");        adapterDesc.Add(RM.GetString("ExcelAdapter_1000"));
            adapterName.Add("AccessAdapter");       adapterDesc.Add(RM.GetString("AccessAdapter_1000"));
            adapterName.Add("SqlServerAdapter");    adapterDesc.Add(RM.GetString("SqlServerAdapter_1000"));
            adapterName.Add("OracleAdapter");       adapterDesc.Add(RM.GetString("OracleAdapter_1000"));
            adapterName.Add("MySQLAdapter");        adapterDesc.Add(RM.GetString("MySQLAdapter_1000"));
            adapterName.Add("PostgreSQLAdapter");   adapterDesc.Add(RM.GetString("PostgreSQLAdapter_1000"));
            adapterName.Add("SQLiteAdapter");       adapterDesc.Add(RM.GetString("SQLiteAdapter_1000"));
            adapterName.Add("ODBCAdapter");         adapterDesc.Add(RM.GetString("ODBCAdapter_1000"));
            adapterName.Add("OleDBAdapter");        adapterDesc.Add(RM.GetString("OleDBAdapter_1000"));
            adapterName.Add("InMemoryAdapter");     adapterDesc.Add(RM.GetString("InMemoryAdapter_1000"));
            adapterName.Add("DataTableAdapter");    adapterDesc.Add(RM.GetString("DataTableAdapter_1000"));
            adapterName.Add("XMLAdapter");          adapterDesc.Add(RM.GetString("XMLAdapter_1000"));
            adapterName.Add("JSONAdapter");         adapterDesc.Add(RM.GetString("JSONAdapter_1000"));
            adapterName.Add("RESTAdapter");         adapterDesc.Add(RM.GetString("RESTAdapter_1000"));
             

            if (read)
            {
                // The test-data adapter is offered for reading only.
                adapterName.Add("TestDataAdapter"); adapterDesc.Add(RM.GetString("TestDataAdapter_1000"));
            }

            //Load dynamic DLLs for the Adapters
            try
            {
                string dir = GetAdapterDirectory();
                // Each matching DLL is instantiated only to read its ShortName, Description and
                // HandleDirection. A failing DLL can show its error dialog during listing.
                string[] files = Directory.GetFiles(dir, "TelveRio.Adapter.*.dll");

                foreach (string file in files)
                {
                     try
                     {
                         //open Assembly and load correct module
                         BaseAdapter ba = BaseAdapter.FHDLLAdapter(file);
                         if (ba != null)
                         {
                             // Read lists take Read and Both adapters; write lists take Write and
                             // Both. An adapter whose direction is None is never listed.
                             if ((read && ba.HandleDirection == AdapterDirection.Read) ||
                                 (!read && ba.HandleDirection == AdapterDirection.Write) ||
                                 (ba.HandleDirection == AdapterDirection.Both))
                             {
                                 adapterName.Add(ba.ShortName);
                                 adapterDesc.Add(ba.Description);
                             }
                         }
                     }
                     catch (Exception ex)
                     {
                        // A failure in one DLL is traced and skipped, so the remaining files are
                        // still listed.
                        FHTrace.Write(ex);
                     }
                }
            }
            catch (Exception ex)
            {
                FHTrace.Write(ex);
            }
        }

        public static void GetAdapterListWrite(List<string> adapterName, List<string> adapterDesc)
        {
            GetAdapterList(false, adapterName, adapterDesc);
        }

        public static void GetAdapterListRead(List<string> adapterName, List<string> adapterDesc)
        {
            GetAdapterList(true, adapterName, adapterDesc);            
        }
        #endregion

        #region Logging

        /// <summary>
        /// Entrance for writing log entry
        /// </summary>
        /// <remarks>
        /// Will write in different places
        /// <ul>
        /// <li>compounds the log output and puts it out via the RaiseFHMessage function (will go to the mainform)</li>
        /// <li>Writes into a logfile (if sufficient parameters were given for this)</li>
        /// </ul>
        /// </remarks>
        /// <param name="row"></param>
        protected void WriteToLogfile(int row)
        {
            // An empty prefix adds nothing to the log line.
            WriteToLogfile(row,"");
        }

        protected virtual string GetLogOutputForField(Field field, int row, string prefix)
        {
            string strField = string.Empty;

            // Returns "[-NULL-]" when the row index is beyond the field's values, or when the
            // value is null or DBNull. Otherwise it returns the value's text. The prefix is unused
            // in the base but passed to overrides.
            if (field.RowValues.Count > row)
            {
                object val = field.RowValues[row].GetString();
                if (val != null)
                {
                    if (val != (object)System.DBNull.Value)
                        strField = val.ToString();
                    else
                        strField = "[-NULL-]";
                }
                else
                {
                    strField = "[-NULL-]";
                }
            }
            else
            {
                strField = "[-NULL-]";
            }
            return strField;
        }

        /// <summary>
        /// Entrance for writing log entry
        /// </summary>
        /// <remarks>
        /// Will write in different places
        /// <ul>
        /// <li>compounds the log output and puts it out via the RaiseFHMessage function (will go to the mainform)</li>
        /// <li>Writes into a logfile (if sufficient parameters were given for this)</li>
        /// </ul>
        /// </remarks>
        /// <param name="row"></param>
        /// <param name="prefix">A prefix that can be sent as parameter (same row could have multiple actions in different adapters)</param>
        protected void WriteToLogfile(int row, string prefix)
        {
            // Does nothing unless WriteLog is on. Checking first also skips the registry read for
            // the separator.
            if (WriteLog == false)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();

            // Only file logging gets a header of timestamp, full flow file path and "Info", joined
            // by the Windows list separator and wrapped in the quote sign. It needs
            // Definition.Flow.FileName.
            if (this.LogFile.Length != 0)
            {
                //creating the head of the logline
                sb.Append(m_FieldQuoteSign);
                sb.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                sb.Append(m_FieldQuoteSign);
                sb.Append(StdListSeperator);
                sb.Append(m_FieldQuoteSign);
                sb.Append(Path.GetFullPath(this.Definition.Flow.FileName));
                sb.Append(m_FieldQuoteSign);
                sb.Append(StdListSeperator);
                sb.Append(m_FieldQuoteSign);
                sb.Append("Info");
                sb.Append(m_FieldQuoteSign);
                sb.Append(StdListSeperator);
            }

            sb.Append(this.DisplayName);
            sb.Append(" ");
            sb.Append(this.Definition.DefinitionType.ToString());
            // The row shown is m_Rows + 1. Example line without a file: "Src Read(1) Fields(x#y)"
            // for adapter Src in a Read definition with two logged fields.
            sb.Append(string.Format("({0}) ", (m_Rows+1).ToString ("0")));

            // append prefix if given
            if (prefix.Length != 0)
            {
                sb.Append(prefix);
                sb.Append(" ");
            }

            sb.Append("Fields(");
            bool first = true; // to ignore the first delimiter
            // Only top-level fields that are both Visible and WriteToLogFile are written. The
            // delimiter goes between them, not before the first.
            foreach (Field field in this.Fields)
            {
                if (field.Visible && field.WriteToLogFile)
                {
                    if (first == false)
                    {
                        sb.Append(this.LogFieldDelimiter);
                    }
                    else
                    {
                        first = false;
                    }
                    

                    sb.Append(m_FieldQuoteSign);

                    string strField = GetLogOutputForField(field, row, prefix);
                    sb.Append(strField);
                    
                    sb.Append(m_FieldQuoteSign);
                }
            }

            sb.Append(")");
            // Either the instance flag or the static OnlyTest marks the line.
            if (this.Test || BaseAdapter.m_OnlyTest)
            {
                sb.Append(" !TestMode!");
            }

            // Without a log file the line becomes an Info message at row AggregateRows + 1. It
            // goes through RaiseFHMessage, so it is lost when no listener exists and dropped when
            // it repeats the previous message.
            if (this.LogFile.Length == 0)
            {
                // no logfile, raise message instead
                FHMessageEventArgs ea = new FHMessageEventArgs();
                ea.MessageType = FHMessageType.Info;
                ea.Row = m_AggregateRows + 1;
                ea.Message = sb.ToString();
                RaiseFHMessage(ea);
            }
            else
            {
                // write content to logfile
                sb.Append(System.Environment.NewLine);
                // The path goes through ReplaceParameter on every write. AppendAllText creates the
                // file if it is missing.
                System.IO.File.AppendAllText(ReplaceParameter(this.LogFile), sb.ToString());
            }

        }

        #endregion

        /// <summary>
        /// Set by InitWork and by FitterNotifyEndWork. Derived adapters read them through
        /// HasStartWork and HasEndWork.
        /// </summary>
        bool bHasStartWork;
        bool bHasEndWork;

        protected bool HasStartWork
        {
            get { return bHasStartWork; }
        }
        protected bool HasEndWork
        {
            get { return bHasEndWork; }
        }

        public void FitterNotifyEndWork()
        {
            // Marks the end of work. The next InitWork clears the mark again.
            this.bHasEndWork = true;
        }

        /// <summary>
        /// Initialize starts with Adapter via the Runner
        /// </summary>
        /// <remarks>
        /// Initialize all common variables that are the same for every Adapter
        /// </remarks>
        public virtual void InitWork()
        {
            // Resets every per-run counter and flag. AggregateRows becomes 0 here, not its initial
            // -1. The cached event arguments and last message are dropped, so an earlier cancel or
            // duplicate does not carry over.
            m_Rows = 0;
            m_Errors = 0;
            m_Warnings = 0;
            m_AggregateRows = 0;
            m_CurrentRow = 0;
            m_bCancel = false;
            m_bTest = false;
            m_LastMessage = null;
            m_EventArgs = null;
            this.bHasStartWork = true;
            this.bHasEndWork = false;

            if (m_Lastrowvalues != null)
            {
                m_Lastrowvalues.Clear();
                m_Lastrowvalues = null;
            }
            
            this.m_CreatedFiles = null;
        }

        /// <summary>
        /// Initialize for every read and write step which is called by the Runner
        /// </summary>
        /// <remarks>
        /// if no other adapter overrides the method, Cleanup(true) will be called 
        /// </remarks>
        public virtual void InitStep()
        {
            // The base step initialization only runs CleanUp(true), which may delete a
            // non-appending log file.
            CleanUp(true);
        }

        /// <summary>
        /// Entrance for configurating the Adapter and shows GUI
        /// </summary>
        /// <returns></returns>
        public bool ShowConfigurator()
        {
            // Takes a serialized clone before the dialog runs, so edits made inside it can be
            // undone.
            BaseAdapter clone = this.Copy();
            bool bRetVal = true;

            if (ShowConfigDialog() != DialogResult.OK)
            {
                // Any result other than OK counts as a cancel and returns false.
                bRetVal = false;

                // replace from copy if the user hanged
                for (int i = 0; i < Definition.Adapters.Count; i++)
			    {
                    if (this.ID == this.Definition.Adapters[i].ID)
                    {
                        // The clone replaces this instance in Definition.Adapters, matched by the
                        // shared ID. Callers holding this instance keep the edited, detached
                        // object.
                        this.Definition.Adapters[i] = clone; // we need a new reference here, since the user cancled, the memory location should stay the same
                        break;
                    }
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Using the GUI an Adapter can be configured for the given Step in a Flow description file
        /// </summary>
        protected abstract DialogResult ShowConfigDialog();
 
        /// <summary>
        /// Method to create fields depending on the adapter
        /// </summary>
        public abstract Field NewField();

        #region XML
        public override void LoadXML(XmlNode node)
        {
            // The node is used directly when it has a "codepage" child, which SaveXML always
            // writes. Otherwise its lowercase "adapter" child is tried, and without one nothing
            // loads.
            CurrentNode = node;
            XmlNode child = node.SelectSingleNode("codepage");
            if (child == null)
            {
                CurrentNode = node.SelectSingleNode("adapter");
            }

            if (CurrentNode == null)
            {
                return;
            }

            // A missing id attribute gives a fresh Guid, so such an adapter gets a new identity on
            // each load.
            ID = new Guid(GetNodeAttribute(CurrentNode, "id", Guid.NewGuid().ToString()));

            child = CurrentNode.SelectSingleNode("DisplayName");
            // Missing elements fall back to ShortName, the current notes, the default code page
            // and the current flags.
            DisplayName = GetNodeValue(child, ShortName);

            child = CurrentNode.SelectSingleNode("Notes");
            Notes = GetNodeValueString(child, Notes);

            child = CurrentNode.SelectSingleNode("codepage");
            // The CodePage setter throws for an unsupported value, which aborts the rest of the
            // load.
            CodePage = GetNodeValueInteger(child, Encoding.Default.CodePage);

            child = CurrentNode.SelectSingleNode("AutoTrimFields");
            AutoTrimFields = GetNodeValueBoolean(child, AutoTrimFields);

            child = CurrentNode.SelectSingleNode("AllowSubStructures");
            m_AllowSubStructures = GetNodeValueBoolean(child, AllowSubStructures);

            child = CurrentNode.SelectSingleNode("WriteLog");
            // Log settings change only when a WriteLog element exists. Otherwise the current
            // values stay, matching SaveXML, which writes the element only while logging is on.
            if (child != null)
            {
                WriteLog = GetNodeAttributeBoolean(child, "Value", WriteLog);
                LogFile = GetNodeAttributeString(child, "LogFile", LogFile);
                AppendToLog = GetNodeAttributeBoolean(child, "AppendToLog", AppendToLog);
                LogFieldDelimiter = GetNodeAttribute(child, "Delimiter", LogFieldDelimiter);
                LogFieldQuoteSign = GetNodeAttribute(child, "QuoteSign", LogFieldQuoteSign);
            }

            // Fields are bound to this adapter before they load, and the data type formats load
            // before them.
            this.Fields.Adapter = this;
            this.DataTypeFormat.LoadXML(CurrentNode);
            this.Fields.LoadXML(CurrentNode);
        }

        public override void SaveXML(XmlNode node)
        {
            // A null target node is ignored silently.
            if (node == null)
            {
                return;
            }

            string nodeName = "Adapter";
            // "4.3.8" sorts after "3.1.0", so the condition is false and the element keeps the
            // name "Adapter", which Copy selects.
            if ("4.3.8".CompareTo("3.1.0") < 0)
            {
                nodeName = nodeName.ToLower();
            }

            XmlNode adapterNode = CreateNode(nodeName);
            // Name and id are attributes. CreateAdapterFromXmlNode reads "name" to choose the
            // class, and LoadXML reads "id".
            SetNodeAttribute(adapterNode, "name", Name);
            SetNodeAttribute(adapterNode, "id", ID);
            node.AppendChild(adapterNode);

            // Formats and fields are written before the adapter's own child elements. CurrentNode
            // is updated only afterwards.
            this.DataTypeFormat.SaveXML(adapterNode);
            this.Fields.SaveXML(adapterNode);
            CurrentNode = adapterNode;

            XmlNode child;
            if (DisplayName.CompareTo(ShortName) != 0)
            {
                child = CreateNode("DisplayName", DisplayName);
                adapterNode.AppendChild(child);
            }

            if (Notes.Length != 0)
            {
                child = CreateNode("Notes", Notes);
                adapterNode.AppendChild(child);
            }

            // The code page is always written. LoadXML relies on this element to recognize an
            // adapter node.
            child = CreateNode("codepage", CodePage);
            adapterNode.AppendChild(child);

            child = CreateNode("AutoTrimFields", AutoTrimFields);
            adapterNode.AppendChild(child);

            child = CreateNode("AllowSubStructures", AllowSubStructures);
            adapterNode.AppendChild(child);

            // The element is written only while logging is on. The log file and quote sign are
            // omitted when empty, and the delimiter is always included.
            if (WriteLog)
            {
                child = CreateNode("WriteLog");
                SetNodeAttribute(child, "Value", WriteLog);
                if (LogFile != null && LogFile.Length != 0)
                {
                    SetNodeAttribute(child, "LogFile", LogFile);
                }
                SetNodeAttribute(child, "AppendToLog", AppendToLog);
                SetNodeAttribute(child, "Delimiter", LogFieldDelimiter);
                if (LogFieldQuoteSign.Length != 0)
                {
                    SetNodeAttribute(child, "QuoteSign", LogFieldQuoteSign);
                }
                adapterNode.AppendChild(child);
            }
        }
        #endregion
    }


    /// <summary>
    /// Helper class so we can use a dictionary object containing the adapters
    /// </summary>
    public class BaseAdapterCollection : System.Collections.Generic.Dictionary<Guid, BaseAdapter>
    { }
}
