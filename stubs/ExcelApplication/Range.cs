// Stand-in for the Excel application, which is not available here: a cell or block of cells of a
// worksheet. Values are typed as Excel types input: a string becomes a number or date where the
// current culture reads it as one (unless the cell's format is "@"); dates are kept as serial
// numbers with a date format.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ClosedXML.Excel;

namespace Excel.StandIn
{
    public class Range
    {
        private const int MaxRow = 1048576;
        private const int xlDown = -4121;
        private const int xlValues = -4163;
        private const int xlWhole = 1;
        private const int xlByRows = 1;

        // The built-in number formats that a file may name by number only.
        private static readonly Dictionary<int, string> s_BuiltInFormats = new Dictionary<int, string>
        {
            { 1, "0" }, { 2, "0.00" }, { 3, "#,##0" }, { 4, "#,##0.00" }, { 9, "0%" }, { 10, "0.00%" },
            { 11, "0.00E+00" }, { 12, "# ?/?" }, { 13, "# ??/??" }, { 14, "m/d/yyyy" }, { 15, "d-mmm-yy" },
            { 16, "d-mmm" }, { 17, "mmm-yy" }, { 18, "h:mm AM/PM" }, { 19, "h:mm:ss AM/PM" }, { 20, "h:mm" },
            { 21, "h:mm:ss" }, { 22, "m/d/yyyy h:mm" }, { 37, "#,##0 ;(#,##0)" }, { 38, "#,##0 ;[Red](#,##0)" },
            { 39, "#,##0.00;(#,##0.00)" }, { 40, "#,##0.00;[Red](#,##0.00)" }, { 45, "mm:ss" },
            { 46, "[h]:mm:ss" }, { 47, "mmss.0" }, { 48, "##0.0E+0" }, { 49, "@" },
        };

        private object m_FindWhat;

        internal Range(IXLWorksheet sheet, int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            Sheet = sheet;
            FirstRow = firstRow;
            FirstColumn = firstColumn;
            LastRow = lastRow;
            LastColumn = lastColumn;
        }

        internal IXLWorksheet Sheet { get; private set; }
        internal int FirstRow { get; private set; }
        internal int FirstColumn { get; private set; }
        internal int LastRow { get; private set; }
        internal int LastColumn { get; private set; }
        internal int ColumnCount { get { return LastColumn - FirstColumn + 1; } }

        private IXLRange Cells { get { return Sheet.Range(FirstRow, FirstColumn, LastRow, LastColumn); } }

        private IXLCell FirstCell { get { return Sheet.Cell(FirstRow, FirstColumn); } }

        /// <summary>The value of the first cell: null when empty, double for numbers and dates, bool,
        /// otherwise string. Setting it sets every cell of the range.</summary>
        public object Value2
        {
            get { return GetValue2(FirstCell); }
            set
            {
                foreach (IXLCell cell in Cells.Cells())
                {
                    SetValue2(cell, value);
                }
            }
        }

        /// <summary>The number format of the first cell, "General" when it has none.</summary>
        public string NumberFormat
        {
            get { return FormatOf(FirstCell); }
            set { Cells.Style.NumberFormat.Format = value; }
        }

        /// <summary>Only the "Currency" style: a number format with the culture's currency symbol.</summary>
        public string Style
        {
            set
            {
                if (value != "Currency")
                {
                    throw new NotSupportedException("The Excel stand-in knows the style Currency only.");
                }
                Cells.Style.NumberFormat.Format = "#,##0.00 [$" + CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol + "]";
            }
        }

        public Font Font { get { return new Font(Cells); } }

        public int Row { get { return FirstRow; } }

        public string Address
        {
            get
            {
                string first = FirstCell.Address.ToStringFixed();
                if (FirstRow == LastRow && FirstColumn == LastColumn)
                {
                    return first;
                }
                return first + ":" + Sheet.Cell(LastRow, LastColumn).Address.ToStringFixed();
            }
        }

        // Place and size in points, from the column widths (7 pixels a character and 5 pixels
        // padding, as for the default font) and the row heights.
        public double Left { get { return ColumnPoints(1, FirstColumn - 1); } }
        public double Top { get { return RowPoints(1, FirstRow - 1); } }
        public double Width { get { return ColumnPoints(FirstColumn, LastColumn); } }
        public double Height { get { return RowPoints(FirstRow, LastRow); } }

        public void ClearContents()
        {
            Cells.Clear(XLClearOptions.Contents);
        }

        /// <summary>Ctrl+Down from the first cell: the last filled cell of the block below, or the next
        /// filled cell, or the sheet's last row when nothing is below.</summary>
        public Range End(int direction)
        {
            if (direction != xlDown)
            {
                throw new NotSupportedException("The Excel stand-in moves down (xlDown) only.");
            }
            int row = FirstRow;
            if (row < MaxRow)
            {
                if (!IsEmpty(row) && !IsEmpty(row + 1))
                {
                    while (row < MaxRow && !IsEmpty(row + 1))
                    {
                        row++;
                    }
                }
                else
                {
                    IXLCell next = Sheet.Range(row + 1, FirstColumn, MaxRow, FirstColumn).FirstCellUsed(XLCellsUsedOptions.Contents);
                    row = next == null ? MaxRow : next.Address.RowNumber;
                }
            }
            return new Range(Sheet, row, FirstColumn, row, FirstColumn);
        }

        /// <summary>The first cell, row by row, whose whole value equals what; null if none.</summary>
        public Range Find(object what, object after, object lookIn, object lookAt, object searchOrder)
        {
            if (Convert.ToInt32(lookIn) != xlValues || Convert.ToInt32(lookAt) != xlWhole || Convert.ToInt32(searchOrder) != xlByRows)
            {
                throw new NotSupportedException("The Excel stand-in finds whole values row by row only.");
            }
            m_FindWhat = what;
            return FindAfter(after as Range);
        }

