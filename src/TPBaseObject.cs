using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Drawing;
using System.Globalization;
using NP3D;

namespace PrisaBex
{
    /// <summary>
    /// Abstract base for every drawing object. Derived types must set objectType in their
    /// constructor and implement the abstract drawing, hit-test, connection and sizing members. The
    /// sizing fields are scratch values that the pipe-sizing passes overwrite on each run.
    /// </summary>
    public abstract class TPBaseObject : ICloneable
    {
        #region Enum Types
        /// <summary>
        /// Save leaves out any scale equal to this value, and load puts it back when the attribute
        /// is missing. It must therefore hold the same value when a file is written and when it is
        /// read.
        /// </summary>
        public static float DEFAULT_SCALE_VALUE = 1.0f;
        /// <summary>
        /// pipeRunObject treats TPT_BOM, TPT_SOPLRpt, TPT_EngTitleBlock and TPT_DrawingLabel as
        /// outside the pipe run. Any member added here counts as a pipe-run object unless it is
        /// added to that switch.
        /// </summary>
        public enum EvteDexTypes
        {
            TPT_Pipe,
            TPT_Appliance,
            TPT_PipeFitting,
            TPT_BOM,
            TPT_SOPLRpt,
            TPT_EngTitleBlock,
            TPT_DrawingLabel,
            TPT_GasSource,
            TPT_Regulator
        }

        
        /// <summary>
        /// Each value other than TO_Normal is a separate bit, so values can be OR'd together. For
        /// example, TO_FlipVert | TO_Rot90 is 5.
        /// </summary>
        public enum TracOrientations
        {
            TO_Normal = 0,

            TO_FlipVert = 1,
            TO_FlipHorz = 2,
            TO_Rot90 = 4,
            TO_Rot180 = 8
        }
        #endregion

        #region Members
        /// <summary>
        /// per object information
        /// </summary>
        private string _name;
        private UInt64 _serial;
        private bool _touched;
        NPVersion _objVersion;
        /// <summary>
        /// Set true in reader to indicate this object has resize error
        /// upon loading.  Currently applicable only to pipe objects.
        /// When this is set at readtime, then after all loading has 
        /// finished, we throw the resizeErrors dialog.
        /// </summary>
        public bool hasResizeError;

        /// <summary>
        /// The document I belong to
        /// </summary>
        private PrisaBexDocument owningDoc;
        /// <summary>
        /// our drawing type
        /// </summary>
        private EvteDexTypes _objectType;
        /// <summary>
        /// Notes about region affected by this object (for undo support)
        /// </summary>
        /// 
        Rectangle _rect;
        /// <summary>
        /// Notes scaling applied to this object
        /// </summary>
        private float _scale;
        /// <summary>
        /// Connection points on our object
        /// </summary>
        private List<TPConnectionPoint> _connectionPoints;
        /// <summary>
        /// Required connections
        /// </summary>
        private uint _requiredConnections;
        /// <summary>
        /// Are we selected?
        /// </summary>
        private bool _selected;
        /// <summary>
        /// Display resize handle equivs
        /// </summary>
        private bool _showResizeHandles;
        /// <summary>
        /// set true to stop new connection points from
        /// being accepted in the drawing code stage
        /// </summary>
        private bool _objectIsComplete;
        /// <summary>
        /// For drawing labels
        /// </summary>
        private TPLabel _objectLabel;
        /// <summary>
        /// Cleared by updateFromPropertyRepresentation when the label is hidden, so a hidden label
        /// is never left selected.
        /// </summary>
        private bool _labelSelected;
        /// <summary>
        /// Part number for purchasing
        /// </summary>
        private string _partNo;

        /// <summary>
        /// used by derived classes to hold a full
        /// property object for display and save operations;
        /// may not be maintained for base objects.
        /// </summary>
        private TTPropertyBase _propRep;


        #region Properties for pipe sizing - should move to separate struct at some point
        
        /// <summary>
        /// Used for sizing pipe values
        /// 
        /// This should really be broken into a separate struct that is allocated and
        /// set up when the sizing algorithm is executed.  The full load may not
        /// occur at the inlet.
        /// </summary>
        private float _workingLoad;


        /// <summary>
        /// Used for sizing pipe values
        /// 
        /// Holds on drawing entry - running max of single load down the
        /// pipeline.
        /// </summary>
        private float _workingMaxSingleLoad;

        /// <summary>
        /// Used for sizing pipe values
        /// 
        /// Length holds total length between
        /// the supply end (SOPL) and "consumer" objects
        /// </summary>
        private float _workingLength;


        /// <summary>
        /// Scratch value for last upline supplier: will
        /// be null for any but <see cref="TPGasSource"/> or <see cref="TPRegulator"/> objects
        /// </summary>
        private TPBaseObject _pressureSource;

        /// <summary>
        /// Hold accumulated pressure drop of the preceding segment arm: the total
        /// "desired" down stream drop in inches of water column
        /// </summary>
        private float _sectionPressureDrop;

        /// <summary>
        /// The serial # of the source as read from the doc file: we use this
        /// to build a runtime object reference
        /// </summary>
        private UInt64 _pressureSourceSerial;

        /// <summary>
        /// This is seeded for GasSource objects;  for others, they may pick up downstream "demands"
        /// from <see cref="TPRegulator"/> objects.  This enables this object's sizing algorithm to
        /// accomodate those demands.
        /// 
        /// Please note that in the case of the <see cref="TPRegulator"/>, this is not strictly a minimum
        /// pressure, more of an offset from the supply pressure that the regulator requires: because we
        /// are working with the regulator in the forward direction, to prove out the supply requirement,
        /// this works -- an unusual case.
        /// </summary>
        private float _workingMinPressure;

        /// <summary>
        /// Used during pressure drop checking:  After the entire forward pressure sweep, the pipe object
        /// will present an inlet pressure.  We then work backwards from that pressure to ensure that the
        /// final pressure in the loop is within tolerance
        /// </summary>
        private float _workingPressure;

        /// <summary>
        /// Again, during reverse loop check, this is a setup of a user target drop
        /// (could currently be 0, for a 1/2 PSI global target from regulator)
        /// </summary>
        private float _workingDrop;

