/*
 * Sorts rows by one or more keys, with one key per input connection. On the first DoWork of a run,
 * the typed value of each input is copied into a SortHelper. SortHelper.CompareTo then orders
 * helpers key by key, using the direction and case option for each position. Options are matched
 * to inputs by position, and inputs beyond the configured options reuse the last one. The helper
 * and the first-loop flag are per-run state cleared by Reset. SaveXML and LoadXML keep the options
 * as SortOption elements under SortOptions; LoadXML also accepts single Sorting and IgnoreCase
 * elements.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace TelveRio.Core.Heater
{
    /// <summary>
    /// Heater which sorts the rows.
    /// </summary>
    public class HSort : HFlowCtrl
    {
        /// <summary>
        /// The different sort options
        /// </summary>
        public enum SortOrder 
        {
            /// <summary>Sort ascending</summary>
            Ascending, 
            /// <summary>Sort descending</summary>
            Descending
        }

        /// <summary>
        /// Direction and case handling for one sort key. The parameterless constructor gives
        /// ascending order that ignores case.
        /// </summary>
        public class SortOption
        {
            private SortOrder sorting;
            private bool ignoreCase;

            public SortOption()
            {
                this.Sorting = SortOrder.Ascending;
                this.IgnoreCase = true;
            }
            public SortOption(SortOrder sorting, bool ignoreCase)
            {
                this.Sorting = sorting;
                this.IgnoreCase = ignoreCase;
            }

            public SortOrder Sorting
            {
                get { return sorting; }
                set { sorting = value; }
            }
            public bool IgnoreCase
            {
                get { return ignoreCase; }
                set { ignoreCase = value; }
            }
        }

        /// <summary>
        /// Created on demand by the SortOptions getter, so reading through the property never
        /// yields null.
        /// </summary>
        private List<SortOption> sortOptions;

        /// <summary>
        /// Inits the heater
        /// </summary>
        public HSort()   
            : base()
        {
            // HFlowCtrl sets some default
            Action = FlowCtrlAction.Sort;

            m_DisplayName = "Sort";
            m_Image = LoadBitmapResource("Sort.bmp");

            // Multiple input connections are allowed
            m_MultiIN = true;
        }

        /// <summary>
        /// True until the first DoWork after a new run. Reset sets it to InitNewRun, so a reset
        /// that does not start a new run leaves DoWork idle until the next new run.
        /// </summary>
        bool firstLoop = true;
        /// <summary>
        /// performs the check
        /// </summary>
        /// <param name="pipe">The pipe.</param>
        public override void DoWork(Pipe pipe)
        {
            // Keys are captured only on the first call of a run. Later calls do nothing at all,
            // not even base.DoWork.
            if (firstLoop)
            {
                firstLoop = false;
                // With no inputs there is nothing to sort by: the heater warns, and base.DoWork is
                // not called.
                if (this.InValues.Count > 0)
                {
                    for (int i = 0; i < InValues.Count; i++)
                    {
                        // Key i comes from input i, typed by that input's recursive data type, and
                        // is stored in slot i of a helper sized to InValues.Count.
                        GetSortHelper().Sorting[i] = InValues[i].GetTypedValue(InValues[i].GetDataTypeRecursive());
                    }

                    base.DoWork(pipe);
                }
                else
                {
                    // Warn user
                    RaiseFHMessageWarning(RM.GetString("HSort_1000"));
                }
            }
        }

        /// <summary>
        /// Reset all variables
        /// </summary>
        /// <param name="InitNewRun">if set to <c>true</c> [init new run].</param>
        /// <param name="RowFiltered">if set to <c>true</c> [row filtered].</param>
        public override void Reset(bool InitNewRun, bool RowFiltered)
        {
            firstLoop = InitNewRun;
            // Dropping the helper makes GetSortHelper rebuild it on next use, with the current
            // input count and options.
            sortHelper = null;

            base.Reset(InitNewRun, RowFiltered);
        }

        /// <summary>
        /// URL to the helpfile
        /// </summary>
        public override int HelpFile
        {
            get { return 1063; }
        }

        /// <summary>
        /// Shows the part properties form
        /// </summary>
        public override DialogResult ShowProperties()
        {
            frmSort frm = new frmSort();
            frm.Heater = this;
            frm.Location = frm.PointToScreen(Form.MousePosition);

            return frm.ShowDialog();
        }

        #region Save / Load
        /// <summary>
        /// Saves the heater to the specified XML node.
        /// </summary>
        /// <param name="node">The node.</param>
        public override void SaveXML(XmlNode node)
        {
            base.SaveXML(node);

            if (CurrentNode != null)
            {
                // Sort Option
                XmlNode sortOptionsNode = CreateNode("SortOptions");
                this.CurrentNode.AppendChild(sortOptionsNode);

                // Guarantees that at least one option is written. The default is added to the live
                // SortOptions list, not only to the XML.
                if (SortOptions.Count <= 0)
                {
                    SortOptions.Add(new SortOption());
                }

                XmlNode sortOptionNode;
                foreach (SortOption sortOption in this.SortOptions)
                {
                    sortOptionNode = CreateNode("SortOption");

                    SetNodeAttribute(sortOptionNode, "Sorting", sortOption.Sorting.ToString());
                    SetNodeAttribute(sortOptionNode, "IgnoreCase", sortOption.IgnoreCase);

                    sortOptionsNode.AppendChild(sortOptionNode);
                }
            }
        }

        /// <summary>
        /// Loads the heater from the specified XML node.
        /// </summary>
        /// <param name="node">The node.</param>
        public override void LoadXML(XmlNode node)
        {
            base.LoadXML(node);

            if (CurrentNode == null)
            {
                return;
            }

            XmlNode tempNode = null;

            // Sort option
            SortOptions.Clear();
            tempNode = CurrentNode.SelectSingleNode("SortOptions");

            // Old version
            if (tempNode == null)
            {
                // old version
                SortOption option = new SortOption();

                tempNode = CurrentNode.SelectSingleNode("Sorting");
                // The single-element form stores the direction as an integer following the enum
                // order: 0 is Ascending, 1 is Descending. A missing node gives Ascending, and
                // IgnoreCase defaults to true.
                option.Sorting = (SortOrder)GetNodeValueInteger(tempNode, 0);
                tempNode = CurrentNode.SelectSingleNode("IgnoreCase");
                option.IgnoreCase = GetNodeValueBoolean(tempNode, true);
                SortOptions.Add(option);
            }
            else
            {
                // Each SortOption element becomes one option in document order, and that order is
                // the position matched against the inputs. Missing attributes fall back to
                // Ascending and case-insensitive.
                XmlNodeList tempNodeList = tempNode.SelectNodes("SortOption");
                if (tempNodeList != null)
                {
                    foreach (XmlNode optionsNode in tempNodeList)
                    {
                        SortOption option = new SortOption();
                        option.Sorting = (SortOrder)GetNodeAttributeEnum(optionsNode, "Sorting", typeof(SortOrder), 0);
                        option.IgnoreCase = GetNodeAttributeBoolean(optionsNode, "IgnoreCase", true);
                        SortOptions.Add(option);
                    }
                }
                else
                {
                    SortOptions.Add(new SortOption(SortOrder.Ascending, true));
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets the sort options.
        /// </summary>
        /// <value>The sort options.</value>
        public List<SortOption> SortOptions
        {
            get
            {
                if (this.sortOptions == null)
                {
                    this.sortOptions = new List<SortOption>();
                }
                return this.sortOptions;
            }
            set { this.sortOptions = value; }
        }

        /// <summary>
        /// Holds one row's sort keys, each with its own order and case option. Rows are put in
        /// order by comparing these helpers through IComparable.
        /// </summary>
        internal class SortHelper : IComparable
        {
            object key;
            object[] sorting; // sort values
            SortOrder[] ascending; // sorting options
            bool[] ignoreCase; // ignore case options
            /// <summary>
            /// CompareTo reads neither Key nor Row; Row starts at -1.
            /// </summary>
            int row = -1;

            internal SortHelper(int count)
            {
                this.sorting = new object[count];
                this.ascending = new SortOrder[count];
                this.ignoreCase = new bool[count];
            }

            #region IComparable Members

            /// <summary>
            /// The first key that differs decides, and the result is reduced to -1 or 1. Example
            /// with two ascending, case-insensitive keys: ("b", 5) against ("B", 3) ties on the
            /// first key and returns 1 on the second. If the second key is Descending, the result
            /// is -1.
            /// </summary>
            public int CompareTo(object target)
            {
                SortHelper targetSort = (SortHelper)target;

                // A target with no keys compares equal. Otherwise the loop runs over this helper's
                // key count and indexes the target with the same positions.
                if (targetSort.Sorting.Length > 0)
                {
                    int result = 0;

                    // compare the values
                    for (int i = 0; i < this.Sorting.Length; i++)
                    {
                        result = CompareInternal(targetSort, i);

                        // Values are different
                        if (result != 0)
                        {
                            if (this.Ascending[i] == SortOrder.Ascending)
                            {
                                // A descending key inverts the sign of the raw comparison before
                                // returning.
                                return (result < 0) ? -1 : 1;
                            }
                            else
                            {
                                return (result < 0) ? 1 : -1;
                            }
                        }
                    }
                }
                // All values are identical
                return 0;
            }

            /// <summary>
            /// Chooses the comparison by the runtime type of this side's key and casts or converts
            /// the target's key to that same kind. Both sides must therefore hold compatible types
            /// at position i.
            /// </summary>
            private int CompareInternal(SortHelper targetSort, int i)
            {
                int result = 0;

                object myObject = null;
                object targetObject = null;

                // A null key on this side matches none of the type tests, so it is handled here:
                // nulls sort before values whichever side holds the null.
                if (this.Sorting[i] == null)
                {
                    return (targetSort.Sorting[i] == null) ? 0 : -1;
                }
                if (this.Sorting[i] is string)
                {
                    myObject = this.Sorting[i];
                    targetObject = targetSort.Sorting[i];

                    if (myObject == null && targetObject == null)
                    {
                        // Equal
                        return result;
                    }
                    if (myObject == null && targetObject != null)
                    {
                        result = -1;
                    }
                    else if (myObject != null && targetObject == null)
                    {
                        result = 1;
                    }
                    else
                    {
                        string myString = (string)myObject;
                        string targetString = (string)targetObject;

                        StringComparison comparison = StringComparison.Ordinal;
                        // Ordinal comparison compares character codes. "apple" against "Banana" is
                        // positive under Ordinal ('a' is 97, 'B' is 66) but negative under
                        // OrdinalIgnoreCase.
                        if (this.IgnoreCase[i])
                        {
                            comparison = StringComparison.OrdinalIgnoreCase;
                        }

                        int value = String.Compare(myString, targetString, comparison);
                        if (value == 0)
                        {
                            // Equal
                            return result;
                        }
                        result = value;
                    }
                }
                else if (this.Sorting[i] is long ||
                         this.Sorting[i] is bool)
                {
                    // long and bool share an integer comparison. Convert.ToInt64 maps false to 0
                    // and true to 1, so false sorts before true when ascending.
                    myObject = this.Sorting[i];
                    targetObject = targetSort.Sorting[i];

                    if (myObject == null && targetObject == null)
                    {
                        // Equal
                        return result;
                    }
                    if (myObject == null && targetObject != null)
                    {
                        result = -1;
                    }
                    else if (myObject != null && targetObject == null)
                    {
                        result = 1;
                    }
                    else
                    {
                        long myValue = Convert.ToInt64(myObject);
                        long targetValue = Convert.ToInt64(targetObject);
                        if (myValue == targetValue)
                        {
                            // Equal
                            return result;
                        }
                        if (myValue < targetValue)
                        {
                            result = -1;
                        }
                        else
                        {
                            result = 1;
                        }
                    }
                }
                else if (this.Sorting[i] is Decimal ||
                         this.Sorting[i] is double)
                {
                    // Decimal and double keys are both compared as decimal. A double that is NaN,
                    // infinite or outside the decimal range makes Convert.ToDecimal throw
                    // OverflowException.
                    myObject = this.Sorting[i];
                    targetObject = targetSort.Sorting[i];

                    if (myObject == null && targetObject == null)
                    {
                        // Equal
                        return result;
                    }
                    if (myObject == null && targetObject != null)
                    {
                        result = -1;
                    }
                    else if (myObject != null && targetObject == null)
                    {
                        result = 1;
                    }
                    else
                    {
                        Decimal myValue = Convert.ToDecimal(myObject);
                        Decimal targetValue = Convert.ToDecimal(targetObject);
                        if (myValue == targetValue)
                        {
                            // Equal
                            return result;
                        }
                        if (myValue < targetValue)
                        {
                            result = -1;
                        }
                        else
                        {
                            result = 1;
                        }
                    }
                }
                else if (this.Sorting[i] is DateTime)
                {
                    myObject = this.Sorting[i];
                    targetObject = targetSort.Sorting[i];

                    if (myObject == null && targetObject == null)
                    {
                        // Equal
                        return result;
                    }
                    if (myObject == null && targetObject != null)
                    {
                        result = -1;
                    }
                    else if (myObject != null && targetObject == null)
                    {
                        result = 1;
                    }
                    else
                    {
                        // The direct casts require the target key to be a DateTime too; otherwise
                        // InvalidCastException is thrown.
                        DateTime myValue = (DateTime)myObject;
                        DateTime targetValue = (DateTime)targetObject;
                        if (myValue == targetValue)
                        {
                            // Equal
                            return result;
                        }
                        if (myValue < targetValue)
                        {
                            result = -1;
                        }
                        else
                        {
                            result = 1;
                        }
                    }
                }

                // Keys of any other runtime type (int or Guid, for example) reach here with 0.
                // They count as equal, so the next key decides.
                return result;
            }
            
            #endregion


            internal object Key
            {
                get { return key; }
                set { key = value; }
            }

            internal int Row
            {
                get { return row; }
                set { row = value; }
            }

            internal object[] Sorting
            {
                get { return sorting; }
            }

            internal SortOrder[] Ascending
            {
                get { return ascending; }
            }

            internal bool[] IgnoreCase
            {
                get { return ignoreCase; }
            }
        }

        private SortHelper sortHelper;
        /// <summary>
        /// Builds the helper once per run and returns the same instance until Reset clears it. It
        /// must be called while InValues.Count matches the number of keys to be stored.
        /// </summary>
        internal SortHelper GetSortHelper()
        {
            if (this.sortHelper == null)
            {
                this.sortHelper = new SortHelper(InValues.Count);

                // Starting values for positions that have no configured option. With three inputs
                // and one option (Descending, case-sensitive), all three keys become Descending
                // and case-sensitive. With no options, every key is Ascending and ignores case.
                SortOrder sorting = SortOrder.Ascending;
                bool ignoreCase = true;
                
                for (int i = 0; i < InValues.Count; i++)
                {
                    // Set values
                    if (this.SortOptions.Count > i)
                    {
                        sorting = this.SortOptions[i].Sorting;
                        ignoreCase = this.SortOptions[i].IgnoreCase;
                    }
                    // Use the same value if not configured by the user
                    this.sortHelper.Ascending[i] = sorting;
                    this.sortHelper.IgnoreCase[i] = ignoreCase;
                }
            }
            return this.sortHelper;
        }
    }
}
