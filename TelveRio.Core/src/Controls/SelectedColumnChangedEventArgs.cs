/*
 * Event data that holds the index of the newly selected column. NewColumn is -1 until it is set,
 * and its setter accepts any value.
 */
using System;

namespace TelveRio.Core.Controls
{
    public class SelectedColumnChangedEventArgs : EventArgs
    {
        private int      newColumn = -1;

        public SelectedColumnChangedEventArgs()
			: base()
		{
		}

        public Int32 NewColumn
        {
            get
            {
                return newColumn;
            }
            set
            {
                newColumn = value;
            }
        }

    }
}
