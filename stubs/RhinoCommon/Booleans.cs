// Stand-in for Rhino's brep booleans, boolean splits and plane sections, which Rhino3dm lacks, for
// breps with planar faces and straight edges: a plane cuts each face between the points where its
// loops cross the plane; a face is cut into its parts inside and outside a closed brep by that
// brep's section in the face's plane (planar curve booleans), and the parts are joined into the
// pieces. Curved faces are not cut, and a section's loops are taken as apart from each other (the
// simplified form).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Intersect;

namespace Rhino.Geometry
{
    public static class BooleanStandIn
    {
        /// <summary>Where the plane cuts the brep: across each planar face, between the points where its loops cross the plane, joined.</summary>
        private static Curve[] Section(Brep brep, Plane plane, double tolerance)
        {
            var pieces = new List<Curve>();
            foreach (var face in brep.Faces)
            {
                if (!face.TryGetPlane(out Plane own, tolerance) || !Intersection.PlanePlane(own, plane, out Line axis)) continue;
                var ts = new List<double>();
                foreach (var loop in face.Loops.Select(l => l.Trims.Where(t => t.Edge != null).Select(t => t.StartVertex.Location).ToList()))
                    for (int i = 0; i < loop.Count; i++)
                    {
                        Point3d p = loop[i], q = loop[(i + 1) % loop.Count];
                        double dp = plane.DistanceTo(p), dq = plane.DistanceTo(q);
                        if ((dp < 0) != (dq < 0)) ts.Add(axis.ClosestParameter(p + (q - p) * (dp / (dp - dq))));
                    }
                ts.Sort();
                for (int k = 0; k + 1 < ts.Count; k += 2)
                    if (axis.PointAt(ts[k]).DistanceTo(axis.PointAt(ts[k + 1])) > tolerance) pieces.Add(new LineCurve(axis.PointAt(ts[k]), axis.PointAt(ts[k + 1])));
            }
            return pieces.Count == 0 ? new Curve[0] : Curve.JoinCurves(pieces, tolerance);
        }

        /// <summary>The planar face's parts inside and outside the closed brep, facing as the face does.</summary>
        private static (List<Brep> inside, List<Brep> outside) Parts(BrepFace face, Brep solid, double tolerance)
        {
            var inside = new List<Brep>(); var outside = new List<Brep>();
            if (!face.TryGetPlane(out Plane plane, tolerance)) { outside.Add(face.DuplicateFace(false)); return (inside, outside); }
            var section = Section(solid, plane, tolerance).Where(c => c.IsClosed).ToList();
            if (section.Count == 0) { outside.Add(face.DuplicateFace(false)); return (inside, outside); }
            var outer = face.OuterLoop.To3dCurve();
            var holes = face.Loops.Where(l => l.LoopType == BrepLoopType.Inner).Select(l => l.To3dCurve()).ToList();
            var normal = BrepTrimStandIn.Outward(face, tolerance);
            void Add(List<Brep> to, IEnumerable<Curve> loops)
            {
                foreach (var piece in Brep.CreatePlanarBreps(loops.ToList(), tolerance) ?? new Brep[0])
                {
                    BrepTrimStandIn.Facing(piece, normal, tolerance);
                    to.Add(piece);
                }
            }
            Add(outside, Curve.CreateBooleanDifference(outer, section.Concat(holes), tolerance));
            foreach (var s in section)
                foreach (var shared in Curve.CreateBooleanIntersection(outer, s, tolerance))
                    Add(inside, holes.Count == 0 ? new[] { shared } : Curve.CreateBooleanDifference(shared, holes, tolerance));
            return (inside, outside);
        }

        /// <summary>The brep's faces' parts inside and outside the other brep.</summary>
        private static (List<Brep> inside, List<Brep> outside) Parts(Brep brep, Brep other, double tolerance)
        {
            var parts = brep.Faces.Select(f => Parts(f, other, tolerance)).ToList();
            return (parts.SelectMany(p => p.inside).ToList(), parts.SelectMany(p => p.outside).ToList());
        }

        private static Brep Joined(IEnumerable<Brep> pieces, double tolerance) => Brep.JoinBreps(pieces, tolerance)?.FirstOrDefault();

        private static List<Brep> Flipped(IEnumerable<Brep> pieces) => pieces.Select(p => { var f = p.DuplicateBrep(); f.Flip(); return f; }).ToList();

