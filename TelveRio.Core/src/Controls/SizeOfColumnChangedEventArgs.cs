/*
 * Event data that reports a column's new size. Column starts at -1 and NewSize at 0 until the
 * sender sets them, and neither setter checks the value it is given.
 */
using System;

namespace TelveRio.Core.Controls
{
    public class SizeOfColumnChangedEventArgs : EventArgs
    {
        private Int32      newSize;
        private int      column = -1;

        public SizeOfColumnChangedEventArgs()
			: base()
		{
		}

        public Int32 Column
        {
            get
            {
                return column;
            }
            set
            {
                column = value;
            }
        }

        public Int32 NewSize
        {
            get
            {
                return newSize;
            }
            set
            {
                newSize = value;
            }
        }
    }
}
