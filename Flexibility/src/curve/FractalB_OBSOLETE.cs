using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;


using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Display;


namespace Flexibility.curve
{
    /// <summary>
    /// Former version of FractalB, hidden from the toolbar and kept so saved files that used its
    /// Guid still load; it also draws its own dashed preview.
    /// </summary>
    public class FractalB_OBSOLETE : GH_Component
    {

        //https://compudesign.daap.uc.edu/fractals/subdivide.html
        //psuedocode
        #region pseudo code
        /*
         * input= polygon[p1,p2,p3,..pn], int depth=3, unit<.50
         *  
         *   for i<depth; the depth get amplified in each grow
         *      for p.count>p.seg
         *          if(unit==.50) // if user like to keep model strict and keen 
         *              ddl=1/(i+1)    // ddl = delta lenght for each recursive call
         *           
         */
        #endregion


        private Rhino.Geometry.BoundingBox _clip;

        /// <summary>
        /// Preview cache; the three lists are indexed in parallel, so each curve at index i is
        /// drawn with colour and width i.
        /// </summary>
        private readonly List<Rhino.Geometry.Curve> _curves = new List<Rhino.Geometry.Curve>();
        private readonly List<Color> _colors = new List<Color>();
        private readonly List<int> _widths = new List<int>();
        public FractalB_OBSOLETE()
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
            pManager.AddCurveParameter("Polyline", "plline", "Polyline Or Curve Only input", GH_ParamAccess.item);  //0
            pManager.AddIntegerParameter("n", "n", "1<Numbser Of grow Fractal<12", GH_ParamAccess.item, 5); //1
            pManager.AddIntegerParameter("segment", "seg", "3<=SegmentCount for base Fractal<15", GH_ParamAccess.item, 5); //2
            pManager.AddNumberParameter("amp", "amp", "0 <=amplification<=1.00", GH_ParamAccess.item, .438); // 3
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
        /// Resets the preview cache once before the solutions run, so the following SolveInstance
        /// calls add to it without leftovers from the previous solution.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            _clip = BoundingBox.Empty;

            _curves.Clear(); _colors.Clear(); _widths.Clear();
        }
        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve? curv=null;
            int n = 5;
            int seg = 5;
            double amp = .28;
            bool side = false;

            da.GetData(0, ref curv);
            da.GetData(1, ref n);
            da.GetData(2, ref seg);
            da.GetData(3, ref amp);
            da.GetData(4, ref side);

            Polyline poly = new();

            // GetData returns false when input 0 has no data, which selects the built-in pentagon.
            if (!da.GetData(0, ref curv))
            {

                Polyline p = Polyline.CreateInscribedPolygon(new Circle(12),5);
                poly = p;
            }
            else
            {
                PolylineCurve polt=curv!.ToPolyline(1e-05, 1e-05, 0, 0);
                poly = polt!.ToPolyline();
            }


            List<Polyline> polis = [];
            for(int i=0; i <poly.SegmentCount; i++)
            {
                Line line = poly.SegmentAt(i);
                PolylineCurve polCurv = line.ToNurbsCurve().ToPolyline(0.00001, 0.00001, 0, 0);
                Polyline m = polCurv.ToPolyline();
                polis.Add(m);
            }
            for (int i = 1; i < n ; i++)
            {
                
                    List<Polyline> p = new List<Polyline>();
                    for(int j = 0; j < polis.Count; j++)
                    {
                        List<Point3d> q = new();
                        // 0.48 / (j + 1) is used only when amp is exactly 0.5; any other amp is
                        // used directly as delt.
                        double delt = .48 / (j + 1);
                        delt= amp == .50 ? delt:amp;

                        NurbsCurve t1 = polis[j].ToNurbsCurve();
                        // After reparametrization, the parameters passed to PointAt below are
                        // taken as fractions along each edge.
                        pg.ReparametrizeCurve(t1);

                        Point3d first = t1.PointAt(0);

                        //siin
                        Point3d v1 = t1.PointAt(delt);
                
                        //+sin
                        Point3d v2 = t1.PointAt((Math.Abs(1-delt)));

                        Point3d end = t1.PointAt(1);
                  
                        // siin 
                        Polyline polyline1 = pg.PolylineEdge2(v1, v2, seg,side) ;
                        _ =polyline1.ToPolylineCurve();
                        // Drops the first point of the bent part, so the chain below starts at end
                        // and then moves into the bent points.
                        polyline1.RemoveAt(0);
                        // Swaps first and end only when delt is below 0.5, matching the ordering
                        // in FractalB.
                        if (Math.Abs(1-delt) > delt)
                              pg.swap(ref first,ref end);

                        if (side == false)
                              polyline1.Reverse();

                        // path
                        q.Add(end);
                        for (int c = 0; c < polyline1.Count; c++)   
                            q.Add(polyline1[c]);
                        q.Add(first);

                        Polyline jtPolyline = new(q);

                        for (int z = 0; z < jtPolyline.SegmentCount; z++)
                        {
                            Line m = jtPolyline.SegmentAt(z);

                            PolylineCurve polCurv = m.ToNurbsCurve().ToPolyline(0.00001, 0.00001, 0, 0);

                            Polyline ki = polCurv.ToPolyline();

                            p.Add(ki);
                        }
                        q.Clear(); 
                    }
               
                    polis= p.ToList();
                    p.Clear();
            }
            da.SetDataList(0,polis);

