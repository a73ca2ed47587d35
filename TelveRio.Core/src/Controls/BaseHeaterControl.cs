/*
 * Draws one heater of a flow and turns mouse, keyboard and menu input on it into edits of that
 * flow. On a design page it paints a symbol with connector stubs, selection and breakpoint marks.
 * There it lets the user select and move marked heaters, link heaters and fields by drag and drop,
 * and run commands from a right-click menu; on any other parent it paints a plain name row. Edits
 * go into the heater's FlowObject pipe and heater lists or through the parent page's selection
 * methods, and most end by raising DefinitionChanged. The static ActiveHeaterControl and the two
 * group bitmaps are shared by every instance.
 */
using TelveRio.Core.Heater;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


namespace TelveRio.Core.Controls
{

public class BaseHeaterControl : Control
{

/// <summary>
/// Shared by all instances: set by a mouse press on a control, or by painting a heater whose
/// breakpoint is active; the painter draws a bar under whichever control it holds.
/// </summary>
public static BaseHeaterControl ActiveHeaterControl ;
	protected ToolTip m_ToolTip;
	protected bool m_bNoInit = true;
	protected bool m_bSelect;
/// <summary>
/// Loaded once, by the first control constructed, and then reused by every later instance when
/// painting group markers.
/// </summary>
private static Bitmap s_GroupByBitmap;
private static Bitmap s_GroupOutBitmap;
/// <summary>
/// Starting size for a new control, which suits the name-row layout; SetSizeforDesignPanel switches
/// it to 50 by 50 for the design page.
/// </summary>
public static int DefaultHeight = 22;
public static int DefaultWidth = 115;
/// <summary>
/// Backing delegate for DefinitionChanged, read by FireEventDefinitionChanged.
/// </summary>
private DefinitionChangedEvent m_DefinitionChanged;

private IContainer m_Components;
/// <summary>
/// Pointer position inside this control at the Ctrl+click that began a move; MouseMove measures
/// each drag step from it.
/// </summary>
private Point m_DragStartPoint;
private BaseHeater m_Heater;
private bool m_bMarked;
public BaseHeaterControl()
{
	// Transparent back color is only allowed once this style is set, so the style comes before the
	// BackColor assignment below.
	SetStyle(ControlStyles.SupportsTransparentBackColor, true);
	InitializeComponent();
	DoubleBuffered = true;
	m_ToolTip = new ToolTip();
	m_ToolTip.AutoPopDelay = 30000;
	m_ToolTip.InitialDelay = 300;
	m_ToolTip.ReshowDelay = 300;
	m_ToolTip.ShowAlways = true;
	m_ToolTip.Popup += m_ToolTip_Popup;
	BackColor = Color.Transparent;
	// No heater is assigned yet at this point, so ToolTip falls back to ToString(); the popup
	// handler rebuilds the real text each time the tip is shown.
	m_ToolTip.SetToolTip(this, ToolTip);
	AllowDrop = true;
	base.Size = new Size(DefaultWidth, DefaultHeight);
	MouseEnter += BaseHeaterControl_MouseEnter;
	MouseLeave += BaseHeaterControl_MouseLeave;
	MouseDown += BaseHeaterControl_MouseDown;
	MouseMove += BaseHeaterControl_MouseMove;
	MouseUp += BaseHeaterControl_MouseUp;
	DragOver += BaseHeaterControl_DragOver;
	DragDrop += BaseHeaterControl_DragDrop;
	GotFocus += BaseHeaterControl_GotFocus;
	LostFocus += BaseHeaterControl_LostFocus;
	KeyDown += BaseHeaterControl_KeyDown;
	// The null check means the resources are read only by the first constructor call; white pixels
	// of both images become transparent.
	if (s_GroupByBitmap == null)
	{
		s_GroupByBitmap = new Bitmap(GetType().Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps.GroupBy-White.bmp"));
		s_GroupByBitmap.MakeTransparent(Color.White);
		var manifestResourceStream = GetType().Assembly.GetManifestResourceStream("TelveRio.Core.Bitmaps.GroupOut-White.bmp");
		s_GroupOutBitmap = new Bitmap(manifestResourceStream);
		s_GroupOutBitmap.MakeTransparent(Color.White);
		manifestResourceStream.Dispose();
	}
}

/// <summary>
/// Rebuilds the tip text just before it shows, so it reflects the heater's current state. An error
/// takes precedence over a warning in the heading; the heater's info message and a "----" separator
/// go before the normal tip text, and all of this is left out when the message is empty. SetToolTip
/// is called only when the text differs from what is already set.
/// </summary>
private void m_ToolTip_Popup(object sender, PopupEventArgs e)
{
	string text = string.Empty;
	if (Heater.InfoMessage.Length != 0)
	{
		if (!Heater.IsError)
		{
			if (Heater.IsWarning)
			{
				text = "WARNING:" + Environment.NewLine;
			}
		}
		else
		{
			text = "ERROR:" + Environment.NewLine;
		}
		text += Heater.InfoMessage;
		text = text + Environment.NewLine + "----" + Environment.NewLine;
	}
	text += ToolTip;
	if (m_ToolTip.GetToolTip(this).CompareTo(text) != 0)
	{
		m_ToolTip.SetToolTip(this, text);
	}
}

/// <summary>
/// Puts the heater on the clipboard and then removes it. When this control is marked on a design
/// page the whole selection is copied and deleted through the page instead.
/// </summary>
private void tsmiContextCopyHeater_Click(object sender, EventArgs e)
{
	if (Heater != null)
	{
		if (Marked && Parent.GetType() == typeof(FHDesignPage))
		{
			var fHDesignPage = (FHDesignPage)Parent;
			fHDesignPage.SelectedObjectsCopy();
			fHDesignPage.SelectedObjectsDelete();
		}
		else
		{
			Clipboard.SetData(DataFormats.UnicodeText, Heater.CopyAsXml(false, "CopyHeaters"));
			RemoveHeater(false);
		}
	}
}

/// <summary>
/// Copies the heater as XML, then removes it while joining its single incoming and outgoing pipe
/// (see RemoveHeater).
/// </summary>
private void tsmiContextCutHeaterAndPipes_Click(object sender, EventArgs e)
{
	if (Heater != null)
	{
		Clipboard.SetData(DataFormats.UnicodeText, Heater.CopyAsXml(false, "CopyHeaters"));
		RemoveHeater(true);
	}
}

/// <summary>
/// Copies without removing anything: the page's selection when this control is marked there,
/// otherwise just this heater as XML.
/// </summary>
private void tsmiContextCopyHeaterAsNew_Click(object sender, EventArgs e)
{
	if (Heater != null)
	{
		if (Marked && Parent.GetType() == typeof(FHDesignPage))
		{
			((FHDesignPage)Parent).SelectedObjectsCopy();
		}
		else
		{
			Clipboard.SetData(DataFormats.UnicodeText, Heater.CopyAsXml(false, "CopyHeaters"));
		}
	}
}

private void tsmiContextHelp_Click(object sender, EventArgs e)
{
	if (Heater != null)
	{
		Config.ShowSite(Heater.HelpFile);
	}
}

private void tsmiContextDeleteHeaterPipes_Click(object sender, EventArgs e)
{
	RemoveHeater(false);
}

private void tsmiContextNotes_Click(object sender, EventArgs e)
{
	ShowHeaterNotes();
}

private void tsmiContextCutHeater_Click(object sender, EventArgs e)
{
	RemoveHeater(true);
}

private void tsmiContextHeaterProps_Click(object sender, EventArgs e)
{
	ShowHeaterProperties();
}

/// <summary>
/// The menu item's Tag carries the target layer ID, as set when the layer submenu is built; a Tag
/// that is not a Guid leaves Guid.Empty. This heater is marked first so it is part of the selection
/// the page moves.
/// </summary>
private void tsmiContextToLayer_Selected(object sender, EventArgs e)
{
	if (Heater == null && Heater.HeaterControl == null)
	{
		return;
	}
	Heater.HeaterControl.Marked = true;
	Guid targetLayer;
	var menuItem = (MenuItem)sender;
	targetLayer = Guid.Empty;
	if (menuItem.Tag is Guid)
	{
		targetLayer = (Guid)menuItem.Tag;
	}
	var fHDesignPage = (FHDesignPage)Parent;
	fHDesignPage.SelectedObjectsSwitchToLayer(targetLayer);
}

/// <summary>
/// Marks this heater so it is included in the selection that the page moves onto a newly created
/// layer.
/// </summary>
private void tsmiContextToLayerNew_Click(object sender, EventArgs e)
{
	if (Heater == null && Heater.HeaterControl == null)
	{
		return;
	}
	Heater.HeaterControl.Marked = true;
	var fHDesignPage = (FHDesignPage)Parent;
	fHDesignPage.SelectedObjectsSwitchToNewLayer();
}

/// <summary>
/// Takes a copy of the heater before the dialog opens. OK keeps the edits and raises
/// DefinitionChanged. On any other result the copy replaces the entry with the same ID in the
/// flow's heater list and becomes this control's heater, so changes made in the dialog are dropped.
/// The Heater setter points the copy back at this control.
/// </summary>
private void ShowHeaterProperties()
{
	var baseHeater = Heater.Copy();
	if (Heater.ShowProperties() == DialogResult.OK)
	{
		FireEventDefinitionChanged();
		return;
	}
	if (baseHeater != null && baseHeater.FlowObject != null)
	{
		for (int i = 0; i < baseHeater.FlowObject.Heaters.Count; i++)
		{
			if (baseHeater.FlowObject.Heaters[i].ID == baseHeater.ID)
			{
				baseHeater.FlowObject.Heaters[i] = baseHeater;
				break;
			}
		}
		Heater = baseHeater;
	}
}

/// <summary>
/// Same revert-on-cancel pattern as ShowHeaterProperties, around the notes dialog.
/// </summary>
private void ShowHeaterNotes()
{
	var baseHeater = Heater.Copy();
	if (Heater.ShowNotes() == DialogResult.OK)
	{
		FireEventDefinitionChanged();
		return;
	}
	if (baseHeater != null && baseHeater.FlowObject != null)
	{
		for (int i = 0; i < baseHeater.FlowObject.Heaters.Count; i++)
		{
			if (baseHeater.FlowObject.Heaters[i].ID == baseHeater.ID)
			{
				baseHeater.FlowObject.Heaters[i] = baseHeater;
				break;
			}
		}
		Heater = baseHeater;
	}
}

/// <summary>
/// Flips the menu check and copies it into the heater, then repaints so the group marker replaces
/// the output stub.
/// </summary>
private void tsmiContextGroupBy_Click(object sender, EventArgs e)
{
	var menuItem = (MenuItem)sender;
	menuItem.Checked = !menuItem.Checked;
	Heater.ActAsGroupBy = menuItem.Checked;
	Invalidate();
	FireEventDefinitionChanged();
}

/// <summary>
/// Toggles the breakpoint flag and repaints; unlike the group toggles it raises no
/// DefinitionChanged.
/// </summary>
private void tsmiContextBreakpoint_Click(object sender, EventArgs e)
{
	var menuItem = (MenuItem)sender;
	menuItem.Checked = !menuItem.Checked;
	Heater.Breakpoint = menuItem.Checked;
	Invalidate();
}

private void tsmiContextGroupOut_Click(object sender, EventArgs e)
{
	var menuItem = (MenuItem)sender;
	menuItem.Checked = !menuItem.Checked;
	Heater.ActAsGroupOut = menuItem.Checked;
	Invalidate();
	FireEventDefinitionChanged();
}

/// <summary>
/// The page's FocusedHeaterControl points at this control only while the modal dialog is open, and
/// is cleared whatever the dialog returns.
/// </summary>
private void tsmiContextInputOrder_Click(object sender, EventArgs e)
{
	var changeHeaterInputOrder = new ChangeHeaterInputOrder();
	changeHeaterInputOrder.Location = changeHeaterInputOrder.PointToScreen(MousePosition);
	changeHeaterInputOrder.Heater = Heater;
	var fHDesignPage = (FHDesignPage)Parent;
	fHDesignPage.FocusedHeaterControl = this;
	if (changeHeaterInputOrder.ShowDialog() == DialogResult.OK)
	{
		FireEventDefinitionChanged();
	}
	fHDesignPage.FocusedHeaterControl = null;
}

/// <summary>
/// Delete removes the heater through the page's selection delete. Escape clears the page selection,
/// and only when the parent is a design page.
/// </summary>
private void BaseHeaterControl_KeyDown(object sender, KeyEventArgs e)
{
	Keys keyCode = e.KeyCode;
	if (keyCode != Keys.Escape)
	{
		if (keyCode == Keys.Delete)
		{
			RemoveHeater(false);
		}
	}
	else if (Parent.GetType() == typeof(FHDesignPage))
	{
		((FHDesignPage)Parent).ResetSelection();
	}
}

/// <summary>
/// Subscribers are added and removed without a lock. Each pass builds a new combined delegate from
/// the value last read and stores it only if the field still holds that value; if another thread
/// changed it in between, the loop retries with the newer value.
/// </summary>
public event DefinitionChangedEvent DefinitionChanged
{
	add
	{
		var current = m_DefinitionChanged;
		DefinitionChangedEvent previous;
		do
		{
			previous = current;
			var combined = (DefinitionChangedEvent)Delegate.Combine(previous, value);
			current = System.Threading.Interlocked.CompareExchange(ref m_DefinitionChanged, combined, previous);
		} while (current != previous);
	}
	remove
	{
		var current = m_DefinitionChanged;
		DefinitionChangedEvent previous;
		do
		{
			previous = current;
			var remaining = (DefinitionChangedEvent)Delegate.Remove(previous, value);
			current = System.Threading.Interlocked.CompareExchange(ref m_DefinitionChanged, remaining, previous);
		} while (current != previous);
	}
}

/// <summary>
/// Does nothing when there are no subscribers; otherwise it passes this control and its current
/// heater, with Change set to true.
/// </summary>
public void FireEventDefinitionChanged()
{
	if (m_DefinitionChanged == null)
	{
		return;
	}
	var fHDefinitionChangedEventArgs = new FHDefinitionChangedEventArgs();
	fHDefinitionChangedEventArgs.Change = true;
	fHDefinitionChangedEventArgs.Heater = Heater;
	m_DefinitionChanged(this, fHDefinitionChangedEventArgs);
}

/// <summary>
/// Starts from no effect and allows Link only when every check passes. Only drags over a design
/// page count, and a heater can't be dropped on itself. The pointer's half of the control picks the
/// side: the input side of a single-input heater refuses the drop if the heater takes no input
/// values or already has an incoming pipe. For heater drags, the dragged heater must have an output
/// to feed this input, or take input values to accept this output.
/// </summary>
private void BaseHeaterControl_DragOver(object sender, DragEventArgs e)
{
	e.Effect = DragDropEffects.None;
	var dragDropData = DragDropData.GetData(e);
	if (dragDropData != null)
	{
		if (!(Parent.GetType() != typeof(FHDesignPage)))
		{
			if (dragDropData.Data == (object)Heater)
			{
				return;
			}
			BaseHeater baseHeater = null;
			if (dragDropData.Type == DragDropType.HeaterIn || dragDropData.Type == DragDropType.HeaterOut)
			{
				baseHeater = (BaseHeater)dragDropData.Data;
			}
			var clientPoint = PointToClient(new Point(e.X, e.Y));
			bool isDropOnInput = IsDragDropIn(clientPoint.X);
			Field field;
			bool isDropOnOutput = IsDragDropOut(clientPoint.X);
			if (isDropOnInput && !Heater.MultiIN)
			{
				if (Heater.InValuesCount != 0)
				{
					if (Heater.FlowObject.Pipes.GetPipeCountIN(Heater.ID) > 0)
					{
						return;
					}
				}
				else
				{
					return;
				}
			}
			else if (baseHeater != null)
			{
				if (isDropOnInput && !baseHeater.Output)
				{
					return;
				}
				if (isDropOnOutput && baseHeater.InValuesCount == 0)
				{
					return;
				}
			}
			// Field drags branch off here: a field dragged from its output must land on this
			// heater's input and one dragged from its input on this heater's output. Such a link
			// is refused if the field already has an incoming pipe, and it is allowed only for
			// heaters whose RunAt is 0 or EachRow. Both branches end the method.
			if (dragDropData.Type != DragDropType.HeaterIn)
			{
				if (dragDropData.Type != DragDropType.HeaterOut)
				{
					if ((dragDropData.Type == DragDropType.FieldOut & isDropOnInput) || (dragDropData.Type == DragDropType.FieldIn & isDropOnOutput))
					{
						if (dragDropData.Data != null && dragDropData.Data is Field)
						{
							field = (Field)dragDropData.Data;
							if (Heater.FlowObject.Pipes.GetPipeCountIN(field.ID) > 0)
							{
								e.Effect = DragDropEffects.None;
								return;
							}
						}
						if (Heater.RunAt == 0 || Heater.RunAt == HeaterRunAt.EachRow)
						{
							e.Effect = DragDropEffects.Link;
						}
					}
					return;
				}
			}
			// A heater dragged from its input side must land on this heater's output, and one
			// dragged from its output side on this heater's input. The source control must be
			// another control that sits on a design page.
			if ((dragDropData.Type == DragDropType.HeaterIn && isDropOnOutput) || (dragDropData.Type == DragDropType.HeaterOut && isDropOnInput))
			{
				if (baseHeater.HeaterControl != this && baseHeater.HeaterControl.Parent.GetType() == typeof(FHDesignPage))
				{
					e.Effect = DragDropEffects.Link;
				}
			}
		}
	}
}

/// <summary>
/// Adds the pipe that DragOver approved. For a field, the field's definition type decides the pipe
/// direction, and the pipe goes into the list of the flow that the field's definition belongs to.
/// For a heater, the argument order depends on which side the drag started from, and the pipe goes
/// into this heater's flow. The new pipe takes this heater's layer. Then both design views are
/// repainted and DefinitionChanged is raised.
/// </summary>
private void BaseHeaterControl_DragDrop(object sender, DragEventArgs e)
{
	var dragDropData = DragDropData.GetData(e);
	if (dragDropData != null)
	{
		if (!(Parent.GetType() != typeof(FHDesignPage)))
		{
			if (dragDropData.Type != DragDropType.HeaterIn && dragDropData.Type != DragDropType.HeaterOut)
			{
				if (dragDropData.Type == DragDropType.FieldIn || dragDropData.Type == DragDropType.FieldOut)
				{
					var field = (Field)dragDropData.Data;
					Pipe value = null;
					if (field.Adapter.Definition.DefinitionType == DefinitionType.Read)
					{
						value = new Pipe(Heater.ID, field.ID, PipeType.OutFieldInHeater);
					}
					else
					{
						value = new Pipe(field.ID, Heater.ID, PipeType.OutHeaterInField);
					}
					value.Layer = Heater.Layer;
					field.Adapter.Definition.Flow.Pipes.Add(value);
				}
			}
			else
			{
				var baseHeater = (BaseHeater)dragDropData.Data;
				Pipe pipe = null;
				if (dragDropData.Type == DragDropType.HeaterOut)
				{
					pipe = new Pipe(Heater.ID, baseHeater.ID, PipeType.OutHeaterInHeater);
				}
				else
				{
					pipe = new Pipe(baseHeater.ID, Heater.ID, PipeType.OutHeaterInHeater);
				}
				pipe.Layer = Heater.Layer;
				Heater.FlowObject.Pipes.Add(pipe);
			}
			Focus();
			Config.InvalidateDesignPanel();
			Config.InvalidateDesigner();
			FireEventDefinitionChanged();
		}
	}
}

/// <summary>
/// Decides whether an X position inside this control counts as the input side. A heater with no
/// output counts all of it as input. A single-input heater that has output but no input values
/// counts none of it. Otherwise it is the left half: with Width 50, X 24 is input and X 25 is not,
/// since 50/2 = 25.
/// </summary>
protected bool IsDragDropIn(int MousePositionX)
{
	if (!Heater.Output)
	{
		return true;
	}
	if (!Heater.MultiIN && Heater.InValuesCount == 0)
	{
		return false;
	}
	if (Width / 2 <= MousePositionX)
	{
		return false;
	}
	return true;
}

/// <summary>
/// Heaters without output have no output side; otherwise it is the opposite of IsDragDropIn, so
/// each X belongs to at most one side.
/// </summary>
protected bool IsDragDropOut(int MousePositionX)
{
	if (!Heater.Output)
	{
		return false;
	}
	return !IsDragDropIn(MousePositionX);
}

/// <summary>
/// Makes the pipes touching this heater bold after clearing the bold flag on every other pipe. On a
/// design page it does nothing while other heaters are selected: with 2 selected and this one
/// marked, 2 &gt; 1, so it returns early and a multi-selection isn't overridden.
/// </summary>
private void HighlightNearPipes()
{
	if (Heater != null && Heater.FlowObject != null && Parent != null)
	{
		if (Parent.GetType() == typeof(FHDesignPage))
		{
			var fHDesignPage = (FHDesignPage)Parent;
			int selfMarkedCount = 0;
			if (Marked)
			{
				selfMarkedCount++;
			}
			if (fHDesignPage.SelectedHeaterCount > selfMarkedCount)
			{
				return;
			}
		}
		Heater.FlowObject.Pipes.ClearBold();
		var nearINPipes = Heater.FlowObject.Pipes.GetNearINPipes(Heater.ID);
		if (nearINPipes != null)
		{
			var array = nearINPipes;
			foreach (var pipe in array)
			{
				pipe.Bold = true;
			}
		}
		nearINPipes = Heater.FlowObject.Pipes.GetNearOUTPipes(Heater.ID);
		if (nearINPipes != null)
		{
			var array = nearINPipes;
			foreach (var outPipe in array)
			{
				outPipe.Bold = true;
			}
		}
		Config.InvalidateDesignPanel();
		Config.InvalidateDesigner();
	}
}

private void BaseHeaterControl_GotFocus(object sender, EventArgs e)
{
	HighlightNearPipes();
}

private void BaseHeaterControl_LostFocus(object sender, EventArgs e)
{
	Invalidate();
}

/// <summary>
/// Capture is turned on only by a Ctrl+left press, so without it this is plain hovering. While
/// captured, every marked heater, this one included, moves by the pointer's offset from
/// m_DragStartPoint. Because this control moves along with the pointer, that offset is the distance
/// covered since the last event.
/// </summary>
private void BaseHeaterControl_MouseMove(object sender, MouseEventArgs e)
{
	if (!Capture)
	{
		Cursor = Cursors.Default;
		return;
	}
	if (IsControlKeyDown())
	{
		Cursor = Cursors.SizeAll;
	}
	if (Parent is FHDesignPage)
	{
		((FHDesignPage)Parent).ResetSelectionArea();
	}
	foreach (var item in Heater.FlowObject.Heaters)
	{
		if (item.HeaterControl != null)
		{
			if (item == Heater)
			{
				item.HeaterControl.Marked = true;
			}
			if (item.HeaterControl.Marked)
			{
				int x = e.X - m_DragStartPoint.X + item.HeaterControl.Left;
				int y = e.Y - m_DragStartPoint.Y + item.HeaterControl.Top;
				item.HeaterControl.Location = new Point(x, y);
			}
		}
	}
	Config.InvalidateDesignPanel();
}

/// <summary>
/// A cursor other than the default means a Ctrl move took place. In that case every marked heater
/// is snapped to the grid, and the layout change is reported through DefinitionChanged.
/// </summary>
private void BaseHeaterControl_MouseUp(object sender, MouseEventArgs e)
{
	if (Capture)
	{
		Capture = false;
	}
	if (Cursor != Cursors.Default)
	{
		Cursor = Cursors.Default;
		foreach (var item in Heater.FlowObject.Heaters)
		{
			if (item.HeaterControl != null && item.HeaterControl.Marked)
			{
				item.HeaterControl.Location = SnapHeaterToGrid(item.HeaterControl.Location);
			}
		}
		FireEventDefinitionChanged();
		Config.InvalidateDesignPanel();
	}
}

/// <summary>
/// The steps run in order and several return early. A press that is not a right click and has no
/// Ctrl clears every mark in the flow. A left double-click opens properties. Ctrl+left toggles this
/// mark and starts a move. A plain left click selects only this heater. A right click builds the
/// context menu. Any other press begins a link drag from whichever side is under the pointer.
/// </summary>
private void BaseHeaterControl_MouseDown(object sender, MouseEventArgs e)
{
	int markedCount = 0;
	ActiveHeaterControl = this;
	if (e.Button != MouseButtons.Right && !IsControlKeyDown() && Heater != null && Parent.GetType() == typeof(FHDesignPage))
	{
		foreach (var item in Heater.FlowObject.Heaters)
		{
			if (item.HeaterControl != null)
			{
				item.HeaterControl.Marked = false;
				item.HeaterControl.Invalidate();
			}
		}
	}
	if (e.Button == MouseButtons.Left && e.Clicks >= 2 && Parent.GetType() == typeof(FHDesignPage))
	{
		Marked = false;
		ShowHeaterProperties();
		return;
	}
	if (e.Button == MouseButtons.Left && IsControlKeyDown() && Parent.GetType() == typeof(FHDesignPage))
	{
		m_DragStartPoint = e.Location;
		Marked = !Marked;
		Capture = true;
		return;
	}
	if (!Marked && e.Button == MouseButtons.Left && !IsControlKeyDown() && Parent.GetType() == typeof(FHDesignPage))
	{
		((FHDesignPage)Parent).ResetSelection();
		Marked = true;
	}
	if (e.Button == MouseButtons.Right)
	{
		bool onDesignPage = false;
		if (Parent.GetType() == typeof(FHDesignPage))
		{
			onDesignPage = true;
		}
		Focus();
		var contextMenu = new ContextMenu();
		if (!Marked && Parent.GetType() == typeof(FHDesignPage))
		{
			((FHDesignPage)Parent).ResetSelection();
		}
		contextMenu.MenuItems.Add(RM.GetString("BaseHeaterControl_1008"), tsmiContextCopyHeaterAsNew_Click);
		// Counts the marked heaters; most entries below appear only when at most one heater is
		// marked.
		if (Heater.FlowObject != null)
		{
			foreach (var item in Heater.FlowObject.Heaters)
			{
				if (item.HeaterControl != null && item.HeaterControl.Marked)
				{
					markedCount++;
				}
			}
		}
		if (onDesignPage)
		{
			contextMenu.MenuItems.Add(RM.GetString("BaseHeaterControl_1011"), tsmiContextCopyHeater_Click);
			if (Heater != null)
			{
				var nearINPipes = Heater.FlowObject.Pipes.GetNearINPipes(Heater.ID);
				var nearOUTPipes = Heater.FlowObject.Pipes.GetNearOUTPipes(Heater.ID);
				bool canReconnect = false;
				// The items that cut while rejoining pipes are offered only when this heater has
				// exactly one incoming and one outgoing pipe, the case RemoveHeater can bridge.
				if (markedCount <= 1 && nearINPipes != null && nearOUTPipes != null && nearINPipes.Length == 1 && nearOUTPipes.Length == 1)
				{
					canReconnect = true;
					contextMenu.MenuItems.Add(RM.GetString("BaseHeaterControl_1012"), tsmiContextCutHeaterAndPipes_Click);
				}
				contextMenu.MenuItems.Add(RM.GetString("BaseHeaterControl_1000"), tsmiContextDeleteHeaterPipes_Click);
				if (canReconnect)
				{
					contextMenu.MenuItems.Add(RM.GetString("BaseHeaterControl_1009"), tsmiContextCutHeater_Click);
				}
				if (markedCount <= 1)
				{
					contextMenu.MenuItems.Add("-");
					if (nearINPipes != null && nearINPipes.Length > 1)
					{
						contextMenu.MenuItems.Add(RM.GetString("BaseHeaterControl_1001"), tsmiContextInputOrder_Click);
						contextMenu.MenuItems.Add("-");
					}
					MenuItem menuItem = null;
					bool flowHasGroupBy = false;
					bool flowHasGroupOut = false;
					// The group options appear only if the flow has an HGroupBy or HGroupOut
					// heater and this heater supports that role.
					foreach (var flowHeater in Heater.FlowObject.Heaters)
					{
						if (flowHeater is HGroupBy)
						{
							flowHasGroupBy = true;
						}
						else if (flowHeater is HGroupOut)
						{
							flowHasGroupOut = true;
						}
					}
					if (flowHasGroupBy && Heater.SupportGroupBy)
					{
						menuItem = new MenuItem(RM.GetString("BaseHeaterControl_1002"), tsmiContextGroupBy_Click);
						menuItem.Checked = Heater.ActAsGroupBy;
						contextMenu.MenuItems.Add(menuItem);
					}
					if (flowHasGroupOut && Heater.SupportGroupOut)
					{
						menuItem = new MenuItem(RM.GetString("BaseHeaterControl_1003"), tsmiContextGroupOut_Click);
						menuItem.Checked = Heater.ActAsGroupOut;
						contextMenu.MenuItems.Add(menuItem);
					}
				}
			}
			// A layer submenu makes sense only with more than one layer; it lists every layer
			// except the one this heater is on.
			if (Heater.FlowObject.Layers.Count > 1)
			{
				var layerMenu = new MenuItem(RM.GetString("BaseHeaterControl_1007"));
				foreach (var layer in Heater.FlowObject.Layers)
				{
					if (!(layer.ID == Heater.Layer))
					{
						var layerItem = new MenuItem(layer.Name, tsmiContextToLayer_Selected);
						layerItem.Tag = layer.ID;
						layerMenu.MenuItems.Add(layerItem);
					}
				}
				contextMenu.MenuItems.Add(layerMenu);
			}
			contextMenu.MenuItems.Add(RM.GetString("BaseHeaterControl_1006"), tsmiContextToLayerNew_Click);
			contextMenu.MenuItems.Add("-");
			if (markedCount <= 1)
			{
				contextMenu.MenuItems.Add(RM.GetString("BaseHeaterControl_1004"), tsmiContextHeaterProps_Click);
				contextMenu.MenuItems.Add(RM.GetString("BaseHeaterControl_1013"), tsmiContextNotes_Click);
				var breakpointItem = new MenuItem(RM.GetString("BaseHeaterControl_1014"), tsmiContextBreakpoint_Click);
				breakpointItem.Checked = Heater.Breakpoint;
				contextMenu.MenuItems.Add(breakpointItem);
			}
		}
		if (markedCount <= 1)
		{
			contextMenu.MenuItems.Add(RM.GetString("BaseHeaterControl_1005"), tsmiContextHelp_Click);
		}
		// The menu takes the button release, so the capture of the press is released here.
		Capture = false;
		contextMenu.Show(this, PointToClient(Control.MousePosition));
		return;
	}
	// Reached by left presses without Ctrl, and by other non-right buttons. A press on a heater
	// with no output that is not on its input side starts no drag.
	var dragDropType = DragDropType.None;
	if (IsDragDropIn(e.X))
	{
		dragDropType = DragDropType.HeaterIn;
	}
	else
	{
		if (!Heater.Output)
		{
			return;
		}
		dragDropType = DragDropType.HeaterOut;
	}
	// The press offset travels with the drag data in OffsetX and OffsetY.
	var dragDropData = new DragDropData(this, dragDropType, Heater);
	dragDropData.OffsetX = e.X;
	dragDropData.OffsetY = e.Y;
	DoDragDrop(dragDropData, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
	Focus();
}

private void BaseHeaterControl_MouseLeave(object sender, EventArgs e)
{
	m_bSelect = false;
	Invalidate();
}

private void BaseHeaterControl_MouseEnter(object sender, EventArgs e)
{
	m_bSelect = true;
	Invalidate();
}

/// <summary>
/// Coordinates assume the 50 by 50 size from SetSizeforDesignPanel: the body is the square from 14
/// to 36, stubs sit on the row at y 25, the input at x 0 to 12 and the output at x 38 to 45. When
/// no Graphics is passed, the method creates one for this control.
/// </summary>
public void PaintOnDesignPanel(Graphics g = null)
{
	if (Heater != null && Heater.BreakpointActive)
	{
		ActiveHeaterControl = this;
	}
	if (g == null)
	{
		g = CreateGraphics();
	}
	g.SmoothingMode = SmoothingMode.HighQuality;
	var brush = new SolidBrush(Heater.BackColor);
	g.FillRectangle(brush, 14, 14, 22, 22);
	var pen = new Pen(Color.Black, 4f);
	pen.StartCap = LineCap.RoundAnchor;
	pen.EndCap = LineCap.Square;
	// Error shows red and beats warning, which shows yellow. The active control gets a bar along
	// the bottom, and any error or warning adds a small square at the top-right corner.
	if (ActiveHeaterControl == this || Heater.IsError || Heater.IsWarning)
	{
		var color = Color.Black;
		if (!Heater.IsError)
		{
			if (Heater.IsWarning)
			{
				color = Color.Yellow;
			}
		}
		else
		{
			color = Color.Red;
		}
		var statusPen = new Pen(color, 4f);
		if (ActiveHeaterControl == this)
		{
			g.DrawLine(statusPen, 14, Height - 4, 36, Height - 4);
		}
		if (Heater.IsError || Heater.IsWarning)
		{
			g.DrawRectangle(statusPen, Width - 4, 0, 4, 4);
		}
	}
	// Heaters that run only at start or at end get a bar on the left or right side instead of
	// connector stubs.
	if (Heater.RunAt != 0 && Heater.RunAt != HeaterRunAt.EachRow)
	{
		var runAtPen = new Pen(Color.Black, 5f);
		if (Heater.RunAt == HeaterRunAt.Start)
		{
			g.DrawLine(runAtPen, 5, 25, 14, 25);
			g.DrawLine(runAtPen, 3, 18, 3, 32);
		}
		else if (Heater.RunAt == HeaterRunAt.End)
		{
			g.DrawLine(runAtPen, 45, 25, 36, 25);
			g.DrawLine(runAtPen, 47, 18, 47, 32);
		}
		runAtPen.Dispose();
	}
	else
	{
		// Input stub shape: an arrow for single input, a diamond for multi-input that runs per
		// row, and a plain round-capped line for other multi-input heaters.
		if (Heater.MultiIN || Heater.InValuesCount != 0)
		{
			if (!Heater.MultiIN)
			{
				var arrowPen = new Pen(Color.Black, 5f);
				arrowPen.StartCap = LineCap.ArrowAnchor;
				arrowPen.EndCap = LineCap.Square;
				g.DrawLine(arrowPen, 0, 25, 12, 25);
				arrowPen.Dispose();
			}
			else if (Heater.RunAt == HeaterRunAt.EachRow)
			{
				var inDiamondPen = new Pen(Color.Black, 5f);
				inDiamondPen.StartCap = LineCap.DiamondAnchor;
				inDiamondPen.EndCap = LineCap.Square;
				g.DrawLine(inDiamondPen, 5, 25, 12, 25);
				inDiamondPen.Dispose();
			}
			else
			{
				g.DrawLine(pen, 4, 25, 12, 25);
			}
		}
		if (Heater.Output)
		{
			// A heater that acts as a group shows the group bitmap near its output in place of the
			// output stub.
			if (!Heater.ActAsGroupBy && !Heater.ActAsGroupOut)
			{
				if (Heater.RunAt == HeaterRunAt.EachRow)
				{
					var outDiamondPen = new Pen(Color.Black, 5f);
					outDiamondPen.StartCap = LineCap.DiamondAnchor;
					outDiamondPen.EndCap = LineCap.Square;
					g.DrawLine(outDiamondPen, 45, 25, 38, 25);
					outDiamondPen.Dispose();
				}
				else
				{
					g.DrawLine(pen, 45, 25, 38, 25);
				}
			}
			else
			{
				g.DrawLine(pen, 45, 25, 44, 25);
				if (Heater.ActAsGroupOut)
				{
					g.DrawImage(s_GroupOutBitmap, 33, 17);
				}
				else
				{
					g.DrawImage(s_GroupByBitmap, 31, 17);
				}
			}
		}
		// A heater with neither input values nor output gets bars on both sides.
		if (Heater.InValuesCount == 0 && !Heater.Output)
		{
			var barsPen = new Pen(Color.Black, 5f);
			g.DrawLine(barsPen, 5, 25, 14, 25);
			g.DrawLine(barsPen, 3, 18, 3, 32);
			g.DrawLine(barsPen, 45, 25, 36, 25);
			g.DrawLine(barsPen, 47, 18, 47, 32);
			barsPen.Dispose();
		}
	}
	// The heater's image wins; a custom script heater without one shows its short name as text
	// instead.
	if (Heater.Image != null)
	{
		g.DrawImage(Heater.Image, 17, 17, 16, 16);
	}
	else if (Heater.GetType() == typeof(HCustomScript))
	{
		var hCustomScript = (HCustomScript)Heater;
		var font = new Font(FontFamily.GenericSansSerif, 9f, FontStyle.Bold);
		g.DrawString(hCustomScript.ShortName, font, Brushes.Black, 15f, 17f);
	}
	if (Marked)
	{
		var markPen = new Pen(Color.Black, 1f);
		var dashPattern = new float[] { 2f, 2f };
		markPen.DashPattern = dashPattern;
		g.DrawRectangle(markPen, 1, 1, Width - 2, Height - 2);
	}
	// A set breakpoint is a thin dashed red ellipse; an active one is a solid ellipse 4 pixels
	// wide, inset by 2.
	if (Heater.Breakpoint || Heater.BreakpointActive)
	{
		int width = 1;
		if (Heater.BreakpointActive)
		{
			width = 4;
		}
		var breakpointPen = new Pen(Color.Red, width);
		if (!Heater.BreakpointActive)
		{
			var breakpointDashPattern = new float[] { 2f, 2f };
			breakpointPen.DashPattern = breakpointDashPattern;
		}
		if (Heater.BreakpointActive)
		{
			g.DrawEllipse(breakpointPen, 2, 2, Width - 4, Height - 4);
		}
		else
		{
			g.DrawEllipse(breakpointPen, 1, 1, Width - 2, Height - 2);
		}
	}
	pen.Dispose();
	brush.Dispose();
}

/// <summary>
/// Compact row used outside the design page: a colored square holding the icon or the short name,
/// with the display name to its right, all inside a black border.
/// </summary>
protected void PaintOnSelectControl(PaintEventArgs pe)
{
	var graphics = pe.Graphics;
	graphics.SmoothingMode = SmoothingMode.HighQuality;
	var brush = new SolidBrush(Heater.BackColor);
	graphics.FillRectangle(brush, 0, 0, 21, 21);
	graphics.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);
	var font = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Bold);
	graphics.DrawString(Heater.DisplayName, font, Brushes.Black, 23f, 4f);
	if (Heater.Image == null)
	{
		if (Heater.GetType() == typeof(HCustomScript))
		{
			var hCustomScript = (HCustomScript)Heater;
			var shortNameFont = new Font(FontFamily.GenericSansSerif, 9f, FontStyle.Bold);
			graphics.DrawString(hCustomScript.ShortName, shortNameFont, Brushes.Black, 1f, 3f);
		}
	}
	else
	{
		graphics.DrawImage(Heater.Image, 2, 3, 16, 16);
	}
}

/// <summary>
/// Without a parent there is nothing to decide on, so nothing is drawn; a design page parent
/// selects the symbol layout and any other parent the row layout.
/// </summary>
protected override void OnPaint(PaintEventArgs pe)
{
	if (Parent == null)
	{
		return;
	}
	if (Parent.GetType() == typeof(FHDesignPage))
	{
		PaintOnDesignPanel(pe.Graphics);
	}
	else
	{
		PaintOnSelectControl(pe);
	}
	base.OnPaint(pe);
}

public virtual void SetSizeforDesignPanel()
{
	Size = new Size(50, 50);
}

public new Size Size
{
	get
	{
		return base.Size;
	}
	set
	{
		base.Size = value;
	}
}

[Browsable(false)]
public BaseHeater Heater
{
	get
	{
		return m_Heater;
	}
	// Setting a heater also points that heater back at this control, which code elsewhere in this
	// control uses through Heater.HeaterControl.
	set
	{
		m_Heater = value;
		if (m_Heater != null)
		{
			m_Heater.HeaterControl = this;
		}
	}
}

/// <summary>
/// Clears the debugging view shown by FHSetCheckPointView; Refresh repaints at once rather than
/// waiting for a later paint.
/// </summary>
public void FHDebugHeaterEnd()
{
	Marked = false;
	Heater.BreakpointActive = false;
	Refresh();
}

/// <summary>
/// Marks the heater stopped at a checkpoint, highlights its pipes and repaints right away.
/// </summary>
public void FHSetCheckPointView()
{
	Marked = true;
	Heater.BreakpointActive = true;
	HighlightNearPipes();
	Refresh();
}

[Browsable(false)]
public bool Marked
{
	get
	{
		return m_bMarked;
	}
	set
	{
		m_bMarked = value;
		Invalidate();
	}
}

public string ToolTip
{
	get
	{
		if (Heater != null)
		{
			return Heater.ToolTipText;
		}
		return ToString();
	}
}

/// <summary>
/// Pipe ends attach at the middle of the left edge, in the parent's coordinates.
/// </summary>
public Point GetPipePointIn(Guid FieldOrHeater)
{
	return new Point(Location.X, Location.Y + Height / 2);
}

/// <summary>
/// The output end is the middle of the right edge, in the parent's coordinates.
/// </summary>
public Point GetPipePointOut(Guid FieldOrHeater)
{
	return new Point(Location.X + Width, Location.Y + Height / 2);
}

/// <summary>
/// Steps are taken from the Config setting and nothing changes when it is 0 or less. X uses three
/// times the setting: with setting 10 and X 47, the step is 30, the offset 17, so X becomes 30. Y
/// uses the setting itself plus 5: Y 23 has offset 3, so Y becomes 23 - (3 - 5) = 25.
/// </summary>
private Point SnapHeaterToGrid(Point p)
{
	if (Config.SnapHeaterToGrid > 0)
	{
		int gridStep = Config.SnapHeaterToGrid * 3;
		int gridOffset = p.X % gridStep;
		if (gridOffset < gridStep)
		{
			p.X -= gridOffset;
		}
		else
		{
			p.X += gridStep - gridOffset;
		}
		gridStep = Config.SnapHeaterToGrid;
		gridOffset = p.Y % gridStep;
		if (gridOffset >= gridStep)
		{
			p.Y += gridStep - gridOffset - 5;
		}
		else
		{
			p.Y -= gridOffset - 5;
		}
	}
	return p;
}

/// <summary>
/// Returns true only when ModifierKeys equals exactly one of these values, so Ctrl held together
/// with Shift or Alt gives false.
/// </summary>
private bool IsControlKeyDown()
{
	Keys modifierKeys = ModifierKeys;
	if (modifierKeys != Keys.ControlKey && modifierKeys != Keys.LControlKey && modifierKeys != Keys.RControlKey && modifierKeys != Keys.Control)
	{
		return false;
	}
	return true;
}

/// <summary>
/// Does anything only on a design page. Without reconnecting, this heater is marked and the page
/// deletes the selection. With reconnecting and exactly one pipe on each side, the two pipes are
/// replaced by one joining the far ends. Field into heater into heater keeps OutFieldInHeater,
/// heater into heater into field keeps OutHeaterInField, heater on both sides gives
/// OutHeaterInHeater, and any other pair gives OutFieldInField. The bridging pipe takes the active
/// layer.
/// </summary>
private void RemoveHeater(bool reconnectPipes)
{
	if (!(Parent.GetType() != typeof(FHDesignPage)))
	{
		if (!reconnectPipes)
		{
			Heater.HeaterControl.Marked = true;
			((FHDesignPage)Parent).SelectedObjectsDelete();
		}
		else
		{
			var nearINPipes = Heater.FlowObject.Pipes.GetNearINPipes(Heater.ID);
			var nearOUTPipes = Heater.FlowObject.Pipes.GetNearOUTPipes(Heater.ID);
			if (nearINPipes.Length == 1 && nearOUTPipes.Length == 1)
			{
				var pipeType = PipeType.OutFieldInField;
				if (nearINPipes[0].PipeType == PipeType.OutHeaterInHeater && nearOUTPipes[0].PipeType == PipeType.OutHeaterInHeater)
				{
					pipeType = PipeType.OutHeaterInHeater;
				}
				else if (nearINPipes[0].PipeType == PipeType.OutFieldInHeater && nearOUTPipes[0].PipeType == PipeType.OutHeaterInHeater)
				{
					pipeType = PipeType.OutFieldInHeater;
				}
				else if (nearINPipes[0].PipeType == PipeType.OutHeaterInHeater && nearOUTPipes[0].PipeType == PipeType.OutHeaterInField)
				{
					pipeType = PipeType.OutHeaterInField;
				}
				var pipe = new Pipe(nearOUTPipes[0].GuidIn, nearINPipes[0].GuidOut, pipeType);
				pipe.Layer = Config.ActiveLayer;
				bool outPipeFound;
				Guid iD;
				int outPipeIndex = 0;
				// Find where the outgoing pipe sits in the pipe list once the incoming pipe is
				// gone, so the bridging pipe can be inserted at that same index and the order of
				// the other pipes stays the same.
				Heater.FlowObject.Pipes.Remove(nearINPipes[0]);
				for (outPipeFound = false, outPipeIndex = 0; outPipeIndex < Heater.FlowObject.Pipes.Count; outPipeIndex++)
				{
					iD = Heater.FlowObject.Pipes[outPipeIndex].ID;
					if (iD.CompareTo(nearOUTPipes[0].ID) == 0)
					{
						outPipeFound = true;
						break;
					}
				}
				Heater.FlowObject.Pipes.Remove(nearOUTPipes[0]);
				if (outPipeFound)
				{
					Heater.FlowObject.Pipes.Insert(outPipeIndex, pipe);
				}
			}
			// Repeats until Remove returns false, so every occurrence of this heater leaves the
			// list.
			while (Heater.FlowObject.Heaters.Remove(Heater))
			{
			}
			// The change is raised before the control leaves the page, so listeners still see it
			// attached; the page selection is reset afterwards.
			FireEventDefinitionChanged();
			var fHDesignPage = (FHDesignPage)Parent;
			fHDesignPage.Controls.Remove(this);
			fHDesignPage.ResetSelection();
		}
	}
}

/// <summary>
/// Frees the component container made in InitializeComponent before the base control is released.
/// </summary>
protected override void Dispose(bool disposing)
{
	if (disposing && m_Components != null)
	{
		m_Components.Dispose();
	}
	base.Dispose(disposing);
}

private void InitializeComponent()
{
	m_Components = new Container();
}
}
}
