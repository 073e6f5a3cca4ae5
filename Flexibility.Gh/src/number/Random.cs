/*
 * Produces a list of random integers and a list of random doubles of the same count, both from the
 * same domain and seed, and can sort either list, both or neither. Generation and sorting are
 * delegated to randomN. This component only gathers the inputs, picks the sort case and writes the
 * two lists.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
   using System;
using System.Collections.Generic;

namespace Flexibility.Gh.number
{
    public class Random:GH_Component
    {
        public Random()
          : base ("Random", "Random", " Flexibility.Gh"+
          "\n\u000C Random Integer and Double",
          "Flexibility.Gh"
          , "Number" )
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddIntervalParameter("Domain", "Domain", "domain Range", GH_ParamAccess.item , new Rhino.Geometry.Interval(0, 1));
            pManager.AddIntegerParameter("Number", "n", "Number Count", GH_ParamAccess.item, 15);
            pManager . AddIntegerParameter ( "Seed", "Seed", "Seed", GH_ParamAccess.item, 12 );

            pManager.AddIntegerParameter("Sort", "Sort", "Sort List?", GH_ParamAccess.item, 0);
            // The named values offer 0 to 3 as choices for the Sort input. Any other number falls
            // through every branch below and leaves both lists unsorted.
            Param_Integer newParam = (Param_Integer)pManager[3];
            newParam.AddNamedValue(" not Sort ", 0);
            newParam.AddNamedValue("Sort Integer List", 1);
            newParam.AddNamedValue("Sort Double List", 2);
            newParam.AddNamedValue("Sort Both List", 3);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Random(Int)", "R-Int", " Random(Integer numbers list)", GH_ParamAccess.list);
            pManager.AddNumberParameter("Random(D)", "R-D", " Random(Double numbers list)", GH_ParamAccess.list);

        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            // This empty interval is replaced once input 0 delivers its registered default (0,1)
            // or a wired value.
            Rhino.Geometry.Interval domain = new Rhino.Geometry.Interval();
            var number = 15;
            var seed = 15;
            var sort= 0;
            var sortTrue = true;
            da.GetData(0, ref domain);
            da.GetData(1, ref number);
            da.GetData(2, ref seed);
            da.GetData(3, ref sort);
           var randomResult= randomN.randomInt(number, seed, domain);
            var randomResultD = randomN.randomDouble(number, seed, domain);
           // Sort case 1 sorts only the integers, case 2 only the doubles and case 3 both.
           // sortTrue is always true here, so that argument never varies.
           if (sort == 1) randomResult = randomN.Sort (randomResult, sortTrue);else if(sort == 2)randomResultD= randomN.Sort (randomResultD, sortTrue);else if (sort == 3)
            { randomResultD = randomN.Sort(randomResultD, sortTrue); randomResult = randomN.Sort(randomResult, sortTrue);
                }
            da.SetDataList(0, randomResult);
            da.SetDataList(1, randomResultD);
        }

        protected override System.Drawing.Bitmap Icon => Flexibility.Gh.Properties.Resources.dice;

        public override Guid ComponentGuid
        {
            get { return new Guid("C58C6613-F52E-42CA-956F-8DD983AFDE4C"); }
        }
    }
}
