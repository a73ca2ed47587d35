/*
 * Produces one string output describing the runtime environment or the flow, chosen by
 * RetrieveType. The options are a fixed version string, the process architecture, an environment
 * variable, an adapter's current file or Excel sheet, the definition's file name, or the field
 * name or data type behind a single input value. If a retrieval fails, a warning is raised and the
 * output is an empty string. RetrieveType also sets how many input fields the heater takes. Side,
 * Adapter and ExcelSheetName matter only for the adapter lookup, so SaveXML writes them only for
 * that type.
 */
using System;
using System.Text;
using TelveRio.Core.Adapter;
using System.Xml;
using System.Windows.Forms;

namespace TelveRio.Core.Heater
{
    /// <summary>
    /// Gets system specific vars
    /// </summary>
    public class HSystem : BaseControlHeater
    {
        /// <summary>
        /// What to retrieve
        /// </summary>
        public enum RetrieveTypes
        {
            /// <summary>Version of FlowBuilder</summary>
            Version, 
            /// <summary>Either "x86" or "x64"</summary>
            ProcessorArchitecture, 
            /// <summary>Environment variable</summary>
            EnvironmentVariable, 
            /// <summary>Filename of adapter</summary>
            AdapterFileNames, 
            /// <summary>The filename of the current Definition file</summary>
            DefinitionFilename,
            /// <summary>Retrieves the Fieldname from the given RowValue</summary>
            Fieldname,
            /// <summary>Retrieves the Datatype from the given RowValue</summary>
            Datatype
        };

        /// <summary>
        /// When true and the matched adapter is an ExcelAdapter, its sheet name is returned instead
        /// of the file name.
        /// </summary>
        private bool excelSheetName = false;
        private string environmentVariable = String.Empty;
        private RetrieveTypes retrieveType = RetrieveTypes.EnvironmentVariable;
        private string side = "READ";
        /// <summary>
        /// Guid.Empty until configured; it is matched against the ID of each adapter on the chosen
        /// side.
        /// </summary>
        private Guid adapter = Guid.Empty;

        /// <summary>
        /// Inits the heater
        /// </summary>
        public HSystem()
        {
            m_DisplayName = "System";
            m_Image = LoadBitmapResource("System.bmp");
            m_InValuesCount = 0;  // no input field
            m_MultiIN = false;
            m_DataTypeOUT = DataType.String;
            m_DataTypeIN = DataType.RAW;
        }

        /// <summary>
        /// Does the work.
        /// </summary>
        /// <param name="pipe">The pipe.</param>
        public override void DoWork(Pipe pipe)
        {
            // Fetched for this pipe and always assigned at the end of DoWork, even when the result
            // is empty.
            HeaterValue outValue = OutValues[pipe];

            string retString = String.Empty;

            switch (RetrieveType)
            {
                case RetrieveTypes.Version:
                    retString = "4.3.8";
                    break;
                case RetrieveTypes.ProcessorArchitecture:
                    retString = (Config.Is32Bit() ? "x86" : "x64");
                    break;
                case RetrieveTypes.EnvironmentVariable:
                    // A variable that is not set produces a warning naming it, and the output is
                    // left empty.
                    if (Environment.GetEnvironmentVariables().Contains(EnvironmentVariable))
                    {
                        retString = Environment.GetEnvironmentVariables()[EnvironmentVariable].ToString();
                    }
                    else
                    {
                        RaiseFHMessageWarning(String.Format(RM.GetString("HSystem_1001"), EnvironmentVariable));
                    }
                    break;
                case RetrieveTypes.AdapterFileNames:
                    {
                        bool foundAdapter = false;
                        Definition definition = null;

                        // The Side setter has already normalised the value, so anything other than
                        // "READ" here is "WRITE".
                        if (Side == "READ")
                        {
                            definition = FlowObject.DefinitionRead;
                        }
                        else
                        {
                            definition = FlowObject.DefinitionWrite;
                        }

                        foreach (BaseAdapter adapter in definition.Adapters)
                        {
                            if (adapter.ID == this.Adapter)
                            {
                                foundAdapter = true;
                                // The break inside the Excel branch leaves the foreach. A
                                // non-Excel adapter with ExcelSheetName set falls through and
                                // returns its current file name.
                                if (ExcelSheetName)
                                {
                                    if (adapter is ExcelAdapter)
                                    {
                                        retString = (adapter as ExcelAdapter).SheetName;
                                        break;
                                    }
                                }
                                retString = adapter.CurrentProcessingFilename();
                                break;
                            }
                        }
                        // No adapter on that side has the configured ID; the warning names both
                        // the ID and the side.
                        if (!foundAdapter)
                        {
                            RaiseFHMessageWarning(
                                String.Format(RM.GetString("HSystem_1000"), this.Adapter, Side));
                        }
                        break;
                    }
                case RetrieveTypes.DefinitionFilename:
                    {
                        retString = FlowObject.FileName;
                        break;
                    }
                case RetrieveTypes.Fieldname:
                    {
                        // Field name and data type both need exactly one input; otherwise the
                        // output stays empty after the warning.
                        if (this.InValues.Count != 1)
                        {
                            RaiseFHMessageWarningInputParmaterExpected(1);
                        }
                        else
                        {
                            retString = GetFieldname(this.InValues[0]);
                        }
                        break;
                    }
                case RetrieveTypes.Datatype:
                    {
                        if (this.InValues.Count != 1)
                        {
                            RaiseFHMessageWarningInputParmaterExpected(1);
                        }
                        else
                        {
                            retString = GetDatatype(this.InValues[0]);
                        }
                        break;
                    }
            }

            outValue.Value = retString;
            base.DoWork(pipe);
        }

