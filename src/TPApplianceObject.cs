/*
 * Models a placed appliance whose class, set from the catalogue through applianceKind, steers the
 * rest: how many connection points it gets and where, its label type and display scale, its
 * property sheet, and whether the sizing passes stop at it. Geometry is one placePoint; the image
 * size times 10 times scale gives its width in drawing units, and the camera turns that into the
 * cached screen outline used for hit tests and highlighting. Loading reads base data, then the
 * kind, then saved values that override the kind's defaults, and finally the catalogue image and
 * its size.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Xml;
using NP3D;

namespace PrisaBex
{
    /// <summary>
    /// A catalogue appliance drawn as its image centred on placePoint: a consumer, the gas
    /// supplier (meter) or a regulator.
    /// </summary>
    public class TPApplianceObject : TPBaseObject
    {
        public enum ApplianceClass { AC_ConsumerOnly, AC_SupplierOnly, AC_Regulator, AC_UserSetRegulator }

        string _applianceKind;
        /// <summary>
        /// Setting the kind takes identifier, class, default consumption and connection count
        /// from the catalogue prototype.
        /// </summary>
        public string applianceKind
        {
            get { return _applianceKind; }
            set
            {
                _applianceKind = value;
                // Assigning the kind overwrites identifier, appClass, consumption and
                // requiredConnections, and for a user-set regulator the two pressure values, so
                // any of these set earlier are lost; values meant to survive must be assigned
                // after the kind.
                TracApplianceObject proto = TracAvailableObjectLists.availableTracObjects.prototypeAppliance(value);
                identifier = proto.identifier;
                appClass = proto.inferredAppClass;
                consumption = proto.defaultConsumption;
                // Regulators need an inlet and an outlet, other classes one connection; drawMe
                // keeps showing connection points while affectedConnectionCount is below this
                // number.
                requiredConnections = isRegulator ? 2u : 1u;
                // Only a user-set regulator takes the document's default outlet pressure and drop;
                // an AC_Regulator keeps whatever regulator values it already had.
                if (appClass == ApplianceClass.AC_UserSetRegulator)
                {
                    regulatorOutletPressure = doc.docOptions.defaultRegulatorOutput;
                    regulatorPressureDrop = doc.docOptions.defaultRegulatorPressureDrop;
                }
            }
        }

        public string identifier { get; set; }
        public ApplianceClass appClass { get; set; }
        /// <summary>
        /// MBTU/h; a supplier stores its capacity negative.
        /// </summary>
        public float consumption { get; set; }
        public Point3D placePoint { get; set; }
        public Image representation { get; set; }
        public int repWidth { get; set; }
        public int repHeight { get; set; }
        /// <summary>
        /// Sizing scratch: set once pass 1 has decided which side of a regulator is its inlet.
        /// </summary>
        public bool regulatorTested { get; set; }
        /// <summary>
        /// Becomes true when a regulator's part number changes through its property sheet, and is
        /// saved with the drawing; only a load without the attribute sets it back to false.
        /// </summary>
        public bool regulatorPartManuallySet { get; set; }
        public float regulatorOutletPressure { get; set; }
        public float regulatorPressureDrop { get; set; }
        public float regulatorPipeDiameter { get; set; }

        private bool isRegulator
        {
            get { return appClass == ApplianceClass.AC_Regulator || appClass == ApplianceClass.AC_UserSetRegulator; }
        }

        /// <summary>
        /// The kind is not set here, so until applianceKind is assigned the class is the enum's
        /// first value, AC_ConsumerOnly, and there is no image or catalogue data.
        /// </summary>
        public TPApplianceObject(PrisaBexDocument ownerDoc) : base(ownerDoc)
        {
            objectType = EvteDexTypes.TPT_Appliance;
            placePoint = new Point3D(0, 0, 0);
        }

        /// <summary>
        /// moveBy changes placePoint's x, y and z in place, so the copy is given placePoint.Clone()
        /// instead of sharing the original's point object.
        /// </summary>
        public override object Clone()
        {
            TPApplianceObject newObj = (TPApplianceObject)base.Clone();
            newObj.placePoint = (Point3D)placePoint.Clone();
            return newObj;
        }

        public override EvteDexTypes labelType
        {
            get
            {
                if (appClass == ApplianceClass.AC_SupplierOnly)
                    return EvteDexTypes.TPT_GasSource;
                if (isRegulator)
                    return EvteDexTypes.TPT_Regulator;
                return EvteDexTypes.TPT_Appliance;
            }
        }

        public override string dwgObjectTypename()
        {
            return "appliance";
        }

        /// <summary>
        /// objectScaleX100 is a percentage, so a stored 150 gives scale 1.5; a label type with no
        /// entry in unitsByType falls back to DEFAULT_SCALE_VALUE.
        /// </summary>
        public void setInitialScale()
        {
            TPDisplayInfoUnit unit;
            if (doc.displayDefaults.unitsByType.TryGetValue(labelType, out unit))
                scale = unit.objectScaleX100 / 100f;
            else
                scale = DEFAULT_SCALE_VALUE;
        }

        /// <summary>
        /// Returns false and leaves the current points alone while objectIsComplete is false;
        /// otherwise rebuilds them from the current placePoint and scale.
        /// </summary>
        public override bool createConnectionPoints()
        {
            if (objectIsComplete == false)
                return false;
            resetConnectionPoints();
            // Half the image width in drawing units, by the same repWidth × 10 × scale factor
            // imageRectangle uses: repWidth 40 at scale 1 puts the points 200 left and right of
            // placePoint, at its y and z.
            float halfWidth = repWidth * 10 * scale / 2;
            Point3D left = new Point3D(placePoint.x - halfWidth, placePoint.y, placePoint.z);
            Point3D right = new Point3D(placePoint.x + halfWidth, placePoint.y, placePoint.z);
            switch (appClass)
            {
                case ApplianceClass.AC_ConsumerOnly:
                    addConnectionPoint(new TPConnectionPoint(this, left,
                        TPConnectionPoint.ConnectionTypes.CT_Consumer, TPConnectionPoint.ConnectionSides.CS_Left));
                    break;
                case ApplianceClass.AC_SupplierOnly:
                    addConnectionPoint(new TPConnectionPoint(this, right,
                        TPConnectionPoint.ConnectionTypes.CT_Supplier, TPConnectionPoint.ConnectionSides.CS_Right));
                    break;
                default:
                    // Pass 1 of the sizing decides which side is the inlet.
                    addConnectionPoint(new TPConnectionPoint(this, left,
                        TPConnectionPoint.ConnectionTypes.CT_IO, TPConnectionPoint.ConnectionSides.CS_Left));
                    addConnectionPoint(new TPConnectionPoint(this, right,
                        TPConnectionPoint.ConnectionTypes.CT_IO, TPConnectionPoint.ConnectionSides.CS_Right));
                    break;
            }
            return true;
        }

        #region Drawing

        /// <summary>
        /// Centres the image on the projected placePoint, with each image pixel spanning
        /// displayScaling × 10 × scale screen pixels: repWidth 40 at displayScaling 0.25 and scale
        /// 1 gives w = 100 and a left edge 50 pixels left of centre; the int casts truncate.
        /// </summary>
        private Rectangle imageRectangle(Camera c)
        {
            Point centre = c.point2DFromPoint3D(placePoint).asPoint;
            float pixelsPerImagePixel = c.displayScaling(placePoint) * 10 * scale;
            int w = (int)(repWidth * pixelsPerImagePixel);
            int h = (int)(repHeight * pixelsPerImagePixel);
            return new Rectangle(centre.X - w / 2, centre.Y - h / 2, w, h);
        }

        /// <summary>
        /// The image is skipped until copyInXMLData has set representation. Connection points are
        /// not drawn when printing; on screen they show when asked for or while
        /// affectedConnectionCount is below requiredConnections.
        /// </summary>
        public override void drawMe(Graphics g, Camera c, bool showConnectionPoints, bool printing)
        {
            if (representation != null)
                g.DrawImage(representation, imageRectangle(c));
            if (!printing && (showConnectionPoints || requiredConnections > affectedConnectionCount))
                drawConnectionPoints(g, c);
            if (objectLabel != null && objectLabel.visible)
                objectLabel.drawMe(g, c, printing);
        }

        /// <summary>
        /// The label gets its own highlight first because it can be selected without the object;
        /// the frame uses the cached outline, so calcOutlineAtCamera must have run, and is drawn in
        /// errorColor when hasResizeError is set.
        /// </summary>
        public override void drawIfSelected(Graphics g, Camera c)
        {
            if (objectLabel != null)
                objectLabel.drawIfSelected(g, c);
            if (!selected)
                return;
            g.DrawRectangle(new Pen(hasResizeError ? doc.errorColor : doc.highLightColor, 2), outline);
        }

        public override void drawResizeHandles(Graphics g, Camera c)
        {
        }

        /// <summary>
        /// The cached outline feeds onObject, intersect and drawIfSelected; it goes stale when the
        /// camera or placePoint changes, which is why moveBy recalculates it.
        /// </summary>
        public override void calcOutlineAtCamera(Camera c)
        {
            outline = imageRectangle(c);
            if (objectLabel != null)
                objectLabel.calcOutlineAtCamera(c);
        }

        #endregion

        public override Point3D labelLocus()
        {
            return (Point3D)placePoint.Clone();
        }

        /// <summary>
        /// Screen pixels: just right of the image, level with its top.
        /// </summary>
        public override Point initialLabelOffset()
        {
            // Uses image pixels times scale, without the × 10 factor or camera scaling: repWidth
            // 40, repHeight 30 at scale 1 gives (25, -15).
            return new Point((int)(repWidth * scale / 2 + 5), (int)(-repHeight * scale / 2));
        }

        public override string objectKindForLabel()
        {
            TracApplianceObject proto = TracAvailableObjectLists.availableTracObjects.prototypeApplianceByIdentifier(identifier);
            return (proto != null) ? proto.kind : "?";
        }

        public override string textIdentifierForErrorMsg()
        {
            return TPDocumentWriter.Empty(name) ? objectKindForLabel() : name;
        }

        #region Editing

        /// <summary>
        /// Tests in priority order: a connection point, then the visible label, then the body
        /// outline; a hidden label never takes the hit.
        /// </summary>
        public override HitPoints onObject(Point mousePt, Camera c, out TPConnectionPoint hitConn)
        {
            // Linked points are tested too: the right-click menu offers "Delete Connected Object".
            hitConn = connectionHit(mousePt, c);
            if (hitConn != null)
                return HitPoints.HP_ConnP;
            if (objectLabel != null && objectLabel.visible && objectLabel.onObject(mousePt, c) == HitPoints.HP_Label)
                return HitPoints.HP_Label;
            return outline.Contains(mousePt) ? HitPoints.HP_ObjectBody : HitPoints.HP_None;
        }

        public override bool intersect(Rectangle trackRectangle, Camera c)
        {
            return outline.IntersectsWith(trackRectangle) ||
                (objectLabel != null && objectLabel.visible && objectLabel.intersect(trackRectangle, c));
        }

        public override void moveBy(Point3D offset, Camera c)
        {
            // With only the label selected, the drag moves the label alone and leaves the
            // appliance and its connection points where they are.
            if (!selected && labelSelected && objectLabel != null)
            {
                objectLabel.moveBy(offset, c);
                return;
            }
            placePoint.x += offset.x;
            placePoint.y += offset.y;
            placePoint.z += offset.z;
            // Linked pipe ends follow through the points.
            foreach (TPConnectionPoint cp in connectionPoints)
                cp.moveBy(offset, c);
            calcOutlineAtCamera(c);
        }

        /// <summary>
        /// This and MoveHandleBy do nothing, so neither a linked point's drag nor a handle drag
        /// moves or resizes an appliance through these calls.
        /// </summary>
        public override void LinkerMoveBy(TPConnectionPoint pointMoved, TPConnectionPoint snappedPoint, Point3D offset, Camera c)
        {
        }

        public override void MoveHandleBy(HitPoints handleSelected, Point newLocInWindow, Point3D offset, Camera c)
        {
        }

        /// <summary>
        /// True when any connection point is unlinked; with no points, before
        /// createConnectionPoints has run, Exists gives false.
        /// </summary>
        public override bool sexObject()
        {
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
        /// Pass 4: a regulator reached from upstream takes the upstream source but does not pass
        /// the pressure on; its outlet is pushed separately as a source.
        /// </summary>
        public override bool propagateSOPLPressure(float pressure, float minPressure, TPConnectionPoint fromPoint, TPBaseObject soplSource, TPPipeSizingErrorList errors)
        {
            if (!isRegulator)
                return base.propagateSOPLPressure(pressure, minPressure, fromPoint, soplSource, errors);
            // Only the minimum pressure and the source are kept; the pressure and fromPoint
            // arguments go unused here, and the call still returns true.
            workingMinPressure = minPressure;
            pressureSource = soplSource;
            return true;
        }

        /// <summary>
        /// Pass 5: the check stops at a regulator; its outlet starts a fresh check as a source.
        /// </summary>
        public override bool downStreamSizeCheck(TPConnectionPoint fromPoint, TPPipeSizingErrorList errors, Dictionary<string, float> minPipeSizesByCat)
        {
            // A regulator returns true without checking further, so pipes past it are not checked
            // from this side.
            if (isRegulator)
                return true;
            return base.downStreamSizeCheck(fromPoint, errors, minPipeSizesByCat);
        }

        #endregion

        #region Property handling

        public override TTPropertyBase generatePropertyRepresentation(bool save)
        {
            // When only the label is selected, the label's sheet stands in, and saving it lets
            // updateFromPropertyRepresentation hand the edits to the label.
            if (objectLabel != null && !selected && labelSelected)
            {
                TTPropertyBase label = objectLabel.generatePropertyRepresentation(save);
                if (save)
                    propertyRepresentation = label;
                return label;
            }
            bool labelVisible = objectLabel != null && objectLabel.visible;
            TTObjectProperties props;
            switch (appClass)
            {
                case ApplianceClass.AC_SupplierOnly:
                    props = new TTSupplierProperties(name, partNo, labelVisible, objectKindForLabel(), consumption);
                    break;
                case ApplianceClass.AC_Regulator:
                    props = new TTRegulatorProperties(name, partNo, labelVisible, objectKindForLabel(),
                        regulatorOutletPressure, regulatorPressureDrop, regulatorPipeDiameter);
                    break;
                case ApplianceClass.AC_UserSetRegulator:
                    props = new TTUserSetRegulatorProperties(name, partNo, labelVisible, objectKindForLabel(),
                        regulatorOutletPressure, regulatorPressureDrop);
                    break;
                default:
                    props = new TTConsumerProperties(name, partNo, labelVisible, objectKindForLabel(), consumption);
                    break;
            }
            props.represents = this;
            if (save)
                propertyRepresentation = props;
            return props;
        }

        public override bool updateFromPropertyRepresentation()
        {
            // A label sheet goes entirely to the label, skipping the appliance fields.
            if (propertyRepresentation is TTLabelProperties)
                return objectLabel.updateFromPropertyRepresentation();
            // Captured before the base update runs, so a part-number change across it can be
            // spotted below.
            string oldPartNo = partNo;
            bool result = base.updateFromPropertyRepresentation();
            // A regulator part number typed in by hand is kept by the sizing.
            if (isRegulator && partNo != oldPartNo)
                regulatorPartManuallySet = true;
            // Sheet values come back by type: a supplier's capacity is stored negated, so capacity
            // 250 becomes consumption -250, and a user-set regulator copies its outlet pressure
            // and drop.
            if (propertyRepresentation is TTConsumerProperties)
                consumption = ((TTConsumerProperties)propertyRepresentation).consumption;
            else if (propertyRepresentation is TTSupplierProperties)
                consumption = -((TTSupplierProperties)propertyRepresentation).capacity;
            else if (propertyRepresentation is TTUserSetRegulatorProperties)
            {
                TTUserSetRegulatorProperties regulator = (TTUserSetRegulatorProperties)propertyRepresentation;
                regulatorOutletPressure = regulator.outputPressure;
                regulatorPressureDrop = regulator.outputPressureDrop;
            }
            return result;
        }

        #endregion

        #region XML

        public override void copyIntoXmlElement(XmlDocument doc, XmlElement baseElement)
        {
            // Base attributes first, then the placePt child and the kind; numbers use the
            // invariant culture so a file reads the same in any locale.
            base.copyIntoXmlElement(doc, baseElement);
            placePoint.createXmlElement(doc, baseElement, "placePt");
            TPDocumentWriter.AddAttributeToElement(doc, baseElement, "kind", applianceKind);
            TPDocumentWriter.AddAttributeToElement(doc, baseElement, "consumption", consumption.ToString(CultureInfo.InvariantCulture));
            // Regulator values are written only when non-zero; on load a missing attribute leaves
            // what the kind set, so a user-set regulator saved with 0 comes back with the document
            // default.
            if (regulatorOutletPressure != 0)
                TPDocumentWriter.AddAttributeToElement(doc, baseElement, "regulatorOutletPressure", regulatorOutletPressure.ToString(CultureInfo.InvariantCulture));
            if (regulatorPressureDrop != 0)
                TPDocumentWriter.AddAttributeToElement(doc, baseElement, "regulatorPressureDrop", regulatorPressureDrop.ToString(CultureInfo.InvariantCulture));
            if (regulatorPipeDiameter != 0)
                TPDocumentWriter.AddAttributeToElement(doc, baseElement, "regulatorPipeDiameter", regulatorPipeDiameter.ToString(CultureInfo.InvariantCulture));
            // Written only when true, as "y", the only value the load reads as true.
            if (regulatorPartManuallySet)
                TPDocumentWriter.AddAttributeToElement(doc, baseElement, "regulatorPartManuallySet", "y");
        }

        public override bool copyInXMLData(XmlElement elem)
        {
            if (!base.copyInXMLData(elem))
                return false;
            placePoint = new Point3D(0, 0, 0);
            placePoint.copyInXMLData((XmlElement)elem.SelectSingleNode("placePt"));
            // The kind resets the catalogue defaults, so it goes before the saved values.
            applianceKind = elem.GetAttribute("kind");
            // Parsed with the invariant culture to match the save; GetAttribute gives an empty
            // string for a missing attribute, and float.Parse throws on it.
            consumption = float.Parse(elem.GetAttribute("consumption"), CultureInfo.InvariantCulture);
            XmlAttribute attr = elem.Attributes["regulatorOutletPressure"];
            if (attr != null)
                regulatorOutletPressure = float.Parse(attr.Value, CultureInfo.InvariantCulture);
            attr = elem.Attributes["regulatorPressureDrop"];
            if (attr != null)
                regulatorPressureDrop = float.Parse(attr.Value, CultureInfo.InvariantCulture);
            attr = elem.Attributes["regulatorPipeDiameter"];
            if (attr != null)
                regulatorPipeDiameter = float.Parse(attr.Value, CultureInfo.InvariantCulture);
            regulatorPartManuallySet = elem.GetAttribute("regulatorPartManuallySet") == "y";

            // The image and its size come from the catalogue entry for the kind, not from the
            // file; the casts drop any fraction of the catalogue sizes.
            TracApplianceObject proto = TracAvailableObjectLists.availableTracObjects.prototypeAppliance(applianceKind);
            representation = proto.image;
            repWidth = (int)proto.imageWidth;
            repHeight = (int)proto.imageHeight;
            return true;
        }

        #endregion
    }
}
