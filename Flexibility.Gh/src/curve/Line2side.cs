/*
 * Builds a straight line between two points and returns it as a NURBS curve. When the both-sides
 * flag is set, the start is pushed back by the full start-to-end vector, so the line has double
 * length.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Gh.curve
{
    public class Line2side : GH_Component
    {

        public Line2side() : base("Line2side", "Line2side", "Flexibility.Gh\n\f Line2side","Flexibility.Gh" , "Curve") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Start Point", "Start", "Start Point", GH_ParamAccess.item, new Point3d(0, 0, 0));
            pManager.AddPointParameter("End Point", "End", "End Point", GH_ParamAccess.item, new Point3d(2.5, 2.5, 0));
            pManager.AddBooleanParameter("BothSide", "2side?", "BothSide", GH_ParamAccess.item, true);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Line", "Line", "Line", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            // These local values are kept only when GetData fails; otherwise the registered
            // defaults or wired inputs replace them.
            Point3d P1 = new Point3d(0, 0, 0);
            Point3d P2 = new Point3d(0, 2.5, 0);
            bool b = true;

            da.GetData(0, ref P1);
            da.GetData(1, ref P2);
            da.GetData(2, ref b);


            Vector3d V = new Vector3d(P2 - P1);
            Line L = new Line(P1, P2);

            // Example with the input defaults: V is (2.5,2.5,0), so P1 moves from the origin to
            // (-2.5,-2.5,0) and the line runs to (2.5,2.5,0), centred on the original start.
            if (b)
            {
                var s = Transform.Translation(-V);
                P1.Transform(s);
                L = new Line(P1, P2);
            }
            NurbsCurve N = L.ToNurbsCurve();

            da.SetData(0, N);
        }

        protected override Bitmap Icon => Properties.Resources.Line2Side;
        
        public override GH_Exposure Exposure => GH_Exposure.quinary;

        public override Guid ComponentGuid
        {
            get { return new Guid("4789F42E-EBCD-49BB-8AC8-248C6E7322B1"); }
        }
    }
}