        /// <summary>The next cell after the given one that matches the last Find, wrapping round to the
        /// first match.</summary>
        public Range FindNext(Range after)
        {
            return FindAfter(after);
        }

        private Range FindAfter(Range after)
        {
            List<IXLCell> cells = Cells.Cells().ToList();
            int start = 0;
            if (after != null)
            {
                start = cells.FindIndex(c => c.Address.RowNumber == after.FirstRow && c.Address.ColumnNumber == after.FirstColumn) + 1;
            }
            for (int i = 0; i < cells.Count; i++)
            {
                IXLCell cell = cells[(start + i) % cells.Count];
                if (Matches(cell, m_FindWhat))
                {
                    return new Range(Sheet, cell.Address.RowNumber, cell.Address.ColumnNumber, cell.Address.RowNumber, cell.Address.ColumnNumber);
                }
            }
            return null;
        }

        private bool IsEmpty(int row)
        {
            return Sheet.Cell(row, FirstColumn).Value.IsBlank;
        }

        private double ColumnPoints(int from, int to)
        {
            double points = 0;
            for (int column = from; column <= to; column++)
            {
                points += (Math.Round(Sheet.Column(column).Width * 7) + 5) * 0.75;
            }
            return points;
        }

        private double RowPoints(int from, int to)
        {
            double points = 0;
            for (int row = from; row <= to; row++)
            {
                points += Sheet.Row(row).Height;
            }
            return points;
        }

        internal static int PointsToPixels(double points)
        {
            return (int)Math.Round(points * 96 / 72);
        }

        private static string FormatOf(IXLCell cell)
        {
            IXLNumberFormat format = cell.Style.NumberFormat;
            if (!string.IsNullOrEmpty(format.Format))
            {
                return format.Format;
            }
            string builtIn;
            return s_BuiltInFormats.TryGetValue(format.NumberFormatId, out builtIn) ? builtIn : "General";
        }

        internal static object GetValue2(IXLCell cell)
        {
            XLCellValue value = cell.Value;
            if (value.IsBlank)
            {
                return null;
            }
            if (value.IsBoolean)
            {
                return value.GetBoolean();
            }
            if (value.IsText)
            {
                return value.GetText();
            }
            if (value.IsError)
            {
                return value.ToString();
            }
            return value.GetUnifiedNumber();
        }

        private static void SetValue2(IXLCell cell, object value)
        {
            if (value == null)
            {
                cell.Value = Blank.Value;
            }
            else if (value is string)
            {
                string text = (string)value;
                string current = FormatOf(cell);
                if (text.Length > 0 && current == "@")
                {
                    cell.Value = text;
                    return;
                }
                string format;
                cell.Value = Parse(text, out format);
                // A date keeps a format the cell already has; only a General cell gets the date format.
                if (format != null && current == "General")
                {
                    cell.Style.NumberFormat.Format = format;
                }
            }
            else if (value is bool)
            {
                cell.Value = (bool)value;
            }
            else if (value is byte || value is short || value is int || value is long || value is float || value is double || value is decimal)
            {
                cell.Value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            else
            {
                SetValue2(cell, Convert.ToString(value, CultureInfo.CurrentCulture));
            }
        }

        /// <summary>Reads typed text as Excel does in the current culture: empty, a number, a date or
        /// time (a serial number with the date format to give it), or else text.</summary>
        private static XLCellValue Parse(string text, out string format)
        {
            format = null;
            if (text.Length == 0)
            {
                return Blank.Value;
            }
            CultureInfo culture = CultureInfo.CurrentCulture;
            double number;
            if (double.TryParse(text, NumberStyles.Float, culture, out number) && !double.IsNaN(number) && !double.IsInfinity(number))
            {
                return number;
            }
            DateTime date;
            if (DateTime.TryParse(text, culture, DateTimeStyles.NoCurrentDateDefault, out date))
            {
                if (date.Date == DateTime.MinValue)
                {
                    format = "hh:mm:ss";
                    return date.TimeOfDay.TotalDays;
                }
                format = culture.DateTimeFormat.ShortDatePattern.ToLower();
                if (date.TimeOfDay != TimeSpan.Zero)
                {
                    format += " hh:mm:ss";
                }
                return date.ToOADate();
            }
            return text;
        }

        /// <summary>Whether the cell holds what: text compared without case, numbers and dates by value
        /// (a string is read as typed input first), booleans by value.</summary>
        internal static bool Matches(IXLCell cell, object what)
        {
            XLCellValue value = cell.Value;
            if (what == null || value.IsBlank)
            {
                return false;
            }
            if (value.IsText)
            {
                return string.Equals(value.GetText(), Convert.ToString(what, CultureInfo.CurrentCulture), StringComparison.OrdinalIgnoreCase);
            }
            string format;
            XLCellValue typed = what is string ? Parse((string)what, out format) : XLCellValue.FromObject(what, CultureInfo.CurrentCulture);
            if (value.IsBoolean)
            {
                return typed.IsBoolean && typed.GetBoolean() == value.GetBoolean();
            }
            return value.IsUnifiedNumber && typed.IsUnifiedNumber && typed.GetUnifiedNumber() == value.GetUnifiedNumber();
        }
    }

    public class Font
    {
        private readonly IXLRange m_Cells;

        internal Font(IXLRange cells)
        {
            m_Cells = cells;
        }

        public bool Bold
        {
            get { return m_Cells.FirstCell().Style.Font.Bold; }
            set { m_Cells.Style.Font.Bold = value; }
        }
    }
}
