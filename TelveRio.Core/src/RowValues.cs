/*
 * Collects the per-row values of one field, binding each added value to that field and replacing
 * missing values with the field's default. Reading past the end pads the list through the same
 * defaulting Add, so Field should be set before values are added or read.
 */
using System;
using System.Collections.Generic;

namespace TelveRio.Core
{
    /// <summary>
    /// Holds the RowValues
    /// </summary>
    public class RowValues : List<RowValue>, IDisposable
    {

        public RowValues()
            : base()
        {
        }

        ~RowValues()
        {
        }

        public void Dispose()
        {
            this.Clear();
        }

        /// <summary>
        /// Adds a row value and applies the field's default value if it is empty
        /// </summary>
        /// <param name="value"></param>
        public void Add(RowValue value)
        {
            value.Field = this.Field;
            // Defaulting applies only when a field is set and its default renders as non-empty
            // text; otherwise the value is stored unchanged.
            if ((this.Field != null) && (this.Field.DefaultValue != null) && (this.Field.DefaultValue.ToString().Length > 0))
            {
                // Values flagged empty or holding null fall to the else branch below and get the
                // default.
                if (!value.IsEmpty && (value.Value != null))
                {
                    if (value.Value != DBNull.Value)
                    {
                        // A string of only whitespace counts as missing; any other non-null value
                        // is kept as given.
                        if ((value.Value != null) && (value.Value is string) && (value.Value.ToString().Trim().Length == 0))
                        {
                            value.Value = value.GetTypedValue(this.Field.DataType, this.AdvancedReplace(this.Field.DefaultValue));
                        }
                    }
                    else
                    {
                        value.Value = value.GetTypedValue(this.Field.DataType, this.AdvancedReplace(this.Field.DefaultValue));
                    }
                }
                else
                {
                    value.Value = value.GetTypedValue(this.Field.DataType, this.AdvancedReplace(this.Field.DefaultValue));
                }
            }
            // Add is declared with new, so callers holding this as List<RowValue> reach List.Add
            // directly and skip the binding and defaulting.
            base.Add(value);
        }

        /// <summary>
        /// Gets the value for a row
        /// </summary>
        /// <param name="row"></param>
        public new RowValue this[int row]
        {
            get
            {
                // With Count 2, reading row 4 adds three new values at indexes 2, 3 and 4, each
                // defaulted by Add.
                if (row >= this.Count)
                {
                    for (int i = this.Count; i <= (row); i++)
                    {
                        RowValue value = new RowValue();
                        this.Add(value);
                    }
                }
                return base[row];
            }
            set
            {
                // The setter does not grow the list, so an index at or past Count throws as
                // List<T> does, and the value skips Add's binding and defaulting.
                base[row] = value;
            }
        }

        private string AdvancedReplace(string value)
        {
            // Without a field or adapter the default text is returned as is.
            if ((this.Field != null) && (this.Field.Adapter != null))
            {
                return this.Field.Adapter.ReplaceParameter(value);
            }
            else
            {
                return value;
            }
            
        }

        /// <summary>
        /// Holds the field associated with the row values
        /// </summary>
        private Field _field = null;
        public Field Field
        {
            get { return _field; }
            set { _field = value; }
        }
    }
}
