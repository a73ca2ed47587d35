// Stand-in for the Excel application, which is not available here; COM activation of
// "Excel.Application" is missing under Mono, so the ExcelAdapter creates this class instead (it
// looks for the [ProgId] in the dlls beside the program). It offers only the members the adapter
// calls through dynamic, and keeps each workbook in a real .xlsx file through ClosedXML.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using ClosedXML.Excel;

namespace Excel.StandIn
{
    [ProgId("Excel.Application")]
    public class Application
    {
        private readonly List<Workbook> m_Workbooks = new List<Workbook>();

        public Application()
        {
            Workbooks = new Workbooks(this, m_Workbooks);
            AutoRecover = new AutoRecover();
            WorksheetFunction = new WorksheetFunction();
        }

        public string Version { get { return "16.0"; } }

        public bool DisplayAlerts { get; set; }

        public AutoRecover AutoRecover { get; private set; }

        public Workbooks Workbooks { get; private set; }

        public WorksheetFunction WorksheetFunction { get; private set; }

        /// <summary>The workbook last added or opened that is still open.</summary>
        public Workbook ActiveWorkbook { get; internal set; }

        /// <summary>Closes every workbook without saving.</summary>
        public void Quit()
        {
            while (m_Workbooks.Count > 0)
            {
                m_Workbooks[m_Workbooks.Count - 1].Close(false);
            }
        }

        internal void Closed(Workbook workbook)
        {
            m_Workbooks.Remove(workbook);
            if (ActiveWorkbook == workbook)
            {
                ActiveWorkbook = m_Workbooks.Count > 0 ? m_Workbooks[m_Workbooks.Count - 1] : null;
            }
        }
    }

    public class AutoRecover
    {
        public bool Enabled { get; set; } = true;
    }

    /// <summary>The open workbooks, numbered from 1.</summary>
    public class Workbooks : IEnumerable
    {
        private readonly Application m_Application;
        private readonly List<Workbook> m_List;
        private int m_NewCount;

        internal Workbooks(Application application, List<Workbook> list)
        {
            m_Application = application;
            m_List = list;
        }

        public int Count { get { return m_List.Count; } }

        public Workbook this[int index] { get { return m_List[index - 1]; } }

        public IEnumerator GetEnumerator()
        {
            return m_List.ToArray().GetEnumerator();
        }

        /// <summary>A new workbook with one sheet; it has no file until SaveAs.</summary>
        public Workbook Add()
        {
            XLWorkbook book = new XLWorkbook();
            book.Worksheets.Add("Sheet1");
            m_NewCount++;
            return Activate(new Workbook(m_Application, book, null, "Book" + m_NewCount, false));
        }

        /// <summary>Opens an .xlsx file; a workbook already open under that path is returned as it is.
        /// The file is read whole and not held open.</summary>
        public Workbook Open(string filename, object updateLinks, bool readOnly, object format, string password)
        {
            string fullName = Path.GetFullPath(filename);
            foreach (Workbook open in m_List)
            {
                if (string.Equals(open.FullName, fullName, StringComparison.OrdinalIgnoreCase))
                {
                    return Activate(open);
                }
            }
            // ClosedXML reads the loaded package again on saving, so the stream stays with the workbook.
            MemoryStream stream = new MemoryStream(File.ReadAllBytes(fullName));
            return Activate(new Workbook(m_Application, new XLWorkbook(stream), stream, fullName, readOnly));
        }

        private Workbook Activate(Workbook workbook)
        {
            if (!m_List.Contains(workbook))
            {
                m_List.Add(workbook);
            }
            m_Application.ActiveWorkbook = workbook;
            return workbook;
        }
    }

    public class WorksheetFunction
    {
        /// <summary>Exact VLOOKUP (rangeLookup false): the value in the given column of the first row
        /// whose first cell equals the value; throws when no row matches.</summary>
        public object VLookup(object value, Range range, int column, bool rangeLookup)
        {
            if (rangeLookup)
            {
                throw new NotSupportedException("The Excel stand-in looks up exact matches only.");
            }
            if (column < 1 || column > range.ColumnCount)
            {
                throw new ArgumentOutOfRangeException("column");
            }
            for (int row = range.FirstRow; row <= range.LastRow; row++)
            {
                if (Range.Matches(range.Sheet.Cell(row, range.FirstColumn), value))
                {
                    return Range.GetValue2(range.Sheet.Cell(row, range.FirstColumn + column - 1));
                }
            }
            throw new COMException("Unable to get the VLookup property of the WorksheetFunction class: " + value + " not found.");
        }
    }
}
