/*
 * Splits a list of planar curves into closed boolean regions on a plane and outputs the region
 * boundaries, optionally reordered along a guide curve. SolveInstance passes the inputs to
 * Curve.CreateBooleanRegions with the document tolerance and flattens the curves of every region
 * into one list. When a guide curve is supplied, each boundary is reduced to its area centroid.
 * The centroids are handed to the SortAlongCurve component through sort, and the indices it
 * returns pick the boundaries in their new order. The status message shows whether sorting ran.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System.Linq;
using System.Windows.Forms;


namespace Flexibility.Gh.curve
{
    public class CurveRegion : GH_Component
    {

        public CurveRegion()
          : base("CurveRegion", "CrvRegion",
              "Flexibility.Gh\n\f CurveRegion",
              "Flexibility.Gh", "Curve")
        {
        }



        /// <summary>
        /// decleration  Input
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("curves", "Crvs", "curves", GH_ParamAccess.list);
            pManager.AddPlaneParameter("plane", "Plane", "plane", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddBooleanParameter("combineRegions", "combineRg", "combineRegions", GH_ParamAccess.item, false);
            pManager.AddCurveParameter("Guidecurves", "GuideCrvs", "Guide curves To Sort result if availble", GH_ParamAccess.item);
            // Only the guide curve may be left unconnected, and leaving it empty is what switches
            // sorting off.
            pManager[3].Optional = true;
        }

        /// <summary>
        /// decleration  output
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("curves", "Crvs", "curves", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Curve> curvese = new List<Curve>();
            Plane plane = new Plane();
            bool combine = false;
            Curve guidCrv = null;

            da.GetDataList(0, curvese);
            da.GetData(1, ref plane);
            da.GetData(2, ref combine);
            // GetData returns whether the optional guide input held a value, so TrueGuidCrv, not a
            // null check on guidCrv, decides the branch below.
            var TrueGuidCrv = da.GetData(3, ref guidCrv);

            CurveBooleanRegions results = Curve.CreateBooleanRegions(curvese, plane, combine, DocumentTolerance());


            List<Curve> Curves = new List<Curve>();
            base.Message = "not Sort";
            // When region creation returns null, nothing is written to the output and the message
            // stays at not Sort.
            if (results != null)
            {
                // Curves are appended region by region, so a region bounded by several curves
                // contributes them consecutively.
                for (int i = 0; i < results.RegionCount; i++)
                {
                    Curves.AddRange(results.RegionCurves(i));
                }

                if (TrueGuidCrv == false)
                    da.SetDataList(0, Curves.ToArray());
                 if (TrueGuidCrv == true)
                 {
                     base.Message = " Sort by Center";
                    
                    var SortingCrvs = Curves.ToList();
                    List<Point3d> CntrCrvs = new List<Point3d>();

                    

                    // Centroids are added in SortingCrvs order, so position i in the centroid list
                    // refers to curve i, which lets the returned indices map back to curves.
                    foreach (var crv in SortingCrvs)
                        CntrCrvs.Add(CenteroidCrv(crv));

                    dynamic SortByBranches = sort(CntrCrvs, guidCrv);
                   
                    
                    List<Curve> CopyToTemp = new List<Curve>();


                    // Each value in the returned tree is used as an index into SortingCrvs, so the
                    // output holds the same curves ordered by where their centroids fall along the
                    // guide curve.
                    foreach (var index in SortByBranches.AllData())
                        CopyToTemp.Add(SortingCrvs[index]);

                    var Crvese = CopyToTemp.ToList();

              
                da.SetDataList(0, Crvese);
                 }


            }
        }

        object sort(List<Point3d>  B ,Curve D) 
        {
            // Looks up the SortAlongCurve component by name and runs it with the centroids and
            // guide curve as inputs. It returns that component's second output, used by the caller
            // as the sorted original indices, or null when the component is not found.
            var info = Rhino.NodeInCode.Components.FindComponent("SortAlongCurve");
            object[] Session = { B, D};

            if (!(info is null))
            {
                string[] errors;
                var result = info.Evaluate(Session, true, out errors);
                object Loc = result[1] ;

                return Loc;
            }

            else
                return null;
        }
        /// <summary>
        /// to find centeroid of region
        /// </summary>
        Point3d CenteroidCrv(Curve crv) 
            
            {
            // The centroid comes from area mass properties, so it is the area center of the region
            // enclosed by crv rather than a point on the curve.
            AreaMassProperties amp = AreaMassProperties.Compute(crv);
        Point3d centroid = amp.Centroid;

        return centroid;

            }
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.CurveRegion;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("CF29BF6C-E9ED-457B-8730-B987ECC1B789"); }
        }
    }
}
