using System;
using System.Collections.Generic;
using System.Drawing;

namespace PrisaBex
{
    /// <summary>
    /// One drawing: its objects in drawing order, its options and display defaults, and the
    /// serial numbers that tie objects together in a saved file.
    /// </summary>
    public class PrisaBexDocument
    {
        public enum SOPLDisclaimerResult
        {
            SOPL_NotApproved,
            SOPL_Approved
        }

        /// <summary>
        /// The file version written by this program.
        /// </summary>
        public const string CURRENT_VERSION = "1.1.0";
        /// <summary>
        /// The last file version that did not save the label part flags.
        /// </summary>
        public const string PRE_LABELPARTS_OWNER = "1.0.0";

        UInt64 lastSerial;

        public List<TPBaseObject> tracObjects { get; private set; }
        public NPVersion dwgVersion { get; set; }
        public string lastPipeIdentifier { get; set; }
        public TPPipeNamer pipeNamer { get; private set; }
        public TPFontCharacteristics lastFontStuff { get; private set; }
        public Color highLightColor { get; set; }
        public Color errorColor { get; set; }
        public TPGasSupplyProperties docOptions { get; set; }
        public PipeSizingOptions sizingOptions { get; set; }
        public TPDisplayInfo displayDefaults { get; set; }
        public TPDesignAttributions designAttributions { get; set; }

        /// <summary>
        /// A new, empty drawing with the default options and display defaults.
        /// </summary>
        public PrisaBexDocument()
        {
            tracObjects = new List<TPBaseObject>();
            dwgVersion = new NPVersion(CURRENT_VERSION);
            lastPipeIdentifier = "iron";
            pipeNamer = new TPPipeNamer(this);
            lastFontStuff = new TPFontCharacteristics();
            highLightColor = Color.Blue;
            errorColor = Color.Red;
            docOptions = new TPGasSupplyProperties();
            sizingOptions = new PipeSizingOptions();
            displayDefaults = new TPDisplayInfo();
            displayDefaults.generateDefaultInfo();
            designAttributions = new TPDesignAttributions();
        }

        /// <summary>
        /// Each read hands out the next serial: 1, 2, 3 ...
        /// </summary>
        public UInt64 handoutSerial
        {
            get { return ++lastSerial; }
        }

        /// <summary>
        /// Takes back the serial handed out last; any other serial stays used.
        /// </summary>
        public void returnSerial(UInt64 serial)
        {
            if (serial == lastSerial)
                lastSerial--;
        }

        /// <summary>
        /// After a load, serials continue above the highest one read.
        /// </summary>
        public void continueSerialsAbove(UInt64 serial)
        {
            if (serial > lastSerial)
                lastSerial = serial;
        }

        /// <summary>
        /// The pipes, in drawing order; the reports list these.
        /// </summary>
        public List<TPBaseObject> findInventoriedObjects()
        {
            List<TPBaseObject> pipes = new List<TPBaseObject>();
            foreach (TPBaseObject obj in tracObjects)
                if (obj.objectType == TPBaseObject.EvteDexTypes.TPT_Pipe)
                    pipes.Add(obj);
            return pipes;
        }

        /// <summary>
        /// Sum of the consumer appliances' loads, in MBTU.
        /// </summary>
        public float totalSystemLoad
        {
            get
            {
                float load = 0f;
                foreach (TPBaseObject obj in tracObjects)
                    if (obj.objectType == TPBaseObject.EvteDexTypes.TPT_Appliance &&
                        ((TPApplianceObject)obj).appClass == TPApplianceObject.ApplianceClass.AC_ConsumerOnly)
                        load += ((TPApplianceObject)obj).consumption;
                return load;
            }
        }

        /// <summary>
        /// Replaces &amp;supply with the supply pressure and &amp;regpress with the regulator
        /// output, e.g. "7 in. W.C.".
        /// </summary>
        public string parseAndProcessSubstitutions(string text)
        {
            return text.Replace("&supply", docOptions.supplyPressureLo.ToString() + " in. W.C.")
                .Replace("&regpress", docOptions.defaultRegulatorOutput.ToString() + " in. W.C.");
        }

        /// <summary>
        /// Marks every pipe size as out of date until the pipes are sized again.
        /// </summary>
        public void invalidateSizing()
        {
            foreach (TPBaseObject obj in findInventoriedObjects())
                ((TPPipeObject)obj).adjusted = false;
            sizingOptions.sizingValidityMsg = "Pipe sizes are out of date: use Design > Size Pipes to recalculate them.";
        }
    }
}
