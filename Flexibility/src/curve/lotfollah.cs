using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Flexibility.curve { public class lotfollah : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Lotfollah class.
        /// </summary>
        public lotfollah()
          : base("lotfollah", "lotfollah",
              "Flexibility\n\f - پترن  گنبد شیخ لطف الله-  lotfollah in isfahan/Iran Pattern Dome",
              "Flexibility", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("density", "dens", "density", GH_ParamAccess.item, 8);

            pManager.AddNumberParameter("compact", "comp", "compact", GH_ParamAccess.item, 2);

            pManager.AddIntegerParameter("Radius", "R", "adius", GH_ParamAccess.item, 5);

            pManager.AddIntegerParameter("Number", "N", "Number", GH_ParamAccess.item, 5);

            pManager.AddIntegerParameter("step", "step", "step", GH_ParamAccess.item, 200);

            pManager.AddIntegerParameter("degree", "d", "degree", GH_ParamAccess.item, 5);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Curves", GH_ParamAccess.list);
        }
        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            int d = 8;
            double c = 2;

            int R = 5;
            int N = 5;
            int step = 200;
            int deg = 5;

            da.GetData(0, ref d);
            da.GetData(1, ref c);

            da.GetData(2, ref R);

            da.GetData(3, ref N);

            da.GetData(4, ref step);

            da.GetData(5, ref deg);

            // k is the number of repeated sectors around the centre. Example: density 8 and
            // compact 2 give k = 16, so each sector spans 360/16 = 22.5°.
            var k = d * c;

            // s is the angular step in degrees. With k = 16 and step 200, s = 22.5/200 = 0.1125°.
            // The list starts at 0 and gets step more values, so it holds step + 1 angles covering
            // one sector, apart from rounding in the repeated addition.
            var s = (360.0 / k) / step;
            var ss = s;
            var angle = new List<double>() { 0 };
            var domain = new List<double>();
            var domaindeg = new List<double>();
            var ang = new List<double>();
            for (int i = 0; i < step; i++)
            {
                angle.Add(s);
                s += ss;
            }
            // There is one ring for each value R, R+90, R+180, … below N·90. Example: R = 5 and N
            // = 5 give 5, 95, 185, 275 and 365, so five rings. A larger R gives fewer than N
            // rings.
            for (double i = R; i < (N * 90); i += 90.0)
            {
                ang.Add(i);
            }

            var Matrix = new DataTree<double>();
            var it = 0;
            foreach (var item in ang)
            {
                foreach (var item1 in angle)
                {
                    // Both angles are converted to radians. Each branch holds the radii of one
                    // ring in the same order as angle, so the point loop reads them by index u.
                    Matrix.Add(result(RhinoMath.ToRadians(item1), RhinoMath.ToRadians(item), k), new Grasshopper.Kernel.Data.GH_Path(it));
                    domain.Add(RhinoMath.ToRadians(item));
                    domaindeg.Add(RhinoMath.ToRadians(item1));
                }

                it++;
            }

            var Points = new DataTree<Point3d>();
            var u = 0;


            for (int j = 0; j < Matrix.BranchCount; j++)
            {
                u = 0;
                foreach (var item2 in angle)
                {
                    // The polar angle is in degrees and the elevation is 0, so every point lies in
                    // the world XY plane.
                    Points.Add(Polar.PolarPT(Plane.WorldXY, item2, 0, Matrix[new Grasshopper.Kernel.Data.GH_Path(j), u], true), new Grasshopper.Kernel.Data.GH_Path(j));
                    u++;
                }
            }
            var Curves = new List<Curve>();
            for (int i = 0; i < Points.BranchCount; i++)
            {
                // This builds one interpolated curve per ring through step + 1 points, with deg as
                // the degree.
                Curves.Add(Curve.CreateInterpolatedCurve(Points.EnsurePath(new Grasshopper.Kernel.Data.GH_Path(i)), deg));
            }

            var Curvesla = new DataTree<Curve>();

            // Each ring curve is copied at 360/k steps. The loop runs ceil(k) times when k is not
            // an integer. Branches are keyed by ring index, so each branch gathers every rotation
            // of one ring.
            for (int o = 0; o < k; o++)
            {
                var id = 0;
                foreach (var item3 in Curves)
                {
                    var tf = Transform.Rotation(((2 * Math.PI) / k) * o, Point3d.Origin);
                    var n = item3.DuplicateCurve();
                    n.Transform(tf);
                    Curvesla.Add(n, new Grasshopper.Kernel.Data.GH_Path(id));

                    id++;
                }

            }

            var curvescomp = new List<Curve>();
            for (int i = 0; i < Curvesla.BranchCount; i++)
            {
                // The rotated copies of a ring are joined, and only the first joined curve is
                // kept.
                curvescomp.Add(Curve.JoinCurves(Curvesla.EnsurePath(new Grasshopper.Kernel.Data.GH_Path(i)), DocumentTolerance())[0]);
            }

            var angulo = 360.0 / k;



            var Curvesla2 = new List<Curve>();

            // curvescomp is read by index up to N − 1 or its last ring, whichever is first. Even rings
            // stay in place (a rotation by 0). Odd rings turn by half a sector, e.g. 11.25° for k
            // = 16, so neighbouring rings alternate.
            for (int e = 0; e < Math.Min(N, curvescomp.Count); e++)
            {
                var tf = Transform.Rotation(RhinoMath.ToRadians(0), Point3d.Origin);
                var tf2 = Transform.Rotation(RhinoMath.ToRadians(angulo/2.0), Point3d.Origin);
                var n = curvescomp[e].DuplicateCurve();
                if(e % 2 == 0)
                    n.Transform(tf);
                else
                    n.Transform(tf2);
                Curvesla2.Add(n);

            }


            var exit=Curvesla2;

            da.SetDataList(0, exit);
        }
        /// <summary>
        /// This gives the radius at polar angle xx (radians) for a ring of base value r. With t =
        /// k·xx/π, the Floor term wraps t into [−1, 1) and Abs turns it into a triangle wave in [0,
        /// 1]. Asin of the rescaled wave, halved, keeps the result within r ± π/4. The period is
        /// 2π/k, one sector: xx = 0 gives r − π/4 and xx = π/k gives r + π/4.
        /// </summary>
        private double result(double xx, double r, double k) {
            var dd = (r + ((Math.Asin(-1.0 + (2.0 * Math.Abs(((k / Math.PI) * xx) - (2.0 * Math.Floor(((k / Math.PI) * xx + (1.0)) * (0.5))))))) / 2.0));
            return dd; }
        private Point3d polarr(Point3d bas, double ang, double offset)
        {
            var ut = Transform.Translation(Vector3d.XAxis);
            var uv = bas;
            uv.Transform(ut);
            var tf = Transform.Rotation(RhinoMath.ToRadians(ang), bas);
            uv.Transform(tf);

            var v = new Vector3d(uv - bas);
            v.Unitize();
            ut = Transform.Translation(v * offset);
            bas.Transform(ut);

            return bas;
        }

        /// <summary>
        /// The Exposure property controls where in the panel a component icon 
        /// will appear. There are seven possible locations (primary to septenary), 
        /// each of which can be combined with the GH_Exposure.obscure flag, which 
        /// ensures the component will only be visible on panel dropdowns.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override System.Drawing.Bitmap Icon => Properties.Resources.vect_final;
        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("322FCEAD-07A7-4E18-8856-76717B63F7FB"); }

        }
        public static class Polar {
            //Degree
            public static Point3d PolarPT(Plane P, double xy, double z, double d, bool degree)
            {
                var r = Math.Cos(z);
                var PP = new Point3d(d * r * Math.Cos(xy), d * r * Math.Sin(xy), d * Math.Sin(z));
                if (degree)
                {
                    r = Math.Cos(Rhino.RhinoMath.ToRadians(z));
                    PP = new Point3d(d * r * Math.Cos(Rhino.RhinoMath.ToRadians(xy)), d * r * Math.Sin(Rhino.RhinoMath.ToRadians(xy)), d * Math.Sin(Rhino.RhinoMath.ToRadians(z)));
                }
                PP.Transform(Transform.PlaneToPlane(Plane.WorldXY, P));
                return PP;

            }

            //Cylindrical
            public static Point3d PoinCylindrical(Plane P, double xy, double Elevation, double r, bool degree)
            {
                var PP = new Point3d(r * Math.Cos(xy), r * Math.Sin(xy), Elevation);
                if (degree)
                    PP = new Point3d(r * Math.Cos(Math.PI / 180 * xy), r * Math.Sin(Math.PI / 180 * xy), Elevation);

                PP.Transform(Transform.PlaneToPlane(Plane.WorldXY, P));
                return PP;
            }


        }
        }
}
