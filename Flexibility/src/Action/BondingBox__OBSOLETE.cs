/*
 * Converts Grasshopper geometry inputs to Rhino geometry, passes them to the bbx or bbxfast MinCrv
 * and bx helpers, and outputs the boxes and polylines those helpers return. The Minbbx, union and
 * fast inputs pick the helper and how it is called. With Minbbx and union the whole list goes in
 * one call, with Minbbx alone each item goes in its own call, and without Minbbx bx runs once.
 * Each output polyline is also queued through prvc into three parallel preview lists, which
 * BeforeSolveInstance empties once per solution and DrawViewportWires reads by shared index.
 */
namespace Flexibility.action
{
    using Grasshopper.Kernel;


    public class BondingBox__OBSOLETE : GH_Component
    {
        #region fField
        /// <summary>
        /// Union of the bounding boxes of every curve queued for preview in the current solution.
        /// It starts Empty in BeforeSolveInstance, and ClippingBox returns it so the viewport does
        /// not clip the drawn curves.
        /// </summary>
        private Rhino.Geometry.BoundingBox _clip;
        /// <summary>
        /// Runs parallel with _colors and _widths: entry i of each list belongs to the same drawn
        /// segment, so prvc always adds to all three together.
        /// </summary>
        private readonly System.Collections.Generic.List<Rhino.Geometry.Curve> _curves = new System.Collections.Generic.List<Rhino.Geometry.Curve>();
        private readonly System.Collections.Generic.List<System.Drawing.Color> _colors = new System.Collections.Generic.List<System.Drawing.Color>();
        private readonly System.Collections.Generic.List<int> _widths = new System.Collections.Generic.List<int>();
        #endregion

        #region Constructor
        public BondingBox__OBSOLETE()
          : base("BondingBox+", "BondingBox+", "Flexibility\n\f BondingBox+", "Flexibility", "Action")
        {
        }

        #endregion

        #region Register

        #region Register Input Params
        /// <summary>
        /// SolveInstance reads these inputs by position, from 0 for geometry to 6 for fast, so
        /// reordering them changes which value each GetData call receives.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Geometry", GH_ParamAccess.list);
            pManager.AddPlaneParameter("Plane", "Pl", "Plane", GH_ParamAccess.item, Rhino.Geometry.Plane.WorldXY);
            pManager.AddBooleanParameter("union ", "unin ", "union ", GH_ParamAccess.item, true);
            pManager.AddIntegerParameter("index", "inx", "index for Curve 2d BoundingBox", GH_ParamAccess.item, 4);
            pManager.AddBooleanParameter("Minbbx", "Min?", " minimum bonduingBox?", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Step", "Stp", "Step", GH_ParamAccess.item, 100);
            pManager.AddBooleanParameter("fast", "fst", "fastter", GH_ParamAccess.item, false);
        }
        #endregion

        #region Register Output Params
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("BBx", "BBx", "BoundingBox", GH_ParamAccess.list);
            pManager.AddCurveParameter("CurveBx", "CurveBx", "Curve BoundingBox", GH_ParamAccess.list);

        }
        #endregion

