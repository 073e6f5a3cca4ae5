/*
 * Two Grasshopper components that linearly remap a list of numbers from the span between the
 * list's own minimum and maximum onto a target interval. Remap_Numbers picks a sequential loop or
 * Parallel.ForEach through a context-menu toggle, and that setting is saved with the document
 * under the key UseParallel. The hidden Remap_Numbers_OBSOLETE takes the same choice from a third
 * boolean input. Both paths use one formula and return results in input order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Threading.Tasks;
using System.Drawing;

namespace Flexibility.number
{
    public class Remap_Numbers : GH_Component
    {        
        /// <summary>
        /// Backing field for UseParallel. Read assigns it directly, so the Message label changes
        /// only when the property setter runs.
        /// </summary>
        private bool _useParallel = false;
        /// <summary>
        /// Background colours for the Parallel and Normal menu items.
        /// </summary>
        private Color cor1 = Color.FromArgb(249, 103, 160);
        private Color cor2 = Color.FromArgb(240, 156, 117);
        public Remap_Numbers()
          : base("Remap Numbers", "Remap", "Flexibility\n" +
                "\fRemap Numbers", "Flexibility", "Number")
        {
        }
        /// <summary>
        /// Setting the property also updates Message, so the canvas shows which mode is active.
        /// </summary>
        public bool UseParallel
        {
            get { return _useParallel; }
            set
            {
                _useParallel = value;
                if (_useParallel)
                {
                    Message = "Parallel";
                }
                else
                    Message = "Normal";
            }
        }
        /// <summary>
        /// Both items can be checked and are checked opposite to each other, so exactly one appears
        /// ticked.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            System.Windows.Forms.ToolStripMenuItem Paralle = Menu_AppendItem(menu, "Use Parallel", Menu_ParallelClicked, true, UseParallel);
            Paralle.ToolTipText = "Use System.Threading.Tasks.Parallel for faster results if your computer supports a multi-core system.";
            Paralle.BackColor = cor1;

            System.Windows.Forms.ToolStripMenuItem Normal = Menu_AppendItem(menu, "Use Normal", Menu_NormalClicked, true, !UseParallel);
            Normal.ToolTipText = "Use traditional method.";
            Normal.BackColor = cor2;
        }
        private void Menu_ParallelClicked(object sender, EventArgs e)
        {
            // The undo event is recorded before the flag changes so that undo returns to the
            // earlier mode. ExpireSolution(true) then recomputes with the new mode.
            RecordUndoEvent("Use Parallel");
            UseParallel = true;
            ExpireSolution(true);
        }
        private void Menu_NormalClicked(object sender, EventArgs e)
        {
            RecordUndoEvent("Use Normal");
            UseParallel = false;
            ExpireSolution(true);
        }
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // The key must match the one written in Write.
            _useParallel = reader.GetBoolean("UseParallel");
            return base.Read(reader);
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetBoolean("UseParallel", _useParallel);
            return base.Write(writer);
        }
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Value", "V", "Value", GH_ParamAccess.list);
            pManager.AddIntervalParameter("Target", "T", "Target", GH_ParamAccess.item, new Interval(0, 1));
        }
        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Mapped", "M", "Remap Numbers", GH_ParamAccess.list);
        }
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess da)
        {
            List<double> values = new List<double>();
            Interval target = new Interval(0, 1);

            // An unreadable or empty Value list ends the solve with a warning and no output. This
            // also keeps Min and Max from running on an empty list, which would throw.
            if (!da.GetDataList(0, values) || values.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input list is empty.");
                return;
            }

            if (!da.GetData(1, ref target))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to get target interval.");
                return;
            }
            if (!UseParallel)
            {
                // The source span comes from the data itself. For example, values {2, 4, 6} give
                // (2, 6) with length 4.
                Interval original = new Interval(values.Min(), values.Max());
                List<double> remappedValues = new List<double>();

                foreach (var num in values)
                {
                    // When all values are equal the source length is zero and the division has no
                    // meaning, so every value maps to the middle of the target. For a singleton
                    // target, Mid equals its single value.
                    if (original.IsSingleton || target.IsSingleton)
                    {
                        remappedValues.Add(target.Mid);
                    }
                    else
                    {
                        // The relative position in the source span (0 to 1) is scaled by the
                        // target's signed length. With {2, 4, 6} onto (0, 10), 4 gives 0.5 and
                        // then 5. Onto a reversed target (10, 0) the length is -10, so 2 gives 10
                        // and 6 gives 0, and the order flips.
                        double changeAmount = (num - original.T0) / original.Length;
                        remappedValues.Add(target.T0 + changeAmount * target.Length);
                    }
                }

                da.SetDataList(0, remappedValues);
            }
            else
            {
                Interval original = new Interval(values.Min(), values.Max());
                // Each iteration writes only to its own slot of this preallocated array, so no two
                // threads share an element and the output keeps input order.
                double[] remappedValues = new double[values.Count];
                // This overload supplies each item's index, which decides where its result is
                // stored.
                Parallel.ForEach(values, (n, state, index) =>
                {
                    if (original.IsSingleton || target.IsSingleton)
                    {
                        remappedValues[index] = target.Mid;
                    }
                    else
                    {
                        double changeAmount = (n - original.T0) / original.Length;
                        remappedValues[index] = target.T0 + changeAmount * target.Length;
                    }
                });
                da.SetDataList(0, remappedValues);
            }
           
        }
        protected override Bitmap Icon => Properties.Resources.remap;
        public override Guid ComponentGuid => new Guid("{114CC52C-435E-43EE-BDF8-FD025D6CDDF9}");

    }
    /// <summary>
    /// Hidden earlier form of the remap component, kept so that definitions using its Guid still
    /// load. The parallel choice comes from input 2 rather than the menu.
    /// </summary>
    public class Remap_Numbers_OBSOLETE : GH_Component
    {
        public Remap_Numbers_OBSOLETE()
          : base("Remap Numbers", "Remap", "Flexibility\n" +
                "\fRemap Numbers", "Flexibility", "Number")
        {
        }
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Value", "V", "Value", GH_ParamAccess.list);
            pManager.AddIntervalParameter("Target", "T", "Target", GH_ParamAccess.item, new Interval(0, 1));
            pManager.AddBooleanParameter("p", "P", " Use System.Threading.Tasks.Parallel for faster results if your computer supports a multi-core system.", GH_ParamAccess.item, false);
            // The input is optional, so the component runs with the default false when P is not
            // connected.
            pManager[2].Optional = true;
        }
        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Mapped", "M", "Remap Nambers+", GH_ParamAccess.list);
        }
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess da)
        {
            List<double> values = new List<double>();
            Interval target = new Interval(0, 1);
            bool parallel = false;
            if (!da.GetDataList(0, values) || values.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input list is empty.");
                return;
            }

            if (!da.GetData(1, ref target))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to get target interval.");
                return;
            }
            da.GetData(2, ref parallel);

            // A fixed label shows for the sequential path. The parallel branch replaces it with
            // Parallel.
            Message = "֍۞֏";

            if (!parallel)
            {
                Interval original = new Interval(values.Min(), values.Max());
                List<double> remappedValues = new List<double>();

                foreach (var num in values)
                {
                    if (original.IsSingleton || target.IsSingleton)
                    {
                        remappedValues.Add(target.Mid);
                    }
                    else
                    {
                        double changeAmount = (num - original.T0) / original.Length;
                        remappedValues.Add(target.T0 + changeAmount * target.Length);
                    }
                }

                da.SetDataList(0, remappedValues);
            }
            else
            {
                Message = "Parallel";
                Interval original = new Interval(values.Min(), values.Max());
                double[] remappedValues = new double[values.Count];
                Parallel.ForEach(values, (n, state, index) =>
                {
                    if (original.IsSingleton || target.IsSingleton)
                    {
                        remappedValues[index] = target.Mid;
                    }
                    else
                    {
                        double changeAmount = (n - original.T0) / original.Length;
                        remappedValues[index] = target.T0 + changeAmount * target.Length;
                    }
                });
                da.SetDataList(0, remappedValues);
            }

        }

        /// <summary>
        /// Hidden exposure keeps it off the toolbar.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override Bitmap Icon => Properties.Resources.remap;
        public override Guid ComponentGuid => new Guid("{114CC52C-435E-43EE-BDF5-FD025D6CDDF9}");

    }
}