        /// <summary>
        /// This is set true for non-global regulators:  this means that when the changeLog and/or
        /// other tweaks of the a section occur, that we need to recalculate the entire downstream regulator
        /// loop (the place that this flag is already set is the topmost instance of the downstream
        /// regulators - this is because the forward sweeping algorithm was designed to not have subtracted
        /// pressure out of the section until tested by the bottom most regulator.  The settings already assume
        /// this execution order)
        /// </summary>
        private bool _regulatorNeedsRecalculation;


        #endregion Props for pipe sizing

        #endregion

        #region Properties
        
        /// <summary>
        /// "Human-readable" name
        /// </summary>
        public string name
        {
            get { return _name; }
            set { _name = value; }
        } // name

        /// <summary>
        /// Serial # (essentially creation order) for cross-reference
        /// </summary>
		public UInt64 serial
		{
			get { return _serial; }
			set { _serial = value; }
		} // serial

        /// <summary>
        /// We keep a version string to help keep our file formats up to date
        /// </summary>
		public NPVersion version
		{
			get { return _objVersion; }
			set { _objVersion = value; }
		} // version

        /// <summary>
        /// The document that owns this object
        /// </summary>
		public PrisaBexDocument doc
		{
			get { return owningDoc; }
			set { owningDoc = value; }
		} // doc

        /// <summary>
        /// Overrides general object that serves as descriminator,
        /// so descendant types must set this in their constructor
        /// to differentiate objects in the EvteDexTypes enumeration.
        /// </summary>
		public EvteDexTypes objectType
		{
			get { return _objectType; }
			set { _objectType = value; }
		} // objectType

        /// <summary>
        /// Region in workspace previously affected by a change to this object.
        /// </summary>
		public Rectangle outline
		{
			get { return _rect; }
			set { _rect = value; }
		} // outline

        /// <summary>
        /// Scale of the object relative to the default
        /// </summary>
		public float scale
		{
			get { return _scale; }
			set { _scale = value; }
		} // scale

        /// <summary>
        /// List of connection points on our object
        /// </summary>
		public List<TPConnectionPoint> connectionPoints
		{
            get { return _connectionPoints; }
			set { _connectionPoints = value; }
		} // connectionPoints

        /// <summary>
        /// Every objects has a requiredConnections property.  Most objects
        /// are just generic, and don't care at all how many connections they're given
        /// by the user.  In that case, requiredConenctions must be set to zero (the
        /// default), and any number of connections will be allowed.
        /// </summary>
        public UInt32 requiredConnections
        {
            get { return _requiredConnections; }
            set { _requiredConnections = value; }
        } // requiredConnections

        /// <summary>
        /// The selected member is used to control highlighting the object,
        /// </summary>
		public bool selected
		{
			get { return _selected; }
			set { _selected = value; }
		}
        
        /// <summary>
        /// Indicates whether we display resize handles or not
        /// </summary>
		public bool showResizeHandles
		{
			get { return _showResizeHandles; }
			set { _showResizeHandles = value; }
		} // showResizeHandles

        /// <summary>
        /// Set true to stop new connection points from being accepted
        /// by the drawing code.
        /// </summary>
        public bool objectIsComplete
        {
            get { return _objectIsComplete; }
            set { _objectIsComplete = value; }
        } // objectIsComplete

        /// <summary>
        /// Can be null if no label - first step to implementing label
        /// </summary>
		public TPLabel objectLabel
		{
			get { return _objectLabel; }
			set { _objectLabel = value; }
		} // objectLabel

        /// <summary>
        /// True if the object label is also selected (generally we move
        /// the label along with the object?)
        /// </summary>
		public bool labelSelected
		{
			get { return _labelSelected; }
			set { _labelSelected = value; }
		} // labelSelected

        /// <summary>
        /// Part number to be associated with this object for purchasing and BOM output.
        /// </summary>
		public string partNo
		{
			get { return _partNo; }
			set { _partNo = value; }
		}

        #region Implementation of TTPropertyRepresenter

        /// <summary>
        /// True for objects that are part of the pipe run; reports, title
        /// blocks and drawing labels are not.
        /// </summary>
        public bool pipeRunObject
        {
            get
            {
                // Any type not listed here falls into default and is treated as part of the pipe
                // run.
                switch (objectType)
                {
                    case EvteDexTypes.TPT_BOM:
                    case EvteDexTypes.TPT_SOPLRpt:
                    case EvteDexTypes.TPT_EngTitleBlock:
                    case EvteDexTypes.TPT_DrawingLabel:
                        return false;
                    default:
                        return true;
                }
            }
        } // pipeRunObject

        /// <summary>
        /// All objects are touched by default
        /// </summary>
        public bool touched
        {
            get 
            {
                // Reports, title blocks and drawing labels always read as touched, whatever was
                // stored. The setter still stores the value for them.
                if (pipeRunObject)
                    return _touched;
                return true;
            }
            set
            {
                _touched = value;
            }
        } // touched

        /// <summary>
        /// Objects built from a derived base type must override their
        /// type member above with an appropriate descriminator.  Some derived
        /// types may need to override this method to sort the labels that
        /// could appear under different conditions.
        /// </summary>
        public virtual EvteDexTypes labelType
        {
            get { return objectType; }
        } // labelType

        /// <summary>
        /// May return null for non-full TPBase object
        /// </summary>
		public TTPropertyBase propertyRepresentation
		{
			get { return _propRep; }
			set { _propRep = value; }
		} // propertyRepresentation

        /// <summary>
        /// For sizing, the equivalent length downstream of this object
        /// </summary>
        public float workingLength
        {
            get { return _workingLength; }
            set { _workingLength = value; }
        } // workingLength

        /// <summary>
        /// For pipe calculations, the total load currently
        /// on this section.
        /// </summary>
        public float workingLoad
        {
            get { return _workingLoad; }
            set { _workingLoad = value; }
        } // workingLoad

        /// <summary>
        /// For pipe ring isolation
        /// </summary>
        public float workingMaxSingleLoad
        {
            get { return _workingMaxSingleLoad; }
            set { _workingMaxSingleLoad = value; }
        } // workingMaxSingleLoad


