/*
 * Describes how one kind of drawing object is labelled: its object type, an ordered list of
 * tidbits naming the details to show, a label font size and an integer scale. Tidbits travel as
 * short names. populateTidbitsFrom parses a comma-separated list into enum values, and tidBitList
 * joins them back through tidbitAsString. copyIntoXmlElement writes the type, list, font size and
 * scale as attributes, and copyInXMLData reads them back, throwing on any type or tidbit name it
 * does not recognise.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace PrisaBex
{
	public class TPDisplayInfoUnit : ICloneable
	{
		TPBaseObject.EvteDexTypes _objectType;
		List<TPDisplayTidbit> _tidbits;
		float _labelFontSize;
		/// <summary>
		/// Defaults to 100 and is written and read as the plain integer attribute objectScale.
		/// </summary>
		int _objectScaleX100;

		public enum TPDisplayTidbit
		{
			TPDT_Name = 0,			///< name = "gas source 1"  strings are 128 character max.
			TPDT_PartNo,
			TPDT_SourceType,				///< "1st stage regulator", "2nd stage regulator", "3rd stage regulator", "utility gas source", "tank buitin regulator", "gas well"
			TPDT_Pressure,					///< float normalized to MBar
			TPDT_MBTULoad,					///< float normalized to MBTUs
			TPDT_Diameter,					///< float normalized to mm
			TPDT_Length,					///< float normalized to mm
			TPDT_PipeMaterialFull,			///< "steel pipe,"  "copper pipe,"  "PVC pipe,"  "CSST Gastite 10"
			TPDT_PipeMaterialAbbrev,		///< "STEEL";  "CS"; "CU"; "PVC"; "CSST"
			TPDT_FromTo,					///< tracFrom or tracTo in Report tab of object inspector (for BOM and SOPL Report)
			TPDT_DropFt,					///< string with path drop in feet of pressure
			TPDT_SectionDrop,				///< string with section drop in feet of pressure
			TPDT_StartPress,				///< string with pressure at start of section
			TPDT_EndPress,					///< string with pressure at end of section

			TPDT_BOM1Col,
			TPDT_BOM2Col,
			TPDT_BOMSummary,

			TPDT_TBSourceCond,

			/// <summary>
			/// TPDT_Fontsize and TPDT_scaleX100 have no name in tidbitAsString or
			/// populateTidbitsFrom, so they are dropped when a list is saved and cannot be read
			/// from one.
			/// </summary>
			TPDT_Fontsize,
			TPDT_scaleX100
		}

		public TPBaseObject.EvteDexTypes objectType
		{
			get { return _objectType; }
			set { _objectType = value; }
		}

		public List<TPDisplayTidbit> tidbits
		{
			get { return _tidbits; }
			set { _tidbits = value; }
		}

		public float labelFontSize
		{
			get { return _labelFontSize; }
			set { _labelFontSize = value; }
		}

		public int objectScaleX100
		{
			get { return _objectScaleX100; }
			set { _objectScaleX100 = value; }
		}

		/// <summary>
		/// Leaves objectType at the enum's default value until copyInXMLData assigns it from the
		/// type attribute.
		/// </summary>
		public TPDisplayInfoUnit()
		{
			tidbits = new List<TPDisplayTidbit>(8);

			labelFontSize = 12.0f;
			objectScaleX100 = 100;
		}

		public TPDisplayInfoUnit(TPBaseObject.EvteDexTypes newType)
		{
			objectType = newType;

			tidbits = new List<TPDisplayTidbit>(8);

			labelFontSize = 12.0f;
			objectScaleX100 = 100;
		}

		public Object Clone()
		{
			// The list holds enum values, so copying its elements into a new list is enough to
			// keep the clone's list independent of this one.
			TPDisplayInfoUnit t = (TPDisplayInfoUnit)MemberwiseClone();

			t.tidbits = new List<TPDisplayTidbit>(8);

			foreach (TPDisplayTidbit zt in this.tidbits)
				t.tidbits.Add(zt);

			return t;
		}

		public string objectTypeAsString
		{
			get
			{
				string objectTypeAsString = "";

				// Types not listed here give an empty string, which copyInXMLData rejects when it
				// is read back.
				switch (objectType)
				{
					case TPBaseObject.EvteDexTypes.TPT_Appliance:
						objectTypeAsString = "appliance";
						break;

					case TPBaseObject.EvteDexTypes.TPT_GasSource:
						objectTypeAsString = "gasSource";
						break;

					case TPBaseObject.EvteDexTypes.TPT_Pipe:
						objectTypeAsString = "pipe";
						break;

					case TPBaseObject.EvteDexTypes.TPT_Regulator:
						objectTypeAsString = "regulator";
						break;

					case TPBaseObject.EvteDexTypes.TPT_PipeFitting:
						objectTypeAsString = "joint";
						break;

					case TPBaseObject.EvteDexTypes.TPT_BOM:
						objectTypeAsString = "BOMGrid";
						break;

					case TPBaseObject.EvteDexTypes.TPT_SOPLRpt:
						objectTypeAsString = "SOPLReport";
						break;

					case TPBaseObject.EvteDexTypes.TPT_EngTitleBlock:
						objectTypeAsString = "engTitleBlock";
						break;
				}

				return objectTypeAsString;
			}
		}

		/// <summary>
		/// These names must match the cases in populateTidbitsFrom for a list to survive a save and
		/// load; tidbits without a name fall to the default case and return "".
		/// </summary>
		public string tidbitAsString(TPDisplayTidbit tidbit)
		{
			switch (tidbit)
			{
				case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_Name:
					return "name";

				case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_PartNo:
					return "partNo";

				case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_SourceType:
					return "sourceType";

				case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_Pressure:
					return "pressure";

				case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_MBTULoad:
					return "MBTULoad";

				case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_Diameter:
					return "diameter";

				case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_Length:
					return "length";

				case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_PipeMaterialFull:
					return "pipeMFull";

				case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_PipeMaterialAbbrev:
					return "pipeMAbbrev";

				case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_FromTo:
					return "fromTo";

				case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_DropFt:
					return "dropFt";

				case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_SectionDrop:
					return "sectionDrop";

				case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_StartPress:
					return "startPress";

				case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_EndPress:
					return "endPress";

				case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_BOM1Col:
					return "BOM1Col";

				case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_BOM2Col:
					return "BOM2Col";

				case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_BOMSummary:
					return "BOMSummary";

				case TPDisplayInfoUnit.TPDisplayTidbit.TPDT_TBSourceCond:
					return "TBSource";

				default:
					return "";
			}
		}

		public virtual void copyIntoXmlElement(XmlDocument doc, XmlElement baseElement)
		{
			TPDocumentWriter.AddAttributeToElement(doc, baseElement, "type", objectTypeAsString);
			TPDocumentWriter.AddAttributeToElement(doc, baseElement, "tidbits", tidBitList());

			// fontSize uses the invariant culture on both write and read, so 10.5 is always
			// "10.5"; objectScale uses the current culture's integer formatting both ways.
			TPDocumentWriter.AddAttributeToElement(doc, baseElement, "fontSize", labelFontSize.ToString(CultureInfo.InvariantCulture));
			TPDocumentWriter.AddAttributeToElement(doc, baseElement, "objectScale", objectScaleX100.ToString());
		}

		public virtual bool copyInXMLData(XmlElement elem)
		{
			XmlAttribute a;

			a = elem.Attributes["type"];

			// A missing or unrecognised type throws, so one bad unit aborts the whole load in
			// TPDisplayInfo.copyInXMLData.
			if (a == null)
				throw (new Exception(".prisaBex document error."));

			switch (a.Value)
			{
				case "appliance":
					objectType = TPBaseObject.EvteDexTypes.TPT_Appliance;
					break;

				case "gasSource":
					objectType = TPBaseObject.EvteDexTypes.TPT_GasSource;
					break;

				case "regulator":
					objectType = TPBaseObject.EvteDexTypes.TPT_Regulator;
					break;

				case "pipe":
					objectType = TPBaseObject.EvteDexTypes.TPT_Pipe;
					break;

				case "joint":
					objectType = TPBaseObject.EvteDexTypes.TPT_PipeFitting;
					break;

				case "BOMGrid":
					objectType = TPBaseObject.EvteDexTypes.TPT_BOM;
					break;

				case "SOPLReport":
					objectType = TPBaseObject.EvteDexTypes.TPT_SOPLRpt;
					break;

				case "engTitleBlock":
					objectType = TPBaseObject.EvteDexTypes.TPT_EngTitleBlock;
					break;

				default:
					throw (new Exception(".prisaBex document error."));
			}

			a = elem.Attributes["tidbits"];

			// A missing tidbits attribute gives an empty list, because parsing "" yields a single
			// empty piece, which is skipped.
			if (a == null)
				populateTidbitsFrom("");
			else
				populateTidbitsFrom(a.Value);

			a = elem.Attributes["fontSize"];

			// An absent fontSize or objectScale leaves the current value, which for a new unit is
			// 12 or 100; malformed numbers throw a FormatException.
			if (a != null)
				labelFontSize = float.Parse(a.Value, CultureInfo.InvariantCulture);

			a = elem.Attributes["objectScale"];

			if (a != null)
				objectScaleX100 = Int32.Parse(a.Value);

			return true;
		}

		public void populateTidbitsFrom(string tidbitList)
		{
			// The list is cleared before parsing, so the result replaces rather than appends to
			// it; an exception partway leaves only the tidbits parsed before it.
			tidbits.Clear();

			// Split keeps empty pieces and does not trim spaces, so "name,,partNo," gives name and
			// partNo while " name" throws.
			string[] ss = tidbitList.Split(new Char[] { ',' });

			// Every case assigns dt, so this starting value is never added; null marks an empty
			// piece to skip, and duplicate names are kept in order.
			TPDisplayTidbit? dt = TPDisplayTidbit.TPDT_Name;

			foreach (string s in ss)
			{
				switch (s)
				{
					case "name":
						dt = TPDisplayTidbit.TPDT_Name;
						break;

					case "partNo":
						dt = TPDisplayTidbit.TPDT_PartNo;
						break;

					case "sourceType":
						dt = TPDisplayTidbit.TPDT_SourceType;
						break;

					case "pressure":
						dt = TPDisplayTidbit.TPDT_Pressure;
						break;

					case "MBTULoad":
						dt = TPDisplayTidbit.TPDT_MBTULoad;
						break;

					case "diameter":
						dt = TPDisplayTidbit.TPDT_Diameter;
						break;

					case "length":
						dt = TPDisplayTidbit.TPDT_Length;
						break;

					case "pipeMFull":
						dt = TPDisplayTidbit.TPDT_PipeMaterialFull;
						break;

					case "pipeMAbbrev":
						dt = TPDisplayTidbit.TPDT_PipeMaterialAbbrev;
						break;

					case "fromTo":
						dt = TPDisplayTidbit.TPDT_FromTo;
						break;

					case "dropFt":
						dt = TPDisplayTidbit.TPDT_DropFt;
						break;

					case "sectionDrop":
						dt = TPDisplayTidbit.TPDT_SectionDrop;
						break;

					case "startPress":
						dt = TPDisplayTidbit.TPDT_StartPress;
						break;

					case "endPress":
						dt = TPDisplayTidbit.TPDT_EndPress;
						break;

					case "BOM1Col":
						dt = TPDisplayTidbit.TPDT_BOM1Col;
						break;

					case "BOM2Col":
						dt = TPDisplayTidbit.TPDT_BOM2Col;
						break;

					case "BOMSummary":
						dt = TPDisplayTidbit.TPDT_BOMSummary;
						break;

					case "TBSource":
						dt = TPDisplayTidbit.TPDT_TBSourceCond;
						break;

					case "":
						dt = null;		//	note that our tidbitList might end in "," or other empty string
						break;

					default:
						throw (new Exception(".prisaBex document error."));
				}

				if (dt != null)
					tidbits.Add((TPDisplayInfoUnit.TPDisplayTidbit)dt);
			}
		}

		public string tidBitList()
		{
			string tidbitStr = "";

			// Joins names with commas and no trailing comma, skipping tidbits that have no name,
			// so [TPDT_Name, TPDT_Fontsize, TPDT_PartNo] gives "name,partNo".
			foreach (TPDisplayTidbit tb in tidbits)
			{
				string s = tidbitAsString(tb);

				if (s.Length > 0)
				{
					if (tidbitStr.Length > 0)
						tidbitStr += ",";

					tidbitStr += s;
				}
			}

			return tidbitStr;
		}
	}
}
