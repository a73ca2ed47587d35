using System;
using System.Collections.Generic;
using System.IO;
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
    }
}
