/*
 * Rounds a single number to a given number of decimal digits with Math.Round.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
namespace Flexibility.number
{
    public class Round_a_n_ : GH_Component
    {
        public Round_a_n_()
          : base("Round(N,d)", "Round(N,d)",
              "Flexibility\n" +
              "\f Round(N,d)", 
              "Flexibility", "Number")
        { }
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Numders", "N", "Numders", GH_ParamAccess.item, 12.8887);
            pManager.AddIntegerParameter("digits", "d", "digits", GH_ParamAccess.item, 2);
        }
        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("RNumders", "RN", "Round Numders", GH_ParamAccess.item);
        }
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess da)
        {
            double numders = 12.878;
            int digits = 2;
            da.GetData(0, ref numders);
            da.GetData(1, ref digits);
            // Math.Round(double, int) rounds midpoints to the even digit by default and throws
            // ArgumentOutOfRangeException for digits below 0 or above 15. For example, 12.8887
            // with 2 gives 12.89.
            da.SetData(0, Math.Round(numders, digits));
        }
        protected override Bitmap Icon => Properties.Resources.round;
        public override Guid ComponentGuid {
            get { return new Guid("{5812FF05-5F67-4EC9-A791-B4B6C8D8DF8A}"); }
        }

    }
}
