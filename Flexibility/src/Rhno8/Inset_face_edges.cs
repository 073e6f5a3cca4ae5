/*
 * Insets groups of faces in a Brep, one group per branch of the face-index tree, with a distance
 * chosen for each group from the distance list. The tree is first copied into plain integers and
 * its paths simplified. Each branch is then applied in turn, and every inset runs on the Brep
 * produced by the previous one. The three Boolean inputs go straight to the inset call as its
 * loose, seam and crease arguments.
 */
using System;
using System.Collections.Generic;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;


namespace Flexibility.Rhno8
{
    public class Inset_face_edges : GH_Component
    {
        public Inset_face_edges()
          : base("Inset face edges", "Inset face",
              "Flexibility\n\f " +
              "Inset face edges in Brep\nFlexibilty plugin only for Rhino8 and above",
              "Flexibility", "Rhino8")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Input brep", GH_ParamAccess.item);
            // Tree access lets each branch form its own group of faces. The default of 0 insets
            // face 0 when nothing is connected.
            pManager.AddIntegerParameter("FaceIndexTree", "FaceIx", "Face indices, DataTree", GH_ParamAccess.tree, 0);
            pManager.AddNumberParameter("Distance", "Dist", "Inset distance(s)", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Crease", "Creas", "Face boundary crease", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Loose", "Loose", "Loose inset", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("NoSeams", "NoSeams", "No seam edges", GH_ParamAccess.item, false);



        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Inset Brep", "A", "Insetted brep", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep brep = null;
            GH_Structure<GH_Integer> tree;
            List<double> distance = new List<double>();
            bool crease = false;
            bool loose = false;
            bool noSeams = false;

            if (!DA.GetData(0, ref brep)) return;
            if (!DA.GetDataTree(1, out tree)) return;
            if (!DA.GetDataList(2, distance)) return;
            if (!DA.GetData(3, ref crease)) return;
            if (!DA.GetData(4, ref loose)) return;
            if (!DA.GetData(5, ref noSeams)) return;

            if (brep != null)
            {
                // Index into the distance list, recomputed for every branch.
                int n = 0;
                var intTree = new DataTree<int>();
                // Copies each GH_Integer branch into an int branch at the same path, so the
                // grouping is kept.
                foreach (var p in tree.Paths)
                {
                    var list = new List<int>();
                    foreach (GH_Integer item in tree.get_Branch(p))
                        list.Add(item.Value);
                    intTree.AddRange(list, p);
                }
                // After simplifying, the branches are read back by their position in the tree,
                // so the input tree's own path names do not pick the group.
                intTree.SimplifyPaths();

                for (int i = 0; i < intTree.BranchCount; i++)
                {
                    // Branches beyond the end of the distance list reuse the last distance. With
                    // three branches and distances [2, 5], the branches get 2, 5 and 5.
                    n = Math.Min(i, distance.Count - 1);
                    // The result replaces brep, so a later branch's face indices refer to the Brep
                    // as it stands after the earlier insets, not to the input. The two trailing
                    // tolerances are fixed.
                    brep = brep.InsetFaces(intTree.Branch(i), distance[n], loose, noSeams, crease, 1e-5, 0.0001);
                }
                DA.SetData(0, brep);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Flexibility.Properties.Resources.Inset; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("D508520A-CD85-4BB5-8907-3E203CEE7CB8"); }
        }
    }
}
