/*
 * Main designer window. It holds the single open flow and keeps the trees, design panel, title and
 * dirty flag in step with it. NewDefinition and OpenDefinition build a flow and pass it to
 * SetFlow, which moves the message subscription and refreshes the views. Change events set the
 * dirty flag, and MayDiscard guards New, Open and closing. Run executes the flow on a worker
 * thread while the UI thread keeps processing messages.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using TelveRio.Core;
using TelveRio.Core.Adapter;
using TelveRio.Core.Controls;
using TelveRio.Core.Heater;

namespace TelveRio.Studio
{
    /// <summary>
    /// Main window of the designer: heater palette, read and write field trees of the current step,
    /// the design surface (one tab a layer) and the messages of the definition and its runs.
    /// </summary>
    public class frmMain : BaseWindow
    {
        /// <summary>
        /// The flow being edited. Only SetFlow replaces it, and it also publishes it as
        /// Config.Flow.
        /// </summary>
        private Flow m_Flow;
        /// <summary>
        /// Set by change events and the steps dialog, and cleared by SetFlow and a successful save.
        /// It shows as a trailing asterisk in the title.
        /// </summary>
        private bool m_IsDirty;

        private MenuStrip menu;
        private FHTabControl palette;
        private FHTreeView treeRead;
        private FHTreeView treeWrite;
        private FHDesignPanel designPanel;
        private ListView lvMessages;

        public frmMain()
        {
            InitializeComponent();
            // Published after InitializeComponent, so the design panel already exists.
            Config.Designer = this;
            Config.FHDesignPanel = designPanel;

            // One heater of every kind that the factory knows goes into the palette.
            foreach (Type type in typeof(BaseHeater).Assembly.GetTypes())
            {
                // Only concrete heater types can be instantiated, so abstract types are skipped.
                if (type.IsSubclassOf(typeof(BaseHeater)) && !type.IsAbstract)
                {
                    palette.AddHeater(BaseHeater.CreateHeaterFormType(type));
                }
            }
            palette.AddHeater(BaseHeater.CreateHeaterFormName("TelveRio.Core.Heater.HTrimStart"));
            palette.AddHeater(BaseHeater.CreateHeaterFormName("TelveRio.Core.Heater.HTrimEnd"));
        }

        public FHTreeView TreeRead
        {
            get { return treeRead; }
        }

        public FHTreeView TreeWrite
        {
            get { return treeWrite; }
        }

        public FHDesignPanel DesignPanel
        {
            get { return designPanel; }
        }

        /// <summary>
        /// A new definition: one step with a text file read and write adapter, as the steps dialog gives a new step.
        /// </summary>
        public void NewDefinition()
        {
            Flow flow = new Flow();
            flow.DefinitionRead.Adapter = new TextFileAdapter();
            flow.DefinitionWrite.Adapter = new TextFileAdapter();
            // Config.LoadedDefinition is false here and true after OpenDefinition.
            Config.LoadedDefinition = false;
            SetFlow(flow);
        }

        public void OpenDefinition(string fileName)
        {
            Flow flow = new Flow();
            // Load runs before anything is published, so an exception leaves the current flow and
            // views untouched. Program catches it and falls back to NewDefinition.
            flow.Load(fileName);
            Config.LoadedDefinition = true;
            SetFlow(flow);
        }

        private void SetFlow(Flow flow)
        {
            if (m_Flow != null)
            {
                // A fresh delegate removes the old handler because delegates compare by target and
                // method. Without this, the old flow's messages would keep reaching this window.
                m_Flow.FHMessage -= new FHMessageEvent(this.OnMessage);
            }
            m_Flow = flow;
            Config.Flow = flow;
            m_Flow.FHMessage += new FHMessageEvent(this.OnMessage);
            m_IsDirty = false;
            ShowStep();
        }

        /// <summary>
        /// Shows the fields and heaters of the flow's current step.
        /// </summary>
        private void ShowStep()
        {
            treeRead.Definition = m_Flow.DefinitionRead;
            treeWrite.Definition = m_Flow.DefinitionWrite;
            designPanel.Flow = m_Flow;
            UpdateTitle();
        }

        private void UpdateTitle()
        {
            // An unsaved flow has an empty FileName and shows the resource text instead. For
            // example, a.fhd with changes gives "AppName - a.fhd *".
            string name = m_Flow.FileName.Length == 0 ? RM.GetString("frmMain_1000") : m_Flow.FileName;
            this.Text = Config.AppName + " - " + name + (m_IsDirty ? " *" : "");
        }

        private void OnDefinitionChanged(object sender, FHDefinitionChangedEventArgs e)
        {
            // Only events flagged as a change set the dirty flag, but every event repaints the
            // design panel.
            if (e.Change)
            {
                m_IsDirty = true;
                UpdateTitle();
            }
            Config.InvalidateDesignPanel();
        }

        private void OnMessage(object sender, FHMessageEventArgs e)
        {
            // Messages raised on the run's worker thread are posted to the UI thread without
            // waiting. They appear while Run keeps processing messages.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new FHMessageEvent(this.OnMessage), sender, e);
                return;
            }
            ListViewItem item = new ListViewItem(e.MessageType.ToString());
            // A negative Row belongs to no row, so that column stays empty.
            item.SubItems.Add(e.Row >= 0 ? e.Row.ToString() : string.Empty);
            item.SubItems.Add(e.SourceDescription ?? string.Empty);
            item.SubItems.Add(e.Message);
            lvMessages.Items.Add(item);
            item.EnsureVisible();
        }

        /// <summary>
        /// Asks whether unsaved changes may be dropped.
        /// </summary>
        private bool MayDiscard()
        {
            if (!m_IsDirty)
            {
                return true;
            }
            // Only Yes allows the changes to be dropped; No cancels the caller's action.
            return MessageBox.Show(RM.GetString("frmMain_1001"), Config.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        private void menuNew_Click(object sender, EventArgs e)
        {
            if (MayDiscard())
            {
                NewDefinition();
            }
        }

        private void menuOpen_Click(object sender, EventArgs e)
        {
            if (!MayDiscard())
            {
                return;
            }
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = RM.GetString("frmMain_1002");
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                OpenDefinition(dlg.FileName);
            }
        }

        private void menuSave_Click(object sender, EventArgs e)
        {
            // A flow without a file name goes through Save As. The dirty flag clears only when
            // Save returns true.
            if (m_Flow.FileName.Length == 0)
            {
                menuSaveAs_Click(sender, e);
            }
            else if (m_Flow.Save(m_Flow.FileName))
            {
                m_IsDirty = false;
                UpdateTitle();
            }
        }

        private void menuSaveAs_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = RM.GetString("frmMain_1002");
            dlg.DefaultExt = "fhd";
            // Short-circuiting skips Save when the dialog is cancelled.
            if (dlg.ShowDialog(this) == DialogResult.OK && m_Flow.Save(dlg.FileName))
            {
                m_IsDirty = false;
                UpdateTitle();
            }
        }

        private void menuSteps_Click(object sender, EventArgs e)
        {
            frmModifySteps dlg = new frmModifySteps();
            dlg.Flow = m_Flow;
            // Only OK sets the dirty flag, but the views are refreshed after any result.
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                m_IsDirty = true;
            }
            ShowStep();
        }

        private void menuRun_Click(object sender, EventArgs e)
        {
            Run(false);
        }

        private void menuTest_Click(object sender, EventArgs e)
        {
            Run(true);
        }

        /// <summary>
        /// Runs the definition on a worker thread, so that debug stops can show their dialog; a test run
        /// writes to the adapters' test output and stops at breakpoints. Then the write adapters show their results.
        /// </summary>
        public void Run(bool test)
        {
            lvMessages.Items.Clear();
            // OnlyTest and ShowResult are static on BaseAdapter, so they apply to every adapter in
            // this run.
            BaseAdapter.OnlyTest = test;
            Fitter fitter = new Fitter(m_Flow);
            BaseAdapter.ShowResult = m_Flow.RunProperties.ShowResult;
            // Several steps, a step with several read or write adapters, or an adapter that only works with mass data, run in mass data mode.
            fitter.AdapterWork = AdapterWork.Memory;
            // The mode starts as Memory, and any single condition switches it to Massdata.
            // Steps.Count > 1 is checked only inside the adapter loops. For example, one step with
            // one read and one write adapter that both handle Memory stays Memory. A second read
            // adapter, or a second step with adapters, switches the mode.
            foreach (Step step in m_Flow.Steps)
            {
                if (step.DefinitionRead.Adapters.Count > 1 || step.DefinitionWrite.Adapters.Count > 1) fitter.AdapterWork = AdapterWork.Massdata;
                foreach (BaseAdapter adapter in step.DefinitionRead.Adapters)
                {
                    if (m_Flow.Steps.Count > 1 || adapter.HandleWork == AdapterWork.Massdata) fitter.AdapterWork = AdapterWork.Massdata;
                }
                foreach (BaseAdapter adapter in step.DefinitionWrite.Adapters)
                {
                    if (m_Flow.Steps.Count > 1 || adapter.HandleWork == AdapterWork.Massdata) fitter.AdapterWork = AdapterWork.Massdata;
                }
            }
            fitter.Message += new FHMessageEvent(this.OnMessage);
            Exception error = null;
            // The exception is stored and read after the thread has ended, so failures in
            // InitDefinition or DoWork are reported on the UI thread.
            Thread worker = new Thread(delegate ()
            {
                try
                {
                    fitter.InitDefinition();
                    fitter.DoWork(-1);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            // The worker needs the STA apartment to open windows.
            worker.SetApartmentState(ApartmentState.STA);
            worker.Start();
            // The UI thread waits in 20 ms turns while it keeps processing messages. This lets
            // messages posted from OnMessage appear during the run.
            while (worker.IsAlive)
            {
                Application.DoEvents();
                worker.Join(20);
            }
            fitter.Message -= new FHMessageEvent(this.OnMessage);
            if (error != null)
            {
                // A failed run appears as one Error message and skips the result display.
                FHMessageEventArgs args = new FHMessageEventArgs();
                args.MessageType = FHMessageType.Error;
                args.Message = error.Message;
                OnMessage(this, args);
                return;
            }
            if (!BaseAdapter.ShowResult) return;
            foreach (BaseAdapter adapter in m_Flow.DefinitionWrite.Adapters)
            {
                adapter.ShowResults(false);
            }
        }

        private void menuLayerDescription_Click(object sender, EventArgs e)
        {
            designPanel.ShowLayerDescription();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Cancelling keeps the window open when the user declines to drop changes, and base
            // then raises FormClosing with that decision.
            e.Cancel = !MayDiscard();
            base.OnFormClosing(e);
        }

        private ToolStripMenuItem AddMenu(ToolStripMenuItem parent, string text, EventHandler click, Keys keys)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text, null, click);
            item.ShortcutKeys = keys;
            parent.DropDownItems.Add(item);
            return item;
        }

        /// <summary>
        /// The filling design panel is added first and the menu last. Windows Forms docks controls
        /// in reverse order of adding, so the edge controls take their space first and the panel
        /// fills what remains.
        /// </summary>
        private void InitializeComponent()
        {
            this.menu = new MenuStrip();
            this.palette = new FHTabControl();
            this.treeRead = new FHTreeView();
            this.treeWrite = new FHTreeView();
            this.designPanel = new FHDesignPanel();
            this.lvMessages = new ListView();

            ToolStripMenuItem file = new ToolStripMenuItem(RM.GetString("frmMain_1003"));
            AddMenu(file, RM.GetString("frmMain_1004"), new EventHandler(this.menuNew_Click), Keys.Control | Keys.N);
            AddMenu(file, RM.GetString("frmMain_1005"), new EventHandler(this.menuOpen_Click), Keys.Control | Keys.O);
            AddMenu(file, RM.GetString("frmMain_1006"), new EventHandler(this.menuSave_Click), Keys.Control | Keys.S);
            AddMenu(file, RM.GetString("frmMain_1007"), new EventHandler(this.menuSaveAs_Click), Keys.None);
            AddMenu(file, RM.GetString("frmMain_1008"), delegate { this.Close(); }, Keys.Alt | Keys.F4);
            ToolStripMenuItem definition = new ToolStripMenuItem(RM.GetString("frmMain_1014"));
            AddMenu(definition, RM.GetString("frmMain_1015"), new EventHandler(this.menuSteps_Click), Keys.None);
            AddMenu(definition, RM.GetString("frmMain_1016"), new EventHandler(this.menuRun_Click), Keys.F5);
            AddMenu(definition, RM.GetString("frmMain_1017"), new EventHandler(this.menuTest_Click), Keys.Shift | Keys.F5);
            // Copy, paste and the layer settings are on the design page's own menus; the layer
            // description has no other caller.
            AddMenu(definition, RM.GetString("frmMain_1013"), new EventHandler(this.menuLayerDescription_Click), Keys.None);
            this.menu.Items.AddRange(new ToolStripItem[] { file, definition });

            this.palette.Dock = DockStyle.Top;
            this.palette.Height = 90;

            // The read tree stands left of the page and joins its pipes at its right edge.
            this.treeRead.Dock = DockStyle.Left;
            this.treeRead.Width = 220;
            this.treeRead.RightToLeft = RightToLeft.Yes;
            this.treeRead.RightToLeftLayout = true;
            this.treeRead.DefinitionChanged += new DefinitionChangedEvent(this.OnDefinitionChanged);
            this.treeWrite.Dock = DockStyle.Right;
            this.treeWrite.Width = 220;
            this.treeWrite.DefinitionChanged += new DefinitionChangedEvent(this.OnDefinitionChanged);
            this.designPanel.Dock = DockStyle.Fill;
            this.designPanel.DefinitionChanged += new DefinitionChangedEvent(this.OnDefinitionChanged);

            this.lvMessages.Dock = DockStyle.Bottom;
            this.lvMessages.Height = 110;
            this.lvMessages.View = View.Details;
            this.lvMessages.FullRowSelect = true;
            this.lvMessages.Columns.Add(RM.GetString("frmMain_1018"), 70);
            this.lvMessages.Columns.Add(RM.GetString("frmMain_1019"), 50);
            this.lvMessages.Columns.Add(RM.GetString("frmMain_1020"), 150);
            this.lvMessages.Columns.Add(RM.GetString("frmMain_1021"), 600);

            this.Controls.Add(this.designPanel);
            this.Controls.Add(this.treeRead);
            this.Controls.Add(this.treeWrite);
            this.Controls.Add(this.lvMessages);
            this.Controls.Add(this.palette);
            this.Controls.Add(this.menu);
            this.MainMenuStrip = this.menu;
            this.ClientSize = new Size(1100, 720);
            this.ShowInTaskbar = true;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Name = "frmMain";
        }
    }
}
