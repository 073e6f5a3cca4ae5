/*
 * Grasshopper component that plays system beeps through Console.Beep and reports what it played as
 * one text output. Three independent boolean triggers select a frequency sweep, a single tone or a
 * short fixed tone. They run in that order within one solve, and each appends a line to the status
 * text. Every beep blocks the solve until it ends.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using Grasshopper.Kernel;

namespace Flexibility.action
{
    public class Beep : GH_Component
    {
        public Beep()
          : base("Beep", "Beep", "Flexibility\n\f Beep", "Flexibility", "Action")
        { }

        /// <summary>
        /// Registration order fixes the indices read in SolveInstance: 0 RunA, 1 RunB, 2 start, 3
        /// end, 4 second, 5 ferq, 6 RunCar.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("RunA", "A", "Play beep in a loop from start to end with increasing frequency", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("RunB", "B", "Play beep of single frequency", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("start", "S", "Start frequency (Hz)", GH_ParamAccess.item, 298);
            pManager.AddIntegerParameter("end", "E", "End frequency (Hz)", GH_ParamAccess.item, 300);
            pManager.AddIntegerParameter("second", "Sec", "Duration (seconds per beep)", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("ferq", "F", "Single beep frequency (Hz) for RunB", GH_ParamAccess.item, 1000);
            pManager.AddBooleanParameter("RunCar", "Car", "Play car-like beep", GH_ParamAccess.item, false);

            // Make inputs optional
            for (int i = 0; i < pManager.ParamCount; i++)
            {
                pManager[i].Optional = true;
            }
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("a", "A", "Execution status message", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // These locals only remain if the matching GetData call fails; otherwise the
            // registered defaults apply, so start and end arrive as 298 and 300.
            bool runBeepLoop = false;
            bool runBeepSingle = false;
            bool runCarBeep = false;
            int start = 500;
            int end = 1000;
            int second = 1;
            int ferq = 1000;

            DA.GetData(0, ref runBeepLoop);
            DA.GetData(1, ref runBeepSingle);
            DA.GetData(2, ref start);
            DA.GetData(3, ref end);
            DA.GetData(4, ref second);
            DA.GetData(5, ref ferq);
            DA.GetData(6, ref runCarBeep);

            string result = "";

            try
            {
                if (runBeepLoop)
                {
                    // Parallel.For treats end as exclusive, so 298 to 300 plays 298 Hz and 299 Hz,
                    // possibly at once on different threads; the call returns only after every
                    // beep ends.
                    Parallel.For(start, end, (i) =>
                    {
                        // Seconds become milliseconds, so 1 becomes 1000.
                        Console.Beep(i, second * 1000);
                    });
                    result += $"RunA: Beep loop from {start}Hz to {end}Hz played.\n";
                }

                if (runBeepSingle)
                {
                    Console.Beep(ferq, second * 1000);
                    result += $"RunB: Single beep at {ferq}Hz played.\n";
                }

                if (runCarBeep)
                {
                    Console.Beep(500, 300);
                    result += "RunCar: Car-like beep sound played.\n";
                }

                // Assigns instead of appending, because result is still empty when no trigger is
                // set.
                if (!runBeepLoop && !runBeepSingle && !runCarBeep)
                {
                    result = "No beep triggered. Activate one of RunA, RunB, or RunCar.";
                }
            }
            catch (Exception ex)
            {
                // Any exception discards the lines already appended, so only the error is
                // reported.
                result = "Error: " + ex.Message;
            }

            // Trim drops the newline left after the last appended line.
            DA.SetData(0, result.Trim());
        }

        protected override Bitmap Icon => Properties.Resources.Beep;
        public override Guid ComponentGuid => new Guid("328D9FA5-4C5A-4622-859A-505C5C559451");
    }
}
