/*
 * Outputs a GUID string and takes no inputs. Reset makes the value: always at the start of a run,
 * and before every row when NewGuidPerEachRow is set. DoWork only copies the stored string, so the
 * output relies on Reset having run first. The Guid.ToString format letter and the letter case
 * come from properties that LoadXML and SaveXML keep.
 */
using System;

namespace TelveRio.Core.Heater
{
    public class HGuid : BaseCommonHeaters
    {
        public HGuid()
        {
            this.m_DisplayName = "Guid";
            this.m_InValuesCount = 0;
            this.m_MultiIN = false;
            this.m_Image = BaseHeater.LoadBitmapResource("Guid.bmp");
        }

        /// <summary>
        /// Stays empty until the first Reset that generates a value.
        /// </summary>
        private string guidValue = string.Empty;
        /// <summary>
        /// These are the standard Guid.ToString format specifiers, exposed internally through
        /// OutputFormats.
        /// </summary>
        internal string[] outputFormats = new string[]
        {
            "N",
            "D",
            "B",
            "P",
            "X"
        };
        /// <summary>
        /// "D" gives the 32 hex digits split by hyphens into groups of 8-4-4-4-12.
        /// </summary>
        private string outputFormat = "D";
        private bool lowerCase = true;
        private bool newGuidPerEachRow = true;
        public override void DoWork(Pipe pipe)
        {
            // With NewGuidPerEachRow off, every row in a run receives the same string.
            this.OutValues[pipe].Value = this.guidValue;
            base.DoWork(pipe);
        }

        public override void Reset(bool InitNewRun, bool RowFiltered)
        {
            base.Reset(InitNewRun, RowFiltered);
            // InitNewRun makes a fresh value at the start of each run even when per-row generation
            // is off.
            if (InitNewRun || this.NewGuidPerEachRow)
            {
                Guid guid = Guid.NewGuid();
                this.guidValue = guid.ToString(this.OutputFormat);
                if (!this.LowerCase)
                {
                    // Guid.ToString writes lowercase hex, so the uppercase form needs an explicit
                    // ToUpper.
                    this.guidValue = this.guidValue.ToUpper();
                }
            }
        }
        public override int HelpFile {
            get {
                return 1074;
            }
        }
        internal string[] OutputFormats
        {
            get { return this.outputFormats; }
        }
        public string OutputFormat
        {
            get
            {
                return this.outputFormat;
            }
            set
            {
                this.outputFormat = value;
            }
        }

        public bool LowerCase
        {
            get
            {
                return this.lowerCase;
            }
            set
            {
                this.lowerCase = value;
            }
        }

        public bool NewGuidPerEachRow
        {
            get
            {
                return this.newGuidPerEachRow;
            }
            set
            {
                this.newGuidPerEachRow = value;
            }
        }

        public override System.Windows.Forms.DialogResult ShowProperties()
        {
            TelveRio.Core.Heater.frmGuid frmGuid = new TelveRio.Core.Heater.frmGuid();
            frmGuid.Heater = this;
            frmGuid.Location = frmGuid.PointToScreen(System.Windows.Forms.Control.MousePosition);
            return frmGuid.ShowDialog();
        }

        public override void LoadXML(System.Xml.XmlNode node)
        {
            base.LoadXML(node);
            if (this.CurrentNode != null)
            {
                System.Xml.XmlNode settingNode = null;
                settingNode = this.CurrentNode.SelectSingleNode("NewGuidPerEachRow");
                this.NewGuidPerEachRow = this.GetNodeValueBoolean(settingNode, this.NewGuidPerEachRow);
                settingNode = this.CurrentNode.SelectSingleNode("OutputFormat");
                this.OutputFormat = this.GetNodeValueString(settingNode, this.OutputFormat);
                // LowerCase is read as an attribute of the OutputFormat node, matching where
                // SaveXML puts it.
                this.LowerCase = this.GetNodeAttributeBoolean(settingNode, "LowerCase", this.LowerCase);
            }
        }

        public override void SaveXML(System.Xml.XmlNode node)
        {
            base.SaveXML(node);
            if (this.CurrentNode != null)
            {
                System.Xml.XmlNode settingNode = null;
                settingNode = base.CreateNode("NewGuidPerEachRow", this.NewGuidPerEachRow);
                this.CurrentNode.AppendChild(settingNode);
                settingNode = base.CreateNode("OutputFormat", this.OutputFormat);
                // The attribute is set before the node is appended, so it is saved together with
                // OutputFormat.
                base.SetNodeAttribute(settingNode, "LowerCase", this.LowerCase);
                this.CurrentNode.AppendChild(settingNode);
            }
        }
    }
}
