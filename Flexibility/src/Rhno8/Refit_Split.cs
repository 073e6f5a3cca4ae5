/*
 * Splits a single-face surface by a sequence of curves, refitting as it goes. It returns either
 * one piece per curve plus the final remainder, or the divided sections. For each curve, the
 * current surface is split once without division; the first piece is collected and the second
 * piece becomes the surface for the next curve. When division is on, a second split of the same
 * surface with division enabled supplies the section surfaces. The per-curve lists are cleared at
 * the start of each pass, so the second output holds only the last curve's results.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;

using Rhino.Geometry;

namespace Flexibility.Rhno8
{
    public class Refit_Split : GH_Component
    {
        public Refit_Split()
          : base("Split Refit Surface", "Refit Split",
              "Flexibility\n\f" +
              "SplitRefitSurface\n\fRefitSplit\nonly for Rhino8",
              "Flexibility", "Rhino8")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "Srf", "Base surface (as Brep with 1 face)", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curves", "Crv", "Splitting curves", GH_ParamAccess.list);
            pManager.AddNumberParameter("Knots", "Knots", "Refit knots array", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Meet Curve", "Meet", "Refit meets curve?", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Divide Sections", "Divide", "Divide into sections?", GH_ParamAccess.item);
            pManager.AddVectorParameter("Direction", "Vec", "Refit direction vector", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surfaces", "A", "Refit/split result surfaces", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Last Refitted", "B", "Last refitted surface", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep sourceBrep = null;
            // A flat list of curves; their order is the order in which the surface is cut.
            List<Curve> curveTree = new List<Curve>();
            List<double> knotTree = new List<double>();
            bool meetBool = false;
            bool divideBool = false;

            // The direction passed to every refit call.
            Vector3d vector = new Vector3d();

            if (!DA.GetData(0, ref sourceBrep)) return;
            if (!DA.GetDataList(1, curveTree)) return;
            if (!DA.GetDataList(2, knotTree)) return;
            if (!DA.GetData(3, ref meetBool)) return;
            if (!DA.GetData(4, ref divideBool)) return;
            if (!DA.GetData(5, ref vector)) return;

            // With no curves there is nothing to split, and no output is set.
            if (sourceBrep != null && curveTree.Count > 0)
            {
                List<Surface> listOfSurface = new List<Surface>();
                List<Surface> surfaceTree = new List<Surface>();

                List<Surface> outputs1 = new List<Surface>();
                List<Surface> outputs2 = new List<Surface>();
                List<Surface> outputs3 = new List<Surface>();
                List<Surface> outputs4 = new List<Surface>();

                List<Curve> newCurveTree = new List<Curve>();
                Curve splitted0 = null;
                Curve splitted1 = null;

                // With curves c0, c1 and c2 and no division, listOfSurface ends as the first
                // pieces from c0, c1 and c2 followed by the piece remaining after c2, which makes
                // four surfaces.
                foreach (var sp in curveTree)
                {
                    outputs1.Clear();
                    outputs2.Clear();
                    outputs3.Clear();
                    outputs4.Clear();

                    // This is the non-dividing split. outputs1 and outputs2 receive its two groups
                    // of pieces, and 0.0001 is the fixed tolerance.
                    sourceBrep.Faces[0].RefitSplit(sp, vector, 0.0001, knotTree, meetBool,
                    false, outputs1, outputs2, newCurveTree, out splitted0, out splitted1);
                    listOfSurface.Add(outputs1[0]);

                    if (divideBool)
                    {
                        // Repeats the split on the same face with division on. The outputs3 pieces
                        // are kept for every curve; the outputs4 pieces are kept only for the last
                        // curve.
                        sourceBrep.Faces[0].RefitSplit(sp, vector, 0.0001, knotTree, meetBool,
                      divideBool, outputs3, outputs4, newCurveTree, out splitted0, out splitted1);
                        surfaceTree.AddRange(outputs3);
                        // The last curve is recognised by calling Equals against the final element
                        // of the list.
                        if (sp.Equals(curveTree[curveTree.Count - 1]))
                            surfaceTree.AddRange(outputs4);
                    }

                    if (sp.Equals(curveTree[curveTree.Count - 1]))
                        listOfSurface.Add(outputs2[0]);

                    // Continuing from outputs2[0] makes the next curve cut the remaining piece
                    // rather than the original surface.
                    sourceBrep = outputs2[0].ToBrep();

                }
                // The first output is the per-curve pieces when division is off and the collected
                // sections when it is on.
                if (divideBool == false)
                    DA.SetDataList(0, listOfSurface);
                else
                    DA.SetDataList(0, surfaceTree);

                // Because outputs2 is cleared on each pass, this holds only the pieces left by the
                // last curve.
                DA.SetDataList(1, outputs2);

            }
        }


        protected override System.Drawing.Bitmap Icon
        {
            get { return Flexibility.Properties.Resources.SplitRefitSurface; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("446192AD-6C1D-4E81-B1A8-983AEDF5F218"); }
        }
    }
}
