/*
 * Grasshopper component that turns a domain, a count and a seed into two lists of random numbers,
 * one of integers and one of doubles, both made by the randomN helpers imported from
 * Isotrim_Random. The Sort input chooses which of the two lists, if any, goes through randomN.Sort
 * before both lists are sent to the outputs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Parameters;
using static Flexibility.Panel.Isotrim_Random;
namespace Flexibility.number
{
    public class Random : GH_Component
    {
        public Random()
          : base("Random", "Random",
              " Flexibility\n" +
              "\f Random Integer and Double",
              "Flexibility", "Number")
        { }
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddIntervalParameter("Domain", "D", "domain Range", GH_ParamAccess.item, new Interval(0.0, 1.0));
            pManager.AddIntegerParameter("Num", "n", "Number Count", GH_ParamAccess.item, 15);
            pManager.AddIntegerParameter("Seed", "S", "Seed", GH_ParamAccess.item, 12);
            pManager.AddIntegerParameter("Sort", "S?", "Sort List?", GH_ParamAccess.item, 0);
            // pManager[3] is the Sort parameter just added, and the named values give it a
            // drop-down of four choices on the canvas.
            Param_Integer mySelector = (Param_Integer)pManager[3];
            mySelector.AddNamedValue(" not Sort ", 0);
            mySelector.AddNamedValue("Sort Integer List", 1);
            mySelector.AddNamedValue("Sort Double List", 2);
            mySelector.AddNamedValue("Sort Both List", 3);
        }
        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("(Int)", "Int", " Random(Integer numbers list)", GH_ParamAccess.list);
            pManager.AddNumberParameter("(D)", "d", " Random(Double numbers list)", GH_ParamAccess.list);
        }
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess da)
        {
            Interval d = new Interval();
            int n = 15;
            int seed = 15;
            int Sort = 0;
            bool exc = true;
            // The GetData return values are ignored, so a failed read keeps the local starting
            // value; normally the registered defaults (0 to 1, 15, 12, 0) arrive instead.
            da.GetData(0, ref d);
            da.GetData(1, ref n);
            da.GetData(2, ref seed);
            da.GetData(3, ref Sort);

            List<int> v1 = randomN.randomInt(n, seed, d);
            // Both lists get the same count, seed and domain. A Sort value of 0, or any value
            // other than 1, 2 or 3, leaves both lists unsorted, and exc is always true when passed
            // to randomN.Sort.
            List<double> v2 = randomN.randomDouble(n, seed, d);

            // Sort 
            if (Sort == 1)
                v1 = randomN.Sort(v1, exc);
            else if (Sort == 2)
                v2 = randomN.Sort(v2, exc);
            else if (Sort == 3)
            {
                v2 = randomN.Sort(v2, exc);
                v1 = randomN.Sort(v1, exc);
            }

            da.SetDataList(0, v1);
            da.SetDataList(1, v2);
        }
        protected override Bitmap Icon => Properties.Resources.dice;
        public override Guid ComponentGuid => new Guid("{C58C6613-F52E-42CA-956F-8DD983AFDE4C}");
    }
}
