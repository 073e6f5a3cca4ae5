/*
 * Sorts a list of geometries into those that collide with something and those that do not.
 * SolveInstance converts each input item to a Curve, Brep, Mesh, SubD or Point. It then either
 * tests every pair within the Geometry list or, when the Mix list yields any geometry, tests each
 * Geometry item against every Mix item. Each candidate pair must first pass a bounding-box overlap
 * test and then CheckIntersection, which picks a RhinoCommon intersection routine by the types of
 * the pair. The Parallel flag is stored with the document and toggled from the context menu, and
 * it decides whether the self-test runs on Parallel.For.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flexibility.Properties;
using System.Drawing;
using GH_IO.Serialization;

namespace Flexibility.Intersections
{
    public class Collision_Many_Many : GH_Component
    {
        /// <summary>
        /// Backing field for Parallel; it defaults to true, so a new instance runs the self-test
        /// with Parallel.For.
        /// </summary>
        private bool _Parallel = true;

        public Collision_Many_Many() : base("Collision Many|Many", "Collision Many Many Fast", "Flexibility(Plugin)!!!\n" +
            "\f Test for many|many collision between Geometries Fast", "Flexibility", "Intersect")
        {
        }

        public bool Parallel
        {
            get => _Parallel;
            set
            {
                // Every change goes through UpdateMessage, so the text under the component always
                // matches the flag, including after Read restores it.
                _Parallel = value;
                UpdateMessage();
            }
        }

        private void UpdateMessage()
        {
            var msg = $"Parallel: {(Parallel ? "Yes" : "No")}";
            Message = msg;
        }

        public override bool Read(GH_IReader reader)
        {
            // Assigning through the property rather than the field also refreshes Message when a
            // document is loaded.
            Parallel = reader.GetBoolean("Parallel");
            return base.Read(reader);
        }

        public override bool Write(GH_IWriter writer)
        {
            writer.SetBoolean("Parallel", Parallel);
            return base.Write(writer);
        }

        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            Menu_AppendSeparator(menu);
            // Clicking flips the flag and expires the solution with recompute, so the outputs are
            // rebuilt in the new mode at once.
            var ParallelItem = new System.Windows.Forms.ToolStripMenuItem("Parallel", null, (sender, e) =>
            {
                Parallel = !Parallel;
                ExpireSolution(true);
            })
            {
                // Green means parallel is on and violet-red means off; hovering turns the item
                // orange, and leaving restores the colour for the current state.
                Checked = Parallel,
                BackColor = Parallel ? System.Drawing.Color.LightGreen : System.Drawing.Color.MediumVioletRed
            };
            ParallelItem.MouseEnter += (sender, e) => ParallelItem.BackColor = System.Drawing.Color.Orange;
            ParallelItem.MouseLeave += (sender, e) => ParallelItem.BackColor = Parallel ? System.Drawing.Color.LightGreen : System.Drawing.Color.MediumVioletRed;
            menu.Items.Add(ParallelItem);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "List of geometries to test for collision", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Mix", "M", "Optional mixed list of geometries", GH_ParamAccess.list);
            // When Mix is left empty, the component falls back to testing the Geometry list
            // against itself.
            pManager[1].Optional = true;
            pManager.AddIntegerParameter("cSe", "s", "Count of Segment for Curves x>15 is More precisely but slower", GH_ParamAccess.item, 30);
            // Used as the RelativeTolerance when a Brep is meshed for a mesh-Brep test.
            pManager.AddNumberParameter("Mp", "m", "Fast-(0<MeshingParameter<1)-precisely", GH_ParamAccess.item, 0.02);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Intersections", "Int", "Intersecting geometries", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Non-Intersections", "NonInt", "Non-intersecting geometries", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Results", "R", "Intersection results", GH_ParamAccess.list);
        }

        /// <summary>
        /// Boxes overlap unless one lies wholly beyond the other on some axis. The comparisons are
        /// strict, so touching boxes count as overlapping: a.Max.X = 5 and b.Min.X = 5 pass. This
        /// is only a cheap filter, and overlapping boxes still go on to CheckIntersection.
        /// </summary>
        private bool QuickBoundingBoxIntersection(BoundingBox a, BoundingBox b)
        {
            return !(a.Max.X < b.Min.X || b.Max.X < a.Min.X ||
                     a.Max.Y < b.Min.Y || b.Max.Y < a.Min.Y ||
                     a.Max.Z < b.Min.Z || b.Max.Z < a.Min.Z);
        }

        /// <summary>
        /// Works on the runtime types of both arguments, so for Mesh, Brep and Curve the order of
        /// the pair does not matter; a Brep–Mesh pair is passed on as Mesh–Brep. Any other
        /// combination, such as a pair with a Point or SubD in it, falls through to false.
        /// </summary>
        private bool CheckIntersection(GeometryBase geo1, GeometryBase geo2, int curveSegments, double meshParam)
        {
            if (geo1 is null || geo2 is null) return false;
            if (geo1 is Mesh mesh1)
            {
                if (geo2 is Mesh mesh)
                    return CheckIntersection_MeshMesh(mesh1, mesh);
                if (geo2 is Brep surface1)
                    return CheckIntersection_MeshBrep(mesh1, surface1, meshParam);
                if (geo2 is Curve curve1)
                    return CheckIntersection_MeshCurve(mesh1, curve1, curveSegments);
            }

            if (geo1 is Brep surface)
            {
                if (geo2 is Brep brep)
                    return CheckIntersection_BrepBrep(surface, brep);
                if (geo2 is Curve curve1)
                    return CheckIntersection_BrepCurve(surface, curve1, curveSegments);
                if (geo2 is Mesh mesh)
                    return CheckIntersection_MeshBrep(mesh, surface, meshParam);
            }

            if (geo1 is Curve curve)
            {
                if (geo2 is Curve curve1)
                    return CheckIntersection_CurveCurve(curve, curve1, curveSegments);
                if (geo2 is Brep brep)
                    return CheckIntersection_BrepCurve(brep, curve, curveSegments);
                if (geo2 is Mesh mesh)
                    return CheckIntersection_MeshCurve(mesh, curve, curveSegments);
            }

            return false;
        }


        private bool CheckIntersection_MeshMesh(Mesh mesh1, Mesh mesh2)
        {
            // MeshMeshFast returns the crossing segments, and any non-empty result counts as a
            // collision.
            var result = Rhino.Geometry.Intersect.Intersection.MeshMeshFast(mesh1, mesh2);
            return result != null && result.Length > 0;
        }

        /// <summary>
        /// Meshes the Brep with default settings except for RelativeTolerance, joins the resulting
        /// meshes into one and reuses the fast mesh-mesh test.
        /// </summary>
        private bool CheckIntersection_MeshBrep(Mesh mesh, Brep brep, double meshParam)
        {
            var meshcreate = new Mesh();
            var jt = MeshingParameters.Default;
            jt.RelativeTolerance = meshParam;

            var meshes = Mesh.CreateFromBrep(brep, jt);

            // Appending every mesh into one lets a single MeshMeshFast call cover all faces of the
            // Brep.
            foreach (var mesh2 in meshes)
                meshcreate.Append(mesh2);

            var result = Rhino.Geometry.Intersect.Intersection.MeshMeshFast(mesh, meshcreate);
            return result != null && result.Length > 0;
        }

        /// <summary>
        /// Not an exact intersection. The curve is sampled at segments+1 points, ends included (30
        /// segments give 31 points), and a collision is reported when any sample lies inside the
        /// mesh within 0.001. The result therefore depends on where the samples fall.
        /// </summary>
        private bool CheckIntersection_MeshCurve(Mesh mesh, Curve curve, int segments)
        {
            var pts = new List<Point3d>();
            var ti = curve.DivideByCount(segments, true);
            var crvpts = ti?.Select(curve.PointAt).ToArray();
            // If the division fails or yields no points, the pair is reported as not colliding.
            if (crvpts == null || crvpts.Length == 0)
                return false;

            foreach (var pt in crvpts)
            {
                var inside = mesh.IsPointInside(pt, 0.001, false);

                if (inside)
                {
                    pts.Add(pt);
                }
            }
            return pts.Count > 0;
        }


        private bool CheckIntersection_BrepBrep(Brep brep1, Brep brep2)
        {
            // Uses a fixed tolerance of 0.001 rather than the document tolerance; either
            // intersection curves or intersection points count as a hit.
            var result = Rhino.Geometry.Intersect.Intersection.BrepBrep(brep1, brep2, 0.001, out Curve[] xCurves, out Point3d[] xPoints);
            return result && (xCurves.Length > 0 || xPoints.Length > 0);
        }

        private bool CheckIntersection_BrepCurve(Brep brep, Curve curve, int segments)
        {
            var result = Rhino.Geometry.Intersect.Intersection.CurveBrep(curve, brep, 1e-05, out Curve[] crvs, out Point3d[] pts);
            var ti = curve.DivideByCount(segments, true);
            return result && crvs != null && crvs.Length > 0 || pts.Length > 0;
        }

        private bool CheckIntersection_CurveCurve(Curve curve1, Curve curve2, int segments)
        {
            // Both the intersection tolerance and the overlap tolerance are fixed at 0.001, and
            // any intersection event or overlap counts.
            var result = Rhino.Geometry.Intersect.Intersection.CurveCurve(curve1, curve2, 0.001, 0.001);
            return result != null && result.Count > 0;
        }
        /// <summary>
        /// Reads and converts both lists, picks self-test or cross-test mode, and writes the sorted
        /// geometries plus one flag per converted Geometry item, in input order.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var objects = new List<IGH_GeometricGoo>();
            var geo = new List<GeometryBase>();

            if (DA.GetDataList(0, objects))
            {
                foreach (var obj in objects)
                {
                    // Wraps each goo as a GeometryBase that CheckIntersection can work with.
                    // Circles, rectangles, arcs and lines become NURBS curves, boxes and
                    // extrusions become Breps, and points are wrapped in a Point object. Items of
                    // any other goo type are skipped, so the outputs can be shorter than the input
                    // list.
                    switch (obj)
                    {
                        case GH_Circle ghcircle:
                            geo.Add(ghcircle.Value.ToNurbsCurve());
                            break;
                        case GH_Rectangle ghrectangle:
                            geo.Add(ghrectangle.Value.ToNurbsCurve());
                            break;
                        case GH_Arc ghrarc:
                            geo.Add(ghrarc.Value.ToNurbsCurve());
                            break;
                        case GH_Line ghrline:
                            geo.Add(ghrline.Value.ToNurbsCurve());
                            break;
                        case GH_Box ghrbox:
                            geo.Add(ghrbox.Value.ToBrep());
                            break;
                        case GH_Surface ghrsurface:
                            geo.Add(ghrsurface.Value);
                            break;
                        case GH_Point ghpoint:
                            geo.Add(new Rhino.Geometry.Point(ghpoint.Value));
                            break;
                        case GH_Curve ghcurve:
                            geo.Add(ghcurve.Value);
                            break;
                        case GH_Mesh ghmesh:
                            geo.Add(ghmesh.Value);
                            break;
                        case GH_Brep ghbrep:
                            geo.Add(ghbrep.Value);
                            break;
                        case GH_SubD ghbrep:
                            geo.Add(ghbrep.Value);
                            break;
                        case GH_Extrusion ghbrep:
                            geo.Add(ghbrep.Value.ToBrep());
                            break;
                    }
                }
            }

            var geoB = new List<IGH_GeometricGoo>();
            var geo2 = new List<GeometryBase>();
            var geotest = DA.GetDataList(1, geoB);
            if (geotest)
            {
                foreach (var obj in geoB)
                {
                    // Same conversion as for the Geometry list, so both lists hold comparable
                    // GeometryBase types.
                    switch (obj)
                    {
                        case GH_Circle ghcircle:
                            geo2.Add(ghcircle.Value.ToNurbsCurve());
                            break;
                        case GH_Rectangle ghrectangle:
                            geo2.Add(ghrectangle.Value.ToNurbsCurve());
                            break;
                        case GH_Arc ghrarc:
                            geo2.Add(ghrarc.Value.ToNurbsCurve());
                            break;
                        case GH_Line ghrline:
                            geo2.Add(ghrline.Value.ToNurbsCurve());
                            break;
                        case GH_Box ghrbox:
                            geo2.Add(ghrbox.Value.ToBrep());
                            break;
                        case GH_Surface ghrsurface:
                            geo2.Add(ghrsurface.Value);
                            break;
                        case GH_Point ghpoint:
                            geo2.Add(new Rhino.Geometry.Point(ghpoint.Value));
                            break;
                        case GH_Curve ghcurve:
                            geo2.Add(ghcurve.Value);
                            break;
                        case GH_Mesh ghmesh:
                            geo2.Add(ghmesh.Value);
                            break;
                        case GH_Brep ghbrep:
                            geo2.Add(ghbrep.Value);
                            break;
                        case GH_SubD ghbrep:
                            geo2.Add(ghbrep.Value);
                            break;
                        case GH_Extrusion ghbrep:
                            geo2.Add(ghbrep.Value.ToBrep());
                            break;
                    }
                }
            }

            // Cross-test mode is chosen only when at least one Mix item survived conversion.
            var second = geo2.Count > 0;
            int curveSegmentCount = 30;
            double meshingParameter = 0.02;
            // Both inputs have registered defaults, so these initial values are only fallbacks.
            DA.GetData(2, ref curveSegmentCount);
            DA.GetData(3, ref meshingParameter);

            var intersecting = new List<GeometryBase>();
            var nonIntersecting = new List<GeometryBase>();
            var results = new List<bool>();

            if (!second)
            {
                // Convert list to array for efficient access
                var geometries = geo.ToArray();
                // Bounding boxes are computed once per geometry, so the pair loop can look them up
                // by index.
                var bounds = geometries.Select(g => g.GetBoundingBox(true)).ToArray();
                var hasIntersections = new bool[geometries.Length];

                // Handles row i of the upper-triangle pair loop. Because j starts at i+1, each
                // unordered pair is tested once; for example, 4 geometries give 6 pairs. Both
                // members of a colliding pair are flagged.
                var action = (Action<int>)(i =>
                {
                    var current = geometries[i];
                    var bounds1 = bounds[i];
                    for (int j = i + 1; j < geometries.Length; j++)
                    {
                        if (!QuickBoundingBoxIntersection(bounds1, bounds[j]))
                            continue;
                        if (!CheckIntersection(current, geometries[j], curveSegmentCount, meshingParameter))
                            continue;
                        // Concurrent rows may write the same element, but they only ever store
                        // true, so the final flags do not depend on the order the rows run in.
                        hasIntersections[i] = true;
                        hasIntersections[j] = true;
                    }
                });

                if (Parallel)
                    System.Threading.Tasks.Parallel.For(0, geo.Count, action);
                else
                {
                    for (int i = 0; i < geo.Count; i++)
                        action(i);
                }

                // Sort results
                for (int i = 0; i < geometries.Length; i++)
                {
                    // The split happens only after every row has finished, so results[i] matches
                    // geometries[i] and both lists keep input order.
                    if (hasIntersections[i])
                    {
                        intersecting.Add(geometries[i]);
                        results.Add(true);
                    }
                    else
                    {
                        nonIntersecting.Add(geometries[i]);
                        results.Add(false);
                    }
                }
            }
            else
            {
                // Each Geometry item is tested against the Mix items in turn and stops at the
                // first hit. Mix items themselves are never written to the outputs, and this
                // branch runs sequentially whatever Parallel is set to.
                foreach (var g in geo)
                {
                    var gHasIntersection = false;
                    foreach (var g2 in geo2)
                    {
                        // Here the boxes are recomputed for every pair, unlike in the self-test
                        // branch.
                        if (!QuickBoundingBoxIntersection(g.GetBoundingBox(true), g2.GetBoundingBox(true)))
                            continue;
                        if (!CheckIntersection(g, g2, curveSegmentCount, meshingParameter))
                            continue;
                        gHasIntersection = true;
                        break;
                    }
                    results.Add(gHasIntersection);
                    if (gHasIntersection)
                        intersecting.Add(g);
                    else
                        nonIntersecting.Add(g);
                }
            }

            // Set output
            DA.SetDataList(0, intersecting.ToList());
            DA.SetDataList(1, nonIntersecting.ToList());
            DA.SetDataList(2, results);
        }
        /// <summary>
        /// Places the component in the fourth section of the Intersect panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        protected override Bitmap Icon => Resources.Collision_Many_Many;

        /// <summary>
        /// Identifies the component in saved documents; changing it would stop existing files from
        /// finding this component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("C1858FD7-8CE8-4296-A8D0-1D793EB9A777");
    }

}
