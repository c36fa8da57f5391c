/*
 * Models a pipe as a base object that starts with two connection points whose positions are its
 * ends. newEndsFromPoints sets those ends and the length from a drag. screenPath turns the ends
 * into one or two screen segments that drawing, the outline and hit testing share. During sizing,
 * propagateSOPLPressure subtracts a drop looked up in a table and passes the outlet pressure on,
 * and downStreamSizeCheck checks that each pipe kind does not grow downstream. TTPipeProperties
 * shows the pipe in the property grid, where only the length flows back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Xml;
using NP3D;

namespace PrisaBex
{
    /// <summary>
    /// A pipe run between two connection points: [0] is the start (CS_Start), [1] the end
    /// (CS_End). The ends are the connection points themselves, so moving a point moves the pipe.
    /// </summary>
    public class TPPipeObject : TPBaseObject
    {
        /// <summary>
        /// Direct and Orthogonal draw one straight segment; InDirect draws an L, across and then
        /// vertically. Orthogonal differs only when the ends are set, where newEndsFromPoints makes
        /// the segment horizontal or vertical.
        /// </summary>
        public enum PipeDrawingTypes { PDTDirect, PDTInDirect, PDTOrthogonal }

        public PipeDrawingTypes pipeDrawingType { get; set; }
        /// <summary>
        /// A key of pipeByIdentifier; must not contain '-' (the B.O.M. splits subtotal keys on it).
        /// </summary>
        public string pipeIdentifier { get; set; }
        /// <summary>
        /// TPPipeNamer scans this value to find the lowest free P number, and
        /// textIdentifierForErrorMsg uses it when the pipe has no name.
        /// </summary>
        public string inventoryID { get; set; }
        public string sizingTableUsed { get; set; }
        /// <summary>
        /// Feet. Set from the drawn geometry by newEndsFromPoints until the user types one in.
        /// </summary>
        public float length { get; set; }
        /// <summary>
        /// Inches; for a flow-adjustable pipe only a placeholder until sizing sets adjustedDiameter.
        /// </summary>
        public float diameter { get; set; }
        /// <summary>
        /// adjusted means adjustedDiameter holds a sized value. diameterForLabel,
        /// propagateSOPLPressure and downStreamSizeCheck read adjustedDiameter only when adjusted
        /// is set.
        /// </summary>
        public float adjustedDiameter { get; set; }
        public bool adjusted { get; set; }
        public bool flowAdjustable { get; set; }
        /// <summary>
        /// A disconnected pipe is drawn in pipeColor even while hasResizeError is set.
        /// </summary>
        public bool disconnectedPipe { get; set; }
        public Color pipeColor { get; set; }

        public Point3D startPoint
        {
            // The getter returns the connection point's own Point3D, not a copy, so changing its
            // coordinates moves the pipe end. The setter stores a clone, so the caller's point
            // stays separate.
            get { return connectionPoints[0].connection; }
            set { connectionPoints[0].connection = (Point3D)value.Clone(); }
        }

        public Point3D endPoint
        {
            get { return connectionPoints[1].connection; }
            set { connectionPoints[1].connection = (Point3D)value.Clone(); }
        }

        public TPPipeObject(PrisaBexDocument ownerDoc) : base(ownerDoc)
        {
            objectType = EvteDexTypes.TPT_Pipe;
            requiredConnections = 2;
            pipeDrawingType = PipeDrawingTypes.PDTDirect;
            // A new pipe takes the kind stored in the document's lastPipeIdentifier.
            pipeIdentifier = ownerDoc.lastPipeIdentifier;
            flowAdjustable = true;
            pipeColor = Color.Black;
            // Both ends sit at the origin until newEndsFromPoints or an XML load places them.
            addConnectionPoint(new TPConnectionPoint(this, new Point3D(0, 0, 0),
                TPConnectionPoint.ConnectionTypes.CT_IO, TPConnectionPoint.ConnectionSides.CS_Start));
            addConnectionPoint(new TPConnectionPoint(this, new Point3D(0, 0, 0),
                TPConnectionPoint.ConnectionTypes.CT_IO, TPConnectionPoint.ConnectionSides.CS_End));
        }

        public override string dwgObjectTypename()
        {
            return "pipe";
        }

        /// <summary>
        /// Standard size label of the sized diameter (or the set one before sizing), e.g. 3/4";
        /// "Calculated" for a flow-adjustable pipe that sizing has not set.
        /// </summary>
        public string diameterForLabel
        {
            get
            {
                if (flowAdjustable && !adjusted)
                    return "Calculated";
                float d = adjusted ? adjustedDiameter : diameter;
                // The match uses exact float equality. 0.75 finds a standard entry's label, while
                // a diameter not in standardPipeSizes, say 1.3, falls through to 1.3 with an inch
                // mark, formatted in the current culture.
                foreach (EvteDexSizeObject size in TracAvailableObjectLists.availableTracObjects.standardPipeSizes)
                    if (size.diameter == d)
                        return size.label;
                return d.ToString() + "\"";
            }
        }

        public TPConnectionPoint theOtherEnd(TPConnectionPoint p)
        {
            // Any point other than [0], even one that is not on this pipe, gives back [0].
            return (p == connectionPoints[0]) ? connectionPoints[1] : connectionPoints[0];
        }

        /// <summary>
        /// Sets both ends from screen points. Orthogonal keeps only the longer of the x and y runs,
        /// so the pipe is horizontal or vertical. Length is world units / 10, to 0.1 ft.
        /// </summary>
        public void newEndsFromPoints(Point2D start, Point2D end, Camera c)
        {
            Point3D s = c.point3DBackFromPoint2D(start, 0);
            Point3D e = c.point3DBackFromPoint2D(end, 0);
            // Orthogonal collapses the shorter run; a tie keeps the horizontal one.
            if (pipeDrawingType == PipeDrawingTypes.PDTOrthogonal)
            {
                if (Math.Abs(e.x - s.x) >= Math.Abs(e.y - s.y))
                    e.y = s.y;
                else
                    e.x = s.x;
            }
            startPoint = s;
            endPoint = e;

            float dx = Math.Abs(e.x - s.x), dy = Math.Abs(e.y - s.y);
            // Example: ends (0,0) and (30,40) give 50 units (5.0 ft) for Direct and 70 units (7.0
            // ft) for InDirect. Orthogonal first moves the end to (0,40), giving 40 units (4.0
            // ft). dx and dy are taken after that move.
            float run = (pipeDrawingType == PipeDrawingTypes.PDTInDirect) ? dx + dy : (float)Math.Sqrt(dx * dx + dy * dy);
            length = (float)Math.Round(run / 10f, 1);
        }

        // Screen vertices of the drawn path: indirect pipes go horizontally from the start, then
        // vertically to the end.
        private Point[] screenPath(Camera c)
        {
            Point s = c.point2DFromPoint3D(startPoint).asPoint;
            Point e = c.point2DFromPoint3D(endPoint).asPoint;
            if (pipeDrawingType == PipeDrawingTypes.PDTInDirect)
                return new Point[] { s, new Point(e.X, s.Y), e };
            return new Point[] { s, e };
        }

        private static double distanceToSegment(Point p, Point a, Point b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            double t = 0;
            // t is the projection of p onto the segment, clamped to [0,1], so points past an end
            // measure to that end. For example, p (15,3) against (0,0)-(10,0) gives t 1 and a
            // distance of about 5.83. A zero-length segment keeps t at 0 and measures to a.
            if (dx != 0 || dy != 0)
                t = Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / (dx * dx + dy * dy)));
            double ex = a.X + t * dx - p.X, ey = a.Y + t * dy - p.Y;
            return Math.Sqrt(ex * ex + ey * ey);
        }

        #region Drawing

        public override void drawMe(Graphics g, Camera c, bool showConnectionPoints, bool printing)
        {
            Color color = (hasResizeError && !disconnectedPipe) ? doc.errorColor : pipeColor;
            g.DrawLines(new Pen(color, 3), screenPath(c));
            // Connection points are drawn when asked for, or while affectedConnectionCount is
            // below requiredConnections (2 here), and never when printing.
            if (!printing && (showConnectionPoints || requiredConnections > affectedConnectionCount))
                drawConnectionPoints(g, c);
            if (objectLabel != null && objectLabel.visible)
                objectLabel.drawMe(g, c, printing);
        }

        public override void drawIfSelected(Graphics g, Camera c)
        {
            // The label's selection is drawn before the pipe's own check, so a selected label
            // shows even when the pipe is not selected.
            if (objectLabel != null)
                objectLabel.drawIfSelected(g, c);
            if (!selected)
                return;
            g.DrawLines(new Pen(hasResizeError ? doc.errorColor : doc.highLightColor, 3), screenPath(c));
        }

        public override void drawResizeHandles(Graphics g, Camera c)
        {
        }

        public override void calcOutlineAtCamera(Camera c)
        {
            Point[] path = screenPath(c);
            int left = path[0].X, top = path[0].Y, right = left, bottom = top;
            foreach (Point p in path)
            {
                left = Math.Min(left, p.X);
                top = Math.Min(top, p.Y);
                right = Math.Max(right, p.X);
                bottom = Math.Max(bottom, p.Y);
            }
            Rectangle r = Rectangle.FromLTRB(left, top, right, bottom);
            // Inflating by 4 pixels gives a horizontal or vertical pipe a box with area and
            // matches onObject's 4-pixel tolerance. (10,20)-(110,20) becomes left 6, top 16, right
            // 114, bottom 24.
            r.Inflate(4, 4);
            outline = r;
            if (objectLabel != null)
                objectLabel.calcOutlineAtCamera(c);
        }

        #endregion

        public override Point3D labelLocus()
        {
            if (pipeDrawingType == PipeDrawingTypes.PDTInDirect)
                return new Point3D(endPoint.x, startPoint.y, startPoint.z);
            return new Point3D((startPoint.x + endPoint.x) / 2, (startPoint.y + endPoint.y) / 2,
                (startPoint.z + endPoint.z) / 2);
        }

        public override Point initialLabelOffset()
        {
            return new Point(10, -20);
        }

        public override string objectKindForLabel()
        {
            EvteDexObject kind;
            if (TracAvailableObjectLists.availableTracObjects.pipeByIdentifier.TryGetValue(pipeIdentifier, out kind))
                return kind.kind;
            // An identifier missing from pipeByIdentifier is shown as it stands.
            return pipeIdentifier;
        }

        public override string textIdentifierForErrorMsg()
        {
            // Falls back to inventoryID when the pipe has no name.
            return "Pipe " + (TPDocumentWriter.Empty(name) ? inventoryID : name) +
                " from " + connectionPoints[0].whatAmIConnectedTo() +
                " to " + connectionPoints[1].whatAmIConnectedTo();
        }

        #region Editing

        public override HitPoints onObject(Point mousePt, Camera c, out TPConnectionPoint hitConn)
        {
            // Linked ends are tested too: the right-click menu offers "Delete Connected Object".
            hitConn = connectionHit(mousePt, c);
            if (hitConn != null)
                return HitPoints.HP_ConnP;
            // The order matters: connection points take priority over the label, and the label
            // over the pipe body.
            if (objectLabel != null && objectLabel.visible && objectLabel.onObject(mousePt, c) == HitPoints.HP_Label)
                return HitPoints.HP_Label;
            Point[] path = screenPath(c);
            // The body counts as hit within 4 pixels of any segment of the screen path.
            for (int i = 1; i < path.Length; i++)
                if (distanceToSegment(mousePt, path[i - 1], path[i]) <= 4)
                    return HitPoints.HP_ObjectBody;
            return HitPoints.HP_None;
        }

        public override bool intersect(Rectangle trackRectangle, Camera c)
        {
            return outline.IntersectsWith(trackRectangle) ||
                (objectLabel != null && objectLabel.visible && objectLabel.intersect(trackRectangle, c));
        }

        public override void moveBy(Point3D offset, Camera c)
        {
            // When only the label is selected, a move shifts just the label and leaves the ends in
            // place.
            if (!selected && labelSelected && objectLabel != null)
            {
                objectLabel.moveBy(offset, c);
                return;
            }
            foreach (TPConnectionPoint cp in connectionPoints)
                cp.moveBy(offset, c);
            calcOutlineAtCamera(c);
        }

        /// <summary>
        /// The object at the other side of pointMoved moved: that end follows. A selected pipe is
        /// moved whole by its own moveBy.
        /// </summary>
        public override void LinkerMoveBy(TPConnectionPoint pointMoved, TPConnectionPoint snappedPoint, Point3D offset, Camera c)
        {
            if (selected)
                return;
            // Only the linked end moves, so the pipe stretches between its fixed end and the moved
            // one.
            pointMoved.LinkerMoveBy(offset, c);
            calcOutlineAtCamera(c);
        }

        public override void MoveHandleBy(HitPoints handleSelected, Point newLocInWindow, Point3D offset, Camera c)
        {
        }

        public override bool sexObject()
        {
            // True while at least one end has nothing linked to it.
            return connectionPoints.Exists(cp => cp.linkedTo == null);
        }

        public override bool sexConnection(TPConnectionPoint connectionOnObject)
        {
            return connectionOnObject.linkedTo == null;
        }

        public override bool propagateConnection(TPConnectionPoint connectedTo)
        {
            return true;
        }

        #endregion

        #region Sizing

        /// <summary>
        /// Pass 4: takes this pipe's pressure drop off the inlet pressure and passes the outlet
        /// pressure on.
        /// </summary>
        public override bool propagateSOPLPressure(float pressure, float minPressure, TPConnectionPoint fromPoint, TPBaseObject soplSource, TPPipeSizingErrorList errors)
        {
            float d = adjusted ? adjustedDiameter : diameter;
            float drop;
            // The drop is looked up by gas kind, pipe kind, the sized or set diameter, length and
            // workingLoad. A missing table entry ends this branch with an error.
            if (!TracAvailableObjectLists.availableTracObjects.pressureDropGiven(doc.docOptions.sourceKind,
                    pipeIdentifier, d, length, workingLoad, out drop))
            {
                errors.Add(new TPPipeSizingError(this, TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_SOPLEntryNotFound));
                return false;
            }
            // The drop is stored before the checks below, so even a failing section keeps it.
            sectionPressureDrop = drop;
            float outlet = pressure - drop;
            // Example: inlet 7.0 and drop 0.3 give outlet 6.7. A negative outlet stops the pass
            // here, while the two checks below only record errors and carry on.
            if (outlet < 0)
            {
                errors.Add(new TPPipeSizingError(this, TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_SOPLNegative));
                return false;
            }
            // The length > 0 test skips the per-foot check for a zero-length pipe, which would
            // otherwise divide by zero.
            if (length > 0 && drop / length > TPBLMPipeSizeCalculator.MAX_PRESSURE_DROP_PER_FOOT)
                errors.Add(new TPPipeSizingError(this, TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_PipeDropPerFootTooHigh));
            if (outlet < minPressure)
                errors.Add(new TPPipeSizingError(this, TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_SOPLExcessivePressureDrop));
            return base.propagateSOPLPressure(outlet, minPressure, fromPoint, soplSource, errors);
        }

        /// <summary>
        /// Pass 5: downstream of a source a pipe kind may not grow in size.
        /// </summary>
        public override bool downStreamSizeCheck(TPConnectionPoint fromPoint, TPPipeSizingErrorList errors, Dictionary<string, float> minPipeSizesByCat)
        {
            // A pipe that sizing has not set ends the check on this branch.
            if (!adjusted)
            {
                errors.Add(new TPPipeSizingError(this, TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_PipeHasNoAssignedDiameter));
                return false;
            }
            float size = adjustedDiameter;
            float upstream;
            // minPipeSizesByCat holds the last size seen for each pipe kind on the way down.
            // Upstream 1.0 followed by this pipe at 1.25 records an error, and 1.25 is still
            // stored, so pipes further on are compared with 1.25.
            if (minPipeSizesByCat.TryGetValue(pipeIdentifier, out upstream) && size > upstream)
                errors.Add(new TPPipeSizingError(this, TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_PipeNotDecreasingSizeByType));
            minPipeSizesByCat[pipeIdentifier] = size;
            return base.downStreamSizeCheck(fromPoint, errors, minPipeSizesByCat);
        }

        #endregion

        #region Property handling

        public override TTPropertyBase generatePropertyRepresentation(bool save)
        {
            // With only the label selected, the label's properties are shown. Saving them lets
            // updateFromPropertyRepresentation route the edit to the label.
            if (objectLabel != null && !selected && labelSelected)
            {
                TTPropertyBase label = objectLabel.generatePropertyRepresentation(save);
                if (save)
                    propertyRepresentation = label;
                return label;
            }
            TTPipeProperties props = new TTPipeProperties(name, partNo, objectLabel != null && objectLabel.visible,
                objectKindForLabel(), length, diameterForLabel, inventoryID);
            props.represents = this;
            if (save)
                propertyRepresentation = props;
            return props;
        }

        public override bool updateFromPropertyRepresentation()
        {
            if (propertyRepresentation is TTLabelProperties)
                return objectLabel.updateFromPropertyRepresentation();
            bool result = base.updateFromPropertyRepresentation();
            // Length is the only pipe value read back from the grid; kind, size and inventory ID
            // are read-only there.
            length = ((TTPipeProperties)propertyRepresentation).length;
            return result;
        }

        #endregion

        #region XML

        public override void copyIntoXmlElement(XmlDocument doc, XmlElement baseElement)
        {
            base.copyIntoXmlElement(doc, baseElement);
            TPDocumentWriter.AddAttributeToElement(doc, baseElement, "pipeIdentifier", pipeIdentifier);
            TPDocumentWriter.AddAttributeToElement(doc, baseElement, "inventoryID", inventoryID);
            TPDocumentWriter.AddAttributeToElement(doc, baseElement, "length", length.ToString(CultureInfo.InvariantCulture));
            TPDocumentWriter.AddAttributeToElement(doc, baseElement, "diameter", diameter.ToString(CultureInfo.InvariantCulture));
            TPDocumentWriter.AddAttributeToElement(doc, baseElement, "flowAdjustable", flowAdjustable ? "y" : "n");
            TPDocumentWriter.AddAttributeToElement(doc, baseElement, "adjusted", adjusted ? "y" : "n");
            TPDocumentWriter.AddAttributeToElement(doc, baseElement, "adjustedDiameter", adjustedDiameter.ToString(CultureInfo.InvariantCulture));
            TPDocumentWriter.AddAttributeToElement(doc, baseElement, "sizingTableUsed", sizingTableUsed);
            // The enum name is written, and Enum.Parse in copyInXMLData needs that exact name
            // back.
            TPDocumentWriter.AddAttributeToElement(doc, baseElement, "drawingType", pipeDrawingType.ToString());
        }

        public override bool copyInXMLData(XmlElement elem)
        {
            // The constructor's two points are replaced by the saved ones.
            connectionPoints.Clear();
            if (!base.copyInXMLData(elem))
                return false;
            pipeIdentifier = elem.GetAttribute("pipeIdentifier");
            // inventoryID and sizingTableUsed may be absent and then keep their current values.
            // length, diameter and adjustedDiameter are required, and float.Parse throws without
            // them.
            if (elem.HasAttribute("inventoryID"))
                inventoryID = elem.GetAttribute("inventoryID");
            length = float.Parse(elem.GetAttribute("length"), CultureInfo.InvariantCulture);
            diameter = float.Parse(elem.GetAttribute("diameter"), CultureInfo.InvariantCulture);
            flowAdjustable = elem.GetAttribute("flowAdjustable") == "y";
            adjusted = elem.GetAttribute("adjusted") == "y";
            adjustedDiameter = float.Parse(elem.GetAttribute("adjustedDiameter"), CultureInfo.InvariantCulture);
            if (elem.HasAttribute("sizingTableUsed"))
                sizingTableUsed = elem.GetAttribute("sizingTableUsed");
            // An unknown or missing drawingType makes Enum.Parse throw.
            pipeDrawingType = (PipeDrawingTypes)Enum.Parse(typeof(PipeDrawingTypes), elem.GetAttribute("drawingType"));
            return true;
        }

        #endregion

        public override bool createConnectionPoints()
        {
            // Both points exist from the constructor.
            return true;
        }
    }

    /// <summary>
    /// Property-grid entry for a pipe. Only the length can be edited.
    /// </summary>
    [DefaultPropertyAttribute("length")]
    public class TTPipeProperties : TTObjectProperties
    {
        [Category("Pipe")]
        [DisplayName("Kind")]
        [Description("Kind of pipe.")]
        [ReadOnly(true)]
        public string pipeKind { get; set; }

        [Category("Pipe")]
        [DisplayName("Length (ft)")]
        [Description("Length of the pipe run in feet.")]
        public float length { get; set; }

        [Category("Pipe")]
        [DisplayName("Size")]
        [Description("Pipe size; Calculated until the pipes are sized.")]
        [ReadOnly(true)]
        public string size { get; set; }

        [Category("Pipe")]
        [DisplayName("Inventory ID")]
        [Description("Identifier of the pipe in the bill of materials.")]
        [ReadOnly(true)]
        public string inventoryID { get; set; }

        /// <summary>
        /// The base takes the name, label visibility and part number, in that order, which differs
        /// from this constructor's parameter order.
        /// </summary>
        public TTPipeProperties(string pipeName, string thePartNo, bool labelIsVisible, string pipeKind,
                                float length, string size, string inventoryID)
            : base(pipeName, labelIsVisible, thePartNo)
        {
            this.pipeKind = pipeKind;
            this.length = length;
            this.size = size;
            this.inventoryID = inventoryID;
        }
    }
}
