/*
 * Reads or writes a named flow parameter, depending on Action. Set takes the single input value
 * and stores it in the parameter, first creating and registering a parameter under ParameterName
 * if none exists. Get copies the parameter's value into the output value. DoWork looks the
 * parameter up on demand and keeps the reference until Reset starts a new run. Setting Action
 * reshapes the heater's inputs, output and image, and uses FlowObject.Pipes to remove connections
 * that the new shape cannot carry.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace TelveRio.Core.Heater
{
    /// <summary>
    /// Controls the system parameters.
    /// </summary>
    public class HParameter : BaseControlHeater
    {
        /// <summary>
        /// Use Paramter.Action for the operation.
        /// </summary>
        public enum ParameterAction { 
            /// <summary>use ParameterAction.None</summary>
            None, 
            /// <summary>Get the parameter value</summary>
            Get, 
            /// <summary>Set the parameter value</summary>
            Set 
        }

        /// <summary>
        /// Cached parameter, filled by DoWork and cleared by Reset at a new run; null means it has
        /// not been found yet.
        /// </summary>
        private Parameter parameter;
        private ParameterAction parameterAction;
        /// <summary>
        /// Tag of the action last applied by the Action setter ('N', 'G' or 'S'). The setter
        /// compares against it so that the bitmap is reloaded only when the action really changes.
        /// </summary>
        private char action = 'N';
        private string parameterName = String.Empty;

        /// <summary>
        /// Init the heater
        /// </summary>
        public HParameter()
        {
            m_DisplayName = "Parameter";
            m_Image = LoadBitmapResource("Parameter.bmp");
            // The constructor sets these fields directly rather than through Action. A new heater
            // therefore starts as None without any pipes being deleted.
            m_InValuesCount = 0;  // no input filed for get
            m_MultiIN = false;
            m_Output = false;
            m_DataTypeIN = DataType.RAW;
            m_DataTypeOUT = DataType.RAW;
        }

        /// <summary>
        /// Does the work.
        /// </summary>
        /// <param name="pipe">The pipe.</param>
        public override void DoWork(Pipe pipe)
        {
            // The lookup is repeated on every call while the parameter is still missing, so a
            // parameter added to the collection later in the run is still picked up.
            if (this.parameter == null)
            {
                this.parameter = FlowObject.Parameters.GetParameter(this.ParameterName);
            }

            switch (Action)
            {
                case ParameterAction.Set:
                    {
                        // Set needs exactly one input. With zero or several inputs it warns and
                        // returns without calling base.DoWork.
                        if (this.InValues.Count != 1)
                        {
                            RaiseFHMessageWarningNoInputParameter();
                            return;
                        }
                        else
                        {
                            // A missing parameter is created under the configured name and added
                            // to the flow's collection, so later Get operations in the same run
                            // find it.
                            if (this.parameter == null)
                            {
                                this.parameter = new Parameter();
                                this.parameter.Name = this.ParameterName;
                                FlowObject.Parameters.Add(this.parameter);
                            }

                            // An empty input leaves the stored value as it was instead of clearing
                            // it.
                            if (!this.InValues[0].IsEmpty)
                            {
                                object value = InValues[0].GetTypedValue(InValues[0].GetDataTypeRecursive());
                                // A parameter with a declared data type receives the value through
                                // SetValue with that type. A RAW parameter stores the object
                                // exactly as the input produced it.
                                if (this.parameter.DataType != DataType.RAW)
                                {
                                    this.parameter.SetValue(value, this.parameter.DataType);
                                }
                                else
                                {
                                    this.parameter.Value = value;
                                }
                            }
                        }
                        break;
                    }
                case ParameterAction.Get:
                    {
                        string msg;
                        // Get never creates a parameter. For an unknown name it only warns, and
                        // the output value is not written.
                        if (this.parameter == null)
                        {
                            msg = String.Format(RM.GetString("HParameter_1000"), this.ParameterName);
                            this.RaiseFHMessageWarning(msg);
                        }
                        else
                        {
                            HeaterValue outValue = this.OutValues[pipe];
                            // Only a RAW parameter without a format passes its raw value through.
                            // Every other parameter is delivered as its string form, and
                            // m_DataTypeOUT is kept in step with what is written. For example, a
                            // RAW parameter that has a DataTypeFormat still goes out as String.
                            if (this.parameter.DataType == DataType.RAW && this.parameter.DataTypeFormat == null)
                            {
                                m_DataTypeOUT = this.parameter.DataType;
                                outValue.DataType = this.parameter.DataType;
                                outValue.Value = this.parameter.GetValue();
                            }
                            else
                            {
                                m_DataTypeOUT = DataType.String;
                                outValue.DataType = DataType.String;
                                outValue.Value = this.parameter.GetString();
                            }
                        }
                        break;
                    }
            }

            // Reached after a successful Set, after any Get and for None; only the Set warning
            // path returns before this call.
            base.DoWork(pipe);
        }

        /// <summary>
        /// Reset all variables
        /// </summary>
        /// <param name="InitNewRun">if set to <c>true</c> [init new run].</param>
        /// <param name="RowFiltered">if set to <c>true</c> [row filtered].</param>
        public override void Reset(bool InitNewRun, bool RowFiltered)
        {
            base.Reset(InitNewRun, RowFiltered);

            // Only a new run drops the cached parameter. A row-level reset keeps it, so the lookup
            // is not repeated for every row.
            if (InitNewRun)
            {
                this.parameter = null;
            }
        }

        /// <summary>
        /// Shows the part properties form
        /// </summary>
        public override DialogResult ShowProperties()
        {
            frmParameter frm = new frmParameter();
            frm.Heater = this;
            frm.Location = frm.PointToScreen(Form.MousePosition);
            DialogResult ret = frm.ShowDialog();
            Config.InvalidateDesignPanel();

            return ret;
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
                XmlNode tNode = null;

                // Properties
                tNode = CurrentNode.SelectSingleNode("Action");
                // The action text is matched without regard to case. A missing node or any other
                // text leaves Action untouched, so its setter does not run.
                string action = GetNodeValue(tNode, "").ToLower();
                if (action == "get")
                {
                    Action = ParameterAction.Get;
                }
                else if (action == "set")
                {
                    Action = ParameterAction.Set;
                }
                tNode = CurrentNode.SelectSingleNode("ParameterName");
                ParameterName = GetNodeValue(tNode, ParameterName);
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
                XmlNode tNode = null;

                // Properties
                if (Action != ParameterAction.None)
                {
                    string action = String.Empty;
                    if (Action == ParameterAction.Get)
                    {
                        action = "Get";
                    }
                    else
                    {
                        action = "Set";
                    }
                    tNode = CreateNode("Action", action);
                    CurrentNode.AppendChild(tNode);
                }
                tNode = CreateNode("ParameterName", ParameterName);
                CurrentNode.AppendChild(tNode);
            }
        }
        #endregion

        /// <summary>
        /// Gets the tool tip text
        /// </summary>
        public override string ToolTipText
        {
            get
            {
                string ret = String.Empty;
                // When notes exist, they head the tooltip above a separator line.
                if (Notes.Length > 0)
                {
                    ret = Notes + "\n------------------------------\n";
                }
                switch (Action)
                {
                    case ParameterAction.Set:
                        {
                            ret += "Set " + this.DisplayName + ": " + ParameterName;
                            break;
                        }
                    case ParameterAction.Get:
                        {
                            ret += "Get " + this.DisplayName + ": " + ParameterName;
                            break;
                        }
                    // For None the notes prefix is thrown away and the base tooltip is returned
                    // instead.
                    default:
                        {
                            ret = base.ToolTipText;
                            break;
                        }
                }
                return ret;
            }
        }

        /// <summary>
        /// URL to the helpfile
        /// </summary>
        public override int HelpFile
        {
            get { return 1068; }
        }

        /// <summary>
        /// Gets or sets the action for this heater
        /// </summary>
        /// <value>The action.</value>
        public ParameterAction Action
        {
            get { return this.parameterAction; }
            set
            {
                // Each branch removes the pipes that the new shape cannot hold. Set has no output,
                // so outgoing pipes are deleted. Get has no input, so incoming pipes are deleted.
                // None deletes both kinds.
                parameterAction = value;
                switch (parameterAction)
                {
                    case ParameterAction.Set:
                        FlowObject.Pipes.DeleteNearOUTPipes(this.ID);
                        // Assigning the same action again does not reload the bitmap; for example,
                        // LoadXML setting Get on a heater that is already Get. Pipes are still
                        // deleted on every assignment.
                        if (action != 'S')
                        {
                            m_Image = LoadBitmapResource("ParameterSet.bmp");
                        }
                        action = 'S';
                        m_MultiIN = false;
                        m_Output = false;
                        m_InValuesCount = 1;  // Input field for set
                        break;
                    case ParameterAction.Get:
                        FlowObject.Pipes.DeleteNearINPipes(this.ID);
                        if (action != 'G')
                        {
                            m_Image = LoadBitmapResource("ParameterGet.bmp");
                        }
                        action = 'G';
                        m_MultiIN = false;
                        m_Output = true;
                        m_InValuesCount = 0;  // no input field for get
                        break;
                    default:
                        FlowObject.Pipes.DeleteNearPipes(this.ID);
                        if (action != 'N')
                        {
                            m_Image = LoadBitmapResource("Parameter.bmp");
                        }
                        action = 'N';
                        m_MultiIN = false;
                        m_Output = false;
                        m_InValuesCount = 0; 
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the parameter.
        /// </summary>
        /// <value>The name of the parameter.</value>
        public string ParameterName
        {
            get { return parameterName; }
            set { 
                parameterName = value;
                // Every "$" is removed wherever it appears; for example, "$Total$" becomes
                // "Total". The value must not be null, because IndexOf is called on it.
                if (parameterName.IndexOf("$") >= 0)
                {
                    parameterName = parameterName.Replace("$", "");
                }
            }
        }
    }
}
