/*
 * Lets a field's default value be either typed in or linked to a database field of an earlier
 * adapter in the same definition. Setting Field or Adapter calls UpdateData, which fills the combo
 * box only when both are set and the adapter has predecessors; otherwise it shows
 * Field.DefaultValue as editable text. Choosing a combo entry sets Field.TakeValueFromField, and
 * typing with no link selected writes Field.DefaultValue. The updateEvents flag keeps TextChanged
 * from writing back while UpdateData fills the combo box.
 */
using System;
using TelveRio.Core.Adapter;
using System. Collections.Generic;
using System. Windows.Forms;

namespace TelveRio.Core.Controls
{
    /// <summary>
    /// Selects the default value of a field, typed in or taken from a field of a preceding adapter.
    /// </summary>
	public class FHSelectDefaultValue : UserControl
	{
		private bool updateEvents;
		private Field field;
		private BaseAdapter adapter;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox cmbDefaultValue;
		/// <summary>
		/// Entry i holds the field ID for combo item i+1, because item 0 is the blank "no link"
		/// entry.
		/// </summary>
		private List<Guid> listAdapterFieldGuid = new List<Guid>();

		public FHSelectDefaultValue()
		{
			InitializeComponent();
		}


		private void UpdateData()
		{
			
			if( ( this.Adapter != null) && (this.Field != null ))
            {

                updateEvents = true;

                listAdapterFieldGuid.Clear();
                cmbDefaultValue.Items.Clear();

                if (this.Adapter.Definition.Adapters.Count > 1)
                {
                    int adapterCount = 0;

                    // adapterCount is this adapter's position; it stays 0 when the adapter comes
                    // first or is not found, and either case falls through to plain text.
                    for (int i = 0; i < this.Adapter.Definition.Adapters.Count; i++)
                    {
                        if (this.Adapter.Definition.Adapters[i].ID == this.Adapter.ID)
                        {
                            adapterCount = i;
                            break;
                        }
                    }

                    if (adapterCount > 0)
                    {

                        cmbDefaultValue.Items.Add("");

                        // Example: with adapters [X with database fields a and b, then this
                        // adapter], the items are "", "X - a" and "X - b" and the list holds [a,
                        // b]; if TakeValueFromField is b's ID, activeIndex becomes 2.
                        int itemCount = 1;
                        int activeIndex = 0;
                        for (int i = 0; i < adapterCount; i++)
                        {
                            foreach (Field f in this.Adapter.Definition.Adapters[i].Fields)
                            {

                                if (f is DatabaseAdapterField)
                                {
                                    string adapterDisplayName = this.Adapter.Definition.Adapters[i].DisplayName;
                                    cmbDefaultValue.Items.Add(adapterDisplayName + " - " + f.Name);

                                    if (this.Field.TakeValueFromField == f.ID)
                                    {
                                        activeIndex = itemCount;
                                    }

                                    itemCount++;
                                    listAdapterFieldGuid.Add(f.ID);
                                }
                            }
                        }



                        // Setting SelectedIndex raises the selection handler; choosing 0 also
                        // resets TakeValueFromField to Guid.Empty, which drops a link to a field
                        // no longer found among the earlier adapters.
                        if (activeIndex > 0)
                        {
                            cmbDefaultValue.SelectedIndex = activeIndex;
                        }
                        else
                        {
                            cmbDefaultValue.SelectedIndex = 0;
                        }

                        updateEvents = false;
                        return;
                    }
                }


                // The Text setter also writes the same value back to Field.DefaultValue.
                this.Text = this.Field.DefaultValue;
                updateEvents = false;
            }
			else
			{
				updateEvents = true;
				cmbDefaultValue.Text = string.Empty;
				updateEvents = false;
			}

		}

		public string Text
		{
            set
            {
                cmbDefaultValue.Text = value;
                if (this.Field != null)
                {
                    this.Field.DefaultValue = value;
                }
            }
			get => cmbDefaultValue.Text;
		}

		public Field Field
		{
            set
            {
                field = value;
                // Both setters reload the data, so Field and Adapter can be set in either order.
                UpdateData();
            }
            get => field;
        }

		public BaseAdapter Adapter
		{
            set
            {
                adapter = value;
                UpdateData();
            }
            get => adapter;
		}

		private void cmbDefaultValue_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(this.Field != null)
			{
				if(cmbDefaultValue.SelectedIndex > 0)
				{
					// A linked entry can't be edited as text; the blank entry allows free typing
					// again.
					cmbDefaultValue.DropDownStyle = ComboBoxStyle.DropDownList;
				}
				else
				{
					cmbDefaultValue.DropDownStyle = ComboBoxStyle.DropDown;
				}

				if(cmbDefaultValue.SelectedIndex <= 0)
				{
					this.Field.TakeValueFromField = Guid.Empty;
				}
				else
				{
					// Shifts by one to skip the blank item; for example, item 2 maps to
					// listAdapterFieldGuid[1].
					this.Field.TakeValueFromField = listAdapterFieldGuid[cmbDefaultValue.SelectedIndex-1];
				}

				if(cmbDefaultValue.SelectedIndex == 0)
				{
					// Restores the typed default, because selecting the blank item changed the
					// text to empty.
					cmbDefaultValue.Text = this.Field.DefaultValue;
				}
				
			}
		}

		private void cmbDefaultValue_TextChanged(object sender, System.EventArgs e)
		{
			if(	updateEvents == false )
			{
				// Writes only outside UpdateData and when no linked field is selected; index -1,
				// which comes from free typing, counts as unlinked.
				if(this.Field != null && cmbDefaultValue.SelectedIndex <= 0)
				{
					this.Field.DefaultValue = this.Text;
				}
			}
		}


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cmbDefaultValue = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// cmbDefaultValue
			// 
			this.cmbDefaultValue.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
			this.cmbDefaultValue.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
			this.cmbDefaultValue.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cmbDefaultValue.DropDownWidth = 300;
			this.cmbDefaultValue.FormattingEnabled = true;
			this.cmbDefaultValue.Location = new System.Drawing.Point(0, 0);
			this.cmbDefaultValue.Name = "cmbDefaultValue";
			this.cmbDefaultValue.Size = new System.Drawing.Size(214, 24);
			this.cmbDefaultValue.TabIndex = 0;
			this.cmbDefaultValue.SelectedIndexChanged += new System.EventHandler(this.cmbDefaultValue_SelectedIndexChanged);
			this.cmbDefaultValue.TextChanged += new System.EventHandler(this.cmbDefaultValue_TextChanged);
			// 
			// FHSelectDefaultValue
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.cmbDefaultValue);
			this.Name = "FHSelectDefaultValue";
			this.Size = new System.Drawing.Size(214, 26);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