        /// <summary>
        /// For sizing: if the source is not null, it will be set
        /// during pressure propagation to the source of the line operation.
        /// Source will only be other than null in the:
        /// <list type="bullet">
        /// <item>TPGasSource</item>
        /// <item>TPRegulator</item>
        /// </list>
        /// There may be further requirements in the future
        /// </summary>
        public TPBaseObject pressureSource
        {
            get { return _pressureSource; }
            set { _pressureSource = value; }
        }


        /// <summary>
        /// For sizing: holds the accumulated pressure drop in inches of water
        /// column up to and including this section, since the last 
        /// reset at the tail of the last <see cref="TPRegulator"/>, or the
        /// <see cref="TPGasSource"/> if no regulator is between.
        /// </summary>
        public float sectionPressureDrop
        {
            get { return _sectionPressureDrop; }
            set { _sectionPressureDrop = value; }
        }

        /// <summary>
        /// Get/set for pressure source: will be non-zero only on read:
        /// The client of this object's property should re-link the source pointer
        /// </summary>
        public UInt64 pressureSourceSerial
        {
            get { return _pressureSourceSerial; }
            set { _pressureSourceSerial = value; }
        }

        /// <summary>
        /// This is seeded for GasSource objects;  for others, they may pick up downstream "demands"
        /// from <see cref="TPRegulator"/> objects.  This enables this object's sizing algorithm to
        /// accomodate those demands.
        /// 
        /// Please note that in the case of the <see cref="TPRegulator"/>, this is not strictly a minimum
        /// pressure, more of an offset from the supply pressure that the regulator requires: because we
        /// are working with the regulator in the forward direction, to prove out the supply requirement,
        /// this works -- an unusual case.
        /// </summary>
        public float workingMinPressure
        {
            get { return _workingMinPressure; }
            set { _workingMinPressure = value; }
        }

        /// <summary>
        /// Used during pressure drop checking:  After the entire forward pressure sweep, the pipe object
        /// will present an inlet pressure.  We then work backwards from that pressure to ensure that the
        /// final pressure in the loop is within tolerance
        /// </summary>
        public float workingPressure
        {
            get { return _workingPressure; }
            set { _workingPressure = value; }
        }

        /// <summary>
        /// Again, during reverse loop check, this is a setup of a user target drop
        /// (could currently be 0, for a 1/2 PSI global target from regulator)
        /// </summary>
        public float workingDrop
        {
            get { return _workingDrop; }
            set { _workingDrop = value; }
        } // workingDrop
       

        /// <summary>
        /// This is set true for non-global regulators:  this means that when the changeLog and/or
        /// other tweaks of the a section occur, that we need to recalculate the entire downstream regulator
        /// loop (the place that this flag is already set is the topmost instance of the downstream
        /// regulators - this is because the forward sweeping algorithm was designed to not have subtracted
        /// pressure out of the section until tested by the bottom most regulator.  The settings already assume
        /// this execution order)
        /// </summary>
        public bool regulatorNeedsRecalculation
        {
            get { return _regulatorNeedsRecalculation; }
            set { _regulatorNeedsRecalculation = value; }
        }

        #endregion Imlementation of TTPropertyRepresenter
        
        #region Pure Virtual Methods (Implemented by Derived)

        /// <summary>
        /// Call on an object that's built but not completed: this tells
        /// the object to create it's connection points, so that the
        /// drawing functionality doesn't have to know its type.
        /// </summary>
        /// <returns>True for object with connection points, false for everything else</returns>
        public abstract bool createConnectionPoints();

        /// <summary>
        /// Each object will "overlay" the appropriate picture on the graphics
        /// context of the appropriate size and orientation, and we'll return
        /// its outline rectangle, so the document can keep up with modifications,
        /// and parent drawing panel can redraw minimal workspace on changes.
        /// We also use the draw methods to reset any necessary geometry
        /// to support onObject.
        /// </summary>
        /// <param name="g">graphics context</param>
        /// <param name="c">Camera</param>
        /// <param name="showConnectionPoints">false normally, true to
        /// draw small green dots on object connections</param>
        /// <param name="printing">true if printing (so we don't get unwanted UI elements</param>
        public abstract void drawMe(Graphics g, Camera c, bool showConnectionPoints, bool printing);

        /// <summary>
        /// Called for selected objects only: for objects that don't support
        /// resize, no code (default).  For pipe, draws "hotter" color pipe and a gray ellipse.
        /// Color of the hotter pipe signals clipped line (no connections to it).
        /// </summary>
        /// <param name="g">Graphics context to draw in</param>
        /// <param name="c">Camera info</param>
		public abstract void drawIfSelected(Graphics g, Camera c);
		
        /// <summary>
        /// For objects that support resizing
        /// </summary>
        /// <param name="g">Graphics context to draw in</param>
        /// <param name="c">Camera info</param>
        public abstract void drawResizeHandles(Graphics g, Camera c);

        /// <summary>
        /// Part of normal ability: call each draw to ensure object outline
        /// is up-to-date.
        /// </summary>
        /// <param name="c">Camera info</param>
        public abstract void calcOutlineAtCamera(Camera c);
       
        /// <summary>
        /// Required part of default set: used to determine where
        /// to place new drawing labels added by the user.
        /// </summary>
        /// <returns>X/Y coordinate</returns>
        public abstract Point3D labelLocus();

        /// <summary>
        /// Required by object library: not implemented by all drawing
        /// objects.
        /// </summary>
        /// <returns>offset in pixels form upper-left corner of object outline</returns>
        public abstract Point initialLabelOffset();

        /// <summary>
        /// Each drawing object must return a descriptive string for the object (determines
        /// label behavior)
        /// </summary>
        /// <returns>A string with proper label text</returns>
        public abstract string objectKindForLabel();

        /// <summary>
        /// Each drawing object must return a descriptive string used to show its
        /// identifying text in a fairly descriptive context: in most cases, prefer the objects label
        /// first, but for pipe runs, add the names of the two endpoints of the pipe
        /// </summary>
        public abstract string textIdentifierForErrorMsg();

        /// <summary>
        /// Hit test of a window point against the object.
        /// </summary>
        /// <param name="mousePt">test point</param>
        /// <param name="c">Camera info</param>
        /// <param name="hitConn">Hit connection point</param>
        /// <returns>The part of the object that was hit</returns>
        public abstract HitPoints onObject(Point mousePt, Camera c, out TPConnectionPoint hitConn);

