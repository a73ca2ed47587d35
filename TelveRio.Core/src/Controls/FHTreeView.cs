/*
 * Shows a definition's adapters as top-level nodes with their fields beneath, with a blank
 * separator node between adapters. Tree edits, drags, keys and context-menu commands become
 * changes to the Definition's adapter field lists and Flow pipes. Whole rebuilds go through the
 * Definition setter into UpdateNodes, which writes each node back onto its adapter's or field's
 * TreeNode, and later lookups by position, selection and drag target rely on those links. On
 * message 15 field fonts and colours are recomputed from the pipes and the active layer, then
 * short pipe stubs are drawn beside linked fields. The disableUpdate flag, set around programmatic
 * node changes, keeps DefinitionChanged and the stored per-layer expand state quiet during
 * rebuilds.
 */
#define TRACE

using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.Drawing.Drawing2D;

using TelveRio.Core.Adapter;
using TelveRio.Core.Heater;

namespace TelveRio.Core.Controls
{
	public class FHTreeView : TreeView
	{
        /// <summary>
        /// The node last found under the pointer during a drag started in this tree; when the
        /// pointer reaches another node the control refreshes, so the insertion line drawn for the
        /// old node disappears.
        /// </summary>
        FHTreeNode dropNode;
        Definition _definition;
        /// <summary>
        /// Adapters parsed from clipboard text by a click on empty tree space, each with a fresh
        /// ID, or null entries where parsing gave null; pasted by MenuItemPasteAdapterClick and
        /// cleared by clicking a separator node or when the clipboard holds no Unicode text.
        /// </summary>
        BaseAdapter[] copiedAdapters;
        /// <summary>
        /// Starts true, so DefinitionChanged and the expand and collapse handlers stay silent until
        /// the first UpdateNodes, SetHideAdapters or UpdateNodesColors run ends by clearing it;
        /// each of those sets it again while it changes nodes itself.
        /// </summary>
        bool disableUpdate = true;

        /// <summary>
        /// Regular face for field nodes after the colour pass; the italic face marks fields whose
        /// pipes lie on another layer; the bold face is the control font and the adapter node font.
        /// </summary>
        Font fontStandart = new Font(FontFamily.GenericSansSerif, 8.25f, FontStyle.Regular);
        Font fontItalic = new Font(FontFamily.GenericSansSerif, 8.25f, FontStyle.Italic);
        Font fontBold = new Font(FontFamily.GenericSansSerif, 8.25f, FontStyle.Bold);

        public FHTreeView()
        {
            // Nodes without their own NodeFont, such as separators and field nodes before the
            // first colour pass, draw in this bold font.
            this.Font = fontBold;

            // The image indexes set in AddField and AddAdapter point into this list.
            ImageList = Field.GetImageList();
            ItemHeight = 20;

            // AllowDrop lets DragOver and DragDrop fire; LabelEdit lets F2 and the rename menu
            // item start BeginEdit.
            AllowDrop = true;
            LabelEdit = true;
            ShowNodeToolTips = true;

            KeyDown += new System.Windows.Forms.KeyEventHandler(this.FHTreeView_KeyDown);
            ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.FHTreeView_ItemDrag);
            DragOver += new System.Windows.Forms.DragEventHandler(this.FHTreeView_DragOver);
            DragDrop += new System.Windows.Forms.DragEventHandler(this.FHTreeView_DragDrop);

