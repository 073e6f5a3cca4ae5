/*
 * Grasshopper component that builds a Sierpinski-style fractal from a regular polygon with radius
 * R and s sides. SolveInstance clamps s, creates the inscribed polygon and passes it to fractal.
 * For n rounds, fractal replaces every polygon with copies scaled about each point that vertex
 * returns. The scale comes from a fixed table indexed by side count when Deform is exactly 1, and
 * is Deform itself otherwise. The output holds the last round's copies followed by the starting
 * polygon. scale searches for the first tried factor at which two copies touch.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq; using System.Collections.Concurrent; using System.Threading.Tasks;

namespace Flexibility.curve
{
    public class sierpinski_Fractal : GH_Component
    {
        public sierpinski_Fractal() : base("sierpinski Fractal", "sierpinski Fractal", "sierpinski Fractal", "Flexibility", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Radius", "R", "Radius", GH_ParamAccess.item, 12);
            pManager.AddIntegerParameter("Side?", "s?", "side", GH_ParamAccess.item,5);
            pManager.AddIntegerParameter("N?", "N?", "Number of repeat", GH_ParamAccess.item, 2);
            pManager.AddNumberParameter("Deform", "Deform", "0<=Deform<=1", GH_ParamAccess.item,1);

            
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve","crv","Crve",GH_ParamAccess.list);
          
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            // GetData results are not checked, so these starting values remain whenever the
            // matching input has no data.
            double R = 15; int s = 3; int n = 2;double deform = 1;
            da.GetData(0, ref R);
            da.GetData(1, ref s);
            da.GetData(2, ref n);
            da.GetData(3, ref deform);

            // The side count is kept within 3 to 19, matching the 17 entries of scaleSave read at
            // index s - 3.
            if (s >= 19) s = 19;
            if (s <= 3) s = 3;

            Polyline pol = Polyline.CreateInscribedPolygon(new Circle(R), s);
            List<Polyline> pl = new List<Polyline>() { pol };

            List<double> scaleSave = new List<double> { 0.5, 0.333334, 0.381966, 0.333334, 0.307979,
                0.292894, 0.257773, 0.236068, 0.221566, 0.211325, 0.194246, 0.182019, 0.17291, 0.165911, 0.155789, 0.147956, 0.141748 };

            List<Polyline> plf=new List<Polyline>();
            // Deform equal to 1 selects the tabulated factor for this side count; for example, s =
            // 5 reads scaleSave[2].
            if (deform == 1)
            {
                plf = fractal(pl, n,scaleSave[s-3]);
            }
            else
            { plf = fractal(pl, n, deform); }
            // The original polygon goes last, after all the copies. With s = 5 and n = 2, the list
            // holds 25 copies followed by it.
            plf.Add(pl[0]);
            
            da.SetDataList(0, plf);

        }

        List<Point3d> vertex(Polyline polyline)
        {
            List<Point3d> vertices=new List<Point3d>();
            // A closed polyline repeats its first point at the end, so Count - 1 is the side count
            // and the loop skips the duplicate. A four-sided polygon is handled differently and
            // yields eight points sampled at even steps over a 0 to 1 parameter domain.
            if (polyline.Count - 1 != 4)
            {
                for (int i = 0; i < polyline.Count - 1; i++)
                {
                    vertices.Add(polyline[i]);
                }
            }
            else
            {
                NurbsCurve nurbsCurve = polyline.ToNurbsCurve();
                nurbsCurve.Domain = new Interval(0, 1);
                for (int i = 0; i < 8; i++)
                {
                    double par = i / 8.0;
                    vertices.Add(nurbsCurve.PointAt(par));
                }
              
            }
            return vertices;
        }



        List<Polyline> fractal(List<Polyline> pl,int n,double sc)
        {
            List<Polyline> tpl = pl.ToList();
            // Each round multiplies the polygon count by the number of points vertex returns. A
            // square gives 8 copies, then 64 after two rounds.
            for (int i = 0; i < n; i++)
            {
                // Parallel.ForEach adds results from several threads, so they go into a
                // ConcurrentBag. Its order is not fixed, so the output order can vary between
                // runs.
                ConcurrentBag<Polyline> distinctCurves = new ConcurrentBag<Polyline>();
                Parallel.ForEach(tpl, tr =>
                {
                    List<Point3d> ve = vertex(tr);

                    for (int j = 0; j < ve.Count; j++)
                    {
                        // Scaling about a vertex by sc keeps that vertex in place and shrinks the
                        // polygon toward it.
                        Transform tra = Transform.Scale(ve[j], sc);
                        Polyline trdup = tr.Duplicate();
                        trdup.Transform(tra);
                        distinctCurves.Add(trdup);
                       
                    }
                });
                tpl = distinctCurves.ToList();
            }
            return tpl;
        }

        /// <summary>
        /// Tries the factors tol, 2·tol and so on for floor(1/tol) steps (ten steps when tol =
        /// 0.1), building one round of copies each time. It returns the first factor at which the
        /// first two copies intersect within tol, or 0 if none do.
        /// </summary>
        double scale(List<Polyline> pl,double tol)
        {
            List<Polyline> tpl = new List<Polyline>();
            int sp=(int)Math.Floor((1/tol));
            double sc = 0;
            double sc3 = tol;
            for (int i = 0; i < sp; i++)
            {

                tpl = fractal(pl, 1, sc3);
                var inter= Rhino.Geometry.Intersect.Intersection.CurveCurve(tpl[0].ToNurbsCurve(), tpl[1].ToNurbsCurve(), tol, tol);
                if (inter.Count!=0)
                {
                    sc = sc3;
                    break;
                }
                sc3+=tol;
            }
            return sc;
        }
        public override GH_Exposure Exposure => GH_Exposure.tertiary;


        protected override System.Drawing.Bitmap Icon => Flexibility.Properties.Resources.fractal_c;


        /// <summary>
        /// This value must stay constant so saved definitions keep finding this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("53FC3E9A-8829-421D-A6D2-0C2C43AAC0DC"); }
        }
    }
}
