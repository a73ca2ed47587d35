/*
 * Tests each heater's output by building a small flow with HeaterFlow. Input fields come from
 * ';'-separated text rows, and f.In returns an input field's ID. f.Heater adds a heater fed by the
 * given IDs, and f.Out adds an output column fed by a field or heater ID. Output columns appear in
 * the order of the f.Out calls, and the asserts index rows by that order. Heaters not sent to an
 * output, such as file writes, filters, stops and messages, still act on the run. RunLogged also
 * returns the messages raised during the run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TelveRio.Core;
using TelveRio.Core.Adapter;
using TelveRio.Core.Heater;
using Xunit;

namespace TelveRio.Tests
{
    /// <summary>
    /// Each heater's rule, run through a saved and loaded definition by Fitter. Where a heater's code checks for an
    /// empty input, the second input row holds an empty field (as a text file gives it), or the heater is fed a null.
    /// </summary>
    public class HeaterTests
    {
        /// <summary>
        /// Collects one column's values across all rows, so a per-row expectation can be written as
        /// one array.
        /// </summary>
        private static string[] Column(string[][] rows, int index)
        {
            return HeaterFlow.Column(rows, index);
        }

        /// <summary>Saves, loads and runs the definition; returns the messages of the run.</summary>
        private static List<FHMessageEventArgs> RunLogged(HeaterFlow f, out string[][] rows)
        {
            List<FHMessageEventArgs> messages = TestSupport.Run(TestSupport.SaveAndLoad(f.Flow, Path.GetDirectoryName(f.Writer.Filename)));
            // The output is split on ';', so a value containing ';' would shift every later
            // column.
            rows = File.ReadAllLines(f.Writer.Filename).Select(l => l.Split(';')).ToArray();
            return messages;
        }

        [Fact]
        public void String_heaters_change_the_text_by_their_settings()
        {
            // The Text field has two leading spaces and one trailing space, which matters for the
            // Length and Trim results.
            HeaterFlow f = new HeaterFlow(new[] { "Text", "Word", "Csv", "Amount" }, "  Anna Smith ;Mississippi;red,green,blue;1234.5");
            Guid text = f.In("Text"), word = f.In("Word"), csv = f.In("Csv");

            HTrim trim = f.Heater(new HTrim(), text);
            f.Out("Trim", trim.ID);
            // Upper is fed by Trim's output rather than the raw field, giving "ANNA SMITH" without
            // the spaces.
            f.Out("Upper", f.Heater(new HToUpper(), trim.ID).ID);
            f.Out("Lower", f.Heater(new HToLower(), word).ID);
            HAppend append = f.Heater(new HAppend(), word, csv);
            append.Delimiter = "-";
            append.AddStringStart = "<";
            append.AddStringEnd = ">";
            f.Out("Append", append.ID);
            // StartIndex counts from 1: position 2 of "Mississippi" is the first 'i', and four
            // characters from there give "issi".
            HSubString sub = f.Heater(new HSubString(), word);
            sub.StartIndex = "2";
            sub.Length = "4";
            f.Out("Sub", sub.ID);
            // In Advanced mode the text between the first ',' and the next ',' is taken, which is
            // "green" in "red,green,blue".
            HSubString between = f.Heater(new HSubString(), csv);
            between.Advanced = true;
            between.SearchStart = ",";
            between.SearchEnd = ",";
            f.Out("Between", between.ID);
            HReplace replace = f.Heater(new HReplace(), word);
            replace.Find = "ss";
            replace.Replace = "S";
            f.Out("Replace", replace.ID);
            // With CompleteReplace the whole value becomes the replacement "S" because "ss" occurs
            // in "Mississippi".
            HReplace complete = f.Heater(new HReplace(), word);
            complete.Find = "ss";
            complete.Replace = "S";
            complete.CompleteReplace = true;
            complete.RepeatReplace = true;
            complete.DefaultIfNoMatch = "none";
            f.Out("Complete", complete.ID);
            // Each line of the list is a find=replace pair. Because processing does not stop at
            // the first match, both pairs apply: "rot,grün,blue".
            HReplace list = f.Heater(new HReplace(), csv);
            list.ReplaceList = "red=rot\ngreen=grün";
            list.Delimiter = "=";
            list.CancelListProcessingAfterFirstMatch = false;
            f.Out("List", list.ID);
            // Length counts the untrimmed text: 2 spaces + 10 characters + 1 space = 13.
            f.Out("Length", f.Heater(new HLength(), text).ID);
            // 1234.5 is formatted as "1234.50" (7 characters), then filled on the left with '*' up
            // to 10 characters: "***1234.50".
            HFormat format = f.Heater(new HFormat(), f.In("Amount"));
            format.DataType = DataType.Decimal;
            format.DataTypeFormat.FormatStringDecimal = "0.00";
            format.Length = 10;
            format.TextFill = "*";
            format.TextAlignment = TextAlignment.Right;
            f.Out("Format", format.ID);
            f.Out("Reverse", f.Heater(new HReverse(), word).ID);
            // Index counts from 1, so 2 selects "green" from "red,green,blue".
            HSplit split = f.Heater(new HSplit(), csv);
            split.Delimiter = ",";
            split.Index = 2;
            f.Out("Split", split.ID);
            // Ignoring case, the first match of s\w+ in the text is "Smith".
            HRegEx regex = f.Heater(new HRegEx(), text);
            regex.Pattern = @"s\w+";
            regex.IgnoreCase = true;
            f.Out("RegEx", regex.ID);
            HOccur occur = f.Heater(new HOccur(), word);
            occur.SearchText = "ss";
            f.Out("Occur", occur.ID);
            // The result is 1-based: "sip" begins at 0-based index 6 of "Mississippi", and the
            // expected value is "7". Without a search text, the next IndexOf gives 0.
            HIndexOf index = f.Heater(new HIndexOf(), word);
            index.SearchText = "sip";
            f.Out("IndexOf", index.ID);
            f.Out("IndexOfEmpty", f.Heater(new HIndexOf(), word).ID);
            // A replacement that holds its find text would match on every pass: repeating stops after one.
            HReplace growing = f.Heater(new HReplace(), word);
            // Each 'p' becomes "pp" in a single pass: "Mississippi" turns into "Mississippppi".
            growing.Find = "P";
            growing.Replace = "pp";
            growing.IgnoreCase = true;
            growing.RepeatReplace = true;
            f.Out("Growing", growing.ID);
            HReplace growingList = f.Heater(new HReplace(), csv);
            // The pairs run in order: e→ee turns "red" into "reed" first, so the later pair
            // red=rot finds nothing. The result is "reed,greeeen,bluee".
            growingList.ReplaceList = "e=ee\nred=rot";
            growingList.Delimiter = "=";
            growingList.CancelListProcessingAfterFirstMatch = false;
            growingList.RepeatReplace = true;
            f.Out("GrowingList", growingList.ID);

            string[][] rows = f.Run();

            Assert.Equal(new[] { "Anna Smith", "ANNA SMITH", "mississippi", "<Mississippi-red,green,blue>", "issi", "green",
                "MiSiSippi", "S", "rot,grün,blue", "13", "***1234.50", "ippississiM", "green", "Smith", "2", "7", "0", "Mississippppi", "reed,greeeen,bluee" }, rows.Single());
        }

        /// <summary>
        /// A null (as the Null heater or a database gives it) passes through the heaters that check for one without a
        /// value: the run goes on, the counting heaters give 0, Append adds nothing for it (not even a delimiter).
        /// </summary>
        [Fact]
        public void Heaters_fed_a_null_give_no_value()
        {
            HeaterFlow f = new HeaterFlow(new[] { "Text" }, "abc");
            // One HNull heater feeds all the heaters below, so each of them receives a null.
            Guid none = f.Heater(new HNull()).ID;
            BaseHeater[] heaters =
            {
                new HTrim(), new HToUpper(), new HToLower(), new HSubString(), new HReplace(), new HFormat(), new HReverse(),
                new HSplit(), new HRegEx(), new HLength(), new HOccur(), new HIndexOf(), new HBase64(), new HClone(), new HYear()
            };
            foreach (BaseHeater heater in heaters)
            {
                f.Out(heater.DisplayName, f.Heater(heater, none).ID);
            }
            HAppend append = f.Heater(new HAppend(), none, f.In("Text"));
            append.Delimiter = "-";
            f.Out("Append", append.ID);

            string[][] rows = f.Run();

            // Fifteen results and then Append's result. The 0s come from Length, Occur and
            // IndexOf. Append gives just "abc", with no delimiter for the null.
            Assert.Equal(new[] { "", "", "", "", "", "", "", "", "", "0", "0", "0", "", "", "", "abc" }, rows.Single());
        }

        [Fact]
        public void Number_heaters_compute_by_their_settings()
        {
            // The second row has an empty A, B = 5 and C = 0. This exercises empty inputs being
            // skipped and division by zero.
            HeaterFlow f = new HeaterFlow(new[] { "A", "B", "C" }, "6.5;2;-2", ";5;0");
            // With the "0.###" format, 26 prints as "26" and 6.5 as "6.5", without trailing zeros.
            f.Writer.DataTypeFormat.FormatStringDecimal = "0.###";
            Guid a = f.In("A"), b = f.In("B"), c = f.In("C");

            HAddition sum = f.Heater(new HAddition(), a, b, c);
            sum.Operand = "100";
            f.Out("Sum", sum.ID, DataType.Decimal);
            // Overall keeps a running total across rows: 2, then 2 + 5 = 7.
            HAddition total = f.Heater(new HAddition(), b);
            total.Overall = true;
            f.Out("Total", total.ID, DataType.Decimal);
            f.Out("Sub", f.Heater(new HSubtraction(), a, b).ID, DataType.Decimal);
            // The operand multiplies in too. Row 2 skips the empty A: 5 * 2 = 10.
            HMultiplication product = f.Heater(new HMultiplication(), a, b);
            product.Operand = "2";
            f.Out("Mul", product.ID, DataType.Decimal);
            f.Out("Div", f.Heater(new HDivision(), b, c).ID);
            // Numbers rows from the start value by the step: 10, then 15.
            HAutoID id = f.Heater(new HAutoID());
            id.StartValue = "10";
            id.Step = "5";
            f.Out("ID", id.ID);
            HRound round = f.Heater(new HRound(), a);
            round.Decimals = 0;
            // Commercial rounding takes 6.5 to 7, whereas rounding half to even would give 6.
            round.Commercial = true;
            f.Out("Round", round.ID, DataType.Decimal);
            // Empty inputs are skipped here too: row 2 gives Min 0 and Max 5 from B = 5 and C = 0.
            f.Out("Min", f.Heater(new HMin(), a, b, c).ID, DataType.Decimal);
            f.Out("Max", f.Heater(new HMax(), a, b, c).ID, DataType.Decimal);
            HModulo modulo = f.Heater(new HModulo(), a);
            modulo.Modulo = "4";
            modulo.WithDecimals = true;
            f.Out("Mod", modulo.ID, DataType.Decimal);
            // Without a modulo text the divisor is 0: a warning and no value, the run goes on.
            f.Out("ModNone", f.Heater(new HModulo(), b).ID, DataType.Decimal);

            string[][] rows = f.Run();

            // 100 + 6.5 + 2 - 2; running total of B; 6.5 - 2; 6.5 * 2 * 2; 2 / -2; 6.5 rounded away from zero; 6.5 mod 4.
            Assert.Equal(new[] { "106.5", "2", "4.5", "26", "-1", "10", "7", "-2", "6.5", "2.5", "" }, rows[0]);
            // An empty A is left out (B alone is the first value to subtract from), 5 / 0 gives #DIV/0!, Round and Modulo give nothing.
            Assert.Equal(new[] { "105", "7", "5", "10", "#DIV/0!", "15", "", "0", "5", "", "" }, rows[1]);
        }

        [Fact]
        public void DateTime_heaters_take_parts_add_and_compare()
        {
            // The second row has both dates empty, so every date heater except Now gives no value
            // there.
            HeaterFlow f = new HeaterFlow(new[] { "From", "To" }, "2021-03-05 14:07:09;2021-03-15 08:00:00", ";");
            f.Writer.DataTypeFormat.FormatStringDateTime = "yyyy-MM-dd HH:mm:ss";
            Guid from = f.In("From");
            f.Out("Now", f.Heater(new HNow()).ID, DataType.DateTime);
            f.Out("Year", f.Heater(new HYear(), from).ID);
            f.Out("Month", f.Heater(new HMonth(), from).ID);
            f.Out("Day", f.Heater(new HDay(), from).ID);
            f.Out("Hour", f.Heater(new HHour(), from).ID);
            f.Out("Minute", f.Heater(new HMinute(), from).ID);
            f.Out("Second", f.Heater(new HSecond(), from).ID);
            HAdd add = f.Heater(new HAdd(), from);
            add.Interval = BaseDateTimeHeaters.DateTimeInterval.Hour;
            add.Value = "36";
            f.Out("Add", add.ID, DataType.DateTime);
            HDiff diff = f.Heater(new HDiff(), from, f.In("To"));
            diff.Interval = BaseDateTimeHeaters.DateTimeInterval.Hour;
            f.Out("Diff", diff.ID);

            // The bounds are widened by one second on each side because the output format drops
            // fractions of a second.
            DateTime before = DateTime.Now.AddSeconds(-1);
            string[][] rows = f.Run();
            DateTime after = DateTime.Now.AddSeconds(1);

            Assert.All(Column(rows, 0), now => Assert.InRange(DateTime.ParseExact(now, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), before, after));
            // The year is written with the integer format's group separator.
            Assert.Equal(2021, int.Parse(rows[0][1], NumberStyles.AllowThousands, CultureInfo.InvariantCulture));
            // 14:07:09 + 36 h; 9 days 17:52:51 between the two dates are 233 whole hours.
            Assert.Equal(new[] { "3", "5", "14", "7", "9", "2021-03-07 02:07:09", "233" }, rows[0].Skip(2));
            // Skip(1) leaves out Now, which has a value even on the empty row.
            Assert.Equal(new[] { "", "", "", "", "", "", "", "" }, rows[1].Skip(1));
        }

        [Fact]
        public void Common_heaters_produce_values_files_hashes_and_commands()
        {
            string dir = TestSupport.NewDir();
            string source = Path.Combine(dir, "source.txt"), target = Path.Combine(dir, "target.txt"), copy = Path.Combine(dir, "copy.bin");
            File.WriteAllText(source, "hello file");
            File.WriteAllText(copy, "old ");
            // Row 2 has an empty File, Last, HashB and B64, and code 0, to show each heater's
            // handling of empty input.
            HeaterFlow f = new HeaterFlow(new[] { "Text", "File", "Target", "Dir", "Name", "Code", "Last", "HashA", "HashB", "B64" },
                "abc;" + source + ";" + target + ";base;/sub/file.tar.gz;3;first;a;bc;aGVsbG8=",
                "de;;" + target + ";base;x.txt;0;;abc;;");
            // The parameter's default 7 replaces $P$ in the XValue text, giving "v7" on every row.
            Parameter p = new Parameter("P");
            p.DefaultValue = "7";
            f.Flow.Parameters.Add(p);
            Guid text = f.In("Text");

            f.Out("Clone", f.Heater(new HClone(), text).ID);
            HXValue x = f.Heater(new HXValue());
            x.XValue = "v$P$";
            f.Out("XValue", x.ID);
            HGuid perRow = f.Heater(new HGuid());
            // Format "N" without lower case gives 32 upper-case hex digits, with a new GUID on
            // each row.
            perRow.OutputFormat = "N";
            perRow.LowerCase = false;
            f.Out("Guid", perRow.ID);
            HGuid perRun = f.Heater(new HGuid());
            perRun.OutputFormat = "B";
            // Format "B" is braced. One GUID is kept for the whole run, so both rows match.
            perRun.NewGuidPerEachRow = false;
            f.Out("GuidRun", perRun.ID);
            f.Out("Null", f.Heater(new HNull()).ID);
            HTestData testData = f.Heater(new HTestData());
            testData.TestDataField.RandomValueType = RandomValueType.List;
            testData.TestDataField.ListValues.Add("red");
            testData.TestDataField.ListValues.Add("green");
            f.Out("TestData", testData.ID);
            HFile read = f.Heater(new HFile(), f.In("File"));
            read.Direction = "Read";
            read.Binary = false;
            // The file is read as UTF-8 text (code page 65001). The empty path in row 2 gives an
            // empty value.
            read.CodePage = 65001;
            read.ReturnType = "String";
            f.Out("Read", read.ID);
            // Writes each row's Text into target.txt with append and newline set. The two rows
            // leave "abc\nde" in the file.
            HFile write = f.Heater(new HFile(), f.In("Target"), text);
            write.Direction = "Write";
            write.Binary = false;
            write.CodePage = 65001;
            write.Append = true;
            write.AddNewline = true;
            // The bytes read from source.txt feed the binary write below, which appends them after
            // the "old " already in copy.bin. Row 2 has no file, so nothing more is appended.
            HFile readBytes = f.Heater(new HFile(), f.In("File"));
            readBytes.Direction = "Read";
            readBytes.Binary = true;
            HXValue copyPath = f.Heater(new HXValue());
            copyPath.XValue = copy;
            HFile appendBytes = f.Heater(new HFile(), copyPath.ID, readBytes.ID);
            appendBytes.Direction = "Write";
            appendBytes.Binary = true;
            appendBytes.Append = true;
            // Takes the directory part of Dir joined with Name: "base" with "/sub/file.tar.gz"
            // gives base/sub, and "x.txt" gives just "base".
            HPath path = f.Heater(new HPath(), f.In("Dir"), f.In("Name"));
            path.Retrieve = HPath.PathType.DirectoryName;
            f.Out("Path", path.ID);
            // The two inputs are hashed together: "a"+"bc" and "abc"+"" both hash the bytes of
            // "abc". The result is upper-case hex without dashes.
            HHash hash = f.Heater(new HHash(), f.In("HashA"), f.In("HashB"));
            hash.UseHashFunction = HHash.HashFunction.SHA1;
            hash.Codepage = 65001;
            f.Out("Hash", hash.ID);
            HBase64 encode = f.Heater(new HBase64(), text);
            encode.Codepage = 65001;
            f.Out("Encode", encode.ID);
            HBase64 decode = f.Heater(new HBase64(), f.In("B64"));
            decode.Decode = true;
            decode.Codepage = 65001;
            f.Out("Decode", decode.ID);
            HCmd cmd = f.Heater(new HCmd(), f.In("Code"));
            // Needs /bin/sh. The output column gets the process exit code, which follows the Code
            // input: 3, then 0.
            cmd.Execute = "/bin/sh";
            cmd.Parameter = "-c \"exit $1\"";
            cmd.UseShellExecute = false;
            f.Out("Cmd", cmd.ID);
            // Row 2's empty Last gives no new value, so the last known "first" is repeated.
            f.Out("LastKnown", f.Heater(new HLastKnown(), f.In("Last")).ID);

            string[][] rows = f.Run();

            Assert.Equal(new[] { "abc", "de" }, Column(rows, 0));
            Assert.Equal(new[] { "v7", "v7" }, Column(rows, 1));
            Assert.All(Column(rows, 2), g => Assert.Matches("^[0-9A-F]{32}$", g));
            Assert.NotEqual(rows[0][2], rows[1][2]);
            Assert.Matches("^\\{[0-9a-f-]{36}\\}$", rows[0][3]);
            Assert.Equal(rows[0][3], rows[1][3]);
            Assert.Equal(new[] { "", "" }, Column(rows, 4));
            Assert.All(Column(rows, 5), v => Assert.Contains(v, new[] { "red", "green" }));
            Assert.Equal(new[] { "hello file", "" }, Column(rows, 6));
            Assert.Equal("abc\nde", File.ReadAllText(target));
            Assert.Equal("old hello file", File.ReadAllText(copy));
            Assert.Equal(new[] { Path.Combine("base", "sub"), "base" }, Column(rows, 7));
            string sha1 = BitConverter.ToString(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes("abc"))).Replace("-", "");
            Assert.Equal(new[] { sha1, sha1 }, Column(rows, 8));
            Assert.Equal(new[] { "YWJj", "ZGU=" }, Column(rows, 9));
            Assert.Equal("hello", rows[0][10]);
            Assert.Equal(new[] { "3", "0" }, Column(rows, 11));
            Assert.Equal(new[] { "first", "first" }, Column(rows, 12));
        }

        [Fact]
        public void Control_heaters_decide_read_the_system_and_report()
        {
            // Sets a process-wide environment variable that the HSystem heater reads back below.
            Environment.SetEnvironmentVariable("TELVERIO_HEATER_TEST", "from environment");
            HeaterFlow f = new HeaterFlow(new[] { "Name", "Num", "Then", "Else" }, "Anna;9;yes;no", ";12;yes;no");
            Guid name = f.In("Name"), num = f.In("Num"), then = f.In("Then"), otherwise = f.In("Else");

            HIfThenElse startsWith = f.Heater(new HIfThenElse(), name, then, otherwise);
            // "=*" tests "starts with". Ignoring case, "Anna" starts with "an". The empty name in
            // row 2 goes to the else input.
            startsWith.Conditions.Add("=*;an");
            startsWith.IgnoreCase = true;
            f.Out("StartsWith", startsWith.ID);
            // As numbers 9 > 10 is false; as text "9" > "10" would be true.
            HIfThenElse greater = f.Heater(new HIfThenElse(), num, then, otherwise);
            greater.Conditions.Add(">;10");
            greater.ChangeDataType = true;
            greater.DataType = DataType.Integer;
            f.Out("Greater", greater.ID);
            HIfThenElse empty = f.Heater(new HIfThenElse(), name, then, otherwise);
            // The [-EMPTY-] marker matches an empty value, so only row 2 gives "yes".
            empty.Conditions.Add("=;[-EMPTY-]");
            f.Out("Empty", empty.ID);
            HSystem environment = f.Heater(new HSystem());
            environment.RetrieveType = HSystem.RetrieveTypes.EnvironmentVariable;
            environment.EnvironmentVariable = "TELVERIO_HEATER_TEST";
            f.Out("Environment", environment.ID);
            // Gives the name of the input field, "Num", rather than its value.
            HSystem field = f.Heater(new HSystem(), num);
            field.RetrieveType = HSystem.RetrieveTypes.Fieldname;
            f.Out("Fieldname", field.ID);
            // AND: "Anna" starts with "an", but is not empty.
            HIfThenElse both = f.Heater(new HIfThenElse(), name, then, otherwise);
            both.Conditions.Add("=*;an");
            both.Conditions.Add("=;[-EMPTY-]");
            both.IgnoreCase = true;
            f.Out("Both", both.ID);
            // Has no then/else inputs; its result only feeds the message heater. The single
            // warning comes from row 2 (12 > 10), and none from row 1 (9).
            HIfThenElse big = f.Heater(new HIfThenElse(), num);
            big.Conditions.Add(">;10");
            big.ChangeDataType = true;
            big.DataType = DataType.Integer;
            HMessage message = f.Heater(new HMessage(), big.ID);
            message.MessageType = FHMessageType.Warning;
            message.Message = "big number";

            string[][] rows;
            List<FHMessageEventArgs> messages = RunLogged(f, out rows);

            Assert.Equal(new[] { "yes", "no", "no", "from environment", "Num", "no" }, rows[0]);
            Assert.Equal(new[] { "no", "yes", "yes", "from environment", "Num", "no" }, rows[1]);
            Assert.Single(messages, m => m.MessageType == FHMessageType.Warning && m.Message == "big number");
        }

        [Fact]
        public void Filter_drops_rows_by_condition_and_duplicates()
        {
            HeaterFlow f = new HeaterFlow(new[] { "Name" }, "a", "b", "A", "c", "b", "d");
            Guid name = f.In("Name");
            // Rows where Name equals "c" are dropped by the first filter.
            HIfThenElse isC = f.Heater(new HIfThenElse(), name);
            isC.Conditions.Add("=;c");
            f.Heater(new HFilter(), isC.ID);
            HFilter duplicate = f.Heater(new HFilter(), name);
            // The duplicate filter drops the second "b" and also "A" after "a", so its comparison
            // ignores case.
            duplicate.FilterType = HFilter.HFilterType.Duplicate;
            f.Out("Name", name);

            Assert.Equal(new[] { "a", "b", "d" }, Column(f.Run(), 0));
        }

        [Fact]
        public void GroupBy_joins_rows_of_a_group_and_GroupOut_repeats_rows()
        {
            HeaterFlow f = new HeaterFlow(new[] { "Key", "Val" }, "a;1", "a;2", "b;5", "a;4");
            f.Writer.DataTypeFormat.FormatStringDecimal = "0.###";
            Guid key = f.In("Key"), val = f.In("Val");
            // Groups are runs of consecutive equal keys: the two leading "a" rows merge, and the
            // later "a;4" starts a group of its own.
            f.Heater(new HGroupBy(), key);
            HAppend append = f.Heater(new HAppend(), val);
            append.Delimiter = "+";
            append.ActAsGroupBy = true;
            HAddition sum = f.Heater(new HAddition(), val);
            sum.ActAsGroupBy = true;
            f.Out("Key", key);
            f.Out("Values", append.ID);
            f.Out("Sum", sum.ID);

            Assert.Equal(new[] { "a;1+2;3", "b;5;5", "a;4;4" }, f.Run().Select(r => string.Join(";", r)));

            HeaterFlow g = new HeaterFlow(new[] { "Name", "Count" }, "x;2", "y;0", "z;1");
            // Each row is repeated Count more times: x with 2 gives 3 rows, y with 0 gives 1, z
            // with 1 gives 2. The ActAsGroupOut AutoID restarts at 1 for each source row.
            g.Heater(new HGroupOut(), g.In("Count"));
            HAutoID number = g.Heater(new HAutoID());
            number.ActAsGroupOut = true;
            g.Out("Name", g.In("Name"));
            g.Out("Number", number.ID);

            Assert.Equal(new[] { "x;1", "x;2", "x;3", "y;1", "z;1", "z;2" }, g.Run().Select(r => string.Join(";", r)));
        }

        [Fact]
        public void Sort_orders_the_rows_by_its_inputs()
        {
            HeaterFlow f = new HeaterFlow(new[] { "Name", "Num" }, "b;1", "a;2", "B;3", "a;1");
            HSort sort = f.Heater(new HSort(), f.In("Name"), f.In("Num"));
            // One option per input, in input order. The result shows "B" and "b" tying on Name,
            // and the tie being settled by Num descending: "B;3" comes before "b;1".
            sort.SortOptions.Add(new HSort.SortOption(HSort.SortOrder.Ascending, true));
            sort.SortOptions.Add(new HSort.SortOption(HSort.SortOrder.Descending, true));
            f.Out("Name", f.In("Name"));
            f.Out("Num", f.In("Num"));

            Assert.Equal(new[] { "a;2", "a;1", "B;3", "b;1" }, f.Run().Select(r => string.Join(";", r)));
        }

        [Fact]
        public void Stop_ends_the_run_after_its_rows_or_with_an_error()
        {
            HeaterFlow f = new HeaterFlow(new[] { "Name" }, "a", "b", "STOP", "c", "d");
            HIfThenElse isStop = f.Heater(new HIfThenElse(), f.In("Name"));
            isStop.Conditions.Add("=;STOP");
            // The condition's result feeds the stop, so it triggers on the row whose Name is
            // "STOP".
            HStop stop = f.Heater(new HStop(), isStop.ID);
            stop.StopAfterRows = 1;
            f.Out("Name", f.In("Name"));

            // StopAfterRows = 1: one row is still handled from the row that sets the stop on, the run ends before "c".
            Assert.Equal(new[] { "a", "b", "STOP" }, Column(f.Run(), 0));

            // The same flow is changed and run again. StopAfterRows 0 with StopWithError ends the
            // run with an FHStopHeaterException carrying ErrorMessage.
            stop.StopAfterRows = 0;
            stop.StopWithError = true;
            stop.ErrorMessage = "halted";
            Exception error = Record.Exception(() => f.Run());
            Assert.IsType<FHStopHeaterException>(error);
            Assert.Equal("halted", error.Message);
        }

        /// <summary>
        /// An ODBC read adapter on an SQLite file: Lookup finds a value for each row in another table, Sql runs a
        /// statement at the start and one with a return value for each row.
        /// </summary>
        [Fact]
        public void Lookup_and_Sql_query_the_database_of_the_read_adapter()
        {
            string dir = TestSupport.NewDir();
            string database = Path.Combine(dir, "data.db");
            TestSupport.Query(database, "create table country (code varchar(2), name varchar(20))");
            TestSupport.Query(database, "insert into country values ('DE', 'Germany'), ('FR', 'France')");
            TestSupport.Query(database, "create table orders (id integer, code varchar(2))");
            TestSupport.Query(database, "insert into orders values (1, 'DE'), (2, 'XX'), (3, 'FR')");
            TestSupport.Query(database, "create table log (msg varchar(20))");
            Flow flow = new Flow();
            ODBCAdapter reader = TestSupport.AddAdapter(flow.DefinitionRead, new ODBCAdapter());
            // Needs the SQLite3 ODBC driver. The same file also holds the lookup table and the log
            // table that the Sql heaters use.
            reader.Database = "Driver=SQLite3;Database=" + database;
            reader.SQL = "select id, code from orders order by id";
            reader.AutoCommitAfter = -1;
            TestSupport.AddField(reader, "id", DataType.Integer);
            Field code = TestSupport.AddField(reader, "code");
            TestSupport.TextWriter(flow, Path.Combine(dir, "out.csv"));
            Field name = TestSupport.AddField(flow.DefinitionWrite.Adapter, "name");
            Field count = TestSupport.AddField(flow.DefinitionWrite.Adapter, "count");
            HLookup lookup = new HLookup();
            flow.Heaters.Add(lookup);
            lookup.Side = DefinitionType.Read;
            lookup.Table = "country";
            lookup.Field = "name";
            // $1 takes the heater's first input, the order's code. Code "XX" has no country row,
            // so DefaultValue "unknown" is written.
            lookup.Where = "code = $1";
            lookup.DefaultValue = "unknown";
            TestSupport.Pipe(flow, code.ID, lookup.ID, PipeType.OutFieldInHeater);
            TestSupport.Pipe(flow, lookup.ID, name.ID, PipeType.OutHeaterInField);
            HSql start = new HSql();
            flow.Heaters.Add(start);
            // Runs once at the start, which is why the log table ends up holding exactly one row.
            start.RunAt = HeaterRunAt.Start;
            start.Side = DefinitionType.Read;
            start.SQL = "insert into log values ('started')";
            HSql each = new HSql();
            flow.Heaters.Add(each);
            each.RunAt = HeaterRunAt.EachRow;
            each.Side = DefinitionType.Read;
            // Runs for each row with a return value. The count of the two countries fills the
            // count field on all three rows.
            each.SQL = "select count(*) from country";
            each.WithReturnValue = true;
            TestSupport.Pipe(flow, each.ID, count.ID, PipeType.OutHeaterInField);

            TestSupport.Run(TestSupport.SaveAndLoad(flow, dir));

            Assert.Equal(new[] { "Germany;2", "unknown;2", "France;2" }, File.ReadAllLines(Path.Combine(dir, "out.csv")));
            Assert.Equal(new[] { "started" }, TestSupport.Query(database, "select msg from log"));
        }
    }
}
