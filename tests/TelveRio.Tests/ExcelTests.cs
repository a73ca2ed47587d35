/*
 * Tests the Excel adapter in both directions, checking files with ClosedXML and reading workbooks
 * back into ';'-separated text. A write test copies text rows into a new workbook, checks the
 * cells, then reads them back. Read tests check that the header row is skipped, that a long run of
 * empty rows ends the read, that dynamic columns match headers by name aliases, and that a missing
 * sheet ends the run with an error. The helpers give reader and writer the same three fields in
 * the same order, so PipeFields can line them up by position or name.
 */
using System;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using TelveRio.Core;
using TelveRio.Core.Adapter;
using Xunit;

namespace TelveRio.Tests
{
    public class ExcelTests
    {
        /// <summary>
        /// Names and Types are parallel arrays read with the same index in AddFields, so they must
        /// stay the same length and order: "Amount" is a Double, "Day" a Date.
        /// </summary>
        private static readonly string[] Names = { "Name", "Amount", "Day" };
        private static readonly DataType[] Types = { DataType.String, DataType.Double, DataType.Date };

        /// <summary>
        /// Sets FirstLineFieldNames on every Excel adapter used here. On write this puts the header
        /// row in row 1, as the assert on cell (1,1) shows. On read, row 1 is taken as the header
        /// rather than data.
        /// </summary>
        private static ExcelAdapter Excel(Definition definition, string file, string sheet)
        {
            ExcelAdapter adapter = TestSupport.AddAdapter(definition, new ExcelAdapter());
            adapter.Workbook = file;
            adapter.Worksheet = sheet;
            adapter.FirstLineFieldNames = true;
            return adapter;
        }

        private static void AddFields(BaseAdapter adapter)
        {
            for (int i = 0; i < Names.Length; i++)
            {
                TestSupport.AddField(adapter, Names[i], Types[i]);
            }
        }

        /// <summary>Reads the sheet through a definition into a text file and returns its lines.</summary>
        private static string[] ReadBack(string dir, string file, string sheet)
        {
            Flow flow = new Flow();
            // The Excel adapter is the read side and a text file the write side, so the sheet's
            // cells come out as text formatted by the text writer.
            AddFields(Excel(flow.DefinitionRead, file, sheet));
            TextFileAdapter writer = TestSupport.TextWriter(flow, Path.Combine(dir, "back.csv"));
            AddFields(writer);
            TestSupport.PipeFields(flow);
            // Deletes any older back.csv first, so the returned lines come only from this run of
            // the flow.
            File.Delete(Path.Combine(dir, "back.csv"));
            TestSupport.Run(TestSupport.SaveAndLoad(flow, dir, "read.fhd"));
            return File.ReadAllLines(Path.Combine(dir, "back.csv"));
        }

        [Fact]
        public void Rows_written_to_a_new_workbook_read_back_with_their_types()
        {
            string dir = TestSupport.NewDir();
            string workbook = Path.Combine(dir, "book.xlsx");
            Flow flow = new Flow();
            // The input uses month-first dates: 03/04/2021 must become 4 March 2021, as the cell
            // assert below checks.
            TextFileAdapter reader = TestSupport.TextReader(flow, Path.Combine(dir, "in.csv"), "Alice;12.5;03/04/2021\nBob;-3.25;12/31/1999\n");
            AddFields(reader);
            ExcelAdapter writer = Excel(flow.DefinitionWrite, workbook, "Data");
            writer.Override = true;
            AddFields(writer);
            TestSupport.PipeFields(flow);
            TestSupport.Run(TestSupport.SaveAndLoad(flow, dir, "write.fhd"));

            using (XLWorkbook book = new XLWorkbook(workbook))
            {
                IXLWorksheet sheet = book.Worksheet("Data");
                Assert.Equal("Name", sheet.Cell(1, 1).GetString());
                Assert.Equal("Alice", sheet.Cell(2, 1).GetString());
                Assert.Equal(12.5, sheet.Cell(2, 2).GetDouble());
                // The date is stored as a real DateTime cell rather than text, which is what lets
                // the read-back parse it as a Date again.
                Assert.Equal(XLDataType.DateTime, sheet.Cell(2, 3).DataType);
                Assert.Equal(new DateTime(2021, 3, 4), sheet.Cell(2, 3).GetDateTime());
            }
            // 12.5 comes back as "12.50", the form the text writer gives the Double. -3.25 keeps
            // its two decimals unchanged.
            Assert.Equal(new[] { "Alice;12.50;03/04/2021", "Bob;-3.25;12/31/1999" }, ReadBack(dir, workbook, "Data"));
        }

