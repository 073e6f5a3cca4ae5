/*
 * Rounds one number to a given count of decimal digits with Math.Round and outputs the result. For
 * example, 12.8887 with 2 digits gives 12.89.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using System;

namespace Flexibility.Gh.number
{
    public class Round_a_n_:GH_Component
    {
        public Round_a_n_()
          : base ("Round(N,d)", "Round(N,d)", "Flexibility.Gh"+
          "\n\u000C Round(N,d)",
          "Flexibility.Gh",
          "Number")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter ( "Numders","N", "Numders",GH_ParamAccess.item  ,12.8887 );
            pManager . AddIntegerParameter ( "digits","d" , "digits",GH_ParamAccess.item, 2);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager . AddNumberParameter ("RNumders","RN","Round Numders",GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var N = 12.878;
            var digits = 2;
            // Both inputs have registered defaults (12.8887 and 2), which replace these local
            // values when nothing is wired.
            da.GetData(0, ref N);
            da.GetData(1, ref digits);
         // Math.Round rounds midpoints to the even neighbour by default, so 2.5 with 0 digits
         // gives 2. A digit count outside 0 to 15 makes it throw ArgumentOutOfRangeException.
         da.SetData (0, Math.Round (N , digits ) );
        }

        protected override System.Drawing.Bitmap Icon => Flexibility.Gh.Properties.Resources.round;

        public override Guid ComponentGuid
        {
            get { return new Guid("5812FF05-5F67-4EC9-A791-B4B6C8D8DF8A"); }
        }
    }
}
