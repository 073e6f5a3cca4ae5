/*
 * Twists a flattened list of points around one attractor after another. For each attractor, tw
 * rotates every point closer than the field distance about an axis through that attractor. The
 * angle comes from remapping the in-field distances to 0.01–1, reading the profile curve's Y at
 * that X, and multiplying by the force. Points returned for one attractor become the input for the
 * next, so attractors act cumulatively in input order. Without a Curve input a built-in
 * interpolated profile is used, and that profile is also sent to the second output.
 */
using Grasshopper.Kernel;
using Rhino.Geometry.Intersect;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;
using System.Drawing;

namespace Flexibility.Panel
{
    public class MaelstromPoints : GH_Component

    {
        public MaelstromPoints()
          : base("Maelstrom Points", "Maelstrom Pt", "Flexibility\n\f " + "Maelstrom Points", "Flexibility", "Panel")
        { }

        public override GH_Exposure Exposure { get { return GH_Exposure.secondary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "Points", "Points", GH_ParamAccess.list);
            pManager.AddPointParameter("attractors", "attrP", "attractor Points", GH_ParamAccess.list);
            pManager.AddNumberParameter("Field", "Field", "Field", GH_ParamAccess.list);
            pManager.AddNumberParameter("Force", "Force", "Force", GH_ParamAccess.list);
            pManager.AddCurveParameter("Curve", "Curve", "Curve", GH_ParamAccess.list);
            pManager[4].Optional = true;
            pManager[0].DataMapping = GH_DataMapping.Flatten;
            pManager.AddVectorParameter("Axis", "Axis", "Axis of Rotation", GH_ParamAccess.list, Vector3d.ZAxis);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {


            pManager.AddPointParameter("Points", "Points", "Points", GH_ParamAccess.list);
            pManager.AddCurveParameter("Curve", "Curve", "Curve", GH_ParamAccess.item);



        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            // list of input
            var Points = new List<Point3d>();
            var Points_1 = new List<Point3d>();
            var external_Field = new List<double>();
            var TwirlForce = new List<double>();
            var curveCrv = new List<Curve>();
            var Axis = new List<Vector3d>();
            //reference curve
            var list_value1 = new List<Point3d>();
            //access the input
            da.GetDataList(0, Points);
            da.GetDataList(1, Points_1);
            da.GetDataList(2, external_Field);
            da.GetDataList(3, TwirlForce);
            // G is false when nothing is connected to the optional Curve input, which selects the
            // default profile below.
            bool G = da.GetDataList(4, curveCrv);
            da.GetDataList(5, Axis);
            // reference curve
            list_value1.Add(new Point3d(0, 1.025263, 0));
            list_value1.Add(new Point3d(0.25492, 0.868174, 0));
            list_value1.Add(new Point3d(0.453239, 0.644773, 0));
            list_value1.Add(new Point3d(0.578965, 0.37252, 0));
            list_value1.Add(new Point3d(0.724985, 0.112387, 0));
            list_value1.Add(new Point3d(1.0, 0.005059, 0));
            // Degree-3 curve through the six points, running from X 0 to 1 with Y falling from
            // about 1.03 to about 0.005, so points near the attractor turn most and points near
            // the field edge barely turn.
            Curve ref_curve = Curve.CreateInterpolatedCurve(list_value1, 3);


            // default value for curve
            if (!G) curveCrv.Add(ref_curve);

            // calculation
            var list_value = new List<Point3d>();
            int k = 0, l = 0, m = 0, n = 0;

            // With no attractors the loop never runs and the points pass through unchanged.
            for (int j = 0; j < Points_1.Count; j++)
            {

                // Each per-attractor setting uses the matching list item or, when that list is
                // shorter, its last item; for example, three attractors with one Field value all
                // use Field[0].
                k = j < external_Field.Count ? j : external_Field.Count - 1;
                l = j < TwirlForce.Count ? j : TwirlForce.Count - 1;
                m = j < curveCrv.Count ? j : curveCrv.Count - 1;
                n = j < Axis.Count ? j : Axis.Count - 1;

                // ToList passes a copy, and the result replaces Points so the next attractor works
                // on already twisted points.
                list_value = tw(Points.ToList(), Points_1[j], external_Field[k], TwirlForce[l], curveCrv[m], Axis[n]);
                Points = list_value;
            }


            // output
            //add reference
            var result = Points;
            da.SetDataList(0, result);
            // The second output is always the built-in reference curve, even when a Curve input is
            // connected.
            da.SetData(1, ref_curve);


        }


        /// <summary>
        /// Linearly maps each value from the list's own min–max range onto Target, keeping the
        /// order. For example, distances 2, 4, 6 mapped into [0.01, 1] give 0.01, 0.505, 1. When
        /// Target runs downward (T0 &gt; T1) the result is mirrored, so the smallest value lands on
        /// Target.Max.
        /// </summary>
        public static List<double> remap(List<double> list, Interval Target)
        {
            var list_value = new List<double>();
            if (list.Count == 0)
                return list_value;
            // With all values equal the span is zero, so every value maps to the start of Target.
            double y = list.Max() - list.Min();
            if (y == 0) y = 1;
            foreach (double x in list)
            {
                if (Target.T0 < Target.T1)
                {
                    list_value.Add(((x - list.Min()) / y) * (Target.Max - Target.Min) + Target.Min);
                }
                else
                {
                    list_value.Add((Target.Max + Target.Min) - (((x - list.Min()) / y) * (Target.Max - Target.Min) + Target.Min));
                }
            }
            return list_value;
        }
        /// <summary>
        /// Returns where aValue sits as a fraction of the span leftMin..leftMax; for example, 5
        /// with bounds 0 and 10 gives 0.5.
        /// </summary>
        static double RemapValues(double aValue, double leftMin, double leftMax)
        {
            double rightSpan = leftMax - leftMin;
            double valueScaled = (aValue - leftMin) / rightSpan;
            return valueScaled;
        }

        /// <summary>
        /// Returns the points in their input order, each either unchanged or rotated about ax
        /// through attractor by an angle taken from curve and scaled by TwirlForce.
        /// </summary>
        public static List<Point3d> tw(List<Point3d> Points, Point3d attractor, double TwrilField, double TwirlForce, Curve curve, Vector3d ax)
        {

            // for preliminary calculations
            var listCrv3 = new List<double>();
            var bool_list = new List<bool>();

            // inn and notIn split the points by distance while bool_list records which list each
            // point went to, so the original order can be rebuilt at the end.
            var notIn = new List<Point3d>();
            var inn = new List<Point3d>();
            var newPtt = new List<Point3d>();

            var newPt = new List<Point3d>();

            Plane pl3 = new Plane(attractor, Vector3d.ZAxis);

            //distance
            foreach (Point3d p in Points)
            {
                var d = p.DistanceTo(attractor);
                // The test is strict, so a point exactly at the field distance is left unchanged.
                if (d < TwrilField)
                {
                    inn.Add(p);
                    bool_list.Add(true);
                    var l = p.DistanceTo(attractor);
                    listCrv3.Add(l);
                }
                else { notIn.Add(p); bool_list.Add(false); }
            }

            // mapping

            listCrv3 = remap(listCrv3, new Interval(0.01, 1));


            // extracting y-values and applying twist

            var tetaVal = new List<double>();


            // After remap the nearest in-field point is 0.01 and the farthest is 1; the order
            // matches inn, so tetaVal[j] belongs to inn[j].
            foreach (double i in listCrv3)
            {

                Point3d sample_point = new Point3d(i, 0.000, 0.0000);
                // A line of length 100 from (i, 0, 0) along Y crosses the profile at X = i, and
                // that Y times TwirlForce becomes the angle in radians. For example, the farthest
                // point has i = 1, where the default curve's Y is 0.005059, giving 0.005059 ×
                // TwirlForce.
                Line sampleLn1 = new Line(sample_point, Vector3d.YAxis, 100);
                var pts = new List<Point3d>();

                CurveIntersections pCrv = Rhino.Geometry.Intersect.Intersection.CurveLine(curve, sampleLn1, 0.000001, 0.00001);


                foreach (var eventt in pCrv)
                {
                    if (eventt.PointA != Point3d.Unset)
                    {
                        pts.Add(eventt.PointA);
                    }
                }
                // Only the first intersection is used, so a profile that crosses the line more
                // than once takes whichever point the intersection list returns first.
                tetaVal.Add(pts[0].Y * TwirlForce);
            }

            for (int j = 0; j < inn.Count; j++)
            {
                Transform m = Transform.Rotation(tetaVal[j], ax, attractor);
                Point3d P = inn[j];
                P.Transform(m);
                newPtt.Add(P);
            }

            int i1 = 0;
            int j1 = 0;

            // Merges unchanged and rotated points back into input order: each false flag takes the
            // next notIn point, and each true flag takes the next rotated point.
            foreach (var b in bool_list)
            {
                if (!b && i1 < notIn.Count)
                {
                    newPt.Add(notIn[i1]);
                    i1++;
                }
                else
                {
                    if (j1 < newPtt.Count)
                    {
                        newPt.Add(newPtt[j1]);
                        j1++;
                    }
                }
            }
            return newPt;
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Flexibility.Properties.Resources.twr;
            }

        }
        public override Guid ComponentGuid => new Guid("30A85C3D-2F43-4E31-AEE1-E60BCA50993A");

    }

}