            MouseDown += new System.Windows.Forms.MouseEventHandler(this.FHTreeView_MouseDown);
            AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.FHTreeView_AfterSelect);
            BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.FHTreeView_BeforeLabelEdit);
            AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.FHTreeView_AfterLabelEdit);
            AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.FHTreeView_AfterCollapse);
            AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.FHTreeView_AfterExpand);
        }

        public event DefinitionChangedEvent DefinitionChanged;

        /// <summary>
        /// Raises DefinitionChanged only when a handler is attached and disableUpdate is false; the
        /// flag travels in the args, so MenuItemShowFieldsClick can report a cancelled configurator
        /// with false while still notifying.
        /// </summary>
        void InvokeDefChanged(bool change)
        {
            if ((DefinitionChanged != null) && !disableUpdate)
            {
                FHDefinitionChangedEventArgs args = new FHDefinitionChangedEventArgs();
                args.Change = change;
                DefinitionChanged(this, args);
            }
        }

        /// <summary>
        /// Shorthand for a notification that reports a change.
        /// </summary>
        void InvokeDefChanged()
        {
            InvokeDefChanged(true);
        }        

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // Field node fonts and colours are set before the base control handles message 15, so
            // the painting that follows already uses them.
            if (m.Msg == 15) UpdateFieldsColors();

            base.WndProc(ref m);

            // Message 277 repaints the design panel; for message 15 the pipe stubs are drawn after
            // the base handling, so they sit on top of what the base control painted.
            switch (m.Msg)
            {
                case 277:
                    Config.InvalidateDesignPanel();
                    break;

                case 15:
                    DoubleBufferPaintNodes();
                    break;
            }
        }

        #region Drag functions

        /// <summary>
        /// Starts from None and sets an effect only when a branch accepts: a field dragged inside
        /// this tree is a reorder (Move), a drag from elsewhere onto a field node links (Link), and
        /// a drag onto empty space or a separator in a Write definition adds a new field (Copy).
        /// </summary>
        void FHTreeView_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;

            DragDropData ddData = DragDropData.GetData(e);
            if (ddData == null) return;

            // The pointer is converted to client space so GetNodeAt can find the node under it; a
            // null result means empty space below the last node.
            Point cp = PointToClient(Control.MousePosition);
            FHTreeNode catchnode = (FHTreeNode) GetNodeAt(cp);

            // Drags started by this tree are handled here and never reach the linking rules below.
            if (ddData.Sender == this)
            {
                // DrawBorder paints directly on the surface, so a refresh is the only thing that
                // erases the previous node's line.
                if (dropNode != catchnode)
                {
                    // remove dropNode border
                    Refresh();
                }
                dropNode = catchnode;

                if (ddData.Data is Field)
                {                    
                    Field field = (Field)ddData.Data;
                    // Fields of an adapter whose ShortName is XMLAdapter are never reordered.
                    if ((field.Adapter != null) && (field.Adapter.ShortName == "XMLAdapter"))
                    {
                        return;
                    }

                    if ((Definition.DefinitionType == DefinitionType.Read) && (!field.Adapter.AllowMoveFieldsOnRead))
                    {
                        return;
                    }

                    // With no node under the pointer, the target becomes the last top-level node,
                    // or that node's last child when it has any, so a drop in empty space moves
                    // the field to the end of the last adapter.
                    if (catchnode == null)
                    {
                        FHTreeNode lastNode = (FHTreeNode) Nodes[Nodes.Count - 1];
                        if (lastNode.Nodes.Count > 0)
                        {
                            lastNode = (FHTreeNode) lastNode.Nodes[lastNode.Nodes.Count - 1];
                        }

                        // The target must be an adapter node, or a field node of the same adapter
                        // as the dragged field, and not the dragged field itself; separators and
                        // other adapters refuse the drop. DragDrop repeats these checks.
                        if ((lastNode.Adapter == null) && (lastNode.Field == null)) return;
                        if ((lastNode.Field != null) && (lastNode.Field.Adapter != field.Adapter)) return;
                        if ((lastNode.Adapter != null) && (lastNode.Adapter != field.Adapter)) return;
                        if (lastNode.Field == field) return;

                        catchnode = lastNode;
                    }
                    else
                    {
                        // The same four checks as for the fallback target, applied to the node
                        // under the pointer.
                        if ((catchnode.Adapter == null) && (catchnode.Field == null)) return;
                        if ((catchnode.Field != null) && (catchnode.Field.Adapter != field.Adapter)) return;
                        if ((catchnode.Adapter != null) && (catchnode.Adapter != field.Adapter)) return;
                        if (catchnode.Field == field) return;
                    }

                    // Accepting shows a Move cursor and draws the insertion line under the target.
                    e.Effect = DragDropEffects.Move;
                    DrawBorder(catchnode);
                }

                // Drags from this tree that carry anything other than a Field keep the effect
                // None.
                return;
            }

            // Index of the adapter section under the pointer, used only when the drop falls on
            // empty space or a separator.
            int activeAdapterIndex = GetAdapterIndex(cp.Y);
            if (catchnode != null)
            {
                // Adapter nodes return here with None; a separator node, which has neither adapter
                // nor field, falls through to the auto-add check below.
                if (catchnode.Adapter != null || catchnode.Field != null)
                {
                    if (catchnode.Field == null) return;

                    // do not allow drop on a field which already takes a value
                    if (Definition.Flow.Pipes.GetPipeCountIN(catchnode.Field.ID) > 0)
                    {
                        e.Effect = DragDropEffects.None;
                        return;
                    }

                    // Focusing and selecting the hovered field while dragging fires AfterSelect,
                    // which bolds its pipes, so the field's current links show while the pointer
                    // is over it.
                    Focus(); SelectedNode = catchnode;
                    // In a Read definition a heater input links only when it has at least one
                    // in-value, and a field input links only while the dragged field has no
                    // incoming pipe yet.
                    if (Definition.DefinitionType == DefinitionType.Read)
                    {
                        if (ddData.Type == DragDropType.HeaterIn)
                        {
                            if (((BaseHeater)ddData.Data).InValuesCount != 0)
                            {
                                e.Effect = DragDropEffects.Link;
                            }
                        }
                        else if (ddData.Type == DragDropType.FieldIn)
                        {
                            // A FieldIn drag whose data is missing or not a Field still links.
                            if ((ddData.Data != null) && (ddData.Data is Field))
                            {
                                Field infield = (Field)ddData.Data;
                                // do not allow any Field to bind with many Fields from IN adapters
                                if (Definition.Flow.Pipes.GetPipeCountIN(infield.ID) > 0)
                                {
                                    e.Effect = DragDropEffects.None;
                                }
                                else e.Effect = DragDropEffects.Link;
                            }
                            else e.Effect = DragDropEffects.Link;
                        }
                    }
                    else
                    {
                        // do not allow any action to Fields which take values from other Fields
                        if (catchnode.Field.TakeValueFromField == Guid.Empty)
                        {
                            // In a Write definition a target field that takes its value from
                            // another field accepts nothing; otherwise heater and field outputs
                            // link.
                            if (ddData.Type == DragDropType.HeaterOut)
                            {
                                e.Effect = DragDropEffects.Link;
                            }
                            else if (ddData.Type == DragDropType.FieldOut)
                            {
                                e.Effect = DragDropEffects.Link;
                            }
                        }
                        else e.Effect = DragDropEffects.None;
                    }
                    return;
                }
            }

            // On empty space or a separator, a Write definition accepts a heater or field output
            // as Copy when the adapter section under the pointer allows auto-added fields;
            // DragDrop then creates the field.
            if (Definition.DefinitionType == DefinitionType.Write)
            {
                if ((Definition.Adapters.Count > activeAdapterIndex) && (Definition.Adapters[activeAdapterIndex].AllowAutoAddedFields))
                {
                    if ((ddData.Type == DragDropType.HeaterOut) || ((ddData.Type == DragDropType.FieldOut)))
                    {
                        e.Effect = DragDropEffects.Copy;
                    }
                }
            }
        }

        /// <summary>
        /// Applies what DragOver accepted: a reorder inside an adapter's Fields, a new pipe to an
        /// existing field, or a new auto-added field with its pipe. Unless an early check returns,
        /// it then adds missing nodes, raises DefinitionChanged and repaints, even when no branch
        /// changed anything.
        /// </summary>
        void FHTreeView_DragDrop(object sender, DragEventArgs e)
        {
            DragDropData ddData = DragDropData.GetData(e);
            if (ddData == null) return;

            Point cp = PointToClient(Control.MousePosition);
            FHTreeNode catchnode = (FHTreeNode) GetNodeAt(cp);
            int activeAdapterIndex = GetAdapterIndex(cp.Y);

            Pipe pipe = null;       // pipe to add
            Field reFocusField = null;    // on this field should be focused

            // The target checks from DragOver run again here on the pointer position at drop time.
            if (ddData.Sender == this)
            {
                if (ddData.Data is Field)
                {
                    Field df = (Field)ddData.Data;
                    if (catchnode == null)
                    {
                        FHTreeNode lastNode = (FHTreeNode) Nodes[Nodes.Count - 1];
                        if (lastNode.Nodes.Count > 0)
                        {
                            lastNode = (FHTreeNode) lastNode.Nodes[lastNode.Nodes.Count - 1];
                        }

                        if ((lastNode.Adapter == null) && (lastNode.Field == null)) return;
                        if ((lastNode.Field != null) && (lastNode.Field.Adapter != df.Adapter)) return;
                        if ((lastNode.Adapter != null) && (lastNode.Adapter != df.Adapter)) return;
                        if (lastNode.Field == df) return;

                        catchnode = lastNode;
                    }
                    else
                    {
                        if ((catchnode.Adapter == null) && (catchnode.Field == null)) return;
                        if ((catchnode.Field != null) && (catchnode.Field.Adapter != df.Adapter)) return;
                        if ((catchnode.Adapter != null) && (catchnode.Adapter != df.Adapter)) return;
                        if (catchnode.Field == df) return;
                    }

                    BaseAdapter target = null;
                    // Dropping on a field inserts after that field; dropping on the adapter node
                    // puts the field first.
                    if (catchnode.Adapter == null)
                    {
                        if (catchnode.Field != null)
                        {
                            target = catchnode.Field.Adapter;
                            target.Fields.Remove(df);

                            // After the dragged field is removed, position counts from 1 until the
                            // target field is met, so the field lands just after the target. With
                            // [A, B, C] and A dropped on C, removing A leaves [B, C], the loop
                            // stops at C with position 2, and the insert gives [B, C, A]; C
                            // dropped on A gives position 1 and [A, C, B].
                            int position = 1;
                            foreach (Field targetField in target.Fields)
                            {
                                if (targetField.ID == catchnode.Field.ID)
                                {
                                    break;
                                }
                                position++;
                            }

                            target.Fields.Insert(position, df);
                        }
                    }
                    else
                    {
                        target = catchnode.Adapter;
                        target.Fields.Remove(df);
                        target.Fields.Insert(0, df);
                    }

                    // remove all child fields from this nodes
                    FHTreeNode sourceNode = (FHTreeNode) df.Adapter.TreeNode;
                    // FieldsToNode, run by UpdateNodesColors below, adds only missing nodes, so
                    // clearing the adapter's child nodes makes it rebuild them in the new list
                    // order.
                    if (sourceNode != null)
                    {
                        sourceNode.Nodes.Clear();
                    }
                    // The moved field's old node is gone after the clear, so it is looked up again
                    // by ID once the nodes are rebuilt.
                    reFocusField = df;
                }
                else return;
            }
            else
            {
                // On a field or adapter node the drop adds a pipe between the dragged object and
                // the node's field. The argument order differs: in Read the dragged object's ID
                // comes first, in Write the tree field's ID does.
                if ((catchnode != null) && (catchnode.Adapter != null || catchnode.Field != null))
                {
                    // Selecting the target fires AfterSelect, which updates the bold pipes before
                    // the new pipe is added.
                    Focus(); SelectedNode = catchnode;
                    if (Definition.DefinitionType == DefinitionType.Read)
                    {
                        if (ddData.Type == DragDropType.HeaterIn)
                        {
                            pipe = new Pipe(((BaseHeater)ddData.Data).ID, catchnode.Field.ID, PipeType.OutFieldInHeater);
                        }
                        else if (ddData.Type == DragDropType.FieldIn)
                        {
                            pipe = new Pipe(((Field)ddData.Data).ID, catchnode.Field.ID, PipeType.OutFieldInField);
                        }
                        
                    } 
                    else 
                    {
                        if (ddData.Type == DragDropType.HeaterOut)
                        {
                            BaseHeater heater = (BaseHeater)ddData.Data;
                            pipe = new Pipe(catchnode.Field.ID, heater.ID, PipeType.OutHeaterInField);
                        }
                        else if (ddData.Type == DragDropType.FieldOut)
                        {
                            Field sourceField = (Field)ddData.Data;
                            pipe = new Pipe(catchnode.Field.ID, sourceField.ID, PipeType.OutFieldInField);
                        }
                    }
                }
                else
                {
                    // A dragged heater output creates a field named NewItem, and a dragged field
                    // output creates one with the source field's name. Either way the pipe joins
                    // the new field's ID and the source, and the field is appended to the
                    // adapter's Fields, getting its node from UpdateNodesColors below.
                    Field df = null;
                    if (Definition.DefinitionType == DefinitionType.Write)
                    {
                        if ((Definition.Adapters.Count > activeAdapterIndex) && (Definition.Adapters[activeAdapterIndex].AllowAutoAddedFields))
                        {
                            Field afield = null;
                            if (ddData.Type == DragDropType.HeaterOut)
                            {
                                afield = Definition.Adapters[activeAdapterIndex].NewField();
                                afield.Name = "NewItem";
                                BaseHeater heater = (BaseHeater)ddData.Data;
                                pipe = new Pipe(afield.ID, heater.ID, PipeType.OutHeaterInField);
                            }
                            else if (ddData.Type == DragDropType.FieldOut)
                            {
                                afield = Definition.Adapters[activeAdapterIndex].NewField();
                                df = (Field)ddData.Data;
                                afield.Name = df.Name;
                                pipe = new Pipe(afield.ID, df.ID, PipeType.OutFieldInField);
                            }

                            if (afield != null)
                            {
                                Definition.Adapters[activeAdapterIndex].Fields.Add(afield);
                            }
                        }
                    }
                }
            }

            // Each new pipe belongs to the active layer; InvalidateNodesColors compares pipe
            // layers against it to set italic fonts.
            if (pipe != null)
                {
                    pipe.Layer = Config.ActiveLayer;
                    Definition.Flow.Pipes.Add(pipe);
                }

            // UpdateNodesColors suppresses the per-node events of AddField, so this
            // InvokeDefChanged is the single notification for the drop.
            UpdateNodesColors(); InvokeDefChanged();
            Invalidate(); Config.InvalidateDesignPanel();

            // Selecting the rebuilt node fires AfterSelect and bolds the moved field's pipes.
            if (reFocusField != null)
            {
                SelectedNode = getFHTreeNode(reFocusField);
            }
        }

        #region Drag and Drop with source FHTreeView

        /// <summary>
        /// Only field nodes that belong to an adapter start a drag. The drag type follows the
        /// field's definition, FieldOut for Read and FieldIn for Write; this tree's own DragOver
        /// treats drags it started as reorders whatever the type.
        /// </summary>
        private void FHTreeView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (e.Item == null) return;
            FHTreeNode fhTreeNode = (FHTreeNode)e.Item;
            if (fhTreeNode.Field == null) return;

            if (fhTreeNode.Field.Adapter != null)
            {
                DragDropType ddType = DragDropType.None;
                if (fhTreeNode.Field.Adapter.Definition.DefinitionType == DefinitionType.Read)
                {
                    ddType = DragDropType.FieldOut;
                }
                else
                {
                    ddType = DragDropType.FieldIn;
                }

                DragDropData d = new DragDropData(this, ddType, fhTreeNode.Field);
                // Copy, Move and Link are all offered, so the DragOver of whichever control
                // receives the drag picks the effect.
                DoDragDrop(d, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
            }
        }

        #endregion

        /// <summary>
        /// Draws straight onto the control's surface rather than in a paint handler, so the mark
        /// lasts only until the next repaint, and DragOver calls Refresh to erase it. The line runs
        /// along the node's bottom edge from x 10 to 20 pixels short of the right edge, with short
        /// 5-pixel-wide segments at each end capped with inward-pointing arrowheads.
        /// </summary>
        void DrawBorder(FHTreeNode targetNode)
        {
            if (targetNode != null)
            {
                Graphics g = CreateGraphics();
                g.SmoothingMode = SmoothingMode.HighQuality;

                int lineRight = Width - 20;
                Pen p = new Pen(Color.Black, 2);

                g.DrawLine(p, 10, targetNode.Bounds.Bottom, lineRight, targetNode.Bounds.Bottom);

                p.Width = 5; p.StartCap = LineCap.Square; p.EndCap = LineCap.ArrowAnchor;
                g.DrawLine(p, 10, targetNode.Bounds.Bottom, 15, targetNode.Bounds.Bottom);
                g.DrawLine(p, lineRight,  targetNode.Bounds.Bottom, lineRight - 5 , targetNode.Bounds.Bottom);
            }
        }

        #endregion

        #region Default events

        /// <summary>
        /// Records the adapter as shown on the active layer; skipped during rebuilds so the expand
        /// done by AddField does not overwrite the stored state.
        /// </summary>
        private void FHTreeView_AfterExpand(object sender, TreeViewEventArgs e)
        {
            if (e.Node == null || disableUpdate) return;
            FHTreeNode fhTreeNode = (FHTreeNode) e.Node;
            if (fhTreeNode.Adapter != null)
            {
                Layer layer = Definition.Flow.Layers.GetActiveLayer();

                if (layer != null)
                {
                    layer.SetHideFieldAdapter(fhTreeNode.Adapter.ID, false);
                    InvokeDefChanged();
                }
            }
        }

        /// <summary>
        /// Applies each adapter's stored hide state on the active layer to its node: shown adapters
        /// expand fully and hidden ones collapse. disableUpdate keeps the expand and collapse
        /// handlers from writing these changes back, and adapters without a node, or a definition
        /// without an active layer, are left as they are.
        /// </summary>
        public void SetHideAdapters()
        {
            disableUpdate = true;
            foreach (BaseAdapter adapter in Definition.Adapters)
            {
                if (adapter != null)
                {
                    if (adapter.TreeNode != null)
                    {
                        Layer layer = Definition.Flow.Layers.GetActiveLayer();
                        if (layer != null)
                        {
                            if (!layer.HideFieldsForAdapter(adapter.ID))
                            {
                                adapter.TreeNode.ExpandAll();
                            }
                            else adapter.TreeNode.Collapse();
                        }
                    }
                }
            }
            disableUpdate = false;
        }

        /// <summary>
        /// Records the adapter as hidden on the active layer, with the same rebuild guard as
        /// AfterExpand.
        /// </summary>
        private void FHTreeView_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            if (e.Node == null || disableUpdate) return;
            FHTreeNode fhTreeNode = (FHTreeNode) e.Node;
            if (fhTreeNode.Adapter != null)
            {
                Layer layer = Definition.Flow.Layers.GetActiveLayer();

                if (layer != null)
                {
                    layer.SetHideFieldAdapter(fhTreeNode.Adapter.ID, true);
                    InvokeDefChanged();
                }
            }
        }

        /// <summary>
        /// Separator nodes can never be renamed, and field nodes only when their adapter allows
        /// name changes; adapter nodes may always be edited.
        /// </summary>
        private void FHTreeView_BeforeLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
        {
            FHTreeNode fhTreeNode = (FHTreeNode) e.Node;
            if ((fhTreeNode.Adapter == null) && (fhTreeNode.Field == null))
            {
                e.CancelEdit = true;
            }

            // do not allow to rename fields on this type of adapters
            if ((fhTreeNode.Field != null) && (fhTreeNode.Field.Adapter != null) && (!fhTreeNode.Field.Adapter.AllowFieldNameChanges))
            {
                e.CancelEdit = true;
            }
        }

        /// <summary>
        /// The edited label becomes the field's name, or the adapter's displayed name; an empty or cancelled label
        /// keeps the old name.
        /// </summary>
        private void FHTreeView_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
        {
            FHTreeNode fhTreeNode = (FHTreeNode) e.Node;
            if (e.Label == null || e.Label.Trim().Length == 0)
            {
                e.CancelEdit = true;
                return;
            }
            if (fhTreeNode.Field != null)
            {
                fhTreeNode.Field.Name = e.Label;
            }
            else
            {
                fhTreeNode.Adapter.DisplayName = e.Label;
            }
            // The node Name follows the label, as AddField and AddAdapter set it from the field
            // name or the adapter's display name.
            fhTreeNode.Name = e.Label;
            InvokeDefChanged();
        }

        /// <summary>
        /// Only the selected field's pipes stay bold: all are cleared, then the field's near OUT
        /// pipes in Read or near IN pipes in Write are bolded. GetColorPen reads the same Bold
        /// flags to draw that field's stub black and 2 pixels wide, and the design panel is
        /// repainted to show them.
        /// </summary>
        private void FHTreeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            FHTreeNode fhTreeNode = (FHTreeNode) e.Node;
            Definition.Flow.Pipes.ClearBold();

            if (fhTreeNode.Field != null)
            {
                Pipe[] pts;
                if (Definition.DefinitionType == DefinitionType.Read)
                {
                    pts = Definition.Flow.Pipes.GetNearOUTPipes(fhTreeNode.Field.ID);
                }
                else pts = Definition.Flow.Pipes.GetNearINPipes(fhTreeNode.Field.ID);

                if (pts != null)
                {
                    foreach (Pipe pipe in pts)
                    {
                        pipe.Bold = true;
                    }
                }
            }

            Config.InvalidateDesignPanel();
        }

        private void FHTreeView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Delete:
                    // Delete is marked handled even when the adapter refuses field deletion; on an
                    // adapter node DeleteAdapter still keeps at least one adapter.
                    if (SelectedNode == null) return;
                    e.Handled = true;
                    FHTreeNode fhTreeNode = (FHTreeNode) SelectedNode;
                    if (fhTreeNode.Field != null)
                    {
                        if (fhTreeNode.Field.Adapter.AllowDeleteFields)
                        {
                            DeleteField();
                        }
                    }
                    else if (fhTreeNode.Adapter != null)
                    {
                        DeleteAdapter(fhTreeNode);
                    }
                    break;
                
                case Keys.Insert:
                    // With no nodes or no selection, Insert falls through to the tree's default
                    // key handling.
                    if (Nodes.Count == 0) return;
                    if (SelectedNode == null) return;
                    e.Handled = true;
                    FHTreeNode selectedNode = (FHTreeNode) SelectedNode;
                    // Insert adds to the selected field's adapter and shows the new field under
                    // that adapter's node.
                    if ((selectedNode.Field != null) && (selectedNode.Field.Adapter.AllowNewFields))
                    {
                        BaseAdapter insertAdapter = selectedNode.Field.Adapter;
                        Field newField = insertAdapter.CreateDefaultField();
                        insertAdapter.Fields.Add(newField);
                        // AddField expands the adapter node and raises DefinitionChanged for the
                        // new field.
                        AddField((FHTreeNode)insertAdapter.TreeNode, newField);
                    }
                    break;

                case Keys.F2:
                    if (SelectedNode != null)
                    {
                        e.Handled = true;
                        // BeforeLabelEdit can still cancel the edit for separators and for fields
                        // whose adapter forbids renaming.
                        SelectedNode.BeginEdit();
                    }
                    break;

                default:
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Handles MouseButton.Right to 
        /// edit some atributes on field or adapter.
        /// </summary>
        /// <param name="e"></param>
        private void FHTreeView_MouseDown(Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Any button first selects the node under the pointer, or clears the selection over
            // empty space, so the menu handlers can rely on SelectedNode and
            // GetActiveAdapterIndex.
            Focus();
            TreeNode selectedTreeNode = GetNodeAt(PointToClient(Control.MousePosition));
            SelectedNode = selectedTreeNode;

            ContextMenu cm = null;
            FHTreeNode fhTreeNode = (FHTreeNode)selectedTreeNode;
            if (fhTreeNode != null && fhTreeNode.Field != null)
            {
                #region Field context menu                
                // The field menu needs a right click and an adapter that allows renaming or
                // deleting; the separator item appears only when both items are present.
                if ((e.Button == MouseButtons.Right) && (fhTreeNode.Field.Adapter != null))
                {
                    if (fhTreeNode.Field.Adapter.AllowDeleteFields || fhTreeNode.Field.Adapter.AllowFieldNameChanges)
                    {
                        cm = new System.Windows.Forms.ContextMenu();
                        if (fhTreeNode.Field.Adapter.AllowFieldNameChanges)
                        {
                            cm.MenuItems.Add(RM.GetString("FHTreeView_1000"), new EventHandler(MenuItemRenameFieldClick));
                        }
                        if (fhTreeNode.Field.Adapter.AllowDeleteFields)
                        {
                            if (cm.MenuItems.Count > 0) cm.MenuItems.Add("-");
                            cm.MenuItems.Add(RM.GetString("FHTreeView_1001"), new EventHandler(MenuItemDeleteFieldClick));                            
                        }
                    }
                }
                #endregion
            }
            else if (fhTreeNode != null && fhTreeNode.Adapter != null)
            {
                #region Adapter context menu
                // Copy, show fields and settings always appear; add field only when the adapter
                // allows new fields; delete only while more than one adapter exists, matching the
                // rule in DeleteAdapter.
                if (e.Button == MouseButtons.Right)
                {
                    cm = new System.Windows.Forms.ContextMenu();
                    cm.MenuItems.Add(RM.GetString("FHTreeView_1003"), new EventHandler(MenuItemCopyAdapterClick));
                    if (fhTreeNode.Adapter.AllowNewFields) {
                        cm.MenuItems.Add(RM.GetString("FHTreeView_1004"), new EventHandler(MenuItemAddFieldClick));
                    }
                    cm.MenuItems.Add(RM.GetString("FHTreeView_1005"), new EventHandler(MenuItemShowFieldsClick));
                    cm.MenuItems.Add(RM.GetString("FHTreeView_1002"), new EventHandler(MenuItemAdapterSettingsClick));
                    if (Definition.Adapters.Count > 1)
                    {
                        cm.MenuItems.Add("-");
                        cm.MenuItems.Add(RM.GetString("FHTreeView_1006"), new EventHandler(MenuItemDeleteAdapterClick));
                    }
                }
                #endregion
            }
            else if (fhTreeNode != null)
            {
                // Clicking a separator node clears the parsed adapters, so no paste menu is
                // offered until the next click on empty space.
                copiedAdapters = null;
            }
            else
            {
                // start menu copied adapter
                if (Clipboard.ContainsData(DataFormats.UnicodeText))
                {                    
                    // A click on empty space parses clipboard text that starts with the
                    // adapter-copy prefix, whatever the mouse button, so the paste menu is ready
                    // on a right click.
                    object clipboardText = Clipboard.GetData(DataFormats.UnicodeText);
                    if (clipboardText != null)
                    {
                        String copiedAdapter = clipboardText.ToString();
                        if (copiedAdapter.StartsWith("<CopyAdapters><Adapter name=\"TelveRio.", StringComparison.OrdinalIgnoreCase))
                        {
                            XmlDocument xmlDocument = new XmlDocument();
                            xmlDocument.XmlResolver = null;
                            XmlElement tempXmlElement = xmlDocument.CreateElement("Temp");
                            // The text is set as the inner XML of a temporary element, so its
                            // CopyAdapters element can be found with SelectSingleNode.
                            tempXmlElement.InnerXml = copiedAdapter;

                            XmlNodeList copiedAdaptersList = tempXmlElement.SelectSingleNode("CopyAdapters").SelectNodes("Adapter");
                            if (copiedAdaptersList != null && copiedAdaptersList.Count > 0)
                            {
                                // The array has one slot per Adapter element; creation failures
                                // leave a null slot, which paste skips, and each created adapter
                                // gets a fresh ID so it does not share the copied adapter's ID.
                                int counter = 0;
                                copiedAdapters = new BaseAdapter[copiedAdaptersList.Count];
                                foreach (XmlNode copiedAdapterNode in copiedAdaptersList)
                                {
                                    BaseAdapter ba = BaseAdapter.CreateAdapterFromXmlNode(copiedAdapterNode, Definition);
                                    if (ba != null)
                                    {
                                        ba.ID = Guid.NewGuid();
                                        copiedAdapters[counter] = ba;
                                    }
                                    else copiedAdapters[counter] = null;
                                    counter++;
                                }
                            }
                        }

                        // The paste item is offered only on a right click, in a Write definition,
                        // when copied adapters exist.
                        if ((copiedAdapters != null) && (e.Button == MouseButtons.Right) && (Definition.DefinitionType == DefinitionType.Write))
                        {
                            cm = new System.Windows.Forms.ContextMenu();
                            cm.MenuItems.Add(RM.GetString("FHTreeView_1007"), new EventHandler(MenuItemPasteAdapterClick));
                        }
                    }
                }
                else copiedAdapters = null;
                // end menu copied adapter
            }

            if (cm != null)
            {
                // No menu is shown for left clicks, since every branch builds one only for the
                // right button.
                cm.Show(this, PointToClient(Control.MousePosition));
            }
        }

        /// <summary>
        /// Setting the definition rebuilds every node at once; a null definition leaves the tree
        /// empty.
        /// </summary>
        public Definition Definition
        {
			get
			{
				return _definition;
			}

            set
            {
                _definition = value;
                UpdateNodes();
            }
        }

        #region Adapter Settings
        /// <summary>
        /// Opens the settings dialog for the selected node's adapter; DefinitionChanged is raised
        /// only on OK, but the nodes are rebuilt either way.
        /// </summary>
        void MenuItemAdapterSettingsClick(object Sender, EventArgs e)
        {
            frmCopyAdapterSettings frm = new frmCopyAdapterSettings(Definition.Adapters[GetActiveAdapterIndex()]);
            if (frm.ShowDialog() == DialogResult.OK)
            {
                InvokeDefChanged();
            }
            UpdateNodes();
        }
        #endregion
        #region Copy paste adapters
        /// <summary>
        /// Each non-null copied adapter gets fresh field IDs and is appended to
        /// Definition.Adapters; UpdateNodes then builds their nodes and separators.
        /// </summary>
        void MenuItemPasteAdapterClick(object Sender, EventArgs e)
        {
            if (copiedAdapters == null) return;

            foreach (BaseAdapter ba in copiedAdapters)
            {
                if (ba != null)
                {
                    foreach (Field field in ba.Fields)
                    {
                        field.ID = Guid.NewGuid();
                    }
                    Definition.Adapters.Add(ba);
                }
            }
            InvokeDefChanged();
            UpdateNodes();
        }

        /// <summary>
        /// The selected node's adapter text goes to the clipboard as Unicode text, the format that
        /// a click on empty space reads back.
        /// </summary>
        void MenuItemCopyAdapterClick(object Sender, EventArgs e)
        {
            int activeAdapterIndex = GetActiveAdapterIndex();
            BaseAdapter adapter = Definition.Adapters[activeAdapterIndex];
            Clipboard.SetData(DataFormats.UnicodeText, adapter.GetAdapterNodeText());
        }
        #endregion
        #region Add field
        /// <summary>
        /// This item exists only on the adapter menu, and MouseDown selected the clicked node, so
        /// SelectedNode is the adapter node that receives the new field node.
        /// </summary>
        void MenuItemAddFieldClick(object Sender, EventArgs e)
        {
            int adapterIndex = GetActiveAdapterIndex();
            Field newField = Definition.Adapters[adapterIndex].CreateDefaultField();
            Definition.Adapters[adapterIndex].Fields.Add(newField);
            AddField((FHTreeNode) SelectedNode, newField);
        }
        #endregion
        #region Show fields
        /// <summary>
        /// The configurator's result is passed on as the change flag, so DefinitionChanged fires
        /// even when it returns false; the nodes and the field cache are rebuilt afterwards.
        /// </summary>
        void MenuItemShowFieldsClick(object Sender, EventArgs e)
        {
            int adapterIndex = GetActiveAdapterIndex();
            bool frmResult = Definition.Adapters[adapterIndex].ShowConfigurator();
            InvokeDefChanged(frmResult);
            UpdateNodes();
            Config.ResetFieldCache();
            Config.InvalidateDesignPanel();
        }
        #endregion
        #region Delete adapter
        void MenuItemDeleteAdapterClick(object Sender, EventArgs e)
        {
            DeleteAdapter();
        }

        void DeleteAdapter()
        {
            DeleteAdapter(null);
        }

        /// <summary>
        /// Does nothing unless at least two adapters exist. Without a node it removes the selected
        /// node's adapter; with a node, the adapter of that node. GetAdapterNodeIndex returns 0 for
        /// separators and unmatched nodes, so those resolve to the first adapter.
        /// </summary>
        void DeleteAdapter(FHTreeNode adapterNode)
        {
            if (Definition.Adapters.Count > 1)
            {
                BaseAdapter adapter;
                int adapterIndex;

                if (adapterNode == null)
                {
                    adapterIndex = GetActiveAdapterIndex();
                } 
                else
                {
                    adapterIndex = GetAdapterNodeIndex(adapterNode);
                }

                adapter = Definition.Adapters[adapterIndex];
                Definition.Adapters.Remove(adapter);

                InvokeDefChanged();
                UpdateNodes();
                Config.ResetFieldCache();
                Config.InvalidateDesignPanel();
            }
        }
        #endregion
        #region Rename field
        /// <summary>
        /// Starts the same label edit as F2; BeforeLabelEdit decides whether it goes ahead.
        /// </summary>
        void MenuItemRenameFieldClick(Object Sender, EventArgs e)
        {
            if (SelectedNode != null)
            {
                SelectedNode.BeginEdit();
            }
        }
        #endregion
        #region Delete field
        void MenuItemDeleteFieldClick(Object Sender, EventArgs e)
        {
            DeleteField();
        }

        /// <summary>
        /// Removes the selected field's node, drops the field from the Fields of the adapter found
        /// through the selection, and deletes the pipes near its ID; adapter nodes and separators
        /// are ignored.
        /// </summary>
        void DeleteField()
        {
            if (SelectedNode == null) return;
            FHTreeNode fhTreeNode = (FHTreeNode)SelectedNode;

            if (fhTreeNode.Field != null)
            {
                int adapterIndex = GetActiveAdapterIndex();

                fhTreeNode.Parent.Nodes.Remove(fhTreeNode);
                this.Definition.Adapters[adapterIndex].Fields.Remove(fhTreeNode.Field);
                this.Definition.Flow.Pipes.DeleteNearPipes(fhTreeNode.Field.ID);

                InvokeDefChanged();
                Invalidate();
                Config.InvalidateDesignPanel();
            }
        }

        #endregion

        #region Painting InvalidateNodesColors

        /// <summary>
        /// Pipe stubs are drawn only when the OS major version is 6 or higher; otherwise nothing is
        /// drawn.
        /// </summary>
        void DoubleBufferPaintNodes()
        {
            if (Environment.OSVersion.Version.Major >= 6)
            {
                InvalidateNodesColors(Nodes);
            }
            return;
        }

        /// <summary>
        /// Walks the nodes depth first, children before parents, and draws a horizontal stub beside
        /// each visible field node that has a pipe on the active layer; each recursion level
        /// creates and disposes its own Graphics.
        /// </summary>
        void InvalidateNodesColors(TreeNodeCollection treeNodes)
        {
            Graphics g = this.CreateGraphics();
            g.SmoothingMode = SmoothingMode.HighQuality;

            foreach (TreeNode tn in treeNodes)
            {
                if (tn.Nodes.Count > 0)
                {
                    InvalidateNodesColors(tn.Nodes);
                }
                if (tn.IsVisible)
                {
                    FHTreeNode fhTreeNode = (FHTreeNode)tn;
                    Pen backPen = GetColorPen(fhTreeNode);

                    Point lineStart = new Point();
                    Point lineEnd = new Point();
                    // The stub sits at the node's vertical centre: Top 40 and Height 20 give y 50.
                    lineStart.Y = fhTreeNode.Bounds.Top + (fhTreeNode.Bounds.Height / 2);
                    lineEnd.Y = fhTreeNode.Bounds.Top + (fhTreeNode.Bounds.Height / 2);

                    // Left to right, the stub needs an incoming pipe and runs from the left edge
                    // to 22 pixels before the node's text: Left 60 gives x 0 to 38. Right to left
                    // it needs an outgoing pipe and starts at the right edge: Width 300 and Left
                    // 60 give x 300 to 256.
                    if (!this.RightToLeftLayout)
                    {
                        if ((fhTreeNode.Field == null) || !this.Definition.Flow.Pipes.IsPipeIN(fhTreeNode.Field.ID, Config.ActiveLayer)) continue;
                        lineStart.X = 0;
                        lineEnd.X = fhTreeNode.Bounds.Left - 22;
                    }
                    else
                    {
                        if ((fhTreeNode.Field == null) || !this.Definition.Flow.Pipes.IsPipeOUT(fhTreeNode.Field.ID, Config.ActiveLayer)) continue;
                        lineStart.X = this.Width;
                        lineEnd.X = this.Width - fhTreeNode.Bounds.Left + 16;
                    }

                    g.DrawLine(backPen, lineStart, lineEnd);
                }
            }
            g.Dispose();
        }

        #endregion

        #region Paint function

        /// <summary>
        /// Default is gray, 1 pixel wide. A field with near pipes (OUT for Read, IN for Write)
        /// turns black and 2 pixels wide only when one of them is bold; a field without such pipes,
        /// or a non-field node, does so only when selected.
        /// </summary>
        Pen GetColorPen(FHTreeNode fhTreeNode)
        {
            float pipeWidth = 1;
            Color pipeColor = Color.Gray;
            if (fhTreeNode.Field != null)
            {
                Pipe[] piPipes;
                if (this.Definition.DefinitionType == DefinitionType.Read)
                {
                    piPipes = this.Definition.Flow.Pipes.GetNearOUTPipes(fhTreeNode.Field.ID);
                }
                else piPipes = this.Definition.Flow.Pipes.GetNearINPipes(fhTreeNode.Field.ID);

                if (piPipes != null && piPipes.Length > 0)
                {
                    foreach (Pipe pPipe in piPipes)
                    {
                        if (pPipe.Bold)
                        {
                            pipeWidth = 2; pipeColor = Color.Black;
                            break;
                        }
                    }
                }
                else if (fhTreeNode.IsSelected)
                {
                    pipeColor = Color.Black; pipeWidth = 2;
                }
            }
            else if (fhTreeNode.IsSelected)
            {
                pipeColor = Color.Black; pipeWidth = 2;
            }

            return new Pen(pipeColor, pipeWidth);
        }

        #endregion

        #region Adapter and field utils
        /// <summary>
        /// Adds nodes for visible fields that have no node yet under each adapter's node; fonts and
        /// colours follow on the next paint through UpdateFieldsColors. disableUpdate suppresses
        /// the DefinitionChanged of each AddField.
        /// </summary>
        void UpdateNodesColors()
        {
            disableUpdate = true;
            foreach (BaseAdapter ba in this.Definition.Adapters)
            {
                FieldsToNode((FHTreeNode)ba.TreeNode, ba.Fields);
            }
            disableUpdate = false;
        }

        /// <summary>
        /// BeginUpdate and disableUpdate wrap the rebuild so that node adds and collapses neither
        /// repaint nor raise DefinitionChanged. When Definition is null the tree is left empty.
        /// </summary>
        void UpdateNodes()
        {
            BeginUpdate();

            disableUpdate = true;
            Nodes.Clear(); if (this.Definition == null) { disableUpdate = false; EndUpdate(); return; }

            // A separator node precedes every adapter but the first; null adapters are skipped and
            // get no separator.
            bool frst = true;
            FHTreeNode firstFHTreeNode = null;
            foreach (BaseAdapter adapter in this.Definition.Adapters)
            {
                if (adapter != null)
                {
                    if (!frst)
                    {
                        AddAdapter(null);
                    }
                    frst = false;

                    FHTreeNode fhTreeNode = AddAdapter(adapter);
                    fhTreeNode.ImageIndex = Convert.ToInt32(TelveRio.Core.ImageIndex.Adapter);
                    fhTreeNode.SelectedImageIndex = Convert.ToInt32(TelveRio.Core.ImageIndex.Adapter);
                    if (firstFHTreeNode == null)
                    {
                        firstFHTreeNode = fhTreeNode;
                    }
                    
                    // AddField expands the adapter node as it adds fields, so the collapse for
                    // hidden adapters has to come after this.
                    FieldsToNode(fhTreeNode, adapter.Fields);

                    // hide field
                    Layer layer = Definition.Flow.Layers.GetActiveLayer();
                    if (layer != null)
                    {
                        if (layer.HideFieldsForAdapter(adapter.ID))
                        {
                            fhTreeNode.Collapse();
                        }
                    }
                }
            }

            // Selecting the first adapter node fires AfterSelect, which clears the bold pipes.
            if (firstFHTreeNode != null)
            {
                SelectedNode = firstFHTreeNode;
                firstFHTreeNode.EnsureVisible();
            }

            disableUpdate = false;
            Config.ResetFieldCache();
            
            EndUpdate();
        }

        /// <summary>
        /// Adds only visible fields whose ID is not among the node's direct children, so repeated
        /// calls add new fields without duplicating or reordering existing nodes; a null list does
        /// nothing, and child fields come along through AddField's recursion.
        /// </summary>
        void FieldsToNode(FHTreeNode fhTreeNode, Fields fields)
        {
            if (fields != null)
            {
                foreach (Field f in fields)
                {
                    if (f.Visible && !ExistsNode(fhTreeNode, f))
                    {
                        AddField(fhTreeNode, f);
                    }
                }
            }
        }

        /// <summary>
        /// Runs before each paint message reaches the base control, so node fonts and colours
        /// always match the current pipes and active layer.
        /// </summary>
        void UpdateFieldsColors()
        {
            if (this.Definition == null) return;

            foreach (BaseAdapter adapter in this.Definition.Adapters)
            {
                if (adapter != null)
                {
                    InvalidateNodesColors(adapter.Fields);
                }
            }
        }

        /// <summary>
        /// Each visible field node resets to regular black. If the field has near pipes and any of
        /// them lies on a layer other than the active one, it turns italic, and dark gray as well
        /// in Write; with no near pipes, a field that takes its value from another field turns dark
        /// gray. A field linked on the active layer and on one other layer therefore shows italic.
        /// </summary>
        void InvalidateNodesColors(Fields fields)
        {
            if (fields != null)
            {
                foreach (Field field in fields)
                {
                    if (field.Visible)
                    {
                        Pipe[] pts = null;
                        if (this.Definition.DefinitionType == DefinitionType.Read)
                        {
                            pts = this.Definition.Flow.Pipes.GetNearOUTPipes(field.ID);
                        }
                        else pts = this.Definition.Flow.Pipes.GetNearINPipes(field.ID);

                        if (field.TreeNode != null)
                        {
                            field.TreeNode.NodeFont = fontStandart;
                            field.TreeNode.ForeColor = Color.Black;

                            if (pts != null && pts.Length > 0)
                            {
                                foreach (Pipe pt in pts)
                                {
                                    if (Config.ActiveLayer.CompareTo(pt.Layer) != 0)
                                    {
                                        field.TreeNode.NodeFont = fontItalic;
                                        if (Definition.DefinitionType == DefinitionType.Write)
                                        {
                                            field.TreeNode.ForeColor = Color.DarkGray;
                                        }
                                    }
                                }
                            } 
                            else if (field.TakeValueFromField != Guid.Empty)
                            {
                                field.TreeNode.ForeColor = Color.DarkGray;
                            }
                        }
                        // Child fields are visited only under visible parents.
                        InvalidateNodesColors(field.Fields);
                    }
                }
            }
        }

        /// <summary>
        /// Checks direct children only and matches by field ID, so a node built for an earlier
        /// Field object with the same ID counts as present.
        /// </summary>
        bool ExistsNode(FHTreeNode fhTreeNode, Field field) {
            foreach (FHTreeNode node in fhTreeNode.Nodes) {
                if (node.Field.ID == field.ID) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Searches top-level nodes, their children and grandchildren, returning the first node
        /// whose field ID matches; fields nested deeper give null.
        /// </summary>
        FHTreeNode getFHTreeNode(Field field)
        {
            foreach (FHTreeNode fhTreeNodeBase in Nodes)
            {
                if (fhTreeNodeBase.Field != null && fhTreeNodeBase.Field.ID == field.ID)
                {
                    return fhTreeNodeBase;
                }

                foreach (FHTreeNode fhTreeNode in fhTreeNodeBase.Nodes)
                {
                    if (fhTreeNode.Field != null && fhTreeNode.Field.ID == field.ID)
                    {
                        return fhTreeNode;
                    }

                    FHTreeNode resNode = getFHTreeNode(fhTreeNode, field);
                    if (resNode != null)
                    {
                        return resNode;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Looks only at the direct children of the given node.
        /// </summary>
        FHTreeNode getFHTreeNode(FHTreeNode fhTreeNode, Field field)
        {
            foreach (FHTreeNode selectedNode in fhTreeNode.Nodes)
            {
                if (selectedNode.Field != null && selectedNode.Field.ID == field.ID)
                {
                    return selectedNode;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds the field as a top-level node; its child fields get no nodes.
        /// </summary>
        public FHTreeNode AddField(Field field)
        {
            return AddField(null, field);
        }

        /// <summary>
        /// Builds a node from the field's name, notes and image, links field and node both ways,
        /// and under a parent node also adds nodes for all child fields recursively, visible or
        /// not.
        /// </summary>
        public FHTreeNode AddField(FHTreeNode basenode, Field field)
        {
            FHTreeNode fhTreeNode = new FHTreeNode();
            fhTreeNode.Name = field.Name;
            fhTreeNode.Text = field.Name;
            fhTreeNode.Field = field;
            fhTreeNode.ToolTipText = field.Notes;
            fhTreeNode.ImageIndex = Convert.ToInt32(field.ImageIndex);
            fhTreeNode.SelectedImageIndex = Convert.ToInt32(field.ImageIndex);

            field.TreeNode = fhTreeNode;

            if (basenode != null)
            {
                basenode.Nodes.Add(fhTreeNode);
                // Expanding the parent is why UpdateNodes collapses hidden adapters only after
                // adding their fields.
                basenode.Expand();

                foreach (Field childField in field.Fields)
                {
                    AddField(fhTreeNode, childField);
                }
            } 
            else
            {
                Nodes.Add(fhTreeNode);
            }
            
            // Raised once per node, including nested ones, unless disableUpdate is set.
            InvokeDefChanged();
            
            return fhTreeNode;
        }

        /// <summary>
        /// A null adapter makes a separator node with no adapter, no field and the None image; an
        /// adapter's node is bold, shows its display name, and has its notes as the tooltip, or its
        /// ShortName when the notes are empty.
        /// </summary>
        public FHTreeNode AddAdapter(BaseAdapter adapter)
        {
            FHTreeNode fhTreeNode = new FHTreeNode();

            if (adapter == null)
            {
                fhTreeNode.ImageIndex = Convert.ToInt32(TelveRio.Core.ImageIndex.None);
                fhTreeNode.SelectedImageIndex = Convert.ToInt32(TelveRio.Core.ImageIndex.None);
            }
            else
            {
                fhTreeNode.NodeFont = fontBold;
                fhTreeNode.Name = adapter.DisplayName;
                fhTreeNode.Text = adapter.DisplayName;

                if (adapter.Notes.Length == 0)
                {
                    fhTreeNode.ToolTipText = adapter.ShortName;
                }
                else fhTreeNode.ToolTipText = adapter.Notes;

                fhTreeNode.Adapter = adapter;
                adapter.TreeNode = fhTreeNode;
            }

            Nodes.Add(fhTreeNode);

            InvokeDefChanged();

            return fhTreeNode;
        }

        /// <summary>
        /// Index of the selected node's adapter, or 0 when nothing is selected.
        /// </summary>
        public int GetActiveAdapterIndex()
        {
            return GetAdapterNodeIndex(SelectedNode);
        }

        /// <summary>
        /// Uses the node's own adapter, or the adapter of its field, and returns its position in
        /// Definition.Adapters by ID; separators, fields without an adapter and unmatched IDs give
        /// 0.
        /// </summary>
        int GetAdapterNodeIndex(TreeNode treeNode)
        {
            if (treeNode != null)
            {
                FHTreeNode fhTreeNode = (FHTreeNode)treeNode;
                Guid active_adapter;

                if (fhTreeNode.Adapter != null)
                {
                    active_adapter = fhTreeNode.Adapter.ID;
                }
                else if ((fhTreeNode.Field != null) && (fhTreeNode.Field.Adapter != null))
                {
                    active_adapter = fhTreeNode.Field.Adapter.ID;
                }
                else return 0;

                for (int i = 0; i < Definition.Adapters.Count; i++)
                {
                    if (Definition.Adapters[i].ID == active_adapter)
                    {
                        return i;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Scans adapters from the last down to index 1 and returns the first whose node top is
        /// above y. With node tops 0, 100 and 220, y 150 skips index 2 and returns 1; index 0 is
        /// never tested, so any y above the second adapter's node gives 0. Each adapter must
        /// already have a TreeNode from UpdateNodes.
        /// </summary>
        int GetAdapterIndex(int y)
        {
            for (int i = Definition.Adapters.Count - 1; i > 0; i--)
            {
                if (Definition.Adapters[i].TreeNode.Bounds.Top < y)
                {
                    return i;
                }
            }
            return 0;
        }

        #endregion
    }
}
