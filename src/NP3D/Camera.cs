namespace NP3D
{
    /// <summary>
    /// Orthographic view of the drawing: screen = world * zoom + offset, in x and y; z plays no
    /// part.
    /// </summary>
    public class Camera
    {
        /// <summary>
        /// A new drawing shows 10 world units per screen pixel.
        /// </summary>
        public static float DEFAULT_ZOOM = 0.1f;

        public Point2D offset { get; set; }
        public float zoom { get; set; }

        public Camera()
        {
            offset = new Point2D(0, 0);
            zoom = DEFAULT_ZOOM;
        }

        public Point2D point2DFromPoint3D(Point3D p)
        {
            return new Point2D(p.x * zoom + offset.x, p.y * zoom + offset.y);
        }

        /// <summary>
        /// The exact inverse of point2DFromPoint3D, on the plane at z.
        /// </summary>
        public Point3D point3DBackFromPoint2D(Point2D p, float z)
        {
            return new Point3D((p.x - offset.x) / zoom, (p.y - offset.y) / zoom, z);
        }

        /// <summary>
        /// World-to-screen factor at a point; the same everywhere in this orthographic view.
        /// </summary>
        public float displayScaling(Point3D at)
        {
            return zoom;
        }
    }
}
