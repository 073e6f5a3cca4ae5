/*
 * Sorts a list of Rhino geometries into colliding and non-colliding groups inside a Grasshopper
 * component, and reports a per-item boolean. SolveInstance converts the input goo to GeometryBase
 * objects. It then tests each item either against every other item in the same list, or against
 * every item of the optional second list. CheckIntersection dispatches each pair by type to a
 * helper that calls RhinoCommon's intersection routines. The Parallel flag is kept in the saved
 * file and toggled from the context menu; it only affects the single-list path.
 */
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Flexibility.Intersections
{
    /// <summary>
    /// Component for testing many-to-many intersection between a list of geometries and optionally a second list of geometries.
    /// </summary>
    public class Collision_Many_Many_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Backing field for Parallel; defaults to parallel checking for a newly placed component.
        /// </summary>
        private bool _Parallel = true;

        /// <summary>
        /// Base arguments are name, nickname, description, category and subcategory, in that order.
        /// </summary>
        public Collision_Many_Many_OBSOLETE() : base("Collision Many|Many", "Collision Many Many Fast", "Flexibility(Plugin)\n\f \"Test for many|many collision between  Geometries Fast", "Flexibility", "Intersect")
        {
        }

        public bool Parallel
        {
            get => _Parallel;
            // Every change goes through this setter so the canvas Message label stays in step with
            // the flag.
            set
            {
                _Parallel = value;
                UpdateMessage();
            }
        }

        private void UpdateMessage()
        {
            string Output = $"Parallel: {(Parallel ? "Yes" : "No")}";
            Message = Output;
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Assigning through the property rather than the field refreshes the Message label
            // when a file is loaded.
            Parallel = reader.GetBoolean("Parallel");
            return base.Read(reader);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetBoolean("Parallel", Parallel);
            return base.Write(writer);
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            // Keeps the standard menu entries and adds the toggle after a separator.
            base.AppendAdditionalComponentMenuItems(menu);
            Menu_AppendSeparator(menu);
            ToolStripMenuItem ParallelItem = new ToolStripMenuItem("Parallel", null, (sender, e) =>
            {
                // Flips the flag and expires the solution, so the results are recomputed at once
                // with the other mode.
                Parallel = !Parallel;
                ExpireSolution(true);
            })
            {
                // The check mark and background colour show the current state: light green for on,
                // violet-red for off.
                Checked = Parallel,
                BackColor = Parallel ? System.Drawing.Color.LightGreen : System.Drawing.Color.MediumVioletRed
            };
            ParallelItem.MouseEnter += (sender, e) => ParallelItem.BackColor = System.Drawing.Color.Orange;
            // Restores the state colour after the orange hover colour, reading Parallel again in
            // case it changed.
            ParallelItem.MouseLeave += (sender, e) => ParallelItem.BackColor = Parallel ? System.Drawing.Color.LightGreen : System.Drawing.Color.MediumVioletRed;
            menu.Items.Add(ParallelItem);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "List of geometries to test for collision", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Mix", "M", "Optional mixed list of geometries", GH_ParamAccess.list);
            // The second list may stay empty; SolveInstance then tests the first list against
            // itself.
            pManager[1].Optional = true;
            // Sets the sub-segment count used when a non-polyline curve is polylined for mesh
            // tests. Larger values follow the curve more closely but cost more.
            pManager.AddIntegerParameter("cSe", "s", "Count of Segment for Curves x>15 is More precisely but slower ", GH_ParamAccess.item, 30);
            // Passed to MeshingParameters when a Brep must be meshed to be tested against a mesh.
            // It is a density between 0 and 1.
            pManager.AddNumberParameter("Mp", "m", "Fast-(0<MeshingParameter<1)-precisely ", GH_ParamAccess.item, 0.02);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Intersections", "Int", "Intersecting geometries", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Non-Intersections", "NonInt", "Non-intersecting geometries", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Results", "R", "Intersection results", GH_ParamAccess.list);
        }

        /// <summary>
        /// Checks if two geometries intersect.
        /// </summary>
        private bool CheckIntersection(GeometryBase geo1, GeometryBase geo2, int countSegment, double mp)
        {
            // A null item on either side counts as no collision.
            if (geo1 == null || geo2 == null)
                return false;

            // Mesh vs. other
            if (geo1 is Mesh mesh1)
            {
                // Pairs are handled symmetrically. Mesh–Brep and Brep–Curve reuse the same helper
                // whichever argument comes first.
                if (geo2 is Mesh mesh2) return CheckIntersection_MeshMesh(mesh1, mesh2);
                else if (geo2 is Brep brep0) return CheckIntersection_MeshBrep(mesh1, brep0, mp);
                else if (geo2 is Curve curve0) return CheckIntersection_MeshCurve(mesh1, curve0, countSegment);
            }
            // Brep vs. other
            if (geo1 is Brep brep1)
            {
                if (geo2 is Brep brep2) return CheckIntersection_BrepBrep(brep1, brep2);
                else if (geo2 is Curve curve2) return CheckIntersection_BrepCurve(brep1, curve2);
                else if (geo2 is Mesh mesh0) return CheckIntersection_MeshBrep(mesh0, brep1, mp);
            }
            // Curve vs. other
            if (geo1 is Curve curve1)
            {
                if (geo2 is Curve curve2) return CheckIntersection_CurveCurve(curve1, curve2);
                else if (geo2 is Brep brep2) return CheckIntersection_BrepCurve(brep2, curve1);
                else if (geo2 is Mesh mesh2) return CheckIntersection_MeshCurve(mesh2, curve1, countSegment);
            }

            // Any pair outside Mesh, Brep and Curve lands here and is reported as not
            // intersecting. Examples are a Point, a SubD, or a mesh against a point.
            return false;
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Primäre Geometrieliste
            var inputList = new List<Grasshopper.Kernel.Types.IGH_GeometricGoo>();
            // Converted geometry. Indices into this list, not into the raw input, are what the
            // Results output refers to.
            var geometry = new List<GeometryBase>();

            if (DA.GetDataList(0, inputList))
            {
                foreach (var goo in inputList)
                {
                    // Circles, rectangles, arcs and lines become NURBS curves, and boxes and
                    // extrusions become Breps, so the curve and Brep helpers can take them. Goo of
                    // any other type matches no case and is dropped. Results then line up with the
                    // input only if every item was recognised.
                    switch (goo)
                    {
                        case Grasshopper.Kernel.Types.GH_Circle circle:
                            geometry.Add(circle.Value.ToNurbsCurve());
                            break;

                        case Grasshopper.Kernel.Types.GH_Rectangle rectangle:
                            geometry.Add(rectangle.Value.ToNurbsCurve());
                            break;

                        case Grasshopper.Kernel.Types.GH_Arc arc:
                            geometry.Add(arc.Value.ToNurbsCurve());
                            break;

                        case Grasshopper.Kernel.Types.GH_Line line:
                            geometry.Add(line.Value.ToNurbsCurve());
                            break;

                        case Grasshopper.Kernel.Types.GH_Box box:
                            geometry.Add(box.Value.ToBrep());
                            break;

                        case Grasshopper.Kernel.Types.GH_Surface surface:
                            geometry.Add(surface.Value);
                            break;

                        case Grasshopper.Kernel.Types.GH_Point point:
                            geometry.Add(new Point(point.Value));
                            break;

                        case Grasshopper.Kernel.Types.GH_Curve curve:
                            geometry.Add(curve.Value);
                            break;

                        case Grasshopper.Kernel.Types.GH_Mesh mesh:
                            geometry.Add(mesh.Value);
                            break;

                        case Grasshopper.Kernel.Types.GH_Brep brep:
                            geometry.Add(brep.Value);
                            break;

                        case Grasshopper.Kernel.Types.GH_SubD subD:
                            geometry.Add(subD.Value);
                            break;

                        case Grasshopper.Kernel.Types.GH_Extrusion extrusion:
                            geometry.Add(extrusion.Value.ToBrep());
                            break;
                    }
                }
            }

            // Optionale zweite Geometrieliste
            var testgeoList = new List<Grasshopper.Kernel.Types.IGH_GeometricGoo>();
            var testGeometry = new List<GeometryBase>();
            // Returns false when the optional input carries no data, which selects the self-test
            // path below.
            bool hasSecondaryGeom = DA.GetDataList(1, testgeoList);

            if (hasSecondaryGeom)
            {
                foreach (var goo in testgeoList)
                {
                    // Same conversion as for the primary list, so both sides reach
                    // CheckIntersection in the same forms.
                    switch (goo)
                    {
                        case Grasshopper.Kernel.Types.GH_Circle circle:
                            testGeometry.Add(circle.Value.ToNurbsCurve());
                            break;

                        case Grasshopper.Kernel.Types.GH_Rectangle rectangle:
                            testGeometry.Add(rectangle.Value.ToNurbsCurve());
                            break;

                        case Grasshopper.Kernel.Types.GH_Arc arc:
                            testGeometry.Add(arc.Value.ToNurbsCurve());
                            break;

                        case Grasshopper.Kernel.Types.GH_Line line:
                            testGeometry.Add(line.Value.ToNurbsCurve());
                            break;

                        case Grasshopper.Kernel.Types.GH_Box box:
                            testGeometry.Add(box.Value.ToBrep());
                            break;

                        case Grasshopper.Kernel.Types.GH_Surface surface:
                            testGeometry.Add(surface.Value);
                            break;

                        case Grasshopper.Kernel.Types.GH_Point point:
                            testGeometry.Add(new Point(point.Value));
                            break;

                        case Grasshopper.Kernel.Types.GH_Curve curve:
                            testGeometry.Add(curve.Value);
                            break;

                        case Grasshopper.Kernel.Types.GH_Mesh mesh:
                            testGeometry.Add(mesh.Value);
                            break;

                        case Grasshopper.Kernel.Types.GH_Brep brep:
                            testGeometry.Add(brep.Value);
                            break;

                        case Grasshopper.Kernel.Types.GH_SubD subD:
                            testGeometry.Add(subD.Value);
                            break;

                        case Grasshopper.Kernel.Types.GH_Extrusion extrusion:
                            testGeometry.Add(extrusion.Value.ToBrep());
                            break;
                    }
                }
            }

            var testgeo = testGeometry;
            bool noSecondaryGeom = !hasSecondaryGeom;
            // Copied into a local before the parallel loop, so every task sees the same mode for
            // the whole run.
            bool parallelCheck = Parallel;
            var intersectingBag = new ConcurrentBag<GeometryBase>();
            var nonIntersectingBag = new ConcurrentBag<GeometryBase>();
            // Records (index, result) pairs. Parallel tasks finish in any order, so the list is
            // sorted by index before output.
            var indexedResults = new List<(int Index, bool Intersects)>();

            int countSegment = 30;
            double mp = 0.025;

            // If GetData fails, the locals keep these fallbacks. Otherwise the registered defaults
            // of 30 and 0.02 arrive through the inputs.
            DA.GetData(2, ref countSegment);
            DA.GetData(3, ref mp);

            if (noSecondaryGeom)
            {
                // Self-test: each item is checked against every other item and stops at its first
                // hit, up to n·(n−1) calls. With 4 items, that is at most 12 calls. For A touching
                // B and C apart, Results read true, true, false.
                var indices = Enumerable.Range(0, geometry.Count);
                if (parallelCheck)
                {
                    System.Threading.Tasks.Parallel.ForEach(indices, index =>
                    {
                        var currentGeom = geometry[index];
                        bool intersects = false;

                        for (int j = 0; j < geometry.Count; j++)
                        {
                            // Skips comparing an item with itself, which would always report a
                            // collision for intersecting types.
                            if (j == index)
                                continue;
                            if (CheckIntersection(currentGeom, geometry[j], countSegment, mp))
                            {
                                intersects = true;
                                break;
                            }
                        }

                        // List<T> is not thread-safe, so the lock guards the shared result list.
                        // The bags are concurrent collections and need no lock.
                        lock (indexedResults)
                            indexedResults.Add((index, intersects));

                        if (intersects)
                            intersectingBag.Add(currentGeom);
                        else
                            nonIntersectingBag.Add(currentGeom);
                    });
                }
                else
                {
                    // Sequential version of the same loop, with identical results; only the
                    // evaluation order differs.
                    for (int index = 0; index < geometry.Count; index++)
                    {
                        var currentGeom = geometry[index];
                        bool intersects = false;

                        for (int j = 0; j < geometry.Count; j++)
                        {
                            if (j == index)
                                continue;
                            if (CheckIntersection(currentGeom, geometry[j], countSegment, mp))
                            {
                                intersects = true;
                                break;
                            }
                        }

                        indexedResults.Add((index, intersects));

                        if (intersects)
                            intersectingBag.Add(currentGeom);
                        else
                            nonIntersectingBag.Add(currentGeom);
                    }
                }
            }
            else
            {
                // Cross-test against the second list always runs sequentially, whatever the
                // Parallel setting.
                for (int index = 0; index < geometry.Count; index++)
                {
                    var currentGeom = geometry[index];
                    bool intersects = false;

                    foreach (var testGeom in testgeo)
                    {
                        // Overwritten on each test until a hit breaks out. The final value is true
                        // on any hit, or false if no test hit or the second list converted to
                        // nothing.
                        intersects = CheckIntersection(currentGeom, testGeom, countSegment, mp);
                        if (intersects)
                            break;
                    }

                    indexedResults.Add((index, intersects));

                    if (intersects)
                        intersectingBag.Add(currentGeom);
                    else
                        nonIntersectingBag.Add(currentGeom);
                }
            }
            // Umwandeln in sortierte Booleans
            var BOOL = indexedResults
                .OrderBy(item => item.Index)
                .Select(item => item.Intersects)
                .ToList();

            // The geometry outputs come from ConcurrentBag, which keeps no insertion order. Only
            // the Results list is guaranteed to follow the converted input order.
            DA.SetDataList(0, intersectingBag.ToList());
            DA.SetDataList(1, nonIntersectingBag.ToList());
            DA.SetDataList(2, BOOL);
        }

        // --------------------------------------
        // Hilfsmethoden für 2-er-Paare
        // --------------------------------------
        private bool CheckIntersection_BrepBrep(Brep brep1, Brep brep2)
        {
            // Only intersection curves count. A contact that yields just points, or one Brep lying
            // wholly inside the other with no surface crossing, returns false.
            bool success = Rhino.Geometry.Intersect.Intersection.BrepBrep(brep1, brep2, 0.001, out var curves, out var points);
            return success && curves != null && curves.Length > 0;
        }

        private bool CheckIntersection_BrepCurve(Brep brep, Curve curve)
        {
            var success = Rhino.Geometry.Intersect.Intersection.CurveBrep(curve, brep, 0.00001, out var curves, out var points);
            // True if the curve overlaps the Brep or crosses it at any point.
            return (success && curves != null && curves.Length > 0) || points.Length > 0;
        }

        private bool CheckIntersection_MeshBrep(Mesh mesh, Brep brep, double mp)
        {
            // The Brep is meshed with the density mp, and all resulting meshes are appended into
            // one mesh. That lets a single mesh–mesh call test it.
            var mesh2 = new Mesh();
            var meshingParameters = new MeshingParameters(mp);
            var tempMeshes = Mesh.CreateFromBrep(brep, meshingParameters);
            foreach (var m in tempMeshes) mesh2.Append(m);

            // MeshMeshFast returns the intersection segments. Any segment means the surfaces
            // cross; a mesh enclosed entirely by the other gives none.
            var results = Rhino.Geometry.Intersect.Intersection.MeshMeshFast(mesh, mesh2);
            return results != null && results.Length > 0;
        }

        private bool CheckIntersection_MeshMesh(Mesh mesh1, Mesh mesh2)
        {
            // Same test as above, with no meshing step because both inputs are already meshes.
            var results = Rhino.Geometry.Intersect.Intersection.MeshMeshFast(mesh1, mesh2);
            return results != null && results.Length > 0;
        }

        private bool CheckIntersection_CurveCurve(Curve curve1, Curve curve2)
        {
            // Uses 0.001 as both the intersection tolerance and the overlap tolerance. Any point
            // or overlap event counts as a hit.
            var intersections = Rhino.Geometry.Intersect.Intersection.CurveCurve(curve1, curve2, 0.001, 0.001);
            return intersections != null && intersections.Count > 0;
        }

        private bool CheckIntersection_MeshCurve(Mesh mesh, Curve curve, int countSegment)
        {
            // Tolerances are read from the active Rhino document and feed the polyline
            // approximation below.
            double tolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            double angleTolerance = RhinoDoc.ActiveDoc.ModelAngleToleranceRadians;
            Polyline polyline;
            // A curve that already is a polyline is used exactly. Any other curve is sampled with
            // one main segment per span and countSegment sub-segments, so hits are found on that
            // approximation.
            PolylineCurve polylineCurve = curve.TryGetPolyline(out polyline)
                                          ? new PolylineCurve(polyline)
                                          : curve.ToPolyline(curve.SpanCount, countSegment, angleTolerance, tolerance, 0, tolerance, 0, 0, true);

            int[] meshFaceIndices;
            // Any point where the polyline pierces a mesh face counts as a collision; the face
            // indices are not used.
            Point3d[] results = Rhino.Geometry.Intersect.Intersection.MeshPolylineSorted(mesh, polylineCurve, out meshFaceIndices);
            return results.Length > 0;
        }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar while existing definitions that
        /// contain it still load.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Collision_Many_Many;
        /// <summary>
        /// Grasshopper matches saved components to this class by this GUID, so changing it breaks
        /// existing files.
        /// </summary>
        public override Guid ComponentGuid => new Guid("14BBC162-4477-47C2-B974-E93F05068F93");
    }
}