        /// <summary>
        /// Does object region/connection points intersect test rectangle.
        /// This is used to select all objects in rubber band selection.
        /// </summary>
        /// <param name="trackRectangle">rubber band selection rect</param>
        /// <param name="c">Camera info</param>
        /// <returns>true on hit</returns>
        public abstract bool intersect(Rectangle trackRectangle, Camera c);

        /// <summary>
        /// Move all of object (may be more or less depending on derived class),
        /// point offset computed at user drag time.
        /// </summary>
        /// <param name="offset">Point3D of whole-object offset</param>
        /// <param name="c">Camera info</param>
        public abstract void moveBy(Point3D offset, Camera c);

        /// <summary>
        /// Some connection point on the hit object was moved:  this provides the
        /// code one last opportunity to adjust the other end parameters
        /// </summary>
        /// <param name="pointMoved">Original connection point that was grabbed for moving</param>
        /// <param name="snappedPoint">Clone of point sticking to</param>
        /// <param name="offset">Point3D of whole-object offset</param>
        /// <param name="c">Camera object</param>
        public abstract void LinkerMoveBy(TPConnectionPoint pointMoved, TPConnectionPoint snappedPoint, Point3D offset, Camera c);

        /// <summary>
        /// Move a resize handle (resizable object derived object must override).
        /// </summary>
        /// <param name="handleSelected">Handle being moved</param>
        /// <param name="newLocInWindow">new location in window</param>
        /// <param name="offset">Offset for whole-object move</param>
        /// <param name="c">Camera object</param>
        public abstract void MoveHandleBy(HitPoints handleSelected, Point newLocInWindow, Point3D offset, Camera c);

        /// <summary>
        /// Determines whether an object's connections are available.  This requires knowledge
        /// of how many connection points an object must have, which may vary from object type
        /// to object type.
        /// </summary>
        /// <returns>true if any unmated connections</returns>
        public abstract bool sexObject();

        /// <summary>
        /// Implemented by derived: true if the given connection
        /// can still loop in to object, taking into account things like
        /// "degree N" valves, etc.
        /// </summary>
        /// <param name="connectionOnObject">The connection to test</param>
        /// <returns>true if the connection can pick up another</returns>
        public abstract bool sexConnection(TPConnectionPoint connectionOnObject);

        /// <summary>
        /// For objects that don't have a pressure or flow representation:
        /// call propagateConnect on all of the affected connections, with
        /// the connected point object as a parameter.  For objects that do,
        /// override this method to return a calculated value;  in any case, if you
        /// want the automatic connection passing, call the inherited method from the
        /// override method if you need to do additional processing.
        /// </summary>
        /// <param name="connectedTo">The connection this object was reached on</param>
        /// <returns>true if all pipeline connections values were properly set, or
        /// false if a subtle error was detected (like an unconnected pipe or valve).</returns>
        public abstract bool propagateConnection(TPConnectionPoint connectedTo);

        /// <summary>
        /// Builds the property object used for display and save operations.
        /// </summary>
        /// <param name="save">true when building for a save</param>
        /// <returns>The property representation of this object</returns>
        public abstract TTPropertyBase generatePropertyRepresentation(bool save);

        #endregion Pure virtual methods

        #endregion
        #region Housekeeping methods (constructor et al.)
        /// <summary>
        /// The default constructor, which get <i>overridden</i> by derived objects, in
        /// the completely new object case.  Keep constructors short for new drawing objects(?).
        /// </summary>
        /// <param name="ownerDoc">document that creat</param>
        public TPBaseObject(PrisaBexDocument ownerDoc)
        {
            // to be updated at fill-in
            serial = 0;
            // Placeholder version; copyInXMLData replaces it whenever the file carries an
            // objVersion attribute.
            version = new NPVersion("1.0.0");
            connectionPoints = new List<TPConnectionPoint>();
            // Zero means any number of connections is accepted.
            requiredConnections = 0; // default to some
            selected = false;
            showResizeHandles = false;
            // Stays false until the derived type finishes laying in its points. copyInXMLData sets
            // it true after a load.
            objectIsComplete = false; // objects must declare manually
            doc = ownerDoc;
            // Scale starts at the default so that a never-scaled object writes no scale attribute
            // on save.
            scale = DEFAULT_SCALE_VALUE;
            propertyRepresentation = null;
            hasResizeError = false;

        } // constructor
        #endregion

        #region Concrete Public Methods
        
        /// <summary>
        /// Clone concrete.  Copies name and derived type, and then copies the derived
        /// class members (which are a subset).
        /// </summary>
        /// <returns>Deep clone of this object</returns>
        public virtual object Clone()
        {
            // now clone it
            TPBaseObject newBaseObj = (TPBaseObject)MemberwiseClone();
            // clone all base members: memberwiseClone picks up all the value members and references,
            // now we only need to manually clone things like the label, connectionpoints, etc.
            if (name != null)
                newBaseObj.name = (string)name.Clone();

            // save out the version string
            newBaseObj.version = (NPVersion)version.Clone();

            // A fresh list is needed here. After MemberwiseClone the clone still points at the
            // source's list, and addConnectionPoint would otherwise append the copies to the
            // original object.
            newBaseObj.connectionPoints = new List<TPConnectionPoint>();
            TPConnectionPoint newConn;
            foreach (TPConnectionPoint conn in connectionPoints)
            {
                // Points are copied in list order, so each copy gets the same connIndex as its
                // source.
                newConn = (TPConnectionPoint)conn.Clone();
                // Repoint the copy at the clone before adding it, so hit tests and propagation on
                // the clone never reach back to the source object.
                newConn.owner = newBaseObj; // update ref
                newBaseObj.addConnectionPoint(newConn);
            }

            if (objectLabel != null)
            {
                // The label gets its own copy and its owner is switched to the clone. Moving or
                // editing the clone's label then leaves the source label alone.
                newBaseObj.objectLabel = (TPLabel)objectLabel.Clone();
                newBaseObj.objectLabel.owner = newBaseObj;
            }

            if (partNo != null)
                newBaseObj.partNo = (string)partNo.Clone();

            // MemberwiseClone leaves the clone sharing the same doc, propertyRepresentation and
            // pressureSource references as the source object. The sizing values are copied as they
            // stand, so they must be treated as stale until the next sizing run.
            return newBaseObj;
        } // Clone

