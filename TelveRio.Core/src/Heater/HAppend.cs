using System;
using System.Windows.Forms;
using System.Xml;
using TelveRio.Core.Heater;
namespace TelveRio.Core.Heater
{
    /// <summary>
    /// Joins all input values into one string with Delimiter between them, wrapped in
    /// AddStringStart and AddStringEnd. In GroupBy mode each result is appended to the one cached
    /// from the previous row until ResetGroupBy(false) clears it.
    /// </summary>
    public class HAppend : BaseStringHeater
    {
        #region "Internal variables"
        //
        // Working variables
        #region "Linien variables"
        private string Linien = null;   // Zuletzt erzeugter Wert (GroupBy)
        #endregion
        //
        // End Working variables
        #region "Property variables"
        private string m_Delimiter = string.Empty;
        /// <summary>
        /// IgnoreEmptyFields both drops delimiters for empty values and, in GroupBy mode, keeps the
        /// delimiter out when either the cached or the new text is empty.
        /// </summary>
        private bool m_IgnoreEmptyFields = false;
        /// <summary>
        /// When set, a row whose text already occurs in the GroupBy cache leaves the cache as it is
        /// instead of appending.
        /// </summary>
        private bool m_IgnoreAlreadyAddedValues = false;
        private string m_AddStringStart = string.Empty;
        private string m_AddStringEnd = string.Empty;
        #endregion
        #endregion
        #region "Constructors"
        /// <summary>
        /// Der Konstruktor der Klasse
        /// </summary>
        public HAppend()
            : base()
        {
            m_DisplayName = "Append";
            m_Image = LoadBitmapResource("Append.bmp");
            m_MultiIN = true;
            m_SupportGroupBy = true;
        }
        #endregion
        #region "Manipulative functions"
        /// <summary>
        /// Verarbeitet die InValues
        /// </summary>
        public override void DoWork(Pipe pipe)
        {
            // Without inputs the heater only warns and still calls base.DoWork, so the row is
            // finished and the output value stays untouched.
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
            //
            // Neuer Wert
            string NewValue;
            string strTmpValue = string.Empty;
            foreach (HeaterValue inValue in InValues)
            {
                // A null or empty input still adds a delimiter in the else branch unless
                // IgnoreEmptyFields is set, so "a", empty, "c" gives "a;;c" with ';' as Delimiter.
                if (!inValue.IsEmpty && inValue.Value != null)
                {
                    // Typisierten Wert besorgen
                    object Value = inValue.GetTypedValue();
                    //
                    if (Value != null)
                    {
                        // A typed value that turns into an empty string takes this path instead of
                        // the empty-input branch below.
                        NewValue = Value.ToString();
                        // Doppelte Werte erlaubt, Wert leer oder noch nicht enthalten?
                        if (!IgnoreAlreadyAddedValues || NewValue.Length == 0 || strTmpValue.IndexOf(NewValue) < 0)
                        {
                            // Ist das Feld nicht leer?
                            if (strTmpValue.Length != 0)
                            {
                                // "Leere Felder ausblenden" und neuer Wert nicht leer?
                                if (!IgnoreEmptyFields || NewValue.Length != 0)
                                {
                                    // Trennzeichen vor Wert hinzufügen
                                    strTmpValue = strTmpValue + Delimiter;
                                }
                            }
                            // Wert hinzufügen
                            strTmpValue += NewValue;
                        }
                    }
                }
                else if (!IgnoreEmptyFields)
                {
                    // Trennzeichen vor Wert hinzufügen
                    strTmpValue += Delimiter;
                }
            }
            //
            // GroupBy-Mode
            // aktiv und schon einmal Werte hinzugefügt?
            if (ActAsGroupBy && Linien != null)
            {
                // Leere Felder nicht ausblenden oder beide Werte nicht leer und
                //     doppelte Werte erlaubt oder neuer Wert noch nicht enthalten?
                if ((!IgnoreEmptyFields || (strTmpValue.Length != 0 && Linien.Length != 0)) &&
                    (!IgnoreAlreadyAddedValues || (IgnoreAlreadyAddedValues && Linien.IndexOf(strTmpValue) < 0)))
                {
                    // Trennzeichen nach Wert hinzufügen
                    Linien += Delimiter;
                }
                // Doppelte Werte ausblenden und Wert bereits enthalten?
                if ((IgnoreAlreadyAddedValues && Linien.IndexOf(strTmpValue) >= 0))
                {
                    // Bisherigen Wert beibehalten
                    strTmpValue = Linien;
                }
                else
                {
                    // Sonst neuen Wert an Cache anfügen
                    strTmpValue = Linien + strTmpValue;
                }
            }
            //
            // Neuen Wert in Cache und auf Pipe schreiben
            OutValues[pipe].Value = AddStringStart + strTmpValue + AddStringEnd;
            // The cache keeps the value without AddStringStart and AddStringEnd, so the next
            // grouped row appends to the bare text and the prefix and suffix appear only once
            // around the whole result.
            Linien = strTmpValue;
            //
            // Verarbeitung erfolgreich beenden
            base.DoWork(pipe);
        }
        #endregion
        #region "Manipulative inherited functions"
        /// <summary>
        /// Setzt den zwischengespeicherten GroupBy-Wert zurück
        /// </summary>
        /// <param name="GroupBy"></param>
        public override void ResetGroupBy(bool GroupBy)
        {
            // Ist GroupBy = false?
            if (GroupBy == false)
            {
                // Linien zurückstellen
                Linien = null;
            }
        }
        #endregion
        #region "Private inherited properties"
        /// <summary>
        /// Gibt die Hilfedatei im Kompilat zurück
        /// </summary>
        public override int HelpFile
        {
            // Identifier of this heater's help entry; it has to match the compiled help.
            get { return 1083; }
        }

