// Stand-in for RhinoCommon's mesh primitives (boxes, planes, spheres, cylinders, cones, tori),
// which Rhino3dm lacks: quad grids over each shape's parameters, triangles at poles and apexes.
// Pipes are rings round the curve's frames.
using System;
using System.Linq;

namespace Rhino.Geometry
{
    /// <summary>
    /// Builds primitive meshes by sampling each shape's parameters on a grid of quads, with
    /// triangle fans at poles, apexes and pipe ends and optional quad caps on cylinders; each
    /// builder that returns a mesh finishes through Done, which merges coincident vertices and
    /// computes vertex and face normals. Pipes sweep a ring round the curve's perpendicular frames,
    /// and the ico and quad spheres push subdivided solids out onto the sphere.
    /// </summary>
    public enum MeshPipeCapStyle { None = 0, Flat = 1, Box = 2, Dome = 3 }

    public static class MeshPrimitives
    {
        /// <summary>A grid of (nu+1) x (nv+1) points of f, quads between; wrapU joins the last column to the first.</summary>
        private static Mesh Grid(Func<double, double, Point3d> f, int nu, int nv, bool wrapU)
        {
            var m = new Mesh();
            int cols = wrapU ? nu : nu + 1;
            for (int j = 0; j <= nv; j++) for (int i = 0; i < cols; i++) m.Vertices.Add(f((double)i / nu, (double)j / nv));
            for (int j = 0; j < nv; j++)
                for (int i = 0; i < nu; i++)
                {
                    int a = j * cols + i, b = j * cols + (i + 1) % cols, c = (j + 1) * cols + (i + 1) % cols, d = (j + 1) * cols + i;
                    m.Faces.AddFace(a, b, c, d);
                }
            return m;
        }

        /// <summary>A fan of triangles from the centre to a ring of points (reversed turns the faces).</summary>
        private static Mesh Fan(Point3d centre, Func<double, Point3d> ring, int n, bool reversed)
        {
            var m = new Mesh();
            m.Vertices.Add(centre);
            for (int i = 0; i < n; i++) m.Vertices.Add(ring((double)i / n));
            for (int i = 0; i < n; i++) { int a = 1 + i, b = 1 + (i + 1) % n; if (reversed) m.Faces.AddFace(0, b, a); else m.Faces.AddFace(0, a, b); }
            return m;
        }

        /// <summary>
        /// A cap over the ring: with quads asked for and an even count, one quad for four points,
        /// else quads from the centre over two segments each; otherwise a fan of triangles.
        /// </summary>
        private static Mesh Cap(Point3d centre, Func<double, Point3d> ring, int n, bool reversed, bool quads)
        {
            if (!quads || n % 2 == 1) return Fan(centre, ring, n, reversed);
            var m = new Mesh();
            if (n == 4)
            {
                for (int i = 0; i < 4; i++) m.Vertices.Add(ring(i / 4.0));
                if (reversed) m.Faces.AddFace(0, 3, 2, 1); else m.Faces.AddFace(0, 1, 2, 3);
                return m;
            }
            m.Vertices.Add(centre);
            for (int i = 0; i < n; i++) m.Vertices.Add(ring((double)i / n));
            for (int i = 0; i < n; i += 2) { int a = 1 + i, b = 1 + (i + 1) % n, c = 1 + (i + 2) % n; if (reversed) m.Faces.AddFace(0, c, b, a); else m.Faces.AddFace(0, a, b, c); }
            return m;
        }

        private static Mesh Done(Mesh m)
        {
            m.Vertices.CombineIdentical(true, true);
            m.Normals.ComputeNormals();
            m.FaceNormals.ComputeFaceNormals();
            return m;
        }

        extension(Mesh)
        {
            /// <summary>
            /// Rings of the given segments round the curve's perpendicular frames, accuracy rings
            /// along each interval (the whole curve when none); caps fan to the end centres, a dome
            /// cap to a point one radius past the end.
            /// </summary>
            public static Mesh CreateFromCurvePipe(Curve curve, double radius, int segments, int accuracy, MeshPipeCapStyle capType, bool faceted, System.Collections.Generic.IEnumerable<Interval> intervals)
            {
                if (curve == null || radius <= 0 || segments < 3) return null;
                var pieces = intervals?.ToList() ?? new System.Collections.Generic.List<Interval>();
                if (pieces.Count == 0) pieces.Add(curve.Domain);
                // In this stub, accuracy is only the number of rings along each interval, with at
                // least two, and faceted is never read; in RhinoCommon, accuracy is a 0 to 100
                // setting, not a ring count.
                int along = Math.Max(2, accuracy);
                var m = new Mesh();
                foreach (var piece in pieces)
                {
                    Func<double, Plane> frame = v => { curve.PerpendicularFrameAt(piece.ParameterAt(v), out Plane f); return f; };
                    Func<Plane, double, Point3d> ring = (f, u) => f.Origin + radius * (Math.Cos(2 * Math.PI * u) * f.XAxis + Math.Sin(2 * Math.PI * u) * f.YAxis);
                    m.Append(Grid((u, v) => ring(frame(v), u), segments, along, true));
                    if (capType == MeshPipeCapStyle.None || curve.IsClosed) continue;
                    double bulge = capType == MeshPipeCapStyle.Dome ? radius : 0;
                    Plane f0 = frame(0), f1 = frame(1);
                    m.Append(Fan(f0.Origin - bulge * f0.ZAxis, u => ring(f0, u), segments, true));
                    m.Append(Fan(f1.Origin + bulge * f1.ZAxis, u => ring(f1, u), segments, false));
                }
                return Done(m);
            }

