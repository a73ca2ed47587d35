/*
 * Reads a file or an http(s) resource, or writes a file, depending on the Direction setting. On
 * read, the path comes from the first input, and the bytes or the decoded text go to the output.
 * On write, the path comes from the first input and the content from the second. The Direction
 * setter also changes the input count, multi-input and output flags, so it shapes how the heater
 * connects. ChangePathTo moves the file name into another folder in both directions, and CodePage
 * controls text decoding and encoding.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace TelveRio.Core.Heater
{
    public class HFile : BaseCommonHeaters
    {
        public HFile()
        {
            m_DisplayName = "File";
            m_Image = BaseHeater.LoadBitmapResource("File.bmp");
            // The heater starts with no inputs and no output; Direction's setter sets these once a
            // direction is loaded or chosen.
            m_InValuesCount = 0;
            m_MultiIN = false;
            m_Output = false;
            m_DataTypeIN = DataType.RAW;
            m_DataTypeOUT = DataType.RAW;
        }
        
        public override void DoWork(Pipe pipe)
        {
            if (InValues.Count != 0)
            {
                // The comparison is case-sensitive; any other value, including empty, skips both
                // branches but still calls base.DoWork.
                if (Direction == "Read")
                {
                    ReadFile();
                }
                else if (Direction == "Write")
                {
                    WriteFile();
                }
                base.DoWork(pipe);
            }
            else
            {
                RaiseFHMessageWarningNoInputParameter();
                base.DoWork(pipe);
            }
        }

        public override void LoadXML(XmlNode node)
        {
            base.LoadXML(node);
            if (CurrentNode != null)
            {
                XmlNode childNode = null;
                childNode = CurrentNode.SelectSingleNode("Direction");
                // Assigned through the property so the loaded direction also resets m_MultiIN,
                // m_Output and m_InValuesCount.
                Direction = GetNodeValue(childNode, Direction);
                childNode = CurrentNode.SelectSingleNode("ChangePathTo");
                ChangePathTo = GetNodeValue(childNode, ChangePathTo);
                childNode = CurrentNode.SelectSingleNode("Binary");
                Binary = GetNodeValueBoolean(childNode, Binary);
                childNode = CurrentNode.SelectSingleNode("CodePage");
                // Goes through the CodePage setter, so an unknown code page keeps the previous
                // value and raises an error message.
                CodePage = GetNodeValueInteger(childNode, CodePage);
                childNode = CurrentNode.SelectSingleNode("Override");
                Override = GetNodeValueBoolean(childNode, Override);
                childNode = CurrentNode.SelectSingleNode("Append");
                Append = GetNodeValueBoolean(childNode, Append);
                childNode = CurrentNode.SelectSingleNode("AddNewline");
                AddNewline = GetNodeValueBoolean(childNode, AddNewline);
                childNode = CurrentNode.SelectSingleNode("ReturnType");
                // The ReturnType setter normalises the loaded text and sets m_DataTypeOUT.
                ReturnType = GetNodeValue(childNode, ReturnType);
            }
        }
        
        public override void SaveXML(XmlNode node)
        {
            base.SaveXML(node);
            if (CurrentNode == null)
            {
                return;
            }
            XmlNode childNode = CreateNode("Direction", Direction);
            CurrentNode.AppendChild(childNode);
            childNode = CreateNode("ChangePathTo", ChangePathTo);
            CurrentNode.AppendChild(childNode);
            childNode = CreateNode("Binary", Binary);
            CurrentNode.AppendChild(childNode);
            // CodePage is saved only for text mode; in binary mode no node is written, and a later
            // load keeps the default code page.
            if (!Binary)
            {
                childNode = CreateNode("CodePage", CodePage);
                CurrentNode.AppendChild(childNode);
            }
            childNode = CreateNode("Override", Override);
            CurrentNode.AppendChild(childNode);
            childNode = CreateNode("Append", Append);
            CurrentNode.AppendChild(childNode);
            childNode = CreateNode("AddNewline", AddNewline);
            CurrentNode.AppendChild(childNode);
            childNode = CreateNode("ReturnType", ReturnType);
            CurrentNode.AppendChild(childNode);
        }

        public override int HelpFile {
            get {
                return 1079;
            }
        }
        public override DialogResult ShowProperties()
        {
            var frmFile = new frmFile();
            frmFile.Heater = this;
            frmFile.Location = frmFile.PointToScreen(Control.MousePosition);
            var dialogResult = frmFile.ShowDialog();
            // The design panel is invalidated after the dialog closes, whatever the dialog result.
            Config.InvalidateDesignPanel();
            return dialogResult;
        }
        
        private void ReadFile()
        {
            // A non-null input that is not a string leaves the path empty; only a null input gives
            // the HFile_1004 warning.
            object value = InValues[0].GetString();
            string text = string.Empty;
            if (value != null && value is string)
            {
                text = (string)value;
            }
            else if (value == null)
            {
                RaiseFHMessageWarning(RM.GetString("HFile_1004", new object[0]));
                return;
            }
            if (ChangePathTo.Length != 0)
            {
                // Only the file name of the input path is kept. For example, "C:\in\a.txt" with
                // ChangePathTo "D:\out" becomes "D:\out\a.txt", after parameters in the folder are
                // expanded.
                text = Path.Combine(ReplaceParameter(ChangePathTo), Path.GetFileName(text));
            }
            text = text.TrimStart(new char[0]);
            // A case-insensitive prefix check decides between the local file branch and the
            // WebClient download.
            if (!text.StartsWith("http://", System.StringComparison.CurrentCultureIgnoreCase) && !text.StartsWith("https://", System.StringComparison.CurrentCultureIgnoreCase))
            {
                if (!File.Exists(text))
                {
                    RaiseFHMessageWarning(string.Format(RM.GetString("HFile_1002", new object[0]), text));
                    return;
                }
                if (Binary)
                {
                    var fileInfo = new FileInfo(text);
                    var fileStream = new FileStream(text, FileMode.Open, FileAccess.Read);
                    var binaryReader = new BinaryReader(fileStream);
                    // The file length is read first, and the whole file is then read as one byte
                    // array.
                    OutValues[null].Value = binaryReader.ReadBytes((int)fileInfo.Length);
                    binaryReader.Close();
                    fileStream.Close();
                    return;
                }
                // Text mode decodes the entire file with the configured code page.
                OutValues[null].Value = File.ReadAllText(text, Encoding.GetEncoding(CodePage));
                return;
            }
            else
            {
                try
                {
                    var webClient = new WebClient();
                    // The current user's default credentials are sent both to the server and, when
                    // one is set, to the proxy.
                    webClient.Credentials = CredentialCache.DefaultCredentials;
                    if (webClient.Proxy != null)
                    {
                        webClient.Proxy.Credentials = CredentialCache.DefaultCredentials;
                    }
                    webClient.Headers.Add("User-Agent", "TelveRio 4.3.8 - http://www.vendor.example/help/heater-file.htm");
                    var data = webClient.DownloadData(text);
                    if (!Binary)
                    {
                        // Downloaded bytes are decoded with CodePage only in text mode; binary
                        // mode outputs the raw array.
                        OutValues[null].Value = Encoding.GetEncoding(CodePage).GetString(data);
                    }
                    else
                    {
                        OutValues[null].Value = data;
                    }
                    webClient.Dispose();
                    return;

                }
                catch (System.Exception ex)
                {
                    // Any download failure is traced and reported with the same message as a
                    // missing local file, and the output stays unchanged.
                    FHTrace.Write(ex);
                    RaiseFHMessageWarning(string.Format(RM.GetString("HFile_1002", new object[0]), text));
                    return;
                }
            }
        }
        
        private void WriteFile()
        {
            // Warns whenever the count is not exactly 2, but with more than two inputs the write
            // still goes ahead using the first two.
            if (InValues.Count != 2)
            {
                RaiseFHMessageWarningInputParmaterExpected(2);
            }
            if (InValues.Count >= 2)
            {
                object value = InValues[0].GetString();
                // The content is taken with GetValue, not GetString, so a byte[] reaches the
                // binary branch unchanged.
                object content = InValues[1].GetValue();
                string path = string.Empty;
                if (value != null && value is string)
                {
                    path = (string)value;
                }
                else if (value == null)
                {
                    RaiseFHMessageWarning(RM.GetString("HFile_1004", new object[0]));
                    return;
                }
                if (ChangePathTo.Length != 0)
                {
                    path = Path.Combine(ReplaceParameter(ChangePathTo), Path.GetFileName(path));
                }
                // An existing file blocks the write only when neither Override nor Append is set.
                if (File.Exists(path) && !Override && !Append)
                {
                    RaiseFHMessageWarning(string.Format(RM.GetString("HFile_1000", new object[0]), path));
                    return;
                }
                if (content == null)
                {
                    RaiseFHMessageWarning(string.Format(RM.GetString("HFile_1003", new object[0]), path));
                    return;
                }
                if (!Binary)
                {
                    // In test mode every check above still runs and warns, but nothing is written
                    // to disk.
                    if (!FlowObject.RunProperties.TestMode)
                    {
                        // Append false makes StreamWriter create or truncate the file; Append true
                        // writes at its end.
                        var streamWriter = new StreamWriter(path, Append, Encoding.GetEncoding(CodePage));
                        // This check runs after the writer is opened, so without Append the file
                        // is already empty. A separating newline is added only when appending to a
                        // file that already has content.
                        if (AddNewline && File.Exists(path) && new FileInfo(path).Length != 0L)
                        {
                            streamWriter.WriteLine();
                        }
                        // Write(object) writes the content's ToString text in the chosen encoding.
                        streamWriter.Write(content);
                        streamWriter.Close();
                    }
                }
                else if (content != null && !(content is byte[]))
                {
                    // Binary mode accepts only a byte[] content; any other type is reported and
                    // nothing is written.
                    RaiseFHMessageWarning(RM.GetString("HFile_1001", new object[0]));
                }
                else
                {
                    if (!FlowObject.RunProperties.TestMode)
                    {
                        // With Append set the bytes go to the end of the file. Otherwise
                        // FileMode.Create replaces the whole file.
                        var fileStream = new FileStream(path, Append ? FileMode.Append : FileMode.Create);
                        var binaryWriter = new BinaryWriter(fileStream);
                        binaryWriter.Write((byte[])content);
                        binaryWriter.Close();
                        fileStream.Close();
                    }
                }
            }
        }

        /// <summary>
        /// "Read" gives a single input with an output. Any other non-empty text gives multiple
        /// inputs, no output and a count of -1. Empty gives multiple inputs, no output and a count
        /// of 0.
        /// </summary>
        public string Direction {
            get {
                return direction;
            }
            set {
                direction = value;
                if (direction == null)
                {
                    direction = string.Empty;
                }
                if (direction.Length > 0)
                {
                    if (direction == "Read")
                    {
                        m_MultiIN = false;
                        m_Output = true;
                        m_InValuesCount = 1;
                        return;
                    }
                    m_MultiIN = true;
                    m_Output = false;
                    m_InValuesCount = -1;
                    return;
                }
                else
                {
                    m_MultiIN = true;
                    m_Output = false;
                    m_InValuesCount = 0;
                }
            }
        }

        public string ChangePathTo {
            get {
                return changePathTo;
            }
            set {
                changePathTo = value;
            }
        }

        public bool Binary {
            get {
                return binary;
            }
            set {
                binary = value;
            }
        }

        /// <summary>
        /// The value is stored only if Encoding.GetEncoding accepts it; otherwise the exception is
        /// traced and raised as an error, and the old code page stays.
        /// </summary>
        public int CodePage
        {
            get
            {
                return codePage;
            }
            set
            {
                try
                {
                    Encoding.GetEncoding(value);
                    codePage = value;
                }
                catch (System.Exception ex)
                {
                    FHTrace.Write(ex);
                    RaiseFHMessageError(string.Empty, ex);
                }
            }
        }

        public bool Override {
            get {
                return overrideExisting;
            }
            set {
                overrideExisting = value;
            }
        }

        public bool Append {
            get {
                return append;
            }
            set {
                append = value;
            }
        }

        public bool AddNewline {
            get {
                return addNewline;
            }
            set {
                addNewline = value;
            }
        }

        public string ReturnType
        {
            get
            {
                return returnType;
            }
            set
            {
                returnType = value;
                // Anything but exactly "String" or "RAW", including null or "string", is stored as
                // "RAW".
                if (returnType != "String" && returnType != "RAW")
                {
                    returnType = "RAW";
                }
                if (returnType == "String")
                {
                    m_DataTypeOUT = DataType.String;
                    return;
                }
                m_DataTypeOUT = DataType.RAW;
            }
        }

        private bool overrideExisting;
        private bool append;
        private bool addNewline;
        private string direction = string.Empty;
        private string changePathTo = string.Empty;
        /// <summary>
        /// New instances start in binary mode.
        /// </summary>
        private bool binary = true;
        /// <summary>
        /// Text mode defaults to the system's default ANSI code page.
        /// </summary>
        private int codePage = Encoding.Default.CodePage;
        private string returnType = "RAW";
    }
}
