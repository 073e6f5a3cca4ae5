/*
 * Unrolls each input Brep flat, places the result on a target plane chosen for that Brep, and
 * spaces successive results apart. Each Brep is moved from its target plane into world XY,
 * unrolled there with RhinoCommon's Unroller, shifted along X by its index times the spacing, then
 * mapped back onto the target plane. The pieces from all Breps are collected into one output list.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System.Collections.Generic;


namespace Flexibility.surface
{
    public class Unroller : GH_Component
    {
        public Unroller()
          : base(
              "Unrol Brep",
              "Unroller",
              "Flexibility\u000c Unroller PolySurface",
               "Flexibility",
              "Surface")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Breps", "B", "Breps to unroll", GH_ParamAccess.list);
            pManager.AddPlaneParameter("Planes", "P", "Target planes", GH_ParamAccess.list, Plane.WorldXY);
            pManager.AddBooleanParameter("Explode", "E", "Explode output", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Spacing", "S", "Spacing between unrolled parts", GH_ParamAccess.item, 2.5);

            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Result", "R", "Unrolled Breps", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Brep> breps = new List<Brep>();
            List<Plane> planes = new List<Plane>();
            bool explode = false;
            double spacing = 0;

            if (!DA.GetDataList(0, breps)) return;
            // The planes input has a WorldXY default, so this normally succeeds even when nothing
            // is connected.
            if (!DA.GetDataList(1, planes)) return;
            DA.GetData(2, ref explode);
            DA.GetData(3, ref spacing);

            List<Brep> output = new List<Brep>();

            if (breps.Count > 0 && planes.Count > 0)
            {
                for (int i = 0; i < breps.Count; i++)
                {
                    Brep brep = breps[i];
                    if (brep == null) continue;

                    // Planes are matched by index, and the last plane is reused when there are
                    // fewer planes than Breps; with 3 Breps and 2 planes the indices are 0, 1, 1.
                    int planeIndex = System.Math.Min(i, planes.Count - 1);
                    Plane targetPlane = planes[planeIndex];

                    // Align Brep
                    Brep alignedBrep = brep.DuplicateBrep();
                    Transform toWorld = Transform.PlaneToPlane(targetPlane, Plane.WorldXY);
                    alignedBrep.Transform(toWorld);

                    // Unroll
                    var unroller = new Rhino.Geometry.Unroller(alignedBrep)
                    {
                        ExplodeOutput = explode,
                        ExplodeSpacing = 0.0
                    };

                    List<Brep> unrolled = new List<Brep>();
                    // Unrolled pieces are added to the list. Because ExplodeSpacing is zero,
                    // exploded pieces stay where the unroller places them, and only the per-Brep
                    // offset below separates results.
                    unroller.PerformUnroll(unrolled);

                    // Offset panels for visual separation
                    Vector3d offset = new Vector3d(spacing * i, 0, 0);
                    // The offset grows with the Brep's index, so a spacing of 2.5 puts Brep 2 at 5
                    // units. A skipped null Brep still uses up its index, which leaves an empty
                    // slot.
                    Transform offsetTransform = Transform.Translation(offset);

                    foreach (Brep unrolledBrep in unrolled)
                    {
                        Brep movedBrep = unrolledBrep.DuplicateBrep();
                        movedBrep.Transform(offsetTransform);
                        // The offset is applied in world XY before mapping back, so on the target
                        // plane it runs along that plane's X axis.
                        movedBrep.Transform(Transform.PlaneToPlane(Plane.WorldXY, targetPlane));
                        output.Add(movedBrep); // Back to target plane
                    }
                }
            }

            DA.SetDataList(0, output);
        }

        public override GH_Exposure Exposure => GH_Exposure.senary;

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Unrol;
        public override System.Guid ComponentGuid => new System.Guid("877046BD-C05D-415C-8D6B-DEA741D6CEB7");
    }
}
