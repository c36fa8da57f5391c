/*
 * Builds drawings straight into a main window's document, with no mouse or dialogs. Each helper
 * sets an object's fields, gives it a visible label, marks it complete, creates its connection
 * points, then hands it to the shared action manager. That manager executes the new-object action,
 * which adds the object to the document and links it to the given connections. The action manager
 * is static on MainForm, so every builder records into the same history.
 */
using System.Drawing;
using NP3D;

namespace PrisaBex.Tests
{
    /// <summary>
    /// Builds drawings in a main window the way the drawing tools do: each object is made,
    /// completed and recorded with NewTPObjectAction, linked to the connections given.
    /// </summary>
    class DrawingBuilder
    {
        public MainForm form = new MainForm();
        public TPDrawingSurface surface;
        public PrisaBexDocument doc;

        public DrawingBuilder()
        {
            surface = form.ourHappyControl;
            doc = surface.doc;
            // The same approved state that answering Yes to the disclaimer leaves behind, set
            // directly so that runSizing in these tests has no question to ask.
            doc.sizingOptions.soplOptions = PrisaBexDocument.SOPLDisclaimerResult.SOPL_Approved;
        }

        /// <summary>
        /// 2 psi natural gas service, regulated down to 7 in. W.C.
        /// </summary>
        public DrawingBuilder TwoPsi()
        {
            // Lo and Hi are both set to 2 psi, given in inches through the list's conversion
            // constant.
            doc.docOptions.supplyPressureLo = doc.docOptions.supplyPressureHi = 2 * TracAvailableObjectLists.POUNDS_INCHES;
            doc.docOptions.maxPressureDrop = TracAvailableObjectLists.POUNDS_INCHES;
            return this;
        }

        void record(TPBaseObject obj, TPConnectionPoint[] connections)
        {
            // The serial comes from the document's handoutSerial before the action runs. The save
            // test relies on handoutSerial staying above every serial in use.
            obj.serial = doc.handoutSerial;
            // The insert index is the current count, so each object goes on the end and the
            // document keeps build order.
            MainForm.actionManager.RecordAction(new NewTPObjectAction(obj, surface, doc.tracObjects, doc.tracObjects.Count, connections));
        }

        void label(TPBaseObject obj)
        {
            obj.objectLabel = new TPLabel(obj);
            Point offset = obj.initialLabelOffset();
            // The offset is multiplied by 10 to turn it into world units, matching the window
            // tests, where a click at pixel 100,100 places an object at 1000,1000.
            obj.objectLabel.offsetFromOwner = new Point3D(offset.X * 10, offset.Y * 10, 0);
            obj.objectLabel.visible = true;
        }

        public TPApplianceObject Appliance(string kind, float x, float y)
        {
            // The image and its size come from the named prototype, and setInitialScale works from
            // them.
            TracApplianceObject proto = TracAvailableObjectLists.availableTracObjects.prototypeAppliance(kind);
            TPApplianceObject appliance = new TPApplianceObject(doc);
            appliance.applianceKind = kind;
            appliance.placePoint = new Point3D(x, y, 0);
            appliance.representation = proto.image;
            appliance.repWidth = (int)proto.imageWidth;
            appliance.repHeight = (int)proto.imageHeight;
            appliance.setInitialScale();
            label(appliance);
            // The outline is computed at the window's camera before completion, so hit tests and
            // drawing have a shape to use.
            appliance.calcOutlineAtCamera(surface.worldCamera);
            // Completion comes before createConnectionPoints, and both come before record, so the
            // action links a finished object.
            appliance.objectIsComplete = true;
            appliance.createConnectionPoints();
            record(appliance, null);
            return appliance;
        }

        public TPPipeFittingObject Fitting(string identifier, float x, float y, int outlets = 4)
        {
            TPPipeFittingObject fitting = new TPPipeFittingObject(doc);
            fitting.identifier = identifier;
            fitting.numOutlets = outlets;
            fitting.leftCenterLine = new Point3D(x, y, 0);
            // Parts come before the label and outline, because the outline depends on the
            // fitting's shape.
            fitting.calculateParts();
            label(fitting);
            fitting.calcOutlineAtCamera(surface.worldCamera);
            fitting.objectIsComplete = true;
            fitting.createConnectionPoints();
            record(fitting, null);
            return fitting;
        }

        /// <summary>
        /// A pipe from one free connection to another; size 0 is calculated. With no end
        /// connection the pipe runs 3000 world units to the right and ends free.
        /// </summary>
        public TPPipeObject Pipe(TPConnectionPoint from, TPConnectionPoint to, float length, float size = 0)
        {
            TPPipeObject pipe = new TPPipeObject(doc);
            pipe.pipeIdentifier = "iron";
            pipe.startPoint = from.connection;
            // A null end leaves the pipe's far end free, which the pipe itself cannot supply.
            pipe.endPoint = (to != null) ? to.connection : new Point3D(from.connection.x + 3000, from.connection.y, 0);
            pipe.length = length;
            // Size 0 gives a 0.75 placeholder diameter and a pipe that sizing may change. Any
            // other size is fixed.
            pipe.diameter = (size == 0) ? 0.75f : size;
            pipe.flowAdjustable = (size == 0);
            // Takes the lowest free number, so the first three pipes become P1, P2 and P3, as the
            // CSV tests expect.
            pipe.inventoryID = doc.pipeNamer.labelForNumber(doc.pipeNamer.lowestNumberAvailable);
            label(pipe);
            // The array always has two entries. The second is null for a free end.
            record(pipe, new TPConnectionPoint[] { from, to });
            return pipe;
        }

        /// <summary>
        /// Generic, so the caller gets its own report type back without a cast.
        /// </summary>
        public T Report<T>(T report) where T : TPBaseObject
        {
            report.calcOutlineAtCamera(surface.worldCamera);
            record(report, null);
            return report;
        }

        /// <summary>
        /// Meter, 20 ft to a tee, then 30 ft to a 100 MBTU furnace and 10 ft to a 40 MBTU water
        /// heater.
        /// </summary>
        public void TeeToTwoAppliances(out TPPipeObject main, out TPPipeObject toFurnace, out TPPipeObject toHeater)
        {
            // The meter is at the origin, the tee 3000 to the right, the furnace 3000 past the
            // tee, and the heater 3000 above the tee. The loads come from the prototypes.
            TPApplianceObject meter = Appliance("Gas Meter", 0, 0);
            TPPipeFittingObject tee = Fitting("tee", 3000, 0);
            TPApplianceObject furnace = Appliance("Gas Furnace", 6000, 0);
            TPApplianceObject heater = Appliance("Gas Hot Water Heater", 3000, 3000);
            // Tee connection 0 is the one fed by the meter; connections 1 and 2 lead on to the
            // appliances.
            main = Pipe(meter.connectionPoints[0], tee.connectionPoints[0], 20);
            toFurnace = Pipe(tee.connectionPoints[1], furnace.connectionPoints[0], 30);
            toHeater = Pipe(tee.connectionPoints[2], heater.connectionPoints[0], 10);
        }
    }
}
