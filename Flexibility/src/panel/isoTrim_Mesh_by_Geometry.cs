/*
 * Refines a mesh over a set number of passes, deciding face by face from the distance between the
 * face centre and the nearest attractor point or curve. SolveInstance reads the inputs and turns
 * the attractor goo into RhinoCommon geometry. RunScript then feeds each pass's mesh into the next
 * pass. In each pass a face is either copied unchanged or replaced by one quad per corner meeting
 * at its centre, chosen by comparing its normalised distance with a threshold that rises from 1/l
 * to 1. Vertex colours are carried along and averaged, and the last pass's mesh is the output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using System.Drawing;
using Flexibility.Properties;

namespace Flexibility.panel
{
    public class isoTrim_Mesh_by_Geometry : GH_Component
    {
        public isoTrim_Mesh_by_Geometry()
          : base("isoTrim Mesh by Geometry", "isoTrimMesh",
           "Flexibility\n\n Isotrim Mesh by Geometry List by minimum Distance from Attractor Geometry (Advance) +",
          "Flexibility", "Panel")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.senary;


        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Base mesh to subdivide", GH_ParamAccess.item);
            pManager.AddIntegerParameter("N", "L", "Subdivision Repeat Loop", GH_ParamAccess.item, 6);
            pManager.AddBooleanParameter("Flip", "F", "If true, invert subdivision rule", GH_ParamAccess.item, false);
            pManager[2].Optional = true;
            pManager.AddIntervalParameter("Distance Range", "R", "Min/Max range of attractor influence", GH_ParamAccess.item, new Interval(1.0, 6.0));
            pManager.AddGeometryParameter("Attractors", "A", "List of attractor geometries (points or curves)", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Result subdivided mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // --- inputs
            Mesh meshToSubdivide = null;
            int iterations = 0;
            bool flipCondition = false;
            Interval distRange = default(Interval);
            var attractorGoo = new List<IGH_GeometricGoo>();
            List<GeometryBase> attractorGeometries = new List<GeometryBase>();

            if (!DA.GetData<Mesh>(0, ref meshToSubdivide)) return;
            if (!DA.GetData<int>(1, ref iterations)) return;
            if (!DA.GetData<bool>(2, ref flipCondition)) return;
            if (!DA.GetData<Interval>(3, ref distRange)) return;
            // Each supported goo type becomes a GeometryBase: circles, rectangles, arcs and lines
            // become NURBS curves, and boxes become Breps. Goo of any other type is dropped. Only
            // points and curves are measured later, so surfaces, meshes, Breps, SubDs, extrusions
            // and boxes are collected but change no distance.
            if (DA.GetDataList(4, attractorGoo))
            {
                  foreach (var goo in attractorGoo)
                  {
                      switch (goo)
                      {
                          case GH_Circle c: attractorGeometries.Add(c.Value.ToNurbsCurve()); break;
                          case GH_Rectangle r: attractorGeometries.Add(r.Value.ToNurbsCurve()); break;
                          case GH_Arc a: attractorGeometries.Add(a.Value.ToNurbsCurve()); break;
                          case GH_Line l: attractorGeometries.Add(l.Value.ToNurbsCurve()); break;
                          case GH_Box b: attractorGeometries.Add(b.Value.ToBrep()); break;
                          case GH_Surface s: attractorGeometries.Add(s.Value); break;
                          case GH_Point p: attractorGeometries.Add(new Rhino.Geometry.Point(p.Value)); break;
                          case GH_Curve c: attractorGeometries.Add(c.Value); break;
                          case GH_Mesh m: attractorGeometries.Add(m.Value); break;
                          case GH_Brep b: attractorGeometries.Add(b.Value); break;
                          case GH_SubD s: attractorGeometries.Add(s.Value); break;
                          case GH_Extrusion e: attractorGeometries.Add(e.Value); break;
                      }
                }
            }

            object A = null;

            RunScript(meshToSubdivide, iterations, flipCondition, distRange, attractorGeometries, ref A);

            DA.SetData(0, A);
        }

        private void RunScript(Mesh m, int l, bool f, Interval distRange, List<GeometryBase> attractors, ref object A)
        {
            if (m == null) return;
            // Works on a copy, so the colours and normals written in pass 1 leave the caller's
            // mesh as it was.
            m = m.DuplicateMesh();

            // meshGroup[k - 1] holds the mesh produced by pass k. Each pass reads the previous
            // entry, and the output is the entry for pass l, so l must be at least 1.
            List<Mesh> meshGroup = new List<Mesh>();
            bool createNewColors = false;
            double distMin = distRange.T0; // RangeMin
            double distMax = distRange.T1; // RangeMax

            for (int loopIteration = 1; loopIteration <= l; loopIteration++)
            {
                // Pass 1 works on a copy of the input mesh, so the grey placeholder colours are
                // written into the copy. Later meshes always carry colours, so only pass 1 can set
                // createNewColors.
                if (loopIteration > 1) m = meshGroup[loopIteration - 2];

                m.FaceNormals.ComputeFaceNormals();
                m.FaceNormals.UnitizeFaceNormals();
                if (m.VertexColors.Count == 0)
                {
                    createNewColors = true;
                    m.VertexColors.CreateMonotoneMesh(Color.FromArgb(100, 100, 100));
                }

                var vertices = m.Vertices;
                var colors = m.VertexColors;
                var faces = m.Faces;
                var newVertices = new List<Point3d>();
                var newFaces = new List<MeshFace>();
                var newVertexColors = new List<Color>();

                for (int i = 0; i < faces.Count; i++)
                {
                    MeshFace face = faces[i];
                    int numCorners = face.IsQuad ? 4 : 3;
                    // Vertices are not shared between faces. Each face appends its own block
                    // starting here, and its new faces index only into that block.
                    int startIndex = newVertices.Count;

                    List<Point3d> cornerTemp = new List<Point3d>();
                    List<Color> colorTemp = new List<Color>();

                    // cornerTemp lists the corners as a ring with one extra entry at each end: the
                    // last corner comes first and the first corner comes last. A quad gives D, A,
                    // B, C, D, A, and a triangle gives C, A, B, C, A. Entries 1 to Count - 2 are
                    // the real corners, and entry e - 1 is always the previous corner.
                    if (face.IsQuad)
                    {
                        cornerTemp.Add(vertices[face.D]);
                        colorTemp.Add(colors[face.D]);
                    }
                    else
                    {
                        cornerTemp.Add(vertices[face.C]);
                        colorTemp.Add(colors[face.C]);
                    }

                    cornerTemp.Add(vertices[face.A]);
                    colorTemp.Add(colors[face.A]);

                    cornerTemp.Add(vertices[face.B]);
                    colorTemp.Add(colors[face.B]);

                    cornerTemp.Add(vertices[face.C]);
                    colorTemp.Add(colors[face.C]);

                    if (face.IsQuad)
                    {
                        cornerTemp.Add(vertices[face.D]);
                        colorTemp.Add(colors[face.D]);
                    }

                    cornerTemp.Add(vertices[face.A]);
                    colorTemp.Add(colors[face.A]);

                    Point3d center = new Point3d();
                    double sumR = 0, sumG = 0, sumB = 0;
                    // Sums only the real corners, so dividing by numCorners below gives the plain
                    // average position and colour. The colour channels are truncated to whole
                    // numbers.
                    for (int p = 1; p <= cornerTemp.Count - 2; p++)
                    {
                        center += cornerTemp[p];
                        sumR += colorTemp[p].R;
                        sumG += colorTemp[p].G;
                        sumB += colorTemp[p].B;
                    }

                    center /= numCorners;
                    Color avgOriginalColor = Color.FromArgb((int)(sumR / numCorners), (int)(sumG / numCorners), (int)(sumB / numCorners));

                    // Takes the distance from the centre to the nearest point or curve. Other
                    // geometry types are skipped, so a list holding neither points nor curves
                    // leaves minDist at double.MaxValue.
                    double minDist = double.MaxValue;
                    if (attractors != null && attractors.Count > 0)
                    {
                        foreach (var geom in attractors)
                        {
                            if (geom is Rhino.Geometry.Point pt)
                            {
                                double d = center.DistanceTo(pt.Location);
                                if (d < minDist) minDist = d;
                            }
                            else if (geom is Curve crv)
                            {
                                double t;
                                if (crv.ClosestPoint(center, out t))
                                {
                                    Point3d closest = crv.PointAt(t);
                                    double d = center.DistanceTo(closest);
                                    if (d < minDist) minDist = d;
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no attractors, including when the attractor input has no data,
                        // every face counts as distance 0.
                        minDist = 0;
                    }

                    // t = (minDist - distMin) / (distMax - distMin) is compared with loopIteration
                    // / l; a true result copies the face unchanged, and a false one splits it.
                    // Example without flip, with l = 6, range 1 to 6 and minDist 2: t = 0.2, so a
                    // face at that distance is kept in pass 1 (0.2 >= 1/6) and split in pass 2
                    // (0.2 < 2/6). With no attractors t = -0.2, so every face is split in every
                    // pass, or, with flip, every face is kept.
                    bool subdivide = f ? (minDist - distMin) / (distMax - distMin) <= (double)loopIteration / l : (minDist - distMin) / (distMax - distMin) >= (double)loopIteration / l;

                    // The face keeps its corners, colours and type, which are re-added as a fresh
                    // block.
                    if (subdivide)
                    {
                        newVertices.Add(vertices[face.A]);
                        newVertices.Add(vertices[face.B]);
                        newVertices.Add(vertices[face.C]);
                        if (face.IsQuad) newVertices.Add(vertices[face.D]);

                        newVertexColors.Add(colors[face.A]);
                        newVertexColors.Add(colors[face.B]);
                        newVertexColors.Add(colors[face.C]);
                        if (face.IsQuad) newVertexColors.Add(colors[face.D]);

                        if (face.IsQuad)
                            newFaces.Add(new MeshFace(startIndex, startIndex + 1, startIndex + 2, startIndex + 3));
                        else
                            newFaces.Add(new MeshFace(startIndex, startIndex + 1, startIndex + 2));
                    }
                    else
                    {
                        // For each corner, adds the midpoint of the edge from the previous corner
                        // and then the corner itself. A quad gives mid(D,A), A, mid(A,B), B,
                        // mid(B,C), C, mid(C,D), D at startIndex to startIndex + 7, and the centre
                        // follows at startIndex + 8.
                        for (int e = 1; e <= cornerTemp.Count - 2; e++)
                        {
                            newVertices.Add(averagePoint(cornerTemp[e], cornerTemp[e - 1]));
                            newVertices.Add(cornerTemp[e]);
                            newVertexColors.Add(colorAverage(colorTemp[e], colorTemp[e - 1], .5));
                            newVertexColors.Add(colorTemp[e]);
                        }

                        newVertices.Add(center);
                        newVertexColors.Add(avgOriginalColor);

                        // Each step builds the quad made of the previous-edge midpoint, the
                        // corner, the next-edge midpoint and the centre. For a quad, v runs
                        // through startIndex, +2 and +4, giving three faces; for a triangle it
                        // runs through startIndex and +2, giving two.
                        for (int v = startIndex; v <= startIndex + (numCorners * 2) - 3; v += 2)
                            newFaces.Add(new MeshFace(v, v + 1, v + 2, newVertices.Count - 1));

                        // Closes the ring with the last corner's quad, whose next-edge midpoint
                        // wraps back to startIndex. A split quad therefore yields four quads and a
                        // split triangle three.
                        newFaces.Add(new MeshFace(newVertices.Count - 3, newVertices.Count - 2, startIndex, newVertices.Count - 1));
                    }
                }

                // Normals and colours are set on the finished mesh. newVertexColors has one entry
                // per vertex, because every vertex added above is paired with a colour.
                Mesh currentSubdivision = new Mesh();
                currentSubdivision.Vertices.AddVertices(newVertices);
                currentSubdivision.Faces.AddFaces(newFaces);
                currentSubdivision.FaceNormals.ComputeFaceNormals();
                currentSubdivision.Normals.ComputeNormals();
                currentSubdivision.VertexColors.SetColors(newVertexColors.ToArray());
                meshGroup.Add(currentSubdivision);
            }

            // When the input had no colours, the grey placeholder colours are removed again, so
            // the output then carries no vertex colours.
            Mesh outMesh = meshGroup[l - 1];
            if (createNewColors) outMesh.VertexColors.Clear();
            A = outMesh;
        }

        private Point3d averagePoint(Point3d a, Point3d b)
        {
            return new Point3d((a.X + b.X) / 2, (a.Y + b.Y) / 2, (a.Z + b.Z) / 2);
        }

        /// <summary>
        /// Blends a with weight t and b with weight 1 - t, truncating each channel and clamping it
        /// to 0 to 255. With t = .5, channels 200 and 101 give 150.
        /// </summary>
        private Color colorAverage(Color a, Color b, double t)
        {
            int r = (int)(a.R * t + b.R * (1 - t));
            int g = (int)(a.G * t + b.G * (1 - t));
            int bl = (int)(a.B * t + b.B * (1 - t));

            return Color.FromArgb(Math.Max(0, Math.Min(255, r)), Math.Max(0, Math.Min(255, g)), Math.Max(0, Math.Min(255, bl)));
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.isotrim_mesh;
            }
        }
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("C5122CDD-2A02-48E8-B93D-0D34641F5DFE"); }
        }
    }
}
