using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Flexibility.Properties;


namespace Flexibility.curve
{
    public class Spiral_Variable:GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public Spiral_Variable():base("Spiral Variable", "Spiral Variable",
              "Flexibility\n\f Spiral Variable",
              "Flexibility", "Curve")
        {

        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "Pt", "Point", GH_ParamAccess.item, new Point3d(0, 0, 0));
            pManager.AddVectorParameter("Axisdirction", "axisdir", "Axisdirction", GH_ParamAccess.item, new Vector3d(0, 0, 1));
            pManager.AddPointParameter("radiusPoint", "RadiiPt", "RadiusPoint", GH_ParamAccess.item, new Point3d(2.5412555515, -1.3809756425, 0));
            pManager.AddNumberParameter("pitch", "pitch", "pitch", GH_ParamAccess.item, 2.0);
            pManager.AddNumberParameter("turnCount", "turnCount", "turnCount", GH_ParamAccess.item, 5.0);
            pManager.AddNumberParameter("r0", "r0", "Radius0", GH_ParamAccess.item, 2.8);
            pManager.AddNumberParameter("r1", "r1", "Radius1", GH_ParamAccess.list, new List<double> { 11.6, 2.7, .85, 5.5});
            pManager.AddBooleanParameter("varible", "varible", "varible", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("join?", "join", "join Curves?", GH_ParamAccess.item, true);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("spiral", "spiral", "spiral", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Point3d point = default(Point3d);
            Vector3d normal = default(Vector3d);
            Point3d radiipoint = default(Point3d);
            // These starting values are replaced by the input defaults registered above whenever
            // an input is present.
            double pitch = 2.5;
            double turns = 2.8;
            double R0 = 2.8;
            List<double> R1s = new List<double>();
            bool varible = true;
            bool joinc = true;

            DA.GetData(0, ref point);
            DA.GetData(1, ref normal);
            DA.GetData(2, ref radiipoint);
            DA.GetData(3, ref pitch);
            DA.GetData(4, ref turns);
            DA.GetData(5, ref R0);
            DA.GetDataList(6, R1s);
            DA.GetData(7, ref varible);
            DA.GetData(8, ref joinc);

            List<NurbsCurve> spiraloutr = new List<NurbsCurve>();

            List<NurbsCurve> spiral = new List<NurbsCurve>();

            // Segments chain their radii: each one starts at the previous end radius. With r0 =
            // 2.8 and r1 = {11.6, 2.7, 0.85, 5.5} the segments run 2.8→11.6, 11.6→2.7, 2.7→0.85
            // and 0.85→5.5.
            for (int i = 0; i < R1s.Count; i++) {
                spiral.Add(NurbsCurve.CreateSpiral(point, normal, radiipoint, pitch, turns, R0, R1s[i]));
                // Without this update every segment would start again from the input r0.
                R0 = R1s[i];
            }

            spiraloutr = spiral;
            if (varible) {
                List<NurbsCurve> spiralr = new List<NurbsCurve>(spiral);
                // ToList copies the list but not the curves, and Transform changes a curve in
                // place, so the shift below also moves the curves held in spiral.
                List<NurbsCurve> poloylineList = spiral.ToList();
                for (int i = 0; i < poloylineList.Count; i++) {
                    // Every segment is built from the same base point, so segment i is lifted by i
                    // × turns × pitch along the normal to stack them. With the defaults that is 5
                    // × 2 = 10 units per segment; a non-unit normal scales the lift by its length.
                    Transform transform3 = Transform.Translation(normal * (i * turns * pitch));
                    poloylineList[i].Transform(transform3);
                }
                if (joinc) {
                    // After the lift each segment starts where the previous one ended, which lets
                    // JoinCurves link them into one spiral; the ends join when they fall within
                    // the document tolerance.
                    Curve[] spiralpolyR3 = Curve.JoinCurves(poloylineList, DocumentTolerance());
                    DA.SetDataList(0, spiralpolyR3);
                }
                else
                    DA.SetDataList(0, poloylineList);
            }
            else
                DA.SetDataList(0, spiral);
        }

        protected override System.Drawing.Bitmap Icon => Resources.Spiral_Variable;

        public override GH_Exposure Exposure => GH_Exposure.tertiary;


        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("0EF28B0E-28CF-4140-AEB1-DBDE48B89FC2"); }
        }
    }
}
