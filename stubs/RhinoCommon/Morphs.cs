// Stand-in for RhinoCommon space morphs that Rhino3dm lacks. A morph moves each control point of
// the geometry (the simplified form of Rhino's morph).
using System;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.Geometry
{
    public static class SpaceMorphStandIn
    {
        extension(SpaceMorph morph)
        {
            /// <summary>Morphs the geometry in place; false for a kind it can't move.</summary>
            public bool Morph(GeometryBase geometry)
            {
                switch (geometry)
                {
                    case NurbsCurve nc:
                        for (int i = 0; i < nc.Points.Count; i++)
                        {
                            var cp = nc.Points[i];
                            nc.Points.SetPoint(i, morph.MorphPoint(cp.Location), cp.Weight);
                        }
                        return true;
                    case PolylineCurve pc:
                        for (int i = 0; i < pc.PointCount; i++) pc.SetPoint(i, morph.MorphPoint(pc.Point(i)));
                        return true;
                    case LineCurve lc:
                        lc.Line = new Line(morph.MorphPoint(lc.Line.From), morph.MorphPoint(lc.Line.To));
                        return true;
                    case Point pt:
                        pt.Location = morph.MorphPoint(pt.Location);
                        return true;
                    case Mesh m:
                        for (int i = 0; i < m.Vertices.Count; i++) m.Vertices.SetVertex(i, morph.MorphPoint(m.Vertices[i]));
                        return true;
                    default:
                        return false;
                }
            }
        }
    }
}

namespace Rhino.Geometry.Morphs
{
    /// <summary>
    /// Flows space along curve0 onto curve1: a point's distance along curve0 and its offset in the
    /// perpendicular frame there are carried to the same share of curve1 (or the same length, when
    /// stretching is prevented) and the same offset in curve1's frame.
    /// </summary>
    public class FlowSpaceMorph : SpaceMorph
    {
        private readonly Curve _from, _to;
        private readonly bool _preventStretching;
        public FlowSpaceMorph(Curve curve0, Curve curve1, bool preventStretching)
        {
            _from = curve0; _to = curve1; _preventStretching = preventStretching;
        }
        /// <summary>The same flow with either curve taken in the reverse direction.</summary>
        public FlowSpaceMorph(Curve curve0, Curve curve1, bool reverseCurve0, bool reverseCurve1, bool preventStretching)
            : this(Reversed(curve0, reverseCurve0), Reversed(curve1, reverseCurve1), preventStretching) { }
        private static Curve Reversed(Curve c, bool reverse)
        {
            if (!reverse) return c;
            c = c.DuplicateCurve(); c.Reverse(); return c;
        }

        public override Point3d MorphPoint(Point3d point)
        {
            double t = CurveStandIn.ClosestParameter(_from, point);
            _from.PerpendicularFrameAt(t, out Plane f0);
            f0.ClosestParameter(point, out double x, out double y);
            double along = _from.Trim(_from.Domain.T0, t)?.GetLength() ?? 0;
            double len0 = _from.GetLength(), len1 = _to.GetLength();
            double target = _preventStretching ? along : (len0 > 0 ? along / len0 * len1 : 0);
            double t1 = CurveStandIn.ParameterAtLength(_to, target);
            _to.PerpendicularFrameAt(t1, out Plane f1);
            return f1.PointAt(x, y);
        }
    }

    /// <summary>
    /// Swirls space about the plane's normal through its origin: a point within radius0 of the
    /// axis turns by the whole angle, one past radius1 stays, and the turn falls off linearly
    /// between the two.
    /// </summary>
    public class MaelstromSpaceMorph : SpaceMorph
    {
        private readonly Plane _plane;
        private readonly double _radius0, _radius1, _angle;
        public MaelstromSpaceMorph(Plane plane, double radius0, double radius1, double angle)
        {
            _plane = plane; _radius0 = radius0; _radius1 = radius1; _angle = angle;
        }

        public override Point3d MorphPoint(Point3d point)
        {
            _plane.ClosestParameter(point, out double u, out double v);
            double r = Math.Sqrt(u * u + v * v);
            double t = _radius1 == _radius0 ? (r <= _radius0 ? 0 : 1) : Math.Max(0, Math.Min(1, (r - _radius0) / (_radius1 - _radius0)));
            point.Transform(Transform.Rotation(_angle * (1 - t), _plane.ZAxis, _plane.Origin));
            return point;
        }
    }
}
