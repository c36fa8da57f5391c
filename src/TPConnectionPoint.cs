/*
 * Models one connection point on a document object: its absolute position, its type (supplier,
 * consumer or IO), its side, an optional offset relative to the owner, a SOPL pressure and a link
 * to another connection point. Links are written to XML as the partner owner's serial plus the
 * partner's connection index, and copyInXMLData only stores those two numbers; getLinks hands them
 * back so they can be turned into a real linkedTo reference once all objects are loaded. Drawing,
 * hit testing and rectangle selection all project the 3D position through a Camera to screen
 * pixels. Moving, pressure propagation and downstream size checks go through the owning
 * TPBaseObject.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using NP3D;
using System.Drawing;
using System.Windows.Forms;
using GuiLabs.Undo;

namespace PrisaBex
{
    /// <summary>
    /// Clone copies the point objects, but owner and linkedTo stay shared references to the same
    /// objects as the source.
    /// </summary>
    public class TPConnectionPoint : System.ICloneable
    {
        /// <summary>
        /// Serial of the linked partner's owner as read from XML; zero means no pending link, which
        /// is the test getLinks uses.
        /// </summary>
        private ulong linkSerial;
        /// <summary>
        /// Connection index on the linked owner, read together with linkSerial.
        /// </summary>
        private int linkOffset;
        private TPBaseObject ownerObject;
        private int connectionIndex;
        /// <summary>
        /// Absolute position, changed in place by moveBy and LinkerMoveBy, so anything holding this
        /// same Point3D sees the move.
        /// </summary>
        private NP3D.Point3D connectionPoint;
        private TPConnectionPoint.ConnectionTypes connectionType;
        private TPConnectionPoint.ConnectionSides connectionSide;
        private TPConnectionPoint linkedPoint;
        /// <summary>
        /// Optional and may be null; Clone and both XML methods check for null before using it.
        /// </summary>
        private NP3D.Point3D relativePoint;
        private float pressure;

        public TPBaseObject owner
        {
            get
            {
                return this.ownerObject;
            }
            set
            {
                this.ownerObject = value;
            }
        }

        public int connIndex
        {
            get
            {
                return this.connectionIndex;
            }
            set
            {
                this.connectionIndex = value;
            }
        }

        public NP3D.Point3D connection
        {
            get
            {
                return this.connectionPoint;
            }
            set
            {
                this.connectionPoint = value;
            }
        }

        public TPConnectionPoint.ConnectionTypes type
        {
            get
            {
                return this.connectionType;
            }
            set
            {
                this.connectionType = value;
            }
        }

        public TPConnectionPoint.ConnectionSides side
        {
            get
            {
                return this.connectionSide;
            }
            set
            {
                this.connectionSide = value;
            }
        }

        public TPConnectionPoint linkedTo
        {
            get
            {
                return this.linkedPoint;
            }
            set
            {
                this.linkedPoint = value;
            }
        }

        public NP3D.Point3D relativeToOwner 
        {
            get
            {
                return this.relativePoint;
            }
            set
            {
                this.relativePoint = value;
            }
        }

        public float soplPressure
        {
            get
            {
                return this.pressure;
            }
            set
            {
                this.pressure = value;
            }
        }

        /// <summary>
        /// This constructor leaves connection null, so a position must be assigned or read by
        /// copyInXMLData before Clone, drawing, hit testing or moving, all of which dereference it.
        /// </summary>
        public TPConnectionPoint(TPBaseObject owner, TPConnectionPoint.ConnectionTypes type, TPConnectionPoint.ConnectionSides side)
        {
            this.owner = owner;
            this.type = type;
            this.side = side;
            this.soplPressure = 0;
        }

        public TPConnectionPoint(TPBaseObject owner, NP3D.Point3D at, TPConnectionPoint.ConnectionTypes type, TPConnectionPoint.ConnectionSides side)
        {
            this.owner = owner;
            // The point is cloned so that later in-place moves of this connection do not shift the
            // caller's Point3D.
            this.connection = (NP3D.Point3D)at.Clone();
            this.type = type;
            this.side = side;
            this.soplPressure = 0;

            this.linkSerial = 0;
            this.linkOffset = 0;
        }

        public object Clone()
        {
            // the memberwise clone is shallow
            // so copy the points as well
            TPConnectionPoint rv = (TPConnectionPoint)this.MemberwiseClone();
            rv.connection = (NP3D.Point3D)this.connection.Clone();
            if (this.relativeToOwner != null)
                rv.relativeToOwner = (NP3D.Point3D)this.relativeToOwner.Clone();
            return rv;
        }

        public TPConnectionPoint.ConnectionTypes sex
        {
            get
            {
                return this.type;
            }
        }

        /// <summary>
        /// The type a partner must have to match this one: a consumer pairs with a supplier and the
        /// reverse, and IO pairs with IO; the final return covers values outside the enum.
        /// </summary>
        public TPConnectionPoint.ConnectionTypes oppositeSex
        {
            get
            {
                switch (this.type)
                {
                    case TPConnectionPoint.ConnectionTypes.CT_IO:
                        return TPConnectionPoint.ConnectionTypes.CT_IO;
                    case TPConnectionPoint.ConnectionTypes.CT_Consumer:
                        return TPConnectionPoint.ConnectionTypes.CT_Supplier;
                    case TPConnectionPoint.ConnectionTypes.CT_Supplier:
                        return TPConnectionPoint.ConnectionTypes.CT_Consumer;
                }
                return TPConnectionPoint.ConnectionTypes.CT_IO;
            }
        }

        /// <summary>
        /// Writes a child element named "conection", spelled as-is, with the position attributes,
        /// type and side strings, optional link attributes, optional relativeToOwner sub-element
        /// and optional pressure. copyInXMLData reads the same layout back when given this element.
        /// </summary>
        public void copyIntoXmlElement(XmlDocument doc, XmlElement baseElement)
        {
            XmlElement cpElem = doc.CreateElement("conection");

            this.connection.attributesXmlElement(doc, cpElem);
            string val = null;

            switch (this.type)
            {
                case TPConnectionPoint.ConnectionTypes.CT_Consumer:
                    val = "consumer";
                    break;
                case TPConnectionPoint.ConnectionTypes.CT_IO:
                    val = "IO";
                    break;
                case TPConnectionPoint.ConnectionTypes.CT_Supplier:
                    val = "supplier";
                    break;
            }
            // val stays null if type is outside the three known values, and that null is what gets
            // passed on as the attribute value.
            TPDocumentWriter.AddAttributeToElement(doc, cpElem, "type", val);

            switch (this.side)
            {
                case TPConnectionPoint.ConnectionSides.CS_Unspecified:
                    val = "unspecified";
                    break;
                case TPConnectionPoint.ConnectionSides.CS_Top:
                    val = "top";
                    break;
                case TPConnectionPoint.ConnectionSides.CS_Left:
                    val = "left";
                    break;
                case TPConnectionPoint.ConnectionSides.CS_Bottom:
                    val = "bottom";
                    break;
                case TPConnectionPoint.ConnectionSides.CS_Right:
                    val = "right";
                    break;
                case TPConnectionPoint.ConnectionSides.CS_Start:
                    val = "start";
                    break;
                case TPConnectionPoint.ConnectionSides.CS_End:
                    val = "end";
                    break;
            }
            TPDocumentWriter.AddAttributeToElement(doc, cpElem, "side", val);

            // The link is stored by number, not by reference: for example a partner whose owner
            // has serial 42 and whose connIndex is 1 gives linkSerial="42" and linkConnOffset="1".
            if (this.linkedTo != null)
            {
                TPDocumentWriter.AddAttributeToElement(doc, cpElem,
                    "linkSerial", this.linkedTo.owner.serial.ToString());
                TPDocumentWriter.AddAttributeToElement(doc, cpElem,
                    "linkConnOffset", this.linkedTo.connIndex.ToString());
            }

            if (this.relativeToOwner != null)
            {
                XmlElement roElem = doc.CreateElement("relativeToOwner");
                this.relativeToOwner.attributesXmlElement(doc, roElem);
                cpElem.AppendChild(roElem);
            }

            // A pressure of zero is left out, and copyInXMLData sets the pressure back to 0 when
            // the attribute is missing, so the round trip keeps it; the invariant culture writes
            // 1.5 as "1.5" whatever the user's locale.
            if (this.soplPressure != 0)
                TPDocumentWriter.AddAttributeToElement(doc, cpElem,
                    "soplPressure", this.soplPressure.ToString(CultureInfo.InvariantCulture));

            baseElement.AppendChild(cpElem);
        }

        /// <summary>
        /// Fills this point from an element written by copyIntoXmlElement. An unknown type or side
        /// string throws an Exception, so the method returns true or throws and never returns
        /// false. linkedTo is not set here; only linkSerial and linkOffset are.
        /// </summary>
        public bool copyInXMLData(XmlElement elem)
        {
            XmlAttribute attr;
            XmlElement subElem;
            
            attr = elem.Attributes["type"];
            switch (attr.Value)
            {
                case "consumer":
                    this.type = TPConnectionPoint.ConnectionTypes.CT_Consumer;
                    break;
                case "IO":
                    this.type = TPConnectionPoint.ConnectionTypes.CT_IO;
                    break;
                case "supplier":
                    this.type = TPConnectionPoint.ConnectionTypes.CT_Supplier;
                    break;
                default:
                    throw new Exception(".prisaBex document error.");
            }
            attr = elem.Attributes["side"];
            switch (attr.Value)
            {
                case "unspecified":
                    this.side = TPConnectionPoint.ConnectionSides.CS_Unspecified;
                    break;
                case "top":
                    this.side = TPConnectionPoint.ConnectionSides.CS_Top;
                    break;
                case "left":
                    this.side = TPConnectionPoint.ConnectionSides.CS_Left;
                    break;
                case "bottom":
                    this.side = TPConnectionPoint.ConnectionSides.CS_Bottom;
                    break;
                case "right":
                    this.side = TPConnectionPoint.ConnectionSides.CS_Right;
                    break;
                case "start":
                    this.side = TPConnectionPoint.ConnectionSides.CS_Start;
                    break;
                case "end":
                    this.side = TPConnectionPoint.ConnectionSides.CS_End;
                    break;
                default:
                    throw new Exception(".prisaBex document error.");
            }
            // A new Point3D is made instead of writing into the old one, so a clone that shares
            // nothing with this one is untouched by the load.
            this.connection = new Point3D(0, 0, 0);
            this.connection.copyInXMLData(elem);

            // now stuff that needs look-up
            attr = elem.Attributes["linkSerial"];
            // When linkSerial is present, linkConnOffset is read right after and is expected to be
            // there too; without linkSerial both fields keep their earlier values.
            if (attr != null)
            {
                this.linkSerial = ulong.Parse(attr.Value);

                attr = elem.Attributes["linkConnOffset"];
                this.linkOffset = int.Parse(attr.Value);
            }
            // subelement relativeToOwner perhaps?
            subElem = (XmlElement)elem.SelectSingleNode("relativeToOwner");
            // When the sub-element is missing, relativeToOwner is set back to null so that
            // reloading into an existing object does not keep a stale offset.
            if (subElem != null)
            {
                this.relativeToOwner = new Point3D(0, 0, 0);
                this.relativeToOwner.copyInXMLData(subElem);
            }
            else
                this.relativeToOwner = null;

            attr = elem.Attributes["soplPressure"];
            if (attr != null)
                this.soplPressure = float.Parse(attr.Value, CultureInfo.InvariantCulture);
            else
                this.soplPressure = 0f;

            return true;
        }

        /// <summary>
        /// Both outputs are always assigned. The result is true only when a nonzero serial was
        /// loaded, so an element with linkSerial="42" and linkConnOffset="1" gives true, 42 and 1,
        /// while an element without a link gives false, 0 and 0 on a point made by the second
        /// constructor.
        /// </summary>
        public bool getLinks(out ulong relinkSerial, out int relinkOffset)
        {
            relinkSerial = this.linkSerial;
            relinkOffset = this.linkOffset;
            if (this.linkSerial == 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Builds a label for the partner: "no connect" when unlinked, otherwise the partner
        /// owner's name if it is not empty, then by object type "Pipe " plus its inventory ID, the
        /// appliance kind from the prototype list, or the fitting kind from the fitting table. A
        /// failed appliance or fitting lookup gives an empty string, and any other object type
        /// gives "no connect".
        /// </summary>
        public string whatAmIConnectedTo()
        {
            if (this.linkedTo == null)
                return "no connect";
            else
            {
                TPBaseObject tpo = this.linkedTo.owner;
                if (!TPDocumentWriter.Empty(tpo.name))
                    return tpo.name;
                switch (tpo.objectType)
                {
                    case TPBaseObject.EvteDexTypes.TPT_Pipe:
                        return "Pipe " + ((TPPipeObject)tpo).inventoryID;
                    case TPBaseObject.EvteDexTypes.TPT_Appliance:
                        TracApplianceObject tappl =
                            TracAvailableObjectLists.availableTracObjects.
                            prototypeApplianceByIdentifier(
                            ((TPApplianceObject)tpo).identifier);
                        if (tappl != null)
                            return tappl.kind;
                        else
                            return "";

                    case TPBaseObject.EvteDexTypes.TPT_PipeFitting:
                        EvteDexFittingObject tfit;

                        if (TracAvailableObjectLists.availableTracObjects.
                            pipeFittingByIdentifier.TryGetValue(
                            ((TPPipeFittingObject)tpo).identifier, out tfit))
                        {
                            return tfit.kind;
                        }
                        return "";
                    default:
                        return "no connect";

                }
            }
        }

        /// <summary>
        /// Chooses the outline colour: the document highlight colour when the owner is selected;
        /// for pipes, the pipe's own colour unless the pipe has a resize error and is not marked
        /// disconnected, in which case the error colour; for all other objects the error colour on
        /// a resize error, otherwise DarkSlateBlue.
        /// </summary>
        public void drawMe(Graphics g, Camera c)
        {
            Color outerColor;

            if (this.owner.selected)
                outerColor = this.owner.doc.highLightColor;
            else switch (this.owner.objectType)
                {
                    case TPBaseObject.EvteDexTypes.TPT_Pipe:
                        // if the pipe being disconnected (in flux) then mark the pipe color
                        if ( ((TPPipeObject)this.owner).disconnectedPipe ||
                             (! owner.hasResizeError))
                            outerColor = ((TPPipeObject)owner).pipeColor;
                        else
                            outerColor = owner.doc.errorColor;
                        break;
                    default:
                        if (owner.hasResizeError)
                            outerColor = owner.doc.errorColor;
                        else
                            outerColor = Color.DarkSlateBlue;
                        break;
                }
            this.drawWithColor(outerColor, g, c);
        }

        public void drawHighlighted(Graphics g, Camera c, bool alertColor)
        {
            // White marks the alert state and pink the ordinary highlight.
            if (alertColor)
                this.drawWithColor(Color.White, g, c);
            else
                this.drawWithColor(Color.Pink, g, c);
        }

        public void drawWithColor(Color color, Graphics g, Camera c)
        {
            Point p = c.point2DFromPoint3D(this.connection).asPoint;
            TPConnectionPoint.ConnectionTypes sex = this.sex;
            SolidBrush br = new SolidBrush(color);

            // A zero-size rectangle at p grown by 6 on each side gives a 12 by 12 square centred
            // on the point; for p = (100, 50) that is left 94, top 44, right 106, bottom 56.
            Rectangle r = new Rectangle(p, new Size(0, 0));
            r.Inflate(6, 6);

            // An unlinked pipe end is drawn as a hollow ring instead of the type shape: the square
            // shrinks to 8 by 8, is filled with the control background colour and outlined with a
            // 3-pixel pen. The early return skips the type switch below, so the brush is disposed
            // here as well.
            if ((owner.objectType == TPBaseObject.EvteDexTypes.TPT_Pipe) && (this.linkedTo == null))
            {
                r.Inflate(-2, -2);
                Brush bg = new SolidBrush(Control.DefaultBackColor);
                g.FillEllipse(bg, r);
                Pen pen = new Pen(br);
                pen.Width = 3;
                g.DrawEllipse(pen, r);
                pen.Dispose();
                bg.Dispose();
                br.Dispose();
                return;
            }

            switch (sex)
            {
                case TPConnectionPoint.ConnectionTypes.CT_IO:
                    g.FillEllipse(br, r);
                    break;
                // A supplier is a triangle pointing right; with the square from (94, 44) to (106,
                // 56) the tip is at (106, 50), since (44 + 56) / 2 = 50.
                case TPConnectionPoint.ConnectionTypes.CT_Supplier:
                    Point[] points = new Point[3];

                    points[0] = new Point(r.Left, r.Top);
                    points[1] = new Point(r.Left, r.Bottom);
                    points[2] = new Point(r.Right, (r.Top + r.Bottom) / 2);

                    g.FillPolygon(br, points);
                    break;

                // A consumer is the mirror image, pointing left, with its tip at the middle of the
                // left edge.
                case TPConnectionPoint.ConnectionTypes.CT_Consumer:
                    points = new Point[3];

                    points[0] = new Point(r.Right, r.Top);
                    points[1] = new Point(r.Right, r.Bottom);
                    points[2] = new Point(r.Left, (r.Top + r.Bottom) / 2);

                    g.FillPolygon(br, points);
                    break;
            }
            br.Dispose();
        }

        /// <summary>
        /// A hit is a projected distance strictly under 10 pixels, a little wider than the 6-pixel
        /// half-size of the drawn marker.
        /// </summary>
        public bool hitTest(Point p, Camera c)
        {
            Point q = c.point2DFromPoint3D(this.connection).asPoint;
            double d = Math.Sqrt(Math.Pow(q.X - p.X, 2) + Math.Pow(q.Y - p.Y, 2));
            return (d < 10.0 ? true : false);
        }

        /// <summary>
        /// Only the projected centre point is tested, so a marker that just overlaps the rectangle
        /// edge is not counted.
        /// </summary>
        public bool intersect(Rectangle trackRectangle, Camera c)
        {
            Point p = c.point2DFromPoint3D(this.connection).asPoint;
            return trackRectangle.Contains(p);
        }

        /// <summary>
        /// Shifts this point in place, then asks the partner's owner to move the partner to match.
        /// LinkerMoveBy on this class only shifts and does not call back to the partner.
        /// </summary>
        public void moveBy(Point3D offset, Camera c)
        {
            this.connection.x += offset.x;
            this.connection.y += offset.y;
            this.connection.z += offset.z;
            if (linkedTo != null)
                linkedTo.owner.LinkerMoveBy(this.linkedTo, this, offset, c);
        }

        public void LinkerMoveBy(Point3D offset, Camera c)
        {
            this.connection.x += offset.x;
            this.connection.y += offset.y;
            this.connection.z += offset.z;
        }

        /// <summary>
        /// Stores the incoming pressure on this point first, then passes this point to the owner as
        /// the entry point; the result is whatever the owner returns.
        /// </summary>
        public bool propagateSOPLPressure(float pressure, float minPressure, TPBaseObject soplSource, TPPipeSizingErrorList errors)
        {
            this.soplPressure = pressure;
            return this.owner.propagateSOPLPressure(pressure, minPressure, this, soplSource, errors);
        }

        /// <summary>
        /// Passes this point to the owner as the point the downstream size check starts from.
        /// </summary>
        public bool downStreamSizeCheck(TPPipeSizingErrorList errors, 
            Dictionary<string, float> minPipeSizesByCat)
        {
            return this.owner.downStreamSizeCheck(this, errors, minPipeSizesByCat);
        }

        public enum ConnectionTypes
        {
            CT_Supplier,
            CT_Consumer,
            CT_IO
        }

        /// <summary>
        /// Each side maps one-to-one to the lowercase strings used in the XML "side" attribute.
        /// </summary>
        public enum ConnectionSides
        {
            CS_Unspecified,
            CS_Top,
            CS_Right,
            CS_Bottom,
            CS_Left,
            CS_Start,
            CS_End
        }
    }
}
