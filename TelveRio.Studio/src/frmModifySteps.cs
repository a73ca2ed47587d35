/*
 * Edits the ordered steps of a Flow in place. The checked list lboSteps mirrors Flow.Steps index
 * for index, and selecting a row loads that step's name, description, warning flag, logging
 * settings and adapter names into the controls. Change handlers write each edit straight back to
 * the selected Step object and set IsDirty, while m_bInit silences those handlers whenever the
 * code itself fills controls. Steps can be added, removed, moved, toggled, and copied to or pasted
 * from the clipboard as XML, with a timer polling the clipboard to enable pasting. On close,
 * IsDirty decides whether the user is asked about changes and which DialogResult the caller sees.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using TelveRio.Core;
using System.Media;
using TelveRio.Core.Adapter;
using TelveRio.Core.License;
using System.ComponentModel;

namespace TelveRio.Studio
{
    public partial class frmModifySteps : BaseDialog
    {
        /// <summary>
        /// While true, the change handlers return without touching the Flow. It starts true so that
        /// events raised while the form is built and first filled are ignored, and code that fills
        /// controls sets it around the fill.
        /// </summary>
        private bool m_bInit = true;
        /// <summary>
        /// Read by frmModifySteps_FormClosing to decide whether to prompt and by btnOK_Click to
        /// choose the DialogResult.
        /// </summary>
        private bool m_IsDirty;
        private Flow m_Flow;

        public frmModifySteps()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Fills both adapter combos and the step list, then selects a step, which loads its fields
        /// through lboSteps_SelectedIndexChanged.
        /// </summary>
        private void frmModifySteps_Load(object sender, EventArgs e)
        {
            List<string> ListAdaptersReadShort = new List<string>(), ListAdaptersWriteShort, ListAdaptersWriteLong;
            int iAdapter;
            int iSelectedStep;
            List<string> ListAdaptersReadLong = new List<string>();
            ListAdaptersWriteShort = new List<string>();
            ListAdaptersWriteLong = new List<string>();

            // In runtime mode new steps and adapter changes are blocked by disabling the controls
            // that start them.
            if (Flow.Runtime == true)
            {
                btnNew.Enabled = false;
                btnReadAdd.Enabled = false;
                btnWriteAdd.Enabled = false;
                cboAdaptersRead.Enabled = false;
                cboAdaptersWrite.Enabled = false;
            }

            // The combos get only the short names; the adapter lists show ShortName as well, which
            // lets the list and combo be matched by comparing text.
            BaseAdapter.GetAdapterListRead(ListAdaptersReadShort, ListAdaptersReadLong);
            BaseAdapter.GetAdapterListWrite(ListAdaptersWriteShort, ListAdaptersWriteLong);

            foreach (string s in ListAdaptersReadShort)
            {
                cboAdaptersRead.Items.Add(s);
            }

            foreach (string s in ListAdaptersWriteShort)
            {
                cboAdaptersWrite.Items.Add(s);
            }

            // Fill list of steps
            iAdapter = 0;
            iSelectedStep = -1;

            // Each row reads "n - name" with n counting from 1, and its check mirrors Step.Active.
            // m_bInit is still true, so ItemCheck events raised by these adds are ignored.
            foreach (Step s in Flow.Steps)
            {
                lboSteps.Items.Add(string.Format("{0} - {1}", iAdapter + 1, s.Name), s.Active);

                if (s == Flow.CurrentStep)
                {
                    iSelectedStep = iAdapter;
                }

                iAdapter++;
            }

            // Cleared before the selection below, so lboSteps_SelectedIndexChanged runs fully and
            // loads the step's fields.
            m_bInit = false;

            // Reselects the row of Flow.CurrentStep when it is found among the steps, otherwise
            // the first row.
            if (iSelectedStep < 0)
            {
                lboSteps.SelectedIndex = 0;
            }
            else
            {
                lboSteps.SelectedIndex = iSelectedStep;
            }

            // btnToggleSteps_Click compares this label text to decide whether the next click
            // activates or deactivates all steps.
            btnToggleSteps.Text = RM.GetString("frmModifySteps_1008");

        }

        private bool IsDirty
        {
            get
            {
                return m_IsDirty;
            }

            set
            {
                m_IsDirty = value;
            }
        }

        /// <summary>
        /// Must be set before the form loads, since Load reads Flow.Runtime and Flow.Steps. Edits
        /// are written into this object as they are made, whatever DialogResult the dialog returns.
        /// </summary>
        public Flow Flow
        {
            get
            {
                return m_Flow;
            }

            set
            {
                m_Flow = value;
            }
        }
        /// <summary>
        /// The selected row, which is also the step's index in Flow.Steps; -1 when nothing is
        /// selected.
        /// </summary>
        public int CurrentStepIndex
        {
            get
            {
                return lboSteps.SelectedIndex;
            }
        }

        /// <summary>
        /// Loads the selected step into every detail control, or clears the name, description and
        /// warning flag when nothing is selected.
        /// </summary>
        private void lboSteps_SelectedIndexChanged(object sender, EventArgs e)
        {
            Step s;

            if (m_bInit == true)
            {
                return;
            }

            if (lboSteps.SelectedIndex < 0)
            {
                txtStepname.Text = string.Empty;
                txtDescription.Text = string.Empty;
                btnCopy.Enabled = false;
                chkIgnoreWarnings.Checked = false;

                return;
            }

            btnCopy.Enabled = true;

            // Set while the controls are filled so their change handlers neither write the same
            // values back nor set IsDirty.
            m_bInit = true;

            s = Flow.Steps[lboSteps.SelectedIndex];
            // Also recorded as Flow.CurrentStep, which Load uses to reselect this step the next
            // time the dialog opens.
            Flow.CurrentStep = s;

            txtStepname.Text = s.Name;
            txtDescription.Text = s.Description;
            chkIgnoreWarnings.Checked = s.IgnoreWarnings;

            lboAdaptersRead.Items.Clear();

            foreach (BaseAdapter a in s.DefinitionRead.Adapters)
            {
                lboAdaptersRead.Items.Add(a.ShortName);
            }

            lboAdaptersWrite.Items.Clear();

            foreach (BaseAdapter a in s.DefinitionWrite.Adapters)
            {
                lboAdaptersWrite.Items.Add(a.ShortName);
            }

            txtLogText.Text = s.LogText;
            chkStepStart.Checked = s.LogStart;
            chkStepEnd.Checked = s.LogEnd;
            chkLogEachRow.Checked = s.LogEachRow;
            chkLogWarnings.Checked = s.LogWarnings;
            chkLogErrors.Checked = s.LogErrors;

            m_bInit = false;
        }

        /// <summary>
        /// Renames the selected step and its row together; for row index 1 and text "Export" the
        /// row becomes "2 - Export".
        /// </summary>
        private void txtStepname_TextChanged(object sender, EventArgs e)
        {
            if (lboSteps.SelectedIndex >= 0 && m_bInit == false)
            {
                IsDirty = true;
                // Guards the handlers against events raised while the row text is replaced.
                m_bInit = true;

                Flow.Steps[lboSteps.SelectedIndex].Name = txtStepname.Text;
                lboSteps.Items[lboSteps.SelectedIndex] = string.Format("{0} - {1}", lboSteps.SelectedIndex + 1, txtStepname.Text);
                m_bInit = false;
            }
        }

        /// <summary>
        /// Appends a new active step to the end of the flow and selects it.
        /// </summary>
        private void btnNew_Click(object sender, EventArgs e)
        {
            IsDirty = true;
            Step s;
            // The resource format gets the count after adding, so with two rows it is filled with
            // 3.
            string stepName = string.Format(RM.GetString("Step_1001"), lboSteps.Items.Count + 1);

            s = new Step
            {
                Name = stepName
            };

            Flow.Steps.Add(s);
            Flow.CurrentStep = s;

            // Both the read and write definitions of a new step start with a TextFileAdapter.
            s.DefinitionRead.Adapter = new TextFileAdapter();
            s.DefinitionWrite.Adapter = new TextFileAdapter();

            // The row is added with its bare name and StepOrderDescription then renumbers the
            // list; m_bInit hides the ItemCheck raised by adding the row checked.
            m_bInit = true;
            lboSteps.Items.Add(stepName, true);
            StepOrderDescription();
            m_bInit = false;

            // Selecting the new row fires lboSteps_SelectedIndexChanged, which loads the new step
            // into the fields.
            lboSteps.SelectedIndex = lboSteps.Items.Count - 1;
        }

        /// <summary>
        /// Rewrites every row as "position - name" after an insert, delete or move. For a row "3 -
        /// Load" at index 1, IndexOf gives 2, Substring(4) gives "Load", and the row becomes "2 -
        /// Load".
        /// </summary>
        private void StepOrderDescription()
        {
            for (int i = 0; i < lboSteps.Items.Count; i++)
            {
                string stepName = lboSteps.Items[i].ToString();
                // Items are added as "n - name", so the first "-" is the one after the number.
                int positionSeparator = stepName.IndexOf("-");

                if (positionSeparator > 0)
                {
                    stepName = stepName.Substring(positionSeparator + 2);
                }

                lboSteps.Items[i] = string.Format("{0} - {1}", i + 1, stepName);
            }
        }

        /// <summary>
        /// Writes the description of the selected step on every keystroke.
        /// </summary>
        private void txtDescription_TextChanged(object sender, EventArgs e)
        {
            if (lboSteps.SelectedIndex >= 0 && m_bInit == false)
            {
                IsDirty = true;
                Flow.Steps[lboSteps.SelectedIndex].Description = txtDescription.Text;
            }
        }

        /// <summary>
        /// Removes the selected step from the flow and the list, then selects its neighbour.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            int iSel = lboSteps.SelectedIndex;

            if (iSel < 0)
            {
                return;
            }

            // At least one step is kept; deleting the only row just beeps.
            if (lboSteps.Items.Count > 1)
            {
                IsDirty = true;
                Flow.Steps.RemoveAt(iSel);
                lboSteps.Items.RemoveAt(iSel);

                // Deleting the last row moves the selection up: with 3 rows and index 2 deleted, 2
                // rows remain, so index 1 is selected.
                if (lboSteps.Items.Count <= iSel)
                {
                    iSel--;
                }

                // Selecting reloads the fields from Flow.Steps by index, so the step had to leave
                // Flow.Steps before this line.
                lboSteps.SelectedIndex = iSel;
                StepOrderDescription();
            }
            else
            {
                SystemSounds.Beep.Play();
            }
        }

        /// <summary>
        /// Swaps the selected step with the one above it in both the flow and the list.
        /// </summary>
        private void btnUp_Click(object sender, EventArgs e)
        {
            int iSel = lboSteps.SelectedIndex;

            // Nothing selected or already first row: beep and leave the order as is.
            if (iSel <= 0)
            {
                SystemSounds.Beep.Play();
                return;
            }

            IsDirty = true;
            Step s = Flow.Steps[iSel];

            Flow.Steps.RemoveAt(iSel);
            lboSteps.Items.RemoveAt(iSel);

            iSel--;

            Flow.Steps.Insert(iSel, s);
            // Flow.Steps and lboSteps are kept in the same order, since every handler uses the
            // list index to find the step. The item inserted here already has its "n - " prefix
            // and StepOrderDescription renumbers the list.
            lboSteps.Items.Insert(iSel, string.Format("{0} - {1}", iSel + 1, s.Name));
            // A row inserted into the list starts unchecked, so the step's Active state is
            // restored here.
            lboSteps.SetItemChecked(iSel, s.Active);
            lboSteps.SelectedIndex = iSel;

            StepOrderDescription();
        }

        /// <summary>
        /// Moves the selected step one place down in both the flow and the list.
        /// </summary>
        private void btnDown_Click(object sender, EventArgs e)
        {
            Step s;
            int iSel = lboSteps.SelectedIndex;

            // With 3 rows, index 2 is already last and only beeps; index 1 moves to 2.
            if (iSel < 0 || iSel >= lboSteps.Items.Count - 1)
            {
                SystemSounds.Beep.Play();
                return;
            }

            IsDirty = true;
            s = Flow.Steps[iSel];

            Flow.Steps.RemoveAt(iSel);
            lboSteps.Items.RemoveAt(iSel);

            iSel++;

            Flow.Steps.Insert(iSel, s);
            lboSteps.Items.Insert(iSel, string.Format("{0} - {1}", iSel + 1, s.Name));
            lboSteps.SetItemChecked(iSel, s.Active);
            lboSteps.SelectedIndex = iSel;

            StepOrderDescription();
        }

        /// <summary>
        /// Points the read combo at the adapter picked in the list by matching its short name; when
        /// no name matches, the combo keeps its prior selection.
        /// </summary>
        private void lboAdaptersRead_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lboAdaptersRead.SelectedIndex >= 0)
            {
                // Raised so cboAdaptersRead_SelectedIndexChanged does not treat this sync as a
                // request to change the adapter.
                m_bInit = true;
                string sSearch = lboAdaptersRead.SelectedItem.ToString();

                for (int i = 0; i < cboAdaptersRead.Items.Count; i++)
                {
                    if (cboAdaptersRead.Items[i].ToString() == sSearch)
                    {
                        cboAdaptersRead.SelectedIndex = i;
                        break;
                    }
                }

                m_bInit = false;
            }
            else
            {
                // No guard is needed here because ChangeAdapter ignores a negative combo index.
                cboAdaptersRead.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Same sync as for the read list, applied to the write list and combo.
        /// </summary>
        private void lboAdaptersWrite_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lboAdaptersWrite.SelectedIndex >= 0)
            {
                m_bInit = true;
                string sSearch = lboAdaptersWrite.SelectedItem.ToString();

                for (int i = 0; i < cboAdaptersWrite.Items.Count; i++)
                {
                    if (cboAdaptersWrite.Items[i].ToString() == sSearch)
                    {
                        cboAdaptersWrite.SelectedIndex = i;
                        break;
                    }
                }

                m_bInit = false;
            }
            else
            {
                cboAdaptersWrite.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Also runs after OK, but btnOK_Click has already cleared IsDirty, so only other ways of
        /// closing reach the prompt.
        /// </summary>
        private void frmModifySteps_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (IsDirty == true)
            {
                // ask if the user wants to save the changes
                DialogResult iResult = MessageBox.Show(RM.GetString("frmModifySteps_1002"),
                                                        Config.AppName, MessageBoxButtons.YesNoCancel,
                                                        MessageBoxIcon.Question,
                                                        MessageBoxDefaultButton.Button3);

                // Cancel keeps the dialog open. Yes closes it with OK, and No leaves DialogResult
                // unchanged.
                if (iResult == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
                else if (iResult == DialogResult.Yes)
                {
                    DialogResult = DialogResult.OK;
                }
            }
        }

        /// <summary>
        /// OK reports DialogResult.OK only when something changed, otherwise Cancel. Clearing
        /// IsDirty keeps the closing handler from prompting.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (IsDirty == false)
            {
                DialogResult = DialogResult.Cancel;
            }

            IsDirty = false;
        }

        /// <summary>
        /// The read adapter list is not changed here; with an adapter chosen an information message
        /// appears, and without one an exclamation sound plays.
        /// </summary>
        private void btnReadAdd_Click(object sender, EventArgs e)
        {
            if (cboAdaptersRead.SelectedIndex >= 0)
            {
                MessageBox.Show(RM.GetString("frmModifySteps_1000"), Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                SystemSounds.Exclamation.Play();
            }
        }

        /// <summary>
        /// Delete, up and down for read adapters show the same information message and leave the
        /// list unchanged.
        /// </summary>
        private void btnReadDelete_Click(object sender, EventArgs e)
        {
            MessageBox.Show(RM.GetString("frmModifySteps_1000"), Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void btnReadUp_Click(object sender, EventArgs e)
        {
            MessageBox.Show(RM.GetString("frmModifySteps_1000"), Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void btnReadDown_Click(object sender, EventArgs e)
        {
            MessageBox.Show(RM.GetString("frmModifySteps_1000"), Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Appends a new adapter of the chosen type to Flow.DefinitionWrite and lists it by
        /// DisplayName.
        /// </summary>
        private void btnWriteAdd_Click(object sender, EventArgs e)
        {
            if (cboAdaptersWrite.SelectedIndex >= 0)
            {
                IsDirty = true;
                BaseAdapter a = BaseAdapter.CreateAdapterFromName(cboAdaptersWrite.Items[cboAdaptersWrite.SelectedIndex].ToString());

                Flow.DefinitionWrite.Adapters.Add(a);
                lboAdaptersWrite.Items.Add(a.DisplayName);
                // Clearing the list selection also clears the write combo through
                // lboAdaptersWrite_SelectedIndexChanged.
                lboAdaptersWrite.SelectedIndex = -1;
            }
            else
            {
                SystemSounds.Exclamation.Play();
            }
        }

        /// <summary>
        /// Removes the selected write adapter and selects a neighbour.
        /// </summary>
        private void btnWriteDelete_Click(object sender, EventArgs e)
        {
            int iSel = lboAdaptersWrite.SelectedIndex;

            if (iSel < 0)
            {
                return;
            }

            // At least one write adapter is kept; with one left it just beeps. With 3 adapters and
            // index 2 removed, index 1 is selected.
            if (lboAdaptersWrite.Items.Count > 1)
            {
                IsDirty = true;
                Flow.DefinitionWrite.Adapters.RemoveAt(iSel);
                lboAdaptersWrite.Items.RemoveAt(iSel);

                if (lboAdaptersWrite.Items.Count <= iSel)
                {
                    iSel--;
                }

                lboAdaptersWrite.SelectedIndex = iSel;
            }
            else
            {
                SystemSounds.Beep.Play();
            }
        }

        /// <summary>
        /// Swaps the selected write adapter with the one above it in the definition and the list.
        /// </summary>
        private void btnWriteUp_Click(object sender, EventArgs e)
        {
            int iSel = lboAdaptersWrite.SelectedIndex;

            if (iSel > 0)
            {
                BaseAdapter a;

                IsDirty = true;
                a = Flow.DefinitionWrite.Adapters[iSel];

                Flow.DefinitionWrite.Adapters.RemoveAt(iSel);
                lboAdaptersWrite.Items.RemoveAt(iSel);

                iSel--;

                Flow.DefinitionWrite.Adapters.Insert(iSel, a);
                lboAdaptersWrite.Items.Insert(iSel, a.ShortName);
                lboAdaptersWrite.SelectedIndex = iSel;
            }
            else
            {
                SystemSounds.Beep.Play();
            }
        }

        /// <summary>
        /// Swaps the selected write adapter with the one below it; with 3 adapters only indices 0
        /// and 1 can move.
        /// </summary>
        private void btnWriteDown_Click(object sender, EventArgs e)
        {
            int iSel = lboAdaptersWrite.SelectedIndex;

            if (iSel >= 0 && iSel < lboAdaptersWrite.Items.Count - 1)
            {
                BaseAdapter a;

                IsDirty = true;
                a = Flow.DefinitionWrite.Adapters[iSel];

                Flow.DefinitionWrite.Adapters.RemoveAt(iSel);
                lboAdaptersWrite.Items.RemoveAt(iSel);

                iSel++;

                Flow.DefinitionWrite.Adapters.Insert(iSel, a);
                lboAdaptersWrite.Items.Insert(iSel, a.ShortName);
                lboAdaptersWrite.SelectedIndex = iSel;
            }
            else
            {
                SystemSounds.Beep.Play();
            }
        }

        /// <summary>
        /// Picking a read adapter type in the combo tries to replace the adapter selected in the
        /// read list.
        /// </summary>
        private void cboAdaptersRead_SelectedIndexChanged(object sender, EventArgs e)
        {
            ChangeAdapter(cboAdaptersRead, lboAdaptersRead, Flow.DefinitionRead);
        }

        /// <summary>
        /// Picking a write adapter type in the combo tries to replace the adapter selected in the
        /// write list.
        /// </summary>
        private void cboAdaptersWrite_SelectedIndexChanged(object sender, EventArgs e)
        {
            ChangeAdapter(cboAdaptersWrite, lboAdaptersWrite, Flow.DefinitionWrite);
        }

        /// <summary>
        /// Replaces the adapter selected in lbo with a new adapter of the type chosen in cbo, after
        /// the user confirms. It acts only when both controls have a selection and m_bInit is
        /// false.
        /// </summary>
        private void ChangeAdapter(ComboBox cbo, ListBox lbo, Definition definition)
        {
            // Change adapter
            if (m_bInit == false && cbo.SelectedIndex >= 0 && lbo.SelectedIndex >= 0)
            {
                string s1 = cbo.Items[cbo.SelectedIndex].ToString();
                string s2 = lbo.Items[lbo.SelectedIndex].ToString();
                BaseAdapter a;
                XmlNode n;

                // Choosing the type the row already shows does nothing.
                if (s1 == s2)
                {
                    return;
                }

                // The question defaults to No; declining clears both selections and leaves the
                // adapter as it was.
                if (MessageBox.Show(RM.GetString("frmModifySteps_1001"), Config.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                {
                    lbo.SelectedIndex = -1;
                    cbo.SelectedIndex = -1;
                    return;
                }

                IsDirty = true;
                a = BaseAdapter.CreateAdapterFromName(s1);

                if (a != null)
                {
                    // When this is non-null, the old adapter's settings are serialized with GetXML
                    // and loaded into the new adapter; Definition is assigned first so the new
                    // adapter belongs to the same definition.
                    if (Flow.DefinitionWrite.Adapter != null)
                    {
                        n = definition.Adapters[lbo.SelectedIndex].GetXML();
                        a.Definition = definition;
                        a.LoadXML(n.SelectSingleNode("Adapter"));
                    }

                    // Defaults are applied and the new adapter takes the old one's slot, so the
                    // adapter order is kept.
                    a.InitDefaultParameters();
                    definition.Adapters[lbo.SelectedIndex] = a;
                    lbo.Items[lbo.SelectedIndex] = a.ShortName;
                }

                // Clearing the list selection clears the combo through its handler, which
                // re-enters this method and returns at once because both indices are then
                // negative.
                lbo.SelectedIndex = -1;
                cbo.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// ItemCheck fires before the check state changes, so the negated current state is the
        /// state being set; it is applied to the selected step.
        /// </summary>
        private void lboSteps_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            int iSel = lboSteps.SelectedIndex;

            if (m_bInit == false && (iSel >= 0))
            {
                IsDirty = true;
                Flow.Steps[iSel].Active = !lboSteps.GetItemChecked(iSel);
            }
        }

        /// <summary>
        /// Runs every 500 ms by the designer settings. Paste is enabled only when the clipboard
        /// text starts with the step element of btnCopy_Click; with no text on the clipboard the
        /// button keeps its state.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if ((m_bInit == false) && Clipboard.ContainsText() == true)
            {
                if (Clipboard.GetText(TextDataFormat.UnicodeText).IndexOf("<Step name=\"") == 0)
                {
                    btnPaste.Enabled = true;
                }
                else
                {
                    btnPaste.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Relies on a selected row; lboSteps_SelectedIndexChanged disables btnCopy when there is
        /// none.
        /// </summary>
        private void btnCopy_Click(object sender, EventArgs e)
        {
            int iSel = lboSteps.SelectedIndex;

            Clipboard.SetText(Flow.Steps[iSel].GetXML().InnerXml, TextDataFormat.UnicodeText);
            MessageBox.Show(RM.GetString("frmModifySteps_1004"), "4.3.8", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Pasting is refused in runtime mode and under a freeware license; otherwise the clipboard
        /// step is appended and the list renumbered.
        /// </summary>
        private void btnPaste_Click(object sender, EventArgs e)
        {
            FHLicense4 license = new FHLicense4();

            if (Flow.Runtime == true)
            {
                MessageBox.Show(RM.GetString("frmModifySteps_1005"), "4.3.8", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                if (license.IsFreeware() == true)
                {
                    MessageBox.Show(RM.GetString("frmModifySteps_1006"), "4.3.8", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                else
                {
                    CopyStepFromXmlString(Clipboard.GetText(TextDataFormat.UnicodeText));
                    StepOrderDescription();
                }
            }
        }

        /// <summary>
        /// Builds a new step from clipboard XML, gives it a unique name and fresh IDs, and appends
        /// it to the flow and the list.
        /// </summary>
        private void CopyStepFromXmlString(string xml)
        {
            XmlDocument myDoc = new XmlDocument();
            XmlElement myTemp;
            XmlNode myNode;

            // The text is wrapped in a Temp element so SelectSingleNode("Step") finds the pasted
            // root as a child.
            myTemp = myDoc.CreateElement("Temp");
            myTemp.InnerXml = xml;

            Step s = new Step();

            // Flow and XML are set before LoadXML so the step is tied to this flow while its
            // content is read.
            s.Flow = Flow;

            s.XML = Flow.XML;

            myNode = myTemp.SelectSingleNode("Step");
            s.LoadXML(myNode);

            bool bNameExists;

            // The suffix is added at least once and again until no step matches
            // case-insensitively: with suffix "X" and steps "LoadX" and "LOADXX", "Load" becomes
            // "LoadXXX".
            do
            {
                s.Name += RM.GetString("frmModifySteps_1003");

                bNameExists = false;

                foreach (Step sx in Flow.Steps)
                {
                    if (sx.Name.ToUpper() == s.Name.ToUpper())
                    {
                        bNameExists = true;
                        break;
                    }
                }
            }
            while (bNameExists == true);

            // New GUIDs for the step and each of its adapters keep the copy from sharing IDs with
            // the step it came from.
            s.ID = Guid.NewGuid();

            foreach (BaseAdapter a in s.DefinitionRead.Adapters)
            {
                a.ID = Guid.NewGuid();
            }

            foreach (BaseAdapter a in s.DefinitionWrite.Adapters)
            {
                a.ID = Guid.NewGuid();
            }

            // m_bInit hides the ItemCheck raised by adding the row; the selection that follows
            // loads the new step into the fields.
            m_bInit = true;
            Flow.Steps.Add(s);
            lboSteps.Items.Add(string.Format("{0} - {1}", lboSteps.Items.Count + 1, s.Name), s.Active);
            m_bInit = false;
            lboSteps.SelectedIndex = lboSteps.Items.Count - 1;
            IsDirty = true;
        }

        /// <summary>
        /// Writes the warning flag of the selected step.
        /// </summary>
        private void chkIgnoreWarnings_CheckedChanged(object sender, EventArgs e)
        {
            int iSel = lboSteps.SelectedIndex;

            if (m_bInit == false && iSel >= 0)
            {
                Flow.Steps[iSel].IgnoreWarnings = chkIgnoreWarnings.Checked;
                IsDirty = true;
            }
        }

        /// <summary>
        /// Sets every step active or inactive at once. The label holds the state: when it differs
        /// from resource string 1007 all steps are deactivated and the label switches to 1007,
        /// otherwise all are activated and it switches back. Load sets 1008, so the first click
        /// deactivates.
        /// </summary>
        private void btnToggleSteps_Click(object sender, EventArgs e)
        {
            m_bInit = true;
            bool bActive = true;

            if (btnToggleSteps.Text != RM.GetString("frmModifySteps_1007"))
            {
                bActive = false;
                btnToggleSteps.Text = RM.GetString("frmModifySteps_1007");
            }
            else
            {
                bActive = true;
                btnToggleSteps.Text = RM.GetString("frmModifySteps_1008");
            }

            // m_bInit is set, so the ItemCheck raised by each SetItemChecked does not also write
            // Active through the selected row.
            for (int i = 0; i < lboSteps.Items.Count; i++)
            {
                Flow.Steps[i].Active = bActive;
                lboSteps.SetItemChecked(i, bActive);
            }

            // Sets the backing field directly, with the same effect as IsDirty.
            m_IsDirty = true;
            m_bInit = false;
        }

        /// <summary>
        /// The step of the selected row, or null when none is selected;
        /// lboSteps_SelectedIndexChanged assigns the same step to Flow.CurrentStep.
        /// </summary>
        private Step CurrentStep
        {
            get
            {
                int iSel = lboSteps.SelectedIndex;

                if (iSel >= 0)
                {
                    return Flow.Steps[iSel];
                }

                return null;
            }
        }

        /// <summary>
        /// The logging handlers each write one field of the selected step, skipped while m_bInit is
        /// set or no row is selected.
        /// </summary>
        private void txtLogText_TextChanged(object sender, EventArgs e)
        {
            if (m_bInit == false && (CurrentStep != null))
            {
                IsDirty = true;
                CurrentStep.LogText = txtLogText.Text;
            }
        }

        /// <summary>
        /// Stores whether the step logs each row.
        /// </summary>
        private void chkLogEachRow_CheckedChanged(object sender, EventArgs e)
        {
            if (m_bInit == false && (CurrentStep != null))
            {
                IsDirty = true;
                CurrentStep.LogEachRow = chkLogEachRow.Checked;
            }
        }

        /// <summary>
        /// Stores whether the step logs warnings.
        /// </summary>
        private void chkLogWarnings_CheckedChanged(object sender, EventArgs e)
        {
            if (m_bInit == false && (CurrentStep != null))
            {
                IsDirty = true;
                CurrentStep.LogWarnings = chkLogWarnings.Checked;
            }
        }

        /// <summary>
        /// Stores whether the step logs errors.
        /// </summary>
        private void chkLogErrors_CheckedChanged(object sender, EventArgs e)
        {
            if (m_bInit == false && (CurrentStep != null))
            {
                IsDirty = true;
                CurrentStep.LogErrors = chkLogErrors.Checked;
            }
        }

        /// <summary>
        /// Stores whether the step logs its start.
        /// </summary>
        private void chkStepStart_CheckedChanged(object sender, EventArgs e)
        {
            if (m_bInit == false && (CurrentStep != null))
            {
                IsDirty = true;
                CurrentStep.LogStart = chkStepStart.Checked;
            }
        }

        /// <summary>
        /// Stores whether the step logs its end.
        /// </summary>
        private void chkStepEnd_CheckedChanged(object sender, EventArgs e)
        {
            if (m_bInit == false && (CurrentStep != null))
            {
                IsDirty = true;
                CurrentStep.LogEnd = chkStepEnd.Checked;
            }
        }
    }
}
