/*
 * Creates one arc-line-arc blend curve joining two points, each with its own tangent direction,
 * using RhinoCommon's CreateArcLineArcBlend with a single radius for both arcs. Either tangent can
 * be reversed before the blend is computed.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Gh.curve
{
    public class BlendArcLine : GH_Component
    {

        public BlendArcLine()
        : base("BlendArcLine", "BlendArcLine",
            "Flexibility.Gh" + "\n\f" + " BlendArcLine",
            "Flexibility.Gh", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("PointA", "PoinA", "PoinA", GH_ParamAccess.item, Point3d.Origin);
            pManager.AddVectorParameter("VectorA", "VectorA", "VectorA", GH_ParamAccess.item, new Vector3d(2, 5, 2));
            pManager.AddPointParameter("PointB", "PoinB", "PoinB", GH_ParamAccess.item, Point3d.Origin);
            pManager.AddVectorParameter("VectorB", "VectorB", "VectorB", GH_ParamAccess.item, new Vector3d(0, 2, 0));
            pManager.AddNumberParameter("Radius", "Radius", "Radius", GH_ParamAccess.item, 2.885);
            pManager.AddBooleanParameter("FlipA", "FlipA", "Flip Curve A", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("FlipB", "FlipB", "Flip Curve B", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Curve", "Curve", GH_ParamAccess.item);
        }
        /// <summary>
        /// These local initial values are placeholders only: every input has a registered default,
        /// so each GetData call overwrites them.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Point3d pointA = new Point3d(0, 0, 0);
            Vector3d vectorA = new Vector3d(pointA);
            Point3d pointB = new Point3d(1, 2, 0);
            Vector3d vectorB = new Vector3d(pointB);
            double ra = 2.8;
            bool flipA = false;
            bool flipB = false;
            da.GetData(0, ref pointA);
            da.GetData(1, ref vectorA);
            da.GetData(2, ref pointB);
            da.GetData(3, ref vectorB);
            da.GetData(4, ref ra);
            da.GetData(5, ref flipA);
            da.GetData(6, ref flipB);
            // Reversing a tangent changes which way the curve leaves or arrives at that point,
            // which gives a different blend through the same two points.
            if (flipA) vectorA.Reverse();
            if (flipB) vectorB.Reverse();
            Curve ArcLine = Curve.CreateArcLineArcBlend(pointA, vectorA, pointB, vectorB,ra);

            da.SetData(0, ArcLine);
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.BlendArcLine;

        /// <summary>
        /// Septenary places the component in the seventh exposure group of its tab.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.septenary;

        public override Guid ComponentGuid => new Guid("1E8F117F-43A2-4681-A602-0D412B0F2B10");
    }
}
