/*
 * A WinForms user control for editing a DataTypeFormat. It covers number and currency separators,
 * decimal digits and sign patterns; date, time and date-time patterns with their separators; and a
 * list of true/false text pairs. The property setter stores a clone and, once the control exists,
 * fills every control through InitCtrlValues; Load does the same fill the first time. Separator,
 * digit and symbol handlers write straight into the clone's CultureInfo, while pattern texts, bool
 * pairs and short/long states reach the object only when the property getter runs
 * RefreshClassValues. The shared _initializing flag mutes handlers and FormatChanged during
 * programmatic updates, so code that changes controls sets it first and clears it afterwards.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.ComponentModel;

namespace TelveRio.Core.Controls
{
    /// <summary>
    /// Datentypformat-Einstellungen
    /// </summary>
    public class FHFormatControl : UserControl
    {
        /// <summary>
        /// Starts true so that events raised while the designer code builds the controls do
        /// nothing. Every handler checks this flag, and code that fills controls itself sets it so
        /// those changes are not reported as user edits.
        /// </summary>
        private bool _initializing = true;
        /// <summary>
        /// Only builds the controls. No values are shown until Load calls InitCtrlValues, or until
        /// the property setter does so once the control has been created.
        /// </summary>
        public FHFormatControl()
        {
            InitializeComponent();
        }
        #region Private Felder
        /// <summary>
        /// Backing delegate for FormatChanged. It is only raised through OnValueChanged, so nothing
        /// is reported while the controls are being filled.
        /// </summary>
        private FormatChangedEvent _FormatChanged;
        /// <summary>
        /// The working copy that the handlers change in place. It is set only by the property
        /// setter, which stores a clone or null, and by InitCtrlValues, which replaces null with a
        /// new default instance.
        /// </summary>
        private DataTypeFormat _DataTypeFormat;
        #endregion
        #region 公共事件
        /// <summary>
        /// Explicit accessors combine and remove handlers on the private field, so handlers
        /// attached before Load are kept.
        /// </summary>
        public event FormatChangedEvent FormatChanged
        {
            add
            {
                // Delegate.Combine with a null field returns the added handler itself, so the
                // first subscriber needs no special case.
                _FormatChanged = (FormatChangedEvent)Delegate.Combine(_FormatChanged, value);
            }
            remove
            {
                // Delegate.Remove returns null once the last handler is gone, and OnValueChanged
                // checks for that before invoking.
                _FormatChanged = (FormatChangedEvent)Delegate.Remove(_FormatChanged, value);
            }
        }
        #endregion
        /// <summary>
        /// InitializeComponent never assigns this container, so it stays null and the check in
        /// Dispose skips it.
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// Raises FormatChanged with empty args, but only when the change came from the user.
        /// </summary>
        private void OnValueChanged()
        {
            if (_initializing)
                return;
            // A null delegate means nobody is subscribed. Listeners always receive a plain
            // EventArgs, so they must read the DataTypeFormat property to learn what changed, and
            // that read also copies the control values in.
            if (_FormatChanged != null)
                _FormatChanged(this, new EventArgs());
        }
        /// <summary>
        /// Load fires once, after the handle is first created. Later refills come from the property
        /// setter, the reset and the two separator text handlers.
        /// </summary>
        private void FHFormatControl_Load(object sender, System.EventArgs e)
        {
            InitCtrlValues();
        }

        /// <summary>
        /// Rebuilds every control from _DataTypeFormat and creates a default instance if none was
        /// set. The flag stays true throughout so the selection and text events raised here are
        /// ignored.
        /// </summary>
        private void InitCtrlValues()
        {
            // Creating a default here means the code after this point can dereference
            // _DataTypeFormat without a null check.
            if (_DataTypeFormat == null)
                _DataTypeFormat = new DataTypeFormat();
            _initializing = true;
           
            // Both bool lists are cleared together because their items are matched by position.
            // The parser further down refills them in pairs.
            lboFlase.Items.Clear();
            lboTrue.Items.Clear();
            cboCultures.Items.Clear();
            // The list is rebuilt on every call. Because cboCultures is sorted, item positions do
            // not follow the order of the culture array, which is why the selection and its
            // handler work by display name.
            foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.AllCultures))
            {
                // Neutral cultures are left out of the list. The selection further down matches on
                // DisplayName, so a culture whose name is not in the list leaves nothing selected.
                if (!ci.IsNeutralCulture)
                    cboCultures.Items.Add(ci.DisplayName);
            }

            // The culture handler returns early while the flag is set, so this selection does not
            // reassign the culture or trigger a reset while loading.
            this.cboCultures.SelectedItem = _DataTypeFormat.CultureInfo.DisplayName;
            // Datum
            this.txtDate.Text = _DataTypeFormat.FormatStringDate;
            // Zeit
            this.txtTime.Text = _DataTypeFormat.FormatStringTime;
            // DatumZeit
            this.txtDateTime.Text = _DataTypeFormat.FormatStringDateTime;
            // Datumtrennzeichen
            this.txtDateSeparator.Text = _DataTypeFormat.CultureInfo.DateTimeFormat.DateSeparator;
            // Zeittrennzeichen
            this.txtTimeSeparator.Text = _DataTypeFormat.CultureInfo.DateTimeFormat.TimeSeparator;
            // Bool
            this.txtOutputTrue.Text = this._DataTypeFormat.FormatStringBoolTrue;
            this.txtOutputFalse.Text = this._DataTypeFormat.FormatStringBoolFalse;
            // The button text doubles as the short/long state. RefreshClassValues and the click
            // handlers read it back by comparing it with the same resource string.
            if (!_DataTypeFormat.DateShort)
                btnDate.Text = RM.GetString("FHFormatControl_1001");
            else
                btnDate.Text = RM.GetString("FHFormatControl_1000");
            // The time and date-time buttons follow the same rule: FHFormatControl_1000 when the
            // matching short flag is true, FHFormatControl_1001 otherwise.
            if (!_DataTypeFormat.TimeShort)
                btnTime.Text = RM.GetString("FHFormatControl_1001");
            else
                btnTime.Text = RM.GetString("FHFormatControl_1000");
            if (!_DataTypeFormat.DateTimeShort)
                btnDateTime.Text = RM.GetString("FHFormatControl_1001");
            else
                btnDateTime.Text = RM.GetString("FHFormatControl_1000");

            //Zahl
            RefreshPositiv();
            // Together with RefreshPositiv above, this builds the number samples from the culture
            // as it stands. The pattern combo's handler is blocked by the flag, so no change is
            // reported.
            RefreshNegativ();
            // Decimal separator combo: index 0 is ",", index 1 covers everything else.
            if (_DataTypeFormat.CultureInfo.NumberFormat.NumberDecimalSeparator != ",")
                this.cboNumberDecimalSeparator.SelectedIndex = 1;
            else
                this.cboNumberDecimalSeparator.SelectedIndex = 0;

            // Group separator combo: index 3 is ".", 2 is ",", and any other separator falls back
            // to 0. The separator handlers treat index 0 as "no separator".
            if (_DataTypeFormat.CultureInfo.NumberFormat.NumberGroupSeparator != ".")
            {
                if (_DataTypeFormat.CultureInfo.NumberFormat.NumberGroupSeparator == ",")
                    this.cboNumberGroupSeparator.SelectedIndex = 2;
                else
                    this.cboNumberGroupSeparator.SelectedIndex = 0;
            }
            else
                this.cboNumberGroupSeparator.SelectedIndex = 3;

            // Assigning Value requires the culture's digit count to lie within the control's
            // range. The designer sets its Maximum to 15.
            this.txtNumberDecimals.Value = _DataTypeFormat.CultureInfo.NumberFormat.NumberDecimalDigits;
            //Währung
            RefreshCurrencyNegativ();
            // Each refresh restores the pattern it varied before returning, so listing negative
            // samples before positive ones does not affect either list.
            RefreshCurrencyPositiv();
            // Here the test is for "," directly, but the mapping matches the number combo: ","
            // gives index 0, anything else index 1.
            if (_DataTypeFormat.CultureInfo.NumberFormat.CurrencyDecimalSeparator == ",")
                this.cboCurrencyDecimalSeparator.SelectedIndex = 0;
            else
                this.cboCurrencyDecimalSeparator.SelectedIndex = 1;

            // Same group mapping as the number combo above: "." gives 3, "," gives 2, any other
            // separator gives 0.
            if (_DataTypeFormat.CultureInfo.NumberFormat.CurrencyGroupSeparator != ".")
            {
                if (_DataTypeFormat.CultureInfo.NumberFormat.CurrencyGroupSeparator == ",")
                    this.cboCurrencyGroupSeparator.SelectedIndex = 2;
                else
                    this.cboCurrencyGroupSeparator.SelectedIndex = 0;
            }
            else
                this.cboCurrencyGroupSeparator.SelectedIndex = 3;

            // Same range requirement as the number decimals control, whose Maximum is also 15.
            this.txtCurrencyDecimals.Value = _DataTypeFormat.CultureInfo.NumberFormat.CurrencyDecimalDigits;

            // Setting the symbol raises txtCurrencySign_TextChanged. That handler writes the same
            // symbol back and rebuilds both currency sample lists once more.
            this.txtCurrencySign.Text = _DataTypeFormat.CultureInfo.NumberFormat.CurrencySymbol;

            // FormatStringBool holds true/false pairs. Pairs are split on ';' or ',', and each
            // pair on '/' or '\'. For example "Yes\No;J/N" gives True items Yes, J and False items
            // No, N. A pair with no separator gets an empty False entry, so both lists always keep
            // the same length.
            string[] pairs = _DataTypeFormat.FormatStringBool.Split(new char[] { ';', ',' });
            // An empty FormatStringBool splits into one empty string, which becomes a pair of two
            // empty items.
            if (pairs != null && pairs.Length > 0)
            {
                foreach (string pair in pairs)
                {
                    string[] pairParts = pair.Split(new char[] { '/', '\\' });
                    if (pairParts != null && pairParts.Length > 0)
                    {
                        // Text after a second separator in a pair is dropped. For example "A/B/C"
                        // gives True item A and False item B.
                        lboTrue.Items.Add(pairParts[0]);
                        if (pairParts.Length > 1)
                            lboFlase.Items.Add(pairParts[1]);
                        else
                            lboFlase.Items.Add("");
                    }
                }
            }
            // Cleared before the list selection below so that lboTrue_SelectedIndexChanged runs
            // and copies the first pair into txtTrue and txtFalse.
            _initializing = false;
            if (lboTrue.Items.Count > 0)
            {
                // The false list is selected first. Its handler copies the first pair into txtTrue
                // and txtFalse and selects index 0 in lboTrue under the flag, so the next line
                // finds that index already set.
                lboFlase.SelectedIndex = 0;
                lboTrue.SelectedIndex = 0;
            }
            // Sender is null and messages are suppressed, so a bad pattern only blanks the sample.
            // It never shows a dialog or touches a text box.
            DateTimeTest(null, true);
        }
        /// <summary>
        /// 更新正数显示
        /// </summary>
        private void RefreshPositiv()
        {
            // One positive sample is enough because the N format has no positive pattern setting.
            // It follows only the separators and NumberDecimalDigits.
            NumberFormatInfo nfi = _DataTypeFormat.CultureInfo.NumberFormat;
            // Sample value 123456 / 100 = 1234.56. With "N" and two decimals under a "," group and
            // "." decimal this shows 1,234.56.
            decimal sampleValue = 123456 / (decimal)(100.0);
            // N uses NumberDecimalDigits. With zero digits the same 1234.56 shows as 1,235 under a
            // "," group separator.
            string sampleText = sampleValue.ToString("N", nfi);
            this.txtNumberPositiv.Text = sampleText;
        }
        /// <summary>
        /// 更新货币负数显示
        /// </summary>
        private void RefreshCurrencyNegativ()
        {
            // nfi is the live NumberFormat of the format's culture, not a copy. The loop below
            // changes it while building the samples, so the original pattern is saved first and
            // written back at the end.
            NumberFormatInfo nfi = this._DataTypeFormat.CultureInfo.NumberFormat;
            int index = nfi.CurrencyNegativePattern;
            // -123456 / 100 gives -1234.56, so every item shows the same amount in a different
            // negative currency layout.
            decimal sampleValue = -123456 / (decimal)(100.0);
            cmbCurrencyNegativ.Items.Clear();
            // Patterns 0 through 15 are always listed, plus any higher pattern the culture uses.
            // The combo index therefore equals the pattern number, and RefreshClassValues relies on that.
            for (int i = 0; i <= Math.Max(15, index); i++)
            {
                nfi.CurrencyNegativePattern = i;
                // C uses CurrencyDecimalDigits, the separators and the symbol. For example, with
                // symbol $, pattern 1 gives -$1,234.56 under "," group and "." decimal.
                string sampleText = sampleValue.ToString("C", nfi);
                cmbCurrencyNegativ.Items.Add(sampleText);
            }
            // Setting SelectedIndex can raise cmbCurrencyNegativ_SelectedIndexChanged, which
            // reports a change only when the flag is off.
            cmbCurrencyNegativ.SelectedIndex = index;
            nfi.CurrencyNegativePattern = index;
        }
        /// <summary>
        /// 更新货币正数显示
        /// </summary>
        private void RefreshCurrencyPositiv()
        {
            NumberFormatInfo nfi = this._DataTypeFormat.CultureInfo.NumberFormat;
            int index = nfi.CurrencyPositivePattern;
            // +1234.56 is shown in each of the four layouts. For example, with symbol € and "."
            // group and "," decimal, pattern 3 gives 1.234,56 €.
            decimal sampleValue = 123456 / (decimal)(100.0);
            cmbCurrencyPositiv.Items.Clear();
            // Patterns 0 through 3 are the valid CurrencyPositivePattern values, so the index maps
            // straight to the pattern.
            for (int i = 0; i <= 3; i++)
            {
                nfi.CurrencyPositivePattern = i;
                string sampleText = sampleValue.ToString("C", nfi);
                cmbCurrencyPositiv.Items.Add(sampleText);
            }
            // Selecting the restored pattern keeps the combo and the culture in step.
            // RefreshClassValues therefore writes back the same value unless the user picks
            // another one.
            cmbCurrencyPositiv.SelectedIndex = index;
            nfi.CurrencyPositivePattern = index;
        }
        /// <summary>
        /// 更新数字负数显示
        /// </summary>
        private void RefreshNegativ()
        {
            NumberFormatInfo nfi = this._DataTypeFormat.CultureInfo.NumberFormat;
            int index = nfi.NumberNegativePattern;
            // Same -1234.56 sample, but formatted with N, so the number separators and digits
            // apply rather than the currency ones. For example, with "," group and "." decimal,
            // pattern 0 gives (1,234.56) and pattern 1 gives -1,234.56.
            decimal sampleValue = -123456 / (decimal)(100.0);
            cmbNumberNegativ.Items.Clear();
            // Patterns 0 through 4 are the valid NumberNegativePattern values, so the index maps
            // straight to the pattern.
            for (int i = 0; i <= 4; i++)
            {
                nfi.NumberNegativePattern = i;
                string sampleText = sampleValue.ToString("N", nfi);
                cmbNumberNegativ.Items.Add(sampleText);
            }
            // As in the currency lists, the restore on the next line leaves the culture's pattern
            // as it was before the samples were built.
            cmbNumberNegativ.SelectedIndex = index;
            nfi.NumberNegativePattern = index;
        }
        /// <summary>
        /// 按照控件录入的值设置属性值
        /// </summary>
        private void RefreshClassValues()
        {
            // While the flag is set, reading the property returns the object without copying any
            // control values into it.
            if (_initializing)
                return;
            string boolFormatString = string.Empty;
            // The loop counts lboFlase items and indexes lboTrue with the same i. It relies on
            // both lists always having equal length.
            for (int i = 0; i < this.lboFlase.Items.Count; i++)
            {
                if (boolFormatString.Length > 0)
                    boolFormatString += ";";
                // Pairs are written back as True\False joined by ';'. For example the items Yes/No
                // and J/N become "Yes\No;J\N", which the parser in InitCtrlValues accepts again.
                boolFormatString += lboTrue.Items[i].ToString() + "\\" + lboFlase.Items[i].ToString();
            }
            // The short flags are read back from the button texts. They follow the last click even
            // if the pattern boxes were later edited by hand.
            if (btnDate.Text == RM.GetString("FHFormatControl_1000"))
                _DataTypeFormat.DateShort = true;
            else
                _DataTypeFormat.DateShort = false;
            if (btnTime.Text == RM.GetString("FHFormatControl_1000"))
                _DataTypeFormat.TimeShort = true;
            else
                _DataTypeFormat.TimeShort = false;
            if (btnDateTime.Text == RM.GetString("FHFormatControl_1000"))
                _DataTypeFormat.DateTimeShort = true;
            else
                _DataTypeFormat.DateTimeShort = false;
            // A negative index means nothing is selected. In that case the pattern already on the
            // culture is kept.
            if (this.cmbCurrencyNegativ.SelectedIndex >= 0)
                this._DataTypeFormat.CultureInfo.NumberFormat.CurrencyNegativePattern = this.cmbCurrencyNegativ.SelectedIndex;
            if (this.cmbCurrencyPositiv.SelectedIndex >= 0)
                this._DataTypeFormat.CultureInfo.NumberFormat.CurrencyPositivePattern = this.cmbCurrencyPositiv.SelectedIndex;
            if (this.cmbNumberNegativ.SelectedIndex >= 0)
                this._DataTypeFormat.CultureInfo.NumberFormat.NumberNegativePattern = this.cmbNumberNegativ.SelectedIndex;

            // Pattern texts are copied as they stand in the boxes. Only validation clears a box
            // whose pattern failed to format.
            _DataTypeFormat.FormatStringBool = boolFormatString;
            _DataTypeFormat.FormatStringDate = this.txtDate.Text;
            _DataTypeFormat.FormatStringTime = this.txtTime.Text;
            _DataTypeFormat.FormatStringDateTime = this.txtDateTime.Text;
            _DataTypeFormat.FormatStringBoolTrue = this.txtOutputTrue.Text;
            _DataTypeFormat.FormatStringBoolFalse = this.txtOutputFalse.Text;
            // An empty separator box leaves the culture's separator unchanged.
            if (this.txtDateSeparator.Text.Length > 0)
                _DataTypeFormat.CultureInfo.DateTimeFormat.DateSeparator = this.txtDateSeparator.Text;
            if (this.txtTimeSeparator.Text.Length > 0)
                _DataTypeFormat.CultureInfo.DateTimeFormat.TimeSeparator = txtTimeSeparator.Text;
        }

        #region 公共属性
        /// <summary>
        /// 数据类型格式化属性设置
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        public DataTypeFormat DataTypeFormat
        {
            // Reading this property first copies the current control values into the object.
            // Callers therefore always get what the user sees, including edits that did not raise
            // FormatChanged.
            get
            {
                this.RefreshClassValues();
                return _DataTypeFormat;
            }
            set
            {
                if (value != null)
                {
                    // The control works on a clone, so edits do not touch the caller's instance
                    // until it is read back through the getter. Null is stored as is, and
                    // InitCtrlValues later replaces it with a default.
                    this._DataTypeFormat = value.Clone();
                }
                else
                    this._DataTypeFormat = null;
                // Before the handle exists, Load does the fill instead, so a value assigned early
                // is still shown once the control loads.
                if (this.Created)
                    InitCtrlValues();
            }
        }

        #endregion

        private void cboCultures_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (_initializing)
                return;

            // The culture is found again by DisplayName, because the combo only holds names.
            CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
            string selectedCultureName = string.Empty;
            if (cboCultures.SelectedIndex >= 0)
                selectedCultureName = cboCultures.Items[cboCultures.SelectedIndex].ToString();

            // If two cultures share a display name, the first one in GetCultures order is used,
            // because the loop breaks on the first match.
            foreach (CultureInfo ci in cultures)
            {
                if (ci.DisplayName == selectedCultureName)
                {
                    // This assignment goes through the DataTypeFormat property. Its getter first
                    // copies the control values into the object, so pending edits are captured
                    // before the culture is replaced.
                    DataTypeFormat.CultureInfo = ci;
                    break;
                }
            }
            // After a culture change all other fields are reset from that culture. The reset asks
            // the user first.
            ResetDataToolStripMenuItem_Click(true);
            // If the user declines the reset, only the culture has changed, and a change is still
            // reported here. If the reset is accepted, the event is raised twice: once inside the
            // reset and once here.
            OnValueChanged();
        }

        private void lboTrue_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (_initializing)
                return;
            // The cast holds because the designer wires only lboTrue and lboFlase to this handler.
            ListBox ls = (ListBox)sender;

            // Both list boxes share this handler. The index is checked against both lists before
            // it is used to keep the pair in sync.
            if (ls.SelectedIndex >= 0 && ls.SelectedIndex < lboTrue.Items.Count && ls.SelectedIndex < lboFlase.Items.Count)
            {
                // Setting the text boxes and the other list's selection would fire this handler
                // and the text handlers again, so the flag blocks that re-entry.
                _initializing = true;
                this.txtFalse.Text = this.lboFlase.Items[ls.SelectedIndex].ToString();
                this.txtTrue.Text = this.lboTrue.Items[ls.SelectedIndex].ToString();
                lboTrue.SelectedIndex = ls.SelectedIndex;
                lboFlase.SelectedIndex = ls.SelectedIndex;
                _initializing = false;
            }

        }

        private void btnNew_Click(object sender, System.EventArgs e)
        {
            // The flag covers both Add calls, so nothing reacts to the new items until both lists
            // hold the pair.
            _initializing = true;
            // newPairNumber is the new item count, so with 2 pairs the new ones are NewTrue3 and NewFalse3,
            // and index newPairNumber - 1 selects them.
            int newPairNumber = lboFlase.Items.Count + 1;
            lboFlase.Items.Add("NewFalse" + newPairNumber.ToString());
            lboTrue.Items.Add("NewTrue" + newPairNumber.ToString());
            // Cleared before selecting so the selection handler fills txtTrue and txtFalse with
            // the new pair.
            _initializing = false;
            lboTrue.SelectedIndex = newPairNumber - 1;
            OnValueChanged();
        }

        /// <summary>
        /// Each pair text box writes back into the selected item of its own list.
        /// </summary>
        private void txtTrue_TextChanged(object sender, System.EventArgs e)
        {
            ListBoxValueChanged((TextBox)sender, (ListBox)lboTrue);
        }

        private void txtFalse_TextChanged(object sender, System.EventArgs e)
        {
            ListBoxValueChanged((TextBox)sender, (ListBox)lboFlase);
        }

        /// <summary>
        /// Writes the edited text into the selected item of the given list. With no selection, or
        /// while the flag is set, the edit stays only in the text box.
        /// </summary>
        private void ListBoxValueChanged(TextBox textBox, ListBox listBox)
        {
            if (listBox.SelectedIndex >= 0 && !_initializing)
            {
                _initializing = true;
                // Replacing the item can raise selection events, and the flag keeps the pair
                // handler from writing back into the text boxes.
                listBox.Items[listBox.SelectedIndex] = textBox.Text;
                _initializing = false;
                OnValueChanged();
            }
        }

        private void btnDelete_Click(object sender, System.EventArgs e)
        {
            // The guard checks lboFlase but the index is read from lboTrue. This relies on the
            // selection handler keeping both lists at the same index.
            if (lboFlase.SelectedIndex >= 0)
            {
                _initializing = true;
                // The same index is removed from both lists to keep the pairs aligned.
                int pairIndex = lboTrue.SelectedIndex;
                lboFlase.Items.RemoveAt(pairIndex);
                lboTrue.Items.RemoveAt(pairIndex);
                _initializing = false;
                // If the last item was removed the selection moves to the previous one. If the
                // list is now empty, pairIndex becomes -1 and nothing is selected.
                if (lboTrue.Items.Count <= pairIndex)
                {
                    // For example, with three pairs and index 2 selected, the removal leaves two
                    // items, so the selection moves to index 1.
                    pairIndex = pairIndex - 1;
                }
                if (pairIndex >= 0)
                {
                    lboTrue.SelectedIndex = pairIndex;
                }
                OnValueChanged();
            }
        }

        /// <summary>
        /// The reset button always asks the user first.
        /// </summary>
        private void btnReset_Click(object sender, System.EventArgs e)
        {
            ResetDataToolStripMenuItem_Click(true);
        }

        /// <summary>
        /// Returns false when the user declines the prompt, leaving everything unchanged. Otherwise
        /// it resets the format, refills the controls and reports a change.
        /// </summary>
        private bool ResetDataToolStripMenuItem_Click(bool showMessage)
        {
            // Button2 makes No the default button, so pressing Enter declines the reset.
            if (showMessage && MessageBox.Show(RM.GetString("FHFormatControl_1002"), Config.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return false;

            // ResetFormat works on the control's own copy. The caller's instance is untouched
            // until it reads the property again.
            _DataTypeFormat.ResetFormat();
            // The refill resets every control and leaves the flag cleared, so the change reported
            // next reaches listeners.
            InitCtrlValues();
            OnValueChanged();
            return true;
        }

        /// <summary>
        /// Shared by the date, time and date-time boxes. Every keystroke refreshes all three
        /// samples, with messages suppressed.
        /// </summary>
        private void txtDate_TextChanged(object sender, EventArgs e)
        {
            DateTimeTest(sender, true);
        }

        /// <summary>
        /// Formats the current time with all three patterns. One bad pattern does not stop the
        /// others from being tried. The dialog, and the clearing and focusing of the sender, happen
        /// only when suppressMes is false, which means sender must then be a TextBox.
        /// </summary>
        private void DateTimeTest(object sender, bool suppressMes)
        {
            if (!_initializing)
            {
                // One timestamp is used for all three samples, so they show the same moment.
                System.DateTime now = System.DateTime.Now;
                bool blnFormatMistake = false;
                try
                {
                    // DateTime.ToString throws a FormatException for a pattern it cannot use,
                    // which sets the mistake flag and leaves the sample box with its old text. An
                    // empty pattern does not throw; DateTime then uses its general format.
                    this.txtDateSample.Text = now.ToString(this.txtDate.Text, this._DataTypeFormat.DateTimeFormatInfo);
                }
                catch (Exception es)
                {
                    blnFormatMistake = true;
                    FHTrace.Write(es);
                }
                try
                {
                    this.txtTimeSample.Text = now.ToString(this.txtTime.Text, this._DataTypeFormat.DateTimeFormatInfo);
                }
                catch (Exception es)
                {
                    blnFormatMistake = true;
                    FHTrace.Write(es);
                }

                try
                {
                    this.txtDateTimeSample.Text = now.ToString(this.txtDateTime.Text, this._DataTypeFormat.DateTimeFormatInfo);
                }
                catch (Exception es)
                {
                    blnFormatMistake = true;
                    FHTrace.Write(es);
                }

                // When validation finds a bad pattern, the box that was validated is blanked.
                // Blanking raises its TextChanged handler, which refreshes the samples again with
                // an empty pattern.
                if (blnFormatMistake && !suppressMes)
                {
                    TextBox txt = (TextBox)sender;
                    MessageBox.Show(RM.GetString("FHFormatControl_1003"), Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    txt.Text = "";
                    txt.Focus();
                }
            }
        }

        /// <summary>
        /// Shared by the date, time and date-time boxes. Only validation shows the error dialog;
        /// typing just refreshes the samples.
        /// </summary>
        private void txtDate_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DateTimeTest(sender, false);
        }

        private void btnDate_Click(object sender, EventArgs e)
        {
            // The current button text decides the direction. FHFormatControl_1000 marks the short
            // state, so a click switches to the culture's long pattern and the other resource
            // text.
            if (btnDate.Text == RM.GetString("FHFormatControl_1000"))
            {
                btnDate.Text = RM.GetString("FHFormatControl_1001");
                _DataTypeFormat.DateShort = false;
                // The toggle swaps in the culture's long or short pattern. Setting the text raises
                // txtDate_TextChanged, which refreshes the samples.
                txtDate.Text = this._DataTypeFormat.CultureInfo.DateTimeFormat.LongDatePattern;
            }
            else
            {
                btnDate.Text = RM.GetString("FHFormatControl_1000");
                _DataTypeFormat.DateShort = true;
                txtDate.Text = this._DataTypeFormat.CultureInfo.DateTimeFormat.ShortDatePattern;
            }
            // The change is reported after txtDate has been set, so listeners that read the
            // property see the new pattern.
            OnValueChanged();
        }

        private void btnTime_Click(object sender, EventArgs e)
        {
            // Same toggle as for the date, applied to the culture's time patterns.
            if (btnTime.Text == RM.GetString("FHFormatControl_1000"))
            {
                btnTime.Text = RM.GetString("FHFormatControl_1001");
                _DataTypeFormat.TimeShort = false;
                txtTime.Text = this._DataTypeFormat.CultureInfo.DateTimeFormat.LongTimePattern;
            }
            else
            {
                btnTime.Text = RM.GetString("FHFormatControl_1000");
                _DataTypeFormat.TimeShort = true;
                txtTime.Text = this._DataTypeFormat.CultureInfo.DateTimeFormat.ShortTimePattern;
            }
            OnValueChanged();
        }

        private void btnDateTime_Click(object sender, EventArgs e)
        {
            // The date and time parts are read from the culture as they stand, so earlier
            // separator edits appear in the combined pattern.
            if (btnDateTime.Text == RM.GetString("FHFormatControl_1000"))
            {
                btnDateTime.Text = RM.GetString("FHFormatControl_1001");
                this._DataTypeFormat.DateTimeShort = false;
                // The date-time pattern is the date and time patterns joined by a space. For
                // example "dd.MM.yyyy" and "HH:mm" give "dd.MM.yyyy HH:mm".
                this.txtDateTime.Text = this._DataTypeFormat.CultureInfo.DateTimeFormat.LongDatePattern + " " + DataTypeFormat.CultureInfo.DateTimeFormat.LongTimePattern;
            }
            else
            {
                btnDateTime.Text = RM.GetString("FHFormatControl_1000");
                this._DataTypeFormat.DateTimeShort = true;
                this.txtDateTime.Text = this._DataTypeFormat.CultureInfo.DateTimeFormat.ShortDatePattern + " " + DataTypeFormat.CultureInfo.DateTimeFormat.ShortTimePattern;
            }
            OnValueChanged();
        }

        /// <summary>
        /// Decimal and group separators must differ. The first character of the chosen item is
        /// used, and a leading space at group index 0 stands for no group separator.
        /// </summary>
        private void cboNumberDecimalSeparator_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!_initializing)
            {
                // The flag covers the group combo's SelectedIndex change below, so its handler
                // does not run a second time.
                _initializing = true;
                //赋值数字小数点分隔符
                string decim = cboNumberDecimalSeparator.SelectedItem.ToString().Substring(0, 1);
                //检测数字分组分隔符
                string gr = cboNumberGroupSeparator.SelectedItem.ToString().Substring(0, 1);
                if (gr == " " && this.cboNumberGroupSeparator.SelectedIndex == 0)
                    gr = "";

                // The group separator is cleared before the new decimal separator is written, so
                // the two never hold the same value in between.
                _DataTypeFormat.CultureInfo.NumberFormat.NumberGroupSeparator = "";
                _DataTypeFormat.CultureInfo.NumberFormat.NumberDecimalSeparator = decim;
                //分隔符不能和小数点分隔符相同
                if (decim == gr)
                {
                    // On a clash the group separator moves to the other one of "," and ".". For
                    // example choosing "," as decimal while "," is the group gives the group ".",
                    // index 3.
                    if (decim == ",")
                        gr = ".";
                    else
                        gr = ",";

                    _DataTypeFormat.CultureInfo.NumberFormat.NumberGroupSeparator = gr;
                    if (gr == ",")
                        this.cboNumberGroupSeparator.SelectedIndex = 2;
                    else
                        this.cboNumberGroupSeparator.SelectedIndex = 3;
                }
                else
                    _DataTypeFormat.CultureInfo.NumberFormat.NumberGroupSeparator = gr;

                // The samples are rebuilt only after both separators have their final values.
                RefreshPositiv();
                RefreshNegativ();
                _initializing = false;
                // The change is reported after the flag is cleared, because OnValueChanged stays
                // silent while the flag is set.
                OnValueChanged();
            }
        }

        private void cboNumberGroupSeparator_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!_initializing)
            {
                _initializing = true;
                //获取用户选择的数字分组分隔符
                string gr = cboNumberGroupSeparator.SelectedItem.ToString().Substring(0, 1);
                //获取当前用户的小数点分隔符
                string decim = cboNumberDecimalSeparator.SelectedItem.ToString().Substring(0, 1);
                if (gr == " " && this.cboNumberGroupSeparator.SelectedIndex == 0)
                    gr = "";
                //分隔标示符不能相同
                if (gr == decim)
                {
                    // For example, choosing "." as the group separator while "." is the decimal
                    // separator moves the decimal separator to ",", at index 0.
                    if (gr == ",")
                        decim = ".";
                    else
                        decim = ",";

                    // The group separator is emptied before the decimal separator is written, for
                    // the same reason as in the decimal handler. It is set to gr again just below.
                    _DataTypeFormat.CultureInfo.NumberFormat.NumberGroupSeparator = "";
                    _DataTypeFormat.CultureInfo.NumberFormat.NumberDecimalSeparator = decim;

                    if (decim == ",")
                        this.cboNumberDecimalSeparator.SelectedIndex = 0;
                    else
                        this.cboNumberDecimalSeparator.SelectedIndex = 1;
                }
                // The group separator is written in both branches, after any change to the decimal
                // separator.
                _DataTypeFormat.CultureInfo.NumberFormat.NumberGroupSeparator = gr;

                RefreshPositiv();
                RefreshNegativ();

                _initializing = false;
                OnValueChanged();
            }
        }

        /// <summary>
        /// Same rules as the number separators, applied to the currency settings.
        /// </summary>
        private void cboCurrencyDecimalSeparator_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!_initializing)
            {
                _initializing = true;
                // As for numbers, only the first character of each chosen item is used.
                string decim = cboCurrencyDecimalSeparator.SelectedItem.ToString().Substring(0, 1);
                string gr = cboCurrencyGroupSeparator.SelectedItem.ToString().Substring(0, 1);
                if (gr == " " && this.cboCurrencyGroupSeparator.SelectedIndex == 0)
                    gr = "";
                _DataTypeFormat.CultureInfo.NumberFormat.CurrencyGroupSeparator = "";
                _DataTypeFormat.CultureInfo.NumberFormat.CurrencyDecimalSeparator = decim;
                if (decim == gr)
                {
                    if (decim == ",")
                        gr = ".";
                    else
                        gr = ",";

                    _DataTypeFormat.CultureInfo.NumberFormat.CurrencyGroupSeparator = gr;
                    if (gr == ",")
                        this.cboCurrencyGroupSeparator.SelectedIndex = 2;
                    else
                        this.cboCurrencyGroupSeparator.SelectedIndex = 3;
                }
                else
                {
                    _DataTypeFormat.CultureInfo.NumberFormat.CurrencyGroupSeparator = gr;
                }
                // Only the currency samples are rebuilt, because the number samples do not use the
                // currency separators.
                RefreshCurrencyPositiv();
                RefreshCurrencyNegativ();
                _initializing = false;
                OnValueChanged();
            }
        }

        private void cboCurrencyGroupSeparator_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!_initializing)
            {
                _initializing = true;
                string gr = cboCurrencyGroupSeparator.SelectedItem.ToString().Substring(0, 1);
                string decim = cboCurrencyDecimalSeparator.SelectedItem.ToString().Substring(0, 1);
                if (gr == " " && this.cboCurrencyGroupSeparator.SelectedIndex == 0)
                    gr = "";
                if (gr == decim)
                {
                    // For example, choosing "," as the currency group separator while "," is the
                    // currency decimal separator moves the decimal separator to ".", at index 1.
                    if (gr == ",")
                        decim = ".";
                    else
                        decim = ",";
                    _DataTypeFormat.CultureInfo.NumberFormat.CurrencyGroupSeparator = "";
                    _DataTypeFormat.CultureInfo.NumberFormat.CurrencyDecimalSeparator = decim;

                    if (decim == ",")
                        this.cboCurrencyDecimalSeparator.SelectedIndex = 0;
                    else
                        this.cboCurrencyDecimalSeparator.SelectedIndex = 1;

                }
                _DataTypeFormat.CultureInfo.NumberFormat.CurrencyGroupSeparator = gr;
                RefreshCurrencyPositiv();
                RefreshCurrencyNegativ();
                _initializing = false;
                OnValueChanged();
            }
        }

        /// <summary>
        /// This handler has no flag check, so it also runs while InitCtrlValues sets the symbol
        /// box. It does not raise FormatChanged.
        /// </summary>
        private void txtCurrencySign_TextChanged(object sender, System.EventArgs e)
        {
            // The symbol is stored as typed, even when the box is empty. The separator boxes, by
            // contrast, ignore empty text.
            _DataTypeFormat.CultureInfo.NumberFormat.CurrencySymbol = this.txtCurrencySign.Text;
            RefreshCurrencyNegativ();
            RefreshCurrencyPositiv();
        }

        private void txtNumberDecimals_ValueChanged(object sender, EventArgs e)
        {
            if (_initializing)
                return;
            // The up-down control is capped at 15 in the designer, so the value always fits the
            // digit property.
            _DataTypeFormat.CultureInfo.NumberFormat.NumberDecimalDigits = Convert.ToInt32(txtNumberDecimals.Value);
            // Both number samples depend on the digit count, so both are rebuilt. No change is
            // reported for this edit.
            RefreshPositiv();
            RefreshNegativ();
        }

        private void txtCurrencyDecimals_ValueChanged(object sender, EventArgs e)
        {
            if (!_initializing)
            {
                // Same for the currency digits: both currency lists are rebuilt, and no change
                // event is raised.
                _DataTypeFormat.CultureInfo.NumberFormat.CurrencyDecimalDigits = Convert.ToInt32(txtCurrencyDecimals.Value);
                RefreshCurrencyPositiv();
                RefreshCurrencyNegativ();
            }
        }

        /// <summary>
        /// The pattern combos only report a change. The chosen index reaches the culture when
        /// RefreshClassValues runs.
        /// </summary>
        private void cmbNumberNegativ_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (_initializing)
                return;
            OnValueChanged();
        }

        private void cmbCurrencyPositiv_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (_initializing)
                return;
            OnValueChanged();

        }

        private void cmbCurrencyNegativ_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!_initializing)
                OnValueChanged();
        }

        private void txtDateSeparator_TextChanged(object sender, System.EventArgs e)
        {
            if (_initializing)
                return;

            // The flag blocks the text and selection handlers that the updates below would
            // otherwise trigger.
            _initializing = true;
            if (this.txtDateSeparator.Text.Length > 0)
            {
                // The old separator is replaced in every stored pattern. For example "dd.MM.yyyy"
                // with "/" becomes "dd/MM/yyyy". Any other occurrence of the old character in a
                // pattern is replaced as well.
                string oldSeparator = _DataTypeFormat.CultureInfo.DateTimeFormat.DateSeparator;
                // The old separator was saved above, so the pattern replacements below can still
                // find it after the property has changed.
                _DataTypeFormat.CultureInfo.DateTimeFormat.DateSeparator = this.txtDateSeparator.Text;
                _DataTypeFormat.CultureInfo.DateTimeFormat.ShortDatePattern = _DataTypeFormat.CultureInfo.DateTimeFormat.ShortDatePattern.Replace(oldSeparator, this.txtDateSeparator.Text);
                _DataTypeFormat.CultureInfo.DateTimeFormat.LongDatePattern = _DataTypeFormat.CultureInfo.DateTimeFormat.LongDatePattern.Replace(oldSeparator, this.txtDateSeparator.Text);
                _DataTypeFormat.FormatStringDate = _DataTypeFormat.FormatStringDate.Replace(oldSeparator, this.txtDateSeparator.Text);
                _DataTypeFormat.FormatStringDateTime = _DataTypeFormat.FormatStringDateTime.Replace(oldSeparator, this.txtDateSeparator.Text);
                // Refilling the controls sets the flag back to false when it ends. The date
                // samples are then refreshed with the flag off.
                InitCtrlValues();
            }
            // With an empty box the flag is still set at this point, so this call does nothing.
            // The samples are refreshed only on the branch that ran InitCtrlValues.
            DateTimeTest(null, true);
            _initializing = false;
            OnValueChanged();
        }

        private void txtTimeSeparator_TextChanged(object sender, EventArgs e)
        {
            if (_initializing)
                return;

            // Same flow as the date separator: the flag is set, the patterns are rewritten, and
            // the controls are refilled only when the box is not empty.
            _initializing = true;
            if (this.txtTimeSeparator.Text.Length > 0)
            {
                // Same replacement as for the date separator. For example "HH:mm" with "." becomes
                // "HH.mm", in both the time and date-time patterns.
                string oldSeparator = _DataTypeFormat.CultureInfo.DateTimeFormat.TimeSeparator;
                _DataTypeFormat.CultureInfo.DateTimeFormat.TimeSeparator = this.txtTimeSeparator.Text;
                _DataTypeFormat.CultureInfo.DateTimeFormat.ShortTimePattern = _DataTypeFormat.CultureInfo.DateTimeFormat.ShortTimePattern.Replace(oldSeparator, this.txtTimeSeparator.Text);
                _DataTypeFormat.CultureInfo.DateTimeFormat.LongTimePattern = _DataTypeFormat.CultureInfo.DateTimeFormat.LongTimePattern.Replace(oldSeparator, this.txtTimeSeparator.Text);
                _DataTypeFormat.FormatStringTime = _DataTypeFormat.FormatStringTime.Replace(oldSeparator, this.txtTimeSeparator.Text);
                _DataTypeFormat.FormatStringDateTime = _DataTypeFormat.FormatStringDateTime.Replace(oldSeparator, this.txtTimeSeparator.Text);
                InitCtrlValues();
            }
            DateTimeTest(null, true);
            _initializing = false;
            // A change is reported even when the box was emptied and nothing was rewritten.
            OnValueChanged();
        }

        /// <summary>
        /// The true/false output boxes report only after validation, not on every keystroke. Their
        /// text is copied into the object only when the DataTypeFormat property is read.
        /// </summary>
        private void txtOutputTrue_Validated(object sender, EventArgs e)
        {
            // Validated fires only after the Validating step has passed, when focus leaves the
            // box.
            OnValueChanged();
        }

        private void txtOutputFalse_Validated(object sender, EventArgs e)
        {
            OnValueChanged();
        }

        #region 自动生成的代码
        /// <summary>
        /// The components container, when present, is disposed before the base class disposes the
        /// control and its children.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// Designer-generated code. It creates the controls, applies localized texts and layout
        /// from the resource file, and wires each handler. txtDate_TextChanged and
        /// txtDate_Validating serve all three pattern boxes, and lboTrue_SelectedIndexChanged
        /// serves both bool lists. The separator combo items come from resource entries, so the
        /// index meanings used in the separator handlers depend on those entries keeping their
        /// order. Both up-down controls get a Maximum of 15.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FHFormatControl));
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnReset = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.cboCultures = new System.Windows.Forms.ComboBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.pageNumber = new System.Windows.Forms.TabPage();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.txtCurrencyDecimals = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.txtCurrencySign = new System.Windows.Forms.TextBox();
            this.cboCurrencyGroupSeparator = new System.Windows.Forms.ComboBox();
            this.cboCurrencyDecimalSeparator = new System.Windows.Forms.ComboBox();
            this.cmbCurrencyNegativ = new System.Windows.Forms.ComboBox();
            this.cmbCurrencyPositiv = new System.Windows.Forms.ComboBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.txtNumberDecimals = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.txtNumberPositiv = new System.Windows.Forms.TextBox();
            this.cboNumberGroupSeparator = new System.Windows.Forms.ComboBox();
            this.cboNumberDecimalSeparator = new System.Windows.Forms.ComboBox();
            this.cmbNumberNegativ = new System.Windows.Forms.ComboBox();
            this.pageDateTime = new System.Windows.Forms.TabPage();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.txtTimeSeparator = new System.Windows.Forms.TextBox();
            this.txtDateSeparator = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.btnDateTime = new System.Windows.Forms.Button();
            this.txtDateTimeSample = new System.Windows.Forms.TextBox();
            this.txtDateTime = new System.Windows.Forms.TextBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.btnTime = new System.Windows.Forms.Button();
            this.txtTimeSample = new System.Windows.Forms.TextBox();
            this.txtTime = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btnDate = new System.Windows.Forms.Button();
            this.txtDateSample = new System.Windows.Forms.TextBox();
            this.txtDate = new System.Windows.Forms.TextBox();
            this.pageBool = new System.Windows.Forms.TabPage();
            this.groupBox9 = new System.Windows.Forms.GroupBox();
            this.txtOutputFalse = new System.Windows.Forms.TextBox();
            this.txtOutputTrue = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnNew = new System.Windows.Forms.Button();
            this.lboFlase = new System.Windows.Forms.ListBox();
            this.lboTrue = new System.Windows.Forms.ListBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtFalse = new System.Windows.Forms.TextBox();
            this.txtTrue = new System.Windows.Forms.TextBox();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.pageNumber.SuspendLayout();
            this.groupBox6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtCurrencyDecimals)).BeginInit();
            this.groupBox5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtNumberDecimals)).BeginInit();
            this.pageDateTime.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.pageBool.SuspendLayout();
            this.groupBox9.SuspendLayout();
            this.groupBox8.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.groupBox1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnReset);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.cboCultures);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // btnReset
            // 
            resources.ApplyResources(this.btnReset, "btnReset");
            this.btnReset.Name = "btnReset";
            this.btnReset.UseVisualStyleBackColor = true;
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cboCultures
            // 
            this.cboCultures.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Append;
            this.cboCultures.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cboCultures.FormattingEnabled = true;
            resources.ApplyResources(this.cboCultures, "cboCultures");
            this.cboCultures.Name = "cboCultures";
            this.cboCultures.Sorted = true;
            this.cboCultures.SelectedIndexChanged += new System.EventHandler(this.cboCultures_SelectedIndexChanged);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.pageNumber);
            this.tabControl1.Controls.Add(this.pageDateTime);
            this.tabControl1.Controls.Add(this.pageBool);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // pageNumber
            // 
            this.pageNumber.Controls.Add(this.groupBox6);
            this.pageNumber.Controls.Add(this.groupBox5);
            resources.ApplyResources(this.pageNumber, "pageNumber");
            this.pageNumber.Name = "pageNumber";
            this.pageNumber.UseVisualStyleBackColor = true;
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.label14);
            this.groupBox6.Controls.Add(this.label13);
            this.groupBox6.Controls.Add(this.label10);
            this.groupBox6.Controls.Add(this.label8);
            this.groupBox6.Controls.Add(this.txtCurrencyDecimals);
            this.groupBox6.Controls.Add(this.label5);
            this.groupBox6.Controls.Add(this.label4);
            this.groupBox6.Controls.Add(this.txtCurrencySign);
            this.groupBox6.Controls.Add(this.cboCurrencyGroupSeparator);
            this.groupBox6.Controls.Add(this.cboCurrencyDecimalSeparator);
            this.groupBox6.Controls.Add(this.cmbCurrencyNegativ);
            this.groupBox6.Controls.Add(this.cmbCurrencyPositiv);
            resources.ApplyResources(this.groupBox6, "groupBox6");
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.TabStop = false;
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // txtCurrencyDecimals
            // 
            resources.ApplyResources(this.txtCurrencyDecimals, "txtCurrencyDecimals");
            this.txtCurrencyDecimals.Maximum = new decimal(new int[] {
            15,
            0,
            0,
            0});
            this.txtCurrencyDecimals.Name = "txtCurrencyDecimals";
            this.txtCurrencyDecimals.ValueChanged += new System.EventHandler(this.txtCurrencyDecimals_ValueChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // txtCurrencySign
            // 
            resources.ApplyResources(this.txtCurrencySign, "txtCurrencySign");
            this.txtCurrencySign.Name = "txtCurrencySign";
            this.txtCurrencySign.TextChanged += new System.EventHandler(this.txtCurrencySign_TextChanged);
            // 
            // cboCurrencyGroupSeparator
            // 
            this.cboCurrencyGroupSeparator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCurrencyGroupSeparator.FormattingEnabled = true;
            this.cboCurrencyGroupSeparator.Items.AddRange(new object[] {
            resources.GetString("cboCurrencyGroupSeparator.Items"),
            resources.GetString("cboCurrencyGroupSeparator.Items1"),
            resources.GetString("cboCurrencyGroupSeparator.Items2"),
            resources.GetString("cboCurrencyGroupSeparator.Items3")});
            resources.ApplyResources(this.cboCurrencyGroupSeparator, "cboCurrencyGroupSeparator");
            this.cboCurrencyGroupSeparator.Name = "cboCurrencyGroupSeparator";
            this.cboCurrencyGroupSeparator.SelectedIndexChanged += new System.EventHandler(this.cboCurrencyGroupSeparator_SelectedIndexChanged);
            // 
            // cboCurrencyDecimalSeparator
            // 
            this.cboCurrencyDecimalSeparator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCurrencyDecimalSeparator.FormattingEnabled = true;
            this.cboCurrencyDecimalSeparator.Items.AddRange(new object[] {
            resources.GetString("cboCurrencyDecimalSeparator.Items"),
            resources.GetString("cboCurrencyDecimalSeparator.Items1")});
            resources.ApplyResources(this.cboCurrencyDecimalSeparator, "cboCurrencyDecimalSeparator");
            this.cboCurrencyDecimalSeparator.Name = "cboCurrencyDecimalSeparator";
            this.cboCurrencyDecimalSeparator.SelectedIndexChanged += new System.EventHandler(this.cboCurrencyDecimalSeparator_SelectedIndexChanged);
            // 
            // cmbCurrencyNegativ
            // 
            this.cmbCurrencyNegativ.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCurrencyNegativ.FormattingEnabled = true;
            resources.ApplyResources(this.cmbCurrencyNegativ, "cmbCurrencyNegativ");
            this.cmbCurrencyNegativ.Name = "cmbCurrencyNegativ";
            this.cmbCurrencyNegativ.SelectedIndexChanged += new System.EventHandler(this.cmbCurrencyNegativ_SelectedIndexChanged);
            // 
            // cmbCurrencyPositiv
            // 
            this.cmbCurrencyPositiv.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCurrencyPositiv.FormattingEnabled = true;
            resources.ApplyResources(this.cmbCurrencyPositiv, "cmbCurrencyPositiv");
            this.cmbCurrencyPositiv.Name = "cmbCurrencyPositiv";
            this.cmbCurrencyPositiv.SelectedIndexChanged += new System.EventHandler(this.cmbCurrencyPositiv_SelectedIndexChanged);
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.label12);
            this.groupBox5.Controls.Add(this.label11);
            this.groupBox5.Controls.Add(this.label9);
            this.groupBox5.Controls.Add(this.txtNumberDecimals);
            this.groupBox5.Controls.Add(this.label6);
            this.groupBox5.Controls.Add(this.label7);
            this.groupBox5.Controls.Add(this.txtNumberPositiv);
            this.groupBox5.Controls.Add(this.cboNumberGroupSeparator);
            this.groupBox5.Controls.Add(this.cboNumberDecimalSeparator);
            this.groupBox5.Controls.Add(this.cmbNumberNegativ);
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // txtNumberDecimals
            // 
            resources.ApplyResources(this.txtNumberDecimals, "txtNumberDecimals");
            this.txtNumberDecimals.Maximum = new decimal(new int[] {
            15,
            0,
            0,
            0});
            this.txtNumberDecimals.Name = "txtNumberDecimals";
            this.txtNumberDecimals.ValueChanged += new System.EventHandler(this.txtNumberDecimals_ValueChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // txtNumberPositiv
            // 
            resources.ApplyResources(this.txtNumberPositiv, "txtNumberPositiv");
            this.txtNumberPositiv.Name = "txtNumberPositiv";
            this.txtNumberPositiv.ReadOnly = true;
            // 
            // cboNumberGroupSeparator
            // 
            this.cboNumberGroupSeparator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboNumberGroupSeparator.FormattingEnabled = true;
            this.cboNumberGroupSeparator.Items.AddRange(new object[] {
            resources.GetString("cboNumberGroupSeparator.Items"),
            resources.GetString("cboNumberGroupSeparator.Items1"),
            resources.GetString("cboNumberGroupSeparator.Items2"),
            resources.GetString("cboNumberGroupSeparator.Items3")});
            resources.ApplyResources(this.cboNumberGroupSeparator, "cboNumberGroupSeparator");
            this.cboNumberGroupSeparator.Name = "cboNumberGroupSeparator";
            this.cboNumberGroupSeparator.SelectedIndexChanged += new System.EventHandler(this.cboNumberGroupSeparator_SelectedIndexChanged);
            // 
            // cboNumberDecimalSeparator
            // 
            this.cboNumberDecimalSeparator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboNumberDecimalSeparator.FormattingEnabled = true;
            this.cboNumberDecimalSeparator.Items.AddRange(new object[] {
            resources.GetString("cboNumberDecimalSeparator.Items"),
            resources.GetString("cboNumberDecimalSeparator.Items1")});
            resources.ApplyResources(this.cboNumberDecimalSeparator, "cboNumberDecimalSeparator");
            this.cboNumberDecimalSeparator.Name = "cboNumberDecimalSeparator";
            this.cboNumberDecimalSeparator.SelectedIndexChanged += new System.EventHandler(this.cboNumberDecimalSeparator_SelectedIndexChanged);
            // 
            // cmbNumberNegativ
            // 
            this.cmbNumberNegativ.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbNumberNegativ.FormattingEnabled = true;
            resources.ApplyResources(this.cmbNumberNegativ, "cmbNumberNegativ");
            this.cmbNumberNegativ.Name = "cmbNumberNegativ";
            this.cmbNumberNegativ.SelectedIndexChanged += new System.EventHandler(this.cmbNumberNegativ_SelectedIndexChanged);
            // 
            // pageDateTime
            // 
            this.pageDateTime.Controls.Add(this.groupBox7);
            this.pageDateTime.Controls.Add(this.groupBox4);
            this.pageDateTime.Controls.Add(this.groupBox3);
            this.pageDateTime.Controls.Add(this.groupBox2);
            resources.ApplyResources(this.pageDateTime, "pageDateTime");
            this.pageDateTime.Name = "pageDateTime";
            this.pageDateTime.UseVisualStyleBackColor = true;
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.txtTimeSeparator);
            this.groupBox7.Controls.Add(this.txtDateSeparator);
            this.groupBox7.Controls.Add(this.label16);
            this.groupBox7.Controls.Add(this.label15);
            resources.ApplyResources(this.groupBox7, "groupBox7");
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.TabStop = false;
            // 
            // txtTimeSeparator
            // 
            resources.ApplyResources(this.txtTimeSeparator, "txtTimeSeparator");
            this.txtTimeSeparator.Name = "txtTimeSeparator";
            this.txtTimeSeparator.TextChanged += new System.EventHandler(this.txtTimeSeparator_TextChanged);
            // 
            // txtDateSeparator
            // 
            resources.ApplyResources(this.txtDateSeparator, "txtDateSeparator");
            this.txtDateSeparator.Name = "txtDateSeparator";
            this.txtDateSeparator.TextChanged += new System.EventHandler(this.txtDateSeparator_TextChanged);
            // 
            // label16
            // 
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.btnDateTime);
            this.groupBox4.Controls.Add(this.txtDateTimeSample);
            this.groupBox4.Controls.Add(this.txtDateTime);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // btnDateTime
            // 
            resources.ApplyResources(this.btnDateTime, "btnDateTime");
            this.btnDateTime.Name = "btnDateTime";
            this.btnDateTime.UseVisualStyleBackColor = true;
            this.btnDateTime.Click += new System.EventHandler(this.btnDateTime_Click);
            // 
            // txtDateTimeSample
            // 
            resources.ApplyResources(this.txtDateTimeSample, "txtDateTimeSample");
            this.txtDateTimeSample.Name = "txtDateTimeSample";
            this.txtDateTimeSample.ReadOnly = true;
            // 
            // txtDateTime
            // 
            resources.ApplyResources(this.txtDateTime, "txtDateTime");
            this.txtDateTime.Name = "txtDateTime";
            this.txtDateTime.TextChanged += new System.EventHandler(this.txtDate_TextChanged);
            this.txtDateTime.Validating += new System.ComponentModel.CancelEventHandler(this.txtDate_Validating);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.btnTime);
            this.groupBox3.Controls.Add(this.txtTimeSample);
            this.groupBox3.Controls.Add(this.txtTime);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // btnTime
            // 
            resources.ApplyResources(this.btnTime, "btnTime");
            this.btnTime.Name = "btnTime";
            this.btnTime.UseVisualStyleBackColor = true;
            this.btnTime.Click += new System.EventHandler(this.btnTime_Click);
            // 
            // txtTimeSample
            // 
            resources.ApplyResources(this.txtTimeSample, "txtTimeSample");
            this.txtTimeSample.Name = "txtTimeSample";
            this.txtTimeSample.ReadOnly = true;
            // 
            // txtTime
            // 
            resources.ApplyResources(this.txtTime, "txtTime");
            this.txtTime.Name = "txtTime";
            this.txtTime.TextChanged += new System.EventHandler(this.txtDate_TextChanged);
            this.txtTime.Validating += new System.ComponentModel.CancelEventHandler(this.txtDate_Validating);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btnDate);
            this.groupBox2.Controls.Add(this.txtDateSample);
            this.groupBox2.Controls.Add(this.txtDate);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // btnDate
            // 
            resources.ApplyResources(this.btnDate, "btnDate");
            this.btnDate.Name = "btnDate";
            this.btnDate.UseVisualStyleBackColor = true;
            this.btnDate.Click += new System.EventHandler(this.btnDate_Click);
            // 
            // txtDateSample
            // 
            resources.ApplyResources(this.txtDateSample, "txtDateSample");
            this.txtDateSample.Name = "txtDateSample";
            this.txtDateSample.ReadOnly = true;
            // 
            // txtDate
            // 
            resources.ApplyResources(this.txtDate, "txtDate");
            this.txtDate.Name = "txtDate";
            this.txtDate.TextChanged += new System.EventHandler(this.txtDate_TextChanged);
            this.txtDate.Validating += new System.ComponentModel.CancelEventHandler(this.txtDate_Validating);
            // 
            // pageBool
            // 
            this.pageBool.Controls.Add(this.groupBox9);
            this.pageBool.Controls.Add(this.groupBox8);
            resources.ApplyResources(this.pageBool, "pageBool");
            this.pageBool.Name = "pageBool";
            this.pageBool.UseVisualStyleBackColor = true;
            // 
            // groupBox9
            // 
            this.groupBox9.Controls.Add(this.txtOutputFalse);
            this.groupBox9.Controls.Add(this.txtOutputTrue);
            this.groupBox9.Controls.Add(this.label17);
            this.groupBox9.Controls.Add(this.label18);
            resources.ApplyResources(this.groupBox9, "groupBox9");
            this.groupBox9.Name = "groupBox9";
            this.groupBox9.TabStop = false;
            // 
            // txtOutputFalse
            // 
            resources.ApplyResources(this.txtOutputFalse, "txtOutputFalse");
            this.txtOutputFalse.Name = "txtOutputFalse";
            this.txtOutputFalse.Validated += new System.EventHandler(this.txtOutputFalse_Validated);
            // 
            // txtOutputTrue
            // 
            resources.ApplyResources(this.txtOutputTrue, "txtOutputTrue");
            this.txtOutputTrue.Name = "txtOutputTrue";
            this.txtOutputTrue.Validated += new System.EventHandler(this.txtOutputTrue_Validated);
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // label18
            // 
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            // 
            // groupBox8
            // 
            this.groupBox8.Controls.Add(this.btnDelete);
            this.groupBox8.Controls.Add(this.btnNew);
            this.groupBox8.Controls.Add(this.lboFlase);
            this.groupBox8.Controls.Add(this.lboTrue);
            this.groupBox8.Controls.Add(this.label3);
            this.groupBox8.Controls.Add(this.label2);
            this.groupBox8.Controls.Add(this.txtFalse);
            this.groupBox8.Controls.Add(this.txtTrue);
            resources.ApplyResources(this.groupBox8, "groupBox8");
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.TabStop = false;
            // 
            // btnDelete
            // 
            resources.ApplyResources(this.btnDelete, "btnDelete");
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnNew
            // 
            resources.ApplyResources(this.btnNew, "btnNew");
            this.btnNew.Name = "btnNew";
            this.btnNew.UseVisualStyleBackColor = true;
            this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
            // 
            // lboFlase
            // 
            this.lboFlase.FormattingEnabled = true;
            resources.ApplyResources(this.lboFlase, "lboFlase");
            this.lboFlase.Name = "lboFlase";
            this.lboFlase.SelectedIndexChanged += new System.EventHandler(this.lboTrue_SelectedIndexChanged);
            // 
            // lboTrue
            // 
            this.lboTrue.FormattingEnabled = true;
            resources.ApplyResources(this.lboTrue, "lboTrue");
            this.lboTrue.Name = "lboTrue";
            this.lboTrue.SelectedIndexChanged += new System.EventHandler(this.lboTrue_SelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // txtFalse
            // 
            resources.ApplyResources(this.txtFalse, "txtFalse");
            this.txtFalse.Name = "txtFalse";
            this.txtFalse.TextChanged += new System.EventHandler(this.txtFalse_TextChanged);
            // 
            // txtTrue
            // 
            resources.ApplyResources(this.txtTrue, "txtTrue");
            this.txtTrue.Name = "txtTrue";
            this.txtTrue.TextChanged += new System.EventHandler(this.txtTrue_TextChanged);
            // 
            // FHFormatControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.panel1);
            this.Name = "FHFormatControl";
            this.Load += new System.EventHandler(this.FHFormatControl_Load);
            this.panel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.pageNumber.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtCurrencyDecimals)).EndInit();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtNumberDecimals)).EndInit();
            this.pageDateTime.ResumeLayout(false);
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.pageBool.ResumeLayout(false);
            this.groupBox9.ResumeLayout(false);
            this.groupBox9.PerformLayout();
            this.groupBox8.ResumeLayout(false);
            this.groupBox8.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// panel1 holds groupBox1 with the culture combo and the reset button. panel1 and
        /// tabControl1 are the only direct children of the control.
        /// </summary>
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TabControl tabControl1;
        /// <summary>
        /// The three pages hold the number and currency settings, the date and time patterns, and
        /// the bool texts.
        /// </summary>
        private System.Windows.Forms.TabPage pageNumber;
        private System.Windows.Forms.TabPage pageDateTime;
        private System.Windows.Forms.TabPage pageBool;
        private System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// Holds display names only, sorted. cboCultures_SelectedIndexChanged maps the chosen name
        /// back to a CultureInfo.
        /// </summary>
        private System.Windows.Forms.ComboBox cboCultures;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnReset;
        private GroupBox groupBox4;
        private GroupBox groupBox3;
        private GroupBox groupBox2;
        /// <summary>
        /// Pattern boxes for date, date-time and time. Each one refreshes the samples through
        /// DateTimeTest while typing and on validation.
        /// </summary>
        private TextBox txtDate;
        private TextBox txtDateTime;
        private TextBox txtTime;
        /// <summary>
        /// Read-only sample boxes that only DateTimeTest writes.
        /// </summary>
        private TextBox txtDateSample;
        private TextBox txtDateTimeSample;
        private TextBox txtTimeSample;
        /// <summary>
        /// Their text carries the short or long state of the matching pattern.
        /// </summary>
        private Button btnDateTime;
        private Button btnTime;
        private Button btnDate;
        private GroupBox groupBox5;
        private GroupBox groupBox6;
        /// <summary>
        /// In each of these combos the item index equals the pattern number on the culture's
        /// NumberFormat.
        /// </summary>
        private ComboBox cmbCurrencyNegativ;
        private ComboBox cmbCurrencyPositiv;
        private ComboBox cmbNumberNegativ;
        /// <summary>
        /// The handlers read the group combo as 0 for no separator, 2 for "," and 3 for "."; the
        /// decimal combo as 0 for "," and 1 for anything else.
        /// </summary>
        private ComboBox cboNumberGroupSeparator;
        private ComboBox cboNumberDecimalSeparator;
        /// <summary>
        /// Read-only, filled only by RefreshPositiv.
        /// </summary>
        private TextBox txtNumberPositiv;
        private ComboBox cboCurrencyGroupSeparator;
        private ComboBox cboCurrencyDecimalSeparator;
        /// <summary>
        /// Every change to its text is pushed into CurrencySymbol.
        /// </summary>
        private TextBox txtCurrencySign;
        private Label label5;
        private Label label4;
        private Label label6;
        private Label label7;
        private Label label8;
        /// <summary>
        /// Up-down controls capped at 15 by the designer. Their handlers copy the value into the
        /// digit properties.
        /// </summary>
        private NumericUpDown txtCurrencyDecimals;
        private NumericUpDown txtNumberDecimals;
        private Label label10;
        private Label label9;
        private Label label11;
        private Label label14;
        private Label label13;
        private Label label12;
        private GroupBox groupBox7;
        /// <summary>
        /// Edits in these boxes rewrite the stored patterns by replacing the old separator with the
        /// new one.
        /// </summary>
        private TextBox txtTimeSeparator;
        private TextBox txtDateSeparator;
        private Label label16;
        private Label label15;
        private GroupBox groupBox9;
        /// <summary>
        /// Output texts for true and false, copied into FormatStringBoolTrue and
        /// FormatStringBoolFalse by RefreshClassValues.
        /// </summary>
        private TextBox txtOutputFalse;
        private TextBox txtOutputTrue;
        private Label label17;
        private Label label18;
        private GroupBox groupBox8;
        private Button btnDelete;
        private Button btnNew;
        /// <summary>
        /// Parallel lists: item i of lboTrue and item i of lboFlase form one pair. Adding, deleting
        /// and editing pairs keeps their counts equal.
        /// </summary>
        private ListBox lboFlase;
        private ListBox lboTrue;
        private Label label3;
        private Label label2;
        /// <summary>
        /// Edit boxes for the selected pair. ListBoxValueChanged writes their text back into the
        /// lists.
        /// </summary>
        private TextBox txtFalse;
        private TextBox txtTrue;
        #endregion
    }
}
