using System;

namespace NP3D
{
    /// <summary>
    /// A point on the screen, in window pixels.
    /// </summary>
    public class Point2D : ICloneable
    {
        public float x { get; set; }
        public float y { get; set; }

        public Point2D(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public object Clone()
        {
            return new Point2D(x, y);
        }

        /// <summary>
        /// Rounded to the nearest pixel.
        /// </summary>
        public System.Drawing.Point asPoint
        {
            get { return new System.Drawing.Point((int)Math.Round(x), (int)Math.Round(y)); }
        }
    }
}
