// Stand-in for the SquishyXMorphs plug-in's twisted box: the eight corners of a box whose faces
// may be twisted, held as Grasshopper data.
using System.Linq;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace SquishyXMorphs
{
    public class GH_TwistedBox : GH_GeometricGoo<Point3d[]>
    {
        public GH_TwistedBox() : base(new Point3d[8]) { }
        public GH_TwistedBox(Point3d[] corners) : base(corners.ToArray()) { }

        /// <summary>Sets the corner at the index (0 to 7).</summary>
        public void Corner(int index, Point3d point) => m_value[index] = point;

        public override string TypeName => "Twisted Box";
        public override BoundingBox Boundingbox => new BoundingBox(m_value);
        public override string ToString() => "Twisted Box (" + string.Join(", ", m_value.Select(p => p.ToString())) + ")";
    }
}
