/*
 * Reports a definition change through a Change flag, which starts false, and the BaseHeater
 * involved, which starts null. Any code holding the args can set either one.
 */
using TelveRio.Core.Heater;
using System;

namespace TelveRio.Core
{
    public class FHDefinitionChangedEventArgs : EventArgs
    {
        private bool change = false;

        private BaseHeater heater = null;

        public bool Change
        {
            get
            {
                return this.change;
            }
            set
            {
                this.change = value;
            }
        }

        public BaseHeater Heater
        {
            get
            {
                return this.heater;
            }
            set
            {
                this.heater = value;
            }
        }
    }
}
