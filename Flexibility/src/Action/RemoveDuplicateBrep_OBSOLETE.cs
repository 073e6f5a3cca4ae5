/*
 * A hidden older Brep deduplicator that removes Breps judged equal by Brep.GeometryEquals. It
 * chooses the parallel or serial method from a third boolean input rather than from a menu
 * setting. It can optionally pass the result through uvns.tafkik and then deduplicate again. The
 * message shows the counts before and after.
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

namespace Flexibility.action
{
    public class RemoveDuplicateBrep_OBSOLETE : GH_Component
    {
        public RemoveDuplicateBrep_OBSOLETE() : base("Remove Duplicate Brep", "RemoveDupBrep",
          "Flexibility\n\f RemoveDuplicateBrep", "Flexibility", "Action")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Breps", "B", "Breps to dupliucate it", GH_ParamAccess.list);
            pManager[0].Optional = false;
            pManager.AddBooleanParameter("UnifyUVN", "UUVN", "RemoveDUPLICATE if Unify  \n U ,\n V ,\n N direction ony for Surface", GH_ParamAccess.item, false);
            // Takes the mode from data on every solve, so it can be driven by upstream components.
            // Nothing about it is stored in the document.
            pManager.AddBooleanParameter("Parallel", "P?", "System.Threading.Task.Parallel to Compute CPU ", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Breps", "Breps", "Breps dupliucate it", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Brep> brep = new List<Brep>();
            // These initial values are replaced by the inputs' values when GetData succeeds. The
            // UnifyUVN input itself defaults to false.
            bool unify = true;
            bool getParallel = true;
            da.GetDataList(0, brep);
            da.GetData(1, ref unify);
            da.GetData(2, ref getParallel);
            string before = brep.Count.ToString();


            if (getParallel)
            {
                // The parallel result comes from a ConcurrentBag, so its order can differ from the
                // input order. The serial branch keeps input order.
                brep = Remove.dupBrepParallel(brep);
                if (unify)
                {
                    // Deduplicating again after uvns.tafkik merges items that match only once it
                    // has run.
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
            /// The bag's check-then-add is not atomic across threads, so the serial loop below is
            /// what guarantees that no two equal items remain.
            /// </summary>
            public static List<Brep> dupBrepParallel(List<Brep> brep)
            {
                var distinctBrep = new ConcurrentBag<Brep>();
                Parallel.ForEach(brep, (currentBrep) =>
                {
                    if (!distinctBrep.Any(c => Brep.GeometryEquals(c, currentBrep)))
                    {
                        distinctBrep.Add(currentBrep);
                    }
                });

                List<Brep> lb = distinctBrep.ToList();
                for (int i = 0; i < lb.Count; ++i)
                {
                    for (int j = lb.Count - 1; j > i; --j)
                    {
                        bool bl = Brep.GeometryEquals(lb[i], lb[j]);

                        if (bl) lb.RemoveAt(j);
                    }
                }

                return lb;
            }

            /// <summary>
            /// Removes duplicates in place from the caller's list, scanning j backward so removals
            /// never skip an unvisited index.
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
        /// hidden keeps the component out of the toolbar while existing definitions that use it
        /// still load.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        public override Guid ComponentGuid
        {
            // This GUID links saved definitions to this class, so it must stay unchanged.
            get { return new Guid("723B9FC5-8BAC-4807-9037-742BA001840B"); }
        }
    }


}