        /// <summary>
        /// Part of the load/save complement:  copy the object attributes and members
        /// into the appropriate Xml structure;  we do add an enum type name for
        /// next-level-down object type determination (don't really use).
        /// </summary>
        /// <param name="doc">Document instance with correct machine constant state for floats</param>
        /// <param name="baseElement">Element of document being built to hold object data</param>
        public virtual void copyIntoXmlElement(XmlDocument doc, XmlElement baseElement)
        {
            // derived "type" for low level down-casting if necessary
            // (currently not used for anything, see base note);  leave
            // in format should a section be necessary - could use as way
            // to force scheme that has no base
            TPDocumentWriter.AddAttributeToElement(doc, baseElement, "type", this.dwgObjectTypename());

            // save out the version string
            TPDocumentWriter.AddAttributeToElement(doc, baseElement, "objVersion", this.version.ToString());

            // object name (string)
            TPDocumentWriter.AddAttributeToElement(doc, baseElement, "name", this.name);

            // saved drawn (selected) status
            if ( this.selected )
                TPDocumentWriter.AddAttributeToElement(doc, baseElement, "selected", "y");

            // serial #
            TPDocumentWriter.AddAttributeToElement(doc, baseElement, "serial", this.serial.ToString());

            // outer bounding-box outline
            XmlElement outlineElem = doc.CreateElement("outline");
            // The outline is stored as its four edges, not as location and size. copyInXMLData
            // rebuilds width as right - left and height as bottom - top.
            TPDocumentWriter.AddAttributeToElement(doc, outlineElem, "top", this.outline.Top.ToString());
            TPDocumentWriter.AddAttributeToElement(doc, outlineElem, "left", this.outline.Left.ToString());
            TPDocumentWriter.AddAttributeToElement(doc, outlineElem, "bottom", this.outline.Bottom.ToString());
            TPDocumentWriter.AddAttributeToElement(doc, outlineElem, "right", this.outline.Right.ToString());

            // add outline element
            baseElement.AppendChild(outlineElem);

            // scale factor
            if (this.scale != DEFAULT_SCALE_VALUE)
                TPDocumentWriter.AddAttributeToElement(doc, baseElement, "scale", this.scale.ToString(CultureInfo.InvariantCulture));

            // This is pretty pipe specific, but it causes no harm to write it on all
            // objects.  We would have to force-calculate for each object class to not have any
            // sizings, though, because after calculation, nulls can't be differentiated from calculated
            // zero values during normal use.
            if (this.workingLength != 0)
                TPDocumentWriter.AddAttributeToElement(doc, baseElement, "calcedLength", this.workingLength.ToString(CultureInfo.InvariantCulture));
            // Zero-valued sizing results are left out of the file. copyInXMLData reads a missing
            // attribute as 0, so a zero still round-trips to zero.
            if (this.workingLoad != 0)
                TPDocumentWriter.AddAttributeToElement(doc, baseElement, "calcedLoad", this.workingLoad.ToString(CultureInfo.InvariantCulture));
            if (this.workingMaxSingleLoad != 0)
                TPDocumentWriter.AddAttributeToElement(doc, baseElement, "calcedMaxSingleLoad", this.workingMaxSingleLoad.ToString(CultureInfo.InvariantCulture));
            // works like the calc-d fields above: we only show it in the save file if it's non-zero
            if (this.sectionPressureDrop != 0)
                TPDocumentWriter.AddAttributeToElement(doc, baseElement, "sectionPressureDrop", this.sectionPressureDrop.ToString(CultureInfo.InvariantCulture));

            // if this object has a length, write out the re-size error flag
            if (this.hasResizeError)
                TPDocumentWriter.AddAttributeToElement(doc, baseElement, "resizeError", "y");

            // serial of the pressure source, if any
            if (this.pressureSource != null)
                TPDocumentWriter.AddAttributeToElement(doc, baseElement, "pressureSource", this.pressureSource.serial.ToString());

            // the connection points are written as sub nodes of a "connections" wrapper node,
            // which is only added when the object has connection points.
            if (this.connectionPoints.Count > 0)
            {
                // The connections wrapper is written only when there are points. On read, a
                // missing wrapper simply adds no points.
                XmlElement cpWrapperElem = doc.CreateElement("connections");
                foreach (TPConnectionPoint obj in this.connectionPoints)
                    obj.copyIntoXmlElement(doc, cpWrapperElem);
                // add list of connection-points
                baseElement.AppendChild(cpWrapperElem);
            }

            // required connections
            TPDocumentWriter.AddAttributeToElement(doc, baseElement, "requiredConnections", requiredConnections.ToString());

            // add a label child node (if any)
            if (this.objectLabel != null)
            {
                XmlElement objectLabelElem = doc.CreateElement("objectLabel");
                objectLabel.copyIntoXmlElement(doc, objectLabelElem);
                baseElement.AppendChild(objectLabelElem);
            }
            // to support label selected
            if (labelSelected)
                TPDocumentWriter.AddAttributeToElement(doc, baseElement, "labelSelected", "y");
            // part number can appear in root level of any drawing object
            TPDocumentWriter.AddAttributeToElement(doc, baseElement, "partNo", this.partNo);

        } // copyIntoXmlElement
        

