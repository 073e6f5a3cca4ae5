/*
 * Removes duplicate Breps from an input list, keeping the first Brep of each equal group, where
 * equality is whatever Brep.GeometryEquals reports. SolveInstance picks a parallel or a serial
 * pass from the UseParallel flag. The right-click menu sets that flag, and Write and Read save and
 * restore it with the document. When UnifyUVN is true, the deduplicated list goes through
 * uvns.tafkik and is deduplicated again with the same method. The component message then shows the
 * item counts before and after.
 */
using Flexibility.Properties;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using Grasshopper.Kernel.Parameters;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using GH_IO.Serialization;
using Grasshopper.Kernel.Attributes;
using Grasshopper.GUI.Canvas;
using System.Windows.Forms;
using System.Drawing.Printing;

namespace Flexibility.action
{
    public class RemoveDuplicateBrep : GH_Component
    {
        /// <summary>
        /// Chooses which Remove method SolveInstance calls. It is persisted under the key
        /// "UseParallel" and defaults to parallel for a new component.
        /// </summary>
        private bool _useParallel = true;
        private Color cor1 = Color.FromArgb(249, 103, 160);
        private Color cor2 = Color.FromArgb(240, 156, 117);

        public RemoveDuplicateBrep()
          : base("RemoveDuplicateBrep", "RemoveDupBrep",
              "Flexibility\n\f RemoveDuplicateBrep",
              "Flexibility", "Action")
        {
        }

        /// <summary>
        /// The setter also sets Message to show the mode, but the next SolveInstance overwrites
        /// Message with the counts.
        /// </summary>
        public bool UseParallel
        {
            get
            {
                return _useParallel;
            }

            set
            {
                _useParallel = value;
                if (_useParallel)
                {
                    Message = "Fast/Parallel";
                }
                else
                    Message = "Normal";
            }
        }


        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            // The last argument checks whichever item matches the current mode, so the two items
            // always show opposite check marks.
            ToolStripMenuItem itemAuto = Menu_AppendItem(menu, "Use Parallel", Menu_ParallelClicked, true, UseParallel);
            ToolStripMenuItem itemMan = Menu_AppendItem(menu, "Use Normal", Menu_NormalClicked, true, !UseParallel);

            itemAuto.ToolTipText = "Use System.Threading.Tasks.Parallel for faster results if your computer supports a multi-core system.";
            itemAuto.BackColor = cor1;
            itemMan.ToolTipText = "Use traditional method.";
            itemMan.BackColor = cor2;
        }

        private void Menu_ParallelClicked(object sender, EventArgs e)
        {
            // The undo event is recorded before the flag changes, so undo restores the previous
            // mode; ExpireSolution(true) then recomputes with the new mode.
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
        /// <summary>
        /// Assigns the field directly, so the setter's Message is not applied on load. The key must
        /// match the one used in Write.
        /// </summary>
        public override bool Read(GH_IReader reader)
        {
            _useParallel = reader.GetBoolean("UseParallel");
            return base.Read(reader);
        }

        public override bool Write(GH_IWriter writer)
        {
            writer.SetBoolean("UseParallel", _useParallel);
            return base.Write(writer);
        }


        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Breps", "Brep", "Breps to duplicate it", GH_ParamAccess.list);
            pManager[0].Optional = false;
            pManager.AddBooleanParameter("UnifyUVN", "UnifyUVN", "RemoveDUPLICATE if Unify \n U ,\n V ,\n N direction only for Surface", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Breps", "Breps", "Breps duplicate it", GH_ParamAccess.list);
        }

        /// <summary>
        /// The return value of GetDataList is ignored, so with no input both counts are 0 and an
        /// empty list is output.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Brep> brep = new List<Brep>();
            bool unify = false;
            da.GetDataList(0, brep);
            da.GetData(1, ref unify);
            string before = brep.Count.ToString();

            if (UseParallel)
            {
                brep = Remove.dupBrepParallel(brep);
                // The second deduplication runs on the list returned by uvns.tafkik, so items that
                // become equal only after that call are also merged.
                if (unify)
                {
                    brep = uvns.tafkik(brep);
                    brep = Remove.dupBrepParallel(brep);
                }

            }
            else
            {
                brep = Remove.dupBrep(brep);
                if (unify)
                {
                    brep = uvns.tafkik(brep);
                    brep = Remove.dupBrep(brep);
                }


            }

            List<Brep> res = brep;
            string after = brep.Count.ToString();
            this.Message = "\f" + "before=" + before + "\f" + "After=" + after;
            da.SetDataList(0, res);

        }

        public static class Remove
        {

            /// <summary>
            /// The parallel test-then-add on the bag is not atomic, so two equal Breps handled at
            /// the same moment can both be added. The serial pass afterwards removes those. The
            /// bag's order is unspecified, so the output order can differ from the input order.
            /// </summary>
            public static List<Brep> dupBrepParallel(List<Brep> brep)
            {
                var distinctBrep = new ConcurrentBag<Brep>();
                Parallel.ForEach(brep, (currentBrep) =>
                {
                    // Each item is compared with everything added so far, so the work grows with
                    // the square of the count.
                    if (!distinctBrep.Any(c => Brep.GeometryEquals(c, currentBrep)))
                    {
                        distinctBrep.Add(currentBrep);
                    }
                });

                List<Brep> lb = distinctBrep.ToList();
                for (int i = 0; i < lb.Count; ++i)
                {
                    // Scanning j downward means RemoveAt only shifts items that were already
                    // checked. Example: for [A,B,A,A] and i=0, j=3 and j=2 are removed, then j=1
                    // keeps B, giving [A,B].
                    for (int j = lb.Count - 1; j > i; --j)
                    {
                        bool bl = Brep.GeometryEquals(lb[i], lb[j]);

                        if (bl) lb.RemoveAt(j);
                    }
                }

                return lb;
            }

            /// <summary>
            /// Modifies the caller's list in place and returns that same list. Only the first Brep
            /// of each equal group is kept, and input order is preserved.
            /// </summary>
            public static List<Brep> dupBrep(List<Brep> brep)
            {
                for (int i = 0; i < brep.Count; ++i)
                {
                    for (int j = brep.Count - 1; j > i; --j)
                    {
                        bool bl = Brep.GeometryEquals(brep[i], brep[j]);
                        if (bl) brep.RemoveAt(j);
                    }
                }

                return brep;
            }
        }

        protected override System.Drawing.Bitmap Icon => Resources.dup_brep;

        /// <summary>
        /// senary places the component in the sixth group of its ribbon panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.senary;

        /// <summary>
        /// Grasshopper identifies saved instances by this GUID, so changing it breaks existing
        /// definitions.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("723B9FC5-8BAC-4807-9038-742BA001840B"); }
        }
    }


}
