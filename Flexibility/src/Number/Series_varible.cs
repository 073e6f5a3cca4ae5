/*
 * Builds a numeric series that starts at the domain's minimum and adds the step values in turn,
 * going back to the first step after the last one, until Count values exist. When End? is true,
 * growth stops once the value passes the domain's maximum, and the last value is then clamped to
 * that maximum.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
namespace Flexibility.number
{
    public class Series_varible : GH_Component
    {
        public Series_varible() : base("Series varible", "\"Series var",
              " Flexibility\n" +
              "\f \"Series varible",
              "Flexibility", "Number")
        {
        }
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddIntervalParameter("Domain", "D", "Domain", GH_ParamAccess.item, new Interval(0.0, 20.0));
            pManager.AddNumberParameter("Step", "S", "Step", GH_ParamAccess.list, new List<double>() { 1, 5});
            pManager.AddIntegerParameter("Count", "C", "Count", GH_ParamAccess.item, 15);
            pManager.AddBooleanParameter("End?", "E?"," when series > End of Domain Break!", GH_ParamAccess.item, false);
            pManager[3].Optional = true;
        }
        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("List", "L", "List", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Interval domain = new Interval();
            List<double> step = new List<double>();
            int count =2;
            bool end = false;
            da.GetData(0, ref domain);
            da.GetDataList(1, step);
            da.GetData(2, ref count);
            da.GetData(3, ref end);
            int index = 0;
            // domain.Min is the smaller end, so a reversed domain still starts from its lower
            // bound.
            var pathV = domain.Min;
            List<double> results = new List<double>() { pathV};
            // The start value counts as the first item, so a Count of 1 or less outputs only the
            // minimum.
            for (int j = 1; j < count; j++)
            {
                // The test runs before adding, so the value that first passes the maximum is
                // already in the list when the loop stops. The clamp below replaces it.
                if (end)
                    if (pathV > domain.Max)
                        break;
                // This cycles through the steps. An empty step list makes step[0] throw when Count
                // is above 1.
                if (index >= step.Count) index = 0;
                pathV += step[index];
                results.Add(pathV);
                index++;
            }
            // Example with the defaults 0 to 20, steps {1, 5} and End? true: the loop builds 0, 1,
            // 6, 7, 12, 13, 18, 19, 24, and the final 24 becomes 20.
            if (end)
            if (results.Last() > domain.Max)
            {
                results.Remove(results.Last());
                results.Add(domain.Max);
            }
            var results2 = results;
            da.SetDataList(0, results2);
        }
        protected override Bitmap Icon => Properties.Resources.Series;
        public override Guid ComponentGuid => new Guid("{2F16C5AC-D76C-4F2C-AB1F-12A20151944C}");
    }
}
