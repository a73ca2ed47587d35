/*
 * A tab page that works as the canvas for one layer of a flow designer. It hosts heater controls,
 * draws pipes between heaters and the tree-node fields shown along its left and right edges, and
 * handles selection, panning, clipboard copy and paste, drag-and-drop and moving objects between
 * layers. Scrolling is done by hand: the scroll bar values are mirrored in scrollX and scrollY,
 * and ApplyScrollOffset shifts child control locations by the difference from lastScrollX and
 * lastScrollY, so those two pairs must move together. The mouse handlers share mouseIsDown,
 * isDragging and the selection points, and OnPaint reads the same state to draw the rubber band,
 * the pipes and the input-number badges. Most handlers read Flow without a null check, so Flow and
 * LayerID must be assigned before the page takes input.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using TelveRio.Core;
using TelveRio.Core.Heater;
using System.ComponentModel;
using System.Media;
using System.Xml;

namespace TelveRio.Core.Controls
{
	/// <summary>
	/// Every heater and pipe carries a Layer guid, and the Flow object is shared by all layer
	/// pages. Only items whose Layer equals this page's LayerID are drawn, hit-tested, rubber-band
	/// selected or scrolled here. Marking, bold state and deletion, however, work across all layers
	/// of the flow.
	/// </summary>
	public class FHDesignPage : TabPage
	{
		/// <summary>
		/// The visibility setters replace both scroll bar fields with new instances whenever size
		/// or position stop matching the page. Always reach the bars through these fields and never
		/// through a saved reference.
		/// </summary>
		private HScrollBar horizontalScrollBar = new HScrollBar();
		private VScrollBar verticalScrollBar = new VScrollBar();
		/// <summary>
		/// Set while scroll bars are rebuilt or the page is initialised, so the Scroll and Resize
		/// handlers do not run again in the middle of that work.
		/// </summary>
		private bool isUpdating = false;
		/// <summary>
		/// The rubber-band corners in client coordinates. selectionEnd being empty, (0,0), means no
		/// rectangle is shown or tested.
		/// </summary>
		private Point selectionStart = new Point();
		private Point selectionEnd = new Point();
		/// <summary>
		/// Static, so every page shares one value. It is added to a tree node's Bounds.Top to turn
		/// it into a y coordinate on this page, and CalibrateTreeNodeOffset adjusts it once.
		/// </summary>
		private static int treeNodeOffsetY = 62;
		/// <summary>
		/// The scroll position whose offset the controls currently reflect. ApplyScrollOffset moves
		/// controls by scrollX/scrollY minus these values.
		/// </summary>
		private int lastScrollX = 0;
		private int lastScrollY = 0;
		private Guid layerId = Guid.Empty;
		/// <summary>
		/// The pipe under the cursor while nothing is selected. It is held bold as a hover
		/// highlight.
		/// </summary>
		private Pipe hoverPipe = null;
		/// <summary>
		/// Copied from hoverPipe when the context menu opens, so DeletePipe_Click and
		/// InsertClone_Click act on that pipe even after hoverPipe is cleared or changed.
		/// </summary>
		private Pipe contextMenuPipe = null;
		private bool mouseIsDown = false;
		private bool isDragging = false;
		/// <summary>
		/// Rebuilt from the system clipboard by every LoadClipboardData call. The array is null
		/// when the clipboard holds no usable heater section.
		/// </summary>
		private BaseHeater[] clipboardHeaters = null;
		private Pipe[] clipboardPipes = null;
		/// <summary>
		/// The last mouse position of a Ctrl-drag. Each move scrolls by the difference from it,
		/// then stores the new position.
		/// </summary>
		private int panStartX = 0;
		private int panStartY = 0;
		/// <summary>
		/// Static, so the tree-node offset is calibrated once for all pages, not once per page.
		/// </summary>
		private static bool treeNodeOffsetCalibrated = false;
		private Flow flow = null;
		private int scrollY = 0;
		private int scrollX = 0;
		/// <summary>
		/// Content bounds found by CalcScrollBars. They start as the page rectangle and grow to
		/// take in this layer's heater controls.
		/// </summary>
		private int contentMaxX = 0;
		private int contentMaxY = 0;
		private int contentMinX = 0;
		private int contentMinY = 0;
		/// <summary>
		/// Backing flags for HorizontalScrollBarVisible and VerticalScrollBarVisible.
		/// CalcScrollBars writes them directly, then assigns each property to itself to apply them.
		/// </summary>
		private bool horizontalScrollVisible = false;
		private bool verticalScrollVisible = false;
		private IContainer components = null;

		#region constructor

		public FHDesignPage()
		{
			Init();
		}

		public FHDesignPage(IContainer container)
		{
			container.Add(this);

			Init();
		}

		/// <summary>
		/// Shared set-up for both constructors. isUpdating stays true for the whole method, so
		/// resize events raised while the page is built skip the scroll recalculation.
		/// </summary>
		private void Init()
		{
			isUpdating = true;
			this.InitializeComponent();
			this.DoubleBuffered = true;

			// Setting Parent adds each bar to Controls. InitScrollBars adds them again later and
			// brings them in front of the heater controls.
			horizontalScrollBar.Parent = this;
			horizontalScrollBar.SmallChange = 10;
			horizontalScrollBar.LargeChange = 150;
			horizontalScrollBar.Scroll += new ScrollEventHandler(horizontalScrollBar_Scroll);

			verticalScrollBar.Parent = this;
			verticalScrollBar.SmallChange = 10;
			verticalScrollBar.LargeChange = 150;
			verticalScrollBar.Scroll += new ScrollEventHandler(verticalScrollBar_Scroll);

			this.AllowDrop = true;
			this.AutoScroll = false;
			// In debug mode the page is white, and OnPaint also skips the direction arrows.
			if (Config.BinsIchImDebugMode)
			{
				this.BackColor = Color.White;
			}
			else
			{
				this.BackColor = Color.DarkGray;
			}

			// Only heater drags are accepted. DragOver chooses the cursor effect and DragDrop
			// carries out the matching action.
			this.DragOver += new DragEventHandler(FHDesignPage_DragOver);
			this.DragDrop += new DragEventHandler(FHDesignPage_DragDrop);

			this.MouseWheel += new MouseEventHandler(FHDesignPage_MouseWheel);
			this.Resize += new EventHandler(FHDesignPage_Resize);
			this.MouseDown += new MouseEventHandler(FHDesignPage_MouseDown);
			this.MouseUp += new MouseEventHandler(FHDesignPage_MouseUp);
			this.MouseMove += new MouseEventHandler(FHDesignPage_MouseMove);
			this.KeyDown += new KeyEventHandler(FHDesignPage_KeyDown);
			// ControlAdded snaps each heater control as it arrives, and ControlRemoved detaches
			// the definition-change forwarding.
			this.ControlAdded += new ControlEventHandler(FHDesignPage_ControlAdded);
			this.ControlRemoved += new ControlEventHandler(FHDesignPage_ControlRemoved);

			isUpdating = false;
		}

		/// <summary>
		/// Unsubscribes a heater control as it leaves this page, for example when it moves to
		/// another layer, so its changes are no longer raised as this page's DefinitionChanged.
		/// Removing a handler that was never added has no effect.
		/// </summary>
		private void FHDesignPage_ControlRemoved(object sender, ControlEventArgs e)
		{
			if (e.Control is BaseHeaterControl)
			{
				((BaseHeaterControl)e.Control).DefinitionChanged -= new DefinitionChangedEvent(HeaterControl_DefinitionChanged);
			}
		}

		/// <summary>
		/// Every heater control added to the page is snapped to the grid. This covers pasted,
		/// dropped and AddHeater controls after their callers have set a location.
		/// </summary>
		private void FHDesignPage_ControlAdded(object sender, ControlEventArgs e)
		{
			if (e.Control != null)
			{
				if (e.Control is BaseHeaterControl)
				{
					BaseHeaterControl baseHeaterControl = (BaseHeaterControl)e.Control;
					baseHeaterControl.Location = SnapHeaterToGrid(baseHeaterControl.Location);
				}
			}
		}

		/// <summary>
		/// Example: the bar moves from 300 to 310. scrollY becomes 310 while lastScrollY is still
		/// 300, so ApplyScrollOffset moves the affected controls up by 10 px. The repaint then
		/// redraws the pipes from the controls' new positions.
		/// </summary>
		private void verticalScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			if (VerticalScrollBarVisible && !isUpdating)
			{
				isUpdating = true;
				this.scrollY = e.NewValue;
				ApplyScrollOffset();
				this.Invalidate(false);
				isUpdating = false;
			}
		}

		private void horizontalScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			if (HorizontalScrollBarVisible && !isUpdating)
			{
				isUpdating = true;
				this.scrollX = e.NewValue;
				ApplyScrollOffset();
				this.Invalidate(false);
				isUpdating = false;
			}
		}

		private void ApplyScrollOffset()
		{
			ApplyScrollOffset(false);
		}

		/// <summary>
		/// Moves this layer's heater controls against the scroll change since the last call. When
		/// any heater is marked, only marked controls move, so a Ctrl-drag with a selection moves
		/// that selection instead of panning the whole layer. The pipes follow because OnPaint
		/// computes their ends from control positions. With snapToGrid, each moved control also
		/// snaps, which MouseUp uses to settle a finished move.
		/// </summary>
		private void ApplyScrollOffset(bool snapToGrid)
		{
			// Example: scrollX 525 and lastScrollX 505 give deltaX 20, so each affected control's
			// X drops by 20.
			int deltaX = this.scrollX - this.lastScrollX;
			int deltaY = this.scrollY - this.lastScrollY;
			bool anyMarked = false;
			// Checks marks in every layer, not only this one. A marked heater on another layer
			// also limits movement here to marked controls.
			foreach (BaseHeater current in this.Flow.Heaters)
			{
				if (current.HeaterControl != null && current.HeaterControl.Marked)
				{
					anyMarked = true;
					break;
				}
			}
			foreach (Control control in this.Controls)
			{
				if (control is BaseHeaterControl)
				{
					BaseHeaterControl baseHeaterControl = (BaseHeaterControl)control;
					if (!anyMarked || baseHeaterControl.Marked)
					{
						if (baseHeaterControl.Heater.Layer == this.LayerID)
						{
							Point location = control.Location;
							if (!snapToGrid)
							{
								control.Location = new Point(location.X - deltaX, location.Y - deltaY);
							}
							else
							{
								control.Location = this.SnapHeaterToGrid(new Point(location.X - deltaX, location.Y - deltaY));
							}
						}
					}
				}
			}
			// Stores the applied position, so the next call moves controls only by new scrolling.
			// A second call with no change moves nothing.
			this.lastScrollX = this.scrollX;
			this.lastScrollY = this.scrollY;
		}

		/// <summary>
		/// Finds the content bounds, starting from (0,0,Width,Height) and extending to each snapped
		/// heater control on this layer plus a 50 px margin on the right and bottom. Example: Width
		/// 800 and a control at X 900 with width 100 give contentMaxX 1050. The range 1050 exceeds
		/// 800, so the horizontal bar shows. With SetNewValue the bar is centred at (1050-0)/2 =
		/// 525. Without it only visibility changes and the bar keeps its range.
		/// </summary>
		public void CalcScrollBars(bool SetNewValue)
		{
			isUpdating = true;
			this.contentMinX = 0;
			this.contentMinY = 0;
			this.contentMaxX = this.Width;
			this.contentMaxY = this.Height;
			// Aligning the last positions with the current ones means the re-centring below
			// changes the bar value without moving any control.
			this.lastScrollX = this.scrollX;
			this.lastScrollY = this.scrollY;
			if (this.flow != null)
			{
				foreach (BaseHeater current in this.Flow.Heaters)
				{
					if (current.Layer == this.LayerID)
					{
						if (current.HeaterControl != null)
						{
							Point pInput = SnapHeaterToGrid(current.HeaterControl.Location);
							int width = current.HeaterControl.Width;
							int height = current.HeaterControl.Height;
							if (pInput.X + width > this.contentMaxX)
							{
								this.contentMaxX = pInput.X + width + 50;
							}
							if (pInput.X < this.contentMinX)
							{
								this.contentMinX = pInput.X;
							}
							if (pInput.Y + height > this.contentMaxY)
							{
								this.contentMaxY = pInput.Y + height + 50;
							}
							if (pInput.Y < this.contentMinY)
							{
								this.contentMinY = pInput.Y;
							}
						}
					}
				}
				if (this.contentMaxX - this.contentMinX <= this.Width)
				{
					this.horizontalScrollVisible = false;
				}
				else
				{
					if (SetNewValue)
					{
						this.scrollX = (this.contentMaxX - this.contentMinX) / 2;
						// lastScrollX is set to the new centre, and SetScrollRange does not touch
						// it, so re-centring leaves the controls where they are.
						this.lastScrollX = this.scrollX;
						SetScrollRange(this.horizontalScrollBar, this.contentMinX, this.contentMaxX, this.scrollX);
					}
					this.horizontalScrollVisible = true;
				}
				if (this.contentMaxY - this.contentMinY <= this.Height)
				{
					this.verticalScrollVisible = false;
				}
				else
				{
					if (SetNewValue)
					{
						this.scrollY = (this.contentMaxY - this.contentMinY) / 2;
						this.lastScrollY = this.scrollY;
						SetScrollRange(this.verticalScrollBar, this.contentMinY, this.contentMaxY, this.scrollY);
					}
					this.verticalScrollVisible = true;
				}
				// Each property is assigned its own value so that its setter runs, showing or
				// hiding the bar and re-creating it if its size no longer fits the page.
				this.HorizontalScrollBarVisible = this.HorizontalScrollBarVisible;
				this.VerticalScrollBarVisible = this.VerticalScrollBarVisible;
				this.isUpdating = false;
			}
		}

		/// <summary>
		/// Keeps the bar's current Value as the position.
		/// </summary>
		private void SetScrollRange(ScrollBar scrollBar, int minimum, int maximum)
		{
			SetScrollRange(scrollBar, minimum, maximum, scrollBar.Value);
		}

		/// <summary>
		/// Pads the range by 100 px on each side, then widens it further if the position falls
		/// outside. The final Value assignment is therefore always in range. Example: min 0, max
		/// 1050, position 525 give range -100..1150 and value 525. The position is copied into
		/// scrollX or scrollY according to the bar type. lastScroll is left alone, so callers that
		/// must not move controls set it themselves.
		/// </summary>
		private void SetScrollRange(ScrollBar scrollBar, int minimum, int maximum, int position)
		{
			minimum -= 100;
			maximum += 100;
			if (scrollBar.Minimum < position && scrollBar.Maximum > position)
			{
				scrollBar.Value = position;
			}
			if (position > maximum)
			{
				maximum = position;
			}
			if (position < minimum)
			{
				minimum = position;
			}
			scrollBar.Minimum = minimum;
			scrollBar.Maximum = maximum;
			scrollBar.Value = position;
			if (scrollBar is VScrollBar)
			{
				this.scrollY = position;
			}
			else
			{
				this.scrollX = position;
			}
		}

		/// <summary>
		/// Call this once Flow and LayerID are set. It puts both bars over the heater controls and
		/// computes a centred initial range.
		/// </summary>
		public void InitScrollBars()
		{
			this.Controls.Add(this.verticalScrollBar);
			this.Controls.Add(this.horizontalScrollBar);
			this.verticalScrollBar.BringToFront();
			this.horizontalScrollBar.BringToFront();
			CalcScrollBars(true);
			this.Invalidate(false);
		}

		public event DefinitionChangedEvent DefinitionChanged;

		/// <summary>
		/// Without args, this sends a fresh argument object with Change set. A heater control's own
		/// args are passed through unchanged.
		/// </summary>
		private void OnDefinitionChanged(FHDefinitionChangedEventArgs args = null)
		{
			if (this.DefinitionChanged != null)
			{
				if (args == null)
				{
					args = new FHDefinitionChangedEventArgs();
					args.Change = true;
				}
				this.DefinitionChanged.Invoke(this, args);
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// IsControlKeyPressed accepts only Ctrl with no other modifier, so Ctrl+Shift+V and
		/// Ctrl+Shift+C do nothing here. Ctrl+V pastes the heaters together with their pipes at the
		/// current mouse position.
		/// </summary>
		private void FHDesignPage_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Delete:
					this.SelectedObjectsDelete();
					break;

				case Keys.Escape:
					ResetSelection();
					break;

				case Keys.V:
					if (this.IsControlKeyPressed())
					{
						this.LoadClipboardData();
						this.SelectedObjectsInsert(true);
					}
					break;

				case Keys.C:
					if (this.IsControlKeyPressed())
					{
						this.SelectedObjectsCopy();
					}
					break;
			}
		}

		/// <summary>
		/// Wheel up has a positive Delta (usually 120 per notch), which lowers scrollY, so the
		/// layer's controls move down by that amount. When the new value lies outside the bar's
		/// range, the range is widened before Value is set. An out-of-range Value would throw. The
		/// early return uses the heater count over all layers.
		/// </summary>
		private void FHDesignPage_MouseWheel(object sender, MouseEventArgs e)
		{
			if (this.Flow.Heaters.Count == 0)
			{
				return;
			}
			int newScrollY = this.verticalScrollBar.Value - e.Delta;
			if (newScrollY < this.verticalScrollBar.Minimum)
			{
				this.verticalScrollBar.Minimum = newScrollY;
				this.contentMinY = newScrollY;
			}
			if (newScrollY > this.verticalScrollBar.Maximum)
			{
				this.verticalScrollBar.Maximum = newScrollY;
				this.contentMaxY = newScrollY;
			}
			this.verticalScrollBar.Value = newScrollY;
			this.scrollY = newScrollY;
			this.ApplyScrollOffset();
			this.CalcScrollBars(false);
			this.Invalidate(false);
		}

		/// <summary>
		/// Each real resize re-centres both bars, because SetNewValue is true.
		/// </summary>
		private void FHDesignPage_Resize(object sender, EventArgs e)
		{
			if (!isUpdating)
			{
				CalcScrollBars(true);
				this.HorizontalScrollBarVisible = this.HorizontalScrollBarVisible;
				this.VerticalScrollBarVisible = this.VerticalScrollBarVisible;
				this.Invalidate(false);
			}
		}

		private void HeaterControl_DefinitionChanged(object sender, FHDefinitionChangedEventArgs e)
		{
			this.OnDefinitionChanged(e);
		}

		/// <summary>
		/// A Ctrl+left release after a drag snaps the moved controls. The scroll position already
		/// matches the last MouseMove, so the delta is zero and only the snapping happens. Any
		/// other release that was not a drag goes to ShowContextMenu, which also clears the
		/// selection on a left click outside it.
		/// </summary>
		private void FHDesignPage_MouseUp(object sender, MouseEventArgs e)
		{
			if (this.Capture)
			{
				this.Capture = false;
			}
			if (e.Button == MouseButtons.Left && this.IsControlKeyPressed())
			{
				if (this.isDragging)
				{
					this.ApplyScrollOffset(true);
					this.CalcScrollBars(false);
					this.Invalidate(false);
				}
			}
			else if (!this.isDragging)
			{
				this.ShowContextMenu(e);
			}
			this.mouseIsDown = false;
			this.isDragging = false;
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Capturing the mouse means moves and the release still arrive when the pointer leaves the
		/// page. The pan origin is recorded only when this layer has at least one heater. The loop
		/// only checks that one exists.
		/// </summary>
		private void FHDesignPage_MouseDown(object sender, MouseEventArgs e)
		{
			this.Capture = true;
			this.mouseIsDown = true;
			this.isDragging = false;
			if (e.Button == MouseButtons.Left && this.IsControlKeyPressed())
			{
				using (List<BaseHeater>.Enumerator enumerator = this.Flow.Heaters.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						BaseHeater current = enumerator.Current;
						if (current.Layer == this.LayerID)
						{
							this.panStartX = e.X;
							this.panStartY = e.Y;
							this.Cursor = Cursors.SizeAll;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns true only when a heater section could be parsed, so a clipboard holding only
		/// pipes reports false. Every call re-parses the clipboard and creates new heater objects.
		/// </summary>
		public bool ClipboardDataAvailable()
		{
			LoadClipboardData();
			if (clipboardHeaters != null) return true;
			return false;
		}

		/// <summary>
		/// Counts marked heaters across all layers. Bold pipes alone do not count.
		/// </summary>
		public bool SelectedObjectsAvailable()
		{
			if (SelectedHeaterCount <= 0) return false;
			return true;

		}

		/// <summary>
		/// Counts bold pipes across all layers. A hover highlight also makes a pipe bold, so a
		/// count of 1 may be just the hovered pipe, which is why MouseMove tests for more than one.
		/// </summary>
		public int SelectedPipeCount
		{
			get
			{
				int pipeCount = 0;
				foreach (Pipe current in this.Flow.Pipes)
				{
					if (current.Bold)
					{
						pipeCount++;
					}
				}
				return pipeCount;
			}
		}

		public int SelectedHeaterCount
		{
			get
			{
				int heaterCount = 0;
				foreach (BaseHeater current in this.Flow.Heaters)
				{
					if (current.HeaterControl != null && current.HeaterControl.Marked)
					{
						heaterCount++;
					}
				}
				return heaterCount;
			}
		}

		/// <summary>
		/// Both arrays are cleared first, so nothing from an earlier load survives. Text is parsed
		/// only if it contains one of the two section markers. It is set as the inner XML of a
		/// temporary element, so a heater section and a pipe section joined by a newline (as
		/// SelectedObjectsCopy writes them) read as one fragment.
		/// </summary>
		private void LoadClipboardData()
		{
			this.clipboardHeaters = null;
			this.clipboardPipes = null;
			if (Clipboard.ContainsData(DataFormats.UnicodeText))
			{
				object data = Clipboard.GetData(DataFormats.UnicodeText);
				if (data != null)
				{
					string text = data.ToString();
					if (text.Contains("<CopyHeaters><heater ") || text.Contains("<CopyPipes><pipe "))
					{
						XmlDocument xmlDocument = new XmlDocument();
						// With no resolver, no external entities or DTDs are fetched while the
						// clipboard text is parsed.
						xmlDocument.XmlResolver = null;
						XmlNode xmlNode = xmlDocument.CreateElement("Temp");
						try
						{
							xmlNode.InnerXml = text;
						}
						catch (Exception ex)
						{
							// After a parse error the temporary element stays empty, so both
							// lookups below find nothing and both arrays stay null.
							FHTrace.Write(ex);
						}
						XmlNode sectionNode = xmlNode.SelectSingleNode("CopyHeaters");
						if (sectionNode != null)
						{
							XmlNodeList heaterNodes = sectionNode.SelectNodes("heater");
							if (heaterNodes != null && heaterNodes.Count > 0)
							{
								List<BaseHeater> loadedHeaters = new List<BaseHeater>();
								foreach (XmlNode heaterNode in heaterNodes)
								{
									// Each heater is rebuilt as a new object with its own control,
									// sized for the design panel and already forwarding its
									// definition changes to this page.
									BaseHeater baseHeater = BaseHeater.CreateHeaterFromXmlNode(heaterNode, this.Flow, this.Flow.XML);
									if (baseHeater != null)
									{
										baseHeater.HeaterControl.SetSizeforDesignPanel();
										baseHeater.HeaterControl.DefinitionChanged += new DefinitionChangedEvent(this.HeaterControl_DefinitionChanged);
										loadedHeaters.Add(baseHeater);
									}
								}
								// The heater array stays null when no node produced a heater.
								if (loadedHeaters.Count != 0)
								{
									this.clipboardHeaters = loadedHeaters.ToArray();
								}
							}
						}
						sectionNode = xmlNode.SelectSingleNode("CopyPipes");
						if (sectionNode != null)
						{
							XmlNodeList pipeNodes = sectionNode.SelectNodes("pipe");
							if (pipeNodes != null && pipeNodes.Count > 0)
							{
								List<Pipe> loadedPipes = new List<Pipe>();
								foreach (XmlNode pipeNode in pipeNodes)
								{
									// Pipes are loaded as plain objects bound to the temporary
									// document. SelectedObjectsInsert later remaps their ends to
									// the pasted heaters' new IDs.
									Pipe pipe = new Pipe();
									pipe.XML = xmlDocument;
									pipe.LoadXML(pipeNode);
									loadedPipes.Add(pipe);
								}
								this.clipboardPipes = loadedPipes.ToArray();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs for any mouse button when the release was not a drag, so a left click also uses the
		/// selection test. A click inside the rubber band counts this layer's marked heaters and
		/// bold pipes. A click outside clears the selection. Only right clicks go on to build and
		/// show the menu. With no rubber band the rectangle is empty at the origin, and
		/// Rectangle.Contains is then false.
		/// </summary>
		private void ShowContextMenu(MouseEventArgs mouseEventArgs)
		{
			int markedHeaterCount = 0;
			int boldPipeCount = 0;
			if (!this.Focused)
			{
				this.Focus();
			}
			this.LoadClipboardData();
			// Saved before hoverPipe may be cleared below, so the pipe commands act on the pipe
			// that was under the cursor.
			this.contextMenuPipe = this.hoverPipe;
			ContextMenu contextMenu = new ContextMenu();
			int x = Math.Min(this.selectionStart.X, this.selectionEnd.X);
			int y = Math.Min(this.selectionStart.Y, this.selectionEnd.Y);
			int width = Math.Max(this.selectionStart.X, this.selectionEnd.X) - x;
			int height = Math.Max(this.selectionStart.Y, this.selectionEnd.Y) - y;
			Rectangle rectangle = new Rectangle(x, y, width, height);
			bool isInSelection = false;
			if (rectangle.Contains(new Point(mouseEventArgs.X, mouseEventArgs.Y)))
			{
				foreach (BaseHeater current in this.Flow.Heaters)
				{
					if (current.Layer == this.layerId && current.HeaterControl != null && current.HeaterControl.Marked)
					{
						markedHeaterCount++;
					}
				}
				foreach (Pipe pipe in this.Flow.Pipes)
				{
					if (pipe.Layer == this.layerId && pipe.Bold)
					{
						boldPipeCount++;
					}
				}
				if (markedHeaterCount != 0)
				{
					contextMenu.MenuItems.Add(RM.GetString("FHDesignPage_1008"), new EventHandler(this.Copy_Click));
				}
				if (markedHeaterCount != 0 || boldPipeCount != 0)
				{
					isInSelection = true;
				}
				// Hover is dropped when the selection holds heaters or more than one bold pipe. A
				// single bold pipe without heaters is taken to be the hovered pipe, so the
				// pipe-specific entries stay available.
				if (markedHeaterCount != 0 || boldPipeCount > 1)
				{
					this.hoverPipe = null;
				}
			}
			else
			{
				ResetSelection();
			}
			if (mouseEventArgs.Button != MouseButtons.Right)
			{
				return;
			}

			// The paste entries appear only over empty space: clipboard heaters present, no pipe
			// under the cursor, and no click inside a selection. The entry without pipes is added
			// only when the clipboard also holds pipes.
			if (this.clipboardHeaters != null && this.hoverPipe == null && !isInSelection)
			{
				contextMenu.MenuItems.Add(RM.GetString("FHDesignPage_1007"), new EventHandler(this.Paste_Click));
				if (this.clipboardHeaters != null && this.clipboardPipes != null)
				{
					contextMenu.MenuItems.Add(RM.GetString("FHDesignPage_1011"), new EventHandler(this.PasteWithoutPipes_Click));
				}
			}
			if (markedHeaterCount != 0 || boldPipeCount != 0)
			{
				if (markedHeaterCount != 0)
				{
					contextMenu.MenuItems.Add(RM.GetString("FHDesignPage_1010"), new EventHandler(this.Cut_Click));
				}
				contextMenu.MenuItems.Add(RM.GetString("FHDesignPage_1009"), new EventHandler(this.Delete_Click));
			}
			if (this.hoverPipe != null || isInSelection)
			{
				if (this.hoverPipe != null)
				{
					contextMenu.MenuItems.Add("-");
					contextMenu.MenuItems.Add(RM.GetString("FHDesignPage_1000"), new EventHandler(this.InsertClone_Click));
				}
				contextMenu.MenuItems.Add("-");
				// The layer submenu lists every layer except this one, with each layer's Guid in
				// Tag for MoveToLayer_Click. It appears only when the flow has more than one
				// layer.
				if (this.Flow.Layers.Count > 1)
				{
					MenuItem menuItem = new MenuItem(RM.GetString("FHDesignPage_1004"));
					foreach (Layer layer in this.Flow.Layers)
					{
						if (layer.ID != this.layerId)
						{
							MenuItem layerMenuItem = new MenuItem(layer.Name, new EventHandler(this.MoveToLayer_Click));
							layerMenuItem.Tag = layer.ID;
							menuItem.MenuItems.Add(layerMenuItem);
						}
					}
					contextMenu.MenuItems.Add(menuItem);
				}
				contextMenu.MenuItems.Add(RM.GetString("FHDesignPage_1003"), new EventHandler(this.MoveToNewLayer_Click));
				if (this.hoverPipe != null)
				{
					contextMenu.MenuItems.Add("-");
					contextMenu.MenuItems.Add(RM.GetString("FHDesignPage_1001"), new EventHandler(this.DeletePipe_Click));
				}
			}
			contextMenu.MenuItems.Add(RM.GetString("FHDesignPage_1012"), new EventHandler(this.SelectAll_Click));
			contextMenu.MenuItems.Add("-");
			contextMenu.MenuItems.Add(RM.GetString("FHDesignPage_1005"), new EventHandler(this.LayerConfig_Click));
			contextMenu.Show(this, mouseEventArgs.Location);
		}

		/// <summary>
		/// Clears marks and bold state in every layer, not only this page's, then removes the
		/// rubber band.
		/// </summary>
		public void ResetSelection()
		{
			foreach (BaseHeater current in this.Flow.Heaters)
			{
				if (current.HeaterControl != null)
				{
					current.HeaterControl.Marked = false;
				}
			}
			this.Flow.Pipes.ClearBold();
			this.ResetSelectionArea();
		}

		/// <summary>
		/// Always repaints. The points are reset only when a rubber band exists.
		/// </summary>
		public void ResetSelectionArea()
		{
			if (!this.selectionEnd.IsEmpty)
			{
				this.selectionStart = default(Point);
				this.selectionEnd = default(Point);
			}
			this.Invalidate();
		}

		/// <summary>
		/// Marks everything on this layer. It also sets the rubber band to the whole page, so a
		/// following right click anywhere counts as inside the selection and gets the selection
		/// menu.
		/// </summary>
		private void SelectAll_Click(object sender, EventArgs e)
		{
			ResetSelection();
			foreach (Pipe current in this.Flow.Pipes)
			{
				if (current.Layer == this.LayerID)
				{
					current.Bold = true;
				}
			}
			foreach (BaseHeater heater in this.Flow.Heaters)
			{
				if (heater.Layer == this.LayerID)
				{
					if (heater.HeaterControl != null)
					{
						heater.HeaterControl.Marked = true;
					}
				}
			}
			this.selectionStart = new Point(0, 0);
			this.selectionEnd = new Point(this.Width, this.Height);
		}

		private void LayerConfig_Click(object sender, EventArgs e)
		{
			((FHDesignPanel)base.Parent.Parent).ShowLayerConfig();
		}

		/// <summary>
		/// Creates a heater of type HClone at the mouse position and splices it into the pipe saved
		/// when the menu opened.
		/// </summary>
		private void InsertClone_Click(object sender, EventArgs e)
		{
			this.CreateHeaterInPipe(typeof(HClone), this.contextMenuPipe, null);
			this.Invalidate(false);
		}

		public void SelectedObjectsSwitchToNewLayer()
		{
			this.SelectedObjectsSwitchToLayer(Guid.Empty);
		}

		/// <summary>
		/// Guid.Empty asks for a new layer. Its name uses the layer count plus one (two layers give
		/// "New Layer 3"), and the panel adds a page for it. Marked heaters from any layer and all
		/// bold pipes are moved. MoveToLayer also pulls along every heater and pipe connected to
		/// them. The hovered pipe is moved only when no pipe was bold.
		/// </summary>
		public void SelectedObjectsSwitchToLayer(Guid lID)
		{
			if (lID == Guid.Empty)
			{
				int layerNumber = this.Flow.Layers.Count + 1;
				Layer layer = new Layer();
				layer.ID = Guid.NewGuid();
				layer.Name = "New Layer " + layerNumber.ToString();
				this.Flow.Layers.Add(layer);
				((FHDesignPanel)base.Parent.Parent).AddLayerPages();
				lID = layer.ID;
			}
			foreach (BaseHeater current in this.Flow.Heaters)
			{
				if (current.HeaterControl != null && current.HeaterControl.Marked)
				{
					this.MoveToLayer(current, lID);
				}
			}
			bool anyPipeBold = false;
			foreach (Pipe pipe in this.Flow.Pipes)
			{
				if (pipe.Bold)
				{
					anyPipeBold = true;
					this.MoveToLayer(pipe, lID);
				}
			}
			if (!anyPipeBold && this.hoverPipe != null)
			{
				this.MoveToLayer(this.hoverPipe, lID);
			}
			this.ResetSelection();
			this.OnDefinitionChanged(null);
		}

		/// <summary>
		/// The paste anchor is the current cursor position in client coordinates.
		/// </summary>
		public void SelectedObjectsInsert(bool bWithPipes)
		{
			this.SelectedObjectsInsert(this.PointToClient(Control.MousePosition), bWithPipes);
		}

		/// <summary>
		/// Heaters are placed so that the largest clipboard X and the largest clipboard Y land on
		/// the anchor. Example: heaters at (100,40) and (300,200) with the anchor at (500,400) give
		/// maxX 300 and maxY 200, so they land at (300,240) and (500,400) before ControlAdded snaps
		/// them. Each pasted heater gets a new ID. Its old-to-new mapping rewires the pipes, and
		/// pasted items end up marked or bold as the new selection.
		/// </summary>
		public void SelectedObjectsInsert(Point position, bool bWithPipes)
		{
			this.LoadClipboardData();
			if (this.clipboardHeaters == null && this.clipboardPipes == null)
			{
				return;
			}
			if (!bWithPipes)
			{
				// Dropping the pipe array here also leaves the cached clipboard without pipes
				// until the next LoadClipboardData call.
				this.clipboardPipes = null;
			}
			this.ResetSelection();

			Dictionary<Guid, Guid> dictionary = new Dictionary<Guid, Guid>();
			if (clipboardHeaters != null)
			{
				int maxX = int.MinValue;
				int maxY = int.MinValue;
				BaseHeater[] heatersForBounds = clipboardHeaters;
				for (int i = 0; i < heatersForBounds.Length; i++)
				{
					BaseHeater baseHeater = heatersForBounds[i];
					maxX = Math.Max(maxX, baseHeater.HeaterControl.Location.X);
					maxY = Math.Max(maxY, baseHeater.HeaterControl.Location.Y);
				}
				BaseHeater[] heatersToPaste = clipboardHeaters;
				for (int j = 0; j < heatersToPaste.Length; j++)
				{
					BaseHeater pastedHeater = heatersToPaste[j];
					Guid oldId = pastedHeater.ID;
					pastedHeater.ID = Guid.NewGuid();
					dictionary.Add(oldId, pastedHeater.ID);
					int x = pastedHeater.HeaterControl.Location.X + position.X - maxX;
					int y = pastedHeater.HeaterControl.Location.Y + position.Y - maxY;
					pastedHeater.HeaterControl.Location = new Point(x, y);
					pastedHeater.Layer = this.LayerID;
					this.Controls.Add(pastedHeater.HeaterControl);
					this.Flow.Heaters.Add(pastedHeater);
					pastedHeater.HeaterControl.Marked = true;
				}
			}
			// Pipe ends are matched by GuidIn as the receiving end and GuidOut as the sending end.
			// A pipe is recreated only when each of its heater ends was pasted. A pipe into a
			// field is recreated only when that write field exists and has no inputs yet. Any
			// other pipe type is skipped.
			if (this.clipboardPipes != null)
			{
				Pipe[] pipesToPaste = this.clipboardPipes;
				for (int k = 0; k < pipesToPaste.Length; k++)
				{
					Pipe pipe = pipesToPaste[k];
					PipeType pipeType = pipe.PipeType;
					switch (pipeType)
					{
						case PipeType.OutFieldInField:
							{
								Field field = this.Flow.DefinitionWrite.Adapters.GetField(pipe.GuidIn);
								if (field == null || field.InValuesCount != 0)
								{
									continue;
								}
								Pipe fieldToFieldPipe = new Pipe(pipe.GuidIn, pipe.GuidOut, PipeType.OutFieldInField);
								fieldToFieldPipe.Bold = true;
								fieldToFieldPipe.Layer = this.LayerID;
								this.Flow.Pipes.Add(fieldToFieldPipe);
								continue;
							}
						// Only the receiving heater is remapped. The source field ID is kept as it
						// is.
						case PipeType.OutFieldInHeater:
							if (!dictionary.ContainsKey(pipe.GuidIn))
							{
								continue;
							}
							{
								Pipe fieldToHeaterPipe = new Pipe(dictionary[pipe.GuidIn], pipe.GuidOut, PipeType.OutFieldInHeater);
								fieldToHeaterPipe.Bold = true;
								fieldToHeaterPipe.Layer = this.LayerID;
								this.Flow.Pipes.Add(fieldToHeaterPipe);
								continue;
							}
						case PipeType.OutHeaterInField:
							{
								Field targetField = this.Flow.DefinitionWrite.Adapters.GetField(pipe.GuidIn);
								if (targetField == null || targetField.InValuesCount != 0 || !dictionary.ContainsKey(pipe.GuidOut))
								{
									continue;
								}
								Pipe heaterToFieldPipe = new Pipe(pipe.GuidIn, dictionary[pipe.GuidOut], PipeType.OutHeaterInField);
								heaterToFieldPipe.Bold = true;
								heaterToFieldPipe.Layer = this.LayerID;
								this.Flow.Pipes.Add(heaterToFieldPipe);
								continue;
							}
						// Heater-to-heater pipes leave the switch and are recreated below only if
						// both heaters were pasted. Pipes to heaters that were not copied are
						// dropped.
						case PipeType.OutHeaterInHeater:
							break;
						default:
							continue;
					}
					if (dictionary.ContainsKey(pipe.GuidIn) && dictionary.ContainsKey(pipe.GuidOut))
					{
						Guid newGuidIn = dictionary[pipe.GuidIn];
						Guid newGuidOut = dictionary[pipe.GuidOut];
						Pipe heaterToHeaterPipe = new Pipe(newGuidIn, newGuidOut, PipeType.OutHeaterInHeater);
						heaterToHeaterPipe.Bold = true;
						heaterToHeaterPipe.Layer = this.LayerID;
						this.Flow.Pipes.Add(heaterToHeaterPipe);
					}
				}
			}
			// The bars are re-centred to take in the pasted heaters.
			this.CalcScrollBars(true);
			this.OnDefinitionChanged(null);
			this.Invalidate();
		}

		/// <summary>
		/// CopyAsXml is called once, on the first marked heater found. The pipe collection's XML is
		/// appended after a newline, which LoadClipboardData's wrapper element accepts. When both
		/// parts are empty the clipboard is left unchanged. The final reload keeps the cached
		/// arrays in step with what was written.
		/// </summary>
		public void SelectedObjectsCopy()
		{
			string copyText = string.Empty;
			foreach (BaseHeater current in this.Flow.Heaters)
			{
				if (current.HeaterControl != null && current.HeaterControl.Marked)
				{
					copyText = current.CopyAsXml(true, "CopyHeaters");
					break;
				}
			}
			string pipesXml = this.Flow.Pipes.XMLString();
			if (pipesXml != null && pipesXml.Length != 0)
			{
				if (copyText.Length != 0)
				{
					copyText += Environment.NewLine;
				}
				copyText += pipesXml;
			}
			if (copyText.Length != 0)
			{
				Clipboard.SetText(copyText, TextDataFormat.UnicodeText);
			}
			this.LoadClipboardData();
		}

		/// <summary>
		/// Each pass removes at most one marked heater and one bold pipe, then scans again, since
		/// removing during a foreach over the list would throw. The loop ends after a pass that
		/// finds neither. Example: 2 marked heaters and 3 bold pipes take 4 passes. This covers all
		/// layers.
		/// </summary>
		public void SelectedObjectsDelete()
		{
			bool foundSelected = true;
			while (foundSelected)
			{
				foundSelected = false;
				BaseHeater baseHeater = null;
				foreach (BaseHeater current in this.Flow.Heaters)
				{
					if (current.HeaterControl != null && current.HeaterControl.Marked)
					{
						foundSelected = true;
						baseHeater = current;
						break;
					}
				}
				if (baseHeater != null)
				{
					if (baseHeater.HeaterControl != null)
					{
						this.Controls.Remove(baseHeater.HeaterControl);
					}
					this.Flow.Heaters.Remove(baseHeater);
				}
				Pipe pipe = null;
				foreach (Pipe boldPipe in this.Flow.Pipes)
				{
					if (boldPipe.Bold)
					{
						foundSelected = true;
						pipe = boldPipe;
						break;
					}
				}
				if (pipe != null)
				{
					this.Flow.Pipes.Remove(pipe);
				}
			}
			this.ResetSelection();
			this.OnDefinitionChanged(null);
		}

		/// <summary>
		/// Copy runs first because deleting clears the marks that the copy reads.
		/// </summary>
		private void Cut_Click(object sender, EventArgs e)
		{
			this.SelectedObjectsCopy();
			this.SelectedObjectsDelete();
		}

		private void Delete_Click(object sender, EventArgs e)
		{
			this.SelectedObjectsDelete();
		}

		private void Copy_Click(object sender, EventArgs e)
		{
			this.SelectedObjectsCopy();
		}

		private void Paste_Click(object sender, EventArgs e)
		{
			this.SelectedObjectsInsert(true);
		}

		private void PasteWithoutPipes_Click(object sender, EventArgs e)
		{
			this.SelectedObjectsInsert(false);
		}

		/// <summary>
		/// Splits source→target into source→heater and heater→target. t1 is the type of the pipe
		/// into the heater and t2 the type of the pipe out of it. Example: an OutFieldInHeater pipe
		/// from field F to heater H becomes F→new (OutFieldInHeater) plus new→H
		/// (OutHeaterInHeater). Without a target pipe it only plays the exclamation sound.
		/// </summary>
		private void InsertHeaterIntoPipe(BaseHeater heater, Pipe targetPipe)
		{
			if (targetPipe == null)
			{
				SystemSounds.Exclamation.Play();
				return;
			}
			PipeType t1 = PipeType.OutFieldInField;
			PipeType t2 = PipeType.OutFieldInField;
			switch (targetPipe.PipeType)
			{
				case PipeType.OutFieldInField:
					t1 = PipeType.OutFieldInHeater;
					t2 = PipeType.OutHeaterInField;
					break;
				case PipeType.OutFieldInHeater:
					t1 = PipeType.OutFieldInHeater;
					t2 = PipeType.OutHeaterInHeater;
					break;
				case PipeType.OutHeaterInField:
					t1 = PipeType.OutHeaterInHeater;
					t2 = PipeType.OutHeaterInField;
					break;
				case PipeType.OutHeaterInHeater:
					t1 = PipeType.OutHeaterInHeater;
					t2 = PipeType.OutHeaterInHeater;
					break;
			}
			// A control whose parent is not a design page, such as one dragged from outside, is
			// sized, placed, wired and added to this page and the flow first. Controls created by
			// CreateHeaterInPipe already sit here and skip this block.
			if (heater.HeaterControl.Parent.GetType() != typeof(FHDesignPage))
			{
				heater.HeaterControl.SetSizeforDesignPanel();
				heater.HeaterControl.Location = this.SnapHeaterToGrid(new Point(Control.MousePosition.X - heater.HeaterControl.Width / 2, Control.MousePosition.Y - heater.HeaterControl.Height / 2));
				heater.HeaterControl.DefinitionChanged += new DefinitionChangedEvent(this.HeaterControl_DefinitionChanged);
				heater.Layer = this.LayerID;
				this.Controls.Add(heater.HeaterControl);
				this.Flow.Heaters.Add(heater);
			}
			// The first constructor argument is the receiving end and the second the sending end,
			// matching GuidIn and GuidOut.
			Pipe pipe = new Pipe(heater.ID, targetPipe.GuidOut, t1);
			Pipe pipeFromHeater = new Pipe(targetPipe.GuidIn, heater.ID, t2);
			int pipeIndex;
			for (pipeIndex = 0; pipeIndex < this.Flow.Pipes.Count; pipeIndex++)
			{
				Guid pipeId = this.Flow.Pipes[pipeIndex].ID;
				if (pipeId.CompareTo(targetPipe.ID) == 0)
				{
					break;
				}
			}
			// Both new pipes go in at the original pipe's index, so list order, and with it
			// drawing and input numbering, stays where the old pipe was. pipeFromHeater is inserted second,
			// so it ends up in front of pipe.
			if (pipeIndex < this.Flow.Pipes.Count)
			{
				pipe.Layer = this.LayerID;
				pipeFromHeater.Layer = this.LayerID;
				this.Flow.Pipes.Insert(pipeIndex, pipe);
				this.Flow.Pipes.Insert(pipeIndex, pipeFromHeater);
			}
			this.Flow.Pipes.Remove(targetPipe);
			// The heater is centred on the cursor, converted to client coordinates and snapped.
			heater.HeaterControl.Location = this.SnapHeaterToGrid(this.PointToClient(new Point(Control.MousePosition.X - heater.HeaterControl.Width / 2, Control.MousePosition.Y - heater.HeaterControl.Height / 2)));
			heater.HeaterControl.DefinitionChanged += new DefinitionChangedEvent(this.HeaterControl_DefinitionChanged);
			this.OnDefinitionChanged(null);
		}

		/// <summary>
		/// A custom script heater is copied from the dragged source after being bound to this flow,
		/// then given a new ID. Every other type is created fresh from its Type. Making the new
		/// control the active one lets OnPaint draw its input-number badges.
		/// </summary>
		private void CreateHeaterInPipe(Type heaterType, Pipe targetPipe, object source)
		{
			BaseHeater baseHeater = null;
			if (heaterType != typeof(HCustomScript))
			{
				baseHeater = BaseHeater.CreateHeaterFormType(heaterType);
			}
			else
			{
				HCustomScript hCustomScript = (HCustomScript)source;
				hCustomScript.FlowObject = this.Flow;
				hCustomScript.XML = this.Flow.XML;
				baseHeater = hCustomScript.Copy();
				baseHeater.ID = Guid.NewGuid();
			}
			baseHeater.Layer = this.LayerID;
			baseHeater.HeaterControl.SetSizeforDesignPanel();
			baseHeater.HeaterControl.Location = this.SnapHeaterToGrid(this.PointToClient(new Point(Control.MousePosition.X - baseHeater.HeaterControl.Width / 2, Control.MousePosition.Y - baseHeater.HeaterControl.Height / 2)));
			this.Controls.Add(baseHeater.HeaterControl);
			this.Flow.Heaters.Add(baseHeater);
			BaseHeaterControl.ActiveHeaterControl = baseHeater.HeaterControl;
			this.InsertHeaterIntoPipe(baseHeater, targetPipe);
		}

		/// <summary>
		/// The saved pipe is cleared first, so a second click cannot act on it. Its rectangle is
		/// invalidated before removal so the old line gets repainted away.
		/// </summary>
		private void DeletePipe_Click(object sender, EventArgs e)
		{
			Pipe pipe = this.contextMenuPipe;
			this.contextMenuPipe = null;
			if (pipe != null)
			{
				this.Invalidate(pipe.Rectangle);
				this.Flow.Pipes.Remove(pipe);
				this.OnDefinitionChanged(null);
			}
		}

		private void MoveToLayer_Click(object sender, EventArgs e)
		{
			MenuItem menuItem = (MenuItem)sender;
			Guid lID = Guid.Empty;
			if (menuItem.Tag is Guid)
			{
				lID = (Guid)menuItem.Tag;
				this.SelectedObjectsSwitchToLayer(lID);
			}
		}

		private void MoveToNewLayer_Click(object sender, EventArgs e)
		{
			this.SelectedObjectsSwitchToNewLayer();
		}

		/// <summary>
		/// Hit-tests in two steps. Pipes on this layer whose rectangle contains the cursor become
		/// candidates. Then the first candidate, in list order, with a sampled point within 5 px on
		/// each axis is returned. The sampled points come from GetPipePoints.
		/// </summary>
		private Pipe GetPipeAtMousePosition()
		{
			List<Pipe> candidatePipes = new List<Pipe>();
			Point point = this.PointToClient(Control.MousePosition);
			foreach (Pipe current in this.Flow.Pipes)
			{
				Rectangle rectangle = current.Rectangle;
				if (current.Layer == this.LayerID && point.X >= rectangle.X && point.X <= rectangle.Right && point.Y >= rectangle.Top && point.Y <= rectangle.Bottom)
				{
					candidatePipes.Add(current);
				}
			}
			if (candidatePipes.Count > 0)
			{
				foreach (Pipe candidatePipe in candidatePipes)
				{
					foreach (Point pipePoint in this.GetPipePoints(candidatePipe))
					{
						int x = point.X;
						int y = point.Y;
						if (pipePoint.X - 5 <= x && pipePoint.X + 5 >= x && pipePoint.Y - 5 <= y && pipePoint.Y + 5 >= y)
						{
							return candidatePipe;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Only Control, alone, counts. Any added Shift or Alt returns false.
		/// </summary>
		private bool IsControlKeyPressed()
		{
			Keys modifierKeys = Control.ModifierKeys;
			switch (modifierKeys)
			{
				case Keys.Control:
				case Keys.ControlKey:
					break;
				default:
					return false;
			}
			return true;
		}


		/// <summary>
		/// There are two modes. If the button is down, or a selection exists (more than one bold
		/// pipe or any marked heater), a left drag pans or rubber-bands and a plain move does
		/// nothing. Otherwise the pipe under the cursor is tracked as a hover highlight. The page
		/// takes focus on every move so the key shortcuts reach it.
		/// </summary>
		private void FHDesignPage_MouseMove(object sender, MouseEventArgs e)
		{
			if (!this.Focused)
			{
				this.Focus();
			}
			if (this.mouseIsDown || this.SelectedPipeCount > 1 || this.SelectedHeaterCount != 0)
			{
				if (this.mouseIsDown && e.Button == MouseButtons.Left)
				{
					if (!this.isDragging)
					{
						// The first drag step clears the selection on the other layer pages. Every
						// tab in the parent must be an FHDesignPage, or the cast throws. The
						// rubber band starts at this first move point.
						foreach (object tabPage in ((TabControl)base.Parent).TabPages)
						{
							FHDesignPage fhdesignPage = (FHDesignPage)(TabPage)tabPage;
							if (fhdesignPage.LayerID != this.LayerID)
							{
								fhdesignPage.ResetSelection();
							}
						}
						this.selectionStart = new Point(e.X, e.Y);
						this.selectionEnd = default(Point);
					}
					this.isDragging = true;
					if (this.IsControlKeyPressed())
					{
						if (!this.selectionEnd.IsEmpty)
						{
							this.ResetSelectionArea();
						}
						// Example: the pointer moves 20 px left, so stepX = 20, scrollX rises by
						// 20 and ApplyScrollOffset moves the controls 20 px left with the pointer.
						// The bar range grows first, because setting an out-of-range Value would
						// throw.
						int stepX = this.panStartX - e.X;
						int stepY = this.panStartY - e.Y;
						int newScrollX = this.scrollX + stepX;
						int newScrollY = this.scrollY + stepY;
						if (newScrollX < this.horizontalScrollBar.Minimum)
						{
							this.horizontalScrollBar.Minimum = newScrollX;
						}
						else if (newScrollX > this.horizontalScrollBar.Maximum)
						{
							this.horizontalScrollBar.Maximum = newScrollX;
						}
						this.scrollX = (this.horizontalScrollBar.Value = newScrollX);
						if (newScrollY < this.verticalScrollBar.Minimum)
						{
							this.verticalScrollBar.Minimum = newScrollY;
						}
						else if (newScrollY > this.verticalScrollBar.Maximum)
						{
							this.verticalScrollBar.Maximum = newScrollY;
						}
						this.scrollY = (this.verticalScrollBar.Value = newScrollY);
						this.panStartX = e.X;
						this.panStartY = e.Y;
						this.ApplyScrollOffset();
						this.CalcScrollBars(false);
					}
					else
					{
						// Rubber band: heaters on this layer are marked exactly when their bounds
						// intersect the band, and pipes are bold exactly when a sampled point
						// falls inside it. Items outside are unmarked again as the band shrinks.
						this.selectionEnd = new Point(e.X, e.Y);
						int x = Math.Min(this.selectionStart.X, this.selectionEnd.X);
						int y = Math.Min(this.selectionStart.Y, this.selectionEnd.Y);
						int width = Math.Max(this.selectionStart.X, this.selectionEnd.X) - x;
						int height = Math.Max(this.selectionStart.Y, this.selectionEnd.Y) - y;
						Rectangle rectangle = new Rectangle(x, y, width, height);
						foreach (BaseHeater current in this.Flow.Heaters)
						{
							if (current.HeaterControl != null && current.Layer == this.layerId)
							{
								Rectangle heaterBounds = new Rectangle(current.HeaterControl.Location.X, current.HeaterControl.Location.Y, current.HeaterControl.Width, current.HeaterControl.Height);
								if (rectangle.IntersectsWith(heaterBounds))
								{
									current.HeaterControl.Marked = true;
								}
								else
								{
									current.HeaterControl.Marked = false;
								}
							}
						}
						foreach (Pipe pipe in this.Flow.Pipes)
						{
							if (pipe.Layer == this.layerId)
							{
								bool bold = false;
								foreach (Point pipePoint in this.GetPipePoints(pipe))
								{
									if (rectangle.Contains(pipePoint))
									{
										bold = true;
										break;
									}
								}
								pipe.Bold = bold;
								this.Invalidate();
							}
						}
					}
					this.Invalidate(false);
					return;
				}
			}
			else
			{
				// When a different pipe comes under the cursor, all bold pipes are cleared and
				// only their rectangles repainted. Leaving a pipe un-bolds the previous hover
				// pipe.
				Pipe pipe = this.GetPipeAtMousePosition();
				if (pipe != null)
				{
					if (this.hoverPipe != pipe)
					{
						Pipe[] boldPipes = this.Flow.Pipes.GetBoldPipes();
						for (int i = 0; i < boldPipes.Length; i++)
						{
							Pipe boldPipe = boldPipes[i];
							this.Invalidate(boldPipe.Rectangle);
						}
						this.Flow.Pipes.ClearBold();
						pipe.Bold = true;
						this.Invalidate(pipe.Rectangle);
					}
				}
				else if (this.hoverPipe != null)
				{
					this.hoverPipe.Bold = false;
					this.Invalidate(this.hoverPipe.Rectangle);
				}
				this.hoverPipe = pipe;
			}
		}

		/// <summary>
		/// Samples the pipe's line every 3.3 px of x across pipe.Rectangle. The first branch covers
		/// lines rising left to right, with y counted up from Bottom; the other covers falling
		/// lines, with y counted down from Top. Example: a rising 33×66 rectangle at the origin
		/// gives slope 2 and points (0,66), (3,59), (7,53) and so on. When Width is 0 only the one
		/// point at dx 0 is produced.
		/// </summary>
		private List<Point> GetPipePoints(Pipe pipe)
		{
			double step = 3.3;
			Rectangle rectangle = pipe.Rectangle;
			List<Point> list = new List<Point>();
			if ((pipe.Point1.Y >= pipe.Point2.Y && pipe.Point1.X <= pipe.Point2.X) || (pipe.Point1.Y <= pipe.Point2.Y && pipe.Point1.X >= pipe.Point2.X))
			{
				double slope = rectangle.Width == 0 ? 0.0 : (double)rectangle.Height / (double)rectangle.Width;
				double dx = 0.0;
				while (dx <= (double)rectangle.Width)
				{
					double x = dx + (double)rectangle.X;
					double y = (double)rectangle.Bottom - dx * slope;
					list.Add(new Point(Convert.ToInt32(x), Convert.ToInt32(y)));
					dx += step;
				}
			}
			else
			{
				double slope = rectangle.Width == 0 ? 0.0 : (double)rectangle.Height / (double)rectangle.Width;
				double dx = 0.0;
				while (dx <= (double)rectangle.Width)
				{
					double x = dx + (double)rectangle.X;
					double y = rectangle.Top + dx * slope;
					list.Add(new Point(Convert.ToInt32(x), Convert.ToInt32(y)));
					dx += step;
				}
			}
			return list;
		}

		/// <summary>
		/// Order of drawing: direction arrows, rubber band, this layer's pipes, input-number
		/// badges, then the scroll bar corner. The pipe drawers store each pipe's end points, and
		/// hit-testing reads those, so it always uses the last painted geometry.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// Re-runs the bar setters on every paint so the bars match the page's current size.
			this.HorizontalScrollBarVisible = this.HorizontalScrollBarVisible;
			this.VerticalScrollBarVisible = this.VerticalScrollBarVisible;
			Pen pen = new Pen(Color.Gray, 50f);
			pen.StartCap = LineCap.Square;
			pen.EndCap = LineCap.ArrowAnchor;
			// The arrows are 50 px gray strokes over the middle half of the width. Example: Width
			// 800 gives x 200 to 600. Pages taller than 400 px get two more arrows, 80 px from the
			// top and bottom.
			float quarterWidth = (float)(this.Width / 4);
			float arrowStartX = (float)(this.Width / 2) - quarterWidth;
			float arrowEndX = (float)(this.Width / 2) + quarterWidth;
			Graphics graphics = e.Graphics;
			graphics.SmoothingMode = SmoothingMode.HighSpeed;
			if (!Config.BinsIchImDebugMode && !Config.HideDirectionArrows)
			{
				float arrowStartY;
				float arrowEndY;
				if (this.Height > 400)
				{
					arrowStartY = 80f;
					arrowEndY = 80f;
					graphics.DrawLine(pen, arrowStartX, arrowStartY, arrowEndX, arrowEndY);
				}
				arrowEndY = arrowStartY = (float)(this.Height / 2);
				graphics.DrawLine(pen, arrowStartX, arrowStartY, arrowEndX, arrowEndY);
				if (this.Height > 400)
				{
					arrowEndY = arrowStartY = (float)(this.Height - 80);
					graphics.DrawLine(pen, arrowStartX, arrowStartY, arrowEndX, arrowEndY);
				}
			}
			if (this.Flow == null)
			{
				return;
			}
			this.CalibrateTreeNodeOffset();
			if (!this.selectionEnd.IsEmpty)
			{
				int maxX = Math.Max(this.selectionStart.X, this.selectionEnd.X);
				int minX = Math.Min(this.selectionStart.X, this.selectionEnd.X);
				int maxY = Math.Max(this.selectionStart.Y, this.selectionEnd.Y);
				int minY = Math.Min(this.selectionStart.Y, this.selectionEnd.Y);
				graphics.FillRectangle(Brushes.LightGray, minX, minY, maxX - minX, maxY - minY);
			}
			foreach (Pipe current in this.Flow.Pipes)
			{
				if (this.LayerID == current.Layer)
				{
					switch (current.PipeType)
					{
						case PipeType.OutFieldInField:
							this.DrawFieldToFieldPipe(graphics, current);
							break;

						case PipeType.OutFieldInHeater:
							this.DrawFieldToHeaterPipe(graphics, current);
							break;

						case PipeType.OutHeaterInField:
							this.DrawHeaterToFieldPipe(graphics, current);
							break;
						
						case PipeType.OutHeaterInHeater:
							this.DrawHeaterToHeaterPipe(graphics, current);
							break;
					}
				}
			}
			// Badges are for the active heater control. If there is none, the first focused
			// control on this layer whose exact type is BaseHeaterControl is used, so subclasses
			// are not matched here.
			BaseHeaterControl baseHeaterControl = this.FocusedHeaterControl;
			if (baseHeaterControl == null)
			{
				foreach (Control control in this.Controls)
				{
					if (control.GetType() == typeof(BaseHeaterControl) && control.Focused && ((BaseHeaterControl)control).Heater.Layer == this.LayerID)
					{
						baseHeaterControl = (BaseHeaterControl)control;
						break;
					}
				}
			}
			if (baseHeaterControl != null)
			{
				// Each input pipe gets a yellow badge numbered by its position in GetNearINPipes,
				// counting from 1, at the sending end. A heater source uses its out point, and a
				// field source uses x 0 at the node's y. A point left at (0,0) means no position
				// was found, and that badge is skipped. Badge width is 5 px per digit plus 5: "1"
				// is 10 px and "12" is 15 px.
				Pipe[] nearINPipes = this.Flow.Pipes.GetNearINPipes(baseHeaterControl.Heater.ID);
				if (nearINPipes != null && nearINPipes.Length != 0)
				{
					for (int i = 0; i < nearINPipes.Length; i++)
					{
						Point point = new Point(0, 0);
						if (nearINPipes[i].PipeType == PipeType.OutHeaterInHeater)
						{
							BaseHeater baseHeater = this.Flow.Heaters[nearINPipes[i].GuidOut];
							if (baseHeater != null)
							{
								point = baseHeater.HeaterControl.GetPipePointOut(nearINPipes[i].GuidIn);
							}
						}
						else if (nearINPipes[i].PipeType == PipeType.OutFieldInHeater)
						{
							Field field = this.Flow.DefinitionRead.GetField(nearINPipes[i].GuidOut);
							if (field != null && field.TreeNode != null)
							{
								point = new Point(0, FHDesignPage.treeNodeOffsetY + field.TreeNode.Bounds.Top - field.TreeNode.Bounds.Height / 2);
							}
						}
						if (point.X != 0 || point.Y != 0)
						{
							int inputNumber = i + 1;
							Font font = new Font("Arial", 7f, FontStyle.Bold);
							string numberText = inputNumber.ToString();
							int badgeWidth = numberText.Length * 5 + 5;
							Rectangle rect = new Rectangle(point.X + 2, point.Y - 12, badgeWidth, 10);
							graphics.FillRectangle(Brushes.Yellow, rect);
							graphics.DrawString(numberText, font, Brushes.Black, rect);
							font.Dispose();
						}
					}
				}
			}
			if (this.HorizontalScrollBarVisible && this.VerticalScrollBarVisible)
			{
				int cornerSize = this.horizontalScrollBar.Height;
				graphics.FillRectangle(Brushes.LightGray, this.Width - cornerSize, this.Height - cornerSize, cornerSize, cornerSize);
			}
			pen.Dispose();
		}

		/// <summary>
		/// Runs at most once for all pages. It compares the screen y of the read adapter's root
		/// tree node with the screen position of this page's assumed y for it, and shifts the
		/// static offset by the difference plus the node height. Example: offset 62 and node height
		/// 16 give page y 70. With the page at screen y 200 (so 270) and the node at screen y 250,
		/// the new offset is 62 + 250 - 270 + 16 = 58.
		/// </summary>
		private void CalibrateTreeNodeOffset()
		{
			if (!FHDesignPage.treeNodeOffsetCalibrated && this.Flow != null && this.Flow.DefinitionRead != null && this.Flow.DefinitionRead.Adapter != null)
			{
				FHTreeNode fHTreeNode = (FHTreeNode)this.Flow.DefinitionRead.Adapter.TreeNode;
				if (fHTreeNode != null)
				{
					Point pagePoint = new Point(0, FHDesignPage.treeNodeOffsetY + fHTreeNode.Bounds.Height / 2);
					Point pageScreenPoint = this.PointToScreen(pagePoint);
					Point nodeScreenPoint = new Point(0, fHTreeNode.ScreenY);
					FHDesignPage.treeNodeOffsetY = FHDesignPage.treeNodeOffsetY + nodeScreenPoint.Y - pageScreenPoint.Y + fHTreeNode.Bounds.Height;
					FHDesignPage.treeNodeOffsetCalibrated = true;
				}
			}
		}

		/// <summary>
		/// The source read field sits on the left edge (x 0). The target write field sits on the
		/// right edge, inset by the vertical bar's width when it shows. When a node's parent is
		/// collapsed, the parent's bounds are used so the line ends at the visible row. The y value
		/// is the offset plus top minus half the height.
		/// </summary>
		private void DrawFieldToFieldPipe(Graphics graphics, Pipe pipe)
		{
			Field field = this.Flow.DefinitionWrite.GetField(pipe.GuidIn);
			Field readField = this.Flow.DefinitionRead.GetField(pipe.GuidOut);
			if (field != null && readField != null)
			{
				FHTreeNode treeNode = field.TreeNode;
				FHTreeNode readTreeNode = readField.TreeNode;
				if (treeNode != null && readTreeNode != null)
				{
					this.CalibrateTreeNodeOffset();
					int scrollBarWidth = 0;
					if (this.VerticalScrollBarVisible)
					{
						scrollBarWidth = this.verticalScrollBar.Width;
					}
					int writeNodeTop = treeNode.Bounds.Top;
					int writeNodeHeight = treeNode.Bounds.Height;
					int readNodeTop = readTreeNode.Bounds.Top;
					int readNodeHeight = readTreeNode.Bounds.Height;
					if (!treeNode.Parent.IsExpanded)
					{
						writeNodeTop = treeNode.Parent.Bounds.Top;
						writeNodeHeight = treeNode.Parent.Bounds.Height;
					}
					if (!readTreeNode.Parent.IsExpanded)
					{
						readNodeTop = readTreeNode.Parent.Bounds.Top;
						readNodeHeight = readTreeNode.Parent.Bounds.Height;
					}
					pipe.Point1 = new Point(this.Width - scrollBarWidth, FHDesignPage.treeNodeOffsetY + writeNodeTop - writeNodeHeight / 2);
					pipe.Point2 = new Point(0, FHDesignPage.treeNodeOffsetY + readNodeTop - readNodeHeight / 2);
					Pen p = this.CreatePipePen(pipe);
					graphics.DrawLine(p, pipe.Point1, pipe.Point2);
					p.Dispose();
				}
			}
		}

		/// <summary>
		/// Runs from the target write field on the right edge to the source heater's out point. The
		/// source control is asked with its own ID.
		/// </summary>
		private void DrawHeaterToFieldPipe(Graphics graphics, Pipe pipe)
		{
			Field field = this.Flow.DefinitionWrite.GetField(pipe.GuidIn);
			BaseHeater baseHeater = this.Flow.Heaters[pipe.GuidOut];
			if (field != null && baseHeater != null)
			{
				FHTreeNode treeNode = field.TreeNode;
				if (treeNode != null)
				{
					this.CalibrateTreeNodeOffset();
					BaseHeaterControl heaterControl = baseHeater.HeaterControl;
					if (heaterControl == null)
					{
						return;
					}
					int scrollBarWidth = 0;
					if (this.VerticalScrollBarVisible)
					{
						scrollBarWidth = this.verticalScrollBar.Width;
					}
					int nodeTop = treeNode.Bounds.Top;
					int nodeHeight = treeNode.Bounds.Height;
					if (!treeNode.Parent.IsExpanded)
					{
						nodeTop = treeNode.Parent.Bounds.Top;
						nodeHeight = treeNode.Parent.Bounds.Height;
					}
					pipe.Point1 = new Point(this.Width - scrollBarWidth, FHDesignPage.treeNodeOffsetY + nodeTop - nodeHeight / 2);
					pipe.Point2 = heaterControl.GetPipePointOut(pipe.GuidOut);
					Pen p = this.CreatePipePen(pipe);
					graphics.DrawLine(p, pipe.Point1, pipe.Point2);
					p.Dispose();
				}
			}
		}

		/// <summary>
		/// Each end control is asked for its connector with the partner heater's ID: the target's
		/// in point for the source and the source's out point for the target.
		/// </summary>
		private void DrawHeaterToHeaterPipe(Graphics graphics, Pipe pipe)
		{
			BaseHeater baseHeater = this.Flow.Heaters[pipe.GuidIn];
			BaseHeater sourceHeater = this.Flow.Heaters[pipe.GuidOut];
			if (baseHeater != null && sourceHeater != null)
			{
				BaseHeaterControl heaterControl = baseHeater.HeaterControl;
				if (heaterControl != null)
				{
					BaseHeaterControl sourceHeaterControl = sourceHeater.HeaterControl;
					if (sourceHeaterControl != null)
					{
						pipe.Point1 = heaterControl.GetPipePointIn(pipe.GuidOut);
						pipe.Point2 = sourceHeaterControl.GetPipePointOut(pipe.GuidIn);
						Pen p = this.CreatePipePen(pipe);
						graphics.DrawLine(p, pipe.Point1, pipe.Point2);
						p.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Runs from the target heater's in point for this field to the source read field on the
		/// left edge, using the collapsed-parent rule from DrawFieldToFieldPipe.
		/// </summary>
		private void DrawFieldToHeaterPipe(Graphics graphics, Pipe pipe)
		{
			BaseHeater baseHeater = this.Flow.Heaters[pipe.GuidIn];
			Field field = this.Flow.DefinitionRead.GetField(pipe.GuidOut);
			if (baseHeater != null && field != null)
			{
				BaseHeaterControl heaterControl = baseHeater.HeaterControl;
				if (heaterControl == null)
				{
					return;
				}
				FHTreeNode treeNode = field.TreeNode;
				if (treeNode != null)
				{
					this.CalibrateTreeNodeOffset();
					int y = treeNode.Bounds.Top;
					int nodeHeight = treeNode.Bounds.Height;
					if (!treeNode.Parent.IsExpanded)
					{
						y = treeNode.Parent.Bounds.Top;
						nodeHeight = treeNode.Parent.Bounds.Height;
					}
					pipe.Point1 = heaterControl.GetPipePointIn(pipe.GuidOut);
					pipe.Point2 = new Point(0, FHDesignPage.treeNodeOffsetY + y - nodeHeight / 2);
					Pen p = this.CreatePipePen(pipe);
					graphics.DrawLine(p, pipe.Point1, pipe.Point2);
					p.Dispose();
				}
			}
		}

		/// <summary>
		/// Handles heater drags only, in three cases. A control already on a design page is spliced
		/// into the pipe under the cursor if it has an output and no pipes; otherwise it is moved
		/// to the drop point minus the grab offset. A new heater with inputs and an output dropped
		/// on a pipe is created and spliced in. Anything else creates a standalone heater centred
		/// on the drop point, if CanAddHeater allows. Drop coordinates are screen based, hence
		/// PointToClient.
		/// </summary>
		private void FHDesignPage_DragDrop(object sender, DragEventArgs e)
		{
			DragDropData data = DragDropData.GetData(e);
			if (data == null)
			{
				return;
			}
			if (data.Type != DragDropType.HeaterIn && data.Type != DragDropType.HeaterOut)
			{
				return;
			}
			BaseHeater baseHeater = (BaseHeater)data.Data;
			Pipe pipe = this.GetPipeAtMousePosition();
			if (baseHeater.HeaterControl.Parent.GetType() == typeof(FHDesignPage))
			{
				int pipeCountIN = this.Flow.Pipes.GetPipeCountIN(baseHeater.ID);
				int pipeCountOUT = this.Flow.Pipes.GetPipeCountOUT(baseHeater.ID);
				if (pipe != null && baseHeater.Output && pipeCountIN == 0 && pipeCountOUT == 0)
				{
					this.InsertHeaterIntoPipe(baseHeater, pipe);
				}
				else
				{
					baseHeater.HeaterControl.Location = this.SnapHeaterToGrid(this.PointToClient(new Point(e.X - data.OffsetX, e.Y - data.OffsetY)));
				}
			}
			else if (baseHeater.InValuesCount != 0 && baseHeater.Output && pipe != null)
			{
				this.CreateHeaterInPipe(data.Data.GetType(), pipe, data.Data);
			}
			else
			{
				if (!this.CanAddHeater(baseHeater))
				{
					return;
				}
				BaseHeater newHeater = null;
				Type type = data.Data.GetType();
				if (type == typeof(HCustomScript))
				{
					HCustomScript hCustomScript = (HCustomScript)data.Data;
					hCustomScript.FlowObject = this.Flow;
					hCustomScript.XML = this.Flow.XML;
					newHeater = hCustomScript.Copy();
					newHeater.ID = Guid.NewGuid();
				}
				else
				{
					newHeater = BaseHeater.CreateHeaterFormType(type);
				}
				newHeater.Layer = this.LayerID;
				newHeater.HeaterControl.SetSizeforDesignPanel();
				newHeater.HeaterControl.Location = this.SnapHeaterToGrid(this.PointToClient(new Point(e.X - newHeater.HeaterControl.Width / 2, e.Y - newHeater.HeaterControl.Height / 2)));
				newHeater.HeaterControl.DefinitionChanged += new DefinitionChangedEvent(this.HeaterControl_DefinitionChanged);
				this.Controls.Add(newHeater.HeaterControl);
				this.Flow.Heaters.Add(newHeater);
				BaseHeaterControl.ActiveHeaterControl = newHeater.HeaterControl;
			}
			this.OnDefinitionChanged(null);
			this.Invalidate(false);
		}

		/// <summary>
		/// Runs on every drag move: it clears selection and hover, then bolds the pipe under the
		/// cursor as the drop target. Link means the drop splices into a pipe, Move repositions,
		/// Copy creates a new heater, and None refuses. Field drags and disallowed drops on a pipe
		/// get None.
		/// </summary>
		private void FHDesignPage_DragOver(object sender, DragEventArgs e)
		{
			DragDropData data = DragDropData.GetData(e);
			if (data != null)
			{
				this.ResetSelection();
				this.hoverPipe = null;
				if (data.Type != DragDropType.HeaterIn && data.Type != DragDropType.HeaterOut)
				{
					if (data.Type != DragDropType.FieldIn && data.Type != DragDropType.FieldOut)
					{
						e.Effect = DragDropEffects.None;
					}
					else
					{
						e.Effect = DragDropEffects.None;
					}
				}
				else
				{
					BaseHeater baseHeater = (BaseHeater)data.Data;
					Pipe pipe = this.GetPipeAtMousePosition();
					if (pipe != null)
					{
						pipe.Bold = true;
					}
					if (baseHeater.HeaterControl.Parent.GetType() == typeof(FHDesignPage))
					{
						int pipeCountIN = this.Flow.Pipes.GetPipeCountIN(baseHeater.ID);
						int pipeCountOUT = this.Flow.Pipes.GetPipeCountOUT(baseHeater.ID);
						if (pipe != null && baseHeater.Output && baseHeater.InValuesCount != 0 && pipeCountIN == 0 && pipeCountOUT == 0)
						{
							e.Effect = DragDropEffects.Link;
							this.hoverPipe = pipe;
						}
						else if (pipe != null)
						{
							e.Effect = DragDropEffects.None;
						}
						else
						{
							e.Effect = DragDropEffects.Move;
						}
					}
					else if (baseHeater.InValuesCount == 0 && pipe != null)
					{
						e.Effect = DragDropEffects.None;
					}
					else if (baseHeater.InValuesCount != 0 && baseHeater.Output && pipe != null)
					{
						e.Effect = DragDropEffects.Link;
					}
					else if (pipe != null)
					{
						e.Effect = DragDropEffects.None;
					}
					else
					{
						e.Effect = DragDropEffects.Copy;
					}
				}
			}
		}
		#endregion

		#region Aussenwerte

		public Flow Flow
		{
			get
			{
				return this.flow;
			}
			set
			{
				this.flow = value;
			}
		}

		/// <summary>
		/// Besides showing or hiding the bar, it re-creates the bar when its width or y no longer
		/// fits the page. The bar is 18 px thick and leaves an 18 px corner gap when both bars
		/// show. The new bar takes the old range and value through SetScrollRange, which pads the
		/// range by another 100 px on each side and writes the value into scrollX. Assigning the
		/// property its own value is how callers trigger this layout check.
		/// </summary>
		private bool HorizontalScrollBarVisible
		{
			get
			{
				return this.horizontalScrollVisible;
			}
			set
			{
				this.horizontalScrollVisible = value;
				this.horizontalScrollBar.Visible = value;
				int cornerGap = 0;
				if (this.verticalScrollVisible && this.horizontalScrollVisible)
				{
					cornerGap = 18;
				}
				if (this.horizontalScrollBar.Size.Width != this.Width - cornerGap || this.horizontalScrollBar.Location.Y != this.Height - 18)
				{
					HScrollBar oldScrollBar = this.horizontalScrollBar;
					this.Controls.Remove(this.horizontalScrollBar);
					this.horizontalScrollBar = new HScrollBar();
					this.horizontalScrollBar.SmallChange = 10;
					this.horizontalScrollBar.LargeChange = 150;
					this.horizontalScrollBar.Location = new Point(0, this.Height - 18);
					this.horizontalScrollBar.Size = new Size(this.Width - cornerGap, 18);
					SetScrollRange(this.horizontalScrollBar, oldScrollBar.Minimum, oldScrollBar.Maximum, oldScrollBar.Value);
					this.horizontalScrollBar.Scroll += new ScrollEventHandler(horizontalScrollBar_Scroll);
					this.horizontalScrollBar.MouseLeave += new EventHandler(horizontalScrollBar_MouseLeave);
					this.Controls.Add(this.horizontalScrollBar);
					this.horizontalScrollBar.BringToFront();
				}
			}
		}

		/// <summary>
		/// Recomputes bounds without re-centring and hides the bar if it is no longer needed. A
		/// hidden bar gets a full repaint so its area is cleared.
		/// </summary>
		private void horizontalScrollBar_MouseLeave(object sender, EventArgs e)
		{
			this.CalcScrollBars(false);
			this.HorizontalScrollBarVisible = this.HorizontalScrollBarVisible;
			if (!this.HorizontalScrollBarVisible)
			{
				this.Invalidate();
			}
		}

		private bool VerticalScrollBarVisible
		{
			get
			{
				return this.verticalScrollVisible;
			}
			set
			{
				this.verticalScrollVisible = value;
				this.verticalScrollBar.Visible = value;
				int cornerGap = 0;
				if (this.verticalScrollVisible && this.horizontalScrollVisible)
				{
					cornerGap = 18;
				}
				if (this.verticalScrollBar.Size.Height != this.Height - cornerGap || this.verticalScrollBar.Location.X != this.Width - 18)
				{
					VScrollBar oldScrollBar = this.verticalScrollBar;
					this.Controls.Remove(this.verticalScrollBar);
					this.verticalScrollBar = new VScrollBar();
					this.verticalScrollBar.SmallChange = 10;
					this.verticalScrollBar.LargeChange = 150;
					this.verticalScrollBar.Location = new Point(this.Width - 18, 0);
					this.verticalScrollBar.Size = new Size(18, this.Height - cornerGap);
					SetScrollRange(this.verticalScrollBar, oldScrollBar.Minimum, oldScrollBar.Maximum, oldScrollBar.Value);
					this.verticalScrollBar.Scroll += new ScrollEventHandler(verticalScrollBar_Scroll);
					this.verticalScrollBar.MouseLeave += new EventHandler(verticalScrollBar_MouseLeave);
					this.Controls.Add(this.verticalScrollBar);
					this.verticalScrollBar.BringToFront();
				}
			}
		}

		/// <summary>
		/// Same as the horizontal case: recompute without re-centring, hide if unneeded, repaint
		/// when hidden.
		/// </summary>
		private void verticalScrollBar_MouseLeave(object sender, EventArgs e)
		{
			this.CalcScrollBars(false);
			this.VerticalScrollBarVisible = this.VerticalScrollBarVisible;
			if (!this.VerticalScrollBarVisible)
			{
				this.Invalidate();
			}
		}

		public Guid LayerID
		{
			get
			{
				return this.layerId;
			}
			set
			{
				this.layerId = value;
			}
		}

		/// <summary>
		/// Wraps the static ActiveHeaterControl, so every page sees the same value and setting it
		/// on one page affects all of them.
		/// </summary>
		public BaseHeaterControl FocusedHeaterControl
		{
			get
			{
				return BaseHeaterControl.ActiveHeaterControl;
			}
			set
			{
				BaseHeaterControl.ActiveHeaterControl = value;
			}
		}

		#endregion

		#region 	Helfer

		/// <summary>
		/// Invalidates the rectangles of the pipes touching the heater so their lines repaint. It
		/// then takes the heater out of the flow and asks Config to repaint the designer.
		/// </summary>
		public void RemoveHeater(BaseHeater heater)
		{
			this.Controls.Remove(heater.HeaterControl);
			Pipe[] nearINPipes = this.Flow.Pipes.GetNearINPipes(heater.ID);
			if (nearINPipes != null)
			{
				Pipe[] inPipes = nearINPipes;
				for (int i = 0; i < inPipes.Length; i++)
				{
					Pipe inPipe = inPipes[i];
					this.Invalidate(inPipe.Rectangle);
				}
			}
			nearINPipes = this.Flow.Pipes.GetNearOUTPipes(heater.ID);
			if (nearINPipes != null)
			{
				Pipe[] outPipes = nearINPipes;
				for (int j = 0; j < outPipes.Length; j++)
				{
					Pipe outPipe = outPipes[j];
					this.Invalidate(outPipe.Rectangle);
				}
			}
			this.Flow.Heaters.Remove(heater);
			Config.InvalidateDesigner();
		}

		/// <summary>
		/// Unlike paste and drop, this does not add the heater to Flow.Heaters. It only sizes,
		/// hosts and wires the control, and ControlAdded snaps its location.
		/// </summary>
		public void AddHeater(BaseHeater heater)
		{
			heater.HeaterControl.SetSizeforDesignPanel();
			this.Controls.Add(heater.HeaterControl);
			heater.HeaterControl.DefinitionChanged += new DefinitionChangedEvent(this.HeaterControl_DefinitionChanged);
		}

		/// <summary>
		/// X snaps to multiples of three times the setting, and Y to multiples of the setting plus
		/// 5. Example: with a setting of 10, X 47 gives grid 30 and remainder 17, so 30. Y 23 gives
		/// remainder 3, so 23 - (3 - 5) = 25. A setting of 0 or less returns the point unchanged.
		/// </summary>
		private Point SnapHeaterToGrid(Point p)
		{
			if (Config.SnapHeaterToGrid > 0)
			{
				int gridSize = Config.SnapHeaterToGrid * 3;
				int remainder = p.X % gridSize;
				if (remainder >= gridSize)
				{
					p.X += gridSize - remainder;
				}
				else
				{
					p.X -= remainder;
				}
				gridSize = Config.SnapHeaterToGrid;
				remainder = p.Y % gridSize;
				if (remainder < gridSize)
				{
					p.Y -= (remainder - 5);
				}
				else
				{
					p.Y += (gridSize - remainder - 5);
				}
			}
			return p;
		}

		/// <summary>
		/// The whole flow may hold only one HSort. A second one is refused with a message box.
		/// </summary>
		private bool CanAddHeater(BaseHeater heater)
		{
			int sortCount = 0;
			foreach (BaseHeater current in this.Flow.Heaters)
			{
				if (current is HSort)
				{
					sortCount++;
				}
			}
			if (heater is HSort && sortCount != 0)
			{
				MessageBox.Show(RM.GetString("FHDesignPage_1002"), Config.AppName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
			return true;
		}

		/// <summary>
		/// 1 px for normal pipes and 2 px for bold, whether selected or hovered. The caller
		/// disposes the pen.
		/// </summary>
		private Pen CreatePipePen(Pipe pipe)
		{
			Pen result;
			if (!pipe.Bold)
			{
				result = new Pen(Color.Black, 1f);
			}
			else
			{
				result = new Pen(Color.Black, 2f);
			}
			return result;
		}

		#endregion

		#region Layers

		public void MoveToLayer(BaseHeater heater, Guid layer)
		{
			MoveHeaterToLayer(heater, layer);
		}

		/// <summary>
		/// The pipe gets the new layer, then both end heaters move with everything connected to
		/// them. A null heater lookup is ignored by MoveHeaterToLayer.
		/// </summary>
		public void MoveToLayer(Pipe pipe, Guid layer)
		{
			if (this.Flow == null)
			{
				return;
			}
			pipe.Layer = layer;
			this.MoveHeaterToLayer(this.Flow.Heaters[pipe.GuidIn], layer);
			this.MoveHeaterToLayer(this.Flow.Heaters[pipe.GuidOut], layer);
		}

		/// <summary>
		/// Removes the control from this page and walks the heater's incoming and outgoing pipes,
		/// moving each pipe and then the heater at its other end. A pipe already on the target
		/// layer is not followed, and each pipe's layer is set before recursing, so every pipe is
		/// handled at most once and the walk ends. Example: moving B in A→B→C also moves A, C and
		/// both pipes.
		/// </summary>
		private void MoveHeaterToLayer(BaseHeater heater, Guid layer)
		{
			if (heater != null)
			{
				this.Controls.Remove(heater.HeaterControl);
				heater.Layer = layer;
				Pipe[] nearINPipes = this.Flow.Pipes.GetNearINPipes(heater.ID);
				if (nearINPipes != null)
				{
					Pipe[] inPipes = nearINPipes;
					for (int i = 0; i < inPipes.Length; i++)
					{
						Pipe pipe = inPipes[i];
						if (pipe.Layer != layer)
						{
							pipe.Layer = layer;
							this.MoveHeaterToLayer(this.Flow.Heaters[pipe.GuidOut], layer);
						}
					}
				}
				nearINPipes = this.Flow.Pipes.GetNearOUTPipes(heater.ID);
				if (nearINPipes != null)
				{
					Pipe[] outPipes = nearINPipes;
					for (int j = 0; j < outPipes.Length; j++)
					{
						Pipe outPipe = outPipes[j];
						if (outPipe.Layer != layer)
						{
							outPipe.Layer = layer;
							this.MoveHeaterToLayer(this.Flow.Heaters[outPipe.GuidIn], layer);
						}
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Disposes the components container created by InitializeComponent together with the page.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Only creates the components container, which Dispose releases.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
		}
	}
}
