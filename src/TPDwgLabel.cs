/*
 * A free-text drawing object that keeps a world anchor and a signed box size, and turns them into
 * a screen box and a font for each camera. fontAtCamera and boxAtCamera do the sizing. drawMe
 * paints the text into that box, and calcOutlineAtCamera stores the same box as outline. Selection
 * drawing, hit testing and rubber-band tests all read outline, so it is only as current as the
 * last calcOutlineAtCamera or moveBy for the camera in use. The label has no connection points or
 * resize handles, and its XML is attributes plus a placePt point and a labelFont element.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using NP3D;

namespace PrisaBex
{
    /// <summary>
    /// Free text on the drawing, in the box from placePoint to placePoint + (width, height).
    /// </summary>
    public class TPDwgLabel : TPBaseObject
    {
        public Point3D placePoint { get; set; }
        /// <summary>
        /// Signed world differences from placePoint, as dragged.
        /// </summary>
        public float width { get; set; }
        public float height { get; set; }
        /// <summary>
        /// The font grows with |width|; a click makes a label 1000 world units wide, where the
        /// chosen size holds at the default zoom.
        /// </summary>
        public bool fontScalesWithWidth { get; set; }
        public string fontFamilyName { get; set; }
        public float fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public StringAlignment alignment { get; set; }
        public string labelText { get; set; }

        public TPDwgLabel(PrisaBexDocument ownerDoc, Point3D anchor) : base(ownerDoc)
        {
            objectType = EvteDexTypes.TPT_DrawingLabel;
            // This is a copy because moveBy changes placePoint's coordinates in place and would
            // otherwise move the caller's anchor too.
            placePoint = (Point3D)anchor.Clone();
            new TPFontCharacteristics().placeIntoLabel(this);
            labelText = "";
        }

        public override object Clone()
        {
            TPDwgLabel newObj = (TPDwgLabel)base.Clone();
            // The clone gets its own placePoint, so moveBy's in-place edits on one label do not
            // shift the other.
            newObj.placePoint = (Point3D)placePoint.Clone();
            return newObj;
        }

        public override string dwgObjectTypename()
        {
            return "dwgLabel";
        }

        #region Drawing

        // Same product as TPLabel: size x fontScaling x zoom x 15.
        private Font fontAtCamera(Camera c)
        {
            // Example: fontSize 10, with fontScaling and displayScaling both 1, gives 150. With
            // fontScalesWithWidth set, width -2000 doubles that to 300 through the absolute value,
            // and width 500 halves it to 75.
            float size = fontSize * TPDrawingSurface.fontScaling * c.displayScaling(placePoint) * 15f;
            if (fontScalesWithWidth)
                size *= Math.Abs(width) / 1000f;
            return new Font(fontFamilyName, size, fontStyle);
        }

        private Rectangle boxAtCamera(Camera c, Font font)
        {
            Point a = c.point2DFromPoint3D(placePoint).asPoint;
            Point b = c.point2DFromPoint3D(new Point3D(placePoint.x + width, placePoint.y + height, placePoint.z)).asPoint;
            // Min and max put the corners in order, so a box dragged up or left (negative width or
            // height) still has a non-negative size. Corners (100,50) and (40,80) give left 40,
            // top 50, width 60, height 30.
            Rectangle box = Rectangle.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
            // With width scaling the height is only mouse drift, so the text sets it.
            int textHeight = Math.Max(font.Height, TextRenderer.MeasureText(labelText, font,
                new Size(box.Width, int.MaxValue), TextFormatFlags.WordBreak).Height);
            // Without width scaling, the box only grows to fit the text. The text is measured
            // wrapped at the box width and is never less than font.Height, so an empty label still
            // gets one line. Example: a 30-pixel box with 45 pixels of text becomes 45; with
            // scaling, 18 pixels of text makes it 18.
            if (fontScalesWithWidth || textHeight > box.Height)
                box.Height = textHeight;
            return box;
        }

        public override void drawMe(Graphics g, Camera c, bool showConnectionPoints, bool printing)
        {
            Font font = fontAtCamera(c);
            StringFormat sf = new StringFormat();
            sf.Alignment = alignment;
            // The text wraps inside the box from boxAtCamera; alignment sets only the horizontal
            // placement of each line.
            g.DrawString(labelText, font, Brushes.Black, boxAtCamera(c, font), sf);
        }

        public override void drawIfSelected(Graphics g, Camera c)
        {
            if (!selected)
                return;
            // The stored outline is used rather than a fresh one, so the frame matches the last
            // calcOutlineAtCamera.
            g.DrawRectangle(new Pen(hasResizeError ? doc.errorColor : doc.highLightColor, 2), outline);
        }

        public override void drawResizeHandles(Graphics g, Camera c)
        {
        }

        public override void calcOutlineAtCamera(Camera c)
        {
            outline = boxAtCamera(c, fontAtCamera(c));
        }

        #endregion

        public override Point3D labelLocus()
        {
            return (Point3D)placePoint.Clone();
        }

        public override Point initialLabelOffset()
        {
            return new Point(0, 0);
        }

        public override string objectKindForLabel()
        {
            return "Label";
        }

        public override string textIdentifierForErrorMsg()
        {
            return "Label: " + labelText;
        }

        #region Editing

        public override HitPoints onObject(Point mousePt, Camera c, out TPConnectionPoint hitConn)
        {
            // A label has no connection points, so hitConn is null and any point inside the box
            // counts as the body.
            hitConn = null;
            return outline.Contains(mousePt) ? HitPoints.HP_ObjectBody : HitPoints.HP_None;
        }

        public override bool intersect(Rectangle trackRectangle, Camera c)
        {
            return outline.IntersectsWith(trackRectangle);
        }

        public override void moveBy(Point3D offset, Camera c)
        {
            placePoint.x += offset.x;
            placePoint.y += offset.y;
            placePoint.z += offset.z;
            // The outline is refreshed at once so hit tests and the selection frame follow the new
            // position.
            calcOutlineAtCamera(c);
        }

        public override void LinkerMoveBy(TPConnectionPoint pointMoved, TPConnectionPoint snappedPoint, Point3D offset, Camera c)
        {
        }

        public override void MoveHandleBy(HitPoints handleSelected, Point newLocInWindow, Point3D offset, Camera c)
        {
        }

        public override bool createConnectionPoints()
        {
            // A label makes no connection points; this override and the three after it all return
            // false.
            return false;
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

        #endregion

        /// <summary>
        /// Edited through the label dialog, not the properties panel.
        /// </summary>
        public override TTPropertyBase generatePropertyRepresentation(bool save)
        {
            return null;
        }

        #region XML

        public override void copyIntoXmlElement(XmlDocument doc, XmlElement baseElement)
        {
            base.copyIntoXmlElement(doc, baseElement);
            placePoint.createXmlElement(doc, baseElement, "placePt");
            // InvariantCulture keeps '.' as the decimal separator, so the value parses back the
            // same way in any locale.
            TPDocumentWriter.AddAttributeToElement(doc, baseElement, "width", width.ToString(CultureInfo.InvariantCulture));
            TPDocumentWriter.AddAttributeToElement(doc, baseElement, "height", height.ToString(CultureInfo.InvariantCulture));
            TPDocumentWriter.AddAttributeToElement(doc, baseElement, "scalesWithWidth", fontScalesWithWidth ? "y" : "n");
            TPDocumentWriter.AddAttributeToElement(doc, baseElement, "text", labelText);
            // Near is written for any alignment other than Center and Far; copyInXMLData maps
            // unknown text back to Near the same way.
            string align = "near";
            if (alignment == StringAlignment.Center)
                align = "center";
            else if (alignment == StringAlignment.Far)
                align = "far";
            TPDocumentWriter.AddAttributeToElement(doc, baseElement, "alignment", align);
            TPDocumentWriter.AddFontElement(doc, baseElement, "labelFont", fontFamilyName, fontSize, fontStyle);
        }

        public override bool copyInXMLData(XmlElement elem)
        {
            if (!base.copyInXMLData(elem))
                return false;
            placePoint = new Point3D(0, 0, 0);
            placePoint.copyInXMLData((XmlElement)elem.SelectSingleNode("placePt"));
            // width and height are required: float.Parse throws when either one is missing or not
            // a number.
            width = float.Parse(elem.GetAttribute("width"), CultureInfo.InvariantCulture);
            height = float.Parse(elem.GetAttribute("height"), CultureInfo.InvariantCulture);
            fontScalesWithWidth = elem.GetAttribute("scalesWithWidth") == "y";
            labelText = elem.GetAttribute("text");
            switch (elem.GetAttribute("alignment"))
            {
                case "center":
                    alignment = StringAlignment.Center;
                    break;
                case "far":
                    alignment = StringAlignment.Far;
                    break;
                default:
                    alignment = StringAlignment.Near;
                    break;
            }
            XmlElement fontElem = (XmlElement)elem.SelectSingleNode("labelFont");
            string family;
            float size;
            FontStyle style;
            // When labelFont is absent or cannot be read, the font fields keep what they held
            // before, such as the constructor's values.
            if (fontElem != null && TPDocumentWriter.copyInXMLData(fontElem, out family, out size, out style))
            {
                fontFamilyName = family;
                fontSize = size;
                fontStyle = style;
            }
            return true;
        }

        #endregion
    }
}
