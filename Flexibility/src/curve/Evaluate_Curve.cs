/*
 * Evaluates points on a curve at normalized parameters, after optionally adding the ends, removing
 * duplicates, sorting and mirroring the parameter list. The curve's domain is set to 0–1 so each t
 * maps directly onto it, and the adjusted list is evaluated with PointAt in its final order.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Flexibility.curve
{
    public class Evaluate_Curve : GH_Component
    {
       
        public Evaluate_Curve()
          : base("Evaluate Curve","EvaluateCurve",
                "Flexibility\n" +
                "\fEvaluate Curve based on given parameters and settings.",
                "Flexibility", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Input curve to evaluate.", GH_ParamAccess.item);
            pManager.AddNumberParameter("Parameter", "t", "Normalized parameters (0–1) to evaluate points on curve.", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Symetric", "Sym", "If true, mirror parameters along curve domain.", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("StartEnd", "SE", "Include start and end points of the curve.", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Sort", "Sort", "Sort parameter list before evaluation.", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("RemoveDuplicate", "Unique", "Remove duplicate parameters.", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "Pts", "Evaluated points on curve.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> pts = new List<Point3d>();
            Curve crv = null;
            List<double> t_ = new List<double>();
            bool Sym = false;
            bool StartEnd = false;
            bool Sort = false;
            bool RD = false;

            // Every input must be read; the boolean inputs have defaults, so a missing curve or
            // parameter list ends the solve with no output set.
            if (!DA.GetData(0, ref crv)) return;
            if (!DA.GetDataList(1, t_)) return;
            if (!DA.GetData(2, ref Sym)) return;
            if (!DA.GetData(3, ref StartEnd)) return;
            if (!DA.GetData(4, ref Sort)) return;
            if (!DA.GetData(5, ref RD)) return;

            if (crv != null)
            {
                // Reparameterizing to 0–1 makes t a fraction of the parameter domain, which need
                // not match a fraction of arc length.
                crv.Domain = new Interval(0, 1.0);
                if (StartEnd)
                {
                    // The ends are appended after the given values, so without Sort they come
                    // last.
                    t_.Add(0);
                    t_.Add(1);
                }
                // A Union of the list with itself yields each value once, keeping the order of
                // first occurrence.
                if (RD) t_ = t_.ToList().Union(t_).ToList();
                if (Sort) t_.Sort();
                if (Sym)
                {
                    // Mirroring adds 1 − t for each value; duplicates are then removed and the
                    // list is sorted whatever Sort says. Example: {0.2, 0.5} gives {0.2, 0.5,
                    // 0.8}.
                    var n_ = t_.Select(i => 1 - i).ToList();
                    t_.AddRange(n_);
                    t_ = t_.ToList().Union(t_).ToList();
                    t_.Sort();
                }
                

                // One point is produced per remaining parameter, in list order.
                pts = t_.Select(i => crv.PointAt(i)).ToList();
            }
            DA.SetDataList(0, pts);
        }   



        protected override System.Drawing.Bitmap Icon => Properties.Resources.Evaluate_Curve;
        public override Guid ComponentGuid => new Guid("1D2E001A-56E2-4B3A-B40E-84DB079D97D3");
    }
}
