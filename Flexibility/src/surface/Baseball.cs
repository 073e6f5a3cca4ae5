/*
 * Grasshopper component that builds a baseball-style sphere Brep from a center point and a radius,
 * using the active Rhino document's absolute tolerance, and returns it as a single output.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.surface
{
    public class Baseball : GH_Component
    {
        public Baseball()
          : base("Baseball", "Baseball", "Baseball", "Flexibility", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Defaults to the world origin, so the component still produces a sphere when this
            // input is left unconnected.
            pManager.AddPointParameter("cPoint", "Pt", "CenterPoint", GH_ParamAccess.item, Point3d.Origin);
            pManager.AddNumberParameter("Radius", "R", "R", GH_ParamAccess.item, 10.5);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "ball", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // 1. Declare placeholder variables and assume empty values.
            Point3d cPoint = new Point3d();
            // Placeholder only; the registered default of 10.5 or the connected value replaces it
            // when GetData succeeds.
            double rad = 2.0;

            // 2. Access active Rhino Document
            var doc = Rhino.RhinoDoc.ActiveDoc;
            // Read before the inputs so the sphere is built to the model's absolute tolerance
            // rather than to a fixed value.
            double tol = doc.ModelAbsoluteTolerance;

            // 3. Attempt to fetch data from inputs.
            DA.GetData(0, ref cPoint);
            DA.GetData(1, ref rad);

            // 4. Declare output variable
            Brep breps = Brep.CreateBaseballSphere(cPoint,rad, tol);

            // 5. Assign output to output parameter.
            DA.SetData(0, breps);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.BBaseball;
            }
        }
        

        public override Guid ComponentGuid
        {
            get { return new Guid("97C9601F-3926-4178-BD89-E862B28A62F3"); }
        }
    }
}
