/*
 * Grasshopper component that builds a ramp-like surface between two rail curves. It sweeps along
 * both rails through straight section lines that pair points on the shorter rail with matching
 * points on the longer one. Rails are set to domain 0 to 1 and sections come from rampL. The
 * nested ramp helpers check sections for mutual collisions by running Grasshopper's CollisionMany
 * component in code. If sections collide, the rails are reversed and the sections rebuilt; if the
 * sweep fails or its sections collide, sections are dropped one by one and the sweep retried.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using Flexibility.Properties;
using Grasshopper.Kernel;
using Microsoft.CSharp.RuntimeBinder;
using System.Runtime.CompilerServices;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

using Rhino.NodeInCode;

using System.Collections;



namespace Flexibility.surface
{
    public class Ramp : GH_Component
    {
        public Ramp() : base("Ramp", "Ramp", "Flexibility\n\f Ramp from 2Curve", "Flexibility", "Surface") { }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary;
            }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Rail1", "R-1", "Rail1", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail2", "R-2", "Rail2", GH_ParamAccess.item);
            // Both rails are optional; when neither is given, two built-in test curves are used
            // instead.
            pManager[0].Optional = (true);
            pManager[1].Optional = (true);
            pManager.AddIntegerParameter("division", "d", "division", GH_ParamAccess.item, 13);
            pManager.AddBooleanParameter("s", "s", "s", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("flipR1", "f-R1", "flipR1", GH_ParamAccess.item, false);
            // flipR2 defaults to true, so the second rail is reversed before sweeping unless this
            // is turned off.
            pManager.AddBooleanParameter("flipR2", "f-R2", "flipR2", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Ramp", "Ramp", "Ramp as Brep", GH_ParamAccess.list);
            pManager.AddCurveParameter("Section", "Sec", "Section", GH_ParamAccess.list);
            pManager.AddCurveParameter("RampCrv", "Rc", "Test Curve for ramp", GH_ParamAccess.list);
            
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve r1 = null;
            Curve r2 = null;
            int division = 2;
            bool s = false;
            bool flipR1 = false;
            bool flipR2 = false;

            var hasinputR1 = da.GetData("Rail1", ref r1);
            var hasinputR2 = da.GetData("Rail2", ref r2);

            da.GetData("division", ref division);
            da.GetData("s", ref s);
            da.GetData("flipR1", ref flipR1);
            da.GetData("flipR2", ref flipR2);
            double tol = DocumentTolerance();
            // Fixed sample points; each set is interpolated at degree 3 into a test rail, and both
            // test curves are output on RampCrv every solve.
            var list1 = new List<Point3d>
            {
                new Point3d(-0.599052, 5.266627, 0.270208),
                new Point3d(-8.808874, 2.322048, 0.619068),
                new Point3d(-12.462641, -4.999865, 0.854966),
                new Point3d(-6.851443, -11.077843, 1.077393),
                new Point3d(0.96218, -8.307722, 1.340282),
                new Point3d(1.717288, 0.027421, 1.655602)
            };
            var list2 = new List<Point3d>
            {
                new Point3d(0.878931, 0.502921, -0.080028),
                new Point3d(-2.992251, -0.678073, 0.265733),
                new Point3d(-6.723361, -2.153112, 0.723621),
                new Point3d(-6.614441, -5.733031, 1.203126),
                new Point3d(-3.037414, -5.267574, 1.627137),
                new Point3d(-3.04305, -1.461376, 2.005838)
            };
            var curve = Curve.CreateInterpolatedCurve(list1, 3);
            var curve2 = Curve.CreateInterpolatedCurve(list2, 3);
            da.SetDataList(2, new List<Curve> { curve, curve2 });
            if (!hasinputR1 && !hasinputR2)
            {
                r1 = curve;
                r2 = curve2;
            }
            var c1 = r1;
            var c2 = r2;
            // Domain 0 to 1 lets PointAt(0) and PointAt(1) below pick the rail ends.
            ramp.reparametrize(ref c1);
            ramp.reparametrize(ref c2);
            var line = ramp.rampL(c1, c2, division, s);
            
            
            
            var CC1 = c1.DuplicateCurve();
            var CC2 = c2.DuplicateCurve();

            bool test = Flexibility.surface.Ramp.ramp.Test(line);

            // The reversed rails are passed in swapped order to rebuild the sections. Tracing the
            // reversals: when test is true both duplicates end reversed; when only the line count
            // is 1 or less, CC1 ends in its input direction and CC2 ends reversed.
            if (test || line.Count <= 1)
            {
                CC2.Reverse();
                CC1.Reverse();
                line = ramp.rampL(CC2, CC1, division, s);
                if(test) CC1.Reverse();
                if (test) CC2.Reverse();

                if (test) CC2.Reverse();
                CC1.Reverse();
            }
            
            
            var new_c1 = CC1.DuplicateCurve();
            var new_c2 = CC2.DuplicateCurve();
           
           if (flipR1) new_c1.Reverse();
           if (flipR2) new_c2.Reverse();
          
            // ll keeps every computed section, while KK copies them for trimming and end
            // replacement.
            var ll= line.ConvertAll(i => i.ToNurbsCurve());
            var KK = ll.ToList();
            // The first and last computed sections are replaced by lines joining the rail start
            // points and the rail end points, taken from c1 and c2, so the sweep spans the full
            // rails.
            if (KK.Count > 0) KK.RemoveAt(0);
            if (KK.Count > 0) KK.RemoveAt(KK.Count-1);


            var L1 = new Line(c1.PointAt(0), c2.PointAt(0));
            Line Ln = new Line(c1.PointAt(1), c2.PointAt(1));
            KK.Add(Ln.ToNurbsCurve());
            KK.Insert(0,L1.ToNurbsCurve());
            // Two-rail sweep of new_c1 and new_c2 through the section curves, unclosed, at
            // document tolerance.
            var brep = Brep.CreateFromSweep(new_c1, new_c2, KK, false, tol);

            
            // This copy is what gets pruned for retries, so KK, the Section output, stays
            // unchanged.
            var LastLine = KK.ToList();
            // Retry when the sweep gives no Brep or when any section curves collide.
            if (brep.Length == 0|| ramp.TestC(LastLine))
            {
                for (int i = 1; i < ll.Count && ll.Count - 1 - i < LastLine.Count; i++)
                {
                    // Indexes follow ll.Count while LastLine shrinks, so removal positions shift
                    // each pass, and the loop stops once a position falls past the end.
                    LastLine.RemoveAt(ll.Count-1-i);
                    brep = Brep.CreateFromSweep(new_c1, new_c2, LastLine, false, tol);

                    if (brep.Length != 0 && !ramp.TestC(LastLine)) 
                    { break;}
                    else 
                    {
                        if (i >= LastLine.Count) break;
                        // The second removal in a pass takes the section at index i, then the
                        // sweep is retried.
                        LastLine.RemoveAt(i);
                        brep = Brep.CreateFromSweep(new_c1, new_c2, LastLine, false, tol);
                        if (brep.Length != 0&&!ramp.TestC(LastLine)) { break; } }
                    

                }
            }

            // brep holds whatever the last sweep attempt produced, which can be empty.
            da.SetDataList(0, brep.ToList());
           da.SetDataList(1, KK);

        }

        protected override Bitmap Icon
        {
            get
            {
                return Resources.ramp;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("2442F094-E218-4E37-9E12-5D0443BD3FBC");
            }
        }

        /// <summary>
        /// Stateless helpers for rail reparametrization, section building, and collision tests run
        /// through Grasshopper.
        /// </summary>
        public static class ramp
        {
            public static void swap(ref Curve a, ref Curve b)
            {
                Curve temp = b;
                b = a;
                a = temp;
            }
            /// <summary>
            /// Sets Domain on the curve object itself, so the caller's curve changes; the ref only
            /// allows reassignment.
            /// </summary>
            public static void reparametrize(ref Curve curve)
            {
                Interval intervel = new Interval(0, 1);
                curve.Domain=intervel;
            }
            public static List<Line> rampL(Curve r1, Curve r2, int division, bool s)
            {

                // Orders the rails so r1 is the shorter; swap exchanges only the local references.
                if (r2.GetLength() < r1.GetLength()) ramp.swap(ref r1, ref r2); 
                reparametrize(ref r1);//reparametrization 
                ramp.reparametrize(ref r2);
                Point3d[] indecies;
                var list2 = new List<Point3d>();
                var list3 = new List<Line>();

                // With division 13 and ends included, r1 gives 14 points in indecies, and list1
                // holds their parameters.
                var list1 =r1.DivideByCount(division, true, out indecies);
                foreach (var item in indecies)
                {
                    // With s false, each trim keeps r2 from t to its end, so each later match lies
                    // no earlier than the last one.
                    r2.ClosestPoint(item, out var t);
                    
                    list2.Add(r2.PointAt(t));
                    
                    if (s) r2 = r2.Trim(new Interval(1, t));
                    else r2 = r2.Trim(new Interval(t, 1));
                    
                    // A null trim stops matching, so list2 can hold fewer points than indecies;
                    // pairing below follows list2's count.
                    if (r2 == null) { break; }
                }
                int num = 0;
                foreach (var item in list2)
                {
                    // Each section runs from the matched point on the longer rail to the division
                    // point on the shorter one.
                    Line line = new Line(item, indecies[num]);
                    list3.Add(line);
                    
                    num++;
                }

                return list3;
                
            }

            /// <summary>
            /// Looks up Grasshopper's CollisionMany component by name and evaluates it on the
            /// geometry list; returns its outputs, or null if the component is not found.
            /// </summary>
            public static Object CollisionMany(List<GeometryBase> B)
            {
                
                
                var component = Rhino.NodeInCode.Components.FindComponent("CollisionMany|Many");
                object[] args = { B };
                if (component != null)
                {
                    string[] outputNames;
                    var result = component.Evaluate(args, true, out outputNames);
                    var resultinscope = result;
                    return resultinscope;
                }
                return null;
            }

            public static List<bool> CollisionManyX(List<GeometryBase> G)
            {
                List<bool> result = new List<bool>();
                // Takes the first output of the evaluation and reads all of its items as Booleans.
                object item = ((dynamic)ramp.CollisionMany(G))[0];
                object allData = ((IEnumerable)((dynamic)item).AllData());
                foreach (var item2 in (IEnumerable)allData)
                {
                    result.Add((bool)item2);
                }
                return result;
            }
            /// <summary>
            /// Returns true if the collision check reports any true value for the section lines
            /// converted to NURBS curves.
            /// </summary>
            public static bool Test(List<Line> line)
            {
                
                List<GeometryBase> g = line.ConvertAll<GeometryBase>(i => i.ToNurbsCurve());
                List<bool> d = Flexibility.surface.Ramp.ramp.CollisionManyX(g);
                bool isTrue = false;
                foreach (bool hj in d)
                {
                    if (hj)
                    { 
                        isTrue= true;
                        break;
                    }
                }
                return isTrue;
            }
            /// <summary>
            /// Same check as Test, for curves already in NURBS form.
            /// </summary>
            public static bool TestC(List<NurbsCurve> curve)
            {

                List<GeometryBase> g = curve.ConvertAll(i => (GeometryBase)i);
                List<bool> d = Flexibility.surface.Ramp.ramp.CollisionManyX(g);
                bool isTrue = false;
                foreach (bool hj in d)
                {
                    if (hj)
                    {
                        isTrue= true;
                        break;
                    }

                }
                return isTrue;


            }
        }
    }
}
