/*
 * Outputs a configured constant text and takes no inputs, with parameters expanded by
 * ReplaceParameter on each DoWork call. The XValue setter keeps the text non-null. An empty value
 * raises a warning, but the output is still set. MultiLine is only stored and saved here. The
 * tooltip shows the notes and then the value.
 */
namespace TelveRio.Core.Heater
{
    public class HXValue : BaseCommonHeaters
    {
        public HXValue()
        {
            m_DisplayName = "X-Value";
            m_InValuesCount = 0;
            m_MultiIN = false;
            m_Image = BaseHeater.LoadBitmapResource("XValue.bmp");
        }

        private bool multiLine;
        private string xValue = string.Empty;

        public bool MultiLine
        {
            get
            {
                return multiLine;
            }
            set
            {
                multiLine = value;
            }
        }
        public string XValue
        {
            get
            {
                return xValue;
            }
            set
            {
                xValue = value;
                // Keeping this non-null lets DoWork and ToolTipText use the text without null
                // checks.
                if (xValue == null)
                {
                    xValue = string.Empty;
                }
            }
        }

        public override string ToolTipText
        {
            get
            {
                string text = string.Empty;
                if (Notes.Length != 0)
                {
                    // Notes and the value are split by a line of dashes only when notes exist.
                    text = Notes + "\n------------------------------\n";
                }
                text += string.Format("XValue={0}", XValue);
                return text;
            }
        }

        public override void DoWork(Pipe pipe)
        {
            HeaterValue heaterValue = OutValues[pipe];
            if (xValue == null || xValue.Length == 0)
            {
                // The warning does not stop the run, so the output still becomes the expanded
                // empty string.
                RaiseFHMessageWarning(RM.GetString("HXValue_1000", new object[0]));
            }
            heaterValue.Value = ReplaceParameter(xValue);
            base.DoWork(pipe);
        }

        public override void LoadXML(System.Xml.XmlNode node)
        {
            base.LoadXML(node);
            if (CurrentNode != null)
            {
                System.Xml.XmlNode settingNode = null;
                settingNode = CurrentNode.SelectSingleNode("XValue");
                // Goes through the XValue setter, so a null result becomes empty.
                XValue = GetNodeValueString(settingNode, XValue);
                settingNode = CurrentNode.SelectSingleNode("MultiLine");
                MultiLine = GetNodeValueBoolean(settingNode, MultiLine);
            }
        }

        public override void SaveXML(System.Xml.XmlNode node)
        {
            base.SaveXML(node);
            if (CurrentNode == null)
            {
                return;
            }
            // XValue is always written, even when empty, while MultiLine below is saved only when
            // true.
            System.Xml.XmlNode settingNode = CreateNode("XValue");
            SetNodeValueString(settingNode, XValue);
            CurrentNode.AppendChild(settingNode);
            if (MultiLine)
            {
                settingNode = CreateNode("MultiLine", MultiLine);
                CurrentNode.AppendChild(settingNode);
            }
        }

        public override System.Windows.Forms.DialogResult ShowProperties()
        {
            TelveRio.Core.Heater.frmXValue frmXValue = new TelveRio.Core.Heater.frmXValue();
            frmXValue.Heater = this;
            frmXValue.Location = frmXValue.PointToScreen(System.Windows.Forms.Control.MousePosition);
            return frmXValue.ShowDialog();
        }
        public override int HelpFile {
            get {
                return 1054;
            }
        }
    }
}
