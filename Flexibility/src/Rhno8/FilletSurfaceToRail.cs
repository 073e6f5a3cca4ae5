/*
 * Runs Rhino 8's rail-driven fillet between the first faces of two Breps and returns the three
 * lists of Breps that the call fills. The rail curve, division count and arc list come from
 * inputs, while the remaining numeric and split-type arguments are fixed in the call. The output
 * lists start empty and are written even when a Brep input is null, so in that case each output is
 * an empty list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;

namespace Flexibility.Rhno8
{
    public class FilletSurfaceToRail : GH_Component
    {
        public FilletSurfaceToRail()
          : base("Fillet Surface ToRail", "Fillet Srf ToRail",
              "Flexibility\n\f " +
              "FilletSurfaceToRail",
              "Flexibility", "Rhino8")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("surfaceA", "A", "First surface", GH_ParamAccess.item);
            pManager.AddBrepParameter("surfaceB", "B", "Second surface", GH_ParamAccess.item);
            pManager.AddCurveParameter("curve", "Crv", "Rail curve", GH_ParamAccess.item);
            // The division count defaults to 12 when nothing is connected.
            pManager.AddIntegerParameter("div", "Div", "Divide count", GH_ParamAccess.item, 12);
            // List access: the whole arc list is handed to the fillet call, and it defaults to two
            // values when the input is unconnected.
            pManager.AddNumberParameter("arc", "Arc", "Arc list", GH_ParamAccess.list, new List<double> { 0.64, 0.58 });
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("A", "A", "Output A", GH_ParamAccess.list);
            pManager.AddBrepParameter("B", "B", "Output B", GH_ParamAccess.list);
            pManager.AddBrepParameter("C", "C", "Output C", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep brepA = null;
            Brep brepB = null;
            Curve rail = null;
            int div = 0;
            List<double> arc = new List<double>();

            if (!DA.GetData(0, ref brepA)) return;
            if (!DA.GetData(1, ref brepB)) return;
            if (!DA.GetData(2, ref rail)) return;
            if (!DA.GetData(3, ref div)) return;
            if (!DA.GetDataList(4, arc)) return;

            List<Brep> outA = new List<Brep>();
            List<Brep> outB = new List<Brep>();
            List<Brep> outC = new List<Brep>();
            double[] p = new double[6];

            if (brepA != null && brepB != null)
            {
                // srfA and srfB are plain references to the input Breps, not copies.
                var srfB = brepB;
                var srfA = brepA;
                // Only Faces[0] of each Brep takes part. The trim split type and the 0.01
                // tolerance are fixed, and the results are appended in place to outA, outB and
                // outC.
                srfA.Faces[0].FilletSurfaceToRail(rail, srfB.Faces[0], 0.5, 0.5, 3, 3, arc, div,
                          true, FilletSurfaceSplitType.Trim, 0.01, outA, outB, outC, out p);
            }

            DA.SetDataList(0, outA);
            DA.SetDataList(1, outB);
            DA.SetDataList(2, outC);
        }


        protected override System.Drawing.Bitmap Icon
        {
            get { return Flexibility.Properties.Resources.FilletSurfaceToRail; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("7C77DA2C-A975-4641-918F-9CC88555654A"); }
        }
    }
}
