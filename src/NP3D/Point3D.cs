using System;
using System.Globalization;
using System.Xml;

namespace NP3D
{
    /// <summary>
    /// A point in drawing (world) units. A class, so callers can change x, y and z through the
    /// properties of the objects that hold it.
    /// </summary>
    public class Point3D : ICloneable
    {
        /// <summary>
        /// Two points closer than this in every axis are the same point for matchPoint.
        /// </summary>
        public static float MATCH_TOLERANCE = 0.01f;

        public float x { get; set; }
        public float y { get; set; }
        public float z { get; set; }

        public Point3D(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public object Clone()
        {
            return new Point3D(x, y, z);
        }

        public bool matchPoint(Point3D other)
        {
            return Math.Abs(x - other.x) < MATCH_TOLERANCE && Math.Abs(y - other.y) < MATCH_TOLERANCE &&
                Math.Abs(z - other.z) < MATCH_TOLERANCE;
        }

        public float distanceTo(Point3D other)
        {
            float dx = x - other.x, dy = y - other.y, dz = z - other.z;
            return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        /// <summary>
        /// Writes the coordinates as attributes of elem itself; copyInXMLData reads them back.
        /// </summary>
        public void attributesXmlElement(XmlDocument doc, XmlElement elem)
        {
            elem.SetAttribute("x", x.ToString(CultureInfo.InvariantCulture));
            elem.SetAttribute("y", y.ToString(CultureInfo.InvariantCulture));
            elem.SetAttribute("z", z.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Appends a child named childName that holds the coordinates.
        /// </summary>
        public void createXmlElement(XmlDocument doc, XmlElement parent, string childName)
        {
            XmlElement child = doc.CreateElement(childName);
            attributesXmlElement(doc, child);
            parent.AppendChild(child);
        }

        /// <summary>
        /// A missing coordinate keeps its current value; text that does not parse throws.
        /// </summary>
        public bool copyInXMLData(XmlElement elem)
        {
            if (elem.HasAttribute("x")) x = float.Parse(elem.GetAttribute("x"), CultureInfo.InvariantCulture);
            if (elem.HasAttribute("y")) y = float.Parse(elem.GetAttribute("y"), CultureInfo.InvariantCulture);
            if (elem.HasAttribute("z")) z = float.Parse(elem.GetAttribute("z"), CultureInfo.InvariantCulture);
            return true;
        }
    }
}
