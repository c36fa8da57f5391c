/*
 * Models one named, coloured 3D axis as a line that always starts at the origin and ends at the
 * given point; endPoint reads that end back from the line.
 */
using System.Drawing;
using NP3D;

namespace PrisaBex
{
    public class TP3Axis
    {
        // Attributes
        public NP3D.Line3D axisLine;
        public Color axisColor;
        public string   axisName;

        // Constructor
        public TP3Axis(NP3D.Point3D itsEndPoint, Color itsColor, string itsName)
        {
            axisLine = new Line3D(new Point3D(0,0,0), itsEndPoint);
            axisColor = itsColor;
            axisName  = itsName;
        }

        public Point3D endPoint
        {
            get { return axisLine.endPt; }
        }
    }
}
