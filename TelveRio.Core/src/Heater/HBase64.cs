/*
 * Converts the single input between text or bytes and Base64, in the direction set by Encode, and
 * keeps its options in the heater XML. DoWork reads InValues[0]. When encoding, it uses a byte
 * array as it is and turns any other value into bytes with Codepage. When decoding, it turns
 * Base64 text back into bytes, then outputs them raw or as a Codepage string. SaveXML and LoadXML
 * persist Encode, IncludeLineBreaks, Codepage and RawOutput, and ShowProperties lets frmBase64
 * edit them.
 */
using System;
using System.Text;
using System.Xml;
using System.Windows.Forms;

namespace TelveRio.Core.Heater
{
    /// <summary>
    /// Base64 encoding
    /// </summary>
    public class HBase64 : BaseCommonHeaters
    {
        /// <summary>
        /// Encode and Decode both read and write this one flag, so setting Decode to true is the
        /// same as setting Encode to false.
        /// </summary>
        private bool m_Encode = true;
        private bool m_IncludeLineBreaks = false;
        /// <summary>
        /// Codepage used to turn strings into bytes when encoding, and bytes back into a string
        /// when decoding without RawOutput.
        /// </summary>
        private int m_Codepage = Encoding.Default.CodePage;
        /// <summary>
        /// Only applies to decoding: when true the decoded bytes are output as byte[] instead of
        /// being turned into a string.
        /// </summary>
        private bool m_RawOutput = false;

        public HBase64()
        {
            m_DisplayName = "Base64";
            m_InValuesCount = 1;
            m_MultiIN = false;
            m_Image = LoadBitmapResource("Base64.bmp");
        }

        /// <summary>
        /// The heater process work
        /// </summary>
        /// <param name="pipe"></param>
        public override void DoWork(Pipe pipe)
        {
            HeaterValue ret = OutValues[pipe];
            if (InValues.Count > 0)
            {
                object val = InValues[0].GetValue();
                if (val != null)
                {
                    byte[] data = null;
                    // decode
                    if (Decode)
                    {
                        // The input is taken as Base64 text through ToString; text that is not
                        // valid Base64 makes Convert.FromBase64String throw a FormatException,
                        // which this method does not catch.
                        data = Convert.FromBase64String(val.ToString());
                        if (RawOutput)
                            ret.Value = data;
                        else
                            ret.Value = Encoding.GetEncoding(Codepage).GetString(data);
                    }
                    // encode
                    else
                    {
                        // byte array or string?
                        if (val is byte[])
                            data = (byte[])val;
                        else
                        {
                            // convert string to byte array
                            string str = val.ToString();
                            // Example: with a codepage that maps 'H' and 'i' to 0x48 and 0x69, the
                            // input "Hi" becomes those two bytes and is output as "SGk=", the
                            // padding standing in for the missing third byte.
                            data = Encoding.GetEncoding(Codepage).GetBytes(str);
                        }

                        Base64FormattingOptions option = Base64FormattingOptions.None;
                        // InsertLineBreaks makes Convert break the output every 76 characters;
                        // None gives one unbroken line.
                        if (IncludeLineBreaks)
                            option = Base64FormattingOptions.InsertLineBreaks;
                        ret.Value = Convert.ToBase64String(data, option);
                    }
                    // base.DoWork runs on every path, so a null input leaves ret unchanged but
                    // still passes the pipe on.
                    base.DoWork(pipe);
                }
                else
                    base.DoWork(pipe);
            }
            else
            {
                RaiseFHMessageWarningNoInputParameter();
                base.DoWork(pipe);
            }
        }

        /// <summary>
        /// HBase64 help file
        /// </summary>
        public override int HelpFile
        {
            get
            {
                return 1108;
            }
        }

        /// <summary>
        /// Saves element to XmlNode
        /// </summary>
        /// <param name="node"></param>
        public override void SaveXML(XmlNode node)
        {
            base.SaveXML(node);
            if (this.CurrentNode == null) return;
            XmlNode subNode = null;

            subNode = CreateNode("Encode", this.Encode);
            this.CurrentNode.AppendChild(subNode);

            // IncludeLineBreaks is only written when encoding, and Codepage only when RawOutput is
            // off; LoadXML reads each element with the current value passed as fallback.
            if (Encode)
            {
                subNode = CreateNode("IncludeLineBreaks", IncludeLineBreaks);
                this.CurrentNode.AppendChild(subNode);
            }

            if (RawOutput)
            {
                subNode = CreateNode("RawOutput", RawOutput);
                this.CurrentNode.AppendChild(subNode);
            }
            else
            {
                subNode = CreateNode("Codepage", this.Codepage);
                this.CurrentNode.AppendChild(subNode);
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
            XmlNode subNode = null;

            subNode = this.CurrentNode.SelectSingleNode("Encode");
            Encode = GetNodeValueBoolean(subNode, Encode);

            subNode = this.CurrentNode.SelectSingleNode("IncludeLineBreaks");
            IncludeLineBreaks = GetNodeValueBoolean(subNode, IncludeLineBreaks);

            subNode = this.CurrentNode.SelectSingleNode("Codepage");
            Codepage = GetNodeValueInteger(subNode, Codepage);

            subNode = this.CurrentNode.SelectSingleNode("RawOutput");
            RawOutput = GetNodeValueBoolean(subNode, RawOutput);
        }

        /// <summary>
        /// Show settings dialog
        /// </summary>
        /// <returns></returns>
        public override DialogResult ShowProperties()
        {
            frmBase64 dlg = new frmBase64();
            dlg.Heater = this;
            dlg.Location = dlg.PointToScreen(Control.MousePosition);
            return dlg.ShowDialog();
        }

        /// <summary>
        /// Encode
        /// </summary>
        public bool Encode
        {
            set { m_Encode = value; }
            get { return m_Encode; }
        }
        /// <summary>
        /// Decode
        /// </summary>
        public bool Decode
        {
            // Inverse view of m_Encode, used by DoWork to pick the decode branch.
            set { m_Encode = !value; }
            get { return !m_Encode; }
        }

        /// <summary>
        /// Include linebreaks
        /// </summary>
        public bool IncludeLineBreaks
        {
            set { m_IncludeLineBreaks = value; }
            get { return m_IncludeLineBreaks; }
        }

        /// <summary>
        /// Codepage for string conversions. Default = Encoding.Default.CodePage
        /// </summary>
        public int Codepage
        {
            set { m_Codepage = value; }
            get { return m_Codepage; }
        }

        /// <summary>
        /// Raw output. Output original byte source.
        /// </summary>
        public bool RawOutput
        {
            set { m_RawOutput = value; }
            get { return m_RawOutput; }
        }
    }
}
