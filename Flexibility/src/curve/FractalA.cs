using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace Flexibility.curve
{
    /// <summary>
    /// Grasshopper component that grows a Koch-style fractal by replacing every edge of a polyline
    /// with a triangular or square bump, repeated N times.
    /// </summary>
    public class FractalA : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public FractalA()
          : base("FractalA", "FractalA",
              "Flexibility\n\f FractalA",
              "Flexibility", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Polyline", "pline", "input Polyine Or Line to Created Fractal", GH_ParamAccess.item); //0
            pManager.AddIntegerParameter("N", "N", "1<Number Of Repeat growth<12", GH_ParamAccess.item, 5); //1
            pManager.AddBooleanParameter("side", "side", "side Of Grows", GH_ParamAccess.item, false); //2
            pManager.AddNumberParameter(" amplification", "amp", " amplification", GH_ParamAccess.item, 0.95);   // 3
            pManager.AddBooleanParameter("triangular? ", "triangular ", "triangular  OR Quad?", GH_ParamAccess.item, true); // 4

            // Input 0 is optional, so with nothing connected the component still runs on a
            // built-in triangle.
            pManager[0].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Polyline", "pline", "Polyine", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object is used to retrieve from inputs and store in outputs.</param>
        //https://compudesign.daap.uc.edu/fractals/koch.html
        protected override void SolveInstance(IGH_DataAccess da)
        {
            // These defaults are overwritten by the registered input defaults whenever the inputs
            // supply data.
            Curve? curv = null;
            int n = 5;
            bool side = true;
            double amp = .55;
            bool triton = true;

            da.GetData(0, ref curv);
            da.GetData(1, ref n);
            da.GetData(2, ref side);
            da.GetData(3, ref amp);
            da.GetData(4, ref triton);
            
            Polyline poly = new();

            Message = "triangular";
            if (!triton) Message = "Quad";

            List<Point3d> li;
            // GetData returns false when input 0 has no data, which selects the built-in closed
            // triangle (0,0)-(8,8)-(8,0) instead of the curve.
            if (!da.GetData(0, ref curv))
            {
                Polyline p = new(new List<Point3d> { new(0, 0, 0), new(8, 8, 0), new(8, 0, 0), new(0, 0, 0) });
                poly = p;
            }
            else
            {
                // A tolerance of 1e-05 keeps straight segments as single edges; a curved input is
                // approximated with many short edges, each of which then grows its own bumps.
                PolylineCurve polt = curv!.ToPolyline(1e-05, 1e-05, 0, 0);
                poly = polt!.ToPolyline();
            }
            li = [];
            for (int i = 0; i < poly.Count; i++)
                li.Add(poly[i]);


            int k = 0, inf = 1;
            Point3d mid = new();


            // inf flips the rotation of the normal from +90 to -90 degrees, choosing which side of
            // each edge the bumps grow on.
            if (!side)
            {
                inf = -1;
            }

            // Each pass turns every edge into 4 edges, so the point count grows as 4^n; n = 5 on a
            // 3-edge triangle gives 3 * 1024 edges, and large n quickly becomes slow.
            while (k < n)
            {
                List<Point3d> p = [];
                p.Clear();
                for (int i = 0; i < (li.Count - 1); i++)
                {
                    //siin › 1/3 › countrl point , + -Sin
                    mid = (li[i] + li[i + 1]) / 2;

                    p.Add(li[i]);
                    Vector3d m = new(li[i + 1] - li[i]);
                    m.Unitize();
                    Vector3d km = m;
                    // The rotation is about the world Z axis, so the bumps lie in the XY plane
                    // only when the edge lies in that plane.
                    m.Rotate(Math.PI / 2 * inf, Vector3d.ZAxis);
                    double dist = li[i].DistanceTo(li[i + 1]);
                    if (triton)
                    {
                        p.Add(li[i] + (km * dist / 3));
                        // The apex height is dist * sin(60 deg) / 3 * amp: with amp = 1 an
                        // equilateral peak of side dist / 3.
                        p.Add(mid + (-m * dist * Math.Sin(RhinoMath.ToRadians(60)) / 3 * amp));
                        p.Add(li[i] + (km * dist * 2 / 3));
                        // continue skips the square branch below, so exactly one bump shape is
                        // added per edge.
                        continue;
                    }
                    // Square bump: two points at the thirds, lifted by dist / 3 * amp; with amp =
                    // 1 the bump is a square of side dist / 3.
                    p.Add(li[i] + (km * dist / 3));
                    p.Add(li[i] + (km * dist / 3) + (-m * dist / 3 * amp));
                    p.Add(li[i] + (km * dist * 2 / 3) + (-m * dist / 3 * amp));
                    p.Add(li[i] + (km * dist * 2 / 3));
                }

                // Only start points are added inside the loop, so the last point is appended once
                // here to close the chain and keep its endpoint.
                p.Add(li[li.Count - 1]);

                li = p;
                k++;
            }


            Polyline vr = new (li);
            da.SetData(0, vr);
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override System.Drawing.Bitmap Icon => Properties.Resources.fractala;

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("DA1A77D4-2AFD-4D58-AC2F-4AC29CCFEFC2"); }
        }
    }
}
