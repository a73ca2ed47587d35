/*
 * Shows a Flow as a tabbed design surface, with one FHDesignPage per layer. Setting Flow, or
 * confirming the layer dialog, clears every tab, rebuilds the pages from flow.Layers in
 * AddLayerPages, then runs RecalcLayerHeaterObejctCross. That method moves heaters and pipes whose
 * layer is gone to the first layer, empties every page and fills only the selected page with its
 * heaters. While bAutoChange is true, tab selection events are ignored, so a rebuild does not
 * trigger recalculation partway through. The previously selected layer is reselected by its ID
 * once the rebuild is done.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

using TelveRio.Core;
using TelveRio.Core.Controls;
using TelveRio.Core.Heater;

namespace TelveRio.Core.Controls
{
	/// <summary>
	/// Design surface with one tab page per layer.
	/// </summary>
	public class FHDesignPanel : UserControl
	{
		private Flow flow;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TabControl tabControl1;
		/// <summary>
		/// While true, tabControl1_SelectedIndexChanged does nothing; it is raised only around
		/// rebuilds and construction.
		/// </summary>
		private bool bAutoChange = true;

		public FHDesignPanel()
		{
			// Raised while InitializeComponent runs, which sets the tab control's SelectedIndex
			// before the panel is ready.
			bAutoChange		= true;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			bAutoChange		= false;

		}

		/// <summary>
		/// Replaces all pages with one page bound to Flow; the page gets no LayerID, no name and no
		/// DefinitionChanged forwarding.
		/// </summary>
		public void AddPage()
		{
	

			tabControl1.SelectedIndex = -1;
			tabControl1.TabPages.Clear();

			FHDesignPage dp = new FHDesignPage();
			dp.Flow = this.Flow;

			tabControl1.TabPages.Add( dp);
		}

		/// <summary>
		/// Getter/setter for flow file.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Flow Flow
		{
			get
			{
				return flow;
			}
			set
			{
				bAutoChange = true;


				flow = value;

				// Remember the selected layer from the old pages, falling back to the new flow's
				// first layer; if that ID is missing from the new flow, the loop below selects
				// nothing.
				Guid layer = GetDefaultLayer();
				if (this.SelectedTab != null)
				{
					layer = this.SelectedTab.LayerID;
				}
	

				// No page stays selected while the pages go: under Mono, a focus leaving a removed page
				// makes the tab control read the selected page, which is gone.
				tabControl1.SelectedIndex = -1;
				tabControl1.TabPages.Clear();
	
				AddLayerPages();
			
			

				RecalcLayerHeaterObejctCross();
				// Cleared before the reselect below, so selecting the remembered page runs the
				// handler, which fills that page again and raises SelectedIndexChanged.
				bAutoChange = false;

				foreach( TabPage tp in tabControl1.TabPages)
				{
					FHDesignPage dp =(FHDesignPage)tp;

					if(dp.LayerID == layer)
					{
						this.SelectedTab = dp;
						break;
					}
				}
	
			}
		}

		/// <summary>
		/// A user-driven selection rebuilds the canvas for the newly selected layer, invalidates
		/// the designer and notifies listeners; nothing happens when no page is selected.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(bAutoChange == false)
			{
				if(this.SelectedTab!=null)
				{
		
					RecalcLayerHeaterObejctCross();
					
					Config.InvalidateDesigner();

					OnSelectedIndexChanged();
	
				}			
			}			
		}

		/// <summary>
		/// Only a right click opens the menu, which has a single item that leads to
		/// ShowLayerConfig; the tab control fills the panel from (0,0), so its click point also
		/// works as a panel coordinate.
		/// </summary>
		private void tabControl1_MouseDown(object sender, MouseEventArgs e)
		{
			if(e.Button != MouseButtons.Right)
			{
				return;
			}

			ContextMenu cm = new ContextMenu();

			cm.MenuItems.Add(RM.GetString("FHDesignTab_1000"), new EventHandler(this.OnProperties));
			

			cm.Show(this, e.Location);

			
		}

		//Properties
		private void OnProperties (object sender, System.EventArgs e)
		{
			ShowLayerConfig();
		}

		/// <summary>
		/// Null when there are no pages; the cast requires every page to be an FHDesignPage.
		/// </summary>
		public FHDesignPage SelectedTab
		{
			get
			{
				if(tabControl1.TabPages.Count == 0) { return null; }

				return (FHDesignPage)tabControl1.SelectedTab;
			}
			set
			{
				tabControl1.SelectedTab = value;
			}
		}


		/// <summary>
		/// Brings the heater's layer to the front before its checkpoint view is shown. The tab
		/// index is taken as the layer's position in heater.FlowObject.Layers, which matches
		/// because AddLayerPages appends pages in layer order; for layers [A, B, C] and a heater on
		/// C, index 2 is selected.
		/// </summary>
		public void FHDebugHeaterStart(BaseHeater heater)
		{


			if (heater == null) { return; }
			if (heater.HeaterControl == null) { return; }

			if (Config.ActiveLayer != heater.Layer)
			{



				int index = 0;
				foreach (Layer l in heater.FlowObject.Layers)
				{
					if (l.ID == heater.Layer)
					{
						break;
					}
					index++;

				}

				this.SelectdIndex = index;


				// Repaints right away, so the newly selected page is drawn before the checkpoint
				// view is set.
				this.Refresh();


			}


			heater.HeaterControl.FHSetCheckPointView();

		
		}

		public void FHDebugHeaterEnd(BaseHeater heater)
		{
			if(heater == null) { return; }
			if(heater.HeaterControl == null) { return; }


			heater.HeaterControl.FHDebugHeaterEnd();

		}

	
		/// <summary>
		/// Unlike SelectedLayerIndex, this one can be set; setting it raises the tab control's
		/// selection event and so the handler above.
		/// </summary>
		public int SelectdIndex
		{
			get
			{
				return tabControl1.SelectedIndex;
			}
			set
			{
				tabControl1.SelectedIndex = value;
			}
		}

		#region Event: DefinitionChanged
		/// <summary>
		/// Occurs when the definition has changed.
		/// </summary>
		public event DefinitionChangedEvent DefinitionChanged;

		/// <summary>
		/// Passes a page's change on unaltered, keeping the page as sender.
		/// </summary>
		private void panel_DefinitionChanged(object sender, FHDefinitionChangedEventArgs e)
		{
			if(DefinitionChanged != null)
			{
				DefinitionChanged(sender, e);
			}
		}



		/// <summary>
		/// Raised by this panel's own dialogs, with Change set to true.
		/// </summary>
		private void OnDefinitionChanged()
		{
			if(DefinitionChanged != null)
			{
				FHDefinitionChangedEventArgs e = new FHDefinitionChangedEventArgs();
				e.Change = true;

				DefinitionChanged(this, e);
			}
		}

		public event EventHandler SelectedIndexChanged;
	


		private void OnSelectedIndexChanged()
		{
			if(SelectedIndexChanged != null)
			{
				EventArgs e = new EventArgs();

				SelectedIndexChanged(this, e);
			}
		}
	
		#endregion




		public void ShowLayerDescription()
		{
			if(SelectedTab == null)
			{
				return;
			}

			FHDesignPage page = SelectedTab;

			frmLayerDescription dlg = new frmLayerDescription();
			dlg.Flow = this.Flow;
			dlg.ActiveLayer = page.LayerID;

			// DefinitionChanged fires only when the dialog is confirmed.
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				OnDefinitionChanged();
			}
		}

		public int SelectedLayerIndex
		{
			get
			{
				return tabControl1.SelectedIndex;
			}
		}

		public void ShowLayerConfig()
		{
			// The current layer is remembered so that it can be selected again after the pages are
			// rebuilt.
			Guid layer = GetDefaultLayer();

			if(SelectedTab != null)
			{
				layer = SelectedTab.LayerID;
			}

			frmLayerConfig dlg = new frmLayerConfig();
			dlg.Flow = this.Flow;

			if(dlg.ShowDialog() == DialogResult.OK)
			{
				// No bAutoChange guard here, so selection changes during the rebuild can run the
				// handler.
				tabControl1.SelectedIndex = -1;
				tabControl1.TabPages.Clear();

				AddLayerPages();


				RecalcLayerHeaterObejctCross();
	
				OnDefinitionChanged();
			}
		

			// Runs on cancel too; if the remembered layer was deleted, this loop selects no page.
			foreach( TabPage tp in tabControl1.TabPages)
			{
				FHDesignPage dp = (FHDesignPage)tp;

				if(dp.LayerID == layer)
				{
					this.SelectedTab = dp;
					break;
				}
			}

			if(SelectedTab != null)
			{
				SelectedTab.Invalidate();
			}

		}

		/// <summary>
		/// Adds a page only for layers that have no page with the same ID, so existing pages are
		/// kept and pages of removed layers stay; callers clear the tabs first for an exact
		/// rebuild.
		/// </summary>
		public void AddLayerPages()
		{

			if(flow == null) { return; }

			// A step that was never loaded (new definition, new step) has no layer yet.
			if(flow.Layers.Count == 0) { flow.Layers.CreateDefaultLayer(); }

			foreach(Layer l in flow.Layers)
			{
				bool bExist = false;

				FHDesignPage tp = null;


				foreach(TabPage temp in tabControl1.TabPages)
				{
					tp = (FHDesignPage)temp;
					if(tp.LayerID == l.ID ) { bExist = true; break; }
				}


				if(bExist) { continue; }

				tp = new FHDesignPage();
				tp.Flow = flow;
				tp.LayerID = l.ID;

				
				tp.Text = l.Name;
				// Page edits reach this panel's DefinitionChanged subscribers through
				// panel_DefinitionChanged.
				tp.DefinitionChanged += new DefinitionChangedEvent(this.panel_DefinitionChanged);
	
				tabControl1.TabPages.Add(tp);
			}

			
		}

		/// <summary>
		/// Does nothing at all when no page is selected, so neither the layer repair nor the canvas
		/// fill runs then. For layers [A, B], a heater or pipe that points to a deleted layer C is
		/// moved to A.
		/// </summary>
		private void RecalcLayerHeaterObejctCross()
		{
			if(this.SelectedTab == null){return;}

			//search heater with non existing layer and set layer to first layer in collection

			foreach(BaseHeater heater in this.Flow.Heaters)
			{
				bool layerExsist = false;

				foreach(Layer layer in this.Flow.Layers)
				{
					if(layer.ID == heater.Layer)
					{
						layerExsist = true;
						break;
					}
				}

				if(layerExsist == false)
				{
					heater.Layer = GetDefaultLayer();
				}
			}


			//serach pipe with non existing layer and set layer to first layer in cokkection

			foreach(Pipe pipe in this.Flow.Pipes)
			{
				bool layerExsist = false;

				foreach(Layer layer in this.Flow.Layers)
				{
					if(layer.ID == pipe.Layer)
					{
						layerExsist = true;
						break;
					}
				}	

				if(layerExsist == false)
				{
					pipe.Layer = GetDefaultLayer();
				}

			}





			//clear canvas

			foreach(TabPage tp in this.tabControl1.TabPages)
			{
				FHDesignPage dp = (FHDesignPage)tp;

				dp.Controls.Clear();

			}

			//fill canvas
			Config.ActiveLayer= this.SelectedTab.LayerID;
			foreach(BaseHeater heater in this.Flow.Heaters)
			{
				if(this.SelectedTab.LayerID == heater.Layer)
				{			
					this.SelectedTab.AddHeater(heater);
				}
			}
			// Scroll bars are set up after the heaters are added, so they can fit the filled page.
			this.SelectedTab.InitScrollBars();
		}

		/// <summary>
		/// The first layer's ID, or Guid.Empty when there is no flow or it has no layers.
		/// </summary>
		private Guid GetDefaultLayer()
		{
			if(	(this.Flow !=null) &&
				(this.Flow.Layers !=null) &&
				(this.Flow.Layers.Count > 0))
			{
				return this.Flow.Layers[0].ID;
			}

			return Guid.Empty;
		}

		#region Clipboard functions 

		/// <summary>
		/// The clipboard methods pass the call to the selected page; with no page selected they do
		/// nothing or return false.
		/// </summary>
		public void SelectedObjectsCopy()
		{
			if (tabControl1.SelectedTab == null) { return; }
			FHDesignPage currentPage = (FHDesignPage)tabControl1.SelectedTab;
			currentPage.SelectedObjectsCopy();
		}

		public void SelectedObjectsInsert()
		{
			if (tabControl1.SelectedTab == null) { return; }
			FHDesignPage currentPage = (FHDesignPage)tabControl1.SelectedTab;
			// Pasted objects are placed at the page origin (0,0).
			currentPage.SelectedObjectsInsert(new Point(0, 0), true);
		}

		public bool ClipboardDataAvailable()
		{
			if (tabControl1.SelectedTab == null) { return false; }
			FHDesignPage currentPage = (FHDesignPage)tabControl1.SelectedTab;
			return currentPage.ClipboardDataAvailable();
		}
		
		public bool SelectedObjectAvailable()
		{
			if (tabControl1.SelectedTab == null) { return false; }
			FHDesignPage currentPage = (FHDesignPage)tabControl1.SelectedTab;
			return currentPage.SelectedObjectsAvailable();
		}

		#endregion








		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Alignment = System.Windows.Forms.TabAlignment.Bottom;
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(524, 323);
			this.tabControl1.TabIndex = 0;
			this.tabControl1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tabControl1_MouseDown);
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// FHDesignPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tabControl1);
			this.Name = "FHDesignPanel";
			this.Size = new System.Drawing.Size(524, 323);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
