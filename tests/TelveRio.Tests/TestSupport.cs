using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using TelveRio.Core;
using TelveRio.Core.Adapter;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelveRio.Tests
{
    /// <summary>
    /// Builds small definitions in code as the designer does, saves and loads them, and runs them with Fitter.
    /// </summary>
    public static class TestSupport
    {
        public static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "telverio_tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Config.BatchCall = true;
            BaseAdapter.OnlyTest = false;
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            return dir;
        }

        public static T AddAdapter<T>(Definition definition, T adapter) where T : BaseAdapter
        {
            definition.Adapters.Add(adapter);
            return adapter;
        }

        public static Field AddField(BaseAdapter adapter, string name, DataType type = DataType.String, int length = 0)
        {
            Field field = adapter.CreateDefaultField();
            field.Name = name;
            field.DataType = type;
            if (length > 0)
            {
                field.Length = length;
            }
            adapter.Fields.Add(field);
            return field;
        }

        public static void Pipe(Flow flow, Guid from, Guid to, PipeType type)
        {
            flow.Pipes.Add(new Pipe(to, from, type));
        }

        /// <summary>Pipes each read field to the write field at the same position.</summary>
        public static void PipeFields(Flow flow)
        {
            Fields read = flow.DefinitionRead.Adapter.Fields;
            Fields write = flow.DefinitionWrite.Adapter.Fields;
            for (int i = 0; i < read.Count && i < write.Count; i++)
            {
                Pipe(flow, read[i].ID, write[i].ID, PipeType.OutFieldInField);
            }
        }

        public static TextFileAdapter TextWriter(Flow flow, string file)
        {
            TextFileAdapter writer = AddAdapter(flow.DefinitionWrite, new TextFileAdapter());
            writer.Filename = file;
            writer.Delimiter = ";";
            writer.LineBreak = LineBreaks.Unix;
            writer.CodePage = 65001;
            writer.WriteUTFwithoutBOM = true;
            return writer;
        }

        public static TextFileAdapter TextReader(Flow flow, string file, string content)
        {
            File.WriteAllText(file, content);
            TextFileAdapter reader = AddAdapter(flow.DefinitionRead, new TextFileAdapter());
            reader.Filename = file;
            reader.Delimiter = ";";
            reader.LineBreak = LineBreaks.Unix;
            reader.CodePage = 65001;
            return reader;
        }

        /// <summary>Saves the definition and loads it again, as a run from a file does.</summary>
        public static Flow SaveAndLoad(Flow flow, string dir, string name = "definition.fhd")
        {
            string file = Path.Combine(dir, name);
            Assert.True(flow.Save(file));
            Flow loaded = new Flow();
            loaded.Load(file);
            return loaded;
        }

        public static List<FHMessageEventArgs> Run(Flow flow, AdapterWork work = AdapterWork.Memory)
        {
            List<FHMessageEventArgs> messages = new List<FHMessageEventArgs>();
            Fitter fitter = new Fitter(flow);
            fitter.AdapterWork = work;
            fitter.Message += delegate (object sender, FHMessageEventArgs e) { messages.Add(e); };
            fitter.InitDefinition();
            fitter.DoWork(-1);
            return messages;
        }

        /// <summary>A definition that writes the rows "id;name" of a text file into the table person of a new SQLite file through ODBC.</summary>
        public static Flow TextIntoPersonTable(string dir, string database, string rows)
        {
            Query(database, "create table person (id integer primary key, name varchar(20))");
            Flow flow = new Flow();
            TextReader(flow, Path.Combine(dir, "in.csv"), rows);
            AddField(flow.DefinitionRead.Adapter, "id", DataType.Integer);
            AddField(flow.DefinitionRead.Adapter, "name");
            ODBCAdapter writer = AddAdapter(flow.DefinitionWrite, new ODBCAdapter());
            writer.Database = "Driver=SQLite3;Database=" + database;
            writer.SQL = "person";
            AddField(writer, "id", DataType.Integer);
            AddField(writer, "name");
            PipeFields(flow);
            return flow;
        }

        /// <summary>Runs a statement on an SQLite file through ODBC; for a select, the rows with their columns joined by '|'.</summary>
        public static string[] Query(string database, string sql)
        {
            using (OdbcConnection connection = new OdbcConnection("Driver=SQLite3;Database=" + database))
            {
                connection.Open();
                OdbcCommand command = connection.CreateCommand();
                command.CommandText = sql;
                if (!sql.StartsWith("select"))
                {
                    command.ExecuteNonQuery();
                    return null;
                }
                DataTable table = new DataTable();
                table.Load(command.ExecuteReader());
                return table.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
            }
        }
    }
}

namespace TelveRio.Tests
{
    /// <summary>
    /// A definition with a text file read adapter (one column a read field), heaters joined by pipes and a text file
    /// write adapter (one column a write field), run by Fitter as the designer runs it.
    /// </summary>
    public class HeaterFlow
    {
        private readonly string m_Dir = TestSupport.NewDir();
        public readonly Flow Flow = new Flow();
        public readonly TextFileAdapter Reader;
        public readonly TextFileAdapter Writer;

        /// <param name="rows">Input rows, columns separated by ';'.</param>
        public HeaterFlow(string[] columns, params string[] rows)
        {
            Reader = TestSupport.TextReader(Flow, Path.Combine(m_Dir, "in.csv"), string.Join("\n", rows) + "\n");
            foreach (string column in columns)
            {
                TestSupport.AddField(Reader, column);
            }
            Writer = TestSupport.TextWriter(Flow, Path.Combine(m_Dir, "out.csv"));
        }

        public Guid In(string column)
        {
            return Reader.Fields[column].ID;
        }

        /// <summary>Adds the heater, with pipes into it from read fields or heaters (by ID, in order).</summary>
        public T Heater<T>(T heater, params Guid[] sources) where T : TelveRio.Core.Heater.BaseHeater
        {
            Flow.Heaters.Add(heater);
            foreach (Guid source in sources)
            {
                bool fromHeater = Flow.Heaters[source] != null;
                TestSupport.Pipe(Flow, source, heater.ID, fromHeater ? PipeType.OutHeaterInHeater : PipeType.OutFieldInHeater);
            }
            return heater;
        }

        /// <summary>Adds a write column fed by the heater or the read field.</summary>
        public void Out(string column, Guid source, DataType type = DataType.String)
        {
            Field field = TestSupport.AddField(Writer, column, type);
            bool fromHeater = Flow.Heaters[source] != null;
            TestSupport.Pipe(Flow, source, field.ID, fromHeater ? PipeType.OutHeaterInField : PipeType.OutFieldInField);
        }

        /// <summary>Saves, loads and runs the definition; returns the written rows, split into columns.</summary>
        public string[][] Run(AdapterWork work = AdapterWork.Memory)
        {
            TestSupport.Run(TestSupport.SaveAndLoad(Flow, m_Dir), work);
            string file = Path.Combine(m_Dir, "out.csv");
            if (!File.Exists(file))
            {
                return new string[0][];
            }
            string[] lines = File.ReadAllLines(file);
            string[][] result = new string[lines.Length][];
            for (int i = 0; i < lines.Length; i++)
            {
                result[i] = lines[i].Split(';');
            }
            return result;
        }

        /// <summary>The column of the written rows.</summary>
        public static string[] Column(string[][] rows, int index)
        {
            string[] result = new string[rows.Length];
            for (int i = 0; i < rows.Length; i++)
            {
                result[i] = rows[i][index];
            }
            return result;
        }
    }
}
