/*
 * Lays out heater controls left to right, then top to bottom, in fixed-size cells. It wraps to a
 * new row when the next cell would pass the page width. AddHeater places each control at a running
 * row and column cursor. A size change resets the cursor and re-places every stored heater the
 * same way.
 */
using TelveRio.Core.Heater;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TelveRio.Core.Controls
{
    public class FHTabPage : TabPage
    {
        private int row;

        private int column;

        private List<BaseHeater> heaters;

        private int cellWidth;

        private int cellHeight;

        private int margin;

        public FHTabPage()
        {
            this.heaters = new List<BaseHeater>();
            // A cell is the default control width plus 5 pixels of spacing, and rows are 27 pixels
            // tall. Margin offsets the grid from the top-left.
            this.cellWidth = BaseHeaterControl.DefaultWidth + 5;
            this.cellHeight = 27;
            this.margin = 5;
            this.Initialize();
        }

        public FHTabPage(string text) : base(text)
        {
            this.heaters = new List<BaseHeater>();
            this.cellWidth = BaseHeaterControl.DefaultWidth + 5;
            this.cellHeight = 27;
            this.margin = 5;
            this.Initialize();
        }

        private void Initialize()
        {
            this.AutoScroll = true;
            this.SizeChanged += new EventHandler(this.FHTabPage_SizeChanged);
        }

        private void FHTabPage_SizeChanged(object sender, EventArgs e)
        {
            this.column = 0;
            this.row = 0;
            foreach (BaseHeater heater in this.heaters)
            {
                BaseHeaterControl heaterControl = heater.HeaterControl;
                // Wrap when the cell would cross the right edge. For example, with cellWidth 105
                // and width 300, column 2 gives 210+5+105=320 > 300, so it moves to column 0 of
                // the next row.
                if (this.column * this.cellWidth + this.margin + this.cellWidth > base.Width)
                {
                    this.column = 0;
                    this.row++;
                }
                Point point = new Point(this.column * this.cellWidth + this.margin, this.row * this.cellHeight + this.margin);
                heaterControl.Location = point;
                this.column++;
            }
        }

        /// <summary>
        /// Empties only the heater list, leaving the cursor as it is.
        /// </summary>
        public void Clear()
        {
            this.heaters.Clear();
        }

        public void AddHeater(BaseHeater heater)
        {
            Point point;
            BaseHeaterControl heaterControl = heater.HeaterControl;
            if (this.column * this.cellWidth + this.margin + this.cellWidth > base.Width)
            {
                this.column = 0;
                this.row++;
            }
            point = new Point(this.column * this.cellWidth + this.margin, this.row * this.cellHeight + this.margin);
            heaterControl.Location = point;
            this.heaters.Add(heater);
            // Adding to Controls displays the control, and the list entry lets resizes reposition
            // it.
            this.Controls.Add(heater.HeaterControl);
            this.column++;
        }
    }
}
