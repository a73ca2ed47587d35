/*
 * Edits the sort options of an HSort heater in a grid with one row per option: a combo column
 * whose item index is the HSort.SortOrder value, and a check column for ignoring case. The
 * constructor builds both columns and hands FillValues and ApplyValues to FHSettingsPanel.Attach
 * as callbacks. FillValues loads the heater's SortOptions into rows, and ApplyValues rebuilds the
 * whole list from the rows and replaces SortOptions with it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TelveRio.Core.Controls;
using TelveRio.Core.Heater;

namespace TelveRio.Core.Heater
{
	/// <summary>
	/// Settings of HSort: order and case handling of each sort input, in input order.
	/// </summary>
	public class frmSort : BaseHeaterWindow
	{
		private DataGridViewComboBoxColumn m_Sorting;
		private DataGridView m_SortOptions;

		public frmSort()
		{
			this.Text = RM.GetString("frmSort_1000");
			FHSettingsPanel panel = FHSettingsPanel.Attach(this, FillValues, ApplyValues);
			m_Sorting = new DataGridViewComboBoxColumn();
			m_Sorting.HeaderText = RM.GetString("frmSort_1002");
			// Index = HSort.SortOrder
			m_Sorting.Items.AddRange(RM.GetString("frmSort_1003"), RM.GetString("frmSort_1004"));
			DataGridViewCheckBoxColumn ignoreCase = new DataGridViewCheckBoxColumn();
			ignoreCase.HeaderText = RM.GetString("frmSort_1005");
			m_SortOptions = panel.AddGrid(RM.GetString("frmSort_1001"), m_Sorting, ignoreCase);
			this.ClientSize = new System.Drawing.Size(400, 260);
		}

		private HSort MyHeater
		{
			get { return (HSort)m_Heater; }
		}

		private void FillValues()
		{
			// One row for each input; options beyond the inputs are kept.
			int count = Math.Max(Config.Pipes.GetPipeCountIN(MyHeater.ID), MyHeater.SortOptions.Count);
			for (int i = 0; i < count; i++)
			{
				// Rows past the stored list get a new SortOption's defaults. For example, 3 inputs
				// and 2 stored options give a third, default row.
				HSort.SortOption option = (i < MyHeater.SortOptions.Count) ? MyHeater.SortOptions[i] : new HSort.SortOption();
				// The cell takes the item text rather than the enum, because the combo column
				// matches cell values against its Items.
				m_SortOptions.Rows.Add(m_Sorting.Items[(int)option.Sorting], option.IgnoreCase);
			}
		}

		private void ApplyValues()
		{
			List<HSort.SortOption> options = new List<HSort.SortOption>();
			foreach (DataGridViewRow row in m_SortOptions.Rows)
			{
				// The grid's placeholder new row holds no user data and is skipped.
				if (!row.IsNewRow)
				{
					// IndexOf gives -1 for a cell value that is not one of the items, such as an
					// empty cell, and Math.Max turns that into 0, the first SortOrder.
					HSort.SortOrder sorting = (HSort.SortOrder)Math.Max(0, m_Sorting.Items.IndexOf(row.Cells[0].Value));
					options.Add(new HSort.SortOption(sorting, Convert.ToBoolean(row.Cells[1].Value)));
				}
			}
			// Row order becomes option order, so the n-th row applies to the n-th input.
			MyHeater.SortOptions = options;
		}
	}
}
