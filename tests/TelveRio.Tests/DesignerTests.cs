/*
 * GUI tests of the designer. They open Studio dialogs and the main window on the test thread and
 * drive them by finding controls and clicking buttons. A modal dialog blocks the test, so the
 * steps to take inside it are queued beforehand on WinForms timers (WhenShown, CloseMessageBoxes),
 * whose ticks run inside the modal message loop. Tests that need dialogs set the static
 * Config.BatchCall to false and put it back to true in finally. One test instead scans the source
 * tree for resource keys.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using TelveRio.Core;
using TelveRio.Core.Adapter;
using TelveRio.Core.Controls;
using TelveRio.Core.Heater;
using TelveRio.Studio;
using Xunit;

namespace TelveRio.Tests
{
    public class DesignerTests
    {
        /// <summary>
        /// Walks up from the test's base directory until it reaches the folder holding
        /// TelveRio.sln, so the scan works wherever the tests were built.
        /// </summary>
        private static string SourceRoot()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "TelveRio.sln")))
            {
                dir = dir.Parent;
            }
            return dir.FullName;
        }

        [Fact]
        public void Every_text_key_the_code_reads_has_a_text()
        {
            // Sets the same BatchCall state the dialog tests restore before any text is looked up.
            Config.BatchCall = true;
            string root = SourceRoot();
            HashSet<string> keys = new HashSet<string>();
            foreach (string project in new[] { "TelveRio.Studio", "TelveRio.Core" })
            {
                foreach (string file in Directory.GetFiles(Path.Combine(root, project), "*.cs", SearchOption.AllDirectories))
                {
                    // Only literal keys written as RM.GetString("...") are found; keys built at
                    // run time are not checked.
                    foreach (Match match in Regex.Matches(File.ReadAllText(file), "RM\\.GetString\\(\"([^\"]+)\""))
                    {
                        keys.Add(match.Groups[1].Value);
                    }
                }
            }
            // The lower bound guards against the pattern silently matching nothing, which would
            // let the emptiness check below pass.
            Assert.True(keys.Count > 500);
            // A key without a text comes back as text starting with "ResourceString:", and that
            // prefix is what marks it as missing here.
            List<string> missing = keys.Where(k => RM.GetString(k).StartsWith("ResourceString:")).OrderBy(k => k).ToList();
            Assert.Empty(missing);
        }

        [Fact]
        public void A_heater_dialog_opens_and_stores_its_setting_on_OK()
        {
            Config.BatchCall = false;
            try
            {
                HTrim heater = new HTrim(HTrim.TrimType.TrimAll);
                frmTrim dialog = new frmTrim();
                dialog.Heater = heater;
                // Shown fires once the modal dialog is on screen, so the handler can act from
                // inside ShowDialog.
                dialog.Shown += delegate
                {
                    ComboBox choice = FindControls<ComboBox>(dialog).First();
                    // The last entry of the first combo box is chosen; the assertion below expects
                    // it to differ from TrimAll.
                    choice.SelectedIndex = choice.Items.Count - 1;
                    ((Button)dialog.AcceptButton).PerformClick();
                };
                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                Assert.NotEqual(HTrim.TrimType.TrimAll, heater.Trim);
            }
            finally
            {
                Config.BatchCall = true;
            }
        }

        /// <summary>Runs the action on the first open form that fits, once it shows, inside its modal loop.</summary>
        private static void WhenShown(Func<Form, bool> which, Action<Form> action)
        {
            // A WinForms timer ticks through the UI thread's message loop, so its polling keeps
            // running while a modal ShowDialog pumps messages.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // Only visible forms count, so a form that exists but is not yet shown is waited
                // for.
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => which(f) && f.Visible);
                if (form != null)
                {
                    // Stopping before the action makes it run once, even when the action opens
                    // another modal loop in which the timer would tick again.
                    timer.Stop();
                    action(form);
                }
            };
            timer.Start();
        }

        /// <summary>Closes the message boxes, and the test version's dialog, shown while the returned timer runs.</summary>
        private static Timer CloseMessageBoxes()
        {
            // Unlike WhenShown, this timer keeps running until the caller disposes it.
            Timer closer = new Timer();
            closer.Interval = 50;
            closer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                {
                    // Message boxes are found by type name and closed through their only button; a
                    // box with several buttons would make Single throw.
                    if (form.GetType().Name == "MessageBoxForm") FindControls<Button>(form).Single().PerformClick();
                    // The test-version dialog is closed with its Cancel button.
                    if (form is frmActivateTestVersion) ((Button)form.CancelButton).PerformClick();
                }
            };
            closer.Start();
            return closer;
        }

        [Fact]
        public void Steps_dialog_adds_a_step_to_the_definition()
        {
            Config.BatchCall = false;
            try
            {
                Flow flow = new Flow();
                TestSupport.AddAdapter(flow.DefinitionRead, new TextFileAdapter());
                TestSupport.AddAdapter(flow.DefinitionWrite, new TextFileAdapter());
                frmModifySteps dialog = new frmModifySteps();
                dialog.Flow = flow;
                // The step is queued before ShowDialog, because ShowDialog blocks until the dialog
                // closes.
                WhenShown(f => f is frmModifySteps, delegate (Form form)
                {
                    FindControls<Button>(form).Single(b => b.Name == "btnNew").PerformClick();
                    // Closing a changed dialog asks whether to keep the changes: yes.
                    WhenShown(f => f.GetType().Name == "MessageBoxForm", box => FindControls<Button>(box).Single(b => b.Text == "Yes").PerformClick());
                    // OK opens the question box modally, and the nested timer queued above answers
                    // it.
                    FindControls<Button>(form).Single(b => b.Name == "btnOK").PerformClick();
                });
                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                // The one existing step plus the new one makes two.
                Assert.Equal(2, flow.Steps.Count);

                // Closing a changed dialog asks whether to save the changes: yes reports them to the caller.
                dialog = new frmModifySteps();
                dialog.Flow = flow;
                WhenShown(f => f is frmModifySteps, delegate (Form form)
                {
                    FindControls<Button>(form).Single(b => b.Name == "btnNew").PerformClick();
                    WhenShown(f => f.GetType().Name == "MessageBoxForm", box => FindControls<Button>(box).Single(b => b.Text == "Yes").PerformClick());
                    // Closing the window instead of pressing OK still asks. With a yes, the dialog
                    // returns OK and the new step is kept.
                    form.Close();
                });
                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                // A third step now exists.
                Assert.Equal(3, flow.Steps.Count);
            }
            finally
            {
                Config.BatchCall = true;
            }
        }

        [Fact]
        public void Steps_dialog_changes_a_text_file_write_adapter_into_an_Excel_adapter()
        {
            Config.BatchCall = false;
            try
            {
                Flow flow = new Flow();
                TestSupport.AddAdapter(flow.DefinitionRead, new TextFileAdapter());
                TestSupport.AddAdapter(flow.DefinitionWrite, new TextFileAdapter());
                frmModifySteps dialog = new frmModifySteps();
                dialog.Flow = flow;
                WhenShown(f => f is frmModifySteps, delegate (Form form)
                {
                    FindControls<ListBox>(form).Single(l => l.Name == "lboAdaptersWrite").SelectedIndex = 0;
                    // Asked whether to change the adapter, then whether to keep the changes: yes to both.
                    WhenShown(f => f.GetType().Name == "MessageBoxForm", box => FindControls<Button>(box).Single(b => b.Text == "Yes").PerformClick());
                    // Choosing ExcelAdapter asks whether to change the adapter, and the timer
                    // queued just before answers yes.
                    FindControls<ComboBox>(form).Single(c => c.Name == "cboAdaptersWrite").SelectedItem = "ExcelAdapter";
                    WhenShown(f => f.GetType().Name == "MessageBoxForm", box => FindControls<Button>(box).Single(b => b.Text == "Yes").PerformClick());
                    // OK then asks whether to keep the changes, which the second timer answers.
                    FindControls<Button>(form).Single(b => b.Name == "btnOK").PerformClick();
                });
                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                ExcelAdapter excel = Assert.IsType<ExcelAdapter>(flow.DefinitionWrite.Adapter);
                // The new Excel adapter starts with an empty Workbook; the text file's settings
                // are not carried over.
                Assert.Equal(string.Empty, excel.Workbook);
            }
            finally
            {
                Config.BatchCall = true;
            }
        }

        [Fact]
        public void A_field_renamed_in_the_tree_keeps_its_name_through_save_and_load()
        {
            string dir = TestSupport.NewDir();
            Flow flow = new Flow();
            TextFileAdapter reader = TestSupport.AddAdapter(flow.DefinitionRead, new TextFileAdapter());
            TestSupport.AddField(reader, "Old");
            // The tree is hosted in a shown form so that label editing has a window to work in.
            using (Form form = new Form())
            {
                FHTreeView tree = new FHTreeView();
                form.Controls.Add(tree);
                tree.Definition = flow.DefinitionRead;
                bool changed = false;
                tree.DefinitionChanged += delegate { changed = true; };
                form.Show();
                TreeNode node = AllNodes(tree.Nodes).Single(n => n.Text == "Old");
                tree.SelectedNode = node;
                node.BeginEdit();
                // DoEvents lets the edit box appear before its text is set.
                Application.DoEvents();
                // The edit box is the tree's only child TextBox; setting its text stands in for
                // typing.
                FindControls<TextBox>(tree).Single().Text = "New";
                // EndEdit(false) commits the edit instead of cancelling it.
                node.EndEdit(false);
                Application.DoEvents();
                Assert.True(changed);
            }
            // The new name must survive saving and loading, not just show in the tree.
            Assert.Equal("New", TestSupport.SaveAndLoad(flow, dir).DefinitionRead.Adapter.Fields[0].Name);
        }

        [Fact]
        public void Adapter_dialog_changes_the_adapter_on_OK_and_keeps_it_on_Cancel()
        {
            Config.BatchCall = false;
            try
            {
                Flow flow = new Flow();
                TextFileAdapter adapter = TestSupport.AddAdapter(flow.DefinitionRead, new TextFileAdapter());
                adapter.Delimiter = ";";
                WhenShown(f => f is TextFileAdapterConfig, delegate (Form form)
                {
                    // The delimiter box is found as the first combo box whose item list contains
                    // '|'.
                    FindControls<ComboBox>(form).First(c => c.Items.Contains("|")).Text = "|";
                    ((Button)form.AcceptButton).PerformClick();
                });
                // With OK, ShowConfigurator returns true and the definition's adapter carries the
                // new delimiter.
                Assert.True(adapter.ShowConfigurator());
                Assert.Equal("|", ((TextFileAdapter)flow.DefinitionRead.Adapter).Delimiter);

                WhenShown(f => f is TextFileAdapterConfig, delegate (Form form)
                {
                    FindControls<ComboBox>(form).First(c => c.Items.Contains("|")).Text = ",";
                    ((Button)form.CancelButton).PerformClick();
                });
                // With Cancel it returns false, and the ',' typed into the dialog is dropped.
                Assert.False(flow.DefinitionRead.Adapter.ShowConfigurator());
                Assert.Equal("|", ((TextFileAdapter)flow.DefinitionRead.Adapter).Delimiter);
            }
            finally
            {
                Config.BatchCall = true;
            }
        }

        /// <summary>
        /// Walks the control tree depth-first, yielding each control before its children, so nested
        /// panels and tab pages are searched too.
        /// </summary>
        private static IEnumerable<T> FindControls<T>(Control parent) where T : Control
        {
            foreach (Control control in parent.Controls)
            {
                if (control is T)
                {
                    yield return (T)control;
                }
                foreach (T child in FindControls<T>(control))
                {
                    yield return child;
                }
            }
        }

        [Fact]
        public void Main_window_shows_the_fields_and_heaters_of_the_definition()
        {
            // Two read fields and the single input row "a;b". The first field is upper-cased, then
            // the second is appended with '-', and the result is written to UpperName.
            HeaterFlow f = new HeaterFlow(new[] { "CustomerName", "City" }, "a;b");
            HAppend withCity = f.Heater(new HAppend(), f.Heater(new HToUpper(), f.In("CustomerName")).ID, f.In("City"));
            withCity.Delimiter = "-";
            f.Out("UpperName", withCity.ID);
            // The definition is saved next to the output file with the .fhd extension so the main
            // window can open it.
            string file = Path.ChangeExtension(f.Writer.Filename, ".fhd");
            Assert.True(f.Flow.Save(file));

            using (frmMain main = new frmMain())
            {
                main.OpenDefinition(file);
                main.Show();
                Application.DoEvents();
                Assert.Contains("CustomerName", AllNodes(main.TreeRead.Nodes).Select(n => n.Text));
                Assert.Contains("UpperName", AllNodes(main.TreeWrite.Nodes).Select(n => n.Text));
                // The HToUpper control is kept for the cut below; together with Append there are
                // two heater controls on the page.
                BaseHeaterControl onPage = FindControls<BaseHeaterControl>(main.DesignPanel).Single(c => c.Heater is HToUpper);
                Assert.Equal(2, FindControls<BaseHeaterControl>(main.DesignPanel).Count());
                Assert.True(FindControls<FHTabControl>(main).Single().TabPages.Count >= 5);

                main.Run(false);
                // "A-b" is the upper-cased a, the '-' delimiter, then b.
                Assert.Equal(new[] { "A-b" }, File.ReadAllLines(f.Writer.Filename));

                // "Delete and bridge its pipes" joins the read field straight to Append, as its first input still.
                typeof(BaseHeaterControl).GetMethod("tsmiContextCutHeater_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(onPage, new object[] { null, EventArgs.Empty });
                // The private context-menu handler is invoked through reflection with a null
                // sender. Afterwards only the Append control remains.
                Assert.IsType<HAppend>(FindControls<BaseHeaterControl>(main.DesignPanel).Single().Heater);
                // The new pipe runs from the read field straight into Append.
                Assert.Contains(main.DesignPanel.Flow.Pipes, p => p.GuidOut == f.In("CustomerName") && p.GuidIn == withCity.ID);
                main.Run(false);
                // Without the upper-case step the result is "a-b".
                Assert.Equal(new[] { "a-b" }, File.ReadAllLines(f.Writer.Filename));
                // The changed definition asks whether to discard it: yes.
                WhenShown(form => form.GetType().Name == "MessageBoxForm", box => FindControls<Button>(box).Single(b => b.Text == "Yes").PerformClick());
                // Close raises the discard question, which the timer queued above answers.
                main.Close();
            }
        }

        [Fact]
        public void Main_window_rebuilds_its_layer_pages_while_the_focus_is_in_one()
        {
            Config.BatchCall = false;
            try
            {
                using (frmMain main = new frmMain())
                {
                    main.NewDefinition();
                    main.Show();
                    // Selecting the page puts the focus inside the design panel.
                    main.DesignPanel.SelectedTab.Select();
                    Application.DoEvents();
                    Assert.True(main.DesignPanel.ContainsFocus);

                    // A second NewDefinition rebuilds the layer pages while the focus is in one,
                    // and the first layer is selected again.
                    main.NewDefinition();
                    Assert.Equal(0, main.DesignPanel.SelectedLayerIndex);
                    main.DesignPanel.SelectedTab.Select();
                    WhenShown(f => f is frmLayerConfig, delegate (Form form)
                    {
                        // The button is found by its resource text, so the test does not depend on
                        // the display language.
                        FindControls<Button>(form).Single(b => b.Text == RM.GetString("frmLayerConfig_1003")).PerformClick();
                        ((Button)form.AcceptButton).PerformClick();
                    });
                    main.DesignPanel.ShowLayerConfig();
                    // After the layer dialog there are two design pages, the first layer is still
                    // selected, and the main window is still open.
                    Assert.Equal(2, FindControls<FHDesignPage>(main.DesignPanel).Count());
                    Assert.Equal(0, main.DesignPanel.SelectedLayerIndex);
                    Assert.True(main.Visible);
                }
            }
            finally
            {
                Config.BatchCall = true;
            }
        }

        [Fact]
        public void Opened_definitions_keep_the_freeware_limit_and_a_new_one_runs_text_files_without_it()
        {
            string dir = TestSupport.NewDir();
            string input = Path.Combine(dir, "in.csv");
            string output = Path.Combine(dir, "out.csv");
            Flow flow = new Flow();
            // Sixty numbered lines, more than the 50 rows the opened definition is allowed to
            // write below.
            TestSupport.TextReader(flow, input, string.Join("\n", Enumerable.Range(1, 60)) + "\n");
            TestSupport.AddField(TestSupport.TextWriter(flow, output), "Number");
            TestSupport.AddField(flow.DefinitionRead.Adapter, "Number");
            TestSupport.PipeFields(flow);
            string file = Path.Combine(dir, "numbers.fhd");
            // Saved and then opened from disk, which is the case that keeps the limit.
            Assert.True(flow.Save(file));

            Config.BatchCall = false;
            Timer closer = null;
            try
            {
                using (frmMain main = new frmMain())
                {
                    main.OpenDefinition(file);
                    main.Show();
                    // Closes the licence's messages (its limit, then the test version) where they are shown.
                    closer = CloseMessageBoxes();
                    main.Run(false);
                    // Only 50 of the 60 rows are written.
                    Assert.Equal(50, File.ReadAllLines(output).Length);

                    // A new definition made in the window starts with text-file read and write
                    // adapters, which are filled in here instead of loaded.
                    main.NewDefinition();
                    TextFileAdapter reader = Assert.IsType<TextFileAdapter>(Config.Flow.DefinitionRead.Adapter);
                    TextFileAdapter writer = Assert.IsType<TextFileAdapter>(Config.Flow.DefinitionWrite.Adapter);
                    reader.Filename = input;
                    writer.Filename = output;
                    TestSupport.AddField(reader, "Number");
                    TestSupport.AddField(writer, "Number");
                    TestSupport.PipeFields(Config.Flow);
                    main.Run(false);
                    // All 60 rows are written, in input order.
                    Assert.Equal(Enumerable.Range(1, 60).Select(i => i.ToString()), File.ReadAllLines(output));
                }
            }
            finally
            {
                // The closer is disposed in finally so it does not keep clicking in later tests.
                if (closer != null) closer.Dispose();
                Config.BatchCall = true;
            }
        }

        [Fact]
        public void A_run_writes_every_write_adapter_of_the_step()
        {
            string dir = TestSupport.NewDir();
            using (frmMain main = new frmMain())
            {
                main.NewDefinition();
                Flow flow = Config.Flow;
                // A throwaway Flow supplies only the input file and its name.
                TextFileAdapter reader = TestSupport.TextReader(new Flow(), Path.Combine(dir, "in.csv"), "1\n2\n3\n");
                ((TextFileAdapter)flow.DefinitionRead.Adapter).Filename = reader.Filename;
                TestSupport.AddField(flow.DefinitionRead.Adapter, "Number");
                ((TextFileAdapter)flow.DefinitionWrite.Adapter).Filename = Path.Combine(dir, "first.csv");
                // TextWriter adds a second write adapter to the same step.
                TestSupport.TextWriter(flow, Path.Combine(dir, "second.csv"));
                // Every write adapter gets a Number field piped from the same read field.
                foreach (BaseAdapter writer in flow.DefinitionWrite.Adapters)
                {
                    Field field = TestSupport.AddField(writer, "Number");
                    TestSupport.Pipe(flow, flow.DefinitionRead.Adapter.Fields[0].ID, field.ID, PipeType.OutFieldInField);
                }
                main.Show();
                main.Run(false);
                Assert.Equal(new[] { "1", "2", "3" }, File.ReadAllLines(Path.Combine(dir, "first.csv")));
                // Both files receive all three rows.
                Assert.Equal(new[] { "1", "2", "3" }, File.ReadAllLines(Path.Combine(dir, "second.csv")));
            }
        }

        [Fact]
        public void A_run_into_an_Odbc_table_keeps_the_written_rows_for_its_result_window()
        {
            string dir = TestSupport.NewDir();
            string database = Path.Combine(dir, "data.db");
            Flow flow = TestSupport.TextIntoPersonTable(dir, database, "1;Anna\n2;Bob\n3;Carl\n");
            string file = Path.Combine(dir, "odbc.fhd");
            Assert.True(flow.Save(file));

            using (frmMain main = new frmMain())
            {
                main.OpenDefinition(file);
                main.Show();
                // A message box in place of the result window is closed, so that the test fails instead of waiting.
                using (CloseMessageBoxes())
                {
                    main.Run(false);
                }
                Assert.Equal(new[] { "1|Anna", "2|Bob", "3|Carl" }, TestSupport.Query(database, "select id, name from person order by id"));
                // Config.Flow is the definition open in the main window; its write adapter keeps
                // the written rows in DataTable.
                DataTable shown = ((DatabaseAdapter)Config.Flow.DefinitionWrite.Adapter).DataTable;
                Assert.Equal(new[] { "Anna", "Bob", "Carl" }, shown.Rows.Cast<DataRow>().Select(r => r["name"].ToString()));
                // A ShowDataTableResults window must be listed and visible.
                Assert.Contains(Config.ResultWindows, w => w is ShowDataTableResults && w.Visible);
            }
        }

        /// <summary>
        /// Walks all nodes in pre-order, so nested field and heater nodes can be found by their
        /// text.
        /// </summary>
        private static IEnumerable<TreeNode> AllNodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode child in AllNodes(node.Nodes))
                {
                    yield return child;
                }
            }
        }
    }
}
