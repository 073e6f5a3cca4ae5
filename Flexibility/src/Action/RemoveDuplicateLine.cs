using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.action
{
   public class RemoveDuplicateLine : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the RemoveDuplicateLine class.
        /// </summary>
        public RemoveDuplicateLine()
          : base("Remove Duplicate Line", "Remove Dup Line",
              "Flexibility\n "+"\f"+" RemoveDuplicateLine",
              "Flexibility", "Action")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddLineParameter("Lines", "L", "Lines", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Flip", "F?", "Remove the equal IF Flip Lines?", GH_ParamAccess.item, true);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddLineParameter("Lines", "Lines", "Lines", GH_ParamAccess.list);
        }

        /// <summary>
        /// Equality comparer for Line objects comparing their start and end points.
        /// </summary>
        public class LineEqualityComparer : IEqualityComparer<Line>
        {
            public bool Equals(Line x, Line y)
            {
                return x.From.Equals(y.From) && x.To.Equals(y.To);
            }

            public int GetHashCode(Line obj)
            {
                // XOR keeps the hash consistent with Equals; swapping From and To gives the same
                // hash, but Equals still tells them apart.
                return obj.From.GetHashCode() ^ obj.To.GetHashCode();
            }
        }
        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {

            List<Line> ls = new List<Line>();
            bool flip = true;

            da.GetDataList(0, ls);
            da.GetData(1, ref flip);
            string bf = ls.Count.ToString();

            //RemoveDuplicate Lines
            List<Line> ls2 = new List<Line>();
            // Exact match on both endpoints: a line and its reversed copy differ here, and points
            // a tolerance apart also count as different.
            ls = ls.Distinct(new LineEqualityComparer()).ToList();
            //if Flip
            if (flip == true)
            {
                foreach (var l in ls)
                {
                    Line newline = l;
                    var oldL1 = l.ToNurbsCurve();
                    // Every line is oriented against the first line of the deduplicated list, so
                    // an empty list never enters this loop.
                    var oldL2 = ls[0].ToNurbsCurve();
                    bool test = Curve.DoDirectionsMatch(oldL2, oldL1); ;

                    // Line is a struct, so Flip changes only the local copy added to ls2, never
                    // the input list.
                    if (test == false) newline.Flip();
                    ls2.Add(newline);
                }
                ls = ls2;
                // Second pass: after orienting, a reversed duplicate now has the same From and To
                // as its partner and is dropped here.
                ls = ls.Distinct(new LineEqualityComparer()).ToList();

            }

            string af = ls.Count.ToString();
            // Shows the count before and after, e.g. 5 lines with one exact and one reversed
            // duplicate gives before=5, After=3 when Flip is true.
            this.Message = "\f" + "before=" + bf + "\f" + "After=" + af;
            List<Line> L = ls;
            da.SetDataList(0, L);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        protected override Bitmap Icon
        {
            get
            {
                //You can add image files to your project resources and access them like this:
                return Properties.Resources.RemoveDuplicate_Line;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("99C771DA-ACA3-4B77-B731-4BCCDF80DEAD"); }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }
    }
}
