/*
 * Grasshopper component that wraps Rhino's Curve.RibbonOffset. It reads one curve and the offset
 * settings, then either offsets once toward the given direction point or, in both-side mode,
 * offsets toward two points on opposite sides of the curve and combines the two results. The
 * offset curves, the cross-section curves and the ruled surfaces turned into Breps go to three
 * list outputs, and the component message shows which mode ran.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Rhino;

namespace Flexibility.curve
{
    public class RibbonOffset : GH_Component
    {
        public RibbonOffset() : base("Ribbon Offset", "RibbonOffset", "Flexibility\n\f RibbonOffset", "Flexibility", "Curve") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);
            pManager.AddNumberParameter("distance", "d", "distance", GH_ParamAccess.item, 2.85);
            pManager.AddNumberParameter("blendRadius", "bl.R", "blendRadius", GH_ParamAccess.item, 1.85);
            pManager.AddPointParameter("directionPoint", "dPoint", "directionPoint", GH_ParamAccess.item, Point3d.Origin);
            pManager.AddVectorParameter("normal", "norm", "normal", GH_ParamAccess.item, Vector3d.ZAxis);
            pManager.AddBooleanParameter("Bothside", "B?", "BothSide offset", GH_ParamAccess.item, false);
            // The tolerance default is taken from the active Rhino document when the inputs are
            // registered, not on each solve.
            pManager.AddNumberParameter("tolerance", "t", "tolerance", GH_ParamAccess.item, DocumentTolerance());
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Offset", "Of", "Offset", GH_ParamAccess.list);
            pManager.AddCurveParameter("CrossSec", "C.Sec", "CrossSec", GH_ParamAccess.list);
            pManager.AddBrepParameter("OffsetSrf", "Of.Srf", "OffsetSrf", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve curve = null;
            // These starting values are overwritten by GetData, which falls back to the registered
            // defaults (2.85, 1.85, origin, Z axis, false, document tolerance) when an input is
            // empty.
            double distance = 2.0;
            double radialBlendHeight = 2.5;
            Point3d directionPoint = new Point3d();
            Vector3d normal = new Vector3d();
            bool bothside = false;
            double tolerance = 0.01;

            // Read input
            if (!da.GetData(0, ref curve)) { return; }
            da.GetData(1, ref distance);
            da.GetData(2, ref radialBlendHeight);
            da.GetData(3, ref directionPoint);
            da.GetData(4, ref normal);
            da.GetData(5, ref bothside);
            da.GetData(6, ref tolerance);

            //Variable for outputs
            List<Curve> Oneside = new List<Curve>();
            // Holds the cross-section curves for output 1, while Oneside holds the offset curves
            // for output 0.
            List<Curve> Otwoside = new List<Curve>();
            List<Brep> srfcre = new List<Brep>();

            //Local scope variables
            Surface[] crosscrv;
            Curve[] newcrv;

            //message show on the component
            string t;
            if (bothside == true) { Message = t = "Bothside"; } else { Message = t = "Oneside"; }


            //flag for controlling 2 parts of produce of RibbonOffset component

            //part 1 is the original ribbonoffset component if bothside is false
            if (bothside == false)
            {
                // RibbonOffset returns the offset curve and fills newcrv with cross-section curves
                // and crosscrv with the ruled surfaces between the original and the offset.
                Oneside.Add(curve.RibbonOffset(distance, radialBlendHeight, directionPoint, normal, tolerance, out newcrv, out crosscrv));
                Otwoside = newcrv.ToList();
                foreach (Surface srf in crosscrv)
                {
                    // Each ruled surface becomes its own Brep, so in one-side mode output 2 gets
                    // one Brep per surface.
                    srfcre.Add(srf.ToBrep());
                }
            }
            else
                //part 2 if bothside is true
            {

                //Reparametrization
                rp.ReparametrizeCurve(curve);

                //move the point and input it to directionPoint
                // The two direction points are the mid-parameter point shifted by the distance to
                // either side, across the tangent there, so the two offsets take different sides.
                Vector3d v_P = Vector3d.CrossProduct(normal, curve.TangentAt(0.5));
                v_P.Unitize();
                Transform t1 = Rhino.Geometry.Transform.Translation(v_P * distance);
                Transform t2 = Rhino.Geometry.Transform.Translation(-v_P * distance);
                Rhino.Geometry.Point3d p0_t1 = curve.PointAt(0.5);
                Rhino.Geometry.Point3d p0_t2 = curve.PointAt(0.5);
                p0_t1.Transform(t1);
                p0_t2.Transform(t2);

                //One side
                List<Curve> Onesideb = new List<Curve>();
                List<Curve> Twosideb = new List<Curve>();
                List<Surface> crosscrvb = new List<Surface>();


                // Only the first ruled surface of each side is kept, so the two-sided result
                // combines exactly two surfaces.
                Onesideb.Add(curve.RibbonOffset(distance, radialBlendHeight, p0_t1, normal, tolerance, out newcrv, out crosscrv));
                crosscrvb.Add(crosscrv[0]);
                Twosideb.AddRange(newcrv.ToList());

                Onesideb.Add(curve.RibbonOffset(distance, radialBlendHeight, p0_t2, normal, tolerance, out newcrv, out crosscrv));
                crosscrvb.Add(crosscrv[0]);
                Twosideb.AddRange(newcrv.ToList());

                Oneside = Onesideb;
                // Cross-sections from both sides are joined where their ends meet, so sections
                // that continue across the curve come out as single curves.
                Otwoside = Curve.JoinCurves(Twosideb).ToList();

                // The two surfaces are merged into one Brep and only its first face is sent out,
                // giving a single Brep in both-side mode.
                srfcre.Add((mergesrf(crosscrvb[0], crosscrvb[1])).Faces.ExtractFace(0));


            }
            da.SetDataList(0, Oneside);
            da.SetDataList(1, Otwoside);
            da.SetDataList(2, srfcre);
        }

        //Merging surface module
        private Brep mergesrf(Surface s1, Surface s2)
        {
            // MergeSurfaces joins the two surfaces along a shared edge using the document's
            // absolute and angle tolerances, not the component's tolerance input.
            Brep msrf = Brep.MergeSurfaces(s1, s2, DocumentTolerance(), DocumentAngleTolerance());

            return msrf;
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.RibbonOffset;
            }
        }
        /// <summary>
        /// Places the component in the seventh exposure group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.septenary;
        public override Guid ComponentGuid
        {
            // Grasshopper matches saved instances by this id, so changing it stops existing
            // documents from finding this component.
            get { return new Guid("5CEE38B8-CFF3-4A88-8877-5D94E206ACA7"); }
        }
    }
}
