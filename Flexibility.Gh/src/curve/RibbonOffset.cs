/*
 * Offsets a curve with Curve.RibbonOffset, which also hands back cross-section curves and surfaces
 * through out parameters. On one side these results go out as given, with the surfaces turned into
 * Breps. On both sides two ribbon offsets are made toward points on opposite sides of the curve.
 * Their cross sections are then joined, and the first surface of each is merged into one Brep
 * face. Message shows which mode ran.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Gh.curve
{
    public class RibbonOffset : GH_Component
    {
        public RibbonOffset() : base("RibbonOffset", "RibbonOffset", "Flexibility.Gh\n\f RibbonOffset", "Flexibility.Gh", "Curve") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Curve", "Curve", GH_ParamAccess.item);
            pManager.AddNumberParameter("distance", "d", "distance", GH_ParamAccess.item,2.85);
            pManager.AddNumberParameter("blendRadius", "blend R", "blendRadius", GH_ParamAccess.item,1.85);
            pManager.AddPointParameter("directionPoint", "d Point", "directionPoint", GH_ParamAccess.item, Point3d.Origin);
            pManager.AddVectorParameter("normal", "normal", "normal", GH_ParamAccess.item, Vector3d.ZAxis);
            pManager.AddBooleanParameter("Bothside", "Both S", "BothSide offset", GH_ParamAccess.item, false);
            // The default tolerance is read from the document when the inputs are registered.
            pManager.AddNumberParameter("tolerance", "tol", "tolerance", GH_ParamAccess.item, DocumentTolerance());
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Offset", "Offset", "Offset", GH_ParamAccess.list);
            pManager.AddCurveParameter("CrossSec", "CrossSec", "CrossSec", GH_ParamAccess.list);
            pManager.AddBrepParameter("OffsetSrf", "OffsetSrf", "OffsetSrf", GH_ParamAccess.list);
        }

        /// <summary>
        /// One side makes a single ribbon offset. Both sides offset twice, with direction points
        /// shifted to either side of the middle point, then join the cross sections and merge the two
        /// surfaces.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve crv = null;
            double dist = 2; double bR = 2.5;
            Point3d dirt = new Point3d();
            Vector3d nor = new Vector3d();
            bool bothSide = false;
            double tol = 0.01;
            // si records whether a curve arrived; without one, no output list is set at all.
            bool si = da.GetData(0, ref crv);
            da.GetData(1, ref dist);
            da.GetData(2, ref bR);
            da.GetData(3, ref dirt);
            da.GetData(4, ref nor);
            da.GetData(5, ref bothSide);
            da.GetData(6, ref tol);

            var crvs = new List<Curve>();
            var Crosssec = new List<Curve>();
            var srf = new List<Brep>();


            string mess;
            // Message is set on every solve, before the curve is checked, so the label follows the
            // flag even with no curve wired.
            if (bothSide) 
                Message = mess = ("Bothside");
                else
                Message = mess = ("Oneside");
            
      
            if (si)
            {
                Rhino.Geometry.Surface[] si1 = null;  Rhino.Geometry.Curve[] cr1 = null;

               if(!bothSide)
                {
                    // cr1 and si1 are filled by the out parameters of this call and copied into
                    // the cross-section list and the Brep list.
                    crvs.Add(crv.RibbonOffset(dist, bR, dirt, nor, tol, out  cr1, out si1));
                    
                    Crosssec = cr1.ToList();
                    foreach (var sp in si1)
                        srf.Add(sp.ToBrep()); }
               else
                {

                   rp.ReparametrizeCurve(crv);
                    var pointPrev = crv.PointAt(0);
                    var pointNext = crv.PointAt(0.5);
                    var vec = new Vector3d(pointNext - pointPrev);
                    // The two direction points are the middle point shifted by the offset distance
                    // to either side, across the tangent there, so each ribbon uses its own side.
                    var side = Vector3d.CrossProduct(nor, crv.TangentAt(0.5));
                    side.Unitize();
                    var polarPlaneP1 = Transform.Translation(side * dist);
                    var polarPlaneP2= Transform.Translation(-side * dist);
                    var PointOut2 = crv.PointAt(0.5);
                    var PointOut3 = crv.PointAt(0.5);

                    PointOut2.Transform(polarPlaneP1);
                    PointOut3.Transform(polarPlaneP2);
                    var crvList1 = new List<Curve>();
                    var crvList2 = new List<Curve>();
                    var srfList = new List<Rhino.Geometry.Surface>();

                    
                       
                     // cr1 and si1 are overwritten by the second call, so each call's cross
                     // sections are copied out at once and only the first surface of each call is
                     // kept.
                     crvList1.Add(crv.RibbonOffset(dist, bR, PointOut2, nor, tol, out  cr1, out si1));
                    srfList.Add(si1[0]);
                    crvList2.AddRange(cr1.ToList());


                    crvList1.Add(crv.RibbonOffset(dist, bR, PointOut3, nor, tol, out cr1, out si1));
                    srfList.Add(si1[0]);
                    crvList2.AddRange(cr1.ToList());

                    crvs = crvList1;
                    // The cross sections of both ribbons are joined where their ends meet, which
                    // can yield fewer curves than were collected.
                    Crosssec = Curve.JoinCurves(crvList2).ToList();
                    srf.Add(mergesrf(srfList[0], srfList[1]).Faces.ExtractFace(0));
                }

                
                
                da.SetDataList(0, crvs);
                da.SetDataList(1, Crosssec);
                da.SetDataList(2, srf);
                
            }
        }
        /// <summary>
        /// Merges two surfaces into one Brep with the document's distance and angle tolerances and
        /// returns MergeSurfaces' result unchanged; the caller keeps face 0 of it.
        /// </summary>
        private Brep mergesrf(Rhino.Geometry.Surface s1, Rhino.Geometry.Surface s2)
        {
            var united = Rhino.Geometry.Brep.MergeSurfaces(s1,s2,DocumentTolerance(),DocumentAngleTolerance());
            return united;
        }
        
        protected override System.Drawing.Bitmap Icon => Properties.Resources.RibbonOffset;
        public override GH_Exposure Exposure => GH_Exposure.septenary;

        public override Guid ComponentGuid => new Guid("5CEE38B8-CFF3-4A88-8877-5D94E206ACA7");
    }
}