        [Fact]
        public void Reading_skips_the_header_row_and_stops_after_empty_rows()
        {
            string dir = TestSupport.NewDir();
            string workbook = Path.Combine(dir, "book.xlsx");
            using (XLWorkbook book = new XLWorkbook())
            {
                IXLWorksheet sheet = book.AddWorksheet("Data");
                sheet.Cell(1, 1).Value = "Name";
                sheet.Cell(2, 1).Value = "first";
                // Row 3 is left empty as a single gap, and rows 5 to 8 form a run of empty rows
                // before row 9.
                sheet.Cell(4, 1).Value = "after one gap";
                sheet.Cell(9, 1).Value = "after many gaps";
                book.SaveAs(workbook);
            }

            string[] names = ReadBack(dir, workbook, "Data").Select(l => l.Split(';')[0]).ToArray();

            // The read goes on past the single empty row but ends in the longer gap, so row 9 is
            // never returned.
            Assert.Equal(new[] { "first", "after one gap" }, names);

            // With dynamic columns a field finds its column by name or by an alias of its list, a wildcard one too.
            using (XLWorkbook book = new XLWorkbook(workbook))
            {
                // Adds a second sheet to the same file. Its headers are in swapped order, and
                // neither is literally "Amount".
                IXLWorksheet sheet = book.AddWorksheet("Moved");
                sheet.Cell(1, 1).Value = "Total amount";
                sheet.Cell(1, 2).Value = "Name";
                sheet.Cell(2, 1).Value = 7;
                sheet.Cell(2, 2).Value = "Anna";
                book.Save();
            }
            Flow flow = new Flow();
            ExcelAdapter reader = Excel(flow.DefinitionRead, workbook, "Moved");
            reader.AllowDynamicColumns = true;
            TestSupport.AddField(reader, "Name");
            ((ExcelAdapterField)TestSupport.AddField(reader, "Amount", DataType.Integer)).NameAlias = "Sum; total*";
            TextFileAdapter writer = TestSupport.TextWriter(flow, Path.Combine(dir, "moved.csv"));
            TestSupport.AddField(writer, "Name");
            TestSupport.AddField(writer, "Amount", DataType.Integer);
            TestSupport.PipeFields(flow);
            TestSupport.Run(TestSupport.SaveAndLoad(flow, dir, "moved.fhd"));

            Assert.Equal(new[] { "Anna;7" }, File.ReadAllLines(Path.Combine(dir, "moved.csv")));
        }

        [Fact]
        public void A_missing_worksheet_stops_the_read_with_the_adapters_error()
        {
            string dir = TestSupport.NewDir();
            string workbook = Path.Combine(dir, "book.xlsx");
            using (XLWorkbook book = new XLWorkbook())
            {
                book.AddWorksheet("Data").Cell(1, 1).Value = "Name";
                book.SaveAs(workbook);
            }
            Flow flow = new Flow();
            AddFields(Excel(flow.DefinitionRead, workbook, "Nope"));
            AddFields(TestSupport.TextWriter(flow, Path.Combine(dir, "back.csv")));
            TestSupport.PipeFields(flow);

            // Run directly, without saving and loading. Record.Exception catches the failure so
            // the test can check it.
            Exception error = Record.Exception(() => TestSupport.Run(flow));

            Assert.NotNull(error);
            // The error message names the sheet that could not be found.
            Assert.Contains("Nope", error.Message);
        }
    }
}
