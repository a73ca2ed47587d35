/*
 * Stops processing once its single boolean input becomes true. It either sets m_HandleAction after
 * a configured number of further rows, or throws FHStopHeaterException at once with the
 * parameter-substituted error message and exit code. A true input is latched in boolValue, and
 * remainingRows counts down from StopAfterRows; Reset clears both only at a new run. LoadXML and
 * SaveXML persist the settings, and ErrorMessage and ChangeExitCode are written only when set.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace TelveRio.Core.Heater
{
    /// <summary>
    /// Heater which stops the FlowBuilder process
    /// </summary>
    public class HStop : HFlowCtrl
    {
        /// <summary>
        /// Latched condition. Once it is true, the input is not read again for the rest of the run.
        /// </summary>
        private bool boolValue = false;

        private bool stopCurrentStepOnly = false;
        private int stopAfterRows = 0;
        private bool stopWithError = false;
        /// <summary>
        /// -1 means the countdown has not started yet.
        /// </summary>
        private int remainingRows = -1;
        private string errorMessage = String.Empty; 
        /// <summary>
        /// Int32.MinValue marks that no exit code is configured, and SaveXML then omits it.
        /// </summary>
        private int changeExitCode = Int32.MinValue;

        /// <summary>
        /// Initialize the heater
        /// </summary>
        public HStop() : base()
        {
            Action = FlowCtrlAction.Stop;

            m_DisplayName = "Stop";
            m_Image = LoadBitmapResource("Stop.bmp");
        }

        /// <summary>
        /// performs the check
        /// </summary>
        /// <param name="pipe">The pipe.</param>
        public override void DoWork(Pipe pipe)
        {
            if ((this.InValues.Count != 1))
            {
                RaiseFHMessageWarningNoInputParameter();
                base.DoWork(pipe);
                return;
            }

            // We accept only inputs from comparison
            if (!boolValue)
            {
                // A non-null value is cast to bool, so the input must deliver a boolean. A null
                // value raises a warning and returns without calling base.DoWork.
                object value = this.InValues[0].GetTypedValue();
                if (value != null)
                {
                    boolValue = (bool)value;
                }
                else
                {
                    string msg = RM.GetString("HStop_1000");
                    if (InValues[0].GetValue() == null)
                    {
                        msg = String.Format(msg, "null");
                    }
                    else
                    {
                        msg = String.Format(msg, InValues[0].GetValue().ToString());
                    }
                    this.RaiseFHMessageWarning(msg);
                    return;
                }

            }

            if (boolValue)
            {
                if (!StopWithError)
                {
                    // The stop condition is true
                    if (remainingRows == -1)
                    {
                        remainingRows = StopAfterRows;
                    }
                    if (remainingRows == 0)
                    {
                        // FlowBuider is stopping right now
                        m_HandleAction = true;
                    }
                    else
                    {
                        // decrease the number of Stop rows remaining
                        remainingRows--;
                    }
                }
                else
                {
                    // stop immediately with an error                    
                    throw new FHStopHeaterException(
                        ReplaceParameter(this.ErrorMessage),
                        this.ChangeExitCode);
                }
            }
            else
            {
                // Reached only while the input has never been true, because after latching the
                // true branch runs on every row.
                m_HandleAction = false;
                // FlowBuider is NOT stopping right now
            }
            base.DoWork(pipe);
        }

        public override int HelpFile
        {
            get { return 1060; }
        }

        /// <summary>
        /// Resets the heater.
        /// </summary>
        /// <param name="InitNewRun">if set to <c>true</c> [init new run].</param>
        /// <param name="RowFiltered">if set to <c>true</c> [row filtered].</param>
        public override void Reset(bool InitNewRun, bool RowFiltered)
        {
            base.Reset(InitNewRun, RowFiltered);
            // Reset run counter
            if (InitNewRun)
            {
                boolValue = false;
                remainingRows = -1;
            }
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

                // number of rows
                tempNode = CurrentNode.SelectSingleNode("StopAfterRows");
                StopAfterRows = GetNodeValueInteger(tempNode, StopAfterRows);
                if (this.FlowObject.Version.CompareTo("4.1.6.2") < 0)
                {
                    StopCurrentStepOnly = true;
                }
                else
                {
                    StopCurrentStepOnly = GetNodeAttributeBoolean(tempNode, "StopCurrentStepOnly", StopCurrentStepOnly);
                }

                // Stop with Error
                tempNode = CurrentNode.SelectSingleNode("StopWithError");
                StopWithError = GetNodeValueBoolean(tempNode, StopWithError);
                tempNode = CurrentNode.SelectSingleNode("ErrorMessage");
                ErrorMessage = GetNodeValue(tempNode, ErrorMessage);
                tempNode = CurrentNode.SelectSingleNode("ChangeExitCode");
                ChangeExitCode = GetNodeValueInteger(tempNode, ChangeExitCode);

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
                XmlNode tempNode = null;

                // number of rows
                tempNode = CreateNode("StopAfterRows", StopAfterRows);
                // StopCurrentStepOnly is stored as an attribute of StopAfterRows, which is where
                // LoadXML looks for it.
                SetNodeAttribute(tempNode, "StopCurrentStepOnly", StopCurrentStepOnly);
                CurrentNode.AppendChild(tempNode);

                // Stop with Error
                tempNode = CreateNode("StopWithError", StopWithError);
                CurrentNode.AppendChild(tempNode);
                if (ErrorMessage.Length > 0)
                {
                    tempNode = CreateNode("ErrorMessage", ErrorMessage);
                    CurrentNode.AppendChild(tempNode);
                }
                if (ChangeExitCode != Int32.MinValue)
                {
                    tempNode = CreateNode("ChangeExitCode", ChangeExitCode);
                    CurrentNode.AppendChild(tempNode);
                }
            }
        }
        #endregion

        public override DialogResult ShowProperties()
        {
            frmStop frm = new frmStop();
            frm.Heater = this;
            frm.Location = frm.PointToScreen(Form.MousePosition);
            DialogResult ret = frm.ShowDialog();
            Config.InvalidateDesignPanel();

            return ret;
        }

        public bool StopCurrentStepOnly
        {
            get { return stopCurrentStepOnly; }
            set { stopCurrentStepOnly = value; }
        }
        public int StopAfterRows
        {
            get { return this.stopAfterRows; }
            set { this.stopAfterRows = value; }
        }
        public bool StopWithError
        {
            get { return this.stopWithError; }
            set { this.stopWithError = value; }
        }
        public string ErrorMessage
        {
            get { return this.errorMessage; }
            set { this.errorMessage = value; }
        }
        public int ChangeExitCode
        {
            get { return this.changeExitCode; }
            set { this.changeExitCode = value; }
        }
    }
}
