/*
 * Grasshopper component that grows a fractal outline from an input curve, or from a default
 * pentagon when none is given. The shape is turned into a polyline and broken into two-point
 * segment polylines. Each growth pass replaces every segment with a chain built between two inner
 * points at fractions delt and 1-delt along it, then breaks the chain into segments again. The
 * final segment list is the output.
 */
using System;
using Grasshopper.Kernel;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;


//https://compudesign.daap.uc.edu/fractals/subdivide.html
//psuedocode
#region pseudo code
/*
 * input= polygon[p1,p2,p3,..pn], int depth=3, unit<=.50
 *  
 *   for i<depth; the depth get amplified in each grow
 *      for p.count>p.seg
 *          if(unit==.50) // if the user like to keep model strict and keen 
 *              ddl=1/(i+1)    // ddl = delta lenght for each recursive call
 *           
 */
#endregion
namespace Flexibility.curve
{
    public class FractalB: GH_Component
    {
        public FractalB()
          : base("FractalB", "FractalB",
              "Flexibility\n\f FractalB",
              "Flexibility", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Optional, so when nothing is connected curv stays null and the default pentagon is
            // used instead.
            pManager.AddCurveParameter("Polyline", "plline", "Polyline Or Curve Only input", GH_ParamAccess.item);  //0
            // The loop runs n-1 passes, so the default 5 gives four passes.
            pManager.AddIntegerParameter("n", "n", "1<Numbser Of grow Fractal<12", GH_ParamAccess.item, 5); //1
            pManager.AddIntegerParameter("segment", "seg", "3<=SegmentCount for base Fractal<15", GH_ParamAccess.item, 4); //2
            // A value of exactly 0.5 switches from a fixed fraction to one that depends on the
            // segment's index.
            pManager.AddNumberParameter("amp", "amp", "0 <=amplification<=1.00", GH_ParamAccess.item, .41); // 3
            pManager.AddBooleanParameter("side", "side", "side of Grow", GH_ParamAccess.item, false); //4

            pManager[0].Optional =true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Polyline", "plline", "Polyline Or Curve Only input", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve? curv = null;
            int n = 5;
            int seg = 5;
            double amp = .28;
            bool side = false;

            da.GetData(0, ref curv);
            da.GetData(1, ref n);
            da.GetData(2, ref seg);
            da.GetData(3, ref amp);
            da.GetData(4, ref side);

            // The default is a five-sided polygon inscribed in a radius-12 circle centred on the
            // world origin.
            Polyline poly = curv is not null? 
                curv.ToPolyline(1e-05, 1e-05, 0, 0).ToPolyline(): Polyline.CreateInscribedPolygon(new Circle(12),5);

            // Each segment is held as its own two-point polyline, so every pass treats segments
            // independently.
            List<Polyline> polis = new();
            for (int i = 0; i < poly.SegmentCount; i++)
            {
                Line m = poly.SegmentAt(i);
                Polyline p = new(new []{m.From,m.To});
                polis.Add(p);
            }

            // unit is false only when amp is within 1e-9 of 0.5.
            bool unit = Math.Abs(amp - .50) > 1e-9;
            double dd = amp;
            // Starting at 1 means n <= 1 outputs the split segments unchanged.
            for (int i = 1; i < n; i++)
            {
                List<Polyline> p = new();
                for (int j = 0; j < polis.Count; j++)
                {
                    // With amp 0.5 the fraction shrinks along the list: j = 0 gives 0.48 and j = 2
                    // gives 0.16; the list grows every pass, so later segments get very small
                    // fractions.
                    var delt = unit ? dd : .48 / (j + 1);

                    List<Point3d> op = polis[j]!.ToList();
                    // Segments always have two points here, so these are the segment's start and
                    // end.
                    Point3d old = op[0], dist = op[op.Count - 1];

                    // start
                    Point3d v1 = new(
                        old.X + delt * (dist.X - old.X),
                        old.Y + delt * (dist.Y - old.Y),
                        old.Z + delt * (dist.Z - old.Z)
                    );

                    // end

                    Point3d v2 = new(
                        old.X + (1 - delt) * (dist.X - old.X),
                        old.Y + (1 - delt) * (dist.Y - old.Y),
                        old.Z + (1 - delt) * (dist.Z - old.Z)
                    );

                    // v1 and v2 sit at fractions delt and 1-delt: for (0,0,0)-(10,0,0) with delt
                    // 0.41 they are (4.1,0,0) and (5.9,0,0).
                    Polyline polyline1 = pg.PolylineEdge2(v1, v2, seg, side);

                    // The guard keeps RemoveAt from running on an empty result.
                    if (polyline1.Count > 0)
                        polyline1.RemoveAt(0);

                    // True whenever delt < 0.5, e.g. 0.59 > 0.41.
                    if (Math.Abs(1 - delt) > delt)
                        pg.swap(ref old, ref dist);

                    if (side == false)
                        polyline1.Reverse();

                    // The path runs from dist, through the chain points, to old.
                    Polyline jtPolyline = new();
                    jtPolyline.Add(dist);
                    jtPolyline.AddRange(polyline1.ToList());
                    jtPolyline.Add(old);


                    for (int z = 0; z < jtPolyline.SegmentCount; z++)
                    {
                        Line m = jtPolyline.SegmentAt(z);
                        Polyline km = new(new []{m.From,m.To});
                        p.Add(km);
                    }
                }
                polis = p.ToList();
            }
            // Output is a list of separate two-point polylines, not one joined curve.
            da.SetDataList(0,polis);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.fractalB;

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// Must stay fixed, or saved definitions using this component fail to load it.
        /// </summary>
        public override Guid ComponentGuid =>
            new("FA3CD99A-E36A-4C22-86D4-32C17CAE0653");
    }
}
