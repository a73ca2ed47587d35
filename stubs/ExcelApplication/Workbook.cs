// Stand-in for the Excel application, which is not available here: workbook, sheets and worksheet,
// kept in a ClosedXML workbook and saved as a real .xlsx file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using ClosedXML.Excel;

namespace Excel.StandIn
{
    public class Workbook
    {
        private readonly Application m_Application;
        private readonly XLWorkbook m_Book;
        private Stream m_Loaded;
        private bool m_ReadOnly;
        internal IXLWorksheet m_ActiveSheet;

        internal Workbook(Application application, XLWorkbook book, Stream loaded, string fullName, bool readOnly)
        {
            m_Application = application;
            m_Book = book;
            m_Loaded = loaded;
            m_ReadOnly = readOnly;
            FullName = fullName;
            Sheets = new Sheets(this);
            m_ActiveSheet = book.Worksheets.FirstOrDefault(s => s.TabActive) ?? book.Worksheets.OrderBy(s => s.Position).FirstOrDefault();
        }

        internal XLWorkbook Book { get { return m_Book; } }

        /// <summary>The full path it was opened or saved under ("BookN" before the first SaveAs).</summary>
        public string FullName { get; private set; }

        public Sheets Sheets { get; private set; }

        public Sheets Worksheets { get { return Sheets; } }

        public Worksheet ActiveSheet
        {
            get { return m_ActiveSheet == null ? null : new Worksheet(this, m_ActiveSheet); }
        }

        public void Save()
        {
            if (m_ReadOnly)
            {
                throw new IOException("The workbook " + FullName + " is open read only.");
            }
            if (!Path.IsPathRooted(FullName))
            {
                throw new IOException("The workbook " + FullName + " has no file yet; use SaveAs.");
            }
            using (MemoryStream stream = new MemoryStream())
            {
                m_Book.SaveAs(stream);
                File.WriteAllBytes(FullName, stream.ToArray());
            }
        }

        /// <summary>Saves as .xlsx; the legacy .xls format (56) and passwords are not offered.</summary>
        public void SaveAs(string filename, object fileFormat, string password)
        {
            if (!(fileFormat == null || fileFormat is Missing) || Path.GetExtension(filename).ToLower() == ".xls")
            {
                throw new NotSupportedException("The Excel stand-in writes .xlsx files only: " + filename);
            }
            if (!string.IsNullOrEmpty(password))
            {
                throw new NotSupportedException("The Excel stand-in cannot protect a workbook with a password.");
            }
            FullName = Path.GetFullPath(filename);
            m_ReadOnly = false;
            Save();
        }

        public void Close(bool saveChanges)
        {
            if (saveChanges)
            {
                Save();
            }
            m_Application.Closed(this);
            m_Book.Dispose();
            if (m_Loaded != null)
            {
                m_Loaded.Dispose();
            }
        }
    }

    /// <summary>The sheets of a workbook, numbered from 1 or named (case-insensitive).</summary>
    public class Sheets : IEnumerable
    {
        private readonly Workbook m_Workbook;

        internal Sheets(Workbook workbook)
        {
            m_Workbook = workbook;
        }

        public int Count { get { return m_Workbook.Book.Worksheets.Count; } }

        public Worksheet this[int index]
        {
            get
            {
                if (index < 1 || index > Count)
                {
                    throw new COMException("Sheet " + index + " does not exist.");
                }
                return new Worksheet(m_Workbook, m_Workbook.Book.Worksheet(index));
            }
        }

        public Worksheet this[string name]
        {
            get
            {
                IXLWorksheet sheet;
                if (!m_Workbook.Book.Worksheets.TryGetWorksheet(name, out sheet))
                {
                    throw new COMException("Sheet " + name + " does not exist.");
                }
                return new Worksheet(m_Workbook, sheet);
            }
        }

        public IEnumerator GetEnumerator()
        {
            // ClosedXML lists sheets in the order they were added; Excel in their order in the workbook.
            return m_Workbook.Book.Worksheets.OrderBy(s => s.Position).Select(s => new Worksheet(m_Workbook, s)).ToList().GetEnumerator();
        }

        /// <summary>Adds a sheet before the given one, after the given one, or else before the active
        /// sheet; the new sheet becomes the active sheet.</summary>
        public Worksheet Add(object before = null, object after = null)
        {
            int position = 1;
            if (before is Worksheet)
            {
                position = ((Worksheet)before).Sheet.Position;
            }
            else if (after is Worksheet)
            {
                position = ((Worksheet)after).Sheet.Position + 1;
            }
            else if (m_Workbook.m_ActiveSheet != null)
            {
                position = m_Workbook.m_ActiveSheet.Position;
            }
            int number = Count + 1;
            while (m_Workbook.Book.Worksheets.Contains("Sheet" + number))
            {
                number++;
            }
            m_Workbook.m_ActiveSheet = m_Workbook.Book.Worksheets.Add("Sheet" + number, position);
            return m_Workbook.ActiveSheet;
        }
    }

    public class Worksheet
    {
        private readonly Workbook m_Workbook;

        internal Worksheet(Workbook workbook, IXLWorksheet sheet)
        {
            m_Workbook = workbook;
            Sheet = sheet;
            Shapes = new Shapes(sheet);
        }

        internal IXLWorksheet Sheet { get; private set; }

        public string Name
        {
            get { return Sheet.Name; }
            set { Sheet.Name = value; }
        }

        public Shapes Shapes { get; private set; }

        public void Delete()
        {
            bool wasActive = m_Workbook.m_ActiveSheet == Sheet;
            Sheet.Delete();
            if (wasActive)
            {
                m_Workbook.m_ActiveSheet = m_Workbook.Book.Worksheets.OrderBy(s => s.Position).FirstOrDefault();
            }
        }

        public Range Cells(int row, int column)
        {
            return new Range(Sheet, row, column, row, column);
        }

        /// <summary>The block from the first cell of one range to the last cell of the other.</summary>
        public Range Range(Range from, Range to)
        {
            return new Range(Sheet, Math.Min(from.FirstRow, to.FirstRow), Math.Min(from.FirstColumn, to.FirstColumn),
                Math.Max(from.LastRow, to.LastRow), Math.Max(from.LastColumn, to.LastColumn));
        }

        /// <summary>A range by its A1 address, e.g. "A1:C9".</summary>
        public Range Range(string address)
        {
            IXLRangeAddress a = Sheet.Range(address).RangeAddress;
            return new Range(Sheet, a.FirstAddress.RowNumber, a.FirstAddress.ColumnNumber, a.LastAddress.RowNumber, a.LastAddress.ColumnNumber);
        }
    }

    public class Shapes
    {
        private readonly IXLWorksheet m_Sheet;

        internal Shapes(IXLWorksheet sheet)
        {
            m_Sheet = sheet;
        }

        /// <summary>Embeds a picture at the given place and size (points); it is always stored in
        /// the workbook, linkToFile is not followed.</summary>
        public void AddPicture(string filename, bool linkToFile, bool saveWithDocument, double left, double top, double width, double height)
        {
            m_Sheet.AddPicture(filename)
                .MoveTo(Range.PointsToPixels(left), Range.PointsToPixels(top))
                .WithSize(Range.PointsToPixels(width), Range.PointsToPixels(height));
        }
    }
}
