/*
 * End-to-end tests of the data adapters. Each test builds a Flow with a read definition and a
 * write definition through TestSupport, then joins fields with pipes. Most then save and reload
 * the definition, so the stored settings are what runs. Each run's written file, in-memory table
 * or SQLite database is then checked. Two kinds of static state are touched:
 * Config.StoreDefinitionUnencrypted, which is reset in finally blocks, and the in-memory tables,
 * which are cleared before use. Each test works in its own fresh directory from
 * TestSupport.NewDir.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using TelveRio.Core;
using TelveRio.Core.Adapter;
using TelveRio.Core.Heater;
using Xunit;

namespace TelveRio.Tests
{
    public class AdapterTests
    {
        [Fact]
        public void TextFile_delimited_round_trip_keeps_quoted_delimiters_header_and_empty_fields()
        {
            string dir = TestSupport.NewDir();
            Flow flow = new Flow();
            // The second row's name holds the ';' separator inside quotes, and the third row ends
            // in an empty City. The reader must therefore honour TextDelimiter and keep a trailing
            // empty field.
            TextFileAdapter reader = TestSupport.TextReader(flow, Path.Combine(dir, "in.csv"), "Id;Name;City\n1;Anna;Bonn\n2;\"Bob; Jr\";Köln\n3;Carl;\n");
            reader.TextDelimiter = "\"";
            // The header line is taken as field names and is not read as a row, which is why the
            // four output lines checked below are one header plus three rows.
            reader.FirstLineFieldNames = true;
            TestSupport.AddField(reader, "Id", DataType.Integer);
            TestSupport.AddField(reader, "Name");
            TestSupport.AddField(reader, "City");
            TextFileAdapter writer = TestSupport.TextWriter(flow, Path.Combine(dir, "out.csv"));
            // The writer switches the separator to ',' but keeps the quote character, so the
            // output shows the writer's own quoting rather than text copied from the input.
            writer.Delimiter = ",";
            writer.TextDelimiter = "\"";
            writer.FirstLineFieldNames = true;
            TestSupport.AddField(writer, "Id", DataType.Integer);
            TestSupport.AddField(writer, "Name");
            TestSupport.AddField(writer, "City");
            TestSupport.PipeFields(flow);

            // Saving and reloading first makes the run use the settings as stored in the
            // definition file, not the objects built above.
            TestSupport.Run(TestSupport.SaveAndLoad(flow, dir));

            string[] lines = File.ReadAllLines(Path.Combine(dir, "out.csv"));
            Assert.Equal(4, lines.Length);
            // Quotes are stripped from the header before the comparison, so the header line may be
            // quoted or not.
            Assert.Equal("Id,Name,City", lines[0].Replace("\"", ""));
            // Text fields are written quoted; the Integer Id is not.
            Assert.Equal("1,\"Anna\",\"Bonn\"", lines[1]);
            Assert.Equal("2,\"Bob; Jr\",\"Köln\"", lines[2]);
            // The empty City comes out as an empty quoted field rather than being dropped.
            Assert.Equal("3,\"Carl\",\"\"", lines[3]);
        }

        /// <summary>The last line of the file is a footer line (set in the adapter dialog): it fills its parameter and is no row.</summary>
        [Fact]
        public void TextFile_footer_line_fills_its_parameter_and_is_not_read_as_a_row()
        {
            string dir = TestSupport.NewDir();
            Flow flow = new Flow();
            TestSupport.AddField(TestSupport.TextReader(flow, Path.Combine(dir, "in.csv"), "1;Anna\n2;Bob\nTotal 2\n"), "Id");
            TestSupport.AddField(TestSupport.TextWriter(flow, Path.Combine(dir, "out.csv")), "Id");
            TestSupport.PipeFields(flow);
            string file = Path.Combine(dir, "definition.fhd");
            // The static switch makes Save write plain XML that the test can edit. The finally
            // block sets it back so that later saves are encrypted again.
            Config.StoreDefinitionUnencrypted = true;
            try
            {
                Assert.True(flow.Save(file));
            }
            finally
            {
                Config.StoreDefinitionUnencrypted = false;
            }
            string xml = File.ReadAllText(file);
            // The footer entry goes right before the SuppressEmptyHeadersFooters element. If that
            // element were absent, IndexOf would return -1 and Insert would throw.
            int read = xml.IndexOf("<SuppressEmptyHeadersFooters>");
            // One footer line named Total is declared. By the assertions below, the file's last
            // line then fills a parameter of that name instead of becoming a row.
            File.WriteAllText(file, xml.Insert(read, "<Footers><Line>Total</Line></Footers>"));
            Flow loaded = new Flow();
            loaded.Load(file);

            // The edited file is loaded and run without another save, so the hand-edited XML is
            // exactly what runs.
            TestSupport.Run(loaded);

            Assert.Equal(new[] { "1", "2" }, File.ReadAllLines(Path.Combine(dir, "out.csv")));
            // The parameter receives the whole last line, "Total 2", not just the part after the
            // name.
            Assert.Equal("Total 2", loaded.Parameters["Total"].GetString());
        }

        [Fact]
        public void TextFile_fixed_length_reads_cut_columns_and_writes_aligned_columns()
        {
            string dir = TestSupport.NewDir();
            Flow flow = new Flow();
            // Columns are cut purely by width (Id 3, Name 10, Num 4), so the first line splits
            // into "001", a name padded with spaces to 10, and "0012".
            TextFileAdapter reader = TestSupport.TextReader(flow, Path.Combine(dir, "in.txt"), "001Anna      0012\n002Bob       0340\n");
            reader.Delimitation = Delimitation.FixLength;
            // AutoTrimFields removes the name's padding, and reading Num as Integer turns "0012"
            // into 12.
            reader.AutoTrimFields = true;
            TestSupport.AddField(reader, "Id", DataType.Integer, 3);
            TestSupport.AddField(reader, "Name", DataType.String, 10);
            TestSupport.AddField(reader, "Num", DataType.Integer, 4);
            // Only Name and Num are piped to the writer; the reader's Id has no pipe and does not
            // appear in the output.
            TextFileAdapter writer = TestSupport.TextWriter(flow, Path.Combine(dir, "out.txt"));
            writer.Delimitation = Delimitation.FixLength;
            TestSupport.AddField(writer, "Name", DataType.String, 8);
            TextFileAdapterField number = (TextFileAdapterField)TestSupport.AddField(writer, "Num", DataType.Integer, 6);
            // Num is right-aligned in 6 characters, while Name is padded on the right to 8.
            number.TextAlignment = TextAlignment.Right;
            TestSupport.Pipe(flow, reader.Fields[1].ID, writer.Fields[0].ID, PipeType.OutFieldInField);
            TestSupport.Pipe(flow, reader.Fields[2].ID, writer.Fields[1].ID, PipeType.OutFieldInField);

            TestSupport.Run(TestSupport.SaveAndLoad(flow, dir));

            // Worked through: a 4-letter name padded to 8, followed by 12 right-aligned in 6,
            // gives 14 characters with eight spaces in between. The second row gives 340 after a
            // 3-letter name, also 14 characters.
            Assert.Equal(new[] { "Anna        12", "Bob        340" }, File.ReadAllLines(Path.Combine(dir, "out.txt")));
        }

        [Fact]
        public void TextFile_missing_input_file_stops_the_run_with_an_error()
        {
            string dir = TestSupport.NewDir();
            Flow flow = new Flow();
            // Nothing in this test writes missing.csv, so the run meets a file that does not
            // exist.
            TextFileAdapter reader = TestSupport.AddAdapter(flow.DefinitionRead, new TextFileAdapter());
            reader.Filename = Path.Combine(dir, "missing.csv");
            TestSupport.AddField(reader, "Name");
            TextFileAdapter writer = TestSupport.TextWriter(flow, Path.Combine(dir, "out.csv"));
            TestSupport.AddField(writer, "Name");
            TestSupport.PipeFields(flow);

            // Record.Exception captures whatever the run throws, so the test can inspect it
            // instead of failing.
            Exception error = Record.Exception(() => TestSupport.Run(flow));

            Assert.NotNull(error);
            // The error must name the missing file. ToString is used so that text in inner
            // exceptions counts too.
            Assert.Contains("missing.csv", error.ToString());
            // The output file may be absent or empty, but must hold no data from a run that should
            // have stopped.
            Assert.False(File.Exists(Path.Combine(dir, "out.csv")) && File.ReadAllText(Path.Combine(dir, "out.csv")).Length > 0);
        }

        [Fact]
        public void TestData_generates_rows_by_its_field_settings()
        {
            string dir = TestSupport.NewDir();
            Flow flow = new Flow();
            TestDataAdapter reader = TestSupport.AddAdapter(flow.DefinitionRead, new TestDataAdapter());
            // Cycles sets how many rows are generated: 20 here, matching the 20 lines checked
            // below.
            reader.Cycles = 20;
            TestDataAdapterField number = (TestDataAdapterField)TestSupport.AddField(reader, "Num", DataType.Integer);
            number.RandomValueType = RandomValueType.Number;
            number.NumberFrom = 1;
            number.NumberTo = 100;
            // Unique makes the 20 numbers distinct, which is possible because 1 to 100 offers 100
            // values.
            number.Unique = true;
            TestDataAdapterField text = (TestDataAdapterField)TestSupport.AddField(reader, "Text");
            text.RandomValueType = RandomValueType.String;
            // With FixedLength, every text is exactly LengthTo characters long (5 here), drawn
            // only from CharsToUse.
            text.FixedLength = true;
            text.LengthTo = 5;
            text.CharsToUse = "xyz";
            TestDataAdapterField list = (TestDataAdapterField)TestSupport.AddField(reader, "Colour");
            list.RandomValueType = RandomValueType.List;
            list.ListValues.Add("red");
            list.ListValues.Add("green");
            TestDataAdapterField amount = (TestDataAdapterField)TestSupport.AddField(reader, "Amount", DataType.Decimal);
            amount.RandomValueType = RandomValueType.Number;
            // The Decimal range is fractional, so the assertion below checks the generated values
            // stay between 0.5 and 1.5.
            amount.NumberFrom = 0.5;
            amount.NumberTo = 1.5;
            TextFileAdapter writer = TestSupport.TextWriter(flow, Path.Combine(dir, "out.csv"));
            TestSupport.AddField(writer, "Num", DataType.Integer);
            TestSupport.AddField(writer, "Text");
            TestSupport.AddField(writer, "Colour");
            TestSupport.AddField(writer, "Amount", DataType.Decimal);
            TestSupport.PipeFields(flow);

            TestSupport.Run(TestSupport.SaveAndLoad(flow, dir));

            // The writer's default ';' separator splits each line into the four columns in field
            // order.
            string[][] rows = File.ReadAllLines(Path.Combine(dir, "out.csv")).Select(l => l.Split(';')).ToArray();
            Assert.Equal(20, rows.Length);
            Assert.Equal(20, rows.Select(r => r[0]).Distinct().Count());
            Assert.All(rows, r => Assert.InRange(int.Parse(r[0]), 1, 100));
            Assert.All(rows, r => Assert.Matches("^[xyz]{5}$", r[1]));
            Assert.All(rows, r => Assert.Contains(r[2], new[] { "red", "green" }));
            // Amounts are parsed with the invariant culture, so the writer must use a dot as the
            // decimal separator.
            Assert.All(rows, r => Assert.InRange(double.Parse(r[3], System.Globalization.CultureInfo.InvariantCulture), 0.5, 1.5));
        }

        /// <summary>
        /// Step 1 writes rows into an in-memory table, updating by key; step 2 reads it with a filter and a sort order.
        /// </summary>
        [Fact]
        public void InMemory_tables_are_written_by_key_and_read_with_sql()
        {
            string dir = TestSupport.NewDir();
            // The tables outlive a run and are visible to any InMemoryAdapter, as the queries
            // below show, so they are cleared to start from none.
            InMemoryAdapter.ClearTables();
            Flow flow = new Flow();
            // Id 2 appears twice; the later line must replace the earlier one.
            TestSupport.TextReader(flow, Path.Combine(dir, "in.csv"), "1;Anna\n2;Bob\n3;Carl\n2;Bobby\n");
            TestSupport.AddField(flow.DefinitionRead.Adapter, "Id", DataType.Integer);
            TestSupport.AddField(flow.DefinitionRead.Adapter, "Name");
            InMemoryAdapter table = TestSupport.AddAdapter(flow.DefinitionWrite, new InMemoryAdapter());
            // Update with Id as KeyField makes a row with an existing key overwrite that row, so
            // four input rows leave three table rows.
            table.Update = true;
            ((InMemoryAdapterField)TestSupport.AddField(table, "Id", DataType.Integer)).KeyField = true;
            TestSupport.AddField(table, "Name");
            TestSupport.PipeFields(flow);
            // A second step is added and made current so that the TestSupport helpers below fill
            // its definitions instead of the first step's.
            Step second = new Step();
            flow.Steps.Add(second);
            flow.CurrentStep = second;
            InMemoryAdapter query = TestSupport.AddAdapter(flow.DefinitionRead, new InMemoryAdapter());
            // The filter keeps Ids 2 and 3. The descending sort on Name then puts Id 3's name
            // before the replaced Id 2 name, giving "3;Carl" then "2;Bobby".
            query.Where = "Id >= 2";
            TestSupport.AddField(query, "Id", DataType.Integer);
            ((InMemoryAdapterField)TestSupport.AddField(query, "Name")).Sorting = System.Windows.Forms.SortOrder.Descending;
            TestSupport.TextWriter(flow, Path.Combine(dir, "out.csv"));
            TestSupport.AddField(flow.DefinitionWrite.Adapter, "Id", DataType.Integer);
            TestSupport.AddField(flow.DefinitionWrite.Adapter, "Name");
            TestSupport.PipeFields(flow);

            Flow loaded = TestSupport.SaveAndLoad(flow, dir);
            // One call runs both steps; the output shows step two reading what step one wrote.
            TestSupport.Run(loaded, AdapterWork.Massdata);

            Assert.Equal(new[] { "3;Carl", "2;Bobby" }, File.ReadAllLines(Path.Combine(dir, "out.csv")));
            // This separate adapter is used only to run SQL against the shared tables.
            InMemoryAdapter adapter = new InMemoryAdapter(true);
            // The table name is read from step two's loaded read adapter instead of being written
            // out here.
            string tableName = ((InMemoryAdapter)loaded.Steps[1].DefinitionRead.Adapter).TableName;
            // Three rows remain, because the duplicate Id 2 was updated in place rather than
            // added.
            Assert.Equal(3, Convert.ToInt32(adapter.Execute("SELECT COUNT(*) FROM " + tableName, true)));

            // Decimal keys under a decimal comma, an empty string key (no unique key) and an empty fixed-width field.
            InMemoryAdapter.ClearTables();
            // Here the key is Price plus Code. Code is fed by an HNull heater, and the assertions
            // show that rows with equal Price then count as the same key.
            Flow prices = new Flow();
            // Price 1.5 appears twice, so with Update the third row replaces the first.
            TestSupport.TextReader(prices, Path.Combine(dir, "prices.csv"), "1.5;a\n2.5;b\n1.5;c\n");
            TestSupport.AddField(prices.DefinitionRead.Adapter, "Price", DataType.Decimal);
            TestSupport.AddField(prices.DefinitionRead.Adapter, "Name");
            InMemoryAdapter priceTable = TestSupport.AddAdapter(prices.DefinitionWrite, new InMemoryAdapter());
            priceTable.Update = true;
            priceTable.CreateUniqueKey = false;
            ((InMemoryAdapterField)TestSupport.AddField(priceTable, "Price", DataType.Decimal)).KeyField = true;
            TestSupport.AddField(priceTable, "Name");
            ((InMemoryAdapterField)TestSupport.AddField(priceTable, "Code")).KeyField = true;
            // Note is a 5-wide String field that nothing pipes into, so it stays empty.
            TestSupport.AddField(priceTable, "Note", DataType.String, 5);
            TestSupport.PipeFields(prices);
            HNull none = new HNull();
            prices.Heaters.Add(none);
            // OutHeaterInField pipes the heater's output into the Code field.
            TestSupport.Pipe(prices, none.ID, priceTable.Fields["Code"].ID, PipeType.OutHeaterInField);
            Flow loadedPrices = TestSupport.SaveAndLoad(prices, dir, "prices.fhd");
            // The run happens under de-DE, where the decimal separator is a comma, while the input
            // writes prices with a dot. The assertions show both 1.5 rows still land on one key.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                TestSupport.Run(loadedPrices, AdapterWork.Massdata);
            }
            finally
            {
                // The culture is reset in finally, so a failed run does not leave de-DE in place
                // for later tests.
                System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            }
            tableName = ((InMemoryAdapter)loadedPrices.DefinitionWrite.Adapter).TableName;
            // Two rows remain, keyed 1.5 and 2.5.
            Assert.Equal(2, Convert.ToInt32(adapter.Execute("SELECT COUNT(*) FROM " + tableName, true)));
            // The 1.5 row holds the later name "c", so the update replaced the first row instead
            // of keeping it.
            Assert.Equal("c", adapter.Execute("SELECT Name FROM " + tableName + " WHERE Price = 1.5", true));
        }

        [Fact]
        public void Odbc_inserts_updates_by_key_and_reads_back()
        {
            string dir = TestSupport.NewDir();
            string database = Path.Combine(dir, "data.db");
            // The third input name carries an apostrophe, which checks that quotes inside values
            // reach the database intact.
            Flow flow = TestSupport.TextIntoPersonTable(dir, database, "1;Anna\n2;Bob\n3;O'Neil\n");
            ((DatabaseAdapterField)flow.DefinitionWrite.Adapter.Fields["id"]).PrimaryKey = true;
            Flow loaded = TestSupport.SaveAndLoad(flow, dir, "write.fhd");
            TestSupport.Run(loaded);
            Assert.Equal(new[] { "1|Anna", "2|Bob", "3|O'Neil" }, TestSupport.Query(database, "select id, name from person order by id"));

            // The input is rewritten: id 2 gets a new name and id 4 is new.
            File.WriteAllText(Path.Combine(dir, "in.csv"), "2;Bobby\n4;Dora\n");
            loaded = new Flow();
            // Update is set only on this freshly loaded copy; the setting is not saved back to
            // write.fhd.
            loaded.Load(Path.Combine(dir, "write.fhd"));
            ((DatabaseAdapter)loaded.DefinitionWrite.Adapter).Update = true;
            TestSupport.Run(loaded);
            // With Update, id 2 is changed in place and id 4 is inserted, while ids 1 and 3 stay
            // as they were.
            Assert.Equal(new[] { "1|Anna", "2|Bobby", "3|O'Neil", "4|Dora" }, TestSupport.Query(database, "select id, name from person order by id"));

            Flow read = new Flow();
            ODBCAdapter reader = TestSupport.AddAdapter(read.DefinitionRead, new ODBCAdapter());
            // The Database setting is an ODBC connection string that names the SQLite driver and
            // the database file.
            reader.Database = "Driver=SQLite3;Database=" + database;
            reader.SQL = "select id, name from person where id > 1 order by id";
            TestSupport.AddField(reader, "id", DataType.Integer);
            TestSupport.AddField(reader, "name");
            TestSupport.TextWriter(read, Path.Combine(dir, "out.csv"));
            TestSupport.AddField(read.DefinitionWrite.Adapter, "id", DataType.Integer);
            TestSupport.AddField(read.DefinitionWrite.Adapter, "name");
            TestSupport.PipeFields(read);
            TestSupport.Run(TestSupport.SaveAndLoad(read, dir, "read.fhd"));
            // The query's filter and order decide the output: ids above 1, in ascending order.
            Assert.Equal(new[] { "2;Bobby", "3;O'Neil", "4;Dora" }, File.ReadAllLines(Path.Combine(dir, "out.csv")));
        }

        [Fact]
        public void DataTableHelper_runs_a_definition_and_returns_the_rows()
        {
            string dir = TestSupport.NewDir();
            Flow flow = new Flow();
            DataTableAdapter reader = TestSupport.AddAdapter(flow.DefinitionRead, new DataTableAdapter());
            TestSupport.AddField(reader, "A", DataType.Integer);
            TestSupport.AddField(reader, "B");
            DataTableAdapter writer = TestSupport.AddAdapter(flow.DefinitionWrite, new DataTableAdapter());
            TestSupport.AddField(writer, "B");
            TestSupport.AddField(writer, "A", DataType.Integer);
            // The pipes cross over: reader A feeds writer index 1 and reader B feeds writer index
            // 0. The result is therefore checked by column name, not by position.
            TestSupport.Pipe(flow, reader.Fields[0].ID, writer.Fields[1].ID, PipeType.OutFieldInField);
            TestSupport.Pipe(flow, reader.Fields[1].ID, writer.Fields[0].ID, PipeType.OutFieldInField);
            string file = Path.Combine(dir, "table.fhd");
            // The definition is saved without the unencrypted switch, and the helper loads it from
            // this file.
            Assert.True(flow.Save(file));
            DataTable input = new DataTable();
            input.Columns.Add("A", typeof(int));
            input.Columns.Add("B", typeof(string));
            for (int i = 1; i <= 5; i++)
            {
                input.Rows.Add(i, "v" + i);
            }

            DataTableHelper helper = new DataTableHelper(file, true, true);
            int events = 0;
            helper.FitterAfterRow += delegate { events++; };
            // The input table is set before DoWork; after DoWork the same property returns the
            // written rows.
            helper.DataTable = input;
            int rows = helper.DoWork();

            // DoWork returns the number of rows handled: 5 here.
            Assert.Equal(5, rows);
            // The event may be raised more often than once per row, so only a lower bound is
            // checked.
            Assert.True(events >= rows, "FitterAfterRow is raised for the rows");
            DataTable result = helper.DataTable;
            Assert.Equal(5, result.Rows.Count);
            Assert.Equal("v5", result.Rows[4]["B"]);
            // A is compared through Convert.ToInt64 because Integer values are held as long, as
            // the RowValue test in the core tests shows.
            Assert.Equal(5L, Convert.ToInt64(result.Rows[4]["A"]));
        }
    }
}
