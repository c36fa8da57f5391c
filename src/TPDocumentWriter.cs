/*
 * Writes and reads drawing files as XML. saveDocument builds a root that carries the version and
 * lastPipeIdentifier, four option sections, and an objects element with one dwgObject child per
 * drawing object; each object fills its own element. openDocument reverses this. It checks the
 * root and version, reads each section that is present, creates every object from its type
 * attribute and loads it, and indexes the objects by serial. A second pass then turns the saved
 * serials into connection and pressure-source references. Bad content throws an Exception carrying
 * DOCUMENT_ERROR.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Xml;
using NP3D;

namespace PrisaBex
{
    /// <summary>
    /// Writes and reads .prisaBex files (XML), and the small XML helpers the drawing objects use.
    /// </summary>
    public static class TPDocumentWriter
    {
        public static string DOCUMENT_ERROR = ".prisaBex document error.";

        /// <summary>
        /// A null value writes nothing, so the reader keeps its default.
        /// </summary>
        public static void AddAttributeToElement(XmlDocument doc, XmlElement elem, string name, string value)
        {
            if (value != null)
                elem.SetAttribute(name, value);
        }

        public static bool Empty(string text)
        {
            return string.IsNullOrEmpty(text);
        }

        public static void AddFontElement(XmlDocument doc, XmlElement parent, string childName, string family, float size, FontStyle style)
        {
            XmlElement fontElem = doc.CreateElement(childName);
            AddAttributeToElement(doc, fontElem, "family", family);
            // InvariantCulture writes the size as "12.5" on every locale, matching the parse at
            // 612.
            AddAttributeToElement(doc, fontElem, "size", size.ToString(CultureInfo.InvariantCulture));
            // FontStyle.ToString writes flag names such as "Bold, Italic", which Enum.TryParse
            // reads back.
            AddAttributeToElement(doc, fontElem, "style", style.ToString());
            parent.AppendChild(fontElem);
        }

        /// <summary>
        /// False when the family is missing or the size or style does not parse.
        /// </summary>
        public static bool copyInXMLData(XmlElement fontElem, out string family, out float size, out FontStyle style)
        {
            family = fontElem.GetAttribute("family");
            size = 0;
            style = FontStyle.Regular;
            // GetAttribute returns "" for a missing attribute, so a missing size or style makes
            // the parse fail and the result false. Evaluation stops at the first failing test,
            // which leaves size at 0 and style at Regular whenever the family is empty.
            return !Empty(family) && float.TryParse(fontElem.GetAttribute("size"), NumberStyles.Float, CultureInfo.InvariantCulture, out size) &&
                Enum.TryParse(fontElem.GetAttribute("style"), out style);
        }

        public static void saveDocument(PrisaBexDocument d, string path)
        {
            XmlDocument xml = new XmlDocument();
            xml.AppendChild(xml.CreateXmlDeclaration("1.0", "UTF-8", null));
            XmlElement root = xml.CreateElement("prisaBexDocument");
            AddAttributeToElement(xml, root, "version", PrisaBexDocument.CURRENT_VERSION);
            AddAttributeToElement(xml, root, "lastPipeIdentifier", d.lastPipeIdentifier);
            xml.AppendChild(root);

            d.docOptions.copyIntoXmlElement(xml, addChild(xml, root, "gasSupplyOptions"));
            d.sizingOptions.copyIntoXmlElement(xml, addChild(xml, root, "sizingOptions"));
            d.designAttributions.copyIntoXmlElement(xml, addChild(xml, root, "designInformation"));
            d.displayDefaults.copyIntoXmlElement(xml, addChild(xml, root, "displayDefaults"), "displayUnit");
            XmlElement objects = addChild(xml, root, "objects");
            // Objects are written in tracObjects order. The reader appends them in file order, so
            // the drawing order is restored.
            foreach (TPBaseObject obj in d.tracObjects)
                obj.copyIntoXmlElement(xml, addChild(xml, objects, "dwgObject"));

            xml.Save(path);
        }

        /// <summary>
        /// Reads a whole drawing, then relinks the connection points and pressure sources from
        /// the serials saved with them. A file that is not a drawing throws the document error.
        /// </summary>
        public static PrisaBexDocument openDocument(string path)
        {
            XmlDocument xml = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities named in the file.
            xml.XmlResolver = null;
            try
            {
                xml.Load(path);
            }
            catch (XmlException)
            {
                // Only XmlException is mapped to DOCUMENT_ERROR; other exceptions from Load, such
                // as file-access errors, pass through unchanged.
                throw new Exception(DOCUMENT_ERROR);
            }
            XmlElement root = xml.DocumentElement;
            if (root == null || root.Name != "prisaBexDocument")
                throw new Exception(DOCUMENT_ERROR);

            PrisaBexDocument d = new PrisaBexDocument();
            NPVersion version = new NPVersion();
            if (!version.FromString(root.GetAttribute("version")))
                throw new Exception(DOCUMENT_ERROR);
            d.dwgVersion = version;
            // A null lastPipeIdentifier was never written, so an absent attribute keeps the new
            // document's default.
            if (root.HasAttribute("lastPipeIdentifier"))
                d.lastPipeIdentifier = root.GetAttribute("lastPipeIdentifier");

            // SelectSingleNode with a bare name finds a direct child. A missing section leaves
            // that part of the document at its defaults.
            XmlElement elem = (XmlElement)root.SelectSingleNode("gasSupplyOptions");
            if (elem != null)
                d.docOptions.copyInXMLData(elem);
            elem = (XmlElement)root.SelectSingleNode("sizingOptions");
            if (elem != null)
                d.sizingOptions.copyInXMLData(elem);
            elem = (XmlElement)root.SelectSingleNode("designInformation");
            if (elem != null)
                d.designAttributions.copyInXMLData(elem);
            elem = (XmlElement)root.SelectSingleNode("displayDefaults");
            if (elem != null)
                d.displayDefaults.copyInXMLData(elem, "displayUnit");

            Dictionary<UInt64, TPBaseObject> bySerial = new Dictionary<UInt64, TPBaseObject>();
            XmlNode objects = root.SelectSingleNode("objects");
            if (objects != null)
            {
                foreach (XmlNode node in objects.ChildNodes)
                {
                    XmlElement objElem = node as XmlElement;
                    if (objElem == null)
                        continue;
                    TPBaseObject obj = newObjectOfType(objElem.GetAttribute("type"), d);
                    if (!obj.copyInXMLData(objElem))
                        throw new Exception(DOCUMENT_ERROR);
                    d.tracObjects.Add(obj);
                    // A repeated serial replaces the earlier entry in bySerial, while both objects
                    // stay in tracObjects.
                    bySerial[obj.serial] = obj;
                    d.continueSerialsAbove(obj.serial);
                }
            }

            // Links are resolved only after every object is loaded, because a connection can point
            // to an object that appears later in the file.
            foreach (TPBaseObject obj in d.tracObjects)
            {
                foreach (TPConnectionPoint cp in obj.connectionPoints)
                {
                    ulong linkSerial;
                    int linkIndex;
                    if (cp.getLinks(out linkSerial, out linkIndex))
                        cp.linkedTo = objectWithSerial(bySerial, linkSerial).connectionPoints[linkIndex];
                }
                // A serial of 0 means the object has no pressure source.
                if (obj.pressureSourceSerial != 0)
                    obj.pressureSource = objectWithSerial(bySerial, obj.pressureSourceSerial);
            }
            return d;
        }

        static XmlElement addChild(XmlDocument xml, XmlElement parent, string name)
        {
            XmlElement child = xml.CreateElement(name);
            parent.AppendChild(child);
            return child;
        }

        static TPBaseObject objectWithSerial(Dictionary<UInt64, TPBaseObject> bySerial, UInt64 serial)
        {
            TPBaseObject obj;
            if (!bySerial.TryGetValue(serial, out obj))
                throw new Exception(DOCUMENT_ERROR);
            return obj;
        }

        /// <summary>
        /// Makes an empty object for a dwgObjectTypename read from a file.
        /// </summary>
        static TPBaseObject newObjectOfType(string type, PrisaBexDocument d)
        {
            // Each case string must match the type attribute that the matching object writes when
            // saved. Any other value, including a missing attribute (""), throws DOCUMENT_ERROR.
            switch (type)
            {
                case "pipe":
                    return new TPPipeObject(d);
                case "appliance":
                    return new TPApplianceObject(d);
                case "joint":
                    return new TPPipeFittingObject(d);
                case "BOMGrid":
                    return new TPPipeBOMGrid(d, new Point3D(0, 0, 0));
                case "SOPLReport":
                    return new TPPipeSOPLGrid(d, new Point3D(0, 0, 0));
                case "engTitleBlock":
                    return new TPEngTitleBlock(d, new Point3D(0, 0, 0));
                case "dwgLabel":
                    return new TPDwgLabel(d, new Point3D(0, 0, 0));
                default:
                    throw new Exception(DOCUMENT_ERROR);
            }
        }
    }
}
