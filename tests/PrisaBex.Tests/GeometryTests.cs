using System.Xml;
using NP3D;
using PrisaBex;
using Xunit;

namespace PrisaBex.Tests
{
    public class GeometryTests
    {
        [Fact]
        public void CameraProjectsAndComesBack()
        {
            Camera c = new Camera();
            c.zoom = 0.25f;
            c.offset = new Point2D(40, -12);
            Point3D world = new Point3D(100, 200, 0);
            Point2D screen = c.point2DFromPoint3D(world);
            Assert.Equal(65f, screen.x);
            Assert.Equal(38f, screen.y);
            Point3D back = c.point3DBackFromPoint2D(screen, 0f);
            Assert.True(back.matchPoint(world));
            Assert.Equal(c.zoom, c.displayScaling(world));
        }

        [Fact]
        public void PointSurvivesXmlRoundTrip()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("root");
            doc.AppendChild(root);
            new Point3D(1.5f, -2.25f, 3f).createXmlElement(doc, root, "placePt");
            Point3D read = new Point3D(0, 0, 0);
            read.copyInXMLData((XmlElement)root.SelectSingleNode("placePt"));
            Assert.Equal(1.5f, read.x);
            Assert.Equal(-2.25f, read.y);
            Assert.Equal(3f, read.z);
        }

        [Fact]
        public void VersionsParseAndOrder()
        {
            NPVersion v = new NPVersion();
            Assert.True(v.FromString("1.2.10"));
            Assert.Equal("1.2.10", v.ToString());
            Assert.True(v.Compare(new NPVersion("1.2.9")) > 0);
            Assert.True(new NPVersion("1.0").Compare(new NPVersion("1.0.0")) == 0);
            Assert.True(((NPVersion)v.Clone()).Compare(v) == 0);
            Assert.False(v.FromString("1.x.0"));
            Assert.Equal("1.2.10", v.ToString());
        }
    }
}
