/*
 * Previews the first lines a text file adapter reads or writes, as aligned monospaced text, and
 * for fixed-length layouts lets the user set column borders on a character ruler.
 * UpdateFromAdapter fetches rows through GetFirstLines. SetTextLines pads those rows into display
 * lines and fills Parts with pixel ranges and character counts. Both panels then paint from that
 * shared state. Mouse-up on the ruler adds, removes or moves a border, after which RecalcParts
 * re-derives the counts and SizeOfColumnChanged fires. Every pixel-to-character conversion uses
 * the statically cached CharWidth together with firstChar, which the horizontal scroll bar sets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

using TelveRio.Core.Adapter;
using System.Drawing.Drawing2D;

namespace TelveRio.Core.Controls
{
	public class FHTextFileAdapterCutter : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Raised by clicks on the text panel and by CalcPartDefinitionsInParameter; setting
		/// SelectedColumn does not raise it.
		/// </summary>
		public event ColumnChanged SelectedColumnChanged;
		/// <summary>
		/// Raised with empty arguments after each ruler mouse-up, so listeners must read the new
		/// sizes from Parts.
		/// </summary>
		public event SizeOfColumnChanged SizeOfColumnChanged;
		/// <summary>
		/// Raised on every call to ShowPreviewOrReadGrid, whether or not the visible panel actually
		/// changed.
		/// </summary>
		public event EventHandler ShowPreviewChanged;

		private Panel PanelDisplay;
		private HScrollBar hScrollBar;
		private VScrollBar vScrollBar;
		/// <summary>
		/// Ruler column where the drag arrow was last drawn; MouseMove redraws only when the
		/// pointer reaches a different column.
		/// </summary>
		private int lastColumn = -1;
		/// <summary>
		/// One-based index of the leftmost visible character; the horizontal scroll bar's minimum
		/// is also 1.
		/// </summary>
		private int firstChar = 1;
		/// <summary>
		/// Index of the first data line drawn. Row 0 is still drawn on top when it holds field
		/// names.
		/// </summary>
		private int firstLine = 0;
		private int maxX = 0;
		/// <summary>
		/// Number of data lines requested from the adapter. UpdateFromAdapter adds one more line
		/// when a header row is present.
		/// </summary>
		private int showLines = 100;
		private int maxY = 0;
		/// <summary>
		/// -1 means no column is selected.
		/// </summary>
		private int selectedColumn = -1;
		/// <summary>
		/// Set only by CalcPartDefinitions, and true only for fixed-length layouts; the ruler
		/// paints nothing while it is false.
		/// </summary>
		private bool showPartDefinition = false;
		private bool showPreview = false;
		private bool originalView = false;
		/// <summary>
		/// Refreshed on each UpdateFromAdapter; it gates whether ruler clicks may add or remove
		/// borders.
		/// </summary>
		private bool read = true;
		/// <summary>
		/// Part whose end border was under the pointer at mouse-down; null means the release
		/// creates or removes a border instead of moving one.
		/// </summary>
		private PartDefinition draggedPart = null;
		private bool isMouseButtonDown = false;
		private System.ComponentModel.IContainer components;
		private TelveRio.Core.Adapter.TextFileAdapter adapter = null;

		private string[] textLines;
		/// <summary>
		/// Static, so every instance shares the width measured by the first instance that asks for
		/// it.
		/// </summary>
		private static float charWidth = 0;
		private static float lineHeight = 0;

		/// <summary>
		/// Columns in left-to-right order. xStart and xEnd are pixels in unscrolled coordinates,
		/// and -1 marks a position not yet laid out.
		/// </summary>
		private List<PartDefinition> parts = new List<PartDefinition>();
		private Panel panelPartDefinition;
		private Panel panelPreview;
		private TextBox TextDisplay;
		private Panel panelButtons;
		private Label lblPreview;

		public FHTextFileAdapterCutter()
		{
			//
			// Erforderlich für die Windows Form-Designerunterstützung
			//
			InitializeComponent();
			// Set after InitializeComponent so this font replaces any font applied from resources;
			// CharWidth is measured with the same font.
			PanelDisplay.Font = GetFont();
			TextDisplay.Font = GetFont();
		}

		/// <summary>
		/// Paints in three layers: the selected column's highlight, then the text lines shifted
		/// left by firstChar, then a vertical line at each part's end.
		/// </summary>
		private void PanelDisplay_Paint(object sender, PaintEventArgs e)
		{
			Font font = GetFont();
			Graphics graphics = e.Graphics;
			if (this.TextLines != null)
			{
				int lineY = 0;
				bool noLineDrawn = true;
				// The SelectedColumn getter clamps to Parts.Count - 1, so the index used here
				// stays within the list.
				if ((!OriginalView && (SelectedColumn >= 0)) && (Parts.Count >= SelectedColumn))
				{
					PartDefinition definition = Parts[SelectedColumn];
					// Pixels hidden by horizontal scrolling; for example, firstChar 11 with an
					// 8-pixel char width hides 80 pixels.
					float scrollOffsetX = (this.firstChar - 1) * this.CharWidth;
					// The highlight starts half a character plus 2.5 pixels left of xStart, lining
					// it up with the border lines drawn on the same panel.
					RectangleF rect = new RectangleF(((float)definition.xStart) - (this.CharWidth / 2f) - 2.5f, 0f, ((float)definition.xEnd) - definition.xStart, this.PanelDisplay.Height);
					if ((scrollOffsetX <= rect.Left) || (scrollOffsetX <= rect.Right))
					{
						rect.X -= (this.firstChar - 1) * this.CharWidth;
						graphics.FillRectangle(System.Drawing.Brushes.LightSkyBlue, rect);
					}
				}
				if (!OriginalView)
				{
					for (int i = 0; i < TextLines.Length; i++)
					{
						if (this.TextLines[i] != null)
						{
							bool hasFieldNameRow = false;
							if (!OriginalView)
							{
								// A header row exists when the first line holds field names, or,
								// for line-based files, when each row does.
								if (((this.Adapter.Delimitation != Core.Adapter.Delimitation.LineBased) && this.Adapter.FirstLineFieldNames) || ((this.Adapter.Delimitation == Core.Adapter.Delimitation.LineBased) && this.Adapter.LineBasedEachRowContainsFieldNames))
								{
									hasFieldNameRow = true;
								}
							}
							// The dark bar is drawn behind the top row only while no line has been
							// drawn yet, so it marks the pinned header row.
							if ((!OriginalView & hasFieldNameRow) && noLineDrawn)
							{
								graphics.FillRectangle(System.Drawing.Brushes.DarkGray, 0, 0, this.PanelDisplay.Width, font.Height);
							}
							// Lines above firstLine are skipped, except row 0 when it is a header,
							// which stays at the top while the data scrolls.
							if ((i >= this.firstLine) || (hasFieldNameRow && (i == 0)))
							{
								noLineDrawn = false;
								string text = this.TextLines[i];
								if (this.firstChar < 1)
								{
									firstChar = 1;
								}
								// A line shorter than the scroll offset draws nothing, but lineY
								// still advances, so the rows below keep their places.
								if (text.Length >= this.firstChar)
								{
									text = text.Substring(this.firstChar - 1);
									try
									{
										graphics.DrawString(text, font, System.Drawing.Brushes.Black, ((float)0), (float)lineY);
									}
									catch (Exception ex)
									{
										FHTrace.Write(ex);
									}
								}
								lineY += font.Height;
							}
						}
					}
				}
				if (!OriginalView)
				{
					float layoutX = 0f;
					float partWidth = 0f;
					for (int k = 0; k < Parts.Count; k++)
					{
						PartDefinition part = Parts[k];
						// Parts not yet positioned are placed after the previous ones. For
						// example, at layoutX 0 with charcount 5 and char width 8, xEnd becomes 0
						// + 40 + 8 = 48.
						if (part.xEnd == -1f)
						{
							if (part.xStart == -1f)
							{
								part.xStart = layoutX;
							}
							partWidth = part.charcount * this.CharWidth;
							part.xEnd = (layoutX + partWidth) + this.CharWidth;
						}
						layoutX += partWidth;
						// Uses firstChar * CharWidth, the same origin as GetPosition and
						// DrawBorderLine, so these lines sit where the ruler arrows point.
						float viewStartX = this.firstChar * this.CharWidth;
						float viewEndX = viewStartX + (this.PanelDisplay.Width / this.CharWidth);
						if ((part.xEnd > viewStartX) || (part.xEnd < viewEndX))
						{
							graphics.DrawLine(System.Drawing.Pens.Black, ((part.xEnd - viewStartX) + 1.5f), 0f, ((part.xEnd - viewStartX) + 1.5f), (float)this.PanelDisplay.Height);
						}
					}
				}
			}
		}

		/// <summary>
		/// Converts the click to an unscrolled x and selects the first part whose start-to-end
		/// range contains it. The last part also takes every point right of its start. Clicking the
		/// selected column again deselects it, because SetSelectedColumn toggles.
		/// </summary>
		private void PanelDisplay_MouseClick(object sender, MouseEventArgs e)
		{
			int clickedColumn = -1;
			float xPos = e.X + (this.firstChar * this.CharWidth);
			for (int i = 0; i < Parts.Count; i++)
			{
				PartDefinition definition = Parts[i];
				if (i == (Parts.Count - 1))
				{
					if (xPos >= definition.xStart)
					{
						clickedColumn = i;
						break;
					}
					continue;
				}
				if ((xPos >= definition.xStart) && (xPos <= definition.xEnd))
				{
					clickedColumn = i;
					break;
				}
			}
			if (clickedColumn >= 0)
			{
				SelectColumn(clickedColumn);
			}
		}

		/// <summary>
		/// Draws one tick per visible character, starting at firstChar: a tall, numbered tick every
		/// 10, a medium tick every 5, and a short tick otherwise. Then it draws an arrow at each
		/// part end. With firstChar 8, the tick at i = 3 is character 10 and gets the label.
		/// </summary>
		private void panelPartDefinition_Paint(object sender, PaintEventArgs e)
		{
			if (!this.showPartDefinition)
			{
				return;
			}
			Graphics graph = e.Graphics;
			graph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			Font font = GetFont();
			graph.DrawLine(System.Drawing.Pens.Black, 0, 20, this.panelPartDefinition.Width, 20);
			int charNumber = this.firstChar;
			int count = (int)(this.panelPartDefinition.Width / this.CharWidth) + 1;
			for (int i = 1; i < count; i++)
			{
				float tickX = (i * this.CharWidth) + 1;
				if (((charNumber % 10) == 0) && (charNumber != 0))
				{
					string s = charNumber.ToString();
					SizeF ef = graph.MeasureString(s, font);
					RectangleF layoutRectangle = new RectangleF();
					// Centres the number on its tick by shifting it left by half its measured
					// width.
					layoutRectangle.X = (this.CharWidth * i) - (ef.Width / 2f);
					layoutRectangle.Y = 0f;
					layoutRectangle.Width = ef.Width;
					layoutRectangle.Height = ef.Height;
					graph.DrawString(s, font, System.Drawing.Brushes.Black, layoutRectangle);
					Pen pen = new Pen(System.Drawing.Brushes.Black, 2f);
					graph.DrawLine(pen, tickX, 13f, tickX, 20f);
				}
				else if (((charNumber % 5) == 0) && (charNumber != 0))
				{
					graph.DrawLine(System.Drawing.Pens.Black, tickX, 15f, tickX, 20f);
				}
				else
				{
					graph.DrawLine(System.Drawing.Pens.Black, tickX, 17f, tickX, 20f);
				}
				charNumber++;
			}
			for (int j = 0; j < Parts.Count; j++)
			{
				PartDefinition definition = Parts[j];
				this.DrawBorderLine(graph, definition);
			}
		}

		/// <summary>
		/// Skips parts that are not yet laid out, and skips the part being dragged while the button
		/// is held, so only the moving arrow from MouseMove shows for it.
		/// </summary>
		private void DrawBorderLine(Graphics graphics, PartDefinition definition)
		{
			if ((definition.xEnd != -1f) && ((definition != this.draggedPart) || (!this.isMouseButtonDown)))
			{
				this.DrawBorderLine(graphics, definition.xEnd);
			}
		}

		/// <summary>
		/// Draws a thick arrow from y 29 up to the ruler baseline at y 20. Positions below zero
		/// (the -1 marker) are ignored.
		/// </summary>
		private void DrawBorderLine(Graphics graphics, float position)
		{
			if (position < 0f)
			{
				return;
			}
			float viewStartX = this.firstChar * this.CharWidth;
			float viewEndX = viewStartX + (this.PanelDisplay.Width / this.CharWidth);
			if ((position > viewStartX) || (position < viewEndX))
			{
				Pen pen = new Pen(System.Drawing.Color.Black, 5f);
				pen.StartCap = System.Drawing.Drawing2D.LineCap.Square;
				pen.EndCap = System.Drawing.Drawing2D.LineCap.ArrowAnchor;
				// Moves to view coordinates, then nudges left by half a character and right by 4
				// pixels so the arrow tip meets the tick line.
				float x = (position - viewStartX) + 1.5f;
				x -= this.CharWidth / 2;
				x += 4;
				graphics.DrawLine(pen, x, 29f, x, 20f);
			}
		}

		private void panelPartDefinition_MouseDown(object sender, MouseEventArgs e)
		{
			this.isMouseButtonDown = true;
			// Rounds the pointer to the nearest character column, converts it to an unscrolled
			// pixel, and looks for a part end within one char width of it.
			this.draggedPart = this.GetPartDefinition(this.GetPosition(this.GetColumn(e.X)));
		}

		private void panelPartDefinition_MouseMove(object sender, MouseEventArgs e)
		{
			if (this.isMouseButtonDown && (this.draggedPart != null))
			{
				int column = this.GetColumn(e.X);
				if (this.lastColumn != column)
				{
					this.lastColumn = column;
					// Invalidate plus DoEvents repaints the ruler at once, clearing the previous
					// arrow. The new arrow, drawn on a temporary Graphics, lasts only until the
					// next paint.
					panelPartDefinition.Invalidate();
					Application.DoEvents();
					Graphics graphics = panelPartDefinition.CreateGraphics();
					this.DrawBorderLine(graphics, this.GetPosition(this.GetColumn(e.X)));
					graphics.Dispose();
				}
			}
		}

		/// <summary>
		/// Has three outcomes. A dragged border released away from another border moves there. A
		/// release on an existing border in Read mode removes that border; pressing and releasing
		/// on the same border counts as this case. Any other release in Read mode inserts a new
		/// border.
		/// </summary>
		private void panelPartDefinition_MouseUp(object sender, MouseEventArgs e)
		{
			this.isMouseButtonDown = false;
			int column = this.GetColumn(e.X);
			PartDefinition definition = new PartDefinition();
			definition.xEnd = this.GetPosition(column);
			PartDefinition partAtPosition = this.GetPartDefinition(definition.xEnd);
			if ((this.draggedPart != null) && (this.draggedPart != partAtPosition))
			{
				this.draggedPart.xEnd = definition.xEnd;
				for (int i = 0; i < Parts.Count; i++)
				{
					PartDefinition nextPart = Parts[i];
					// The first part ending at or after the new end takes it as its start;
					// RecalcParts then re-sorts the list and re-chains every start anyway.
					if (this.draggedPart.xEnd <= nextPart.xEnd)
					{
						nextPart.xStart = this.draggedPart.xEnd;
						break;
					}
				}
				this.RecalcParts();
				this.CalcPartDefinitionsInParameter();
				this.PanelDisplay.Invalidate();
				panelPartDefinition.Invalidate();
			}
			else
			{
				PartDefinition nextPart;
				if ((partAtPosition != null) && this.Read)
				{
					this.RecalcParts();
					for (int j = 0; j < Parts.Count; j++)
					{
						nextPart = Parts[j];
						// The part after the removed border takes over the removed part's start,
						// merging the two columns.
						if (partAtPosition.xEnd < nextPart.xEnd)
						{
							nextPart.xStart = partAtPosition.xStart;
							break;
						}
					}
					Parts.Remove(partAtPosition);
					this.RecalcParts();
					this.CalcPartDefinitionsInParameter();
					this.PanelDisplay.Invalidate();
					panelPartDefinition.Invalidate();
				}
				else
				{
					if (this.Read)
					{
						this.RecalcParts();
						bool inserted = false;
						int index = 0;
						while (index < Parts.Count)
						{
							nextPart = Parts[index];
							// The new border goes before the first part that ends to its right,
							// and that part is split at the new end.
							if (definition.xEnd < nextPart.xEnd)
							{
								inserted = true;
								Parts.Insert(index, definition);
								// The insertion shifts the later parts right by one, so the
								// selection index moves with them.
								if (this.SelectedColumn >= 0)
								{
									this.SelectedColumn++;
								}
								definition.xStart = nextPart.xStart;
								nextPart.xStart = definition.xEnd;
								this.RecalcParts();
								break;
							}
							index++;
						}
						if (!inserted)
						{
							Parts.Add(definition);
							this.RecalcParts();
						}
					}
					this.CalcPartDefinitionsInParameter();
					this.PanelDisplay.Invalidate();
					panelPartDefinition.Invalidate();
				}
			}
		}

		/// <summary>
		/// Acts only when someone subscribes to SizeOfColumnChanged. Calling SelectColumn with the
		/// same index would deselect it, so the method clears the selection first and then selects
		/// again. Listeners therefore get SelectedColumnChanged twice and re-read the resized
		/// column.
		/// </summary>
		private void CalcPartDefinitionsInParameter()
		{
			if (SizeOfColumnChanged != null)
			{
                SizeOfColumnChanged(this, new SizeOfColumnChangedEventArgs());
				int currentColumn = SelectedColumn;
				if (currentColumn >= 0)
				{
					SelectColumn(-1);
					SelectColumn(currentColumn);
				}
			}
		}

		private void panelPartDefinition_MouseLeave(object sender, EventArgs e)
		{
			// Ends the drag so later moves do nothing. draggedPart stays set until the next
			// mouse-down.
			this.isMouseButtonDown = false;
		}

		private void FHTextFileAdapterCutter_Load(object sender, EventArgs e)
		{
			ShowPreviewOrReadGrid();
		}

		private void hScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			if (e.NewValue >= 0)
			{
				// Scrolling changes the character origin, so both the ruler and the text must
				// repaint.
				firstChar = e.NewValue;
				panelPartDefinition.Invalidate();
				PanelDisplay.Invalidate();
			}
		}

		private void vScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			if (e.NewValue >= 0)
			{
				firstLine = e.NewValue;
				PanelDisplay.Invalidate();
			}
		}

		// Properties

		private int xMax
		{
			get
			{
				return this.maxX;
			}
			set
			{
				this.maxX = value;
			}
		}

		public int ShowLines
		{
			get
			{
				return this.showLines;
			}
			set
			{
				this.showLines = value;
			}
		}

		private int yMax
		{
			get
			{
				return this.maxY;
			}
			set
			{
				this.maxY = value;
			}
		}

		/// <summary>
		/// The getter clamps in case Parts has shrunk since the selection was made; with no parts
		/// it returns -1.
		/// </summary>
		public int SelectedColumn
		{
			get
			{
				if (this.selectedColumn >= Parts.Count)
				{
					this.selectedColumn = Parts.Count - 1;
				}
				return this.selectedColumn;
			}
			set
			{
				// No event is raised here. The toggle still applies, so assigning the current
				// value clears the selection.
				this.SetSelectedColumn(value);
				if (this.selectedColumn >= 0)
				{
					// Scrolls so the column's first character is at the left edge. With charcounts
					// 5 and 8, column 2 starts at 13; column 0 gives 0, which becomes 1 to respect
					// the scroll bar minimum.
					int startChar = 0;
					for (int i = 0; i < this.selectedColumn; i++)
					{
						startChar += Parts[i].charcount;
					}
                    if (startChar == 0)
                    {
                        startChar = 1;
                    }
					this.hScrollBar.Value = this.firstChar = startChar;
					PanelDisplay.Invalidate();
				}
			}
		}

		private void SetSelectedColumn(int column)
		{
			this.SetSelectedColumn(column, false);
		}

		/// <summary>
		/// Choosing the already selected column clears the selection. The result is capped at
		/// Parts.Count - 1, which is -1 when the list is empty.
		/// </summary>
		private void SetSelectedColumn(int column, bool raiseEvent)
		{
			if (selectedColumn == column)
			{
				selectedColumn = -1;
			}
			else
			{
				selectedColumn = column;
			}
			if (selectedColumn >= Parts.Count)
			{
				selectedColumn = Parts.Count - 1;
			}
			if (raiseEvent && this.SelectedColumnChanged != null)
			{
				SelectedColumnChangedEventArgs args = new SelectedColumnChangedEventArgs();
				args.NewColumn = this.selectedColumn;
				SelectedColumnChanged(this, args);
			}
			PanelDisplay.Invalidate();
		}

		private void SelectColumn(int column)
		{
			this.SetSelectedColumn(column, true);
		}

		private string[] TextLines
		{
			get
			{
				return this.textLines;
			}
			set
			{
				this.textLines = value;
			}
		}

		/// <summary>
		/// Shows either the preview panel or the panel holding the preview label, each docked to
		/// fill the control.
		/// </summary>
		private void ShowPreviewOrReadGrid()
		{
			if (this.showPreview)
			{
				panelButtons.Visible = false;
				panelPreview.Visible = true;
				panelPreview.Dock = System.Windows.Forms.DockStyle.Fill;
			}
			else
			{
				panelPreview.Visible = false;
				panelButtons.Visible = true;
				panelButtons.Dock = System.Windows.Forms.DockStyle.Fill;
			}
            if (ShowPreviewChanged != null)
			{
				ShowPreviewChanged(this, new EventArgs());
			}
		}

		/// <summary>
		/// Rounds a pixel x to the nearest character column; with char width 8, x = 13 gives (13 +
		/// 4) / 8 = 2.
		/// </summary>
		private int GetColumn(float x)
		{
			return (int)((x + (this.CharWidth / 2)) / this.CharWidth);
		}

		/// <summary>
		/// Maps a visible column back to an unscrolled pixel; firstChar 1, column 2 and width 8
		/// give 8 + 16 = 24.
		/// </summary>
		private float GetPosition(int column)
		{
			return ((this.firstChar * this.CharWidth) + (column * this.CharWidth));
		}

		/// <summary>
		/// Returns the first part whose truncated xEnd lies strictly within one char width of the
		/// position, or null if none does.
		/// </summary>
		private PartDefinition GetPartDefinition(float position)
		{
			foreach (PartDefinition definition in Parts)
			{
				float lowerBound = (int)definition.xEnd - CharWidth;
				float upperBound = (int)definition.xEnd + CharWidth;
				if ((lowerBound >= position) || (upperBound <= position))
				{
					continue;
				}
				return definition;
			}
			return null;
		}

		/// <summary>
		/// Returns the index of the part whose end, truncated to an integer, equals the truncated
		/// position, or -1 if no part matches.
		/// </summary>
		private int GetPosition(float position)
		{
			for (int i = 0; i < Parts.Count; i++)
			{
				int partEnd = (int)Parts[i].xEnd;
				int truncatedPosition = (int)position;
				if (partEnd == truncatedPosition)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Sorts by PartDefinition's own ordering and chains each start to the previous end. It
		/// then sets charcount to floor((width - half a char) / char width), adding one for every
		/// part after the first. With width 8, ends 48 and 112 give 44 / 8 = 5, and (60 / 8) + 1 =
		/// 8.
		/// </summary>
		private void RecalcParts()
		{
			float xStart = 0f;
			Parts.Sort();
			foreach (PartDefinition definition in Parts)
			{
				definition.xStart = xStart;
				int partWidth = (int)(((definition.xEnd - definition.xStart) - (this.CharWidth / 2)));
				definition.charcount = (int)(partWidth / this.CharWidth);
				if (xStart != 0f)
				{
					definition.charcount++;
				}
				xStart = definition.xEnd;
			}
		}

		private Font GetFont()
		{
			// A new monospaced font on each call, so one measured width holds for every character.
			return new Font("Courier New", 10);
		}

		private float CharWidth
		{
			get
			{
				// Measures 10,010 characters and divides by the length, which spreads the padding
				// MeasureString adds across the whole run and makes it negligible.
				if (charWidth == 0)
				{
					Graphics graphics = this.CreateGraphics();
					string s = "xxxxxxxxxx";
					for (int i = 0; i < 1000; i++)
					{
						s += "XXXXXXXXXX";
					}
					SizeF runSize = graphics.MeasureString(s, this.GetFont());
					charWidth = runSize.Width / s.Length;
					graphics.Dispose();
				}
				return charWidth;
			}
		}

		private float LineHeight
		{
			get
			{
				if (lineHeight == 0)
				{
					Graphics graphics = this.CreateGraphics();
					SizeF ef = graphics.MeasureString("X", this.GetFont());
					lineHeight = ef.Height;
					graphics.Dispose();
				}
				return lineHeight;
			}
		}

		/// <summary>
		/// Pads on the right up to length; longer text is returned unchanged, not cut.
		/// </summary>
		private string RightAppend(string text, char fillChar, int length)
		{
		    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			stringBuilder.Append(text);
			for (int i = text.Length; i < length; i++)
			{
				stringBuilder.Append(fillChar.ToString());
			}
			return stringBuilder.ToString();
		}

        private void SetTextLines(string[][] stringarray)
        {
            // Null input, no rows, or an empty first row all clear the text and leave Parts as it
            // is.
            if (stringarray != null && stringarray.Length != 0 && stringarray[0].Length != 0)
            {
                int maxFieldCount = 0;
                int[] columnWidths;
                for (int i = 0; i < stringarray.Length; i++)
                {
                    if (stringarray[i].Length > maxFieldCount)
                    {
                        maxFieldCount = stringarray[i].Length;
                    }
                }
                columnWidths = new int[maxFieldCount];                
                for (int j = 0; j < stringarray.Length; j++)
                {
                    for (int n = 0; n < stringarray[j].Length; n++)
                    {
                        // Line breaks inside a field become visible markers, so each record stays
                        // on one display line and the column widths count the markers.
                        stringarray[j][n] = stringarray[j][n].Replace("\r\n", "{CRLF}");
                        stringarray[j][n] = stringarray[j][n].Replace("\r", "{CR}");
                        stringarray[j][n] = stringarray[j][n].Replace("\n", "{LF}");
                        // A column's width is its longest cell, so each padded column lines up
                        // across all rows.
                        if (n < columnWidths.Length && n < stringarray[j].Length && stringarray[j][n].Length > columnWidths[n])
                        {
                            columnWidths[n] = stringarray[j][n].Length;
                        }
                    }
                }
                TextLines = new string[stringarray.Length];
                for (int k = 0; k < stringarray.Length; k++)
                {
                    for (int n = 0; n < stringarray[k].Length; n++)
                    {
                        if (n < columnWidths.Length)
                        {
                            // Fixed-length fields are padded to their exact width; other
                            // delimitations get one extra space between columns. With widths 3 and
                            // 5, row ["ab", "cde"] becomes "ab cde  " in the first case and "ab
                            // cde   " in the second.
                            if (this.Adapter.Delimitation == Core.Adapter.Delimitation.FixLength)
                            {
                                this.TextLines[k] = this.TextLines[k] + RightAppend(stringarray[k][n], ' ', columnWidths[n]);
                            }
                            else
                            {
                                this.TextLines[k] = this.TextLines[k] + RightAppend(stringarray[k][n], ' ', columnWidths[n] + 1);
                            }
                        }
                    }
                }
                yMax = stringarray.Length;
                xMax = 0;
                float layoutX = 0f;
                if (this.Adapter.Delimitation != Core.Adapter.Delimitation.CutChar && this.Adapter.Delimitation != Core.Adapter.Delimitation.LineBased)
                {
                    if (columnWidths.Length != 0)
                    {
                        this.xMax = 0;
                        for (int m = 0; m < columnWidths.Length; m++)
                        {
                            this.xMax = this.xMax + columnWidths[m];
                        }
                    }
                    for (int f = 0; f < this.Adapter.Fields.Count; f++)
                    {
                        TextFileAdapterField field = (TextFileAdapterField)this.Adapter.Fields[f];
                        // In Read definitions only visible fields set part sizes. Fields beyond
                        // the existing parts add new parts, and the others overwrite charcount.
                        if ((this.Adapter.Definition.DefinitionType != Core.DefinitionType.Read) || field.Visible)
                        {
                            if (f >= this.Parts.Count)
                            {
                                PartDefinition definition = new PartDefinition();
                                definition.charcount = field.Length;
                                this.Parts.Add(definition);
                            }
                            else
                            {
                                this.Parts[f].charcount = field.Length;
                            }
                        }
                    }
                    // The first part starts at 0, and the layout jumps one char width before
                    // adding widths. With width 8 and lengths 5 and 3, the ends are 48 and 72, so
                    // totalChars is 72 / 8 + 1 = 10.
                    foreach (PartDefinition partDefinition in this.Parts)
                    {
                        partDefinition.xStart = layoutX;
                        if (layoutX == 0f)
                        {
                            layoutX = this.CharWidth;
                        }
                        layoutX += partDefinition.charcount * this.CharWidth;
                        partDefinition.xEnd = layoutX;
                    }
                    int totalChars = ((int)(layoutX / this.CharWidth)) + 1;
                    if (totalChars > this.xMax)
                    {
                        this.xMax = totalChars;
                    }
                }
                else
                {
                    // Cut-char and line-based layouts take their parts from the measured widths,
                    // each one character wider. Starts after the first are shifted half a
                    // character, and ends are half a character past. With widths 3 and 5 at char
                    // width 8, part 0 spans 0 to 36 and part 1 spans 36 to 84.
                    for (int columnIndex = 0; columnIndex < columnWidths.Length; columnIndex++)
                    {
                        this.xMax = this.xMax + (columnWidths[columnIndex] + 1);
                        PartDefinition part = null;
                        if (columnIndex >= this.Parts.Count)
                        {
                            part = new PartDefinition();
                            this.Parts.Add(part);
                        }
                        else
                        {
                            part = this.Parts[columnIndex];
                        }
                        part.charcount = columnWidths[columnIndex];
                        part.xStart = layoutX;
                        if (layoutX != 0f)
                        {
                            part.xStart += this.CharWidth / 2;
                        }
                        layoutX += (columnWidths[columnIndex] + 1) * this.CharWidth;
                        part.xEnd = layoutX + (this.CharWidth / 2);
                    }
                }
                // Four lines of slack let the last rows scroll fully into view.
                this.vScrollBar.Maximum = this.yMax + 4;
                this.hScrollBar.Maximum = this.xMax;
                this.TextDisplay.Lines = this.TextLines;
                if (!OriginalView)
                {
                    PanelDisplay.Invalidate();
                    panelPartDefinition.Invalidate();
                    return;
                }
                TextDisplay.Invalidate();
            }
            else
            {
                TextLines = null;
                this.PanelDisplay.Invalidate();
            }
        }

		/// <summary>
		/// Does nothing until the preview is shown. It rebuilds Parts from scratch, so any borders
		/// set on the ruler are replaced by what the adapter now reports.
		/// </summary>
		public void UpdateFromAdapter()
		{
			if (this.showPreview)
			{
				Parts.Clear();
				bool appendToFile = this.Adapter.AppendToFile;
				// AppendToFile is switched off while the preview lines are fetched and restored
				// afterwards, even when the fetch throws, because the exception is caught first.
				this.Adapter.AppendToFile = false;
				if (this.Adapter.Delimitation == Core.Adapter.Delimitation.FixLength)
				{
                    bool allLengthsZero = true;
					foreach (TextFileAdapterField field in this.Adapter.Fields)
					{
						if (((this.Adapter.Definition.DefinitionType != Core.DefinitionType.Read) || field.Visible) && (field.Length != 0))
						{
							allLengthsZero = false;
							break;
						}
					}
					// When every relevant field has length zero, all fields are set to 10 so the
					// ruler has columns to show. This writes the new lengths to the adapter
					// itself.
					if (allLengthsZero)
					{
						foreach (TextFileAdapterField adapterField in this.Adapter.Fields)
						{
							adapterField.Length = 10;
						}
					}
					this.CalcPartDefinitions(true);
				}
				else
				{
					this.CalcPartDefinitions(false);
				}
				read = this.Adapter.Definition.DefinitionType == Core.DefinitionType.Read;
				int headerLineCount = 0;
				if ((this.Adapter.Delimitation != Core.Adapter.Delimitation.LineBased) && this.Adapter.FirstLineFieldNames || ((this.Adapter.Delimitation == Core.Adapter.Delimitation.LineBased) && this.Adapter.LineBasedEachRowContainsFieldNames))
				{
					// The header line is added on top of ShowLines, so ShowLines still counts data
					// lines.
					headerLineCount++;
                }
                try
                {
                    this.SetTextLines(Adapter.GetFirstLines(ShowLines + headerLineCount, !OriginalView));
                }
                catch (Exception ex)
                {
                    FHTrace.Write(ex);
                }
				base.Invalidate();
				panelPartDefinition.Invalidate();
				this.Adapter.AppendToFile = appendToFile;
			}
		}

		/// <summary>
		/// Turns the ruler on only for fixed-length layouts and places the text panel and scroll
		/// bars by hand inside panelPreview. In the original view it shows only the text box,
		/// filling the panel.
		/// </summary>
		private void CalcPartDefinitions(bool fixLength)
		{
			this.showPartDefinition = fixLength;
			if (OriginalView)
			{
				TextDisplay.Visible = true;
				PanelDisplay.Visible = false;
				vScrollBar.Visible = false;
				hScrollBar.Visible = false;
				TextDisplay.Location = new System.Drawing.Point(0, 0);
				TextDisplay.Width = this.panelPreview.Width;
				TextDisplay.Height = this.panelPreview.Height;
			}
			else
			{
				TextDisplay.Visible = false;
				PanelDisplay.Visible = true;
				vScrollBar.Visible = true;
				hScrollBar.Visible = true;
				if (fixLength)
				{
					// With the ruler visible, the text panel and vertical bar start below it and
					// lose its height.
					PanelDisplay.Location = new System.Drawing.Point(0, panelPartDefinition.Height);
					PanelDisplay.Size = new System.Drawing.Size(this.panelPreview.Width - vScrollBar.Width, (this.Height - panelPartDefinition.Height) - hScrollBar.Height);
					vScrollBar.Location = new System.Drawing.Point(this.panelPreview.Width - vScrollBar.Width, panelPartDefinition.Height);
					vScrollBar.Size = new System.Drawing.Size(vScrollBar.Size.Width, (this.panelPreview.Height - panelPartDefinition.Height) - hScrollBar.Height);
					panelPartDefinition.Invalidate();
				}
				else
				{
					PanelDisplay.Location = new System.Drawing.Point(0, 0);
					PanelDisplay.Size = new System.Drawing.Size(this.panelPreview.Width - vScrollBar.Width, this.Height - hScrollBar.Height);
					vScrollBar.Location = new System.Drawing.Point(this.panelPreview.Width - vScrollBar.Width, 0);
					vScrollBar.Size = new System.Drawing.Size(vScrollBar.Width, this.panelPreview.Height - hScrollBar.Height);
				}
				hScrollBar.Location = new System.Drawing.Point(0, this.panelPreview.Height - hScrollBar.Height);
				hScrollBar.Size = new System.Drawing.Size(this.panelPreview.Width - vScrollBar.Width, hScrollBar.Height);
			}
			panelPartDefinition.Visible = fixLength;
			if (fixLength)
			{
				panelPartDefinition.Invalidate();
			}
		}

		public bool ShowPreview
		{
			get
			{
				return this.showPreview;
			}
		}

		public bool OriginalView
		{
			get
			{
				return this.originalView;
			}
			// Switches only which view is visible; the text is not reloaded. UpdateFromAdapter
			// passes this flag to GetFirstLines.
			set
			{
				this.originalView = value;
				if (originalView)
				{
					TextDisplay.Visible = true;
					PanelDisplay.Visible = false;
					vScrollBar.Visible = false;
					hScrollBar.Visible = false;
				}
				else
				{
					TextDisplay.Visible = false;
					PanelDisplay.Visible = true;
					vScrollBar.Visible = true;
					hScrollBar.Visible = true;
				}
				panelPartDefinition.Visible = this.showPartDefinition;
				if (this.showPartDefinition)
				{
					panelPartDefinition.Invalidate();
				}
			}
		}

		public TelveRio.Core.Adapter.TextFileAdapter Adapter
		{
			get
			{
				return this.adapter;
			}
			// Read definitions start with the preview hidden behind the label; other definitions
			// show it at once. Setting null leaves the current mode. No data is loaded here.
			set
			{
                this.adapter = value;
                if (adapter != null)
                {
                    if (this.Adapter.Definition.DefinitionType == Core.DefinitionType.Read)
                    {
                        this.showPreview = false;
                    }
                    else
                    {
                        this.showPreview = true;
                    }
                    ShowPreviewOrReadGrid();
                }
			}
		}

		/// <summary>
		/// Reflects the definition seen at the last UpdateFromAdapter and starts as true.
		/// </summary>
		public bool Read
		{
			get
			{
				return this.read;
			}
		}

		/// <summary>
		/// The live list, not a copy. Changes made through it take effect at the next paint or
		/// RecalcParts.
		/// </summary>
		public List<PartDefinition> Parts
		{
			get
			{
				return this.parts;
			}
		}

		private void lblPreview_Click(object sender, EventArgs e)
		{
			// DoEvents lets the label show its new text before the preview loads, which can take a
			// while.
			lblPreview.Text = RM.GetString("FHTextFileAdapterCutter_1000");
			Application.DoEvents();
			Cursor = Cursors.WaitCursor;
			showPreview = true;
			UpdateFromAdapter();
			ShowPreviewOrReadGrid();
			Cursor = Cursors.Default;
		}

		#region Vom Komponenten-Designer generierter Code

		/// <summary> 
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FHTextFileAdapterCutter));
			this.PanelDisplay = new System.Windows.Forms.Panel();
			this.hScrollBar = new System.Windows.Forms.HScrollBar();
			this.TextDisplay = new System.Windows.Forms.TextBox();
			this.vScrollBar = new System.Windows.Forms.VScrollBar();
			this.panelPartDefinition = new System.Windows.Forms.Panel();
			this.panelPreview = new System.Windows.Forms.Panel();
			this.panelButtons = new System.Windows.Forms.Panel();
			this.lblPreview = new System.Windows.Forms.Label();
			this.panelPreview.SuspendLayout();
			this.panelButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// PanelDisplay
			// 
			resources.ApplyResources(this.PanelDisplay, "PanelDisplay");
			this.PanelDisplay.BackColor = System.Drawing.SystemColors.Window;
			this.PanelDisplay.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.PanelDisplay.Name = "PanelDisplay";
			this.PanelDisplay.Paint += new System.Windows.Forms.PaintEventHandler(this.PanelDisplay_Paint);
			this.PanelDisplay.MouseClick += new System.Windows.Forms.MouseEventHandler(this.PanelDisplay_MouseClick);
			// 
			// hScrollBar
			// 
			resources.ApplyResources(this.hScrollBar, "hScrollBar");
			this.hScrollBar.LargeChange = 60;
			this.hScrollBar.Minimum = 1;
			this.hScrollBar.Name = "hScrollBar";
			this.hScrollBar.Value = 1;
			this.hScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar_Scroll);
			// 
			// TextDisplay
			// 
			resources.ApplyResources(this.TextDisplay, "TextDisplay");
			this.TextDisplay.Name = "TextDisplay";
			this.TextDisplay.ReadOnly = true;
			// 
			// vScrollBar
			// 
			resources.ApplyResources(this.vScrollBar, "vScrollBar");
			this.vScrollBar.Name = "vScrollBar";
			this.vScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar_Scroll);
			// 
			// panelPartDefinition
			// 
			resources.ApplyResources(this.panelPartDefinition, "panelPartDefinition");
			this.panelPartDefinition.BackColor = System.Drawing.SystemColors.Control;
			this.panelPartDefinition.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelPartDefinition.Name = "panelPartDefinition";
			this.panelPartDefinition.Paint += new System.Windows.Forms.PaintEventHandler(this.panelPartDefinition_Paint);
			this.panelPartDefinition.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelPartDefinition_MouseDown);
			this.panelPartDefinition.MouseLeave += new System.EventHandler(this.panelPartDefinition_MouseLeave);
			this.panelPartDefinition.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelPartDefinition_MouseMove);
			this.panelPartDefinition.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panelPartDefinition_MouseUp);
			// 
			// panelPreview
			// 
			this.panelPreview.Controls.Add(this.TextDisplay);
			this.panelPreview.Controls.Add(this.hScrollBar);
			this.panelPreview.Controls.Add(this.vScrollBar);
			this.panelPreview.Controls.Add(this.PanelDisplay);
			this.panelPreview.Controls.Add(this.panelPartDefinition);
			resources.ApplyResources(this.panelPreview, "panelPreview");
			this.panelPreview.Name = "panelPreview";
			// 
			// panelButtons
			// 
			this.panelButtons.Controls.Add(this.lblPreview);
			resources.ApplyResources(this.panelButtons, "panelButtons");
			this.panelButtons.Name = "panelButtons";
			// 
			// lblPreview
			// 
			resources.ApplyResources(this.lblPreview, "lblPreview");
			this.lblPreview.Name = "lblPreview";
			this.lblPreview.Click += new System.EventHandler(this.lblPreview_Click);
			// 
			// FHTextFileAdapterCutter
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Controls.Add(this.panelButtons);
			this.Controls.Add(this.panelPreview);
			this.Name = "FHTextFileAdapterCutter";
			this.Load += new System.EventHandler(this.FHTextFileAdapterCutter_Load);
			this.panelPreview.ResumeLayout(false);
			this.panelPreview.PerformLayout();
			this.panelButtons.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
