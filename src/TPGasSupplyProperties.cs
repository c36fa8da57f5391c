/*
 * Two option objects that a property grid edits and the document saves as XML attributes. The
 * attribute tags on each property give the grid its caption, help text and category, and
 * DefaultPropertyAttribute names the row selected first. Each class copies itself with
 * MemberwiseClone. Every property is an enum, float or string, so the copy can be edited without
 * changing the original.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml;

namespace PrisaBex
{
    /// <summary>
    /// The XML text for each value is chosen in TPGasSupplyProperties.copyIntoXmlElement, not taken
    /// from these enum names.
    /// </summary>
    public enum GasSource
    {
        GS_NaturalGas,
        GS_Propane
    }

    /// <summary>
    /// The document's gas supply options, edited in a property grid. Pressures in inches W.C.
    /// </summary>
    [DefaultPropertyAttribute("sourceKind")]
    public class TPGasSupplyProperties : ICloneable
    {
        [DisplayName("Gas")]
        [Description("Natural gas or propane.")]
        [Category("Gas Supply")]
        public GasSource sourceKind { get; set; }

        [DisplayName("Supply Pressure, Low (in. W.C.)")]
        [Description("Lowest pressure delivered by the gas source.")]
        [Category("Gas Supply")]
        public float supplyPressureLo { get; set; }

        [DisplayName("Supply Pressure, High (in. W.C.)")]
        [Description("Highest pressure delivered by the gas source.")]
        [Category("Gas Supply")]
        public float supplyPressureHi { get; set; }

        [DisplayName("Allowed Pressure Drop (in. W.C.)")]
        [Description("Pressure drop allowed from the gas source to the farthest appliance.")]
        [Category("Gas Supply")]
        public float maxPressureDrop { get; set; }

        /// <summary>
        /// Category Regulators groups this and the next property apart from the gas supply values
        /// in the grid.
        /// </summary>
        [DisplayName("Regulator Output (in. W.C.)")]
        [Description("Outlet pressure of the regulators.")]
        [Category("Regulators")]
        public float defaultRegulatorOutput { get; set; }

        [DisplayName("Regulator Branch Drop (in. W.C.)")]
        [Description("Pressure drop allowed in the branch after a regulator.")]
        [Category("Regulators")]
        public float defaultRegulatorPressureDrop { get; set; }

        /// <summary>
        /// A low-pressure natural gas service: 7 in. W.C. with a 0.5 in. W.C. drop.
        /// </summary>
        public TPGasSupplyProperties()
        {
            sourceKind = GasSource.GS_NaturalGas;
            supplyPressureLo = 7.0f;
            supplyPressureHi = 7.0f;
            maxPressureDrop = 0.5f;
            defaultRegulatorOutput = 7.0f;
            defaultRegulatorPressureDrop = 0.5f;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public void copyIntoXmlElement(XmlDocument doc, XmlElement elem)
        {
            // Only two texts are written; reading treats anything other than "propane" as natural
            // gas.
            TPDocumentWriter.AddAttributeToElement(doc, elem, "gas", sourceKind == GasSource.GS_NaturalGas ? "naturalGas" : "propane");
            // InvariantCulture keeps '.' as the decimal separator, so 7.5 is stored as "7.5" in
            // every locale and parses back the same way.
            TPDocumentWriter.AddAttributeToElement(doc, elem, "supplyPressureLo", supplyPressureLo.ToString(CultureInfo.InvariantCulture));
            TPDocumentWriter.AddAttributeToElement(doc, elem, "supplyPressureHi", supplyPressureHi.ToString(CultureInfo.InvariantCulture));
            TPDocumentWriter.AddAttributeToElement(doc, elem, "maxPressureDrop", maxPressureDrop.ToString(CultureInfo.InvariantCulture));
            TPDocumentWriter.AddAttributeToElement(doc, elem, "regulatorOutput", defaultRegulatorOutput.ToString(CultureInfo.InvariantCulture));
            TPDocumentWriter.AddAttributeToElement(doc, elem, "regulatorPressureDrop", defaultRegulatorPressureDrop.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A missing attribute keeps the current value.
        /// </summary>
        public bool copyInXMLData(XmlElement elem)
        {
            // Each value is guarded by HasAttribute, so a partial element keeps the current values
            // for what it lacks. For example, an element with only gas set to propane leaves the
            // pressures at 7 and 0.5 from the constructor.
            if (elem.HasAttribute("gas"))
                sourceKind = elem.GetAttribute("gas") == "propane" ? GasSource.GS_Propane : GasSource.GS_NaturalGas;
            // A present but non-numeric attribute makes float.Parse throw; the method has no false
            // return of its own.
            if (elem.HasAttribute("supplyPressureLo")) supplyPressureLo = float.Parse(elem.GetAttribute("supplyPressureLo"), CultureInfo.InvariantCulture);
            if (elem.HasAttribute("supplyPressureHi")) supplyPressureHi = float.Parse(elem.GetAttribute("supplyPressureHi"), CultureInfo.InvariantCulture);
            if (elem.HasAttribute("maxPressureDrop")) maxPressureDrop = float.Parse(elem.GetAttribute("maxPressureDrop"), CultureInfo.InvariantCulture);
            if (elem.HasAttribute("regulatorOutput")) defaultRegulatorOutput = float.Parse(elem.GetAttribute("regulatorOutput"), CultureInfo.InvariantCulture);
            if (elem.HasAttribute("regulatorPressureDrop")) defaultRegulatorPressureDrop = float.Parse(elem.GetAttribute("regulatorPressureDrop"), CultureInfo.InvariantCulture);
            return true;
        }
    }

    /// <summary>
    /// Options of the pipe sizing run, edited in a property grid.
    /// </summary>
    public class PipeSizingOptions : ICloneable
    {
        [DisplayName("SOPL Disclaimer")]
        [Description("Whether the sum-of-pressure-loss disclaimer has been accepted for this drawing.")]
        [Category("Sizing")]
        public PrisaBexDocument.SOPLDisclaimerResult soplOptions { get; set; }

        /// <summary>
        /// A one-line note shown on the reports while the sizes are out of date; empty when they
        /// are current.
        /// </summary>
        [DisplayName("Sizing Note")]
        [Category("Sizing")]
        [ReadOnly(true)]
        public string sizingValidityMsg { get; set; }

        /// <summary>
        /// New options start with the disclaimer not approved and no sizing note.
        /// </summary>
        public PipeSizingOptions()
        {
            soplOptions = PrisaBexDocument.SOPLDisclaimerResult.SOPL_NotApproved;
            sizingValidityMsg = "";
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public void copyIntoXmlElement(XmlDocument doc, XmlElement elem)
        {
            // Only SOPL_Approved is written as "y"; any other result is saved as "n" and reads
            // back as SOPL_NotApproved.
            TPDocumentWriter.AddAttributeToElement(doc, elem, "soplApproved", soplOptions == PrisaBexDocument.SOPLDisclaimerResult.SOPL_Approved ? "y" : "n");
            // The note is left out when empty, and a missing validityMsg reads back from
            // GetAttribute as an empty message.
            if (!TPDocumentWriter.Empty(sizingValidityMsg))
                TPDocumentWriter.AddAttributeToElement(doc, elem, "validityMsg", sizingValidityMsg);
        }

        public bool copyInXMLData(XmlElement elem)
        {
            // Unlike the gas supply loader, this sets every value, so missing attributes reset the
            // options instead of keeping them.
            soplOptions = elem.GetAttribute("soplApproved") == "y" ?
                PrisaBexDocument.SOPLDisclaimerResult.SOPL_Approved : PrisaBexDocument.SOPLDisclaimerResult.SOPL_NotApproved;
            sizingValidityMsg = elem.GetAttribute("validityMsg");
            return true;
        }
    }
}