            // Results are drawn pink with a solid line and the source polyline with a dash pattern
            // of "1.0".
            foreach(Polyline t in polis)
            {
                prvc(t.ToNurbsCurve(),0, Color.DeepPink, 2);

            }
            prvc(poly.ToNurbsCurve(), 2, Color.AliceBlue, 2);

          
        }

        /// <summary>
        /// mode picks a dash pattern string: 0 solid, 1 short dash with gap, 2 alternating 1.0 dash
        /// and gap, anything else a dash-dot pattern.
        /// </summary>
        private void prvc(Curve curve, int mode , Color Colour, int Width)
        {
            String Pattern = "";
            if (mode == 0)
            {
                Pattern = "";
            }
            else if (mode == 1)
            {
                Pattern = "0.1 1.0";
            }
            else if(mode==2)
                Pattern ="1.0";
            else 
                Pattern = "1.0 1.0 0.1 1.0";

            // Create the dash pattern from the string provided by the user.
            // 1. First parse the pattern to an array of doubles
            var pat = ParseDashPattern(Pattern);

            // 2. Apply the pattern to the curves provided by the user
            var crvs = ApplyDashPattern(curve, pat);

                // 4. Update the clipping box in case this panel is clippable so that the preview
                //    geometry is always in view
                _clip = BoundingBox.Union(_clip, curve.GetBoundingBox(false));

                foreach (var c in crvs)
                {
                    // 5. Add all the prepared curves to our cache
                    _curves.Add(c);
                    _colors.Add(Colour);
                    _widths.Add(Width);
                }
        }
        /// <summary>
        /// Returns null for a blank pattern, which the caller treats as a solid line; any
        /// non-number or a value of zero or less throws.
        /// </summary>
        private double[]? ParseDashPattern(string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern)) return null;

            // Splitting on single spaces means a double space gives an empty token, which fails to
            // parse and throws.
            var tokens = pattern.Split(' ');
            if (tokens == null || tokens.Length == 0) return null;

            var result = new double[tokens.Length];
            for (int i = 0; i < tokens.Length; ++i)
            {
                double value;
                if (!double.TryParse(tokens[i], out value))
                    throw new Exception(tokens[i] + " is a not a valid number.");

                if (value <= 0.0)
                    throw new Exception("Dashes or gaps must have a strictly positive length.");

                result[i] = value;
            }

            return result;
        }
        /// <summary>
        /// Cuts the curve into dashes by length, reading the pattern as dash, gap, dash, gap and
        /// wrapping at the end; a single value is used as both dash and gap.
        /// </summary>
        private IEnumerable<Curve> ApplyDashPattern(Curve curve, double[]? pattern)
        {
            if (pattern == null || pattern.Length == 0) return new[] { curve };

            // 1. Obtain the total length of the input curve
            double cur_len = curve.GetLength();

            // 2. Initialize the result list
            var result = new List<Curve>();

            // 3. Initialize some variables
            int i = 0;  // counter to iterate over the given pattern (right now always reset after use)
            double from = 0.0; // start of the current subcurve

            // 4. Take alternating "dashes" and "gaps" from the curve until
            // the entire curve is used.
            for (; ; )
            {
                // 4.1 get the dash
                double dash = pattern[i++];
                // Wrapping the index lets an odd-length pattern swap dash and gap roles on each
                // pass.
                if (i >= pattern.Length) i = 0;

                // 4.2 a) compute the end of the dash based on
                // the start of the dash and the length of the dash
                double to = from + dash;

                // 4.2. b) if we have exceeded the total length of the
                //         curve we simply reset to to the end of the curve
                if (to > cur_len) to = cur_len;


                // 4.3 a) convert the lengths to the matching parameters
                double t0, t1;
                curve.LengthParameter(from, out t0);
                curve.LengthParameter(to, out t1);


                // 4.3 b) use the trim function to extract the subcurve (the dash)
                var sub = curve.Trim(t0, t1);


                // 4.3 c) add the new subcurve to the result list
                if (sub != null) result.Add(sub);

                // 4.4 a) get the gap
                double gap = pattern[i++];
                if (i >= pattern.Length) i = 0;

                // 4.4 b) compute the start of the next dash by adding the length
                //        of the gap to the end of the current dash
                from = to + gap;


                // 4.4 c) if we have exceeded the total length of the
                //  curve we are finish and break the loop
                if (from >= cur_len) break;
            }
            return result;
        }


        /// <summary>
        /// Lets Grasshopper keep the cached preview curves in view when zooming to extents.
        /// </summary>
        public override BoundingBox ClippingBox => _clip;

        // 6. Make sure the curve draws w/ visually with the correct dash pattern
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // Draws from the cache filled during solving, not from the outputs.
            for (int i = 0; i < _curves.Count; ++i)
                args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);
        }


        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.fractalB;


        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
            

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid=>
            new("AB231973-F36E-413A-AD7A-CF373DB445BA");
    }
}