        /// <summary>The brep less the cutter and the brep within it, each closed by the cutter's part inside it; the brep alone when they do not cross.</summary>
        private static Brep[] Split(Brep brep, Brep cutter, double tolerance)
        {
            var (aIn, aOut) = Parts(brep, cutter, tolerance);
            if (aIn.Count == 0 || aOut.Count == 0) return new[] { brep };
            var bIn = Parts(cutter, brep, tolerance).inside;
            return new[] { Joined(aOut.Concat(Flipped(bIn)), tolerance), Joined(aIn.Concat(bIn), tolerance) }.Where(b => b != null).ToArray();
        }

        extension(Brep)
        {
            /// <summary>Each brep of the first set cut by every cutter in turn into its pieces outside and inside it.</summary>
            public static Brep[] CreateBooleanSplit(IEnumerable<Brep> firstBrep, IEnumerable<Brep> secondBrep, double tolerance)
            {
                var cutters = secondBrep.Where(b => b != null).ToList();
                return firstBrep.Where(b => b != null).SelectMany(b => cutters.Aggregate(new[] { b }, (pieces, c) => pieces.SelectMany(p => Split(p, c, tolerance)).ToArray())).ToArray();
            }

            /// <summary>The breps merged where they overlap: the parts of each outside the other joined; breps that do not meet stay apart.</summary>
            public static Brep[] CreateBooleanUnion(IEnumerable<Brep> breps, double tolerance)
            {
                var result = new List<Brep>();
                foreach (var b in breps.Where(b => b != null))
                {
                    var current = b;
                    for (int i = result.Count - 1; i >= 0; i--)
                    {
                        var (aIn, aOut) = Parts(result[i], current, tolerance);
                        if (aIn.Count == 0) continue;
                        current = Joined(aOut.Concat(Parts(current, result[i], tolerance).outside), tolerance);
                        result.RemoveAt(i);
                    }
                    result.Add(current);
                }
                return result.ToArray();
            }

            /// <summary>
            /// Closed breps cut by the planes of the planar open breps (caps) among them that lie
            /// inside them, each plane once (each piece closed by its section); with no such pair,
            /// the breps joined.
            /// </summary>
            public static Brep[] CreateSolid(IEnumerable<Brep> breps, double tolerance)
            {
                var list = breps.Where(b => b != null).ToList();
                var closed = list.Where(b => b.IsSolid).ToList();
                var caps = list.Where(b => !b.IsSolid && b.Faces.Count == 1 && b.Faces[0].TryGetPlane(out _, tolerance)).ToList();
                if (closed.Count == 0 || caps.Count == 0) return Brep.JoinBreps(list, tolerance) ?? new Brep[0];
                List<Plane> Inside(Brep solid)
                {
                    var planes = new List<Plane>();
                    foreach (var cap in caps)
                    {
                        var centre = AreaMassProperties.Compute(cap)?.Centroid ?? Point3d.Unset;
                        if (!centre.IsValid || !solid.IsPointInside(centre, tolerance, true)) continue;
                        cap.Faces[0].TryGetPlane(out Plane plane, tolerance);
                        if (!planes.Any(q => q.ZAxis.IsParallelTo(plane.ZAxis) != 0 && Math.Abs(q.DistanceTo(plane.Origin)) <= tolerance)) planes.Add(plane);
                    }
                    return planes;
                }
                return closed.SelectMany(c => Inside(c).Aggregate(new[] { c }, (pieces, plane) => pieces.SelectMany(p =>
                {
                    // The half-space under the plane, as a box well past the brep.
                    var box = p.GetBoundingBox(true);
                    double r = 10 * (box.Diagonal.Length + box.Center.DistanceTo(plane.Origin) + 1);
                    return Split(p, new Box(plane, new Interval(-r, r), new Interval(-r, r), new Interval(-r, 0)).ToBrep(), tolerance);
                }).ToArray())).ToArray();
            }
        }

        extension(Intersection)
        {
            /// <summary>Where the plane cuts the brep, as joined curves (no single points).</summary>
            public static bool BrepPlane(Brep brep, Plane plane, double tolerance, out Curve[] intersectionCurves, out Point3d[] intersectionPoints)
            {
                intersectionCurves = brep == null ? new Curve[0] : Section(brep, plane, tolerance);
                intersectionPoints = new Point3d[0];
                return brep != null;
            }
        }
    }
}
