/*
 * Two property-sheet models, one for pipe fittings and one for manifolds, each showing kind, port
 * count and orientation under a "Pipe Fitting" category. A property grid reads the ComponentModel
 * attributes to label, group, hide or lock each entry. Both constructors pass the name, label
 * visibility and part number up to TTObjectProperties. They then store the fitting info in a
 * static field of FittingOrientationConverter, so the orientation editor works from the info of
 * whichever instance was built most recently. The two classes differ only in whether the port
 * count is shown.
 */
using System;
using System.ComponentModel;

namespace PrisaBex
{
    [DefaultPropertyAttribute("ports")]
    public class TTPipeFittingProperties : TTObjectProperties
    {
        /// <summary>
        /// Backing fields hold exactly what the constructor receives; the setters do no validation,
        /// so any port count, including zero or a negative number, is stored as given.
        /// </summary>
        string _pipeFittingKind;
        int _ports;
        TPBaseObject.TracOrientations _orientation;

        [Category("Pipe Fitting")]
        [ReadOnlyAttribute(true)]
        [Description("Kind of Pipe Fitting.")]
        [DisplayName("Kind")]
        public string pipeFittingKind
        {
            get { return _pipeFittingKind; }
            set { _pipeFittingKind = value; }
        }

        /// <summary>
        /// Browsable(false) hides the port count from the grid for plain fittings, but the
        /// constructor still sets it and code can still read it.
        /// </summary>
        [DisplayName("Number of Ports")]
        [Description("The number of ports on a minifold.")]
        [BrowsableAttribute(false)]
        [Category("Pipe Fitting")]
        public int ports
        {
            get { return _ports; }
            set { _ports = value; }
        }

        /// <summary>
        /// The list of orientations the grid offers comes from FittingOrientationConverter, which
        /// depends on the static fittingInfo set in the constructor.
        /// </summary>
        [Description("How to orient, rotate or flip, the object in the design.")]
        [Category("Pipe Fitting")]
        [DisplayName("Orientation")]
        [TypeConverterAttribute(typeof(FittingOrientationConverter))]
        public TPBaseObject.TracOrientations orientation
        {
            get { return _orientation; }
            set { _orientation = value; }
        }

        /// <summary>
        /// Argument order differs from the base call: here it is name, part number, visibility,
        /// while the base takes name, visibility, part number.
        /// </summary>
        public TTPipeFittingProperties(string jointName,
                                       string thePartNo,
                                       Boolean labelIsVisible,
                                       string pipeFittingKind,
                                       int jointPortCount,
                                       TPBaseObject.TracOrientations theOrientation,
                                       EvteDexFittingObject info)
            : base(jointName, labelIsVisible, thePartNo)
        {
            // fittingInfo is static and shared by every instance. It must be assigned before the
            // grid asks the converter for values, and building another fitting or manifold
            // replaces it.
            FittingOrientationConverter.fittingInfo = info;
            this.pipeFittingKind = pipeFittingKind;
            this.ports = jointPortCount;
            this.orientation = theOrientation;
        }
    }

    [DefaultPropertyAttribute("ports")]
    public class TTManifoldProperties : TTObjectProperties
    {
        string _pipeFittingKind;
        int _ports;
        TPBaseObject.TracOrientations _orientation;

        [ReadOnlyAttribute(true)]
        [DisplayName("Kind")]
        [Description("Kind of Pipe Fitting.")]
        [Category("Pipe Fitting")]
        public string pipeFittingKind
        {
            get { return _pipeFittingKind; }
            set { _pipeFittingKind = value; }
        }

        /// <summary>
        /// Unlike the plain fitting, the manifold's port count is browsable, and because it is not
        /// ReadOnly it can be edited in the grid.
        /// </summary>
        [DisplayName("Number of Ports")]
        [Description("The number of ports on a minifold.")]
        [Category("Pipe Fitting")]
        public int ports
        {
            get { return _ports; }
            set { _ports = value; }
        }

        [DisplayName("Orientation")]
        [TypeConverterAttribute(typeof(FittingOrientationConverter))]
        [Description("How to orient, rotate or flip, the object in the design.")]
        [Category("Pipe Fitting")]
        public TPBaseObject.TracOrientations orientation
        {
            get { return _orientation; }
            set { _orientation = value; }
        }

        public TTManifoldProperties(string jointName,
                                       string thePartNo,
                                       Boolean labelIsVisible,
                                       string pipeFittingKind,
                                       int jointPortCount,
                                       TPBaseObject.TracOrientations theOrientation,
                                       EvteDexFittingObject info)
            : base(jointName, labelIsVisible, thePartNo)
        {
            // This also overwrites the shared converter info, so the most recently constructed
            // fitting or manifold decides what the orientation editor sees.
            FittingOrientationConverter.fittingInfo = info;
            this.pipeFittingKind = pipeFittingKind;
            this.ports = jointPortCount;
            this.orientation = theOrientation;
        }
    }
}