        #endregion
        /// <summary>
        /// Runs once before the per-iteration SolveInstance calls of a solution, so preview curves
        /// and the clipping box build up over all iterations and are cleared only when a new
        /// solution starts.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            _clip = Rhino.Geometry.BoundingBox.Empty;
            _curves.Clear();
            _colors.Clear();
            _widths.Clear();
        }

        #region In/Out

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var geometrycolor = new System.Collections.Generic.List<Rhino.Geometry.GeometryBase>();
            var geometry = new System.Collections.Generic.List<Grasshopper.Kernel.Types.IGH_GeometricGoo>();
            // A missing geometry input ends this iteration before any output is set or anything is
            // queued for preview.
            if (!da.GetDataList(0, geometry))
                return;
            var goo = new System.Collections.Generic.List<Rhino.Geometry.GeometryBase>();
            //------------------------------------------------------------
            Rhino.Geometry.Plane pln = new Rhino.Geometry.Plane();
            bool union = false;
            int inx = 4;
            bool minbbx = true;
            int step = 100;

            bool fast = false;
            // Input 6 selects the bbxfast helpers instead of bbx in the branches below.
            bool ffast = da.GetData(6, ref fast);
            //--------------------------------------------------------------
            var geometryColor = geometrycolor;
            // Each item is matched by its goo type. Circles, rectangles, arcs and lines become
            // NURBS curves, a box becomes a Brep and a point becomes a Point object, while the
            // other listed types are added as their wrapped value. Items of a type not listed
            // match no case and are dropped without a message.
            foreach (var goodata in geometry)
            {
                //----------------------------------------------------------------
                #region switch
                switch (goodata)
                {
                    case Grasshopper.Kernel.Types.GH_Circle circle:
                        geometryColor.Add(circle.Value.ToNurbsCurve()); break;
                        
                    case Grasshopper.Kernel.Types.GH_Rectangle rectangle:
                        geometryColor.Add(rectangle.Value.ToNurbsCurve()); break;
                        
                    case Grasshopper.Kernel.Types.GH_Arc arc:
                        geometryColor.Add(arc.Value.ToNurbsCurve()); break;
                        
                    case Grasshopper.Kernel.Types.GH_Line line:
                        geometryColor.Add(line.Value.ToNurbsCurve()); break;
                        
                    case Grasshopper.Kernel.Types.GH_Box ghBox:
                        geometryColor.Add(ghBox.Value.ToBrep()); break;
                        
                    case Grasshopper.Kernel.Types.GH_Surface surface:
                        geometryColor.Add(surface.Value); break;
                       
                    case Grasshopper.Kernel.Types.GH_Point point:
                        geometryColor.Add(new Rhino.Geometry.Point(point.Value)); break;
                        
                    case Grasshopper.Kernel.Types.GH_Curve curve:
                        geometryColor.Add(curve.Value); break;
                        
                    case Grasshopper.Kernel.Types.GH_Mesh mesh:
                        geometryColor.Add(mesh.Value); break;
                        
                    case Grasshopper.Kernel.Types.GH_Brep brep:
                        geometryColor.Add(brep.Value); break;
                        
                    case Grasshopper.Kernel.Types.GH_SubD subd:
                        geometryColor.Add(subd.Value); break;
                        
                    case Grasshopper.Kernel.Types.GH_Extrusion ext:
                        geometryColor.Add(ext.Value); break;
                        
                }
                #endregion
                // goo ends up referring to the same list as geometryColor, so after the loop
                // Geometry holds every converted item in input order, or an empty list when
                // nothing matched.
                goo = geometryColor;
            }
            var Geometry = goo;
            // The remaining settings are read by index. When these inputs are unconnected, their
            // registered defaults (WorldXY, union true, index 4, Minbbx false, Step 100) replace
            // the local initial values.
            da.GetData(1, ref pln);
            da.GetData(2, ref union);
            da.GetData(3, ref inx);
            da.GetData(4, ref minbbx);
            da.GetData(5, ref step);
            System.Collections.Generic.List<Rhino.Geometry.Polyline> dc1 = new System.Collections.Generic.List<Rhino.Geometry.Polyline>();
            System.Collections.Generic.List<Rhino.Geometry.Box> b = new System.Collections.Generic.List<Rhino.Geometry.Box>();
            System.Collections.Generic.List<Rhino.Geometry.Box> b4 = new System.Collections.Generic.List<Rhino.Geometry.Box>();


            System.Collections.Generic.List<Rhino.Geometry.Polyline> pls1 = new System.Collections.Generic.List<Rhino.Geometry.Polyline>();
            System.Collections.Generic.List<Rhino.Geometry.Box> b1 = new System.Collections.Generic.List<Rhino.Geometry.Box>();
            System.Collections.Generic.List<Rhino.Geometry.Polyline> pls2 = new System.Collections.Generic.List<Rhino.Geometry.Polyline>();
            System.Collections.Generic.List<Rhino.Geometry.Box> b2 = new System.Collections.Generic.List<Rhino.Geometry.Box>();
            System.Collections.Generic.List<Rhino.Geometry.Box> b3 = new System.Collections.Generic.List<Rhino.Geometry.Box>();

            if (minbbx & union)
            {
                if (minbbx & union)
                {
                    if (!fast)
                    {
                        dc1 = bbx.MinCrv(Geometry, pln, union, inx, minbbx, step, out b);
                        dc1.AddRange(pls2);
                        b.AddRange(b2);
                        dc1 = bbx.MinCrv(Geometry, pln, true, inx, minbbx, step, out b);

                    }
                    else
                    {
                        dc1 = bbxfast.MinCrv(Geometry, pln, union, inx, minbbx, step, out b);
                        b4 = b;
                        dc1.AddRange(pls2);
                        b.AddRange(b2);
                        dc1 = bbx.MinCrv(Geometry, pln, true, inx, minbbx, step, out b);
                    }
                    // Each MinCrv call replaces b through its out parameter, so b3 receives the
                    // boxes from the last call made in whichever branch ran.
                    b3 = b;

                }



               
            }
            // With Minbbx true and union false, each item is wrapped in a one-element list and
            // sent to its own MinCrv call, and the results are appended in input order. For two
            // inputs, the polylines of the first are followed by those of the second.
            if (minbbx && (!union))
            {
                foreach (var item in Geometry)
                {
                    if (!fast)
                    {
                        dc1.AddRange(bbx.MinCrv(new System.Collections.Generic.List<Rhino.Geometry.GeometryBase> { item }, pln, union, inx, minbbx, step, out b1));
                        b3.AddRange(b1);

                    }
                    else
                    {
                        dc1.AddRange(bbxfast.MinCrv(new System.Collections.Generic.List<Rhino.Geometry.GeometryBase> { item }, pln, union, inx, minbbx, step, out b1));
                        b3.AddRange(b1);

                    }



               
                }
            }


            var dc = new System.Collections.Generic.List<Rhino.Geometry.Polyline>();
            var box = new System.Collections.Generic.List<Rhino.Geometry.Box>();
            // These hold the Minbbx results gathered above and stay empty when Minbbx is false,
            // until the branch below replaces them.
            dc = dc1;
            box = b3;

            // Without Minbbx, bx runs once on the whole list with the union flag and index, and
            // its polylines and boxes replace dc and box.
            if (!minbbx)
            {
                if (!fast)
                {
                    dc = bbx.bx(Geometry, pln, union, inx, out b4);
                    box = b4;
                }
                else
                {
                    dc = bbxfast.bx(Geometry, pln, union, inx, out b4);
                    box = b4;
                }
            }




            da.SetDataList(0, box);
            da.SetDataList(1, dc);
            // Each output polyline is queued as a solid HotPink curve of width 5. Mode 0 gives an
            // empty dash pattern, so prvc stores the curve whole.
            foreach (var item in dc)
            {
                prvc(item.ToNurbsCurve(), 0, System.Drawing.Color.HotPink, 5);

            }
            foreach (var item in pls1)
            {
                prvc(item.ToNurbsCurve(), 2, System.Drawing.Color.Azure, 5);

            }
        }
        #endregion
        /// <summary>
        /// Converts one goo item with the same mapping as the loop in SolveInstance, but without a
        /// GH_Extrusion case. It returns a one-item list, or an empty list when the type matches no
        /// case.
        /// </summary>
        private System.Collections.Generic.IEnumerable<Rhino.Geometry.GeometryBase> ExtractGeometries(Grasshopper.Kernel.Types.IGH_GeometricGoo goo)
        {
            var geometry = new System.Collections.Generic.List<Rhino.Geometry.GeometryBase>();
            switch (goo)
            {
                case Grasshopper.Kernel.Types.GH_Circle circle:
                    geometry.Add(circle.Value.ToNurbsCurve()); break;
                    
                case Grasshopper.Kernel.Types.GH_Rectangle rectangle:
                    geometry.Add(rectangle.Value.ToNurbsCurve()); break;
                    
                case Grasshopper.Kernel.Types.GH_Arc arc:
                    geometry.Add(arc.Value.ToNurbsCurve()); break;
                    
                case Grasshopper.Kernel.Types.GH_Line line:
                    geometry.Add(line.Value.ToNurbsCurve()); break;
                    
                case Grasshopper.Kernel.Types.GH_Box box:
                    geometry.Add(box.Value.ToBrep()); break;
                    
                case Grasshopper.Kernel.Types.GH_Surface surface:
                    geometry.Add(surface.Value); break;
                    
                case Grasshopper.Kernel.Types.GH_Point point:
                    geometry.Add(new Rhino.Geometry.Point(point.Value)); break;
                    
                case Grasshopper.Kernel.Types.GH_Curve curve:
                    geometry.Add(curve.Value); break;
                    
                case Grasshopper.Kernel.Types.GH_Mesh mesh:
                    geometry.Add(mesh.Value); break;
                    
                case Grasshopper.Kernel.Types.GH_Brep brep:
                    geometry.Add(brep.Value); break;
                    
                case Grasshopper.Kernel.Types.GH_SubD subd:
                    geometry.Add(subd.Value); break;
                    
            }
            return geometry;
        }
        #region methode
        /// <summary>
        /// Splits a curve into dashes by mode and queues every piece with the given color and width
        /// for DrawViewportWires. Mode 0 keeps the curve whole, mode 1 uses dash 0.1 and gap 1.0,
        /// and mode 2 uses dash 1.0 and gap 1.0. Any other mode cycles dash 1.0, gap 1.0, dash 0.1,
        /// gap 1.0. The clipping box grows by the box of the whole curve, not of the separate
        /// dashes.
        /// </summary>
        private void prvc(Rhino.Geometry.Curve curve, int mode, System.Drawing.Color Colour, int Width)
        {

            string mod = "";
            if (mode == 0)
            {
                mod = "";

            }
            else if (mode == 1) { mod = "0.1 1.0"; }
            else if (mode == 2) mod = "1.0";
            else mod = "1.0 1.0 0.1 1.0";
            double[] pattern = ParseDashPattern(mod);
            System.Collections.Generic.IEnumerable<Rhino.Geometry.Curve> curves = ApplyDashPattern(curve, pattern);
            _clip = Rhino.Geometry.BoundingBox.Union(_clip, curve.GetBoundingBox(false));
            foreach (var myCrv in curves)
            {
                _curves.Add(myCrv);
                _colors.Add(Colour);
                _widths.Add(Width);
            }



        }
        /// <summary>
        /// Turns a space-separated list of lengths into numbers, so "0.1 1.0" gives {0.1, 1.0}. A
        /// blank string returns null, and the caller then keeps the curve undashed. Each entry must
        /// parse and be above zero, or an exception is thrown. Two adjacent spaces produce an empty
        /// entry, which fails to parse.
        /// </summary>
        private double[] ParseDashPattern(string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern))
                return null;

            string[] patternItems = pattern.Split(new char[] { ' ' });
            if (patternItems == null || patternItems.Length == 0)
                return null;

            double[] result = new double[patternItems.Length];
            for (int i = 0; i < patternItems.Length; i++)
            {

                if (!double.TryParse(patternItems[i], out double value))
                {

                    throw new System.Exception(patternItems[i] + " is a not a valid number.");
                }
                else
                    if (value <= 0.0)
                    throw new System.Exception("Dashes or gaps must have a strictly positive length.");
                result[i] = value;
            }
            return result;
        }
        /// <summary>
        /// Walks along the curve by length, taking pattern entries alternately as dash and gap and
        /// wrapping to the first entry after the last, and trims out one segment per dash. With a
        /// single entry the same value serves as both dash and gap. For {1.0} on a curve of length
        /// 3.5, dashes cover 0 to 1 and 2 to 3, then start reaches 4 and the loop ends.
        /// </summary>
        private System.Collections.Generic.IEnumerable<Rhino.Geometry.Curve> ApplyDashPattern(Rhino.Geometry.Curve curve, double[] pattern)
        {
            if (pattern == null || pattern.Length == 0)
                return new Rhino.Geometry.Curve[] { curve };
            else
            {
                double curveLen = curve.GetLength();
                System.Collections.Generic.List<Rhino.Geometry.Curve> results = new System.Collections.Generic.List<Rhino.Geometry.Curve>();

                // Infinite loop (while true) is on purpose. There is a break
                // statement to terminate the loop.
                double start = 0.0;
                int iPattern = 0;
                while (true)
                {
                    double dash = pattern[iPattern++];
                    if (iPattern >= pattern.Length)
                        iPattern = 0;

                    double stop = start + dash;
                    // A dash that would run past the end is cut at the curve length.
                    if (stop > curveLen)
                        stop = curveLen;
                    curve.LengthParameter(start, out double t0);
                    curve.LengthParameter(stop, out double t1);

                    // Dashes for which Trim returns null are skipped rather than stored.
                    Rhino.Geometry.Curve dashSegment = curve.Trim(t0, t1);
                    if (dashSegment != null)
                        results.Add(dashSegment);

                    double gap = pattern[iPattern++];
                    if (iPattern >= pattern.Length)
                        iPattern = 0;

                    start = stop + gap;
                    // This is the only exit. Every pattern value parsed here is above zero, so
                    // start grows on each pass and eventually reaches the curve length.
                    if (start >= curveLen)
                        break;
                }

                return results;
            }
        }

        #region draw
        public override Rhino.Geometry.BoundingBox ClippingBox
        {
            get { return this._clip; }
        }

        /// <summary>
        /// Draws each queued segment with the color and width stored at the same index.
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            for (var i = 0; i < _curves.Count; i++)
                args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);
        }
        #endregion
        #endregion
        #region Properties
        protected override System.Drawing.Bitmap Icon => Properties.Resources.BondingBox;
        /// <summary>
        /// Hidden exposure keeps the component off the ribbon panels while definitions that already
        /// contain it still load.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override System.Guid ComponentGuid => new System.Guid("A958F2FF-8E8B-4C2F-B445-D5AAF3815382");
        #endregion
    }
}
