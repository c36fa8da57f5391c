/*
 * A line segment between two world points, held by reference, not copied.
 */
namespace NP3D
{
    public class Line3D
    {
        public Point3D startPt { get; set; }
        public Point3D endPt { get; set; }

        public Line3D(Point3D start, Point3D end)
        {
            startPt = start;
            endPt = end;
        }
    }
}
