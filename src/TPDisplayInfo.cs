/*
 * Keeps one display settings unit per object type, each listing which details (tidbits) are shown
 * for that type. generateDefaultInfo fills the map with built-in lists for eight types.
 * copyIntoXmlElement and copyInXMLData save and restore the map as repeated child elements, each
 * unit writing and reading its own attributes. fetchBOMFormat and valuePresent answer lookups
 * against the map.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;

namespace PrisaBex
{
	public class TPDisplayInfo : ICloneable
	{
		/// <summary>
		/// Keyed by each unit's own objectType, so there is at most one unit per type; Add throws
		/// ArgumentException on a second unit of the same type.
		/// </summary>
		Dictionary<TPBaseObject.EvteDexTypes, TPDisplayInfoUnit> _unitsByType;

		public Dictionary<TPBaseObject.EvteDexTypes, TPDisplayInfoUnit> unitsByType
		{
			get { return _unitsByType; }
			set { _unitsByType = value; }
		}

		public TPDisplayInfo()
		{
			unitsByType = new Dictionary<TPBaseObject.EvteDexTypes, TPDisplayInfoUnit>(8);
		}

		public Object Clone()
		{
			// Each unit is cloned into a new dictionary, so edits to the copy's tidbit lists do
			// not reach this instance.
			TPDisplayInfo t = (TPDisplayInfo)MemberwiseClone();

			t.unitsByType = new Dictionary<TPBaseObject.EvteDexTypes, TPDisplayInfoUnit>(8);

			foreach (KeyValuePair<TPBaseObject.EvteDexTypes, TPDisplayInfoUnit> kv in this.unitsByType)
			{
				TPDisplayInfoUnit newunit = (TPDisplayInfoUnit)kv.Value.Clone();

				t.unitsByType.Add(kv.Key, newunit);
			}

			return t;
		}

		//	MARK: GENERATE DFEFAULT INFO
		public void generateDefaultInfo()
		{
			// Clearing first means any loaded settings are replaced by exactly the eight default
			// units.
			unitsByType.Clear();

			TPDisplayInfoUnit p = new TPDisplayInfoUnit(TPBaseObject.EvteDexTypes.TPT_GasSource);

			p.populateTidbitsFrom("name,partNo,sourceType,pressure,MBTULoad");

			unitsByType.Add(p.objectType, p);

			p = new TPDisplayInfoUnit(TPBaseObject.EvteDexTypes.TPT_Pipe);

			p.populateTidbitsFrom("name,partNo,pipeMFull,diameter,length");

			unitsByType.Add(p.objectType, p);

			p = new TPDisplayInfoUnit(TPBaseObject.EvteDexTypes.TPT_Appliance);

			p.populateTidbitsFrom("name,partNo,MBTULoad");

			unitsByType.Add(p.objectType, p);

			p = new TPDisplayInfoUnit(TPBaseObject.EvteDexTypes.TPT_Regulator);

			p.populateTidbitsFrom("name,partNo,pressure");

			unitsByType.Add(p.objectType, p);

			p = new TPDisplayInfoUnit(TPBaseObject.EvteDexTypes.TPT_PipeFitting);

			p.populateTidbitsFrom("name,partNo");

			unitsByType.Add(p.objectType, p);

			p = new TPDisplayInfoUnit(TPBaseObject.EvteDexTypes.TPT_BOM);

			p.populateTidbitsFrom("BOM1Col,name,diameter,pipeMAbbrev,length,MBTULoad,fromTo");

			unitsByType.Add(p.objectType, p);

			p = new TPDisplayInfoUnit(TPBaseObject.EvteDexTypes.TPT_SOPLRpt);

			p.populateTidbitsFrom("name,pipeMAbbrev,length,MBTULoad,diameter,dropFt,sectionDrop,startPress,endPress,fromTo");

			unitsByType.Add(p.objectType, p);

			p = new TPDisplayInfoUnit(TPBaseObject.EvteDexTypes.TPT_EngTitleBlock);

			p.populateTidbitsFrom("TBSource");

			unitsByType.Add(p.objectType, p);
		}

		public void copyIntoXmlElement(XmlDocument doc, XmlElement baseElement, string subElementKey)
		{
			foreach (KeyValuePair<TPBaseObject.EvteDexTypes, TPDisplayInfoUnit> kv in unitsByType)
			{
				// Every unit becomes its own child element named subElementKey; copyInXMLData must
				// be given the same key to find them again.
				XmlElement subElement = doc.CreateElement(subElementKey);

				kv.Value.copyIntoXmlElement(doc, subElement);
				baseElement.AppendChild(subElement);
			}
		}


		public bool copyInXMLData(XmlElement elem, string subElementKey)
		{
			unitsByType.Clear();

			// Only direct children named subElementKey are read; a unit with an unknown type or
			// tidbit throws from TPDisplayInfoUnit, and two children with the same type make Add
			// throw.
			foreach (XmlNode node in elem.ChildNodes)
			{
				if (node.Name == subElementKey)
				{
					TPDisplayInfoUnit newUnit = new TPDisplayInfoUnit();

					if (newUnit.copyInXMLData((XmlElement)node))
						unitsByType.Add(newUnit.objectType, newUnit);
				}
			}

			TPDisplayInfoUnit su;

			// Data saved without SOPL report or title block units gets them back with the same
			// lists generateDefaultInfo uses; other missing types stay absent.
			if (!unitsByType.TryGetValue(TPBaseObject.EvteDexTypes.TPT_SOPLRpt, out su))
			{
				su = new TPDisplayInfoUnit(TPBaseObject.EvteDexTypes.TPT_SOPLRpt);

				su.populateTidbitsFrom("name,pipeMAbbrev,length,MBTULoad,diameter,dropFt,sectionDrop,startPress,endPress,fromTo");

				unitsByType.Add(su.objectType, su);
			}

			if (!unitsByType.TryGetValue(TPBaseObject.EvteDexTypes.TPT_EngTitleBlock, out su))
			{
				su = new TPDisplayInfoUnit(TPBaseObject.EvteDexTypes.TPT_EngTitleBlock);

				su.populateTidbitsFrom("TBSource");

				unitsByType.Add(su.objectType, su);
			}

			return true;
		}

		//	MARK: fetch BOM info

		public TPDisplayInfoUnit.TPDisplayTidbit fetchBOMFormat()
		{
			TPDisplayInfoUnit u;

			if (unitsByType.TryGetValue(TPBaseObject.EvteDexTypes.TPT_BOM, out u))
			{
				// Returns the first BOM layout tidbit in list order, so the default list starting
				// "BOM1Col" gives TPDT_BOM1Col; with no BOM unit or no layout tidbit, TPDT_BOM1Col
				// is also the fallback.
				foreach (TPDisplayInfoUnit.TPDisplayTidbit t in u.tidbits)
				{
					if (t == TPDisplayInfoUnit.TPDisplayTidbit.TPDT_BOM1Col || t == TPDisplayInfoUnit.TPDisplayTidbit.TPDT_BOM2Col || t == TPDisplayInfoUnit.TPDisplayTidbit.TPDT_BOMSummary)
						return t;
				}
			}

			return TPDisplayInfoUnit.TPDisplayTidbit.TPDT_BOM1Col;
		}

		public bool valuePresent(TPBaseObject.EvteDexTypes type, TPDisplayInfoUnit.TPDisplayTidbit tidbitType)
		{
			TPDisplayInfoUnit u;

			// A type with no unit counts as not present, the same as a unit whose list lacks the
			// tidbit.
			if (unitsByType.TryGetValue(type, out u))
			{
				foreach (TPDisplayInfoUnit.TPDisplayTidbit t in u.tidbits)
				{
					if (t == tidbitType)
						return true;
				}

				return false;

			}
			else
				return false;
		}
	}
}
