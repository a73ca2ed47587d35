/*
 * Extracts part of the single input value's text and writes it to the output for the given pipe,
 * in one of two modes chosen by Advanced. In simple mode StartIndex and Length are resolved
 * through ReplaceParameter, converted to integers and used as a 1-based position and a character
 * count, optionally on the reversed text. In advanced mode the text between SearchStart and
 * SearchEnd markers is collected, and the first match, the last match or all matches joined by
 * Delimiter are returned. LoadXML and SaveXML persist only the settings of the active mode, so
 * Advanced is always handled first. ShowProperties hands this instance to the settings dialog.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using TelveRio.Core.Heater;
namespace TelveRio.Core.Heater
{
    public class HSubString : BaseStringHeater
    {
        #region "Internal variables"
        #region "Property variables"
        // Start Index
        private string m_StartPosition = "1";
        // Length
        private string m_Length = "0";
        // ReverseOrder
        private bool m_BackwardsMode = false;
        //
        // Advanced
        private bool m_Advanced = false;
        /// <summary>
        /// The default OnlyFirst makes the advanced search stop after the first marker pair it
        /// finds.
        /// </summary>
        private ExtractType m_Extract = ExtractType.OnlyFirst;
        /// <summary>
        /// Joins matches only when Extract is All; LoadXML and SaveXML read and write it only in
        /// that case.
        /// </summary>
        private string m_Delimiter = string.Empty;
        private string m_SearchStart = string.Empty;
        private string m_SearchEnd = string.Empty;
        /// <summary>
        /// Defaults to true, so marker searches use CurrentCultureIgnoreCase unless this is
        /// switched off.
        /// </summary>
        private bool m_IgnoreCase = true;
        /// <summary>
        /// Defines which found SubStrings will be extracted
        /// </summary>
        public enum ExtractType
        {
            /// <summary>
            /// Will only extract the part which was found first
            /// </summary>
            OnlyFirst,
            /// <summary>
            /// Will only extract the part which was found last
            /// </summary>
            OnlyLast,
            /// <summary>
            /// Will extract all found parts
            /// </summary>
            All
        }
        #endregion
        #endregion
        #region "Constructors"
        /// <summary>
        /// Der Konstruktor der Klasse
        /// </summary>
        public HSubString()
            : base()
        {
            m_DisplayName = "SubString";
            m_Image = LoadBitmapResource("SubString.bmp");
            // Single input only: DoWork reads InValues[0] and nothing else.
            m_MultiIN = false;
        }
        #endregion
        #region "Manipulative inherited properties"
        /// <summary>
        /// Gibt die Hilfedatei im Kompilat zurück
        /// </summary>
        public override int HelpFile
        {
            get { return 1059; }
        }

        #endregion
        #region "Manipulative functions"
        /// <summary>
        /// Verarbeitet die InValues
        /// </summary>
        public override void DoWork(Pipe pipe)
        {
            // Without any input a warning is raised and the step still finishes normally, without
            // assigning an output value.
            if (InValues.Count == 0)
            {
                //
                // Warnung ausgeben
                RaiseFHMessageWarningNoInputParameter();
                //
                // Verarbeitung erfolgreich beenden
                base.DoWork(pipe);
                return;
            }
            // Only the first input is used, in line with m_MultiIN being false.
            HeaterValue inValue = InValues[0];
            // Typisierten Wert besorgen
            object oValue = inValue.GetTypedValue();
            //
            if (oValue == null)
            {
                //
                // Verarbeitung erfolgreich beenden
                base.DoWork(pipe);
                // A null typed value ends the step after base.DoWork without assigning outValue.
                return;
            }
            // An empty string skips both modes below, so the output is set to an empty string.
            string strValue = oValue.ToString();
            HeaterValue outValue = OutValues[pipe];
            #region "Not advanced mode"
            //
            // Länge prüfen
            if (strValue.Length > 0)
            {
                // In simple mode ReverseOrder reverses the text before and after cutting, so
                // positions count from the end; e.g. "abcdef" reversed is "fedcba", start 1 length
                // 2 gives "fe", reversed back to "ef", the last two characters.
                if (!this.Advanced)
                {
                    //
                    // Umkehren falls es gewünscht ist
                    if (this.ReverseOrder) strValue = this.ReverseString(strValue);
                    //
                    // Startposition konvertieren
                    string inputValue = ReplaceParameter(StartIndex);
                    // StartIndex is text that may contain parameters; after ReplaceParameter it is
                    // converted with the adapter's data type format, and a null result means it
                    // could not be read as an integer.
                    oValue = inValue.GetTypedValue(DataType.Integer, FlowObject.DefinitionWrite.Adapter.DataTypeFormat, inputValue);
                    //
                    if (oValue != null)
                    {
                        int startPosition = Convert.ToInt32(oValue);
                        //
                        // Länge konvertieren
                        inputValue = ReplaceParameter(Length);
                        oValue = inValue.GetTypedValue(DataType.Integer, FlowObject.DefinitionWrite.Adapter.DataTypeFormat, inputValue);
                        //
                        if (oValue != null)
                        {
                            // StartIndex is 1-based while Substring is 0-based, hence
                            // startPosition - 1 below; a start of 0 or less, or a negative length,
                            // gives an empty result, as does a start beyond the text.
                            int length = Convert.ToInt32(oValue);
                            //
                            // Prüfungen
                            if ((startPosition) > 0 && (length) >= 0)
                            {
                                //
                                // Prüfungen
                                if ((startPosition) <= strValue.Length)
                                {
                                    // When the requested range runs past the end, the rest from
                                    // the start is taken; e.g. "abcdef", start 3, length 5: 3 + 5
                                    // = 8 > 6, so Substring(2) gives "cdef". A length of 0 also
                                    // means the rest.
                                    if ((startPosition + length) > strValue.Length)
                                    {
                                        //
                                        // TextInput ist zu kurz
                                        strValue = strValue.Substring(startPosition - 1);
                                    }
                                    else if (length <= 0)
                                    {
                                        //
                                        // Länge = 0 heißt gesamten Rest nehmen
                                        strValue = strValue.Substring(startPosition - 1);
                                    }
                                    else
                                    {
                                        //
                                        // Alles OK
                                        strValue = strValue.Substring(startPosition - 1, length);
                                    }
                                }
                                else
                                {
                                    //
                                    // Startposition ist außerhalb
                                    strValue = string.Empty;
                                }
                            }
                            else
                            {
                                //
                                // Startwerte sind ungültig
                                strValue = string.Empty;
                            }
                            //
                            // Umkehren falls es gewünscht ist
                            if (this.ReverseOrder) strValue = this.ReverseString(strValue);
                        }
                        else
                        {
                            //
                            // Wert kann nicht konvertiert werden
                            RaiseFHMessageError(
                                string.Format(RM.GetString("HSubString_1001"), this.StartIndex, DataType.Integer.ToString())
                                );
                            // A length that cannot be converted raises an error and returns
                            // without base.DoWork and without assigning outValue.
                            return;
                        }
                    }
                    else
                    {
                        //
                        // Wert kann nicht konvertiert werden
                        RaiseFHMessageError(
                            string.Format(RM.GetString("HSubString_1000"), this.StartIndex, DataType.Integer.ToString())
                            );
                        // The same applies when the start position cannot be converted.
                        return;
                    }
                }
                #endregion
                #region "Advanced mode"
                else
                {
                    // Advanced mode gathers each piece of text lying between a SearchStart and the
                    // next SearchEnd after it.
                    System.Collections.Generic.List<string> found = new System.Collections.Generic.List<string>();
                    //
                    StringComparison sType = StringComparison.CurrentCultureIgnoreCase;
                    // Both markers are compared with current culture rules; only case sensitivity
                    // changes.
                    if (this.IgnoreCase == false) sType = StringComparison.CurrentCulture;
                    //
                    int iNewSearchA = 0;
                    //
                    // Find start
                    int i = -1;
                    // Find end
                    int j = -1;
                    //
                    string searchStart;
                    string searchEnd;
                    // Markers go through ReplaceParameter on each pass; each start search begins
                    // at iNewSearchA, the position of the last end marker, so an end marker can
                    // also act as the next start marker. E.g. "|a|b|" with both markers "|": i=0,
                    // j=2 gives "a"; i=2, j=4 gives "b"; after 4 no end marker follows, so the
                    // loop stops.
                    while ((i = strValue.IndexOf(searchStart = ReplaceParameter(this.SearchStart), iNewSearchA, sType)) >= 0)
                    {
                        // The end marker is searched only after the whole start marker; if none
                        // follows, the loop ends even if further start markers exist.
                        if ((j = strValue.IndexOf(searchEnd = ReplaceParameter(this.SearchEnd), i + searchStart.Length, sType)) >= 0)
                        {
                            // Only the text between the markers is kept. OnlyFirst leaves after
                            // this match; otherwise a j equal to iNewSearchA means no progress
                            // (both markers empty give i = j = 0) and ends the loop, which would
                            // else repeat without end.
                            found.Add(strValue.Substring(i + searchStart.Length, j - i - searchStart.Length));
                            // Escape
                            if (this.Extract == ExtractType.OnlyFirst)
                                break;
                            else if (j == iNewSearchA)
                                break;
                            else
                                iNewSearchA = j;
                        }
                        else
                            break;
                    }
                    //
                    switch (found.Count > 0)
                    {
                        // When no marker pair was found the output is an empty string.
                        case false:
                            strValue = string.Empty;
                            break;
                        case true:
                            // OnlyLast still scans all pairs, because only OnlyFirst leaves the
                            // loop early.
                            switch (this.Extract)
                            {
                                case ExtractType.All:
                                    {
                                        strValue = string.Empty;
                                        string delimiter = ReplaceParameter(this.Delimiter);
                                        foreach (string f in found)
                                        {
                                            // The delimiter is added only once text has been
                                            // collected, so leading empty matches add nothing;
                                            // e.g. matches "", "x", "y" with "," give "x,y".
                                            if (strValue.Length != 0) strValue += delimiter;
                                            strValue += f;
                                        }
                                        break;
                                    }
                                case ExtractType.OnlyLast:
                                    {
                                        // The last entry is the match found furthest along the
                                        // text.
                                        strValue = found[found.Count - 1];
                                        break;
                                    }

                                default:
                                    {
                                        // OnlyFirst lands here; found then holds exactly one
                                        // entry.
                                        strValue = found[0];
                                        break;
                                    }
                            }
                            break;
                    }
                }
                #endregion
            }
            //
            // Werte in OutPut übernehmen
            outValue.Value = strValue;
            //
            // Verarbeitung erfolgreich beenden
            base.DoWork(pipe);
        }
        #endregion
        #region "Input/Output functions"
        /// <summary>
        /// Lädt den Zustand der Klasse aus einem XML-Node
        /// <para>node: Der Node aus welchem der Zustand geladen werden soll</para>
        /// </summary>
        public override void LoadXML(XmlNode node)
        {
            base.LoadXML(node);
            #region "Heater"
            // When CurrentNode is null after the base call, none of this class's settings are
            // read.
            if (CurrentNode != null)
            {
                XmlNode xml = null;
                //
                xml = CurrentNode.SelectSingleNode("Advanced");
                // Advanced is read first because it decides which group of settings follows;
                // settings of the other mode keep their current values, and a missing node keeps
                // the current value too.
                this.Advanced = GetNodeValueBoolean(xml, this.Advanced);
                if (this.Advanced)
                {
                    xml = CurrentNode.SelectSingleNode("SearchStart");
                    this.SearchStart = GetNodeValueString(xml, this.SearchStart);
                    //
                    xml = CurrentNode.SelectSingleNode("SearchEnd");
                    this.SearchEnd = GetNodeValueString(xml, this.SearchEnd);
                    //
                    xml = CurrentNode.SelectSingleNode("IgnoreCase");
                    this.IgnoreCase = GetNodeValueBoolean(xml, this.IgnoreCase);
                    //
                    xml = CurrentNode.SelectSingleNode("Extract");
                    // SaveXML stores Extract as its name; Delimiter is read only when Extract is
                    // All.
                    this.Extract = (ExtractType)GetNodeValueEnum(xml, typeof(ExtractType), (int)this.Extract);
                    if (this.Extract == ExtractType.All)
                    {
                        xml = CurrentNode.SelectSingleNode("Delimiter");
                        this.Delimiter = GetNodeValueString(xml, this.Delimiter);
                    }
                }
                else
                {
                    xml = CurrentNode.SelectSingleNode("StartIndex");
                    // Flows whose version compares below "3.2.0" stored StartIndex as a 0-based
                    // integer; adding 1 turns it into the 1-based text used now, e.g. a stored 0
                    // (or a missing node) becomes "1".
                    if (FlowObject.Version.CompareTo("3.2.0") < 0)
                    {
                        // Converting old StartIndex data
                        int oldValue = GetNodeValueInteger(xml, 0);
                        oldValue += 1;
                        StartIndex = oldValue.ToString("0");
                    }
                    else
                    {
                        StartIndex = GetNodeValueString(xml, StartIndex);
                    }
                    xml = CurrentNode.SelectSingleNode("Length");
                    Length = GetNodeValueString(xml, Length);
                    //
                    xml = CurrentNode.SelectSingleNode("ReverseOrder");
                    ReverseOrder = GetNodeValueBoolean(xml, ReverseOrder);
                }
            }
            #endregion
        }
        public override void SaveXML(XmlNode node)
        {
            base.SaveXML(node);
            #region "Heater"
            // Schon geladen?
            if (CurrentNode != null)
            {
                XmlNode xml = null;
                //
                xml = CreateNode("Advanced", Advanced);
                CurrentNode.AppendChild(xml);
                if (this.Advanced)
                {
                    xml = CreateNode("SearchStart");
                    SetNodeValueString(xml, this.SearchStart);
                    CurrentNode.AppendChild(xml);
                    //
                    xml = CreateNode("SearchEnd");
                    SetNodeValueString(xml, this.SearchEnd);
                    CurrentNode.AppendChild(xml);
                    //
                    xml = CreateNode("IgnoreCase", IgnoreCase);
                    CurrentNode.AppendChild(xml);
                    //
                    xml = CreateNode("Extract", this.Extract.ToString());
                    CurrentNode.AppendChild(xml);
                    if (this.Extract == ExtractType.All)
                    {
                        xml = CreateNode("Delimiter");
                        SetNodeValueString(xml, this.Delimiter);
                        CurrentNode.AppendChild(xml);
                    }
                }
                else
                {
                    // StartIndex is written as its 1-based text, which LoadXML reads back
                    // unchanged in its non-converting branch.
                    xml = CreateNode("StartIndex", StartIndex);
                    CurrentNode.AppendChild(xml);
                    xml = CreateNode("Length", Length);
                    CurrentNode.AppendChild(xml);
                    //
                    xml = CreateNode("ReverseOrder", ReverseOrder);
                    CurrentNode.AppendChild(xml);
                }
            }
            #endregion
        }
        #endregion
        #region "Functions"
        /// <summary>
        /// Zeigt das Einstellungen-Fenster der Klasse an, gibt DialogResult.OK zurück
        /// wenn Einstellungen übernommen wurden
        /// </summary>
        public override DialogResult ShowProperties()
        {
            // Fenster instanzieren
            frmSubString frm = new frmSubString();
            // Wir selber sind der Heater
            frm.Heater = this;
            frm.Location = frm.PointToScreen(Control.MousePosition);
            // Einstellungen-Fenster zurückgeben!
            return frm.ShowDialog();
        }
        #endregion
        #region "Properties"
        /// <summary>
        /// Kept as text so it can hold parameters that DoWork resolves with ReplaceParameter before
        /// converting; 1-based, default "1".
        /// </summary>
        public string StartIndex
        {
            get { return m_StartPosition; }
            set { m_StartPosition = value; }
        }
        /// <summary>
        /// Also text; the default "0" means the rest of the string from StartIndex.
        /// </summary>
        public string Length
        {
            get { return m_Length; }
            set { m_Length = value; }
        }
        /// <summary>
        /// Makes simple mode cut from the reversed text and reverse the result back.
        /// </summary>
        public bool ReverseOrder
        {
            get { return m_BackwardsMode; }
            set { m_BackwardsMode = value; }
        }
        /// <summary>
        /// Chooses between the position-based cut and the marker search, both in DoWork and in the
        /// XML layout.
        /// </summary>
        public bool Advanced
        {
            get { return m_Advanced; }
            set { m_Advanced = value; }
        }
        public ExtractType Extract
        {
            get { return m_Extract; }
            set { m_Extract = value; }
        }
        public string Delimiter
        {
            get { return m_Delimiter; }
            set { m_Delimiter = value; }
        }
        public string SearchStart
        {
            get { return m_SearchStart; }
            set { m_SearchStart = value; }
        }
        public string SearchEnd
        {
            get { return m_SearchEnd; }
            set { m_SearchEnd = value; }
        }
        /// <summary>
        /// When true the search for the SearchStart and SearchEnd will be case-insensitive
        /// </summary>
        public bool IgnoreCase
        {
            get { return m_IgnoreCase; }
            set { m_IgnoreCase = value; }
        }
        #endregion
    }
}
