/*
 * A hidden component that removes duplicate geometry of mixed types. It first converts each
 * supported Grasshopper goo into a GeometryBase, then removes items that
 * GeometryBase.GeometryEquals reports as equal, using either a parallel or a serial method chosen
 * by an input. It can optionally pass the result through uvns.tafkik and then deduplicate again.
 * Input types it does not recognize are left out before counting, so both the output and the
 * "before" count include only converted items.
 */
using Flexibility.Properties;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

namespace Flexibility.action
{
    public class RemoveDuplicate_Geometry_OBSOLETE : GH_Component
    {
        public RemoveDuplicate_Geometry_OBSOLETE() : base("Remove Duplicate Geometry", "RemoveDupGeo",
          "Flexibility\n\f RemoveDuplicate Geometry", "Flexibility", "Action")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "Geometry", "Geometry", GH_ParamAccess.list);
            pManager[0].Optional = false;
            pManager.AddBooleanParameter("UnifyUVN", "UnifyUVN", "RemoveDUPLICATE if Unify \n U ,\n V ,\n N direction only for Surface", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Parallel", "Parallel", "System.Threading.Task.Parallel to Compute CPU ", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "Geo", "Geometry", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<IGH_GeometricGoo> geometry = new List<IGH_GeometricGoo>();
            // With no input data the solve stops here, leaving the output empty and the message
            // unchanged.
            if (!da.GetDataList(0, geometry))
                return;

            List<GeometryBase> geometryBase = new List<GeometryBase>();
            // Each item matches at most one branch. The goo types are distinct, so the order of
            // the tests does not change the result.
            foreach (var i in geometry)
            {
                // Circles, rectangles, arcs and lines are stored as value structs, so they are
                // turned into NURBS curves to become GeometryBase. As a result, a line and an
                // equal NURBS curve can compare as equal.
                if (i is GH_Circle cir)
                {
                    geometryBase.Add(cir.Value.ToNurbsCurve());
                }
                else if (i is GH_Rectangle rec)
                {
                    geometryBase.Add(rec.Value.ToNurbsCurve());
                }
                else if (i is GH_Arc arc)
                {
                    geometryBase.Add(arc.Value.ToNurbsCurve());
                }
                else if (i is GH_Line line)
                {
                    geometryBase.Add(line.Value.ToNurbsCurve());
                }
                else if (i is GH_Box box)
                {
                    // A box becomes a Brep, so it can match an identical Brep input.
                    geometryBase.Add(box.Value.ToBrep());
                }
                else if (i is GH_Surface surf)
                {
                    geometryBase.Add(surf.Value);
                }
                else if (i is GH_Point point)
                {
                    // Point3d is a struct, so it is wrapped in a Point object to take part in the
                    // comparison.
                    geometryBase.Add(new Rhino.Geometry.Point(point.Value));
                }
                else if (i is GH_Curve curv)
                {
                    geometryBase.Add(curv.Value);
                }
                else if (i is GH_Mesh mesh)
                {
                    geometryBase.Add(mesh.Value);
                }
                else if (i is GH_Brep brep)
                {
                    geometryBase.Add(brep.Value);
                }
                else if (i is GH_SubD subD)
                {
                    geometryBase.Add(subD.Value);
                }
                else if (i is GH_Extrusion extru)
                {
                    geometryBase.Add(extru.Value);
                }

            }

            // The inputs are read only after the conversion, but before the deduplication that
            // needs them.
            bool unify = true;
            bool getParallel = true;
            da.GetData(1, ref unify);
            da.GetData(2, ref getParallel);

            // Counts only the converted items. Example: three circles and one unsupported item
            // give before=3.
            string before = geometryBase.Count.ToString();


            // A true value uses the parallel method, whose output order is not guaranteed. False
            // keeps the input order.
            if (getParallel)
            {
                geometryBase = Remove.dupGeometryParallel(geometryBase);
                if (unify)
                {
                    // Items that match only after uvns.tafkik are removed by the second pass.
                    geometryBase = uvns.tafkik(geometryBase);
                    geometryBase = Remove.dupGeometryParallel(geometryBase);
                }
            }
            else
            {
                geometryBase = Remove.dupGeometry(geometryBase);
                if (unify)
                {
                    geometryBase = uvns.tafkik(geometryBase);
                    geometryBase = Remove.dupGeometry(geometryBase);
                }
            }

            List<GeometryBase> res = geometryBase;
            string after = geometryBase.Count.ToString();
            this.Message = "\f" + "before=" + before + "\f" + "After=" + after;
            da.SetDataList(0, res);

        }

        public static class Remove
        {

            /// <summary>
            /// The concurrent check-then-add lets equal items handled at the same moment both enter
            /// the bag, and the serial loop below removes the extras. Comparisons across different
            /// geometry types go through the same GeometryEquals call.
            /// </summary>
            public static List<GeometryBase> dupGeometryParallel(List<GeometryBase> Geometry)
            {
                var distinctGeometry = new ConcurrentBag<GeometryBase>();
                // Each item scans the whole bag, so the cost is quadratic in the item count.
                Parallel.ForEach(Geometry, (currentGeometry) =>
                {
                    if (!distinctGeometry.Any(c => GeometryBase.GeometryEquals(c, currentGeometry)))
                    {
                        distinctGeometry.Add(currentGeometry);
                    }
                });

                // Scanning j downward keeps earlier indices stable, so lg[i] always stays the
                // first survivor of its group.
                List<GeometryBase> lg = distinctGeometry.ToList();
                for (int i = 0; i < lg.Count; ++i)
                {
                    for (int j = lg.Count - 1; j > i; --j)
                    {
                        bool bl = GeometryBase.GeometryEquals(lg[i], lg[j]);

                        if (bl) lg.RemoveAt(j);
                    }
                }

                return lg;
            }

            /// <summary>
            /// Modifies the list passed in and returns it. Only the first item of each equal group
            /// survives.
            /// </summary>
            public static List<GeometryBase> dupGeometry(List<GeometryBase> Geometry)
            {
                for (int i = 0; i < Geometry.Count; ++i)
                {
                    // Example: for [P,Q,P] and i=0, j=2 is removed and j=1 keeps Q, giving [P,Q].
                    for (int j = Geometry.Count - 1; j > i; --j)
                    {
                        bool bl = GeometryBase.GeometryEquals(Geometry[i], Geometry[j]);
                        if (bl) Geometry.RemoveAt(j);
                    }
                }

                return Geometry;
            }
        }

        protected override System.Drawing.Bitmap Icon => Resources.DUP_GEO;

        /// <summary>
        /// hidden keeps this out of the toolbar, while saved definitions that reference it still
        /// open.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        public override Guid ComponentGuid
        {
            // The GUID ties saved instances to this class, so it must not change.
            get { return new Guid("971806B4-E963-420C-9299-A9697B7A81C2"); }
        }
    }


}