        /// <summary>
        /// This does the inverse of <see cref="copyIntoXmlElement"/>:  this is concrete
        /// and will serve for all base object families, particularly pipeline ones.
        /// </summary>
        /// <param name="elem">TPBaseObject section XmlElement</param>
        /// <returns>always true</returns>
        public virtual bool copyInXMLData(XmlElement elem)
        {
            // Fractional numbers are written and read in the invariant culture, so a file opens the
            // same wherever it was saved.
            XmlAttribute attr;

            // NOTE: Type verify is up in the manager method!

            // object name (string)
            attr = elem.Attributes["name"];
            if (attr != null)
                name = attr.Value;

            // get serial number
            attr = elem.Attributes["serial"];
            // UInt64.Parse throws on a non-numeric or negative serial. That stops the load of this
            // object instead of leaving serial at 0.
            if (attr != null)
                serial = UInt64.Parse(attr.Value);

            // get version string as reported
            attr = elem.Attributes["objVersion"];
            if (attr != null)
                version.FromString(attr.Value);

            // determine selection state - default is false, always
            attr = elem.Attributes["selected"];
            // When the attribute is absent, selected keeps its current value (false from the
            // constructor). Only "y" sets it true.
            if (attr != null)
                selected = (attr.Value == "y") ? true : false;

            // get embedded outline node
            XmlElement outlineElem = (XmlElement)elem.SelectSingleNode("outline");
            if (outlineElem != null)
            {
                // create region from componenet parts
                attr = outlineElem.Attributes["top"];
                // When an outline element is present, all four of top, left, bottom and right must
                // be there. Each one is dereferenced and parsed without a check.
                int top = int.Parse(attr.Value);
                attr = outlineElem.Attributes["left"];
                int left = int.Parse(attr.Value);
                attr = outlineElem.Attributes["bottom"];
                int bottom = int.Parse(attr.Value);
                attr = outlineElem.Attributes["right"];
                int right = int.Parse(attr.Value);

                // Example: top 10, left 20, bottom 50, right 80 gives Rectangle(20, 10, 60, 40).
                outline = new Rectangle(left, top, right-left, bottom-top);
            }
            else // 0,0,0,0
                outline = new Rectangle();

            // The scaling factor - assume 1
            attr = elem.Attributes["scale"];
            // Pairs with the writer, which leaves scale out when it equals DEFAULT_SCALE_VALUE.
            if (attr != null)
                scale = float.Parse(attr.Value, CultureInfo.InvariantCulture);
            else
                scale = DEFAULT_SCALE_VALUE;

            // calcedLength
            attr = elem.Attributes["calcedLength"];
            if (attr != null)
                workingLength = float.Parse(attr.Value, CultureInfo.InvariantCulture);
            else
                workingLength = 0f;

            // calcedLoad
            attr = elem.Attributes["calcedLoad"];
            if (attr != null)
                workingLoad = float.Parse(attr.Value, CultureInfo.InvariantCulture);
            else
                workingLoad = 0f;

            // calcedMaxSingleLoad
            attr = elem.Attributes["calcedMaxSingleLoad"];
            if (attr != null)
                workingMaxSingleLoad = float.Parse(attr.Value, CultureInfo.InvariantCulture);
            else
                workingMaxSingleLoad = 0f;

            // sectionPressureDrop
            attr = elem.Attributes["sectionPressureDrop"];
            if (attr != null)
                sectionPressureDrop = float.Parse(attr.Value, CultureInfo.InvariantCulture);
            else
                sectionPressureDrop = 0f;

            // resizeError
            attr = elem.Attributes["resizeError"];
            // Only the exact value "y" sets the flag. Any other value, or no attribute, clears it.
            if (attr != null && attr.Value == "y")
                hasResizeError = true;
            else
                hasResizeError = false;

            attr = elem.Attributes["pressureSource"];
            // Only the serial is recovered here; pressureSource itself is not set by this method.
            // The caller has to map the serial back to the object once every object has been read.
            // A value of 0 means no source was written.
            if (attr != null)
                pressureSourceSerial = UInt64.Parse(attr.Value);
            else
                pressureSourceSerial = 0;

            // get and verify connections node
            XmlNode connectionsNode = elem.SelectSingleNode("connections");
            TPConnectionPoint newPoint;
            if (connectionsNode != null)
            {
                // Each child of the connections node is cast to XmlElement. A non-element child
                // node there, such as a comment, makes the cast throw.
                foreach (XmlElement connElem in connectionsNode.ChildNodes)
                {
                    // create new requires a type for compat, it's dummied up and overridded in read
                    newPoint = new TPConnectionPoint(this,
                        TPConnectionPoint.ConnectionTypes.CT_Consumer, 
                        TPConnectionPoint.ConnectionSides.CS_Unspecified);
                    // setup the new one with the right interior values
                    newPoint.copyInXMLData(connElem);
                    // now add it to our list
                    addConnectionPoint(newPoint);
                }
            }

            // pickup required connections
            attr = elem.Attributes["requiredConnections"];
            if (attr != null)
                requiredConnections = UInt32.Parse(attr.Value);
            else
                requiredConnections = 0;

            // get and verify objectlabel node
            XmlElement objectLabelElem = (XmlElement)elem.SelectSingleNode("objectLabel");
            // optional: may be null if no label
            if (objectLabelElem != null)
            {
                // A new label owned by this object replaces any existing label reference. With no
                // objectLabel node, the current label is left unchanged.
                objectLabel = new TPLabel(this); // give it an owner back to us
                objectLabel.copyInXMLData(objectLabelElem);
            }
            // look for the "labelSelected" attribute: default to false
            attr = elem.Attributes["labelSelected"];
            if (attr != null)
                labelSelected = (attr.Value == "y") ? true : false;

            // part no retrieve from root object if any
            attr = elem.Attributes["partNo"];
            // When the attribute is absent, partNo keeps its current value instead of being reset
            // to null.
            if (attr != null)
                partNo = attr.Value;

            // mark as complete so drawing code doesn't lay in connection points
            objectIsComplete = true;
            // Must come last. The drawing code then treats the loaded points as the full set and
            // adds no new ones.
            return true;
        }

        #endregion
        #region Concrete Virtual methods

        /// <summary>
        /// Default: derived should override to return the right value: this
        /// will only really get called in test cases.
        /// </summary>
        /// <returns>"base-only"</returns>
        public virtual string dwgObjectTypename()
        {
            // Written as the "type" attribute of every saved object that does not override this.
            return "base-only";
        }

        /// <summary>
        /// Default install handling: used to peek into objects for dynamic
        /// membership manipulations: derived must override to get any special
        /// treatment.
        /// 
        /// We currently only use this method at the Select behavior module
        /// when objects are intersected in rubber band selection.
        /// </summary>
        /// <param name="install">True if calling from rubber band code when obj is selected</param>
        public virtual void installInDwg(bool install)
        {
            return;
        }


        #endregion
        #region Concrete Connection methods

        /// <summary>
        /// Needed so connected objects don't try to update
        /// us using dangling reference
        /// </summary>
        public void resetConnectionPoints()
        {

            // Break the partner's back-link before clearing our list. Otherwise a linked object
            // would keep a reference to a point that no longer belongs to anything.
            foreach(TPConnectionPoint tp in connectionPoints) 
                if ( tp.linkedTo != null )
                   tp.linkedTo.linkedTo = null;

            // now reset us
            connectionPoints.Clear();
        } // resetConnectionPoints