        #endregion
        #region "Input/Output functions"
        /// <summary>
        /// Lädt den Zustand der Klasse aus einem XML-Node
        /// <para>node: Der Node aus welchem der Zustand geladen werden soll</para>
        /// </summary>
        public override void LoadXML(XmlNode node)
        {
            // CurrentNode is set by the base load, so the settings below are read only when it
            // exists.
            base.LoadXML(node);
            #region "Heater"
            if (CurrentNode != null)
            {
                XmlNode xml = null;
                //
                xml = CurrentNode.SelectSingleNode("Delimiter");
                // Missing nodes fall back to empty strings here, because SaveXML writes no node
                // for empty settings.
                Delimiter = GetNodeValueString(xml, string.Empty);
                //
                xml = CurrentNode.SelectSingleNode("IgnoreEmptyFields");
                IgnoreEmptyFields = GetNodeValueBoolean(xml, IgnoreEmptyFields);
                //
                xml = CurrentNode.SelectSingleNode("IgnoreAlreadyAddedValues");
                IgnoreAlreadyAddedValues = GetNodeValueBoolean(xml, IgnoreAlreadyAddedValues);
                //
                xml = CurrentNode.SelectSingleNode("AddStringStart");
                AddStringStart = GetNodeValueString(xml, string.Empty);
                //
                xml = CurrentNode.SelectSingleNode("AddStringEnd");
                AddStringEnd = GetNodeValueString(xml, string.Empty);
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
                // Trennzeichen
                if (Delimiter.Length != 0)
                {
                    xml = CreateNode("Delimiter");
                    SetNodeValueString(xml, Delimiter);
                    CurrentNode.AppendChild(xml);
                }
                //
                // IgnoreEmptyFields
                if (IgnoreEmptyFields == true)
                {
                    xml = CreateNode("IgnoreEmptyFields", IgnoreEmptyFields);
                    CurrentNode.AppendChild(xml);
                }
                //
                // IgnoreAlreadyAddedValues
                if (IgnoreAlreadyAddedValues == true)
                {
                    xml = CreateNode("IgnoreAlreadyAddedValues", IgnoreAlreadyAddedValues);
                    CurrentNode.AppendChild(xml);
                }
                //
                // String am Anfang anhängen
                if (AddStringStart.Length != 0)
                {
                    xml = CreateNode("AddStringStart");
                    SetNodeValueString(xml, AddStringStart);
                    CurrentNode.AppendChild(xml);
                }
                //
                // String am Ende anhängen
                if (AddStringEnd.Length != 0)
                {
                    xml = CreateNode("AddStringEnd");
                    SetNodeValueString(xml, AddStringEnd);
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
            frmAppend frm = new frmAppend();
            // Wir selber sind der Heater
            frm.Heater = this;
            // Opens the settings dialog near the current mouse position.
            frm.Location = frm.PointToScreen(Control.MousePosition);
            // Einstellungen-Fenster zurückgeben!
            return frm.ShowDialog();
        }
        #endregion
        #region "Properties"
        /// <summary>
        /// Gibt das zu verwendende Trennzeichen zwischen den Einträgen zurück oder legt es fest
        /// </summary>
        public string Delimiter
        {
            get
            {
                return m_Delimiter;
            }
            set
            {
                // null is stored as an empty string, so DoWork and SaveXML can read Length without
                // a null check.
                if (value != null)
                    m_Delimiter = value;
                else
                    m_Delimiter = string.Empty;
            }
        }
        /// <summary>
        /// Gibt zurück, ob leere Felder ignoriert werden sollen oder legt dies fest
        /// </summary>
        public bool IgnoreEmptyFields
        {
            get
            {
                return m_IgnoreEmptyFields;
            }
            set
            {
                m_IgnoreEmptyFields = value;
            }
        }
        /// <summary>
        /// Gibt zurück, ob schon zugewiesene Werte erneut zugewiesen werden sollen oder legt dies fest
        /// </summary>
        public bool IgnoreAlreadyAddedValues
        {
            get
            {
                return m_IgnoreAlreadyAddedValues;
            }
            set
            {
                m_IgnoreAlreadyAddedValues = value;
            }
        }
        /// <summary>
        /// Gibt zurück, ob am Anfang anzufügender String oder legt diesen Anfang fest
        /// </summary>
        public string AddStringStart
        {
            get
            {
                return m_AddStringStart;
            }
            set
            {
                m_AddStringStart = value;
            }
        }
        /// <summary>
        /// Gibt zurück, ob am Ende anzufügender String oder legt dieses Ende fest
        /// </summary>
        public string AddStringEnd
        {
            get
            {
                return m_AddStringEnd;
            }
            set
            {
                m_AddStringEnd = value;
            }
        }
        #endregion
    }
}
