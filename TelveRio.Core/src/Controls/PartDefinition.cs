using System;

namespace TelveRio.Core.Controls
{
    /// <summary>
    /// Width segment of a text ruler; sorting a list of parts orders them by right edge, so xStart
    /// and charcount play no part in ordering.
    /// </summary>
    public class PartDefinition : IComparable<PartDefinition>
    {
        public int charcount;                // Number of Characters in this part
        /// <summary>
        /// -1 marks a position not yet measured; CompareTo still sorts such parts before any
        /// measured one.
        /// </summary>
        public float xStart = -1.0f;        // Start of this part in pixel from the left
        public float xEnd = -1.0f;          // End of this part in pixel from the left

        /// <summary>
        /// Constructor
        /// </summary>
        public PartDefinition()
        {
        }

        /// <summary>
        /// Compares this PartDefinition instance with a specified PartDefinition instance
        /// by using the xEnd property and returns an integer that indicates whether
        /// this instance is less than, equal to, or greater than a specified PartDefinition instance.
        /// </summary>
        /// <param name="comp">A PartDefinition instance to compare to the current instance. </param>
        /// <returns>A signed number indicating the relative values of this instance and the comp parameter.
        /// 
        /// Return Value         Description
        /// Less than zero       This instance is less than the value parameter.
        /// Zero                 This instance is equal to the value parameter.
        /// Greater than zero    This instance is greater than value.
        /// </returns>
        public int CompareTo(PartDefinition comp)
        {
            int i = 0;
            // A null comp throws NullReferenceException here. If either xEnd is NaN, neither test
            // holds and the result is 0.
            if (this.xEnd < comp.xEnd)
            {
                i = -1;
            }
            else if (this.xEnd > comp.xEnd)
            {
                i = 1;
            }
            return i;
        }
    }
}
