/*
 * Reads and writes delimited, fixed-width and line-based text files through the adapter base
 * class. Reading starts in Read(MaxRows, bFirst): it skips leading lines, stores header and footer
 * lines in flow parameters and optionally maps column headings to fields, then pulls records from
 * RawRead. RawRead splits the lines supplied by RawReadLine (and ReadCustomLine for user-defined
 * line breaks) according to Delimitation. Writing goes through Write, which keeps one cached
 * StreamWriter per resolved file name and emits header lines, column names and rows via WriteRow
 * and Format; CloseWriter then appends footers and may prepend header lines by rewriting the file.
 * Reader state (m_StreamReader, m_CurrentAppendLine, the footer fields) carries over between calls
 * and is reset by CloseReader and CleanUp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;
using System.Linq;

namespace TelveRio.Core.Adapter
{
    #region LineBasedOption

    /// <summary>
    /// Chooses how RawRead finds record boundaries when Delimitation is LineBased; SaveXML stores
    /// the member name and LoadXML reads it back.
    /// </summary>
    public enum LineBasedOption
    {
        /// <summary>
        /// A record is a run of "name, separator, content" lines and ends at the first field name
        /// that repeats within it.
        /// </summary>
        FieldNames,
        /// <summary>
        /// Records are bounded by lines equal to LineBasedStartTag and LineBasedEndTag; a name
        /// repeated inside one record is merged according to LineBasedStartEndTagOption.
        /// </summary>
        StartEndTag,
        /// <summary>
        /// A record spans exactly as many lines as there are configured fields, one value per line.
        /// </summary>
        FixedLines
    }
    /// <summary>
    /// Consulted only in StartEndTag mode, when the same field name occurs twice inside one record.
    /// </summary>
    public enum LineBasedStartEndTagOption
    {
        /// <summary>
        /// If a field name occurs multiple times between one record the contents are appended by a delimiter
        /// </summary>
        Append,
        /// <summary>
        /// If a field name occurs multiple times between one record the content of the last occurance is valid
        /// </summary>
        UseLast
    }

    #endregion
    /// <summary>
    /// CSV file adapter
    /// </summary>
    public class TextFileAdapter : BaseAdapter
    {
        /// <summary>
        /// Names of flow parameters, one per header line. On read, each line's text is stored in
        /// the named parameter; on write, each parameter's string becomes a line. Null when LoadXML
        /// found no non-empty names.
        /// </summary>
        internal List<string> m_HeaderLines;
        /// <summary>
        /// Names of flow parameters for the last lines of the file. ReadFooterLines fills them from
        /// the end of the file on read, and CloseWriter appends them on write; null when none are
        /// configured.
        /// </summary>
        internal List<string> m_FooterLines;
        /// <summary>
        /// Temporary test outputs and downloaded copies that Dispose deletes.
        /// </summary>
        private List<string> m_TempFiles = new List<string>();
        /// <summary>
        /// Set by ReplaceParameterNextRow. In later Write calls it moves re-resolving the file name
        /// to after the file-switch check, so a new name takes effect one call later.
        /// </summary>
        private bool m_bFilenameByParameter;
        /// <summary>
        /// While true, a missing input file makes RawReadLine throw. GetFirstLinesSplit clears it
        /// so that a preview returns null instead, and CleanUp sets it back.
        /// </summary>
        private bool m_bFirstRecordRead = true;
        /// <summary>
        /// The one open reader. Null means the next RawReadLine opens the file from its start,
        /// which is why several methods call CloseReader and then RawReadLine to restart a pass.
        /// </summary>
        private StreamReader m_StreamReader;
        /// <summary>
        /// Open writers keyed by upper-cased full path, so rows sent to the same file under another
        /// case or a relative form reuse one writer. CloseWriter finishes every entry and then
        /// drops the table.
        /// </summary>
        private Hashtable m_WriteFiles;
        /// <summary>
        /// One-line lookahead: a line that RawRead read while looking for the end of a record but
        /// that belongs to the next one. The next RawRead call consumes it before reading again.
        /// </summary>
        private string m_CurrentAppendLine;
        /// <summary>
        /// Remaining lines after the footer start, read in one go by GetFooterLine and handed out
        /// front first.
        /// </summary>
        private List<string> m_SkipFooterLines;
        /// <summary>
        /// Set when a multi-line record reached end of input while it was being assembled; the next
        /// RawRead then closes the reader and returns null instead of reading on.
        /// </summary>
        private bool m_bPreSkipFooterLines;
        /// <summary>
        /// Line-based reading only: true during the first pass, which returns field names instead
        /// of values; after that pass the file is reopened for the data.
        /// </summary>
        private bool m_bFirstIsHeaderLine;
        private StreamWriter m_StreamWriter;
        /// <summary>
        /// Filename as it was at InitStep, restored by CleanUp after a write run because test runs
        /// redirect Filename to a temporary file.
        /// </summary>
        private string m_OriginalFileName = string.Empty;
        /// <summary>
        /// Local temporary copy of an http or https source, reused while the file exists and
        /// forgotten when a read definition's Filename changes.
        /// </summary>
        private string m_DownloadedFilename = string.Empty;
        /// <summary>
        /// Byte offset where the footer lines begin, or -1 when no footer scan has been done on the
        /// current reader.
        /// </summary>
        private long m_FooterStartPosition = -1;
        /// <summary>
        /// Resolved name of the file actually being written. ShowResults and GetFirstLines open it,
        /// and in test runs GetStreamReader reads it in place of a later step's input with the same
        /// Filename.
        /// </summary>
        private string m_TestingFilename = string.Empty;
        /// <summary>
        /// The file that m_StreamWriter currently writes; Write compares it with the newly resolved
        /// name to detect a switch.
        /// </summary>
        private string m_CurrentFileNameWriting = string.Empty;
        private string m_Filename = string.Empty;
        /// <summary>
        /// Suppresses the line break before the first row written to a file that was newly opened
        /// after a switch, since headings already end with one.
        /// </summary>
        private bool m_bFirstWriteLine;
        /// <summary>
        /// Set while GetFirstLines runs so that GetStreamReader opens the named file and skips the
        /// lookup of earlier test outputs.
        /// </summary>
        private bool m_bDoGetFirstLines;
        /// <summary>
        /// For each field, the index of its column in a record, or -1 when no heading matched.
        /// Built in Read only with AllowDynamicColumns on delimited files that have a heading row.
        /// </summary>
        private int[] m_FieldColVal;

        /// <summary>
        /// Probe size in characters: a file of at least this many bytes must contain a line break
        /// within its first MaxReadLineLength characters, or RawReadLine refuses it.
        /// </summary>
        private int m_MaxReadLineLength = 32768;
        private bool m_FirstLineFieldNames;
        private bool m_AllowDynamicColumns;
        /// <summary>
        /// Empty means the Delimiter getter works out a default on first access.
        /// </summary>
        private string m_Delimiter = string.Empty;
        /// <summary>
        /// Kept in the padded five-character form produced by the TextDelimiter setter.
        /// </summary>
        private string m_TextDelimiter = string.Empty;
        private bool m_QuoteTextDelimiter = true;
        private bool m_CheckColumnDelimiterWithinQuotationMarks = true;
        private Delimitation m_Delimitation;
        private LineBreaks m_LineBreak;
        /// <summary>
        /// Used only when LineBreak is UserDefinedChar; the NewLine getter returns fixed strings
        /// for Default and Unix.
        /// </summary>
        private string m_NewLine = string.Empty;
        private bool m_AddNewLineAtEndOfFile;
        [Description("Use field format also for column header")]
        [DefaultValue(false)]
        private bool m_UseFieldFormatForColumnHeader;
        private int m_SkipFirstLines;
        private bool m_SkipEmptyLines;
        private bool m_AllowLineBreaksInColumns;
        private bool m_ReplaceLineBreaks;
        private string m_ReplaceLineBreaksWith = string.Empty;
        private bool m_AppendToFile;
        /// <summary>
        /// When appending to a file that already exists, column headings are written again only if
        /// this is false.
        /// </summary>
        private bool m_SuppressColumnHeadings = true;
        /// <summary>
        /// With true, header lines are not written at the start but inserted by CloseWriter after
        /// all rows, so their parameters are read once the run is done.
        /// </summary>
        private bool m_WriteHeaderAtEndOfProcessing = true;
        /// <summary>
        /// With true, quoting and quote removal apply to String fields only.
        /// </summary>
        private bool m_UseOnlyForString = true;
        private bool m_QuoteColumnHeadings;
        private bool m_IgnoreEmptyFields;
        private bool m_SuppressEmptyHeadersFooters;
        private bool m_WriteUTFwithoutBOM;
        private LineBasedStartEndTagOption m_LineBasedStartEndTagOption = LineBasedStartEndTagOption.Append;
        /// <summary>
        /// Placed between the contents of a repeated field name when LineBasedStartEndTagOption is
        /// Append.
        /// </summary>
        private string m_LineBasedMultipleFieldDelimiter = "-FH-";
        private bool m_LineBasedSkipEmptyFields;
        private bool m_LineBasedEachRowContainsFieldNames = true;
        /// <summary>
        /// Separates the field name from its content on each line of line-based files.
        /// </summary>
        private string m_LineBasedFieldContentSeparator = ":";
        private LineBasedOption m_LineBasedOption;
        private string m_LineBasedStartTag = string.Empty;
        private string m_LineBasedEndTag = string.Empty;
        private bool m_LineBasedStartEndTagIgnoreCase = true;

        #region Constructor / Dispose

        /// <summary>
        /// Declares the adapter able to work in both work modes and both directions, takes its
        /// description text from RM.GetString, then applies the default flags.
        /// </summary>
        public TextFileAdapter()
        {
            m_HandleWork = AdapterWork.Both;
            m_HandleDirection = AdapterDirection.Both;
            m_Description = RM.GetString("TextFileAdapter_1000");
            InitDefaultParameters();
        }

        /// <summary>
        /// Routes finalization through Dispose, which closes the reader and removes the temporary
        /// files.
        /// </summary>
        ~TextFileAdapter()
        {
            Dispose();
        }

        /// <summary>
        /// The reader is closed before the deletions because it may still hold one of those files,
        /// such as a downloaded copy, open.
        /// </summary>
        public void Dispose()
        {
            CloseReader();

            // Files that no longer exist are passed over, so a second Dispose does not fail here.
            foreach (string filename in m_TempFiles)
            {
                if (File.Exists(filename)) File.Delete(filename);
            }

            base.Dispose();
        }

        /// <summary>
        /// Liefert den aktuellen sinnvollen Dateinamen wie er benutzt wird
        /// </summary>
        /// <returns></returns>
        public override string CurrentProcessingFilename()
        {
            // Filename with flow parameters substituted by ReplaceParameter, the same form the
            // reading and writing code opens.
            return ReplaceParameter(Filename);
        }

        #endregion

        #region Init

        public override void InitDefaultParameters()
        {
            // Sets the base-adapter flags that let unknown columns become fields and allow
            // repeated field names, and turns off nested structures.
            AllowAutoAddedFields = true;
            m_AllowMultiFieldNames = true;
            m_AllowSubStructures = false;
        }

        public override Field NewField()
        {
            TextFileAdapterField field = new TextFileAdapterField();
            // Fixed-length files cut values by width, so a new field starts with ten characters;
            // in other modes Length stays as TextFileAdapterField sets it.
            if (Delimitation == Delimitation.FixLength) field.Length = 10;

            return field;
        }

        public override void CleanUp(bool bInit)
        {
            // Only after a write run, not during initialization, is the name redirected by
            // InitStep put back.
            if (IsWriteMode() && !bInit && m_OriginalFileName.Length != 0)
            {
                m_Filename = m_OriginalFileName;
            }

            // The base clean-up runs first; CloseWriter then still appends footers and deferred
            // header lines to every open file, so a write run's files are completed here.
            base.CleanUp(bInit);
            CloseReader();
            CloseWriter();
            // Lookahead, footer buffers and the first-record flag are reset so the next read
            // starts a fresh pass.
            m_CurrentAppendLine = null;
            m_SkipFooterLines = null;
            m_FooterStartPosition = -1;
            m_bFirstRecordRead = true;
            m_bPreSkipFooterLines = false;
        }
        #endregion


        #region Dialog / Ansicht


        protected override DialogResult ShowConfigDialog()
        {
            DialogResult Result;
            TextFileAdapterConfig frm = new TextFileAdapterConfig();
            frm.Adapter = this;
            Result = DialogResult.None;
            // A failure while showing the dialog is traced and shown in a message box, and
            // DialogResult.None is returned.
            try
            {
                Result = frm.ShowDialog();
            }
            catch (Exception ex)
            {
                FHTrace.Write(ex);

                MessageBox.Show(ex.Message, Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return Result;
        }

        public override void ShowResults(bool bNoRun, string step = "")
        {
            string fileName = string.Empty;

            // Write definitions show the file produced by the last run, falling back to the
            // resolved Filename before any run has set m_TestingFilename.
            if (Definition.DefinitionType == DefinitionType.Write)
            {
                fileName = ReplaceParameter(m_TestingFilename);

                if (fileName.Length == 0) fileName = ReplaceParameter(Filename);

                // The view opens only when both start and end work ran and at least one row was
                // written; otherwise a message box explains and returns.
                if (HasStartWork && HasEndWork)
                {
                    if (m_Rows == 0)
                    {
                        MessageBox.Show(string.Format(RM.GetString("TextFileAdapter_1012"), fileName), Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
                else
                {
                    MessageBox.Show(RM.GetString("TextFileAdapter_1001"), Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }
            else
            {
                // Read definitions show the input file itself.
                fileName = ReplaceParameter(Filename);
            }
            // The viewer is non-modal and registered in Config.ResultWindows; a missing file shows
            // an error box instead.
            if (File.Exists(fileName))
            {
                TextFileAdapterViewer frm = new TextFileAdapterViewer();
                frm.Step = step;
                frm.Filename = fileName;
                frm.Adapter = this;
                frm.Show(Config.Designer);

                Config.ResultWindows.Add(frm);
            }
            else
            {
                MessageBox.Show(string.Format(RM.GetString("TextFileAdapter_1002"), fileName), Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Ein Adapter liest seine Einstellungen aus dem XML Node
        /// </summary>
        /// <param name="node"></param>
        public override void LoadXML(XmlNode node)
        {
            // Settings are loaded after the base adapter's. Most elements fall back to the current
            // property value, so an absent element keeps what is already set; a few use fixed
            // fallbacks such as an empty file name, SkipFirstLines 0 and delimitation 0.
            // Delimitation must be set before the line-based block and LineBreak before NewLine.
            base.LoadXML(node);

            if (node == null) return;

            // Aktueller Node
            XmlNode n = null;
            XmlNode cn = node;

            // Laden ...
            n = cn.SelectSingleNode("filename"); Filename = GetNodeValue(n, "");
            n = cn.SelectSingleNode("WriteUTFwithoutBOM"); WriteUTFwithoutBOM = GetNodeValueBoolean(n, WriteUTFwithoutBOM);
            n = cn.SelectSingleNode("AppendToFile"); AppendToFile = GetNodeValueBoolean(n, AppendToFile);
            n = cn.SelectSingleNode("SuppressColumnHeadings"); SuppressColumnHeadings = GetNodeValueBoolean(n, SuppressColumnHeadings);
            n = cn.SelectSingleNode("firstlinefieldnames"); FirstLineFieldNames = GetNodeValueBoolean(n, FirstLineFieldNames);
            n = cn.SelectSingleNode("AllowDynamicColumns"); AllowDynamicColumns = GetNodeValueBoolean(n, AllowDynamicColumns);
            n = cn.SelectSingleNode("delimiter"); string sDelimiter = GetNodeValue(n, Delimiter);
            // SaveXML writes the delimiter as "[" + Delimiter + "]"; one character is stripped
            // from each end when the text is longer than two, so "[;]" gives ";", while values of
            // two characters or fewer are taken as they stand.
            if (sDelimiter.Length > 2)
            {
                Delimiter = sDelimiter.Substring(1, sDelimiter.Length - 2);
            }
            else
            {
                Delimiter = sDelimiter;
            }
            // The TextDelimiter setter pads this value to five characters; a saved padded value
            // such as "\"abc\"" passes through unchanged.
            n = cn.SelectSingleNode("textdelimiter"); TextDelimiter = GetNodeValue(n, "");
            // For read definitions a missing element means false; write definitions keep the
            // current value, which starts as true.
            n = cn.SelectSingleNode("QuoteTextDelimiter"); if (Definition.DefinitionType == DefinitionType.Read) QuoteTextDelimiter = GetNodeValueBoolean(n, false); else QuoteTextDelimiter = GetNodeValueBoolean(n, QuoteTextDelimiter);
            n = cn.SelectSingleNode("UseOnlyForString"); UseOnlyForString = GetNodeValueBoolean(n, true);
            n = cn.SelectSingleNode("QuoteColumnHeadings"); QuoteColumnHeadings = GetNodeValueBoolean(n, QuoteColumnHeadings);
            n = cn.SelectSingleNode("IgnoreEmptyFields"); IgnoreEmptyFields = GetNodeValueBoolean(n, false);
            n = cn.SelectSingleNode("CheckColumnDelimiterWithinQuotationMarks"); CheckColumnDelimiterWithinQuotationMarks = GetNodeValueBoolean(n, CheckColumnDelimiterWithinQuotationMarks);
            // Delimitation is stored as its integer value; a missing element gives member 0.
            n = cn.SelectSingleNode("delimitation"); Delimitation = (Delimitation)GetNodeValueInteger(n, 0);

            if (Delimitation == Delimitation.LineBased)
            {
                // SaveXML writes the member name of LineBasedOption here.
                n = cn.SelectSingleNode("LineBasedOption"); LineBasedOption = (LineBasedOption)GetNodeValueEnum(n, typeof(LineBasedOption), (int)LineBasedOption);

                if (LineBasedOption == LineBasedOption.StartEndTag)
                {
                    n = cn.SelectSingleNode("LineBasedStartEndTagIgnoreCase"); LineBasedStartEndTagIgnoreCase = GetNodeValueBoolean(n, LineBasedStartEndTagIgnoreCase);
                    n = cn.SelectSingleNode("LineBasedStartTag"); LineBasedStartTag = GetNodeValueString(n, LineBasedStartTag);
                    n = cn.SelectSingleNode("LineBasedEndTag"); LineBasedEndTag = GetNodeValueString(n, LineBasedEndTag);
                    n = cn.SelectSingleNode("LineBasedStartEndTagOption"); LineBasedStartEndTagOption = (LineBasedStartEndTagOption)GetNodeValueEnum(n, typeof(LineBasedStartEndTagOption), (int)LineBasedStartEndTagOption);
                    n = cn.SelectSingleNode("LineBasedMultipleFieldDelimiter"); LineBasedMultipleFieldDelimiter = GetNodeValueString(n, LineBasedMultipleFieldDelimiter);
                }
                n = cn.SelectSingleNode("LineBasedEachRowContainsFieldNames"); LineBasedEachRowContainsFieldNames = GetNodeValueBoolean(n, LineBasedEachRowContainsFieldNames);
                n = cn.SelectSingleNode("LineBasedFieldContentSeparator"); LineBasedFieldContentSeparator = GetNodeValueString(n, LineBasedFieldContentSeparator);
                n = cn.SelectSingleNode("LineBasedSkipEmptyFields"); LineBasedSkipEmptyFields = GetNodeValueBoolean(n, LineBasedSkipEmptyFields);
            }

            n = cn.SelectSingleNode("UseFieldFormatForColumnHeader"); UseFieldFormatForColumnHeader = GetNodeValueBoolean(n, UseFieldFormatForColumnHeader);

            //Zeilen
            n = cn.SelectSingleNode("SkipFirstLines"); SkipFirstLines = GetNodeValueInteger(n, 0);
            n = cn.SelectSingleNode("SkipEmptyLines"); SkipEmptyLines = GetNodeValueBoolean(n, SkipEmptyLines);
            n = cn.SelectSingleNode("AddNewLineAtEndOfFile"); AddNewLineAtEndOfFile = GetNodeValueBoolean(n, false);
            // The flow's version text decides the format: versions comparing above "4.0.4" as
            // strings store LineBreak by name with any user-defined sequence in a Value attribute,
            // and older ones store a Base64 "newline" element, with "\r\n" used when it is
            // missing.
            if (Definition.Flow.Version.CompareTo("4.0.4") > 0)
            {
                n = cn.SelectSingleNode("LineBreak");
                LineBreak = (LineBreaks)GetNodeValueEnum(n, typeof(LineBreaks), (int)LineBreak);
                if (LineBreak == LineBreaks.UserDefinedChar)
                {
                    // Only a user-defined break needs its sequence stored; the NewLine getter
                    // supplies Default and Unix.
                    NewLine = GetNodeAttributeString(n, "Value", NewLine);
                }
            }
            else
            {
                n = cn.SelectSingleNode("newline");
                string sNewLine = GetNodeValue(n);
                if (sNewLine != null)
                {
                    NewLine = Encoding.Default.GetString(Convert.FromBase64String(sNewLine));
                }
                else
                {
                    NewLine = "\r\n";
                }
            }
            n = cn.SelectSingleNode("AllowLineBreaksInColumns"); AllowLineBreaksInColumns = GetNodeValueBoolean(n, AllowLineBreaksInColumns);
            n = cn.SelectSingleNode("ReplaceLineBreaks"); ReplaceLineBreaks = GetNodeValueBoolean(n, ReplaceLineBreaks);
            n = cn.SelectSingleNode("ReplaceLineBreaksWith"); ReplaceLineBreaksWith = GetNodeValueString(n, ReplaceLineBreaksWith);

            // Restored as saved, so the probe in RawReadLine uses the same limit after a reload.
            n = cn.SelectSingleNode("MaxReadLineLength"); MaxReadLineLength = GetNodeValueInteger(n, MaxReadLineLength);

            //Überschriften und Footer
            n = cn.SelectSingleNode("Headers");
            // Only non-empty Line values are kept; a Headers element without usable lines leaves
            // m_HeaderLines null, which the rest of the class treats as having no header lines.
            if (n != null)
            {
                WriteHeaderAtEndOfProcessing = GetNodeAttributeBoolean(n, "WriteHeaderAtEndOfProcessing", WriteHeaderAtEndOfProcessing);
                m_HeaderLines = new List<string>();
                foreach (XmlNode n2 in n.SelectNodes("Line"))
                {
                    string Value = GetNodeValue(n2, "");
                    if (Value.Length > 0) m_HeaderLines.Add(Value);
                }
                if (m_HeaderLines.Count == 0) m_HeaderLines = null;
            }
            n = cn.SelectSingleNode("Footers");
            // Footers follow the same rule as headers: a null list means no footer scan on read
            // and no footer output on write.
            if (n != null)
            {
                m_FooterLines = new List<string>();
                foreach (XmlNode n2 in n.SelectNodes("Line"))
                {
                    string Value = GetNodeValue(n2, "");
                    if (Value.Length > 0) m_FooterLines.Add(Value);
                }
                if (m_FooterLines.Count == 0) m_FooterLines = null;
            }
            n = cn.SelectSingleNode("SuppressEmptyHeadersFooters"); SuppressEmptyHeadersFooters = GetNodeValueBoolean(n, SuppressEmptyHeadersFooters);
        }

        /// <summary>
        /// Ein Adapter soll seine Einstellungen komplett im XML Node speichern
        /// </summary>
        /// <param name="node"></param>
        public override void SaveXML(XmlNode node)
        {
            // Children go into CurrentNode rather than the passed node, and nothing is written
            // when either is null. Several elements are written only where they apply: filename
            // when non-empty, WriteUTFwithoutBOM for write definitions, quoting settings when a
            // text delimiter is set, and line-based settings for LineBased files.
            base.SaveXML(node);

            if (node == null) return;
            XmlNode cn = CurrentNode;
            if (cn == null) return;

            // Aktueller Node
            XmlNode n = null;

            // Speichern ...
            if (Filename.Length > 0)
            {
                n = CreateNode("filename", Filename);
                cn.AppendChild(n);
            }
            if (Definition.DefinitionType == DefinitionType.Write)
            {
                n = CreateNode("WriteUTFwithoutBOM", WriteUTFwithoutBOM);
                cn.AppendChild(n);
            }
            n = CreateNode("AppendToFile", AppendToFile); cn.AppendChild(n);
            n = CreateNode("SuppressColumnHeadings", SuppressColumnHeadings); cn.AppendChild(n);
            n = CreateNode("firstlinefieldnames", FirstLineFieldNames); cn.AppendChild(n);
            n = CreateNode("AllowDynamicColumns", AllowDynamicColumns); cn.AppendChild(n);
            n = CreateNode("UseFieldFormatForColumnHeader", UseFieldFormatForColumnHeader); cn.AppendChild(n);
            // Brackets keep a delimiter such as a space or tab intact in the element text; LoadXML
            // strips them again.
            n = CreateNode("delimiter", "[" + Delimiter + "]"); cn.AppendChild(n);
            // Without a text delimiter these settings are left out, and LoadXML then uses its own
            // fallbacks, for example QuoteTextDelimiter false for read definitions and
            // UseOnlyForString true.
            if (TextDelimiter.Length != 0)
            {
                n = CreateNode("QuoteTextDelimiter", QuoteTextDelimiter); cn.AppendChild(n);
                n = CreateNode("textdelimiter", TextDelimiter); cn.AppendChild(n);
                n = CreateNode("QuoteColumnHeadings", QuoteColumnHeadings); cn.AppendChild(n);
                n = CreateNode("UseOnlyForString", UseOnlyForString); cn.AppendChild(n);
                n = CreateNode("IgnoreEmptyFields", IgnoreEmptyFields); cn.AppendChild(n);
                n = CreateNode("CheckColumnDelimiterWithinQuotationMarks", CheckColumnDelimiterWithinQuotationMarks); cn.AppendChild(n);
            }
            // Stored as an integer to match the GetNodeValueInteger call in LoadXML.
            n = CreateNode("delimitation", Convert.ToInt32(Delimitation)); cn.AppendChild(n);

            if (Delimitation == Delimitation.LineBased)
            {
                n = CreateNode("LineBasedOption", LineBasedOption.ToString()); cn.AppendChild(n);

                if (LineBasedOption == LineBasedOption.StartEndTag)
                {
                    n = CreateNode("LineBasedStartEndTagIgnoreCase", LineBasedStartEndTagIgnoreCase); cn.AppendChild(n);
                    n = CreateNode("LineBasedStartTag"); SetNodeValueString(n, LineBasedStartTag); cn.AppendChild(n);
                    n = CreateNode("LineBasedEndTag"); SetNodeValueString(n, LineBasedEndTag); cn.AppendChild(n);
                    n = CreateNode("LineBasedStartEndTagOption", LineBasedStartEndTagOption.ToString()); cn.AppendChild(n);
                    n = CreateNode("LineBasedMultipleFieldDelimiter"); SetNodeValueString(n, LineBasedMultipleFieldDelimiter); cn.AppendChild(n);
                }
                n = CreateNode("LineBasedEachRowContainsFieldNames", LineBasedEachRowContainsFieldNames); cn.AppendChild(n);
                n = CreateNode("LineBasedFieldContentSeparator"); SetNodeValueString(n, LineBasedFieldContentSeparator); cn.AppendChild(n);
                n = CreateNode("LineBasedSkipEmptyFields", LineBasedSkipEmptyFields); cn.AppendChild(n);
            }

            n = CreateNode("SkipFirstLines", SkipFirstLines); cn.AppendChild(n);
            n = CreateNode("SkipEmptyLines", SkipEmptyLines); cn.AppendChild(n);
            n = CreateNode("AddNewLineAtEndOfFile", AddNewLineAtEndOfFile); cn.AppendChild(n);
            // LineBreak is written by name and a user-defined sequence as its Value attribute; the
            // Base64 newline element that LoadXML also accepts is not written by this method.
            n = CreateNode("LineBreak", LineBreak.ToString()); cn.AppendChild(n);
            if (LineBreak == LineBreaks.UserDefinedChar)
            {
                SetNodeAttributeString(n, "Value", NewLine);
            }
            n = CreateNode("AllowLineBreaksInColumns", AllowLineBreaksInColumns); cn.AppendChild(n);
            n = CreateNode("ReplaceLineBreaks", ReplaceLineBreaks); cn.AppendChild(n);
            n = CreateNode("ReplaceLineBreaksWith"); SetNodeValueString(n, ReplaceLineBreaksWith); cn.AppendChild(n);

            n = CreateNode("MaxReadLineLength", MaxReadLineLength); cn.AppendChild(n);

            XmlNode n2;
            // Empty or null lists are omitted, and the WriteHeaderAtEndOfProcessing attribute is
            // written only for write definitions.
            if (m_HeaderLines != null && m_HeaderLines.Count != 0)
            {
                n = CreateNode("Headers");
                if (Definition.DefinitionType == DefinitionType.Write)
                    SetNodeAttribute(n, "WriteHeaderAtEndOfProcessing", WriteHeaderAtEndOfProcessing);
                foreach (string Value in m_HeaderLines)
                {
                    n2 = CreateNode("Line", Value);
                    n.AppendChild(n2);
                }
                cn.AppendChild(n);
            }
            if (m_FooterLines != null && m_FooterLines.Count != 0)
            {
                n = CreateNode("Footers");
                foreach (string Value in m_FooterLines)
                {
                    n2 = CreateNode("Line", Value);
                    n.AppendChild(n2);
                }
                cn.AppendChild(n);
            }
            n = CreateNode("SuppressEmptyHeadersFooters", SuppressEmptyHeadersFooters); cn.AppendChild(n);
        }
        #endregion

        #region Hilfsroutinen

        public override void InitStep()
        {
            base.InitStep();
            // Kept so that CleanUp can restore the name after a test run has redirected it.
            m_OriginalFileName = Filename;

            // In test runs of a writing adapter the output goes to a temporary path that keeps the
            // original extension, or ".txt" when there is none; for example "out.csv" with a
            // temporary file "tmp12.tmp" becomes "tmp12.csv" in that temporary directory. The path
            // is registered for deletion by Dispose.
            if (BaseAdapter.OnlyTest && this.IsWriteMode())
            {
                String file = Config.GetTempFileName();
                String fileExtension = Path.GetExtension(Filename);
                if (fileExtension == null || fileExtension.Length == 0) fileExtension = ".txt";
                Filename = Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file)) + fileExtension;
                this.m_TempFiles.Add(Filename);
            }
        }

        public override void InitWork()
        {
            base.InitWork();
        }

        public override void ReplaceParameterNextRow()
        {
            // The flag alone is set here; Write reads it to decide when the file name is resolved
            // again.
            m_bFilenameByParameter = true;
        }

        private bool MatchesColumnName(int index, String colName)
        {
            // A heading matches a field by its name ignoring case, or by one of the ';'-separated
            // aliases in NameAlias. Aliases without '*' are compared ignoring case; aliases with
            // '*' are patterns whose first piece must begin the heading unless the alias starts
            // with '*', and whose later pieces must occur in order. For example "CUST*NO" matches
            // "CUSTOMER_NO", and "*NAME" matches any heading containing "NAME".
            TextFileAdapterField field = (TextFileAdapterField)this.Fields[index];
            if(String.Compare(field.Name, colName, true) == 0)
            {
                return true;
            }
            else
            {
                if(field.NameAlias.Length > 0)
                {
                    // Upper-casing once lets the pattern pieces, also upper-cased, be tested with
                    // ordinal StartsWith and IndexOf.
                    colName = colName.ToUpper();
                    foreach(String str in field.NameAlias.Split(new char[] { ';' }))
                    {
                        String s = str.Trim();
                        if(!s.Contains("*")){
                            if (String.Compare(s, colName, true) == 0)
                            {
                                return true;
                            }
                            continue;
                        }

                        bool matches = true;
                        bool firstTime = true;
                        int searchingFrom = 0;
                        foreach (String part in s.ToUpper().Split(new char[] { '*' }))
                        {
                            // Empty pieces come from a leading, trailing or doubled '*'; a leading
                            // one clears firstTime so the next piece may occur anywhere rather
                            // than at the start.
                            if (part.Length == 0)
                            {
                                firstTime = false;
                                continue;
                            }
                            if(firstTime) 
                            {
                                firstTime = false;
                                if (!colName.StartsWith(part)) 
                                {
                                    matches = false; 
                                    break;
                                }
                                continue;                            
                            }
                            // Each later piece is searched from just after the previous match,
                            // which keeps the pieces in order.
                            searchingFrom = colName.IndexOf(part, searchingFrom);
                            if (searchingFrom < 0)
                            {
                                matches = false;
                                break;
                            }
                            searchingFrom += part.Length;
                        }

                        // A failed pattern moves on to the next alias; the field fails only when
                        // no alias matches.
                        if (!matches) continue;

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// CloseReader
        /// </summary>
        private void CloseReader()
        {
            // Besides the reader, the buffered footer lines and the footer start are dropped, so
            // the next pass scans the footer again. m_CustomLineBreakBuffer is not cleared here;
            // code that reopens the file clears it before calling GetStreamReader.
            if (m_StreamReader != null)
            {
                m_StreamReader.Close();
                m_StreamReader.Dispose();
                m_StreamReader = null;
            }
            if (m_SkipFooterLines != null)
            {
                m_SkipFooterLines.Clear();
                m_SkipFooterLines = null;
            }
            m_FooterStartPosition = -1;
        }

        private StreamWriter GetWriteOpenedStreamWriter(string filename)
        {
            // The table is created on first use, and the key is the upper-cased full path, so
            // "a.csv" and ".\A.CSV" in the same directory find the same writer; null means no
            // writer is open for that file.
            if (m_WriteFiles == null)
            {
                m_WriteFiles = new Hashtable();
            }
            StreamWriter res;
            string fn = Path.GetFullPath(filename).ToUpper();
            res = null;
            if (m_WriteFiles.Contains(fn))
                res = (StreamWriter)m_WriteFiles[fn];
            return res;
        }

        internal StreamWriter GetStreamWriter(string filename, bool Append, bool cacheIt = true)
        {
            StreamWriter sw = null;
            // With caching, an open writer for the same file is returned as is, keeping its
            // position and encoding.
            if (cacheIt)
            {
                sw = GetWriteOpenedStreamWriter(filename);
                if (sw != null) return sw;
            }
            System.Text.Encoding enc = null;
            // Unicode code pages get explicit encodings whose byte order mark flag is the inverse
            // of WriteUTFwithoutBOM: 65001 is UTF-8, 12000 and 12001 are UTF-32 little- and
            // big-endian, 1200 and 1201 are UTF-16 little- and big-endian. Any other page comes
            // from Encoding.GetEncoding without that choice.
            if (CodePage == 65001)
            {
                enc = new System.Text.UTF8Encoding(!WriteUTFwithoutBOM);
            }
            else if (CodePage == 12000)
            {
                enc = new System.Text.UTF32Encoding(false, !WriteUTFwithoutBOM);
            }
            else if (CodePage == 12001)
            {
                enc = new System.Text.UTF32Encoding(true, !WriteUTFwithoutBOM);
            }
            else if (CodePage == 1200)
            {
                enc = new System.Text.UnicodeEncoding(false, !WriteUTFwithoutBOM);
            }
            else if (CodePage == 1201)
            {
                enc = new System.Text.UnicodeEncoding(true, !WriteUTFwithoutBOM);
            }
            else
            {
                enc = System.Text.Encoding.GetEncoding(CodePage);
            }

            string FullFilename = Path.GetFullPath(filename);
            // Uncached writers, such as the one CloseWriter uses to prepend header lines, are
            // neither recorded in CreatedFiles nor put in the table, so CloseWriter's loop does
            // not finish them a second time.
            if (cacheIt && !CreatedFiles.Contains(FullFilename))
                CreatedFiles.Add(FullFilename);

            // With Append true, existing content is kept and new text goes after it.
            sw = new StreamWriter(filename, Append, enc);

            if (cacheIt)
            {
                // Keyed like the lookup in GetWriteOpenedStreamWriter, by upper-cased full path.
                m_WriteFiles.Add(FullFilename.ToUpper(), sw);
            }

            return sw;
        }

        internal StreamReader GetStreamReader(string filename, bool bTryToOpenExistingFileName = false)
        {
            string fileName = filename;

            // Local paths may be replaced by an earlier step's test output; http and https
            // addresses are downloaded to a temporary file; in both cases null is returned when
            // the final path does not exist.
            if (!filename.StartsWith("http://", System.StringComparison.CurrentCultureIgnoreCase) && !filename.StartsWith("https://", System.StringComparison.CurrentCultureIgnoreCase))
            {
                // The redirection is skipped for GetFirstLines previews and for callers asking for
                // the named file itself.
                if (!bTryToOpenExistingFileName && !m_bDoGetFirstLines)
                {
                    // In test runs with several steps, earlier steps are searched from the nearest
                    // one back for a TextFileAdapter whose Filename matches this one ignoring case
                    // and surrounding spaces; that step wrote to a temporary file, and its
                    // m_TestingFilename is read instead.
                    if (BaseAdapter.OnlyTest && Definition.Flow.Steps.Count > 1)
                    {
                        if (Definition.Flow.CurrentStep.Index > 0)
                        {
                            for (int i = Definition.Flow.CurrentStep.Index - 1; i >= 0; i--)
                            {
                                foreach (BaseAdapter Adapter in Definition.Flow.Steps[i].DefinitionWrite.Adapters)
                                {
                                    if (Adapter is TextFileAdapter)
                                    {
                                        string
                                            CurrentFileName = Filename.ToUpper().Trim(),
                                            PreviousFileName = ((TextFileAdapter)Adapter).Filename.ToUpper().Trim();

                                        if (CurrentFileName == PreviousFileName)
                                        {
                                            fileName = ((TextFileAdapter)Adapter).m_TestingFilename;
                                            // The break leaves only the adapter loop; the step
                                            // loop continues toward the first step, so when
                                            // several earlier steps write the same name, the file
                                            // of the earliest one is used.
                                            break;
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            else
            {
                // The download happens once per source; later opens reuse the copy while it
                // exists.
                if (m_DownloadedFilename.Length > 0 && File.Exists(m_DownloadedFilename))
                {
                    fileName = m_DownloadedFilename;
                }
                else
                {
                    try
                    {
                        // The request uses the default credentials for the server and for any
                        // proxy, sends a fixed User-Agent header, and holds the whole response in
                        // memory before writing it to a temporary file registered for deletion by
                        // Dispose.
                        WebClient wc = new WebClient();
                        wc.Credentials = CredentialCache.DefaultCredentials;
                        if (wc.Proxy != null)
                            wc.Proxy.Credentials = CredentialCache.DefaultCredentials;
                        wc.Headers.Add("User-Agent", "TelveRio 4.3.8 - https://www.vendor.example");
                        byte[] file = wc.DownloadData(filename);
                        m_DownloadedFilename = Config.GetTempFileName();
                        m_TempFiles.Add(m_DownloadedFilename);
                        File.WriteAllBytes(m_DownloadedFilename, file);
                        wc.Dispose();
                        wc = null;
                        fileName = m_DownloadedFilename;
                    }
                    catch (Exception ex)
                    {
                        // On failure a warning is raised and fileName keeps the address, so the
                        // File.Exists check below fails and null is returned.
                        FHTrace.Write(ex);
                        RaiseFHMessageWarning(string.Format(RM.GetString("HFile_1002"), filename));
                    }
                }
            }
            if (File.Exists(fileName))
            {
                // FileShare.ReadWrite lets the file be read while a writer, for example from an
                // earlier step in the same run, still has it open.
                StreamReader sr = new StreamReader(
                    new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite),
                    Encoding.GetEncoding(CodePage)
                    );
                return sr;
            }
            return null;
        }

        #endregion

        #region Read

        /// <summary>
        /// RawReadLine
        /// </summary>
        /// <returns></returns>
        private string RawReadLine()
        {
            string Line;

            // A null reader starts a new pass: the file is opened and its head checked before the
            // first line is returned.
            if (m_StreamReader == null)
            {
                m_CustomLineBreakBuffer = null;
                string fileName = ReplaceParameter(Filename);
                m_StreamReader = GetStreamReader(fileName);
                if (m_StreamReader != null)
                {
                    // The file length in bytes, capped at MaxReadLineLength, decides whether a
                    // probe is needed; shorter files are accepted as they are.
                    long bufferCopy = m_StreamReader.BaseStream.Length;
                    if (bufferCopy > MaxReadLineLength) bufferCopy = MaxReadLineLength;

                    bool bLongLine = false;
                    // A file of at least MaxReadLineLength bytes must contain a line break within
                    // its first MaxReadLineLength characters. With the default 32768, a
                    // 100000-byte file without a break in that span throws, while a 2000-byte file
                    // with no break at all is accepted.
                    if (bufferCopy >= MaxReadLineLength)
                    {
                        char[] cBuffer = new char[bufferCopy];
                        int result = m_StreamReader.Read(cBuffer, 0, (int)bufferCopy);
                        String sBuffer = new string(cBuffer, 0, result);

                        if (LineBreak == LineBreaks.Default || LineBreak == LineBreaks.Unix)
                        {
                            // For Default and Unix either '\n' or '\r' counts as a break; a
                            // user-defined break must occur as the full NewLine sequence.
                            if (sBuffer.IndexOf("\n") >= 0 || sBuffer.IndexOf("\r") >= 0) bLongLine = true;
                        }
                        else
                        {
                            if (sBuffer.IndexOf(NewLine) >= 0) bLongLine = true;
                        }
                    }
                    else
                    {
                        bLongLine = true;
                    }

                    // The probe consumed text, so the reader is closed, which also resets the
                    // footer state, and reopened at the start of the file.
                    CloseReader();
                    if (bLongLine)
                    {
                        m_StreamReader = GetStreamReader(fileName);
                    }
                    else
                        throw new Exception(string.Format(RM.GetString("TextFileAdapter_1007"), MaxReadLineLength));
                }
                else
                {
                    // A missing file is an error on the first pass; after m_bFirstRecordRead has
                    // been cleared it just ends the data with null.
                    if (m_bFirstRecordRead)
                    {
                        throw new Exception(string.Format(RM.GetString("TextFileAdapter_1008"), fileName));
                    }
                    return null;
                }
            }
            // Fusszeilen am Ende
            if (m_FooterLines != null && m_FooterStartPosition != -1 && m_StreamReader.BaseStream.Position >= m_FooterStartPosition)
            {
                return GetFooterLine();
            }

            Line = string.Empty;
            {
                while ((Line = ReadLine()) != null)
                {
                    // Leerzeilen
                    if (SkipEmptyLines == true)
                    {
                        // With SkipEmptyLines, lines that are empty after Trim are passed over;
                        // the loop returns null at end of input.
                        if (Line.Trim().Length > 0) break;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return Line;
        }

        private string ReadLine()
        {
            // StreamReader.ReadLine ends a line at "\r\n", "\n" or "\r" alike, so Default and Unix
            // read the same way; only a user-defined break needs ReadCustomLine.
            if (LineBreak == LineBreaks.UserDefinedChar)
            {
                return ReadCustomLine();
            }
            else
            {
                return m_StreamReader.ReadLine();
            }
        }

        /// <summary>
        /// Text read past the last user-defined break, carried to the next ReadCustomLine call;
        /// null when nothing is left over.
        /// </summary>
        private string m_CustomLineBreakBuffer = null;

        private string ReadCustomLine()
        {
            // Reads 1024-character blocks into a growing string until NewLine appears, returns the
            // text before it and keeps the rest. With NewLine "|" and input "a|b|", the first call
            // returns "a" and keeps "b|", the second returns "b" and keeps nothing, and the third
            // reads no more characters and returns null.
            char[] buffer = new char[1024];
            int bytesRead;
            string BufferString = null;
            int searchFrom = 0;

            while (true)
            {
                // Left-over text from the previous call is searched before anything new is read.
                if (m_CustomLineBreakBuffer != null)
                {
                    BufferString = m_CustomLineBreakBuffer;
                    m_CustomLineBreakBuffer = null;
                }
                else
                {
                    bytesRead = m_StreamReader.Read(buffer, 0, 1024);
                    // At end of input the text gathered so far is returned as the last line, or
                    // null when nothing was gathered.
                    if (bytesRead == 0) break;
                    BufferString += (new string(buffer, 0, bytesRead));
                }

                int n = BufferString.IndexOf(NewLine, searchFrom);
                if (n >= 0)
                {
                    m_CustomLineBreakBuffer = BufferString.Substring(n + NewLine.Length);
                    // Nothing after the separator is no line yet, as with ReadLine at the end of
                    // the file.
                    if (m_CustomLineBreakBuffer.Length == 0) m_CustomLineBreakBuffer = null;
                    BufferString = BufferString.Substring(0, n);
                    break;
                }
                if (BufferString.Length > NewLine.Length)
                {
                    // The next search starts NewLine.Length characters before the end, so a break
                    // split across two blocks is still found. With NewLine "##", after "abc#" the
                    // search resumes at index 2, and after the block "#d" it finds "##" at index 3
                    // of "abc##d".
                    searchFrom = BufferString.Length - NewLine.Length;
                }
            }
            return BufferString;
        }

        private string GetFooterLine()
        {
            // On the first call every remaining line is read into the list; these lines bypass the
            // empty-line filter in RawReadLine.
            if (m_SkipFooterLines == null)
            {
                m_SkipFooterLines = new List<string>();
                string Line;
                while ((Line = ReadLine()) != null)
                {
                    m_SkipFooterLines.Add(Line);
                }
            }

            // Lines are handed out front first until exactly m_FooterLines.Count remain, and null
            // is returned from then on, so footer lines do not reach RawRead. With two footer
            // names and five remaining lines, three are returned.
            if (m_FooterLines.Count == m_SkipFooterLines.Count)
            {
                return null;
            }
            else
            {
                string Line = m_SkipFooterLines[0];
                m_SkipFooterLines.RemoveAt(0);
                return Line;
            }
        }

        /// <summary>
        /// RawRead
        /// </summary>
        /// <returns></returns>
        private string[] RawRead()
        {
            // Without forcing, hidden fixed-length fields yield empty strings.
            return RawRead(false);
        }


        /// <summary>
        /// RawRead
        /// </summary>
        /// <returns></returns>
        private string[] RawRead(bool forceReadingAllPossibleColumns)
        {
            string Line = null;
            // lineBreak joins the physical lines of a value that spans several lines: NewLine
            // normally, or ReplaceLineBreaksWith when both AllowLineBreaksInColumns and
            // ReplaceLineBreaks are set.
            string lineBreak = NewLine;
            if (AllowLineBreaksInColumns && ReplaceLineBreaks)
            {
                lineBreak = ReplaceLineBreaksWith;
            }
            //StreamReader
            if (!m_bPreSkipFooterLines)
            {
                // A null reader means a new pass, so the lookahead is dropped and line-based
                // reading begins with its field-name record when rows carry names.
                if (m_StreamReader == null)
                {
                    m_CurrentAppendLine = null;
                    m_bPreSkipFooterLines = false;
                    m_bFirstIsHeaderLine = LineBasedEachRowContainsFieldNames;
                }
                if (m_CurrentAppendLine == null)
                {
                    // The lookahead line, if any, belongs to this record and comes before any new
                    // read.
                    Line = RawReadLine();
                }
                else
                {
                    Line = m_CurrentAppendLine;
                    m_CurrentAppendLine = null;
                }
                if (Line == null)
                {
                    // End of data: the reader is closed, so a later call would start a new pass
                    // from the top of the file.
                    m_bPreSkipFooterLines = false;
                    CloseReader();
                    return null;
                }

                List<string> result = new List<string>();
                // ************************** Feldbasiert
                if (Delimitation == Delimitation.FixLength)
                {
                    // Fields are cut in order, each consuming field.Length characters whether
                    // visible or not, and short lines give partial or empty values. With lengths
                    // 3, 5 and 4, "ABCDEFGH" gives "ABC", "DEFGH" and "", and "ABCDE" gives "ABC",
                    // "DE" and "".
                    int iPosition = 0;
                    string substr = string.Empty;
                    foreach (TextFileAdapterField field in Fields)
                    {
                        substr = string.Empty;
                        if (field.Visible || forceReadingAllPossibleColumns == true)
                        {
                            if (field.Length + iPosition > Line.Length)
                            {
                                if (iPosition <= Line.Length) substr = Line.Substring(iPosition);
                            }
                            else
                            {
                                substr = Line.Substring(iPosition, field.Length);
                            }
                        }
                        result.Add(substr);
                        iPosition += field.Length;
                    }
                    // When forced, text beyond the last field becomes one extra column, as
                    // GetFirstLinesSplit shows in its preview.
                    if (forceReadingAllPossibleColumns)
                    {
                        if (Line.Length > iPosition)
                        {
                            substr = Line.Substring(iPosition);
                            result.Add(substr);
                        }
                    }
                }

                // **************************  Delimiterbasiert
                else if (Delimitation == Delimitation.CutChar)
                {
                    int col2 = 0;
                    String[] toReturnAsArray = new String[1];

                    #region Does the requested delimiter NOT allow line breaks
                    // Without multi-line values and without a text delimiter the line is simply
                    // split on Delimiter (";" when empty), keeping empty entries: "a;;b" gives
                    // "a", "" and "b".
                    if (!AllowLineBreaksInColumns)
                    {
                        if (TextDelimiter == null || TextDelimiter.Length == 0)
                        {
                            if (Delimiter != null && Delimiter.Length >= 1)
                            {
                                toReturnAsArray[0] = Delimiter;
                            }
                            else
                            {
                                toReturnAsArray[0] = ";";
                            }
                            return Line.Split(toReturnAsArray, System.StringSplitOptions.None);
                        }
                    }
                    #endregion

                    // IsTextDelimited tracks whether the scan is inside quotes, toggled by the
                    // first and last character of the padded TextDelimiter when
                    // CheckColumnDelimiterWithinQuotationMarks is set. With the same character at
                    // both ends, a doubled quote inside a value flips the state twice and leaves
                    // it unchanged.
                    bool IsTextDelimited = false;

                    char TextDelimiterStart;
                    char TextDelimiterEnd;

                    if (TextDelimiter != null && TextDelimiter.Length != 0)
                    {
                        TextDelimiterStart = TextDelimiter[0];
                        TextDelimiterEnd = TextDelimiter[TextDelimiter.Length - 1];
                    }
                    else
                    {
                        TextDelimiterStart = '\0';
                        TextDelimiterEnd = '\0';
                    }

                    int col1 = 0;
                    String appendToRawString2 = String.Empty;

                    for (int lineIndex = 0; lineIndex < Line.Length; lineIndex++)
                    {
                        // RAW fields, fields beyond the configured count and dynamic columns take
                        // the second branch; both toggle the quote state the same way.
                        if (!AllowDynamicColumns &&
                            col2 < Fields.Count &&
                            ((Field)Fields[col2]).DataType != DataType.RAW)
                        {
                            if (CheckColumnDelimiterWithinQuotationMarks)
                            {
                                if (IsTextDelimited == false)
                                {
                                    if (Line[lineIndex] == TextDelimiterStart)
                                    {
                                        IsTextDelimited = true;
                                    }
                                }
                                else
                                {
                                    if (Line[lineIndex] == TextDelimiterEnd)
                                    {
                                        IsTextDelimited = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (CheckColumnDelimiterWithinQuotationMarks)
                            {
                                if (IsTextDelimited)
                                {
                                    if (Line[lineIndex] == TextDelimiterEnd)
                                    {
                                        IsTextDelimited = false;
                                    }
                                }
                                else
                                {
                                    if (Line[lineIndex] == TextDelimiterStart)
                                    {
                                        IsTextDelimited = true;
                                    }
                                }
                            }
                        }

                        if (IsTextDelimited)
                        {
                            if (AllowLineBreaksInColumns)
                            {
                                // append new line
                                if (Line.Length == lineIndex + 1)
                                {
                                    string Part = Line.Substring(col1);
                                    if (appendToRawString2.Length != 0)
                                    {
                                        appendToRawString2 += lineBreak;
                                    }
                                    appendToRawString2 += Part;

                                    // Append more lines
                                    while ((Line = RawReadLine()) != null)
                                    {
                                        if (Line.Length > 0) break;
                                        appendToRawString2 += lineBreak;
                                    }
                                    if (Line == null)
                                    {
                                        // End of input inside an open quote: the partial value is
                                        // emitted below and the next call returns null.
                                        m_bPreSkipFooterLines = true;
                                        break;
                                    }

                                    lineIndex = -1;
                                    col1 = 0;
                                }
                            }

                            continue;
                        }
                        // Only the first character of Delimiter is compared here.
                        if (Line[lineIndex] == Delimiter[0])
                        {
                            String Value = Line.Substring(col1, lineIndex - col1);

                            if (appendToRawString2.Length != 0)
                            {
                                // A value that began on earlier lines is joined to its first-line
                                // part with lineBreak.
                                Value = appendToRawString2 + lineBreak + Value;
                                appendToRawString2 = String.Empty;
                            }

                            // With QuoteTextDelimiter a doubled opening quote collapses to one:
                            // c""d becomes c"d. The surrounding quotes stay and are removed later
                            // in Read.
                            if (QuoteTextDelimiter == false)
                            {
                                result.Add(Value);
                            }
                            else
                            {
                                result.Add(Value.Replace(TextDelimiterStart.ToString() + TextDelimiterStart.ToString(), TextDelimiterStart.ToString()));
                            }
                            col1 = lineIndex + 1;
                            col2++;
                            continue;
                        }

                        // Without a text delimiter but with AllowLineBreaksInColumns, a line that
                        // ends before the last configured field continues on the next non-empty
                        // line. With fields A, B and C and lines "1;2" and "3;4", the result is
                        // "1", "2" and "3" joined by lineBreak, and "4".
                        if (AllowLineBreaksInColumns && (TextDelimiterStart == 0) &&
                            (TextDelimiterEnd == 0) && (Line.Length == (lineIndex + 1)) &&
                            (col2 < (Fields.Count - 1)))
                        {
                            // append new line
                            String Part = Line.Substring(col1);

                            if (appendToRawString2.Length != 0)
                            {
                                appendToRawString2 += lineBreak;
                            }
                            appendToRawString2 += Part;

                            // Append more lines
                            while ((Line = RawReadLine()) != null)
                            {
                                if (Line.Length > 0) break;
                                appendToRawString2 += lineBreak;
                            }
                            if (Line == null)
                            {
                                m_bPreSkipFooterLines = true;
                                break;
                            }

                            lineIndex = -1;
                            col1 = 0;
                        }
                    }

                    // The last value is the text after the final delimiter, joined to pending
                    // multi-line text if any; if input ended during accumulation the accumulated
                    // text alone is the value, and an empty string when there is none.
                    if (AllowLineBreaksInColumns)
                    {
                        if (appendToRawString2.Length != 0)
                        {
                            if (Line != null)
                            {
                                String Value = appendToRawString2 + lineBreak + Line.Substring(col1);
                                if (QuoteTextDelimiter == false)
                                {
                                    result.Add(Value);
                                }
                                else
                                {
                                    result.Add(Value.Replace(TextDelimiterStart.ToString() + TextDelimiterStart.ToString(), TextDelimiterStart.ToString()));
                                }
                            }
                            else
                            {
                                String Value;
                                if (QuoteTextDelimiter == false)
                                {
                                    Value = appendToRawString2;
                                }
                                else
                                {
                                    Value = appendToRawString2.Replace(TextDelimiterStart.ToString() + TextDelimiterStart.ToString(), TextDelimiterStart.ToString());
                                }
                                result.Add(Value);
                            }
                        }
                        else
                        {
                            if (Line != null)
                            {
                                if (QuoteTextDelimiter == false)
                                {
                                    result.Add(Line.Substring(col1));
                                }
                                else
                                {
                                    result.Add(Line.Substring(col1).Replace(TextDelimiterStart.ToString() + TextDelimiterStart.ToString(), TextDelimiterStart.ToString()));
                                }
                            }
                            else
                            {
                                result.Add("");
                            }
                        }
                    }
                    else
                    {
                        // Without multi-line support, n delimiters always give n + 1 values.
                        if (QuoteTextDelimiter == false)
                        {
                            result.Add(Line.Substring(col1));
                        }
                        else
                        {
                            result.Add(Line.Substring(col1).Replace(TextDelimiterStart.ToString() + TextDelimiterStart.ToString(), TextDelimiterStart.ToString()));
                        }
                    }
                }
                // **************************  Zeilenbasiert
                else if (Delimitation == Delimitation.LineBased)
                {
                    // One line per configured field. With names in rows the value is the text
                    // after the first separator, or the whole line when it has none; in the
                    // field-name pass the part before the separator is returned instead. Each
                    // following line is read ahead into m_CurrentAppendLine. With ":" and lines
                    // "Name:Bob" and "Age:7", the name pass gives "Name" and "Age", the data pass
                    // "Bob" and "7".
                    if (this.LineBasedOption == LineBasedOption.FixedLines)
                    {
                        for (int fieldIndex = 0; fieldIndex < this.Fields.Count; fieldIndex++)
                        {
                            int delimiterPos = 0;
                            String sResult = String.Empty;
                            if (LineBasedEachRowContainsFieldNames)
                            {
                                delimiterPos = Line.IndexOf(LineBasedFieldContentSeparator);
                                if (delimiterPos < 0)
                                {
                                    sResult = Line;
                                }
                                else
                                {
                                    sResult = Line.Substring(delimiterPos + LineBasedFieldContentSeparator.Length);
                                }
                            }
                            else
                            {
                                sResult = Line;
                            }

                            if ((LineBasedEachRowContainsFieldNames) && (m_bFirstIsHeaderLine) && (delimiterPos >= 0))
                            {
                                sResult = Line.Substring(0, delimiterPos);
                            }
                            result.Add(sResult);
                            // At end of input in the middle of a record, outside the name pass,
                            // the short result is returned and the next call ends the data.
                            if ((Line = RawReadLine()) != null)
                            {
                                m_CurrentAppendLine = Line;
                            }
                            else if (!m_bFirstIsHeaderLine)
                            {
                                m_bPreSkipFooterLines = true;
                                break;
                            }
                        }

                        // After the field-name pass the file is reread from its top with the first
                        // line primed as lookahead, so the first record is read again as data.
                        if (m_bFirstIsHeaderLine)
                        {
                            m_bFirstIsHeaderLine = false;
                            CloseReader();
                            m_CurrentAppendLine = RawReadLine();
                        }
                    }
                    else if (this.LineBasedOption == LineBasedOption.StartEndTag || this.LineBasedOption == LineBasedOption.FieldNames)
                    {
                        // Lines of the form name, separator, content are collected into
                        // FieldValues, keyed by upper-cased name, with names kept in order in
                        // FieldNames. The record ends at an end tag, at a second start tag, at a
                        // repeated name in FieldNames mode, or at end of input.
                        int fieldIndex = 0;
                        Hashtable FieldValues = new Hashtable();
                        List<string> FieldNames = new List<string>();

                        bool bFirstStart = true;
                        while (true)
                        {
                            if (this.LineBasedOption == LineBasedOption.StartEndTag)
                            {
                                // On an end tag with a start tag configured, lines up to the next
                                // start tag are skipped and the line after it is primed as
                                // lookahead for the next record.
                                if (LineBasedEndTag.Length != 0 && string.Compare(Line, LineBasedEndTag, LineBasedStartEndTagIgnoreCase) == 0)
                                {
                                    if (LineBasedStartTag.Length != 0)
                                    {
                                        // Bis zum nächsten Start-Tag überspringen
                                        while ((Line = RawReadLine()) != null)
                                        {
                                            if (string.Compare(Line, LineBasedStartTag, LineBasedStartEndTagIgnoreCase) == 0) break;
                                        }
                                        if (Line != null)
                                        {
                                            Line = RawReadLine();
                                            m_CurrentAppendLine = Line;
                                        }
                                        if (Line == null)
                                        {
                                            m_bPreSkipFooterLines = true;
                                        }
                                    }
                                    break;
                                }
                                // The first start tag in a record is stepped over; a second one
                                // without an end tag in between ends the record, and the line
                                // after that tag becomes the lookahead.
                                if (LineBasedStartTag.Length != 0 && string.Compare(Line, LineBasedStartTag, LineBasedStartEndTagIgnoreCase) == 0)
                                {
                                    Line = RawReadLine();
                                    if (Line == null)
                                    {
                                        m_bPreSkipFooterLines = true;
                                        break;
                                    }
                                    if (!bFirstStart)
                                    {
                                        m_CurrentAppendLine = Line;
                                        break;
                                    }
                                    bFirstStart = false;
                                }
                            }

                            // Counts data lines so that rows without names get the generated names
                            // "Column 1", "Column 2" and so on.
                            fieldIndex++;

                            int delimiterPos = 0;
                            String sField = String.Empty;
                            if (LineBasedEachRowContainsFieldNames)
                            {
                                delimiterPos = Line.IndexOf(LineBasedFieldContentSeparator);
                                // A separator at position 0 or a missing one makes the whole line
                                // the name. With a one-character separator the content is then the
                                // whole line too: "abc" gives name "abc" and content "abc".
                                if (delimiterPos > 0)
                                {
                                    sField = Line.Substring(0, delimiterPos).Trim();
                                }
                                else
                                {
                                    sField = Line;
                                }
                            }
                            else
                            {
                                sField = "Column " + fieldIndex.ToString("0");
                            }

                            String content = String.Empty;
                            if (LineBasedEachRowContainsFieldNames)
                            {
                                if (Line.Length > (delimiterPos + LineBasedFieldContentSeparator.Length))
                                {
                                    content = Line.Substring(delimiterPos + LineBasedFieldContentSeparator.Length);
                                }
                            }
                            else
                            {
                                content = Line;
                            }

                            // Following lines without the separator are continuation lines joined
                            // to the content with lineBreak; the first line that has the separator
                            // stays in m_CurrentAppendLine for the next field. In the name pass
                            // the content stays the name.
                            if (AllowLineBreaksInColumns && LineBasedEachRowContainsFieldNames)
                            {
                                while ((m_CurrentAppendLine = RawReadLine()) != null)
                                {
                                    if (m_CurrentAppendLine.IndexOf(LineBasedFieldContentSeparator) >= 0) break;
                                    if (!m_bFirstIsHeaderLine)
                                    {
                                        content = content + lineBreak + m_CurrentAppendLine;
                                    }
                                    else
                                    {
                                        // Überschriften
                                        content = sField;
                                    }
                                }
                                if (m_CurrentAppendLine == null)
                                {
                                    Line = null;
                                    m_bPreSkipFooterLines = true;
                                }
                            }
                            // A repeated name ends the record in FieldNames mode, keeping the
                            // current line for the next call. In StartEndTag mode, Append joins
                            // contents, "a" and "b" giving "a-FH-b" with the default delimiter,
                            // while UseLast keeps "b".
                            string FIELD = sField.ToUpper();
                            if (FieldValues.Contains(FIELD))
                            {
                                if (LineBasedOption != LineBasedOption.StartEndTag)
                                {
                                    m_CurrentAppendLine = Line;
                                    break;
                                }
                                if (!m_bFirstIsHeaderLine)
                                {
                                    if (LineBasedStartEndTagOption == LineBasedStartEndTagOption.Append)
                                    {
                                        string sContent = (string)FieldValues[FIELD];
                                        sContent = sContent + LineBasedMultipleFieldDelimiter + content;
                                        FieldValues[FIELD] = sContent;
                                    }
                                    else if (LineBasedStartEndTagOption == LineBasedStartEndTagOption.UseLast)
                                    {
                                        FieldValues[FIELD] = content;
                                    }
                                }

                                // The next line comes from the end-of-input flag (none), the
                                // lookahead, or a fresh read, in that order.
                                if (m_bPreSkipFooterLines)
                                {
                                    Line = null;
                                }
                                else if (m_CurrentAppendLine == null)
                                {
                                    Line = RawReadLine();
                                }
                                else
                                {
                                    Line = m_CurrentAppendLine;
                                    m_CurrentAppendLine = null;
                                }
                                if (Line != null)
                                {
                                    continue;
                                }
                                else
                                {
                                    m_bPreSkipFooterLines = true;
                                    break;
                                }
                            }
                            else
                            {
                                if (m_bFirstIsHeaderLine)
                                {
                                    // In the name pass a field's value is its own name, so that
                                    // record returns the names.
                                    content = sField;
                                }
                                FieldValues.Add(sField.ToUpper(), content);
                                FieldNames.Add(sField.ToUpper());

                                if (m_bPreSkipFooterLines)
                                {
                                    Line = null;
                                }
                                else if (m_CurrentAppendLine == null)
                                {
                                    Line = RawReadLine();
                                }
                                else
                                {
                                    Line = m_CurrentAppendLine;
                                    m_CurrentAppendLine = null;
                                }

                                if (Line == null)
                                {
                                    m_bPreSkipFooterLines = true;
                                    break;
                                }
                            }
                        }

                        // Output is built only when the record ended at end of input or with a
                        // lookahead pending. Rows without names return values in FieldNames order;
                        // rows with names return values in the order of the configured Fields,
                        // matched by trimmed, upper-cased Name, and "" when absent. The name pass
                        // returns names in file order.
                        if (m_bPreSkipFooterLines || m_CurrentAppendLine != null)
                        {
                            if (!m_bFirstIsHeaderLine)
                            {
                                if (!LineBasedEachRowContainsFieldNames)
                                {
                                    foreach (string FieldName in FieldNames)
                                    {
                                        if (!FieldValues.ContainsKey(FieldName.ToUpper()))
                                        {
                                            result.Add("");
                                        }
                                        else
                                        {
                                            result.Add(FieldValues[FieldName.ToUpper()].ToString());
                                        }
                                    }
                                }
                                else
                                {
                                    foreach (Field field in Fields)
                                    {
                                        string FieldName = field.Name.Trim();
                                        if (FieldValues.ContainsKey(FieldName.ToUpper()))
                                        {
                                            result.Add(FieldValues[FieldName.ToUpper()].ToString());
                                        }
                                        else
                                        {
                                            result.Add("");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                foreach (string FieldName in FieldNames)
                                {
                                    result.Add(FieldValues[FieldName].ToString());
                                }
                            }
                        }

                        // After the name pass the reader restarts at the top of the file, as in
                        // FixedLines.
                        if (m_bFirstIsHeaderLine)
                        {
                            m_bFirstIsHeaderLine = false;
                            m_bPreSkipFooterLines = false;
                            CloseReader();
                            m_CurrentAppendLine = RawReadLine();
                        }
                    }
                }
                return result.ToArray();
            }
            {
                // Reached when an earlier call set m_bPreSkipFooterLines: the flag is cleared, the
                // reader closed and null returned as end of data.
                m_bPreSkipFooterLines = false;
                CloseReader();
                return null;
            }

        }
        private string Format(Field orgfield, object value,string textcut)
        {
            // Turns a RowValue, or a plain header text from WriteFieldsNames, into output text.
            // Then it applies AutoTrimFields and line-break replacement, and finally padding and
            // truncation to field.Length.
            TextFileAdapterField field = ((TextFileAdapterField)orgfield);
            string result = string.Empty;

            RowValue RowValue;
            object o;
            string str;

            bool counterValue = false;
            // Anything that is not a RowValue sets counterValue, which marks header text and
            // changes the fill and truncation rules below.
            if (value.GetType() == typeof(RowValue))
            {
                RowValue = ((RowValue)value);
                CurrentField = RowValue.Field;

                // A raw value present without a typed value means the conversion to the field's
                // data type failed, and a warning names the value and its type.
                if (RowValue.GetTypedValue() == null && RowValue.GetValue() != null)
                {
                    str = string.Format(RM.GetString("TextFileAdapter_1004"), RowValue.GetValue().ToString(), RowValue.DataType.ToString());
                    RaiseFHMessageWarning(str);
                }

                o = RowValue.GetTypedValue(DataType.String, RowValue.DataType);
                if (o != null)
                {
                    result = o.ToString();
                    // textcut is the opening quote character passed in by the caller, empty when
                    // no text delimiter is set; with QuoteTextDelimiter it is doubled inside the
                    // value, so a"b becomes a""b.
                    if(QuoteTextDelimiter && textcut != null && textcut.Length == 1)
                    {
                        result = result.Replace(textcut, textcut + textcut);
                    }
                }
            }
            else
            {
                if (value != null)
                {
                    counterValue = true;
                    result = value.ToString();
                }
            }
            if(AutoTrimFields == true)
            {
                result = result.Trim();
            }
            // One kind of break is replaced per value, the first found among "\r\n", "\n" and
            // "\r": with " " as replacement, "a\r\nb\nc" becomes "a b\nc".
            if (ReplaceLineBreaks)
            {
                if (result.IndexOf("\r\n") >= 0)
                {
                    result = result.Replace("\r\n", ReplaceLineBreaksWith);
                }
                else if (result.IndexOf("\n") >= 0)
                {
                    result = result.Replace("\n", ReplaceLineBreaksWith);
                }
                else if (result.IndexOf("\r") >= 0)
                {
                    result = result.Replace("\r", ReplaceLineBreaksWith);
                }
            }
            // Padding and truncation apply only when field.Length is above zero. Header text
            // without UseFieldFormatForColumnHeader is filled with a space in FixLength mode and
            // not filled otherwise; all other values use field.TextFill.
            if (field.Length > 0)
            {
                // Bei Überschriften ohne Feldformat wird nur aufgefüllt
                String fillText;
                if (counterValue == true && UseFieldFormatForColumnHeader == false)
                {
                    if (Delimitation == Delimitation.FixLength)
                        fillText = " ";
                    else
                        fillText = string.Empty;
                }
                else
                {
                    fillText = field.TextFill;
                }

                // Filling happens in FixLength mode or when the field sets Filling; Left alignment
                // appends fill, Right prepends it, Center pads both sides and cuts back to Length,
                // and header text is appended to in each case.
                if (Delimitation == Delimitation.FixLength || field.Filling)
                {
                    if (fillText.Length != 0)
                    {
                        for (int i = result.Length; i < field.Length; i++)
                        {
                            if (field.TextAlignment != TextAlignment.Left)
                            {
                                if (field.TextAlignment == TextAlignment.Right)
                                {
                                    if (counterValue == true && UseFieldFormatForColumnHeader == false)
                                    {
                                        result += fillText;
                                    }
                                    else
                                    {
                                        result = fillText + result;
                                    }
                                }
                                else if (field.TextAlignment == TextAlignment.Center)
                                {
                                    if (counterValue == true && UseFieldFormatForColumnHeader == false)
                                    {
                                        result += fillText;
                                    }
                                    else
                                    {
                                        result = fillText + result + fillText;
                                        if (result.Length > field.Length)
                                        {
                                            result = result.Substring(0, field.Length);
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                result += fillText;
                            }
                        }
                    }
                }
                // Values longer than field.Length keep the left part for Left alignment and the
                // right part otherwise: with Length 4, "ABCDEF" becomes "ABCD" or "CDEF". Header
                // text is cut only in FixLength mode, but a warning is raised either way.
                if (result.Length > field.Length)
                {
                    string originalResult = result;

                    if (!counterValue)
                    {
                        if (field.TextAlignment == TextAlignment.Left)
                        {
                            result = result.Substring(0, field.Length);
                        }
                        else
                        {
                            result = result.Substring(result.Length - field.Length, field.Length);
                        }
                    }
                    else
                    {
                        if (Delimitation == Delimitation.FixLength)
                        {
                            result = result.Substring(0, field.Length);
                        }
                    }

                    // CurrentField is set so that the warning is raised with this field as the
                    // current one.
                    CurrentField = field;
                    if (counterValue)
                    {
                        RaiseFHMessageWarning(string.Format(RM.GetString("TextFileAdapter_1005"), result));
                    }
                    else
                    {
                        RaiseFHMessageWarning(string.Format(RM.GetString("TextFileAdapter_1006"), originalResult, result));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Read
        /// </summary>
        /// <param name="MaxRows"></param>
        /// <returns></returns>
        private int Read(int MaxRows)
        {
            // Runs a whole read on a fresh reader and closes it again afterwards.
            CloseReader();
            int result = Read(MaxRows, true);
            CloseReader();
            return result;
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="MaxRows"></param>
        /// <returns></returns>
        private int Write(int MaxRows)
        {
            // Closing the writers before and after means footers and deferred header lines are
            // complete once this returns.
            CloseWriter();
            int result = Write(MaxRows, true);
            CloseWriter();
            return result;
        }

        /// <summary>
        /// ReadFooterLines
        /// </summary>
        private void ReadFooterLines()
        {
            //Dateiende
            int i, j;
            // Scans backwards byte by byte from the end of the file to collect the last
            // m_FooterLines.Count lines, ignoring one trailing '\n' and every '\r'. Each line is
            // decoded with CodePage and stored in its parameter, the last name getting the last
            // line: for a file ending "data\nT1\nT2\n" with names F1 and F2, F2 gets "T2" and F1
            // gets "T1".
            long LastPosition1, LastPosition2;
            List<byte> bBuffer = new List<byte>();
            int iCount = m_FooterLines.Count;

            i = 0;
            j = iCount - 1;
            LastPosition1 = m_StreamReader.BaseStream.Position;
            LastPosition2 = -1;
            while (true)
            {
                m_StreamReader.BaseStream.Seek(LastPosition2, SeekOrigin.End);
                int bBaseByte = m_StreamReader.BaseStream.ReadByte();
                // A line feed as the very last byte ends the final line rather than starting an
                // empty footer line.
                if (bBaseByte == 10 && LastPosition2 == -1)
                {
                    // Zeilenumbruch am Dateiende ignorieren
                    LastPosition2--;
                    continue;
                }

                // A line feed completes the line gathered so far; bytes were inserted at the
                // front, so the buffer is already in file order.
                if (bBaseByte == 10)
                {
                    byte[] bTmpBuffer = bBuffer.ToArray();
                    String Buffer = Encoding.GetEncoding(CodePage).GetString(bTmpBuffer);
                    bBuffer.Clear();
                    Definition.Flow.Parameters.SetValue(m_FooterLines[j], Buffer);
                    j--;
                    i++;
                }
                else if (bBaseByte != 13)
                {
                    bBuffer.Insert(0, (byte)bBaseByte);
                }
                // Stops once enough lines are collected or the scan has reached the start of the
                // file.
                if (i >= iCount || m_StreamReader.BaseStream.Position <= 1)
                {
                    break;
                }
                LastPosition2--;
            }
            //Alte Position
            m_FooterStartPosition = m_StreamReader.BaseStream.Position;
            // The original position is restored so that reading continues after the skipped and
            // header lines.
            m_StreamReader.BaseStream.Position = LastPosition1;
        }

        /// <summary>
        /// Read
        /// </summary>
        /// <param name="MaxRows"></param>
        /// <param name="bFirst"></param>
        /// <returns></returns>
        protected override int Read(int MaxRows, bool bFirst)
        {
            // The first call resets the pass and reads the preamble: SkipFirstLines, header lines,
            // the footer scan, then a heading row or, for line-based files, the field-name record.
            // Each call then reads up to MaxRows records (all when MaxRows is zero or less), adds
            // one RowValue to each visible field per record and stops on Cancel.
            string[] Values = null;

            if (bFirst == true) // Nur Für den ersten Aufruf
            {
                // InitWork comes before CloseReader so that the pass starts at the top of the
                // file.
                InitWork();
                CloseReader();
                m_FieldColVal = null;
                //Zeilen überspringen
                for (int i = 0; i < SkipFirstLines; i++)
                {
                    // Skipped lines go through RawReadLine, so with SkipEmptyLines blank lines do
                    // not count: SkipFirstLines 1 on a file starting with an empty line and then
                    // "Title" skips "Title".
                    RawReadLine();
                }
                
                if (m_HeaderLines != null)
                {
                    foreach (string s in m_HeaderLines)
                    {
                        string Value = RawReadLine();
                        // Each header parameter receives the next line, or null once the file has
                        // ended.
                        Definition.Flow.Parameters.SetValue(s, Value);
                    }
                }
                // When neither skipped nor header lines opened the file, the footer scan needs a
                // reader, so one is opened here.
                if (m_FooterLines != null && m_StreamReader == null)
                {
                    m_CustomLineBreakBuffer = null;
                    m_StreamReader = GetStreamReader(ReplaceParameter(Filename));
                }
                // Files of zero or one byte get no footer scan.
                if (m_FooterLines != null && m_StreamReader != null && m_StreamReader.BaseStream.Length > 1)
                {
                    ReadFooterLines();
                }
                // Zeilen zählen
                m_Rows = 0;
                m_AggregateRows = 0;

                // The heading row is read like a record; with SkipEmptyLines, rows whose values
                // are all blank are passed over, at most 10000 null results being retried.
                if (Delimitation != Delimitation.LineBased && FirstLineFieldNames)
                {
                    int nSeek = 0;
                    while (true)
                    {
                        Values = RawRead();
                        if (!SkipEmptyLines) break;
                        if (Values == null)
                        {
                            nSeek++;
                            if (nSeek > 10000) break;
                            continue;
                        }

                        bool bEmptyRow = true;
                        foreach (String column in Values)
                        {
                            if (column != null && column.Trim().Length > 0)
                            {
                                bEmptyRow = false;
                                break;
                            }
                        }
                        if (bEmptyRow == false) break;
                    }

                    // With dynamic columns on delimited files, m_FieldColVal maps each field to
                    // the position of its heading through MatchesColumnName; headings matched
                    // case-insensitively twice raise a warning and the first match wins. Headings
                    // "ID;Name" with fields Name, ID and City give 1, 0 and -1, and City is warned
                    // about.
                    if (AllowDynamicColumns == true && Delimitation == Delimitation.CutChar && Values != null)
                    {
                        m_FieldColVal = new int[Math.Max(Fields.Count, Values.Length)];

                        for (int i = 0; i < m_FieldColVal.Length; i++)
                        {
                            m_FieldColVal[i] = -1;
                        }

                        List<String> usedNames = new List<String>();
                        for (int i = 0; i < Values.Length; i++)
                        {
                            if (Values[i] == null) continue;

                            String curVal = Values[i];
                            curVal = curVal.ToUpper();
                            // Length 5 means a text delimiter is set, since the setter pads every
                            // non-empty value to five characters; quoted headings are compared
                            // without their quotes.
                            if (TextDelimiter.Length == 5)
                            {
                                if (curVal.StartsWith(TextDelimiter[0] + "") && curVal.EndsWith(TextDelimiter[TextDelimiter.Length - 1] + ""))
                                {
                                    curVal = curVal.Substring(1, curVal.Length - 2);
                                }
                            }
                            if (usedNames.Contains(curVal))
                            {
                                String message = String.Format(RM.GetString("TextFileAdapter_1009"), Values[i]);
                                RaiseFHMessageWarning(message);
                            }
                            else
                            {
                                usedNames.Add(curVal);
                            }
                        }
                        for (int fieldsOffset = 0; fieldsOffset < Fields.Count; fieldsOffset++)
                        {
                            Boolean existsInColumns = false;
                            for (int i = 0; i < Values.Length; i++)
                            {
                                String value = "";
                                if (Values[i] != null)
                                {
                                    value = Values[i];
                                }
                                if (TextDelimiter.Length == 5)
                                {
                                    if (value.Length > 0)
                                    {
                                        if (value.StartsWith(TextDelimiter[0] + "") && value.EndsWith(TextDelimiter[TextDelimiter.Length - 1] + ""))
                                        {
                                            value = value.Substring(1, value.Length - 2);
                                        }
                                    }
                                }
                                if (MatchesColumnName(fieldsOffset, value) == true) 
                                {
                                    existsInColumns = true;
                                    m_FieldColVal[fieldsOffset] = i;
                                    break;
                                }
                            }
                            if (!existsInColumns)
                            {
                                String message = String.Format(RM.GetString("TextFileAdapter_1010"), Fields[fieldsOffset].Name);
                                RaiseFHMessageWarning(message, (Field)Fields[fieldsOffset]);
                            }
                        }
                    }
                }
                else if (Delimitation == Delimitation.LineBased && this.LineBasedEachRowContainsFieldNames == true)
                {
                    // For line-based files the field-name record is read and discarded here;
                    // RawRead then restarts the file for the data.
                    Values = RawRead();
                }
            }
            //Normaler Record
            m_CurrentRow = 0;
            // Count is per call, while m_Rows and m_AggregateRows run across calls.
            int Count = 0;
            while (true)
            {
                Values = RawRead();
                if (Values == null) break;
                // Counted before the empty-row check, so records skipped as empty still count
                // here.
                m_AggregateRows++;

                int j = 0;
                Boolean TextDelimiterAssigned = false;
                char charStart = '\0';
                char charEnd = '\0';
                // The quote characters are the first and last of the padded TextDelimiter.
                if (TextDelimiter.Length >= 5)
                {
                    TextDelimiterAssigned = true;
                    charStart = TextDelimiter[0];
                    charEnd = TextDelimiter[TextDelimiter.Length - 1];
                }                

                // Leerzeilen
                if(SkipEmptyLines == true)
                {
                    bool bEmptyRow = true;
                    foreach (string str in Values)
                    {
                        if (str != null && str.Trim().Length > 0)
                        {
                            bEmptyRow = false;
                            break;
                        }
                    }
                    if (bEmptyRow == true) continue;
                }
                // j walks the configured fields; hidden fields advance it without getting a
                // RowValue, so a visible field still takes the column at its own position.
                foreach (Field field in Fields)
                {
                    if (!field.Visible)
                    {
                        j++;
                        continue;
                    }

                    int offset = j;

                    // Spaltenvertauschung?
                    if (AllowDynamicColumns == true && m_FieldColVal != null)
                    {
                        // A mapped column beyond the record's length warns and then yields ""
                        // through the next check; unmapped fields get "".
                        if (m_FieldColVal[j] >= 0)
                        {
                            offset = m_FieldColVal[j];
                            if (offset >= Values.Length)
                            {
                                RaiseFHMessageWarning(string.Format(RM.GetString("TextFileAdapter_1011"), Values.Length, Fields.Count));
                            }
                        }
                        else
                        {
                            j++;
                            field.RowValues.Add(new RowValue("", field));
                            continue;
                        }
                    }
                    if (offset >= Values.Length)
                    {
                        field.RowValues.Add(new RowValue("", field));
                    }
                    else
                    {
                        // One opening quote after leading spaces and one closing quote before
                        // trailing spaces are removed, and the spaces outside the quotes go with
                        // them: a value of two spaces, then "a b" in quotes, then a space gives a
                        // b. This applies to String fields unless UseOnlyForString is false.
                        if (TextDelimiterAssigned && (field.DataType == DataType.String || UseOnlyForString == false))
                        {
                            String ValueStr = Values[offset];
                            int n = 0;
                            while (n < ValueStr.Length && ValueStr[n] == ' ')
                            {
                                n++;
                            }
                            if (n < ValueStr.Length && ValueStr[n] == charStart)
                            {
                                ValueStr = ValueStr.Substring(n + 1);
                            }
                            n = ValueStr.Length - 1;
                            while (n >= 0 && ValueStr[n] == ' ')
                            {
                                n--;
                            }
                            if (n >= 0 && ValueStr[n] == charEnd)
                            {
                                ValueStr = ValueStr.Substring(0, n);
                            }

                            if (!AutoTrimFields)
                            {
                                field.RowValues.Add(new RowValue(ValueStr, field));
                            }
                            else
                            {
                                field.RowValues.Add(new RowValue(ValueStr.Trim(), field));
                            }
                        }
                        else
                        {
                            if (!AutoTrimFields)
                            {
                                field.RowValues.Add(new RowValue(Values[offset], field));
                            }
                            else
                            {
                                field.RowValues.Add(new RowValue(Values[offset].Trim(), field));
                            }
                        }
                    }

                    // A value that does not convert to the field's data type raises a warning
                    // naming the value and type; otherwise the converted value is stored back into
                    // Value.
                    RowValue ColVal = field.RowValues[m_CurrentRow];
                    if (ColVal != null)
                    {
                        Object Value = ColVal.GetTypedValue();
                        if (Value == null && ColVal.GetValue() != null)
                        {
                            CurrentField = ColVal.Field;
                            string sRM = string.Format(RM.GetString("TextFileAdapter_1004"), ColVal.GetValue().ToString(), ColVal.DataType.ToString());
                            RaiseFHMessageWarning(sRM);
                        }
                        else
                        {
                            ColVal.Value = Value;
                        }
                    }
                    j++;
                }
                // Row counters advance only for records actually added, after logging and before
                // the after-row event that may set Cancel.
                WriteToLogfile(m_CurrentRow);
                Count++;
                m_Rows++;
                m_CurrentRow++;

                RaiseEventAfterRowProcceeded();
                if (Cancel == true) break;

                //Einzelrow?
                if (MaxRows > 0)
                {
                    // With MaxRows above zero the call returns after that many records and leaves
                    // the reader open, so the next call with bFirst false continues where this one
                    // stopped.
                    if (Count >= MaxRows)
                        break;
                }
            }

            return Count;
        }

        #endregion

        #region Write
        /// <summary>
        /// NewLine
        /// </summary>
        private void WriteNewLine()
        {
            // An empty NewLine, possible for a user-defined break, writes nothing, so rows and
            // lines then run together.
            if (NewLine != null && NewLine.Length != 0)
                m_StreamWriter.Write(NewLine);
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="MaxRows"></param>
        /// <param name="bFirst"></param>
        /// <returns></returns>
        protected override int Write(int MaxRows, bool bFirst)
        {
            // The first call requires a file name and opens the writer; later calls may switch
            // files when the resolved name changes. Each call writes rows 0 to iStop - 1 of the
            // fields' RowValues, with NewLine between rows and none before the first row of a
            // file.
            int RowsWritten = 0;

            if (bFirst == true)// Nur Für den ersten Aufruf
            {
                InitWork();
                CloseWriter();

                // In mass-data mode the row count is restarted here and grows as rows are written.
                if (Filename.Length != 0)
                {
                    if (BaseAdapter.MassDataMode)
                        m_AggregateRows = 0;
                }
                else
                {
                    // The message names the definition direction before the text from
                    // RM.GetString.
                    string sError = "TextFileAdapter";
                    if (Definition.DefinitionType == DefinitionType.Read)
                        sError += " READ ";
                    else
                        sError += " WRITE ";

                    sError += RM.GetString("TextFileAdapter_1003");
                    throw new ArgumentException(sError);
                }
            }

            m_CurrentRow = 0;

            if (Fields.Count != 0)
            {
                //Anzahl Rows ermitteln
                if (!BaseAdapter.MassDataMode && bFirst)
                {
                    // Outside mass-data mode the row count comes from the first field that has any
                    // values.
                    foreach (Field field in Fields)
                    {
                        m_AggregateRows = field.RowValues.Count;
                        if (m_AggregateRows != 0)
                            break;
                    }
                }
                // Outside mass-data mode MaxRows caps the rows, and no rows means nothing is
                // opened or written.
                if (!BaseAdapter.MassDataMode && MaxRows > 0 && MaxRows < m_AggregateRows)
                {
                    m_AggregateRows = MaxRows;
                }
                if (!BaseAdapter.MassDataMode && m_AggregateRows == 0)
                {
                    return 0;
                }

                //Filename und StreamWriter holen
                if (bFirst)
                {
                    // An existing file is deleted unless AppendToFile is set. An existing file
                    // then continues with a line break and, when SuppressColumnHeadings is false,
                    // the headings; a new file gets header lines unless they are deferred, then
                    // headings.
                    m_TestingFilename = ReplaceParameter(Filename);
                    Boolean FileExists = File.Exists(m_TestingFilename);
                    if (!AppendToFile && FileExists == true)
                    {
                        FileExists = false;
                        File.Delete(m_TestingFilename);
                    }
                    m_StreamWriter = GetStreamWriter(m_TestingFilename, AppendToFile);
                    this.m_CurrentFileNameWriting = m_TestingFilename;
                    if (FileExists)
                    {
                        WriteNewLine();
                        if (SuppressColumnHeadings == false)
                            WriteFieldsNames();
                    }
                    else
                    {
                        if (WriteHeaderAtEndOfProcessing == false)
                            WriteHeaderLines();
                        WriteFieldsNames();
                    }
                }
                else
                {
                    // On later calls, a changed name reuses the writer already open for that file,
                    // adding neither headings nor line breaks. Otherwise the file is opened under
                    // the first-call rules, with m_bFirstWriteLine set so that its first row gets
                    // no leading break.
                    if (m_bFilenameByParameter == false)
                        m_TestingFilename = ReplaceParameter(Filename);

                    if (m_CurrentFileNameWriting != m_TestingFilename)
                    {
                        Boolean FileExists = File.Exists(m_TestingFilename);

                        StreamWriter existingStreamWriter = GetWriteOpenedStreamWriter(m_TestingFilename);
                        if (!AppendToFile && FileExists == true && existingStreamWriter == null)
                        {
                            FileExists = false;
                            File.Delete(m_TestingFilename);
                        }
                        if (existingStreamWriter == null)
                            m_bFirstWriteLine = true;
                        m_StreamWriter = GetStreamWriter(m_TestingFilename, AppendToFile);
                        this.m_CurrentFileNameWriting = m_TestingFilename;
                        if (FileExists && existingStreamWriter == null)
                        {
                            WriteNewLine();
                            if (SuppressColumnHeadings == false)
                                WriteFieldsNames();
                        }
                        else if (FileExists == false && existingStreamWriter == null)
                        {
                            if (WriteHeaderAtEndOfProcessing == false)
                                WriteHeaderLines();
                            WriteFieldsNames();
                        }
                    }
                    if (m_bFilenameByParameter == true)
                        m_TestingFilename = ReplaceParameter(Filename);
                }

                // In mass-data mode a call writes MaxRows rows when that is above zero; otherwise
                // it writes m_AggregateRows.
                int iStop = MaxRows;
                if (!BaseAdapter.MassDataMode || MaxRows <= 0)
                    iStop = m_AggregateRows;

                //Rows schreiben
                for (int i = 0; i < iStop; i++)
                {
                    // Breaks go between rows and not after the last, so a file ends without one
                    // unless AddNewLineAtEndOfFile adds it in CloseWriter.
                    if (m_Rows > 0 && m_bFirstWriteLine == false)
                    {
                        WriteNewLine();
                    }
                    m_bFirstWriteLine = false;

                    if (BaseAdapter.MassDataMode)
                    {
                        m_AggregateRows++;
                    }

                    // WriteRow reads row i from every field's RowValues, so each visible field
                    // must hold at least iStop values.
                    WriteRow(i);
                    WriteToLogfile(i);
                    m_Rows++;
                    m_CurrentRow++;

                    RaiseEventAfterRowProcceeded();
                    if (Cancel == true) break;

                    // Returned as the count of rows written by this call.
                    RowsWritten++;
                }
                return RowsWritten;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// WriteHeaderLines
        /// </summary>
        private void WriteHeaderLines()
        {
            // Each header parameter's string becomes its own line ending in NewLine; null strings
            // are left out, and empty ones are left out only with SuppressEmptyHeadersFooters.
            if (m_HeaderLines != null && m_HeaderLines.Count != 0)
            {
                foreach (string s in m_HeaderLines)
                {
                    object Value = Definition.Flow.Parameters[s].GetString();
                    if (Value != null)
                    {
                        String text = Value.ToString();
                        if (!SuppressEmptyHeadersFooters || text.Length != 0)
                        {
                            m_StreamWriter.Write(text);
                            WriteNewLine();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// CloseWriter
        /// </summary>
        private void CloseWriter()
        {
            // Finishes every cached writer: footer lines, each preceded by NewLine so they follow
            // the last row, then the optional final break, then closing. With deferred header
            // lines the file is then rewritten with those lines in front. The table is cleared
            // afterwards and m_StreamWriter left null.
            if(m_WriteFiles != null)
            {
                foreach (DictionaryEntry writeFile in m_WriteFiles)
                {
                    // m_StreamWriter is set because WriteNewLine and WriteHeaderLines write
                    // through that field.
                    m_StreamWriter = (StreamWriter)writeFile.Value;
                    // The underlying FileStream's name is the full path that was opened.
                    string writeFilename = ((FileStream)m_StreamWriter.BaseStream).Name;
                    //Weitere Aktionen
                    if (m_FooterLines != null && m_FooterLines.Count > 0)
                    {
                        for (int i = 0; i < m_FooterLines.Count; i++)
                        {
                            object Value = Definition.Flow.Parameters[m_FooterLines[i]].GetString();
                            if (Value != null)
                            {
                                String text = Value.ToString();
                                if (!SuppressEmptyHeadersFooters || text.Length != 0)
                                {
                                    WriteNewLine();
                                    m_StreamWriter.Write(text);
                                }
                            }
                        }
                    }
                    // The final break comes after the footers.
                    if (this.AddNewLineAtEndOfFile == true)
                    {
                        WriteNewLine();
                    }
                    m_StreamWriter.Flush();
                    m_StreamWriter.Close();
                    m_StreamWriter.Dispose();
                    m_StreamWriter = null;
                    //Eventuell Kopfzeilen voranstellen
                    if (m_HeaderLines != null && WriteHeaderAtEndOfProcessing == true && m_HeaderLines.Count > 0)
                    {
                        // The finished file is moved to a random name in its own directory, a new
                        // file under the original name receives the header lines, and the moved
                        // content is appended behind them.
                        string tmpFilename = Path.GetRandomFileName();
                        tmpFilename = Path.Combine(Path.GetDirectoryName(writeFilename), tmpFilename);
                        File.Move(writeFilename, tmpFilename);

                        // Opened uncached with the same CodePage settings, so the new file begins
                        // with the same preamble as the moved one.
                        m_StreamWriter = GetStreamWriter(writeFilename, false, false);

                        WriteHeaderLines();
                        // The moved file begins with the byte order mark that the new file got
                        // already, so it is not copied a second time.
                        byte[] bPreamble = m_StreamWriter.Encoding.GetPreamble();

                        m_StreamWriter.Flush();
                        m_StreamWriter.Close();
                        m_StreamWriter.Dispose();
                        m_StreamWriter = null;

                        FileStream fsSource = File.Open(tmpFilename, FileMode.Open);
                        byte[] bStart = new byte[bPreamble.Length];
                        // Copying starts after the moved file's preamble when its first bytes
                        // equal the new file's; otherwise it restarts at byte 0. For UTF-8 with a
                        // byte order mark, the three bytes EF BB BF are skipped; an empty preamble
                        // reads zero bytes and copies from the start.
                        if (fsSource.Read(bStart, 0, bStart.Length) != bStart.Length || !bStart.SequenceEqual(bPreamble)) fsSource.Position = 0;
                        FileStream fsDest = File.Open(writeFilename, FileMode.Append);

                        int BytesRead;
                        int buffersize = 1024 * 1024;
                        byte[] buffer = new byte[buffersize];
                        // Copies in 1 MiB blocks until a read returns less than a full block.
                        do
                        {
                            BytesRead = fsSource.Read(buffer, 0, buffersize);
                            fsDest.Write(buffer, 0, BytesRead);
                        }
                        while (BytesRead == buffersize);
                        buffer = null;
                        fsSource.Close();
                        fsSource.Dispose();
                        fsDest.Flush();
                        fsDest.Close();
                        fsDest.Dispose();
                        // The moved copy is removed once its content is in the new file.
                        File.Delete(tmpFilename);
                    }
                }
                m_WriteFiles.Clear();
                m_WriteFiles = null;
            }
        }

        /// <summary>
        /// WriteRow
        /// </summary>
        /// <param name="row"></param>
        private void WriteRow(int row)
        {
            // Builds one record from the visible fields in order and writes it without a trailing
            // break. CutChar puts Delimiter between fields, FixLength joins them directly, and
            // LineBased puts each field on its own line, optionally prefixed by its name and
            // separator, with start and end tag lines around the record.
            Boolean TextDelimiterAssigned = false;
            String charStart = string.Empty;
            String charEnd = string.Empty;
            if (TextDelimiter.Length >= 5)
            {
                TextDelimiterAssigned = true;
                charStart = TextDelimiter[0].ToString();
                charEnd = TextDelimiter[TextDelimiter.Length - 1].ToString();
            }

            Boolean firstField = true;
            String newRow = String.Empty;
            foreach (Field field in this.Fields)
            {
                if (field.Visible == false) continue;

                RowValue rowValue = field.RowValues[row];
                // A field linked to another field by Guid takes the value that
                // Definition.Adapters.GetLastFieldValue returns, before formatting.
                if (field.TakeValueFromField != Guid.Empty)
                {
                    rowValue.Value = Definition.Adapters.GetLastFieldValue(field.TakeValueFromField);
                }

                // Leere Felder überspringen
                if (Delimitation == Delimitation.LineBased && LineBasedSkipEmptyFields == true)
                {
                    string FieldValue = (string)rowValue.GetString();
                    if (FieldValue == null || FieldValue == "")
                    {
                        continue;
                    }
                }

                if (Delimitation == Delimitation.CutChar)
                {
                    if (firstField)
                    {
                        firstField = false;
                    }
                    else
                    {
                        newRow += Delimiter;
                    }
                }
                else if (Delimitation == Delimitation.LineBased)
                {
                    if (firstField)
                    {
                        if (LineBasedOption == LineBasedOption.StartEndTag && LineBasedStartTag.Length != 0)
                        {
                            newRow = newRow + LineBasedStartTag + NewLine;
                        }
                        firstField = false;
                    }
                    else
                    {
                        newRow += NewLine;
                    }
                    if (LineBasedEachRowContainsFieldNames == true)
                    {
                        newRow = newRow + field.Name + LineBasedFieldContentSeparator;
                    }
                }

                String SpecialPrefix = string.Empty;
                String FieldValueStr = string.Empty;
                String SpecialPostfix = string.Empty;
                String newField = string.Empty;

                // When quoting applies, Length is lowered by the two quote characters for the
                // Format call and restored after it, so the value and quotes together fit: with
                // Length 10, the value is formatted to at most 8 and written as 10 characters.
                int saveMaxFieldLength = ((TextFileAdapterField)field).Length;
                if (TextDelimiterAssigned)
                {
                    if (field.DataType == DataType.String || UseOnlyForString == false)
                    {
                        if (saveMaxFieldLength > 0)
                        {
                            ((TextFileAdapterField)field).Length = ((TextFileAdapterField)field).Length - (charStart.Length + charEnd.Length);
                        }
                        SpecialPrefix = charStart;
                    }
                }
                // charStart is passed as textcut so that Format doubles embedded quote characters.
                FieldValueStr = Format(field, rowValue, charStart);

                if (TextDelimiterAssigned)
                {
                    if (field.DataType == DataType.String || UseOnlyForString == false)
                    {
                        if (saveMaxFieldLength > 0)
                        {
                            ((TextFileAdapterField)field).Length = saveMaxFieldLength;
                        }
                        SpecialPostfix = charEnd;
                    }
                }

                newField = SpecialPrefix + FieldValueStr + SpecialPostfix;
                if (TextDelimiterAssigned)
                {
                    if (field.DataType == DataType.String || UseOnlyForString == false)
                    {
                        // IgnoreEmptyFields writes an empty quoted value as nothing instead of a
                        // pair of quotes.
                        if (IgnoreEmptyFields == true && FieldValueStr.Length == 0)
                        {
                            newField = "";
                        }
                    }
                }
                newRow += newField;
            }
            // The end tag goes on its own line after the last field.
            if (Delimitation == Delimitation.LineBased && LineBasedOption == LineBasedOption.StartEndTag && LineBasedEndTag.Length != 0)
            {
                newRow = newRow + NewLine + LineBasedEndTag;
            }
            m_StreamWriter.Write(newRow);
        }

        /// <summary>
        /// Writes nothing unless FirstLineFieldNames is set. Headings are quoted only with
        /// QuoteColumnHeadings and a text delimiter, and then for String fields unless
        /// UseOnlyForString is false. Delimiters separate names only in CutChar mode; each name
        /// goes through Format as header text, and the row ends with NewLine.
        /// </summary>
        private void WriteFieldsNames()
        {
            if (!FirstLineFieldNames) return;

            Boolean TextDelimiterAssigned = false;
            String charStart = "";
            String charEnd = "";
            if (QuoteColumnHeadings && TextDelimiter.Length >= 5)
            {
                TextDelimiterAssigned = true;
                charStart = TextDelimiter[0] + "";
                charEnd = TextDelimiter[TextDelimiter.Length - 1] + "";
            }          


            Boolean firstField = true;
            String newRow = String.Empty;
            foreach (Field field in Fields)
            {
                if (!field.Visible) continue;

                if (Delimitation == Delimitation.CutChar)
                {
                    //Delimiter
                    if (firstField)
                    {
                        firstField = false;
                    }
                    else
                    {
                        newRow += Delimiter;
                    }
                }
                String SpecialPrefix = string.Empty;
                String SpecialPostfix = string.Empty;
                String FieldValueStr = string.Empty;

                // Length is lowered and restored around Format in the same way as in WriteRow.
                int saveMaxFieldLength = ((TextFileAdapterField)field).Length;                    
                if (TextDelimiterAssigned)
                {
                    if (field.DataType == DataType.String || UseOnlyForString == false)
                    {
                        if (saveMaxFieldLength > 0)
                        {
                            ((TextFileAdapterField)field).Length = ((TextFileAdapterField)field).Length - (charStart.Length + charEnd.Length);
                        }
                        SpecialPrefix = charStart;
                    }
                }
                FieldValueStr = Format(field, field.Name, charStart);

                if (TextDelimiterAssigned)
                {
                    if (field.DataType == DataType.String || UseOnlyForString == false)
                    {
                        if (saveMaxFieldLength > 0)
                        {
                            ((TextFileAdapterField)field).Length = saveMaxFieldLength;
                        }
                        SpecialPostfix = charEnd;
                    }
                }
                newRow += SpecialPrefix + FieldValueStr + SpecialPostfix;
            }
            m_StreamWriter.Write(newRow);
            WriteNewLine();
        }
        #endregion

        #region "Hilfsroutinen zum Vorbereiten"

        /// <summary>
        /// Ermittelt die ersten Zeilen der Datei
        /// </summary>
        /// <param name="bSplit"></param>
        /// <returns></returns>
        public string[][] GetFirstLines(int lines, bool bSplit)
        {
            // Preview of up to "lines" rows. Read definitions read the file directly; write
            // definitions first run the flow in test mode through Fitter (mass-data work with
            // several steps, memory work otherwise) and then read the file it produced. bSplit
            // chooses records split into columns over raw lines.
            m_bDoGetFirstLines = true;
            string[][] res = null;
            if (this.Definition.DefinitionType == DefinitionType.Read)
            {
                if (!bSplit)
                {
                    res = GetFirstLinesRaw(lines);
                }
                else
                {
                    res = GetFirstLinesSplit(lines);
                }
            }
            else
            {
                int oldRows = m_Rows;
                // The current row count is kept aside and the fields emptied so that the test run
                // starts from zero; m_Rows is put back afterwards.
                m_Rows = 0;

                foreach (Field field in Fields)
                {
                    field.RowValues.Clear();
                }

                // The static test flag makes InitStep redirect the write output to a temporary
                // file, which is then read back.
                BaseAdapter.OnlyTest = true;
                Fitter f = new Fitter(Definition.Flow);
                if (Definition.Flow.Steps.Count > 1)
                {
                    f.AdapterWork = AdapterWork.Massdata;
                }
                else
                {
                    f.AdapterWork = AdapterWork.Memory;
                }
                f.InitDefinition();
                f.DoWork(lines);

                string backUp = Filename;

                // Reading goes to the file just produced; the configured name is restored
                // afterwards.
                Filename = m_TestingFilename;

                if (!bSplit)
                {
                    res = GetFirstLinesRaw(lines);
                }
                else
                {
                    res = GetFirstLinesSplit(lines);
                }

                Filename = backUp;
                m_Rows = oldRows;
            }
            // Cleared so that GetStreamReader resumes looking up earlier test outputs.
            m_bDoGetFirstLines = false;
            return res;
        }
        
        /// <summary>
        /// GetFirstLinesSplit
        /// </summary>
        /// <returns></returns>
        private string[][] GetFirstLinesSplit(int nLines)
        {
            // Mirrors Read's preamble for read definitions (skipped lines, header lines, footer
            // scan), then reads up to nLines records with all columns forced. Returns an array of
            // exactly the rows read, or null when there are none or the file is missing.
            string[][] result = new string[nLines][];

            // Cleared so that a missing file returns null instead of throwing; it stays false
            // until CleanUp.
            m_bFirstRecordRead = false;

            for (int i=0;i<SkipFirstLines;i++)
            {
                RawReadLine();
            }
            if (this.Definition.DefinitionType == DefinitionType.Read
                && m_HeaderLines != null && m_HeaderLines.Count != 0)
            {
                for(int i=0;i<m_HeaderLines.Count;i++)
                {
                    RawReadLine();
                }
            }

            if (this.Definition.DefinitionType == DefinitionType.Read
                && m_FooterLines != null && m_FooterLines.Count != 0)
            {
                if (m_StreamReader == null)
                {
                    string fileName = ReplaceParameter(Filename);
                    m_StreamReader = GetStreamReader(fileName);
                    if (m_StreamReader == null)
                        return null;
                }
                ReadFooterLines();
            }
            int rows = 0;
            int res = 0;
            while(rows++ < nLines)
            {
                // Forcing fills hidden fixed-length fields and adds any trailing text as an extra
                // column.
                string[] row = RawRead(true);
                if(row == null) break;
                result[res++] = row;
            }
            // Closing resets the reader so that a later Read begins a fresh pass.
            CloseReader();
            if (res == 0) return null;
            string[][] result2 = new string[res][];
            rows = 0;
            for (; rows < res; rows++)
            {
                result2[rows] = result[rows];
            }

            return result2;
        }

        /// <summary>
        /// GetFirstLinesRaw
        /// </summary>
        /// <returns></returns>
        private string[][] GetFirstLinesRaw(int nLines)
        {
            // Reads up to nLines lines, each wrapped in a one-element array; SkipEmptyLines
            // applies but SkipFirstLines and header lines do not.
            string[][] result = new string[nLines][];

            int rows = 0;
            int res = 0;
            while (rows++ < nLines)
            {
                string[] row = new string[1];
                row[0] = RawReadLine();
                if (row[0] == null) break;
                result[res++] = row;
            }
            CloseReader();
            if (res == 0) return null;
            string[][] result2 = new string[res][];
            rows = 0;
            for (; rows < res; rows++)
            {
                result2[rows] = result[rows];
            }

            return result2;
        }
        #endregion

        #region Eigenschaften

        [Browsable(true)]
        [Description("File name to be used for read and/or write")]
        public override string Filename
        {
            get
            {
                return m_Filename;
            }
            set
            {
                // Assignments made while Definition is null are dropped.
                if (Definition == null) return;

                // A changed read file name drops the downloaded copy so that the new address is
                // fetched.
                if (Definition.DefinitionType == DefinitionType.Read && m_Filename.CompareTo(value) != 0)
                {
                    m_DownloadedFilename = string.Empty;
                }
                m_Filename = value;
                string fileName = ReplaceParameter(value);
                string PreviousFileName = m_TestingFilename.ToUpper().Trim();
                string CurrentFileName = fileName.ToUpper().Trim();
                // While a writer is open, a new resolved name switches files at once: an existing
                // file is deleted unless appending, a writer already open for it is reused, an
                // existing file continues with a line break, and a new file gets headings.
                if (PreviousFileName != CurrentFileName && m_StreamWriter != null)
                {
                    bool FileExists = File.Exists(fileName);
                    StreamWriter existingStreamWriter = GetWriteOpenedStreamWriter(fileName);
                    if (!AppendToFile && FileExists && existingStreamWriter == null)
                    {
                        FileExists = false;
                        File.Delete(fileName);
                    }
                    if (existingStreamWriter == null)
                        m_bFirstWriteLine = true;
                    m_TestingFilename = fileName;
                    m_StreamWriter = GetStreamWriter(m_TestingFilename, AppendToFile);
                    if (FileExists && existingStreamWriter == null)
                    {
                        WriteNewLine();
                        return;
                    }
                    if (!FileExists && existingStreamWriter == null)
                    {
                        WriteFieldsNames();
                    }
                }
            }
        }

        [Description("The max. length of one separate line")]
        [DefaultValue(32768)]
        public int MaxReadLineLength
        {
            // Read by RawReadLine when it probes a newly opened file.
            get { return m_MaxReadLineLength; }
            set { m_MaxReadLineLength = value; }
        }

        [DefaultValue(false)]
        [Description("The first row contains column headings")]
        public bool FirstLineFieldNames
        {
            // On read the first record gives column headings; on write WriteFieldsNames outputs
            // them.
            get { return m_FirstLineFieldNames; }
            set { m_FirstLineFieldNames = value; }
        }

        [Description("Allow dynamic CSV columns")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool AllowDynamicColumns
        {
            // Lets Read map fields to columns by heading instead of by position.
            get { return m_AllowDynamicColumns; }
            set { m_AllowDynamicColumns = value; }
        }

        [DefaultValue("")]
        [Description("The CSV column separator")]
        public string Delimiter
        {
            get
            {
                // Worked out on first access and kept: ";" by default, or "," when
                // Config.IsLanguageDE() is false and the culture's decimal separator is not ','.
                // FHRegistry is then asked for the user value "sList" under "Control
                // Panel\International\" with that default as fallback. With a "." decimal
                // separator and IsLanguageDE false, "," is the fallback passed.
                if (m_Delimiter.Length == 0)
                {
                    m_Delimiter = ";";
                    if (!Config.IsLanguageDE() && CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator != ",")
                    {
                        m_Delimiter = ",";
                    }
                    FHRegistry reg = new FHRegistry();
                    reg.RegKey = "Control Panel\\International\\";
                    m_Delimiter = reg.GetUserValue("sList", m_Delimiter).ToString();
                }
                return m_Delimiter;
            }
            set { m_Delimiter = value; }
        }

        [DefaultValue("")]
        [Description("Quote CSV Columns with")]
        public string TextDelimiter
        {
            get { return m_TextDelimiter; }
            set
            {
                // Non-empty values are padded to five characters, the first character plus "abc"
                // plus the last: "'" becomes "'abc'" and "[]" becomes "[abc]". Elsewhere Length >=
                // 5 means a text delimiter is set, and the first and last characters are the
                // opening and closing quotes. Null becomes empty.
                m_TextDelimiter = value;
                if (m_TextDelimiter == null)
                {
                    m_TextDelimiter = string.Empty;
                    return;
                }
                if (m_TextDelimiter.Length == 1)
                {
                    m_TextDelimiter = m_TextDelimiter + "abc" + m_TextDelimiter;
                }
                else if (m_TextDelimiter.Length >= 2)
                {
                    m_TextDelimiter = m_TextDelimiter[0].ToString() + "abc" + m_TextDelimiter[m_TextDelimiter.Length - 1].ToString();
                }
            }
        }

        [DefaultValue(true)]
        [Description("Quote text delimiter if occurs")]
        public bool QuoteTextDelimiter
        {
            // On read, doubled opening quotes collapse to one; on write, quote characters inside
            // values are doubled.
            get { return m_QuoteTextDelimiter; }
            set { m_QuoteTextDelimiter = value; }
        }

        [DefaultValue(true)]
        [Description("Check whether the column delimiter occurs within the quotation marks")]
        public bool CheckColumnDelimiterWithinQuotationMarks
        {
            // With false, the quote state is never entered, so delimiters inside quotes split
            // values.
            get { return m_CheckColumnDelimiterWithinQuotationMarks; }
            set { m_CheckColumnDelimiterWithinQuotationMarks = value; }
        }

        [DefaultValue(Delimitation.CutChar)]
        [Description("Kind of text file")]
        public Delimitation Delimitation
        {
            // Chooses the layout used by RawRead, WriteRow, WriteFieldsNames and Format.
            get { return m_Delimitation; }
            set { m_Delimitation = value; }
        }

        [DefaultValue(0)]
        public LineBreaks LineBreak
        {
            // Default and Unix fix NewLine; UserDefinedChar uses the stored sequence and
            // ReadCustomLine.
            get { return m_LineBreak; }
            set { m_LineBreak = value; }
        }

        [Browsable(false)]
        public string NewLine
        {
            get
            {
                // Default gives "\r\n" and Unix "\n"; any other setting returns the stored
                // sequence, which may be empty.
                if (LineBreak == LineBreaks.Default) return "\r\n";
                if (LineBreak == LineBreaks.Unix) return "\n";
                return m_NewLine;
            }
            set { m_NewLine = value; }
        }

        [Description("Add new line at the end of file")]
        [DefaultValue(false)]
        public bool AddNewLineAtEndOfFile
        {
            // Read by CloseWriter after the footers.
            get { return m_AddNewLineAtEndOfFile; }
            set { m_AddNewLineAtEndOfFile = value; }
        }

        public bool UseFieldFormatForColumnHeader
        {
            // With false, header text in Format is filled with spaces in FixLength mode and not
            // filled otherwise.
            get { return m_UseFieldFormatForColumnHeader; }
            set { m_UseFieldFormatForColumnHeader = value; }
        }

        [DefaultValue(0)]
        [Description("Skip the numbers of lines at the beginning")]
        public int SkipFirstLines
        {
            // Counted in lines returned by RawReadLine, so empty lines skipped by SkipEmptyLines
            // do not count.
            get { return m_SkipFirstLines; }
            set { m_SkipFirstLines = value; }
        }

        [Description("Skip empty lines while reading")]
        [DefaultValue(false)]
        public bool SkipEmptyLines
        {
            // Applied when lines are read and again to whole records in Read.
            get { return m_SkipEmptyLines; }
            set { m_SkipEmptyLines = value; }
        }

        [Description("Allow line breaks in columns")]
        [DefaultValue(false)]
        public bool AllowLineBreaksInColumns
        {
            // Enables the multi-line value joining in RawRead for delimited and line-based files.
            get { return m_AllowLineBreaksInColumns; }
            set { m_AllowLineBreaksInColumns = value; }
        }

        [Description("Replace in columns available line breaks")]
        [DefaultValue(false)]
        public bool ReplaceLineBreaks
        {
            // On write, Format replaces one kind of break per value; on read, together with
            // AllowLineBreaksInColumns, it chooses the text that joins lines.
            get { return m_ReplaceLineBreaks; }
            set { m_ReplaceLineBreaks = value; }
        }

        [DefaultValue("")]
        [Description("Replace in columns available line breaks with these character")]
        public string ReplaceLineBreaksWith
        {
            // Used in Format on write and as the join text in RawRead.
            get { return m_ReplaceLineBreaksWith; }
            set { m_ReplaceLineBreaksWith = value; }
        }

        [DefaultValue(false)]
        [Description("Append to an existing file")]
        public bool AppendToFile
        {
            // With false, an existing file is deleted before the first write to it.
            get { return m_AppendToFile; }
            set { m_AppendToFile = value; }
        }

        [Description("Suppress columns headings in existing file")]
        [DefaultValue(true)]
        public bool SuppressColumnHeadings
        {
            // Matters only when rows go into a file that already exists.
            get { return m_SuppressColumnHeadings; }
            set { m_SuppressColumnHeadings = value; }
        }

        [Description("Write headers lines at end of processing")]
        [DefaultValue(true)]
        public bool WriteHeaderAtEndOfProcessing
        {
            // Read by Write and CloseWriter; LoadXML reads it from an attribute of the Headers
            // element.
            get { return m_WriteHeaderAtEndOfProcessing; }
            set { m_WriteHeaderAtEndOfProcessing = value; }
        }

        [Description("Quote only columns of data type String")]
        [DefaultValue(true)]
        public bool UseOnlyForString
        {
            // Applies to quote removal in Read and to quoting in WriteRow and WriteFieldsNames.
            get { return m_UseOnlyForString; }
            set { m_UseOnlyForString = value; }
        }

        [Description("Quote column headings")]
        [DefaultValue(false)]
        public bool QuoteColumnHeadings
        {
            // Needs a text delimiter as well before headings are quoted.
            get { return m_QuoteColumnHeadings; }
            set { m_QuoteColumnHeadings = value; }
        }

        [Description("Do not quote empty fields")]
        [DefaultValue(false)]
        public bool IgnoreEmptyFields
        {
            // Applies only to fields that would be quoted.
            get { return m_IgnoreEmptyFields; }
            set { m_IgnoreEmptyFields = value; }
        }

        [Description("Suppress empty Header/Footer while writing")]
        [DefaultValue(false)]
        public bool SuppressEmptyHeadersFooters
        {
            // Governs both header and footer lines on write.
            get { return m_SuppressEmptyHeadersFooters; }
            set { m_SuppressEmptyHeadersFooters = value; }
        }

        public bool WriteUTFwithoutBOM
        {
            // Inverted into the byte order mark flag of the Unicode encodings built in
            // GetStreamWriter.
            get { return m_WriteUTFwithoutBOM; }
            set { m_WriteUTFwithoutBOM = value; }
        }

        [Category("Line Based")]
        [Description("If a field name occurs multiple times between one record how shall this content be handled.")]
        [DefaultValue(LineBasedStartEndTagOption.Append)]
        [DisplayName("StartEndTagOption")]
        public LineBasedStartEndTagOption LineBasedStartEndTagOption
        {
            // Consulted only in StartEndTag mode when a field name repeats within a record.
            get { return m_LineBasedStartEndTagOption; }
            set { m_LineBasedStartEndTagOption = value; }
        }

        [Description("Multiple field content delimiter in case of StartEndTagOption = Append")]
        [DefaultValue("-FH-")]
        [DisplayName("MultipleFieldDelimiter")]
        [Category("Line Based")]
        public string LineBasedMultipleFieldDelimiter
        {
            // Placed between joined contents when the option is Append.
            get { return m_LineBasedMultipleFieldDelimiter; }
            set { m_LineBasedMultipleFieldDelimiter = value; }
        }

        [DefaultValue(false)]
        [Description("Skip empty fields while writing")]
        [Category("Line Based")]
        [DisplayName("SkipEmptyFields")]
        public bool LineBasedSkipEmptyFields
        {
            // Used only by WriteRow for line-based files.
            get { return m_LineBasedSkipEmptyFields; }
            set { m_LineBasedSkipEmptyFields = value; }
        }

        [DefaultValue(true)]
        [Description("Each row contains field names")]
        [Category("Line Based")]
        [DisplayName("EachRowContainsFieldNames")]
        public bool LineBasedEachRowContainsFieldNames
        {
            // Decides whether rows are split into name and content, and whether Read starts with a
            // field-name pass.
            get { return m_LineBasedEachRowContainsFieldNames; }
            set { m_LineBasedEachRowContainsFieldNames = value; }
        }

        [DisplayName("FieldContentSeparator")]
        [Category("Line Based")]
        [Description("Field content separator")]
        [DefaultValue(":")]
        public string LineBasedFieldContentSeparator
        {
            // Searched with IndexOf, so its first occurrence in a line splits name from content.
            get { return m_LineBasedFieldContentSeparator; }
            set { m_LineBasedFieldContentSeparator = value; }
        }

        [Category("Line Based")]
        [DisplayName("RecordDetection")]
        [Description("Record detection")]
        [DefaultValue(LineBasedOption.FieldNames)]
        public LineBasedOption LineBasedOption
        {
            // Selects the record detection in RawRead and the tag output in WriteRow.
            get { return m_LineBasedOption; }
            set { m_LineBasedOption = value; }
        }

        [Category("Line Based")]
        [DefaultValue("")]
        [Description("Each record starts with")]
        [DisplayName("StartTag")]
        public string LineBasedStartTag
        {
            // Compared with whole lines, using LineBasedStartEndTagIgnoreCase.
            get { return m_LineBasedStartTag; }
            set { m_LineBasedStartTag = value; }
        }

        [DisplayName("EndTag")]
        [Category("Line Based")]
        [DefaultValue("")]
        [Description("Each record ends with")]
        public string LineBasedEndTag
        {
            // Compared with whole lines; an empty value disables end-tag detection.
            get { return m_LineBasedEndTag; }
            set { m_LineBasedEndTag = value; }
        }

        [Category("Line Based")]
        [DisplayName("StartEndTagIgnoreCase")]
        [DefaultValue(true)]
        [Description("Ignore uppler/lower case in Start/End tags")]
        public bool LineBasedStartEndTagIgnoreCase
        {
            // Passed as the ignore-case argument of string.Compare for both tags.
            get { return m_LineBasedStartEndTagIgnoreCase; }
            set { m_LineBasedStartEndTagIgnoreCase = value; }
        }

        #endregion
    }
}
