using System;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace TelveRio.Core.Heater
{
    /// <summary>
    /// Heater to create user messages
    /// </summary>
    public class HMessage : HFlowCtrl
    {
        private FHMessageType messageType = FHMessageType.Info;
        private string message = String.Empty;

        /// <summary>
        /// Initialize the heater
        /// </summary>
        public HMessage()
            : base()
        {
            Action = FlowCtrlAction.Message;

            m_DisplayName = "Message";
            m_Output = false; // No Output
            m_MultiIN = false; // only one connection allowed
            m_InValuesCount = 1; // one input field required
            m_DataTypeIN = DataType.Boolean;
            m_Image = LoadBitmapResource("Message.bmp");
        }

        /// <summary>
        /// performs the check
        /// </summary>
        /// <param name="pipe">The pipe.</param>
        public override void DoWork(Pipe pipe)
        {
            // Without exactly one input the warning is raised and the run still passes through
            // base.DoWork.
            if (this.InValues.Count != 1)
            {
                RaiseFHMessageWarningNoInputParameter();
                base.DoWork(pipe);
                return;
            }

            // We accept only inputs from comparison
            object value = this.InValues[0].GetBool();
            // A value that cannot be read as bool raises a warning and skips base.DoWork for this
            // row.
            if (value != null)
            {
                if ((bool)value)
                {
                    // condition result is true
                    // create the message

                    string currentMessage = ReplaceParameter(Message);

                    switch (this.MessageType)
                    {
                        case FHMessageType.Debug:
                            RaiseFHMessageDebug("Debug", currentMessage, DataType.String);
                            break;
                        case FHMessageType.Info:
                            RaiseFHMessageInfo("Info", currentMessage, DataType.String);
                            break;
                        case FHMessageType.Warning:
                            RaiseFHMessageWarning(currentMessage);
                            break;
                        case FHMessageType.Error:
                            RaiseFHMessageError(currentMessage, null, false);
                            break;
                        default:
                            // A MessageType outside the four handled values stops processing with
                            // an exception.
                            throw new Exception("Invalid Messagetype");
                    }
                }
                base.DoWork(pipe);
                return;
            }
            string msg = RM.GetString("HMessage_1000");
            if (InValues[0].GetValue() == null)
            {
                msg = String.Format(msg, "null");
            }
            else
            {
                msg = String.Format(msg, InValues[0].GetValue().ToString());
            }
            this.RaiseFHMessageWarning(msg);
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

                // Properties
                tempNode = CurrentNode.SelectSingleNode("MessageType");
                this.MessageType = (FHMessageType)GetNodeValueEnum(tempNode, typeof(FHMessageType), (int)this.MessageType);
                tempNode = CurrentNode.SelectSingleNode("Message");
                Message = GetNodeValueString(tempNode, Message);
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

                tempNode = CreateNode("MessageType", MessageType.ToString());
                this.CurrentNode.AppendChild(tempNode);
                tempNode = CreateNode("Message");
                SetNodeValueString(tempNode, Message);
                this.CurrentNode.AppendChild(tempNode);
            }
        }
        #endregion

        /// <summary>
        /// URL to the helpfile
        /// </summary>
        public override int HelpFile
        {
            get { return 1115; }
        }

        /// <summary>
        /// Shows the part properties form
        /// </summary>
        public override DialogResult ShowProperties()
        {
            frmMessage frm = new frmMessage();
            frm.Heater = this;
            frm.Location = frm.PointToScreen(Form.MousePosition);
            DialogResult ret = frm.ShowDialog();
            Config.InvalidateDesignPanel();

            return ret;
        }

        /// <summary>
        /// Gets the tool tip text
        /// </summary>
        public override string ToolTipText
        {
            get
            {
                return String.Format("{0} : {1}", MessageType.ToString(), Message);
            }
        }

        /// <summary>
        /// Gets or sets the type of the message.
        /// </summary>
        /// <value>The type of the message.</value>
        public FHMessageType MessageType
        {
            get { return this.messageType; }
            set { this.messageType = value; }
        }

        /// <summary>
        /// Gets or sets the message to write to log.
        /// </summary>
        /// <value>The message.</value>
        public string Message
        {
            get { return this.message; }
            set { this.message = value; }
        }

    }
}