            public static Mesh CreateFromPlane(Plane plane, Interval xInterval, Interval yInterval, int xCount, int yCount)
            {
                if (xCount < 1 || yCount < 1) return null;
                return Done(Grid((u, v) => plane.PointAt(xInterval.ParameterAt(u), yInterval.ParameterAt(v)), xCount, yCount, false));
            }

            public static Mesh CreateFromBox(Box box, int xCount, int yCount, int zCount)
            {
                if (xCount < 1 || yCount < 1 || zCount < 1) return null;
                var c = box.GetCorners();
                Func<Point3d, Point3d, Point3d, Point3d, int, int, Mesh> side = (o, a, b, _, nu, nv) => Grid((u, v) => o + (a - o) * u + (b - o) * v, nu, nv, false);
                var m = new Mesh();
                m.Append(side(c[0], c[3], c[1], c[0], yCount, xCount));
                m.Append(side(c[4], c[5], c[7], c[4], xCount, yCount));
                m.Append(side(c[0], c[1], c[4], c[0], xCount, zCount));
                m.Append(side(c[1], c[2], c[5], c[1], yCount, zCount));
                m.Append(side(c[2], c[3], c[6], c[2], xCount, zCount));
                m.Append(side(c[3], c[0], c[7], c[3], yCount, zCount));
                return Done(m);
            }

            public static Mesh CreateFromSphere(Sphere sphere, int xCount, int yCount)
            {
                if (xCount < 3 || yCount < 2) return null;
                var p = sphere.EquatorialPlane; double r = sphere.Radius;
                Func<double, double, Point3d> at = (u, v) => { double a = 2 * Math.PI * u, b = Math.PI * (v - 0.5); return p.Origin + r * (Math.Cos(b) * (Math.Cos(a) * p.XAxis + Math.Sin(a) * p.YAxis) + Math.Sin(b) * p.ZAxis); };
                var m = new Mesh();
                if (yCount > 2) m.Append(Grid((u, v) => at(u, (1 + v * (yCount - 2)) / yCount), xCount, yCount - 2, true));
                m.Append(Fan(p.Origin - r * p.ZAxis, u => at(u, 1.0 / yCount), xCount, true));
                m.Append(Fan(p.Origin + r * p.ZAxis, u => at(u, (yCount - 1.0) / yCount), xCount, false));
                return Done(m);
            }

            public static Mesh CreateFromCylinder(Cylinder cylinder, int vertical, int around, bool capBottom, bool capTop, bool circumscribe, bool quadCaps)
            {
                if (vertical < 1 || around < 3) return null;
                var circle = cylinder.CircleAt(cylinder.Height1);
                double r = circumscribe ? circle.Radius / Math.Cos(Math.PI / around) : circle.Radius;
                var p = circle.Plane; double h = cylinder.Height2 - cylinder.Height1;
                Func<double, double, Point3d> at = (u, v) => p.Origin + r * (Math.Cos(2 * Math.PI * u) * p.XAxis + Math.Sin(2 * Math.PI * u) * p.YAxis) + h * v * p.ZAxis;
                var m = Grid(at, around, vertical, true);
                if (capBottom) m.Append(Cap(p.Origin, u => at(u, 0), around, true, quadCaps));
                if (capTop) m.Append(Cap(p.Origin + h * p.ZAxis, u => at(u, 1), around, false, quadCaps));
                return Done(m);
            }

            public static Mesh CreateFromCylinder(Cylinder cylinder, int vertical, int around) => Mesh.CreateFromCylinder(cylinder, vertical, around, cylinder.IsFinite, cylinder.IsFinite, false, false);

            public static Mesh CreateFromCone(Cone cone, int vertical, int around, bool solid)
            {
                if (vertical < 1 || around < 3) return null;
                var p = cone.Plane; double r = cone.Radius, h = cone.Height;
                Func<double, double, Point3d> at = (u, v) => p.Origin + (1 - v) * r * (Math.Cos(2 * Math.PI * u) * p.XAxis + Math.Sin(2 * Math.PI * u) * p.YAxis) + h * (1 - v) * p.ZAxis;
                var m = new Mesh();
                if (vertical > 1) m.Append(Grid((u, v) => at(u, v * (vertical - 1) / vertical), around, vertical - 1, true));
                m.Append(Fan(p.Origin, u => at(u, (vertical - 1.0) / vertical), around, false));
                if (solid) m.Append(Fan(p.Origin + h * p.ZAxis, u => at(u, 0), around, true));
                return Done(m);
            }