        /// <summary>
        /// Returns a type name only when the input wraps another RowValue, and reports that inner
        /// value's DataType. A plain value yields an empty string.
        /// </summary>
        private string GetDatatype(RowValue value)
        {
            if (value.Value is RowValue)
            {
                return (value.Value as RowValue).DataType.ToString();
            }
            return String.Empty;
        }

        /// <summary>
        /// Follows the chain of nested RowValue objects until one has a Field. Example: an input
        /// without a Field whose Value is a RowValue with a Field named "Amount" returns "Amount".
        /// A null or non-RowValue at any level returns an empty string.
        /// </summary>
        private string GetFieldname(RowValue value)
        {
            if (value != null)
            {
                if (value.Field != null)
                {
                    return value.Field.Name;
                }
                else
                {
                    if (value.Value is RowValue)
                    {
                        return GetFieldname(value.Value as RowValue);
                    }
                    else
                    {
                        return String.Empty;
                    }
                }
            }
            return String.Empty;
        }

        #region Save / Load
        /// <summary>
        /// Loads the heater from the specified XML node.
        /// </summary>
        /// <param name="node">The node.</param>
        public override void LoadXML(XmlNode node)
        {
            base.LoadXML(node);

            if (CurrentNode != null)
            {
                XmlNode tempNode = null;

                // Retrieve Type
                tempNode = CurrentNode.SelectSingleNode("RetrieveType");
                // The current type is the default when the node is missing. Assigning through the
                // property also updates the input count.
                this.RetrieveType = (RetrieveTypes)GetNodeValueEnum(tempNode, typeof(RetrieveTypes), (int)this.RetrieveType);

                tempNode = CurrentNode.SelectSingleNode("EnvironmentVariable");
                EnvironmentVariable = GetNodeValueString(tempNode, EnvironmentVariable);

                tempNode = CurrentNode.SelectSingleNode("Side");
                Side = GetNodeValueString(tempNode, Side);

                tempNode = CurrentNode.SelectSingleNode("Adapter");
                // A missing node keeps the current GUID. A malformed GUID string makes the Guid
                // constructor throw FormatException.
                Adapter = new Guid(GetNodeValueString(tempNode, Adapter.ToString()));

                // Excel sheetname
                tempNode = CurrentNode.SelectSingleNode("ExcelSheetName");
                ExcelSheetName = GetNodeValueBoolean(tempNode, ExcelSheetName);
            }
        }

        /// <summary>
        /// Saves the heater to the specified XML node.
        /// </summary>
        /// <param name="node">The node.</param>
        public override void SaveXML(XmlNode node)
        {
            base.SaveXML(node);

            if (CurrentNode != null)
            {
                XmlNode tempNode = CreateNode("RetrieveType", RetrieveType.ToString());
                CurrentNode.AppendChild(tempNode);

                // Only the settings used by the chosen retrieve type are written. The rest load
                // back as missing nodes and keep their defaults.
                if (RetrieveType == RetrieveTypes.EnvironmentVariable)
                {
                    if (EnvironmentVariable.Length > 0)
                    {
                        tempNode = CreateNode("EnvironmentVariable", EnvironmentVariable);
                        CurrentNode.AppendChild(tempNode);
                    }
                }
                else if (RetrieveType == RetrieveTypes.AdapterFileNames)
                {
                    tempNode = CreateNode("Side", Side);
                    CurrentNode.AppendChild(tempNode);
                    tempNode = CreateNode("Adapter", Adapter.ToString());
                    CurrentNode.AppendChild(tempNode);
                    if (ExcelSheetName)
                    {
                        tempNode = CreateNode("ExcelSheetName", ExcelSheetName);
                        CurrentNode.AppendChild(tempNode);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// URL to the helpfile
        /// </summary>
        public override int HelpFile
        {
            get { return 1103; }
        }

        /// <summary>
        /// Shows the part properties form
        /// </summary>
        public override DialogResult ShowProperties()
        {
            frmSystem frm = new frmSystem();
            frm.Heater = this;
            frm.Location = frm.PointToScreen(Form.MousePosition);
            DialogResult ret = frm.ShowDialog();
            Config.InvalidateDesignPanel();

            return ret;
        }

        /// <summary>
        /// Gets or sets the environment variable.
        /// </summary>
        /// <value>The environment variable.</value>
        public string EnvironmentVariable
        {
            get { return environmentVariable; }
            set { environmentVariable = value; }
        }

        /// <summary>
        /// Gets or sets the type of the retrieve.
        /// </summary>
        /// <value>The type of the retrieve.</value>
        public RetrieveTypes RetrieveType
        {
            get { return retrieveType; }
            set
            {
                retrieveType = value;

                // Field name and data type read from one input; every other type takes none.
                switch (retrieveType)
                {
                    case RetrieveTypes.Fieldname:
                    case RetrieveTypes.Datatype:
                        m_InValuesCount = 1;  // Input field for set
                        break;
                    default:
                        m_InValuesCount = 0;  // no input field
                        break;
                }

            }
        }
        /// <summary>
        /// Gets or sets the side.
        /// </summary>
        /// <value>The side.</value>
        public string Side
        {
            get { return side; }
            set {
                side = value;
                // The comparison is case-sensitive, so "write" or any other text becomes "READ".
                if (side != "READ" && side != "WRITE")
                {
                    side = "READ";
                }
            }
        }
        /// <summary>
        /// Gets or sets the adapter.
        /// </summary>
        /// <value>The adapter.</value>
        public Guid Adapter
        {
            get { return adapter; }
            set { adapter = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [excel sheet name].
        /// </summary>
        /// <value><c>true</c> if [excel sheet name]; otherwise, <c>false</c>.</value>
        public bool ExcelSheetName
        {
            get { return excelSheetName; }
            set { excelSheetName = value; }
        }
    }
}
