/*
 * Loads the piping catalogue from four embedded XML resources into lists and lookup dictionaries,
 * and answers two sizing questions: the tabulated pipe size for a gas, pressure, allowed drop,
 * pipe kind, run length and load, and the pressure drop along a pipe computed by formula. The one
 * instance is built on the first read of availableTracObjects, and its constructor reads
 * everything at once, so a malformed resource surfaces as an exception at that first read.
 * Fittings refer to joint parts by name, so joint parts load first. The sizing and pressure drop
 * data stay private and are reached only through PipeDiameterGiven and pressureDropGiven.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;
using NP3D;
using PrisaBex.Properties;

namespace PrisaBex
{
    /// <summary>
    /// The catalogue: appliances, pipe kinds, standard sizes, fittings and their parts, regulator
    /// parts, and the sizing and pressure drop data, read once from the XML resources
    /// Appliance_List, SizingTables, SOPL_Tables and RegulatorSpecifier.
    /// </summary>
    public class TracAvailableObjectLists
    {
        public const float POUNDS_INCHES = 27.68f;

        static TracAvailableObjectLists _availableTracObjects;
        /// <summary>
        /// Created on the first read and returned unchanged afterwards, so every caller shares one
        /// catalogue and sees any change made to its collections.
        /// </summary>
        public static TracAvailableObjectLists availableTracObjects
        {
            get
            {
                if (_availableTracObjects == null)
                    _availableTracObjects = new TracAvailableObjectLists();
                return _availableTracObjects;
            }
        }

        public List<TracApplianceObject> applianceList = new List<TracApplianceObject>();
        public Dictionary<string, TracApplianceObject> applianceListByIdentifier = new Dictionary<string, TracApplianceObject>();
        public List<EvteDexFittingObject> pipeFittingList = new List<EvteDexFittingObject>();
        public Dictionary<string, EvteDexFittingObject> pipeFittingByIdentifier = new Dictionary<string, EvteDexFittingObject>();
        public Dictionary<string, EvteDexFittingObject> pipeFittingByKind = new Dictionary<string, EvteDexFittingObject>();
        public Dictionary<string, JointPart> jointPartByName = new Dictionary<string, JointPart>();
        public Dictionary<string, EvteDexObject> pipeByIdentifier = new Dictionary<string, EvteDexObject>();
        public List<EvteDexSizeObject> standardPipeSizes = new List<EvteDexSizeObject>();
        public List<RegulatorPartNumber> regulatorPartNumbers = new List<RegulatorPartNumber>();

        /// <summary>
        /// One table from SizingTables, for one gas, pipe kind, pressure range and allowed drop.
        /// lengths and capacities are parallel, so row i holds a run length and the capacity of
        /// each size, and each capacity array lines up with diameters by position.
        /// </summary>
        class SizingTable
        {
            public string name, pipe;
            public GasSource gas;
            public float minPressure, maxPressure, drop;
            public float[] diameters;
            public List<float> lengths = new List<float>();
            public List<float[]> capacities = new List<float[]>();
        }

        List<SizingTable> sizingTables = new List<SizingTable>();
        // per gas: Cr and Btu per cubic foot
        Dictionary<GasSource, float[]> soplGas = new Dictionary<GasSource, float[]>();
        // per pipe kind: nominal diameter -> inside diameter
        Dictionary<string, Dictionary<float, float>> soplInsideDiameter = new Dictionary<string, Dictionary<float, float>>();

        /// <summary>
        /// Every Add call throws on a duplicate key, so appliance, pipe, joint part and fitting
        /// identifiers, and fitting kinds, must each be unique in the resources.
        /// </summary>
        TracAvailableObjectLists()
        {
            XmlElement root = load(Resources.Appliance_List);
            foreach (XmlElement e in root.SelectNodes("appliances/appliance"))
            {
                TracApplianceObject a = new TracApplianceObject(e);
                applianceList.Add(a);
                applianceListByIdentifier.Add(a.identifier, a);
            }
            foreach (XmlElement e in root.SelectNodes("pipes/pipe"))
            {
                EvteDexObject p = new EvteDexObject();
                p.identifier = e.GetAttribute("identifier");
                p.kind = e.GetAttribute("kind");
                p.BOMLegend = e.GetAttribute("BOMLegend");
                pipeByIdentifier.Add(p.identifier, p);
            }
            foreach (XmlElement e in root.SelectNodes("sizes/size"))
            {
                EvteDexSizeObject s = new EvteDexSizeObject();
                s.label = e.GetAttribute("label");
                s.diameter = number(e, "diameter");
                s.validForBlackIron = e.GetAttribute("validForBlackIron") == "y";
                s.validForCS = e.GetAttribute("validForCS") == "y";
                standardPipeSizes.Add(s);
            }
            foreach (XmlElement e in root.SelectNodes("jointParts/jointPart"))
            {
                JointPart j = new JointPart(e);
                jointPartByName.Add(j.identifier, j);
            }
            foreach (XmlElement e in root.SelectNodes("fittings/fitting"))
            {
                EvteDexFittingObject f = new EvteDexFittingObject(e, jointPartByName);
                pipeFittingList.Add(f);
                pipeFittingByIdentifier.Add(f.identifier, f);
                pipeFittingByKind.Add(f.kind, f);
            }

            // A table with no row elements gets empty lengths, and PipeDiameterGiven then reports
            // it as too short for any run.
            foreach (XmlElement e in load(Resources.SizingTables).SelectNodes("table"))
            {
                SizingTable t = new SizingTable();
                t.name = e.GetAttribute("name");
                t.gas = gasKind(e.GetAttribute("gas"));
                t.pipe = e.GetAttribute("pipe");
                t.minPressure = number(e, "minPressure");
                t.maxPressure = number(e, "maxPressure");
                t.drop = number(e, "drop");
                t.diameters = numbers(e.GetAttribute("diameters"));
                foreach (XmlElement row in e.SelectNodes("row"))
                {
                    t.lengths.Add(number(row, "length"));
                    t.capacities.Add(numbers(row.GetAttribute("capacities")));
                }
                sizingTables.Add(t);
            }

            root = load(Resources.SOPL_Tables);
            // Set by indexer rather than Add, so a repeated gas or pipe identifier in SOPL_Tables
            // replaces the earlier entry instead of throwing.
            foreach (XmlElement e in root.SelectNodes("gas"))
                soplGas[gasKind(e.GetAttribute("name"))] = new float[] { number(e, "Cr"), number(e, "btuPerCubicFoot") };
            foreach (XmlElement e in root.SelectNodes("pipe"))
            {
                Dictionary<float, float> ids = new Dictionary<float, float>();
                foreach (XmlElement s in e.SelectNodes("size"))
                    ids[number(s, "diameter")] = number(s, "insideDiameter");
                soplInsideDiameter[e.GetAttribute("identifier")] = ids;
            }

            foreach (XmlElement e in load(Resources.RegulatorSpecifier).SelectNodes("regulator"))
            {
                RegulatorPartNumber r = new RegulatorPartNumber();
                r.partNo = e.GetAttribute("partNo");
                r.gasKind = gasKind(e.GetAttribute("gas"));
                r.systemPressure = number(e, "systemPressure");
                r.upstreamPressureDrop = number(e, "upstreamPressureDrop");
                r.outputPressure = number(e, "outputPressure");
                r.maxLoad = number(e, "maxLoad");
                r.maxSingleLoad = number(e, "maxSingleLoad");
                r.diameter = number(e, "diameter");
                regulatorPartNumbers.Add(r);
            }
        }

        /// <summary>
        /// Hands back the root element; a malformed resource throws from XmlDocument.Load.
        /// </summary>
        static XmlElement load(byte[] data)
        {
            XmlDocument doc = new XmlDocument();
            using (MemoryStream ms = new MemoryStream(data))
                doc.Load(ms);
            return doc.DocumentElement;
        }

        /// <summary>
        /// GetAttribute returns an empty string for an absent attribute, which yields missing.
        /// Present text is parsed with the invariant culture, so 1.5 must use a dot whatever the
        /// locale, and text that is not a number throws FormatException.
        /// </summary>
        internal static float number(XmlElement e, string name, float missing = 0f)
        {
            string s = e.GetAttribute(name);
            return s.Length == 0 ? missing : float.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Empty pieces are dropped, so repeated spaces do no harm and an empty string gives an
        /// empty array; 0.5 0.75 1 gives three floats in that order.
        /// </summary>
        static float[] numbers(string list)
        {
            string[] parts = list.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            float[] values = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                values[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
            return values;
        }

        /// <summary>
        /// Only the exact text propane maps to propane; anything else, including an absent
        /// attribute, means natural gas.
        /// </summary>
        static GasSource gasKind(string name)
        {
            return name == "propane" ? GasSource.GS_Propane : GasSource.GS_NaturalGas;
        }

        /// <summary>
        /// Returns the first appliance in resource order whose kind matches, or null.
        /// </summary>
        public TracApplianceObject prototypeAppliance(string kind)
        {
            foreach (TracApplianceObject a in applianceList)
                if (a.kind == kind)
                    return a;
            return null;
        }

        /// <summary>
        /// TryGetValue leaves the out value null on a miss, so an unknown identifier yields null
        /// rather than throwing.
        /// </summary>
        public TracApplianceObject prototypeApplianceByIdentifier(string identifier)
        {
            TracApplianceObject a;
            applianceListByIdentifier.TryGetValue(identifier, out a);
            return a;
        }

        /// <summary>
        /// Of the tables for this gas and pipe kind that cover the pressure and allow no more than
        /// the given drop, the one with the largest drop is used; in it the first row at least as
        /// long as the run, and in that row the smallest size that carries the load.
        /// </summary>
        public float PipeDiameterGiven(GasSource gas, float pressure, float drop, string pipeIdentifier, float length, float load,
                                       out string tableUsed, out TPBLMPipeSizeCalculator.PipeSizingErrors error)
        {
            // On equal drops the earlier table stays, because the comparison is strict. With two
            // matching tables of drops 0.3 and 0.5, a requested drop of 0.5 picks the 0.5 table,
            // 0.4 picks the 0.3 table, and 0.2 picks none.
            SizingTable table = null;
            foreach (SizingTable t in sizingTables)
                if (t.gas == gas && t.pipe == pipeIdentifier && t.minPressure <= pressure && pressure <= t.maxPressure &&
                    t.drop <= drop && (table == null || t.drop > table.drop))
                    table = t;
            // The error starts as capacityNotFound so each early return reports it unless changed;
            // with no table, tableUsed stays null and 0 is returned.
            tableUsed = null;
            error = TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_capacityNotFound;
            if (table == null)
                return 0f;
            tableUsed = table.name;
            // This relies on lengths ascending: with rows of 10, 20 and 30 feet, a 15 foot run
            // uses the 20 foot row and a 35 foot run finds none.
            int row = table.lengths.FindIndex(l => l >= length);
            if (row < 0)
            {
                error = TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_PipeLengthTooLongForTable;
                return 0f;
            }
            // Columns are tried in the table's own order and the first that reaches the load wins,
            // so the result is the smallest size only if diameters are listed smallest first.
            for (int i = 0; i < table.diameters.Length; i++)
                if (table.capacities[row][i] >= load)
                {
                    error = TPBLMPipeSizeCalculator.PipeSizingErrors.PSE_NoError;
                    return table.diameters[i];
                }
            // No column carries the load: tableUsed is already set and the error is still
            // capacityNotFound.
            return 0f;
        }

        /// <summary>
        /// The low-pressure sizing formula Q = 2313 D^2.623 (dH / (Cr L))^0.541 solved for the
        /// drop dH (in. W.C.), with Q in cubic feet per hour and D the inside diameter.
        /// </summary>
        public bool pressureDropGiven(GasSource gas, string pipeIdentifier, float diameter, float length, float load, out float drop)
        {
            // drop stays 0 and false is returned when the gas has no data, the pipe kind has no
            // inside diameters, or the nominal size is not among them.
            drop = 0f;
            float[] g;
            Dictionary<float, float> ids;
            float insideDiameter;
            if (!soplGas.TryGetValue(gas, out g) || !soplInsideDiameter.TryGetValue(pipeIdentifier, out ids) ||
                !ids.TryGetValue(diameter, out insideDiameter))
                return false;
            // load is in thousands of Btu per hour, so multiplying by 1000 and dividing by g[1],
            // Btu per cubic foot, gives cubic feet per hour; a load of 50 at 1000 Btu per cubic
            // foot gives q of 50.
            double q = load * 1000.0 / g[1];
            // Solving the formula gives dH = Cr L (Q / (2313 D^2.623))^(1/0.541), computed in
            // double and narrowed to float, with g[0] as Cr; the drop grows in proportion to
            // length.
            drop = (float)(g[0] * length * Math.Pow(q / (2313.0 * Math.Pow(insideDiameter, 2.623)), 1 / 0.541));
            return true;
        }
    }

    /// <summary>
    /// One catalogue entry from Appliance_List; the class attribute picks its role, and an absent
    /// or unknown class makes it a consumer.
    /// </summary>
    public class TracApplianceObject
    {
        public string identifier, kind, category;
        public bool legacy;
        public TPApplianceObject.ApplianceClass inferredAppClass;
        /// <summary>MBTU/h; a supplier's is its capacity, stored negative.</summary>
        public float defaultConsumption;
        public Image image;
        public float imageWidth, imageHeight;
        /// <summary>
        /// An absent minimum reads as 0 and an absent maximum as positive infinity, which leaves
        /// that side of the range open.
        /// </summary>
        public float minInletPressure, maxInletPressure;

        public TracApplianceObject(XmlElement e)
        {
            identifier = e.GetAttribute("identifier");
            kind = e.GetAttribute("kind");
            category = e.GetAttribute("category");
            legacy = e.GetAttribute("legacy") == "y";
            switch (e.GetAttribute("class"))
            {
                case "supplier": inferredAppClass = TPApplianceObject.ApplianceClass.AC_SupplierOnly; break;
                case "regulator": inferredAppClass = TPApplianceObject.ApplianceClass.AC_Regulator; break;
                case "userSetRegulator": inferredAppClass = TPApplianceObject.ApplianceClass.AC_UserSetRegulator; break;
                default: inferredAppClass = TPApplianceObject.ApplianceClass.AC_ConsumerOnly; break;
            }
            defaultConsumption = TracAvailableObjectLists.number(e, "defaultConsumption");
            minInletPressure = TracAvailableObjectLists.number(e, "minInletPressure");
            maxInletPressure = TracAvailableObjectLists.number(e, "maxInletPressure", float.PositiveInfinity);
            // If the name matches no resource or one that is not an Image, image stays null and
            // the width and height stay 0.
            image = Resources.ResourceManager.GetObject(e.GetAttribute("image")) as Image;
            if (image != null)
            {
                imageWidth = image.Width;
                imageHeight = image.Height;
            }
        }

        /// <summary>
        /// Both bounds are inclusive: for a range of 5 to 10, supply pressures of 5 and 10 pass and
        /// 4.9 does not.
        /// </summary>
        public bool regulatorAppropriateForThisSystemPressure(float supplyPressureLo)
        {
            return minInletPressure <= supplyPressureLo && supplyPressureLo <= maxInletPressure;
        }
    }

    /// <summary>A pipe kind.</summary>
    public class EvteDexObject
    {
        public string identifier, kind, BOMLegend;
    }

    public class EvteDexSizeObject
    {
        public string label;
        public float diameter;
        public bool validForBlackIron, validForCS;
    }

    /// <summary>
    /// One fitting kind with its legend, the orientations it may be drawn in, and the joint part
    /// picture for each position of a multi-part fitting.
    /// </summary>
    public class EvteDexFittingObject
    {
        public enum FittingPartPosition { FPP_Single, FPP_Front, FPP_Middle, FPP_End }

        public string identifier, kind, legend;
        public bool firstConsumer;
        public List<TPBaseObject.TracOrientations> orientations = new List<TPBaseObject.TracOrientations>();
        public Dictionary<FittingPartPosition, JointPart> multiPart = new Dictionary<FittingPartPosition, JointPart>();

        public EvteDexFittingObject(XmlElement e, Dictionary<string, JointPart> parts)
        {
            identifier = e.GetAttribute("identifier");
            kind = e.GetAttribute("kind");
            legend = e.GetAttribute("legend");
            firstConsumer = e.GetAttribute("firstConsumer") == "y";
            // space-separated choices, each a comma list of flags
            foreach (string choice in e.GetAttribute("orientations").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Each choice starts as TO_Normal and ORs in its known flags while ignoring
                // unknown ones; rot90,flipHorz flipVert gives two entries, TO_Rot90 with
                // TO_FlipHorz, and TO_FlipVert alone.
                TPBaseObject.TracOrientations o = TPBaseObject.TracOrientations.TO_Normal;
                foreach (string flag in choice.Split(','))
                    switch (flag)
                    {
                        case "flipVert": o |= TPBaseObject.TracOrientations.TO_FlipVert; break;
                        case "flipHorz": o |= TPBaseObject.TracOrientations.TO_FlipHorz; break;
                        case "rot90": o |= TPBaseObject.TracOrientations.TO_Rot90; break;
                        case "rot180": o |= TPBaseObject.TracOrientations.TO_Rot180; break;
                    }
                orientations.Add(o);
            }
            // An absent or unknown position counts as single, and a repeated position replaces the
            // earlier part. A part name missing from parts throws KeyNotFoundException, and the
            // stored JointPart is the catalogue's own instance.
            foreach (XmlElement p in e.SelectNodes("part"))
            {
                FittingPartPosition pos;
                switch (p.GetAttribute("position"))
                {
                    case "front": pos = FittingPartPosition.FPP_Front; break;
                    case "middle": pos = FittingPartPosition.FPP_Middle; break;
                    case "end": pos = FittingPartPosition.FPP_End; break;
                    default: pos = FittingPartPosition.FPP_Single; break;
                }
                multiPart[pos] = parts[p.GetAttribute("name")];
            }
        }
    }

    /// <summary>
    /// One picture of a fitting. imageRect and centerLineOffset are in image pixels (the offset
    /// measured from the bottom); connection points are in image pixels from the top-left corner.
    /// </summary>
    public class JointPart : ICloneable
    {
        public string identifier, imageName;
        public Line3D imageRect;
        public float scale, centerLineOffset;
        public List<PotentialConnection> connectionPoints = new List<PotentialConnection>();

        JointPart()
        {
        }

        public JointPart(XmlElement e)
        {
            identifier = e.GetAttribute("identifier");
            imageName = e.GetAttribute("image");
            // Needs four numbers separated by single spaces, one corner's x and y and then the
            // other's; Split keeps empty pieces, so a doubled space makes float.Parse fail.
            string[] r = e.GetAttribute("imageRect").Split(' ');
            imageRect = new Line3D(
                new Point3D(float.Parse(r[0], CultureInfo.InvariantCulture), float.Parse(r[1], CultureInfo.InvariantCulture), 0),
                new Point3D(float.Parse(r[2], CultureInfo.InvariantCulture), float.Parse(r[3], CultureInfo.InvariantCulture), 0));
            // An absent scale reads as 1 rather than 0.
            scale = TracAvailableObjectLists.number(e, "scale", 1f);
            centerLineOffset = TracAvailableObjectLists.number(e, "centerLineOffset");
            foreach (XmlElement c in e.SelectNodes("connection"))
            {
                PotentialConnection pc = new PotentialConnection();
                pc.connPoint = new Point3D(TracAvailableObjectLists.number(c, "x"), TracAvailableObjectLists.number(c, "y"), 0);
                // An absent or unknown type means CT_IO, and an absent or unknown side means
                // CS_Unspecified.
                switch (c.GetAttribute("type"))
                {
                    case "supplier": pc.type = TPConnectionPoint.ConnectionTypes.CT_Supplier; break;
                    case "consumer": pc.type = TPConnectionPoint.ConnectionTypes.CT_Consumer; break;
                    default: pc.type = TPConnectionPoint.ConnectionTypes.CT_IO; break;
                }
                switch (c.GetAttribute("side"))
                {
                    case "left": pc.side = TPConnectionPoint.ConnectionSides.CS_Left; break;
                    case "right": pc.side = TPConnectionPoint.ConnectionSides.CS_Right; break;
                    case "top": pc.side = TPConnectionPoint.ConnectionSides.CS_Top; break;
                    case "bottom": pc.side = TPConnectionPoint.ConnectionSides.CS_Bottom; break;
                    default: pc.side = TPConnectionPoint.ConnectionSides.CS_Unspecified; break;
                }
                connectionPoints.Add(pc);
            }
        }

        /// <summary>
        /// Builds a new Line3D, connection list and PotentialConnection objects, with points from
        /// Point3D.Clone, so a caller can change the copy's list and entries without touching the
        /// instance shared through jointPartByName and the fittings.
        /// </summary>
        public object Clone()
        {
            JointPart j = new JointPart();
            j.identifier = identifier;
            j.imageName = imageName;
            j.imageRect = new Line3D((Point3D)imageRect.startPt.Clone(), (Point3D)imageRect.endPt.Clone());
            j.scale = scale;
            j.centerLineOffset = centerLineOffset;
            foreach (PotentialConnection pc in connectionPoints)
            {
                PotentialConnection c = new PotentialConnection();
                c.connPoint = (Point3D)pc.connPoint.Clone();
                c.type = pc.type;
                c.side = pc.side;
                j.connectionPoints.Add(c);
            }
            return j;
        }
    }

    public class PotentialConnection
    {
        public Point3D connPoint;
        public TPConnectionPoint.ConnectionTypes type;
        public TPConnectionPoint.ConnectionSides side;
    }

    /// <summary>
    /// A regulator entry from RegulatorSpecifier, kept in resource order without an index; absent
    /// numbers read as 0.
    /// </summary>
    public class RegulatorPartNumber
    {
        public GasSource gasKind;
        public float systemPressure, upstreamPressureDrop, outputPressure, maxLoad, maxSingleLoad, diameter;
        public string partNo;
    }
}