            public static Mesh CreateFromTorus(Torus torus, int vertical, int around)
            {
                if (vertical < 3 || around < 3) return null;
                var p = torus.Plane; double R = torus.MajorRadius, r = torus.MinorRadius;
                return Done(Grid((u, v) =>
                {
                    double a = 2 * Math.PI * u, b = 2 * Math.PI * v;
                    var radial = Math.Cos(a) * p.XAxis + Math.Sin(a) * p.YAxis;
                    return p.Origin + (R + r * Math.Cos(b)) * radial + r * Math.Sin(b) * p.ZAxis;
                }, around, vertical, true).Let(m => { CloseSeam(m, around, vertical); return m; }));
            }

            /// <summary>An icosahedron, each triangle split in four per subdivision, pushed out to the sphere.</summary>
            public static Mesh CreateIcoSphere(Sphere sphere, int subdivisions)
            {
                double t = (1 + Math.Sqrt(5)) / 2;
                var v = new[] { new Vector3d(-1, t, 0), new Vector3d(1, t, 0), new Vector3d(-1, -t, 0), new Vector3d(1, -t, 0), new Vector3d(0, -1, t), new Vector3d(0, 1, t), new Vector3d(0, -1, -t), new Vector3d(0, 1, -t), new Vector3d(t, 0, -1), new Vector3d(t, 0, 1), new Vector3d(-t, 0, -1), new Vector3d(-t, 0, 1) }.ToList();
                var f = new[] { 0, 11, 5, 0, 5, 1, 0, 1, 7, 0, 7, 10, 0, 10, 11, 1, 5, 9, 5, 11, 4, 11, 10, 2, 10, 7, 6, 7, 1, 8, 3, 9, 4, 3, 4, 2, 3, 2, 6, 3, 6, 8, 3, 8, 9, 4, 9, 5, 2, 4, 11, 6, 2, 10, 8, 6, 7, 9, 8, 1 };
                var tris = Enumerable.Range(0, f.Length / 3).Select(i => new[] { v[f[3 * i]], v[f[3 * i + 1]], v[f[3 * i + 2]] }).ToList();
                for (int s = 0; s < subdivisions; s++)
                    tris = tris.SelectMany(x => { var ab = (x[0] + x[1]) / 2; var bc = (x[1] + x[2]) / 2; var ca = (x[2] + x[0]) / 2; return new[] { new[] { x[0], ab, ca }, new[] { ab, x[1], bc }, new[] { ca, bc, x[2] }, new[] { ab, bc, ca } }; }).ToList();
                return Sphered(tris, sphere);
            }

            /// <summary>A cube of 2^n by 2^n quads a side, pushed out to the sphere.</summary>
            public static Mesh CreateQuadSphere(Sphere sphere, int subdivisions)
            {
                int n = 1 << Math.Max(0, subdivisions);
                var cube = Mesh.CreateFromBox(new Box(new BoundingBox(new Point3d(-1, -1, -1), new Point3d(1, 1, 1))), n, n, n);
                for (int i = 0; i < cube.Vertices.Count; i++)
                {
                    var d = new Vector3d(cube.Vertices[i]); d.Unitize();
                    cube.Vertices.SetVertex(i, sphere.Center + d * sphere.Radius);
                }
                return Done(cube);
            }
        }

        private static T Let<T>(this T value, Func<T, T> f) => f(value);

        /// <summary>Joins the last row of a grid wrapped in u to its first, closing it in v too.</summary>
        private static void CloseSeam(Mesh m, int nu, int nv)
        {
            var faces = Enumerable.Range(0, m.Faces.Count).Select(i => m.Faces[i]).ToList();
            m.Faces.Clear();
            int top = nv * nu;
            foreach (var f in faces) m.Faces.AddFace(f.A >= top ? f.A - top : f.A, f.B >= top ? f.B - top : f.B, f.C >= top ? f.C - top : f.C, f.D >= top ? f.D - top : f.D);
            m.Vertices.CullUnused();
        }

        private static Mesh Sphered(System.Collections.Generic.List<Vector3d[]> tris, Sphere sphere)
        {
            var m = new Mesh();
            foreach (var t in tris)
            {
                int a = m.Vertices.Count;
                foreach (var p in t) { var d = p; d.Unitize(); m.Vertices.Add(sphere.Center + d * sphere.Radius); }
                m.Faces.AddFace(a, a + 1, a + 2);
            }
            return Done(m);
        }
    }
}
