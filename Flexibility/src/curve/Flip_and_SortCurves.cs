/*
 * Grasshopper component that takes a list of curves, optionally reverses each curve whose
 * direction differs from a flip guide, and optionally reorders the curves along a sort guide. The
 * sorting is handed off to a component found by name through node-in-code. Flipping runs before
 * sorting, and reversal changes the curve objects themselves, so the start points used for sorting
 * already reflect any flip. If the sort guide is absent or the sort component cannot be found, the
 * curves are output in input order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Display;
using Grasshopper.GUI;
using Rhino.Collections;




namespace Flexibility.curve
{
    public class Flip_and_SortCurves : GH_Component
    {


        public Flip_and_SortCurves()
          : base("Flip and SortCurves", "Flip and SortCurves",
              "Flexibility\n\f Flip and SortCurves",
              "Flexibility", "Curve")
        {

        }
       
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Crv", "Curves", GH_ParamAccess.list);
            pManager.AddCurveParameter("GuideFlip ", "G-F ", "GuideFlip ", GH_ParamAccess.item);
            pManager.AddCurveParameter("GuideSort", "G-S", "GuideSort", GH_ParamAccess.item);
            // Both guides are optional. GetData then returns false for an empty guide, and that
            // false result is what skips the matching step in SolveInstance.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[0].MutableNickName = false;
            
        }

       
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Curves", "C", "Curves", GH_ParamAccess.list);
            // The Flag list is only written when a flip guide is supplied; otherwise this output
            // stays empty.
            pManager.AddBooleanParameter("Flag", "F", "Flag", GH_ParamAccess.list);
        }

        
        protected override void SolveInstance(IGH_DataAccess da)
        {


            List<Rhino.Geometry.Curve> curves = new List<Rhino.Geometry.Curve>();
            Rhino.Geometry.Curve guideflip = null;
            Rhino.Geometry.Curve guidesort = null;

         
            bool Da_1 = da.GetDataList(0, curves);
            bool Da_2 = da.GetData(1, ref guideflip);
            bool Da_3 = da.GetData(2, ref guidesort);

            dynamic result;
            List<Rhino.Geometry.Point3d> sp = new List<Rhino.Geometry.Point3d>();


            var flag = new Rhino.Collections.RhinoList<bool>();


            if (Da_1 && Da_2)
            {
                foreach (var item in curves)
                {
                    // A true flag means the curve ran opposite to the guide and was reversed in
                    // place, so flags line up index by index with the curves.
                    bool boolean = !Rhino.Geometry.Curve.DoDirectionsMatch(guideflip, item);
                    flag.Add(boolean);
                    if (boolean) item.Reverse();

                }
                da.SetDataList(1, flag);

            }

            if (Da_1 && Da_3)
            {
                foreach (var item in curves)
                {
                    // Points are added in curve order, so point i is the start of curve i when
                    // passed to the sort component.
                    sp.Add(item.PointAtStart);
                   
                }
                dynamic sorted = sort(curves, sp, guidesort);
                // The first output of the evaluated component is flattened with AllData into a
                // plain list; a null result falls back to the curves in their current order.
                result = sorted != null ? sorted.AllData() : curves;
               
            }
            else
                result = curves;

            da.SetDataList(0, result);
            
        }

        


        protected override System.Drawing.Bitmap Icon => Properties.Resources.flip_and_sort_list;
        public override Guid ComponentGuid
        {
            get { return new Guid("63D9D63B-5DB7-4B45-A1C0-3419C33FBC19"); }
        }


       

        /// <summary>
        /// This overload looks up a component named SortAlongCurve with points and a guide curve,
        /// and returns the whole output array rather than a single output.
        /// </summary>
        private dynamic sort(List<Point3d> B, Curve D )
        {
            var flexcom = Rhino.NodeInCode.Components.FindComponent("SortAlongCurve");
            var objarr = new object[] {B,D };
            string[] evalerror;
            if (flexcom != null)
            {
              var dd = flexcom.Evaluate(objarr, true, out evalerror);
                var finalResult = dd;
                return finalResult;
            }
            return null;
        }

        private dynamic sort(List<Curve> list, List<Point3d> points, Curve curve)
        {
            var flexcom = Rhino.NodeInCode.Components.FindComponent("Flexibility.SortAlongCurve");
            var objarr = new object[] { list, points, curve };
            string[] evalerror;
            if (flexcom != null)
            {
                var dd = flexcom.Evaluate(objarr, true, out evalerror);
                // Only the first output is returned; null is returned when no component matches
                // the name.
                var finalResult = dd[0];
                return finalResult;
            }
            return null;
        }
    }
}
