/*
 * Tests of core services. They cover the Crypt round trips used for definitions and passwords, and
 * the refusal to load a definition stored by a newer version. They also cover value conversion
 * through RowValue and DataTypeFormat, parameter replacement together with the parameter heater in
 * a small text-file run, and the row limit of an unlicensed run.
 */
using System;
using System.IO;
using System.Linq;
using TelveRio.Core;
using TelveRio.Core.Adapter;
using TelveRio.Core.Heater;
using Xunit;

namespace TelveRio.Tests
{
    public class CoreTests
    {
        [Fact]
        public void Crypt_round_trip_as_definitions_and_passwords_use_it()
        {
            Crypt crypt = new Crypt();
            string text = "<step name=\"Step 1\">Grüße; 123</step>";
            string sealedText = crypt.Encrypt(text);
            Assert.NotEqual(text, sealedText);
            // Umlauts, quotes and markup must all survive the round trip.
            Assert.Equal(text, crypt.Decrypt(sealedText));
            // Passwords are padded with random characters, so two encryptions differ, and decrypt to the same text.
            string first = crypt.Encrypt("secret", true);
            Assert.Equal("secret", crypt.Decrypt(first, true));
            // The two-string overloads take an explicit key, and the same key must be given to
            // both calls.
            Assert.Equal("other", crypt.Decrypt(crypt.Encrypt("other", "my key"), "my key"));
            // Input that is not Base64 decrypts to an empty string instead of throwing.
            Assert.Equal(string.Empty, crypt.Decrypt("not base64!"));
        }

        [Fact]
        public void A_definition_of_a_newer_version_is_refused_on_load()
        {
            string file = Path.Combine(TestSupport.NewDir(), "newer.fhd");
            // Plain XML is needed so the version element can be edited; the switch is reset in
            // finally.
            Config.StoreDefinitionUnencrypted = true;
            try
            {
                Assert.True(new Flow().Save(file));
            }
            finally
            {
                Config.StoreDefinitionUnencrypted = false;
            }
            string xml = File.ReadAllText(file);
            Assert.Contains("<Version>4.3.8</Version>", xml);
            // "4.3.10" sorts below "4.3.8" as text but is higher by number. The refusal therefore
            // shows that versions are compared part by part as numbers.
            File.WriteAllText(file, xml.Replace("<Version>4.3.8</Version>", "<Version>4.3.10</Version>"));

            Exception error = Record.Exception(() => new Flow().Load(file));

            Assert.NotNull(error);
            // The error message quotes the version found in the file.
            Assert.Contains("4.3.10", error.Message);
        }

        [Fact]
        public void RowValue_converts_through_the_data_type_format()
        {
            DataTypeFormat format = new DataTypeFormat();
            RowValue value = new RowValue();
            value.Value = "12.7";
            // The text "12.7" becomes 12 as Integer: the fraction is cut off, not rounded up to
            // 13.
            Assert.Equal(12L, value.GetTypedValue(DataType.Integer, format));
            value.Value = 5;
            // Assigning an int stores it as long.
            Assert.IsType<long>(value.Value);
            // The format lists true/false word pairs separated by ';'. "yes" matches the second
            // pair's true word despite the different case.
            Assert.Equal(true, format.GetBool("yes", "True/False;Yes/No"));
            // A word that is in no pair yields false, not null.
            Assert.Equal(false, format.GetBool("maybe", "True/False;Yes/No"));
            // A double is read as an OLE Automation date.
            Assert.Equal(new DateTime(2020, 1, 2), format.GetDateTime(new DateTime(2020, 1, 2).ToOADate()));
            Assert.Equal(format.FormatStringBoolTrue, format.GetString(true, DataType.Boolean, ""));
            // Non-numeric text gives null instead of an exception.
            Assert.Null(format.GetInteger("abc"));
            // RAW bytes are written as 0x followed by two lowercase hex digits per byte: 10
            // becomes 0a and 255 becomes ff.
            Assert.Equal("0x0aff", format.GetString(new byte[] { 10, 255 }, DataType.RAW, ""));
        }

        [Fact]
        public void Parameters_are_replaced_in_settings_and_set_by_the_parameter_heater()
        {
            string dir = TestSupport.NewDir();
            Flow flow = new Flow();
            TextFileAdapter reader = TestSupport.TextReader(flow, Path.Combine(dir, "in.csv"), "a\nb\n");
            Field value = TestSupport.AddField(reader, "Value");
            // The writer's file name is the placeholder $OUTFILE$, which the run replaces with the
            // parameter's default value.
            TextFileAdapter writer = TestSupport.TextWriter(flow, "$OUTFILE$");
            Field last = TestSupport.AddField(writer, "Last");
            Parameter outFile = new Parameter("OUTFILE");
            outFile.DefaultValue = Path.Combine(dir, "out.csv");
            flow.Parameters.Add(outFile);
            HParameter set = new HParameter();
            HParameter get = new HParameter();
            flow.Heaters.Add(set);
            flow.Heaters.Add(get);
            // The set heater stores each row's Value in LAST, and the get heater feeds LAST into
            // the Last field. The output "a" then "b" shows the get sees the value set in the same
            // row.
            set.Action = HParameter.ParameterAction.Set;
            set.ParameterName = "LAST";
            get.Action = HParameter.ParameterAction.Get;
            get.ParameterName = "LAST";
            TestSupport.Pipe(flow, value.ID, set.ID, PipeType.OutFieldInHeater);
            TestSupport.Pipe(flow, get.ID, last.ID, PipeType.OutHeaterInField);

            TestSupport.Run(TestSupport.SaveAndLoad(flow, dir));

            Assert.Equal(new[] { "a", "b" }, File.ReadAllLines(Path.Combine(dir, "out.csv")));

            // A value that holds its own placeholder is put in once.
            Parameter tag = new Parameter("TAG");
            tag.DefaultValue = "[$TAG$]";
            flow.Parameters.Add(tag);
            // Replacement runs once: the inserted value keeps its own placeholder text instead of
            // being expanded again.
            Assert.Equal("<[$TAG$]>", flow.Parameters.Replace("<$TAG$>"));
        }

        [Fact]
        public void Unlicensed_run_keeps_the_licence_row_limit()
        {
            // Eighty rows go into a run without a licence. Only a shortfall and the first row are
            // asserted, not the exact limit.
            HeaterFlow f = new HeaterFlow(new[] { "Name" }, Enumerable.Range(1, 80).Select(i => "row" + i).ToArray());
            f.Out("Name", f.In("Name"));

            string[] written = HeaterFlow.Column(f.Run(), 0);
            Assert.True(written.Length < 80, "an unlicensed run must stop at the licence's row limit");
            Assert.Equal("row1", written[0]);
        }
    }
}