        /// <summary>
        /// Add a connection point
        /// </summary>
        /// <param name="newPoint">Point to add</param>
        /// <returns>The added point</returns>
        public TPConnectionPoint addConnectionPoint(TPConnectionPoint newPoint)
        {
            // connIndex always equals the point's position only because points are appended here
            // and removed solely by clearing the whole list. Inserting or removing single points
            // elsewhere would leave indexes out of step.
            connectionPoints.Add(newPoint);
            // Example: adding to a list of 2 points gives the new point index 2.
            newPoint.connIndex = connectionPoints.Count - 1;
            return newPoint;
        }


        /// <summary>
        /// Search inner connection points for matching point in 3D
        /// </summary>
        /// <param name="testPoint">Connection point to test for</param>
        /// <returns>Hit point or null</returns>
        public TPConnectionPoint matchingConnectionPoint(TPConnectionPoint testPoint)
        {
            TPConnectionPoint matchedPoint = null;
            foreach (TPConnectionPoint tp in connectionPoints)
            {
                // Returns the first match in list order. If two points sit at the same spot, the
                // later one is never returned.
                if (tp.connection.matchPoint(testPoint.connection))
                {
                    matchedPoint = tp;
                    break;
                }
            }

            return matchedPoint;
        } // matchingConnectionPoint

        /// <summary>
        /// Search inner connection points for matching point in 3D
        /// </summary>
        /// <param name="testPoint">Location to test</param>
        /// <returns>Connection point or null</returns>
        public TPConnectionPoint matchingConnectionPoint(Point3D testPoint)
        {
            TPConnectionPoint matchedPoint = null;
            foreach (TPConnectionPoint tp in connectionPoints)
            {
                if (tp.connection.matchPoint(testPoint))
                {
                    matchedPoint = tp;
                    break;
                }
            }

            return matchedPoint;
        } // matchingConnectionPoint

        /// <summary>
        /// Primary use case is the rubber-band connector: returns
        /// null if the object has no connection points.
        /// It is primarily applicable to <see cref="TPBaseObject"/> <see cref="TPPipe"/> instances.
        /// </summary>
        /// <param name="newPoint">New position of dynamic connection point</param>
        /// <returns>New position applied to, or null, if fail</returns>
        public TPConnectionPoint updateLastPointTo(Point3D newPoint)
        {
            // With no points there is nothing to move, so return null. Callers must handle that
            // case.
            if (connectionPoints.Count() == 0)
                return null;

            // The last-added point is the dynamic end that the rubber-band connector drags. Only
            // its position changes; its links and index stay as they are.
            TPConnectionPoint connPoint = connectionPoints.Last();
            connPoint.connection = newPoint;
            return connPoint;
        } // updateLastPointTo

        /// <summary>
        /// Draws all connection points
        /// </summary>
        /// <param name="g">Graphics context to draw with</param>
        /// <param name="c">Camera info</param>
		public void drawConnectionPoints(Graphics g, Camera c)
		{
			foreach (TPConnectionPoint op in connectionPoints)
                op.drawMe(g, c);
		} // drawConnectionPoints

        /// <summary>
        /// Checks all connection points in list order
        /// </summary>
        /// <param name="p"><see cref="System.Drawing.Point"/></param>
        /// <param name="c">Camera info</param>
        /// <returns>Link in list or null if missed</returns>
        public TPConnectionPoint connectionHit(Point p, Camera c)
        {
            // Hits are tested in list order and the first hit wins. Overlapping points resolve to
            // the lower connIndex.
            foreach (TPConnectionPoint op in connectionPoints)
                if (op.hitTest(p, c))
                    return op;

            return null;
        } // connectionHit

        /// <summary>
        /// In a multicast-type connection scenario, it's possible for one object
        /// to have more than one connection entering a "side" (connectionpoint)
        /// of an object.
        /// </summary>
        /// <returns>List of linked connection points</returns>
        public List<TPConnectionPoint> affectedConnections()
        {
            List<TPConnectionPoint> connected = new List<TPConnectionPoint>();
            foreach (TPConnectionPoint cp in this.connectionPoints)
                if (cp.linkedTo != null)
                    connected.Add(cp);

            return connected;
        } // affectedConnections

        /// <summary>
        /// Number of linked connection points on this object
        /// </summary>
        public UInt32 affectedConnectionCount
        {
            get
            {
                // Counts the same set that affectedConnections returns, without building a list.
                UInt32 cnt = 0;
                foreach (TPConnectionPoint cp in this.connectionPoints)
                    if (cp.linkedTo != null)
                        cnt++;

                return cnt;
            }
        } // affectedConnections

        /// <summary>
        /// Lets client find all linked connection points but local point
        /// </summary>
        /// <param name="oneToIgnore">Only return collection not containing this point</param>
        /// <returns>Collection of linked but nonlocal points</returns>
        public List<TPConnectionPoint> otherConnections(TPConnectionPoint oneToIgnore)
        {
            // oneToIgnore is excluded by reference, not by position. A different point at the same
            // location is still returned.
            List<TPConnectionPoint> connected = new List<TPConnectionPoint>();
            foreach (TPConnectionPoint cp in this.connectionPoints)
                if (cp.linkedTo != null && cp != oneToIgnore)
                    connected.Add(cp);

            return connected;
        } // otherConnections

        /// <summary>
        /// Actually, at sizing time we start from the expected supply (GasSource)
        /// and look for the consumers.  See <see cref="findSexedConnection"/>
        /// </summary>
        /// <returns>The first linked consumer connection, or null</returns>
        public TPConnectionPoint findSupplier()
        {
            // find a supplier: Consumers are suppliers
            return findSexedConnection(TPConnectionPoint.ConnectionTypes.CT_Consumer);
        } // findSupplier

