/*
 * Edits the random-test-data settings of one TestDataAdapterField through a WinForms user control.
 * Assigning CurrentField runs InitControls, which copies the field's values into the controls
 * while inInitControl is set and then selects the combo index. Selecting the index runs
 * cboRandomValueType_SelectedIndexChanged, which shows exactly one settings panel and adjusts the
 * field's DataType. After that, each control handler writes its value back to CurrentField, but
 * only when no initialization is running and a field is present. Changing the random type or the
 * date/time choice can change DataType and raise TestDataTypeChanged, so a listener can follow the
 * new type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Media;
using System.Windows.Forms;
using TelveRio.Core.Adapter;

namespace TelveRio.Core.Controls
{
    /// <summary>
    /// Set test Data
    /// </summary>
    public partial class FHTestData : UserControl
    {
        #region Event

        /// <summary>
        /// Raised by FireTestDataTypeChanged with the field's DataType after this control changes
        /// it. It is never raised while inInitControl is set or when no field is assigned.
        /// </summary>
        public event TestDataTypeChangedEventHandler TestDataTypeChanged;

        #endregion

        #region Propriétaire

        /// <summary>
        /// Backing store for CurrentField. Every handler reads and writes this object directly, so
        /// all edits apply to the caller's instance immediately.
        /// </summary>
        private TestDataAdapterField currentField;
        /// <summary>
        /// Starts as true, so events raised while the designer builds the controls or before a
        /// field is assigned do nothing. InitControls sets it while it fills the controls, and the
        /// number handlers set it while they rewrite their own text. While it is set, every
        /// CheckedChanged, TextChanged and Validating handler returns without touching the field.
        /// </summary>
        private Boolean inInitControl = true;

        /// <summary>
        /// Hidden from the property grid because the value is an object supplied at run time, not a
        /// designer setting.
        /// </summary>
        [Browsable(false),
        ReadOnly(true)]
        public TestDataAdapterField CurrentField
        {
            get { return this.currentField; }
            // Every assignment reloads all controls, even when the same object is assigned again.
            // Assigning null leaves the previous texts in place and selects index 0.
            set
            {
                this.currentField = value;
                this.InitControls();
            }
        }

        #endregion

        #region Constructeur et initilisation

        /// <summary>
        /// Only builds the controls. The type list is filled in Load, so CurrentField has to be
        /// assigned after the control has loaded. Otherwise InitControls sets SelectedIndex on an
        /// empty combo box, and the setter throws because the index is out of range.
        /// </summary>
        public FHTestData()
        {
            InitializeComponent();
        }

        private void FHTestData_Load(object sender, EventArgs e)
        {
            // Enum.GetNames returns the names ordered by value. InitControls selects the item
            // whose index equals the enum's numeric value, so the two stay aligned only while the
            // values run 0, 1, 2 and so on without gaps.
            foreach (String name in Enum.GetNames(typeof(RandomValueType)))
            {
                this.cboRandomValueType.Items.Add(name);
            }
        }

        /// <summary>
        /// Copies every setting of CurrentField into the controls, including settings for panels
        /// that are currently hidden. The handlers that fire while the texts and check boxes change
        /// are muted by inInitControl. The panel and the Unique box are then updated through the
        /// combo's change handler at the end.
        /// </summary>
        private void InitControls()
        {
            this.inInitControl = true;
            // With no field the combo goes back to the first item, which maps to enum value 0.
            int radIndex = 0;
            if (this.CurrentField != null)
            {
                // The enum's numeric value is used directly as a combo index. See the note in Load
                // for why these two line up.
                radIndex = Convert.ToInt32(this.CurrentField.RandomValueType);

                if (this.CurrentField.DefaultValue == null)
                {
                    this.txtDefaultValue.Text = String.Empty;
                }
                else
                {
                    this.txtDefaultValue.Text = this.CurrentField.DefaultValue;
                }

                //Init List
                this.lboListValues.Items.Clear();
                // ListValues and the list box are filled in the same order. The add and delete
                // buttons depend on equal indexes in both.
                foreach (String listValue in this.CurrentField.ListValues)
                {
                    this.lboListValues.Items.Add(listValue);
                }

                //Init Number
                this.txtNumberFrom.Text = this.CurrentField.NumberFrom.ToString();
                this.txtNumberTo.Text = this.CurrentField.NumberTo.ToString();
                this.txtCharsToUse.Text = this.CurrentField.CharsToUse;
                this.chkFixedLength.Checked = this.CurrentField.FixedLength;
                // In fixed-length mode only one length box is shown, and it holds LengthTo. In
                // range mode both boxes show LengthFrom and LengthTo.
                if (!this.chkFixedLength.Checked)
                {
                    this.txtLenTo.Text = this.CurrentField.LengthTo.ToString();
                    this.txtLenForm.Text = this.CurrentField.LengthFrom.ToString();
                    this.txtLenTo.Visible = true;
                    this.lblBis.Visible = true;
                }
                else
                {
                    this.txtLenForm.Text = this.CurrentField.LengthTo.ToString();
                    this.txtLenTo.Visible = false;
                    this.lblBis.Visible = false;
                }

                // Uniqueness is not offered for None or List, so it is cleared on the field itself
                // as well as in the check box.
                if (this.CurrentField.RandomValueType == RandomValueType.None || this.CurrentField.RandomValueType == RandomValueType.List)
                {
                    this.CurrentField.Unique = false;
                    this.chkUnique.Visible = false;
                    this.chkUnique.Checked = false;
                }
                else
                {
                    this.chkUnique.Visible = true;
                }

                //Init DateTime
                this.txtDateTo.Text = this.CurrentField.DateTimeTo.ToShortDateString();
                // Dates use the short date pattern and times use the long time pattern of the
                // current culture. The Validating handlers parse with DateTime.Parse in the same
                // culture, so these texts can be read back.
                this.txtDateFrom.Text = this.CurrentField.DateTimeFrom.ToShortDateString();

                this.txtTimeTo.Text = this.CurrentField.DateTimeTo.ToLongTimeString();
                this.txtTimeFrom.Text = this.CurrentField.DateTimeFrom.ToLongTimeString();

                // The check boxes and the visibility of the date and time boxes both come from
                // UseDate and UseTime, so only the parts in use can be edited.
                this.chkUseDate.Checked = this.CurrentField.UseDate;
                this.chkUseTime.Checked = this.CurrentField.UseTime;
                this.txtDateTo.Visible = this.CurrentField.UseDate;
                this.txtDateFrom.Visible = this.CurrentField.UseDate;
                this.txtTimeTo.Visible = this.CurrentField.UseTime;
                this.txtTimeFrom.Visible = this.CurrentField.UseTime;
            }

            // Cleared before the index is set, so that SelectedIndexChanged runs its full logic
            // and shows the panel for the loaded type.
            this.inInitControl = false;
            // Setting the index raises SelectedIndexChanged, which picks the visible panel and may
            // change DataType and raise TestDataTypeChanged.
            this.cboRandomValueType.SelectedIndex = radIndex;
        }

        #endregion

        #region Change Event

        #region General

        /// <summary>
        /// Unique changes only through the user here. InitControls and the type handler force it to
        /// false for None and List.
        /// </summary>
        private void chkUnique_CheckedChanged(object sender, EventArgs e)
        {
            if (!this.inInitControl)
            {
                if (this.CurrentField != null)
                {
                    this.CurrentField.Unique = this.chkUnique.Checked;
                }
            }
        }

        /// <summary>
        /// Hides all five panels, maps the selected name to RandomValueType, and adjusts Unique and
        /// DataType to suit that type. It then shows the matching panel docked to fill the group
        /// box, so exactly one panel is visible at a time.
        /// </summary>
        private void cboRandomValueType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.inInitControl)
            {
                if (this.CurrentField != null)
                {
                    this.panelList.Visible = false;
                    this.panelDefaultValue.Visible = false;
                    this.panelString.Visible = false;
                    this.panelNumber.Visible = false;
                    this.panelDateTime.Visible = false;

                    // The item text is compared in upper case against the enum names. A name not
                    // listed below leaves RandomValueType unchanged.
                    String rvt = this.cboRandomValueType.SelectedItem.ToString().ToUpper();

                    if (rvt == "NONE")
                    {
                        this.CurrentField.RandomValueType = RandomValueType.None;
                    }
                    else if (rvt == "STRING")
                    {
                        this.CurrentField.RandomValueType = RandomValueType.String;
                    }
                    else if (rvt == "NUMBER")
                    {
                        this.CurrentField.RandomValueType = RandomValueType.Number;
                    }
                    else if (rvt == "LIST")
                    {
                        this.CurrentField.RandomValueType = RandomValueType.List;
                    }
                    else if (rvt == "DATETIME")
                    {
                        this.CurrentField.RandomValueType = RandomValueType.DateTime;
                    }

                    if (this.CurrentField.RandomValueType == RandomValueType.None || this.CurrentField.RandomValueType == RandomValueType.List)
                    {
                        this.chkUnique.Visible = false;
                        this.chkUnique.Checked = false;
                        this.CurrentField.Unique = false;
                    }
                    else
                    {
                        this.chkUnique.Visible = true;
                    }

                    // Copies the stored UseDate and UseTime onto the check boxes. When a value
                    // changes, setting Checked runs that box's CheckedChanged handler, which
                    // writes back to the field and re-checks the other box if both end up cleared.
                    // When both flags are false, DataType is not set in this block.
                    if (this.CurrentField.RandomValueType == RandomValueType.DateTime)
                    {
                        Boolean useTime = false;
                        Boolean useDate = false;

                        // Each branch here raises TestDataTypeChanged. SetDataType in the switch
                        // below raises it again, so a listener may receive the same DateTime type
                        // twice.
                        if (this.CurrentField.UseDate && this.CurrentField.UseTime)
                        {
                            useTime = true;
                            useDate = true;
                            this.CurrentField.DataType = DataType.DateTime;
                            this.FireTestDataTypeChanged();
                        }
                        else if (this.CurrentField.UseDate)
                        {
                            useDate = true;
                            this.CurrentField.DataType = DataType.Date;
                            this.FireTestDataTypeChanged();
                        }
                        else if (this.CurrentField.UseTime)
                        {
                            useTime = true;
                            this.CurrentField.DataType = DataType.Time;
                            this.FireTestDataTypeChanged();
                        }

                        this.chkUseDate.Checked = useDate;
                        this.chkUseTime.Checked = useTime;
                        this.txtTimeFrom.Visible = useTime;
                        this.txtTimeTo.Visible = useTime;
                        this.txtDateFrom.Visible = useDate;
                        this.txtDateTo.Visible = useDate;
                    }
                    Panel selPanel = null;
                    switch (this.CurrentField.RandomValueType)
                    {
                        case RandomValueType.None:
                            selPanel = this.panelDefaultValue;
                            break;
                        case RandomValueType.Number:
                            // Number keeps an existing numeric DataType (Integer, Decimal or
                            // Currency) and falls back to Integer only when the type is not
                            // numeric. The event fires only when the type actually changes.
                            if (this.CurrentField.DataType != DataType.Integer &&
                                this.CurrentField.DataType != DataType.Decimal &&
                                this.CurrentField.DataType != DataType.Currency)
                            {
                                this.CurrentField.DataType = DataType.Integer;
                                this.FireTestDataTypeChanged();
                            }
                            selPanel = this.panelNumber;
                            break;
                        case RandomValueType.String:
                            // String forces DataType to String. The event fires only when the type
                            // really changes.
                            if (this.CurrentField.DataType != DataType.String)
                            {
                                this.CurrentField.DataType = DataType.String;
                                this.FireTestDataTypeChanged();
                            }
                            selPanel = this.panelString;
                            break;
                        case RandomValueType.DateTime:
                            // Derives Date, Time or DateTime from the check boxes set above and
                            // raises the event.
                            this.SetDataType();
                            selPanel = this.panelDateTime;
                            break;
                        // List leaves DataType as it is.
                        case RandomValueType.List:
                            selPanel = this.panelList;
                            break;
                    }
                    if (selPanel != null)
                    {
                        // Fill docking is applied when the panel is shown, so the layout from the
                        // resources does not need to place each panel.
                        selPanel.Dock = DockStyle.Fill;
                        selPanel.Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Single place where the event is raised. It checks the same guard and null field as the
        /// handlers, and it skips the call when nobody has subscribed.
        /// </summary>
        private void FireTestDataTypeChanged()
        {
            if (!this.inInitControl)
            {
                if (this.CurrentField != null)
                {
                    if (this.TestDataTypeChanged != null)
                    {
                        this.TestDataTypeChanged(this, new TestDataTypeChangedEventArgs(this.CurrentField.DataType));
                    }
                }
            }
        }

        #endregion

        #region DateTime

        /// <summary>
        /// Shows or hides the date boxes, stores UseDate, and updates DataType. If this leaves both
        /// boxes cleared, it checks Use Time, which runs that handler. For example, clearing Date
        /// while Time is already clear ends with Time checked and DataType set to Time, because
        /// SetDataType runs again in the nested handler.
        /// </summary>
        private void chkUseDate_CheckedChanged(object sender, EventArgs e)
        {
            if (!this.inInitControl)
            {
                if (this.CurrentField != null)
                {
                    this.txtDateFrom.Visible = this.chkUseDate.Checked;
                    this.txtDateTo.Visible = this.chkUseDate.Checked;
                    this.CurrentField.UseDate = this.chkUseDate.Checked;
                    this.SetDataType();
                    if (!this.chkUseDate.Checked && !this.chkUseTime.Checked)
                    {
                        this.chkUseTime.Checked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of the date handler: clearing Time while Date is clear checks Date again, so at
        /// least one of the two always ends up in use.
        /// </summary>
        private void chkUseTime_CheckedChanged(object sender, EventArgs e)
        {
            if (!this.inInitControl)
            {
                if (this.CurrentField != null)
                {
                    this.txtTimeFrom.Visible = this.chkUseTime.Checked;
                    this.txtTimeTo.Visible = this.chkUseTime.Checked;
                    this.CurrentField.UseTime = this.chkUseTime.Checked;
                    this.SetDataType();
                    if (!this.chkUseDate.Checked && !this.chkUseTime.Checked)
                    {
                        this.chkUseDate.Checked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Maps the check boxes to DataType: both give DateTime, date alone gives Date, and time
        /// alone gives Time. With neither checked, DataType keeps its value, but the event is still
        /// raised.
        /// </summary>
        private void SetDataType()
        {
            if (!this.inInitControl)
            {
                if (this.CurrentField != null)
                {
                    if (this.chkUseDate.Checked && this.chkUseTime.Checked)
                    {
                        this.CurrentField.DataType = DataType.DateTime;
                    }
                    else if (this.chkUseDate.Checked)
                    {
                        this.CurrentField.DataType = DataType.Date;
                    }
                    else if (this.chkUseTime.Checked)
                    {
                        this.CurrentField.DataType = DataType.Time;
                    }
                    this.FireTestDataTypeChanged();
                }
            }
        }

        /// <summary>
        /// Parses the date text, adding the time text when time is in use, and stores the result
        /// only if parsing succeeds. On failure it passes the exception to FHTrace.Write and puts
        /// the last stored date back into the box. e.Cancel is not set, so focus still moves on.
        /// </summary>
        private void txtDateFrom_Validating(object sender, CancelEventArgs e)
        {
            if (!this.inInitControl)
            {
                if (this.CurrentField != null)
                {
                    DateTime dateValue;
                    String stringTemp = String.Empty;

                    stringTemp = this.txtDateFrom.Text;
                    // When time is not in use, only the date is parsed, and the stored value gets
                    // midnight as its time of day.
                    if (this.chkUseTime.Checked)
                    {
                        stringTemp += " " + this.txtTimeFrom.Text;
                    }

                    try
                    {
                        dateValue = DateTime.Parse(stringTemp);

                        // Store created dateValue only in case parsing is succeeded
                        // so only last valide state is stored
                        this.CurrentField.DateTimeFrom = dateValue;
                    }
                    catch (Exception ex)
                    {
                        TelveRio.Core.FHTrace.Write(ex);
                        // Only the date box is restored. The time box keeps whatever the user
                        // typed.
                        this.txtDateFrom.Text = this.CurrentField.DateTimeFrom.ToShortDateString();
                    }
                }
            }
        }

        /// <summary>
        /// Same as the From handler, applied to DateTimeTo and its date box.
        /// </summary>
        private void txtDateTo_Validating(object sender, CancelEventArgs e)
        {
            if (!this.inInitControl)
            {
                if (this.CurrentField != null)
                {
                    DateTime dateValue;
                    String stringTemp = String.Empty;

                    stringTemp = this.txtDateTo.Text;
                    if (this.chkUseTime.Checked)
                    {
                        stringTemp += " " + this.txtTimeTo.Text;
                    }

                    try
                    {
                        dateValue = DateTime.Parse(stringTemp);
                        this.CurrentField.DateTimeTo = dateValue;
                    }
                    catch (Exception ex)
                    {
                        TelveRio.Core.FHTrace.Write(ex);
                        this.txtDateTo.Text = this.CurrentField.DateTimeTo.ToShortDateString();
                    }
                }
            }
        }

        /// <summary>
        /// Parses the time text, with the date text in front of it when the date is in use, for
        /// example "D T". Without a date, DateTime.Parse fills in the current day, so DateTimeFrom
        /// gets today's date with the time that was typed.
        /// </summary>
        private void txtTimeFrom_Validating(object sender, CancelEventArgs e)
        {
            if (!this.inInitControl)
            {
                if (this.CurrentField != null)
                {
                    String stringTemp = String.Empty;
                    stringTemp = this.txtTimeFrom.Text;
                    if (this.chkUseDate.Checked)
                    {
                        stringTemp = this.txtDateFrom.Text + " " + stringTemp;
                    }

                    try
                    {
                        DateTime dateValue = DateTime.Parse(stringTemp);
                        this.CurrentField.DateTimeFrom = dateValue;
                    }
                    catch (Exception ex)
                    {
                        TelveRio.Core.FHTrace.Write(ex);
                        // On a parse failure, the box shows the stored From time again in the long
                        // time pattern.
                        this.txtTimeFrom.Text = this.CurrentField.DateTimeFrom.ToLongTimeString();
                    }
                }
            }
        }

        /// <summary>
        /// Same as the time From handler, applied to DateTimeTo and its time box.
        /// </summary>
        private void txtTimeTo_Validating(object sender, CancelEventArgs e)
        {
            if (!this.inInitControl)
            {
                if (this.CurrentField != null)
                {
                    String stringTemp = String.Empty;
                    stringTemp = this.txtTimeTo.Text;
                    if (this.chkUseDate.Checked)
                    {
                        stringTemp = this.txtDateTo.Text + " " + stringTemp;
                    }

                    try
                    {
                        DateTime dateValue = DateTime.Parse(stringTemp);
                        this.CurrentField.DateTimeTo = dateValue;
                    }
                    catch (Exception ex)
                    {
                        TelveRio.Core.FHTrace.Write(ex);
                        this.txtTimeTo.Text = this.CurrentField.DateTimeTo.ToLongTimeString();
                    }
                }
            }
        }
        #endregion

        #region String

        /// <summary>
        /// Stops carriage return and line feed from being inserted, so the set of characters stays
        /// on one line.
        /// </summary>
        private void txtCharsToUse_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r' || e.KeyChar == '\n')
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Stores the text exactly as typed. Empty text is passed through unchanged.
        /// </summary>
        private void txtCharsToUse_TextChanged(object sender, EventArgs e)
        {
            if (!this.inInitControl)
            {
                if (this.CurrentField != null)
                {
                    this.CurrentField.CharsToUse = this.txtCharsToUse.Text;
                }
            }
        }

        /// <summary>
        /// Checking the box hides the upper bound and shows LengthTo in the first box. Its
        /// TextChanged handler then copies that value into LengthFrom and LengthTo, so both become
        /// equal. Unchecking splits them again: if they are equal, LengthFrom drops to 0. For
        /// example, From 3 and To 8 become 8 and 8 when checked, then 0 and 8 when unchecked.
        /// </summary>
        private void chkFixedLength_CheckedChanged(object sender, EventArgs e)
        {
            if (!this.inInitControl)
            {
                if (this.CurrentField != null)
                {
                    this.CurrentField.FixedLength = this.chkFixedLength.Checked;
                    if (this.chkFixedLength.Checked)
                    {
                        this.txtLenTo.Visible = false;
                        this.lblBis.Visible = false;
                        this.txtLenForm.Text = this.CurrentField.LengthTo.ToString();
                        
                    }
                    else
                    {
                        this.txtLenTo.Visible = true;
                        this.lblBis.Visible = true;
                        if (this.CurrentField.LengthTo == this.CurrentField.LengthFrom)
                        {
                            // Resets the lower bound, so that leaving fixed mode gives the range 0
                            // to LengthTo instead of a range of a single value.
                            this.CurrentField.LengthFrom = 0;
                        }
                        this.txtLenTo.Text = this.CurrentField.LengthTo.ToString();
                        this.txtLenForm.Text = this.CurrentField.LengthFrom.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Lets through backspace (code 8), minus and the digits 0–9, and beeps on anything else.
        /// Minus is accepted at any position, so text such as "3-" can appear; TextChanged then
        /// fails to parse it and leaves the stored length as it is.
        /// </summary>
        private void txtLenForm_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 8 || e.KeyChar == '-')
            {

            }
            else
            {
                if (e.KeyChar < '0' || '9' < e.KeyChar)
                {
                    e.Handled = true;
                }
            }
            if (e.Handled)
            {
                SystemSounds.Beep.Play();
            }
        }

        /// <summary>
        /// Empty text is replaced with "0", and that change re-enters this handler and stores 0.
        /// Text that cannot be parsed is ignored, so the field keeps its last valid length. In
        /// fixed mode LengthTo follows LengthFrom, which keeps both equal.
        /// </summary>
        private void txtLenForm_TextChanged(object sender, EventArgs e)
        {
            if (!this.inInitControl)
            {
                if (this.CurrentField != null)
                {
                    if (this.txtLenForm.Text.Length != 0)
                    {
                        Int32 lengthValue;
                        if (Int32.TryParse(this.txtLenForm.Text, out lengthValue))
                        {
                            this.CurrentField.LengthFrom = lengthValue;
                            if (this.chkFixedLength.Checked)
                            {
                                this.CurrentField.LengthTo = this.CurrentField.LengthFrom;
                            }
                        }
                    }
                    else
                    {
                        this.txtLenForm.Text = "0";
                    }
                }
            }
        }

        /// <summary>
        /// Same key filter as the lower length box: backspace, minus and digits, with a beep for
        /// any other key.
        /// </summary>
        private void txtLenTo_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 8 || e.KeyChar == '-')
            {

            }
            else
            {
                if (e.KeyChar < '0' || '9' < e.KeyChar)
                {
                    e.Handled = true;
                }
            }
            if (e.Handled)
            {
                SystemSounds.Beep.Play();
            }
        }

        /// <summary>
        /// Same as the lower bound: empty text becomes "0" and re-enters this handler to store 0,
        /// and text that does not parse is ignored. LengthFrom is not touched here.
        /// </summary>
        private void txtLenTo_TextChanged(object sender, EventArgs e)
        {
            if (!this.inInitControl)
            {
                if (this.CurrentField != null)
                {
                    if (this.txtLenTo.Text.Length == 0)
                    {
                        this.txtLenTo.Text = "0";
                    }
                    else
                    {
                        Int32 lengthValue;
                        if (Int32.TryParse(this.txtLenTo.Text, out lengthValue))
                        {
                            this.CurrentField.LengthTo = lengthValue;
                        }
                    }
                }
            }
        }
        #endregion

        #region Number

        /// <summary>
        /// Lets through backspace, minus, digits, and the first character of the current culture's
        /// PercentDecimalSeparator. Any other key is blocked and beeps.
        /// </summary>
        private void txtNumberFrom_KeyPress(object sender, KeyPressEventArgs e)
        {
            Char sepa = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.PercentDecimalSeparator[0];
            if (e.KeyChar == 8 || e.KeyChar == '-')
            {

            }
            else
            {
                if (e.KeyChar == sepa)
                {
                }
                else
                {
                    if (e.KeyChar < '0' || '9' < e.KeyChar)
                    {
                        e.Handled = true;
                    }
                }
            }
            if (e.Handled)
            {
                SystemSounds.Beep.Play();
            }
        }

        /// <summary>
        /// Same key filter as the From number box.
        /// </summary>
        private void txtNumberTo_KeyPress(object sender, KeyPressEventArgs e)
        {
            Char sepa = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.PercentDecimalSeparator[0];
            if (e.KeyChar == 8 || e.KeyChar == '-')
            {

            }
            else
            {
                if (e.KeyChar == sepa)
                {
                }
                else
                {
                    if (e.KeyChar < '0' || '9' < e.KeyChar)
                    {
                        e.Handled = true;
                    }
                }
            }

            if (e.Handled)
            {
                SystemSounds.Beep.Play();
            }
        }

        /// <summary>
        /// Raises the guard flag while it runs, so that rewriting the box's own text does not
        /// re-enter this handler. Text that Double.TryParse cannot read is replaced with the stored
        /// NumberFrom. For example, clearing the box shows the previous number again, so the box is
        /// never left empty.
        /// </summary>
        private void txtNumberFrom_TextChanged(object sender, EventArgs e)
        {
            if (!this.inInitControl)
            {
                if (this.CurrentField != null)
                {
                    this.inInitControl = true;

                    Double numberValue;
                    if (!Double.TryParse(this.txtNumberFrom.Text, out numberValue))
                    {
                        this.txtNumberFrom.Text = this.CurrentField.NumberFrom.ToString();
                    }
                    else
                    {
                        this.CurrentField.NumberFrom = numberValue;
                    }

                    // The flag is lowered again here and not set in a finally block. An exception
                    // between the two assignments would leave every handler muted.
                    this.inInitControl = false;
                }
            }
        }

        /// <summary>
        /// Same parse-or-restore logic as NumberFrom, applied to NumberTo.
        /// </summary>
        private void txtNumberTo_TextChanged(object sender, EventArgs e)
        {
            if (!this.inInitControl)
            {
                if (this.CurrentField != null)
                {
                    this.inInitControl = true;

                    Double numberValue;
                    if (!Double.TryParse(this.txtNumberTo.Text, out numberValue))
                    {
                        this.txtNumberTo.Text = this.CurrentField.NumberTo.ToString();
                    }
                    else
                    {
                        this.CurrentField.NumberTo = numberValue;
                    }

                    this.inInitControl = false;
                }
            }
        }
        #endregion

        #region List

        /// <summary>
        /// Adds the text, even when it is empty, to both the list box and ListValues at the same
        /// position. This keeps the indexes aligned for delete. Beeps when no field is loaded.
        /// </summary>
        private void btnListAdd_Click(object sender, EventArgs e)
        {
            if (!this.inInitControl && this.CurrentField != null)
            {
                this.lboListValues.Items.Add(this.txtListValue.Text);
                this.CurrentField.ListValues.Add(this.txtListValue.Text);
                this.txtListValue.Text = "";
                this.txtListValue.Focus();
            }
            else
            {
                SystemSounds.Beep.Play();
            }
        }

        /// <summary>
        /// Joins the current items with CRLF for the edit dialog. On OK it replaces both lists with
        /// the edited lines. Nothing changes when the dialog is closed another way.
        /// </summary>
        private void btnAddDialog_Click(object sender, EventArgs e)
        {
            if (!this.inInitControl && this.CurrentField != null)
            {
                String allDate = String.Empty;
                for (int cpt = 0; cpt < this.lboListValues.Items.Count; cpt++)
                {
                    if (allDate.Length != 0)
                    {
                        allDate += "\r\n";
                    }
                    allDate += this.lboListValues.Items[cpt].ToString();
                }
                TestDataAdapterListEdit listEdit = new TestDataAdapterListEdit();
                listEdit.List = allDate;
                if (listEdit.ShowDialog() == DialogResult.OK)
                {
                    this.lboListValues.Items.Clear();
                    this.CurrentField.ListValues.Clear();
                    // StringSplitOptions.None keeps empty lines. For example, "a\r\nb\r\n" becomes
                    // three items: "a", "b" and an empty one.
                    String[] datas = listEdit.List.Split(new String[] { "\r\n" }, StringSplitOptions.None);

                    foreach (String value in datas)
                    {
                        this.lboListValues.Items.Add(value);
                        this.CurrentField.ListValues.Add(value);
                    }
                }
            }
            else
            {
                SystemSounds.Beep.Play();
            }
        }

        /// <summary>
        /// Removes the selected index from both lists, which depends on the list box and ListValues
        /// being in the same order. Beeps when nothing is selected or no field is loaded.
        /// </summary>
        private void btnListDelete_Click(object sender, EventArgs e)
        {
            Int32 index = this.lboListValues.SelectedIndex;
            if (index >= 0 && this.CurrentField != null)
            {
                this.lboListValues.Items.RemoveAt(index);
                this.CurrentField.ListValues.RemoveAt(index);
            }
            else
            {
                SystemSounds.Beep.Play();
            }
        }
        #endregion

        #region Default Value

        /// <summary>
        /// Stores the text as typed. InitControls shows a null DefaultValue as empty text, and
        /// editing it stores an empty string, not null.
        /// </summary>
        private void txtDefaultValue_TextChanged(object sender, EventArgs e)
        {
            if (!this.inInitControl)
            {
                if (this.CurrentField != null)
                {
                    this.CurrentField.DefaultValue = this.txtDefaultValue.Text;
                }
            }
        }
        #endregion
        #endregion

        private void label5_Click(object sender, EventArgs e)
        {

        }

        private void label3_Click(object sender, EventArgs e)
        {

        }

        private void label6_Click(object sender, EventArgs e)
        {

        }
    }
}
