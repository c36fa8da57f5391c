/*
 * Provides the shared behaviour of a placed report table listing pipe totals. Subclasses supply
 * its width, line count and CSV export. This class keeps its 3D anchor point, draws styled cells,
 * and handles selection, hit testing, moving and corner-handle resizing. The anchor is projected
 * through the camera to give the outline's top-left screen corner, and the outline size comes from
 * the subclass layout times the object's scale and camera factors. Resizing changes the scale and,
 * for three corners, shifts the anchor so the opposite corner stays put; the anchor is saved to
 * and read from XML as a placePt child.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;
using NP3D;

namespace PrisaBex
{
	public abstract class TPReoGrid : TPBaseObject
	{
		/// <summary>
		/// Unscaled height of one table row; calcOutlineAtCamera and MoveHandleBy multiply it by
		/// the line count before applying scale and camera factors.
		/// </summary>
		public static int FONT_BASED_DETAIL_HEIGHT = 20;
		public static string DISCLAIMER_RAP = "B.O.M. provides pipe totals only. User must determine all fittings, etc, needed to complete a system.";


		/// <summary>
		/// Chooses the fill, text colour, font and border look of one cell in drawCell.
		/// </summary>
		protected enum CellKind
		{
			CK_Normal,
			CK_Titleish,
			CK_Alertish,
			CK_Specialish
		}

		
		/// <summary>
		/// Rows that onPipeLine matches a click against, each with its screen rectangle and pipe;
		/// starts empty with room for 100.
		/// </summary>
		protected List<ReportPipeLine> pipeList;
		private NP3D.Point3D placePointStore;
		protected StringBuilder CSVContents = null;

		public abstract bool ExportCSV(string filePath);

		protected NP3D.Point3D placePoint { get { return this.placePointStore; } set { this.placePointStore = value; } }

		public TPReoGrid(PrisaBexDocument ownerDoc, NP3D.Point3D placeAt) : base(ownerDoc)
		{
			this.pipeList = new List<ReportPipeLine>(100);
			this.placePoint = placeAt;
			this.makeGrid();
		}

		private void makeGrid()
		{

		}

		public abstract int calculateWidth();
		public abstract int calculateNumberOfLines();

		public override object Clone()
		{
			TPReoGrid obj = (TPReoGrid)base.Clone();
			// Sets the clone's place point from this object's Point3D.Clone() result before the
			// clone rebuilds its grid.
			obj.placePoint = (Point3D)this.placePoint.Clone();

			obj.makeGrid();

			return obj;
		}


		public override void copyIntoXmlElement(XmlDocument doc, XmlElement baseElement)
		{
			base.copyIntoXmlElement(doc, baseElement);

			this.placePoint.createXmlElement(doc, baseElement, "placePt");

			return;
		}

		public override bool copyInXMLData(XmlElement elem)
		{
			// A failure in the base data returns here, before the place point is read.
			if (base.copyInXMLData(elem) == false)
			{
				return false;
			}

			// The child name must match the one copyIntoXmlElement writes.
			XmlElement placeElement = (XmlElement)elem.SelectSingleNode("placePt");
			this.placePoint.copyInXMLData(placeElement);

			return true;
		}

		public override void installInDwg(bool install)
		{

		}


		public override bool createConnectionPoints()
		{
			return true;
		}

        

        /// <summary>
        /// Returns the pipe of the first row whose stored rectangle holds the point, or null when
        /// none does.
        /// </summary>
        public TPPipeObject onPipeLine(Point mousePt, NP3D.Camera c)
        {
            foreach (ReportPipeLine rpl in pipeList)
            {
                if (rpl.lineRect.Contains(mousePt))
                    return rpl.itsPipe;
            }

            return null;
        }

		/// <summary>
		/// Paints one cell: fills the rectangle, draws the text in the pen's colour, then outlines
		/// the cell. Font size is the kind's base size (12, or 9 for special cells) times
		/// TPDrawingSurface.fontScaling, this object's scale, the camera's display scaling at the
		/// anchor and 15, so with all factors 1 it is 180. Every GDI object made here is disposed
		/// before return.
		/// </summary>
		protected void drawCell(Graphics g, NP3D.Camera c, string text, Rectangle cellRect, 
								StringFormat sf, CellKind cellish, bool boldIt = false)
		{
			Rectangle textBounds = cellRect;

			float fontSize = 12.0f;
			Brush cellBrush;
			Pen cellPen;
			FontStyle cellFontStyle;

			switch (cellish)
			{
				case CellKind.CK_Titleish:
					{
						cellBrush = new SolidBrush(Color.FromArgb(255, 220, 220, 220));
						cellPen = new Pen(Color.FromArgb(255, 0, 0, 0));
						cellFontStyle = FontStyle.Bold;
					}
					break;
				case CellKind.CK_Alertish:
					{
						// Alert cells get a red fill and a white pen, so their text is white on
						// red.
						cellBrush = new SolidBrush(Color.FromArgb(255, 255, 0, 0));
						cellPen = new Pen(Color.FromArgb(255, 255, 255, 255));
						cellFontStyle = FontStyle.Regular;
					}
					break;

				case CellKind.CK_Specialish:
					{
						fontSize = 9.0F;
						cellBrush = new SolidBrush(Color.FromArgb(255, 220, 220, 220));
						cellPen = new Pen(Color.FromArgb(255, 0, 0, 0));

						cellFontStyle = FontStyle.Bold;

						// Special cells push their text down by three scaled units, while fill and
						// border still use cellRect.
						textBounds.Y += (int)(3.0f * this.scale * c.displayScaling(this.placePoint) * 15.0f);
					}
					break;

				default:
					{
						cellBrush = new SolidBrush(Color.FromArgb(255, 255, 255, 255));
						cellPen = new Pen(Color.FromArgb(255, 0, 0, 0));
						cellFontStyle = FontStyle.Regular;
					}
					break;
			}

			g.FillRectangle(cellBrush, cellRect);

			cellPen.Width = 1.0f;
			// boldIt only adds Bold; it cannot make a title or special cell regular.
			if (boldIt)
				cellFontStyle = cellFontStyle | FontStyle.Bold;

			fontSize *= TPDrawingSurface.fontScaling;
			Font cellFont = new Font("Microsoft Sans Serif",
				fontSize * this.scale * c.displayScaling(this.placePoint) * 15.0f, cellFontStyle);

			// Text with the summation sign gets one extra pixel above it: the box moves up 1 and
			// grows 1 taller.
			if (text.Contains("∑") == true)
			{
				textBounds.Y -= 1;
				textBounds.Height += 1;
			}

			// Each read of Pen.Brush makes a new brush, so this one is kept to be disposed.
			Brush textBrush = cellPen.Brush;
			g.DrawString(text, cellFont, textBrush, textBounds, sf);
			textBrush.Dispose();

			// The text was drawn before this change, so it keeps its kind colour while every
			// non-title border turns grey.
			if (cellish != CellKind.CK_Titleish)
				cellPen.Color = Color.FromArgb(255, 127, 127, 127);

			g.DrawRectangle(cellPen, cellRect);
			cellFont.Dispose();
			cellPen.Dispose();
			cellBrush.Dispose();
		}

		/// <summary>
		/// Turns one value into a CSV field: null gives an empty string and the summation sign
		/// becomes "Sum". A value containing a double quote has each quote doubled and is wrapped
		/// in quotes; one containing a comma is wrapped too. For example a,"b" becomes "a,""b""",
		/// while abc is returned unchanged.
		/// </summary>
		public static string FormatCSV(string input)
		{
			try
			{
				if (input == null)
				{
					return String.Empty;
				}

				// Only the two-character CR LF pair is removed; a lone CR or LF stays in the
				// value.
				input = input.Replace("\r\n", "");
				input = input.Replace("∑", "Sum");

				bool mustQuote = false;
				bool mustShield = false;

				int i;
				// The scan stops early once both a quote and a comma have been seen, since nothing
				// further changes the result.
				for (i = 0; i < input.Length && (mustQuote == false || mustShield == false); i++)
				{
					char ch = input[i];
					if (ch == '"')
						mustShield = true;
					else if (ch == ',')
						mustQuote = true;
				}

				if (mustShield)
				{
					input = input.Replace("\"", "\"\"");
				}

				if (mustShield || mustQuote)

				{
					return "\"" + input + "\"";
				}

				return input;
			}

			catch
			{
				throw;
			}
		}


		/// <summary>
		/// Draws nothing unless selected; otherwise traces the last computed outline with a 2-pixel
		/// highlight pen and adds the corner handles.
		/// </summary>
		public override void drawIfSelected(Graphics g, NP3D.Camera c)
		{
			if (this.selected == false)
				return;

			Pen p = new Pen(doc.highLightColor);
			p.Width = 2.0f;

			g.DrawRectangle(p, this.outline);
			p.Dispose();

			this.drawResizeHandles(g, c);
		}



		/// <summary>
		/// Draws one highlight square per outline corner in the order top-left, top-right,
		/// bottom-right, bottom-left. Each square is the corner inflated by 4 on every side, giving
		/// 8 by 8 pixels, the same areas onObject tests.
		/// </summary>
		public override void drawResizeHandles(Graphics g, NP3D.Camera c)
		{
			if (this.showResizeHandles == false)
				return;

			for (int i = 0; i < 4; i++)
			{
				Point p = new Point();

				switch (i)
				{
					case 0:
						p = new Point(outline.Left, outline.Top);
						break;
					case 1:
						p = new Point(outline.Right, outline.Top);
						break;
					case 2:
						p = new Point(outline.Right, outline.Bottom);
						break;
					case 3:
						p = new Point(outline.Left, outline.Bottom);
						break;
				}

				SolidBrush b = new SolidBrush(doc.highLightColor);

				Rectangle displayRect = new Rectangle(p, new Size(0, 0));
				displayRect.Inflate(4, 4);

				g.FillRectangle(b, displayRect);
				b.Dispose();
			}
		}

		/// <summary>
		/// Uses the projected anchor as the outline's top-left corner. Row height is the detail
		/// height times scale, display scaling and 15. Width gets an extra half (integer, so 201
		/// becomes 301) and is then multiplied by scale and ten times the zoom. Width 200, 5 lines,
		/// scale 1, display scaling 0.1 and zoom 0.2 give rows of 30 and a 600 by 150 outline.
		/// </summary>
		public override void calcOutlineAtCamera(NP3D.Camera c)
		{
			Point pt = c.point2DFromPoint3D(this.placePoint).asPoint;
			int fontHeight = (int)(((float)FONT_BASED_DETAIL_HEIGHT) * scale * c.displayScaling(this.placePoint) * 15.0f);
			Size outlineSize = new Size(this.calculateWidth(), fontHeight * this.calculateNumberOfLines());

			outlineSize.Width += outlineSize.Width / 2;

			outlineSize.Width = (int)(((float)outlineSize.Width) * scale * (c.zoom * 10.0f));

			this.outline = new Rectangle(pt, outlineSize);
		}

		public override NP3D.Point3D labelLocus()
		{
			return null;
		}

		public override System.Drawing.Point initialLabelOffset()
		{
			return new System.Drawing.Point(0, 0);
		}

		public override string objectKindForLabel()
		{
			return "B.O.M.";
		}

		public override string textIdentifierForErrorMsg()
		{
			return "Bill of Materials";
		}

		/// <summary>
		/// Corner handles are tested first, and only while shown, so a click on a corner square
		/// resizes instead of selecting the body. Otherwise a point inside the outline hits the
		/// object and anything else misses.
		/// </summary>
		public override HitPoints onObject(Point mousePt, NP3D.Camera c, out TPConnectionPoint hitConn)
		{
			hitConn = null;

			if (this.showResizeHandles == true)
			{
				for (int i = 0; i < 4; i++)
				{
					HitPoints hp = HitPoints.HP_TopLeft;
					Point p = new Point();

					switch (i)
					{
						case 0:
							hp = HitPoints.HP_TopLeft;
							p = new Point(outline.Left, outline.Top);
							break;
						case 1:
							hp = HitPoints.HP_TopRight;
							p = new Point(outline.Right, outline.Top);
							break;
						case 2:
							hp = HitPoints.HP_BotRight;
							p = new Point(outline.Right, outline.Bottom);
							break;
						case 3:
							hp = HitPoints.HP_BotLeft;
							p = new Point(outline.Left, outline.Bottom);
							break;
					}

					Rectangle displayRect = new Rectangle(p, new Size(0, 0));
					displayRect.Inflate(4, 4);

					if (displayRect.Contains(mousePt))
						return hp;
				}
			}

			if (this.outline.Contains(mousePt) == true)
			{
				return HitPoints.HP_Object;
			}
			return HitPoints.HP_None;
		}


		public override bool intersect(Rectangle trackRectangle, NP3D.Camera c)
		{
			if (outline.IntersectsWith(trackRectangle))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Shifts the anchor on all three axes and recomputes the outline at once, so later hit
		/// tests use the new position.
		/// </summary>
		public override void moveBy(Point3D offset, NP3D.Camera c)
		{
			this.placePoint.x += offset.x;
			this.placePoint.y += offset.y;
			this.placePoint.z += offset.z;

			calcOutlineAtCamera(c);
		}



		public override void LinkerMoveBy(TPConnectionPoint pointMoved, TPConnectionPoint snappedPoint, Point3D offset, NP3D.Camera c)
		{

		}

		/// <summary>
		/// The new scale is the on-screen distance from the dragged handle to the opposite corner,
		/// divided by the unscaled size times 1.5 and ten times the zoom. The larger of the width
		/// and height ratios is taken, so the table keeps its shape. Unscaled width 200 at zoom 0.1
		/// gives a divisor of 300, so a handle 600 pixels from the opposite edge sets scale 2.
		/// </summary>
		public override void MoveHandleBy(HitPoints handleSelected, Point newLocInWindow, Point3D offset, NP3D.Camera c)
		{
			Point pt = c.point2DFromPoint3D(this.placePoint).asPoint;

			// The size here comes from this grid's own layout, as calcOutlineAtCamera uses it. The
			// extra half on both axes matches the 1.5 divisor in the scale formulas below.
			Size unscaledSize = new Size(this.calculateWidth(), FONT_BASED_DETAIL_HEIGHT * this.calculateNumberOfLines());

			Size calcSize = unscaledSize;

			calcSize.Width += calcSize.Width / 2;
			calcSize.Height += calcSize.Height / 2;

			calcSize.Width = (int)(((float)calcSize.Width) * scale * (c.zoom * 10.0f));
			calcSize.Height = (int)(((float)calcSize.Height) * scale * (c.zoom * 10.0f));

			Point thatLoc;	//as on screen
			Point3D relLoc;	//3d anchor point when screen image is scaled later.
			
			Point savLoc;	//store original or new screen location during calcs
			
			switch (handleSelected)
			{
				case HitPoints.HP_TopLeft:
					{
						thatLoc = new Point(pt.X + calcSize.Width, pt.Y + calcSize.Height);
						savLoc = new Point(pt.X, pt.Y);
						relLoc = c.point3DBackFromPoint2D(new NP3D.Point2D(thatLoc.X, thatLoc.Y), 0.0f); //anchor to BR corner of image for scaling

						savLoc = newLocInWindow;

						//set the new scale based on user moved loc in the window

						float xScale = (thatLoc.X - savLoc.X) / (((float)unscaledSize.Width) * 1.5f * (c.zoom * 10.0f));
						float yScale = (thatLoc.Y - savLoc.Y) / (((float)unscaledSize.Height) * 1.5f * (c.zoom * 10.0f));

						if (yScale > xScale)
							xScale = yScale;

						// A drag past the opposite corner gives a ratio at or near zero, and then
						// the old scale is kept.
						if (xScale <= 0.000001F) //divide by zero protection
							xScale = this.scale;

						// Scales the anchor's offset from the fixed corner by new over old scale:
						// fixed corner x 10, anchor x 4, scale 1 to 2 gives (4 - 10) / 1 * 2 + 10
						// = -2.
						this.placePoint.x = ((this.placePoint.x - relLoc.x) / this.scale) * xScale + relLoc.x;
						this.placePoint.y = ((this.placePoint.y - relLoc.y) / this.scale) * xScale + relLoc.y;

						this.scale = xScale;
					}
					break;
				case HitPoints.HP_BotRight:
					{
						// The anchor is the top-left corner, which stays fixed for this handle, so
						// only the scale changes.
						savLoc = new Point(pt.X, pt.Y);
						thatLoc = new Point(pt.X + calcSize.Width, pt.Y + calcSize.Height);

						thatLoc = newLocInWindow;

						//set the new scale based on user moved loc in the window

						float xScale = (thatLoc.X - savLoc.X) / (((float)unscaledSize.Width) * 1.5f * (c.zoom * 10.0f));
						float yScale = (thatLoc.Y - savLoc.Y) / (((float)unscaledSize.Height) * 1.5f * (c.zoom * 10.0f));

						if (yScale > xScale)
							xScale = yScale;

						if (xScale <= 0.0f) //divide by zero protection
							xScale = this.scale;

						this.scale = xScale;
					}
					break;
				case HitPoints.HP_TopRight:
					{
						Point handleAt = new Point(pt.X + calcSize.Width, pt.Y);
						Point opposite = new Point(pt.X, pt.Y + calcSize.Height);
						Point3D oppositeRelLoc = c.point3DBackFromPoint2D(new NP3D.Point2D(opposite.X, opposite.Y), 0.0f); //anchor to BL corner of image for scaling

						handleAt = newLocInWindow;

						//set the new scale based on user moved loc in the window

						float xScale = (handleAt.X - opposite.X) / (((float)unscaledSize.Width) * 1.5f * (c.zoom * 10.0f));
						// Height is measured upward from the fixed bottom-left corner, so the
						// handle's Y is subtracted from it.
						float yScale = (opposite.Y - handleAt.Y) / (((float)unscaledSize.Height) * 1.5f * (c.zoom * 10.0f));

						if (yScale > xScale)
							xScale = yScale;

						if (xScale <= 0.0f) //divide by zero protection
							xScale = this.scale;

						// Only the anchor's y is shifted; its x already lies on the fixed left
						// edge.
						this.placePoint.y = ((this.placePoint.y - oppositeRelLoc.y) / this.scale) * xScale + oppositeRelLoc.y;

						this.scale = xScale;
					}
					break;
				case HitPoints.HP_BotLeft:
					{
						Point opposite = new Point(pt.X + calcSize.Width, pt.Y);  //opposite corner to the handle the user moves

						Point handleAt = new Point(pt.X, pt.Y + calcSize.Height);
						Point3D oppositeRelLoc = c.point3DBackFromPoint2D(new NP3D.Point2D(opposite.X, opposite.Y), 0.0f); //anchor to TR corner of image for scaling

						handleAt = newLocInWindow;

						//set the new scale based on user moved loc in the window

						float xScale = (opposite.X - handleAt.X) / (((float)unscaledSize.Width) * 1.5f * (c.zoom * 10.0f));
						float yScale = (handleAt.Y - opposite.Y) / (((float)unscaledSize.Height) * 1.5f * (c.zoom * 10.0f));

						if (yScale > xScale)
							xScale = yScale;

						if (xScale <= 0.0f) //divide by zero protection
							xScale = this.scale;

						// Only the anchor's x is shifted; its y already lies on the fixed top
						// edge.
						this.placePoint.x = ((this.placePoint.x - oppositeRelLoc.x) / this.scale) * xScale + oppositeRelLoc.x;

						this.scale = xScale;
					}
					break;
			}

			// Rebuilds the outline with the new scale and anchor so drawing and hit tests follow
			// the resize.
			this.calcOutlineAtCamera(c);
		}

		public override bool sexObject()
		{
			return false;
		}

		public override bool sexConnection(TPConnectionPoint connectionOnObject)
		{
			return false;
		}

		public override bool propagateConnection(TPConnectionPoint connectedTo)
		{
			return false;
		}

		public override TTPropertyBase generatePropertyRepresentation(bool save)
		{
			return null;
		}

	}
}