        /// <summary>
        /// In a multicast-type or pass through situation, we may be linked to more than
        /// object that connects in a particular way (suppliers of consumers, or vice versa).
        /// Debatable whether we should only go back upstream - it is a wiring issue like
        /// under ... floor.
        /// </summary>
        /// <param name="ofType">Find objects of this sex</param>
        /// <returns>In case of desired supplier, an object supplier</returns>
        public TPConnectionPoint findSexedConnection(TPConnectionPoint.ConnectionTypes ofType)
        {
            // Only linked points are considered. Returns the first match in list order, or null if
            // no linked point has that sex.
            TPConnectionPoint foundCP = null;
            foreach (TPConnectionPoint cp in this.connectionPoints)
                if (cp.linkedTo != null && cp.sex == ofType)
                {
                    foundCP = cp;
                    break;
                } // if entering a pipe

            return foundCP;
        } // findSexedConnection

        /// <summary>
        /// This is a 1-pass-forward method, because we know that to go through an objects
        /// which can not pick up SOPL pressure, they must be no connected (and won't get
        /// this method call).  There is no after visit and we write the sets of objects
        /// in such a way as they don't look backwards to sum loads based on what they have
        /// connected.
        /// </summary>
        /// <param name="pressure">The SOPL regulator setting</param>
        /// <param name="minPressure">Minimum pressure to record on this object</param>
        /// <param name="fromPoint">The connection this object was entered on (exclude)</param>
        /// <param name="soplSource">The source of the pressure</param>
        /// <param name="errors">Sizing error list</param>
        /// <returns>false if propagation stopped on another path</returns>
        public virtual bool propagateSOPLPressure(float pressure, float minPressure, TPConnectionPoint fromPoint, TPBaseObject soplSource, TPPipeSizingErrorList errors)
        {
            // The minimum pressure and source are recorded on this object before the fan-out.
            // Every object reached in the sweep then carries the same source reference.
            this.workingMinPressure = minPressure;
            this.pressureSource = soplSource;

            // for most object, just set a SOPLPressure, are there any others that need it?
            List<TPConnectionPoint> otherConns = otherConnections(fromPoint);
            foreach (TPConnectionPoint cp in otherConns)
            {
                // Each outgoing point gets the setting before its neighbour is visited. The point
                // this object was entered on is excluded by otherConnections and is left as it
                // was.
                cp.soplPressure = pressure;
                // in ring type connections, we can link to ourselves - don't go around again
                // if we hit the clicked on -point
                if (cp.linkedTo != null)
                {
                    // The call goes through the linked point, so the neighbour learns which of its
                    // points it was entered on.
                    bool result = cp.linkedTo.propagateSOPLPressure(pressure, minPressure, soplSource, errors);
                    // A false from any branch returns at once, and the remaining exits of this
                    // object are never visited.
                    if (result == false) // purged to return because it looks exited in another path - was causing infinite loop
                        return result;
                }

            }

            // True only when every branch returned true, or when there were no other linked
            // connections.
            return true;
        } // propagateSOPLPressure

        /// <summary>
        /// Pass information downstream to pick up required pressures along object section paths.  Each path
        /// starts from a connection point: we work downstream to re-set any critical pressure parameters,
        /// or any required minimum pressure if registered, and to set/reset the <see cref="sectionPressureDrop"/>
        /// variable to indicate the accumulated drop of each segment (section inlet, pipe run, fitting) travelling
        /// in the downstream direction.
        /// </summary>
        /// <param name="fromPoint">The connection used to get to us</param>
        /// <param name="errors">Helper class, contains dialog for pop up after sizing (notifications)</param>
        /// <param name="minPipeSizesByCat">Minimum pipe sizes by category</param>
        /// <returns>false if a downstream check stopped</returns>
        public virtual bool downStreamSizeCheck(TPConnectionPoint fromPoint, TPPipeSizingErrorList errors, Dictionary<string, float> minPipeSizesByCat)
        {

            // The entry point is excluded so the check only moves downstream from where it
            // arrived.
            List<TPConnectionPoint> otherConns = otherConnections(fromPoint);
            // Example: with three linked exits, each exit gets its own copy of the dictionary, so
            // three copies are made. With a single exit, changes made downstream are written into
            // the caller's dictionary.
            Dictionary<string, float> newMins;
            foreach (TPConnectionPoint cp in otherConns)
            {
                // If more than one exit, we make a "this transit only" copy of the minimum
                // sizes so they can't link up with other exits.
                if (otherConns.Count() > 1)
                    newMins = new Dictionary<string,float>(minPipeSizesByCat);
                else
                    newMins = minPipeSizesByCat; // share the reference

                if (cp.linkedTo != null)
                {
                    // Stops at the first branch that returns false, and later exits are not
                    // checked.
                    bool result = cp.linkedTo.downStreamSizeCheck(errors, newMins);
                    if (result == false)
                        return result;
                }

            }

            // True when every branch passed, or when this object has no other linked exits.
            return true;
        } // downStreamSizeCheck

        #endregion

        #region Implementation of TPTPropertyRepresenter

        /// <summary>
        /// For objects that have property interface, set the object from the
        /// updated save off property class instance.
        /// </summary>
        /// <returns>Always false</returns>
        public virtual bool updateFromPropertyRepresentation()
        {
            // update fields, that every descendant will have (well, these are
            // backups from TTObjectProperities, which everthing uses even if
            // unused.
            TTObjectProperties ttProps = (TTObjectProperties)propertyRepresentation;
            // propertyRepresentation must be a TTObjectProperties (or derived from it) and must
            // not be null. Otherwise the cast or the field access below throws before anything is
            // updated.
            if (ttProps.name != null)
                name = (string)ttProps.name.Clone();
            else
                name = null;

            if (ttProps.partNo != null)
                partNo = (string)ttProps.partNo.Clone();
            else
                partNo = null;

            // getLabel value from properties: create new one on the spot if box checked and null
            if (ttProps.labelVisible && objectLabel == null)
            {
                // Created only when the box is checked and no label exists yet, so an existing
                // label keeps its position and settings.
                objectLabel = new TPLabel(this);
            }

            // if not null, we may be clearing an existing box (hide) or enabling again (show)
            if (objectLabel != null)
            {
                // Hiding keeps the label object and only sets visible to false, so showing it
                // again restores the same label.
                objectLabel.visible = ttProps.labelVisible;

                // added local override for currently label selected clickers
                if (ttProps.labelVisible == false && labelSelected)
                    labelSelected = false;
            }

            // Always false, whatever changed. Callers cannot use the result to tell whether an
            // update was applied.
            return false;

        } // propertyRepresentation

        #endregion

    }
}
