/*
 * Explodes Rhino model objects into their parts and outputs them as a tree, with one branch per
 * input object or, when Sort is on, branches regrouped by text value. Each object goes through
 * explodeNode, which calls GhNodeG.Evaluate with "ExplodeObject", and SortKey then flattens the
 * items and groups them by their ToString result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros.Model;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Rhinoceros.Model.Params;
using Rhino.Geometry;
using System.Drawing;
using Grasshopper.Kernel.Special;
using Grasshopper;
using Grasshopper.Kernel.Data;


namespace Flexibility.action
{
    public class Explode_Object : GH_Component
    {
        public Explode_Object()
          : base("Explode Object", "Explode Object",
                "Flexibility\n\fExplode Object",
                "Flexibility", "Action")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new Param_ModelObject(), "Object", "O", "Model object to explode", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Sort", "S", "Sort Object in Group.Type", GH_ParamAccess.item, defaultValue: true);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new Param_ModelObject(), "Objects", "O", "Exploded model objects", GH_ParamAccess.tree);

        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<ModelObject> omObj = new List<ModelObject>();
            bool f = false;
            DA.GetDataList(0, omObj);
            DA.GetData(1, ref f);


            var tree = new DataTree<object>();

            int i = 0;
            foreach (var item in omObj)
            {
                var c = explodeNode(item, false);
                // Branch {i} holds the parts of the i-th input, so input order is kept in the
                // paths.
                tree.AddRange(c.AllData(), new GH_Path(i));
                i++;
            }


            if (f == true)
            {
                var treeitem = tree.AllData();
                var namelist = treeitem.Select(j => j.ToString()).ToList();
                // Sorting replaces the per-object branches: items from every input are grouped by
                // their string, so the paths no longer show which input an item came from.
                var v = SortKey(namelist, treeitem, true);

                tree = v;
            }

            DA.SetDataTree(0, tree);
        }


        public static DataTree<Object> explodeNode(ModelObject o, bool s)
        {
            // The first element of the result returned by Evaluate is taken as the tree of parts.
            var d = (GhNodeG.Evaluate("ExplodeObject", new object[] { o }))[0] as DataTree<Object>;
            if (s == true)
            {
                var l = d.AllData().ToList();
                var n = l.Select(i => i.ToString()).ToList();
                var t = l.Select(i => (object)i).ToList();
                var newTree = SortKey(n, t, true);

                d = newTree;
            }


            return d;
        }


        /// <summary>
        /// Builds one branch per distinct key, numbered in sorted key order when sort is true and
        /// in order of first appearance otherwise. key and data are parallel lists and must have
        /// the same count.
        /// </summary>
        public static DataTree<Object> SortKey(List<string> key, List<object> data, bool sort)
        {
            // Union with itself keeps each distinct string once, in order of first appearance.
            var Uname = key.Union(key).ToList();
            if (sort) Uname.Sort();
            DataTree<Object> myTree = new DataTree<Object>();


            // For keys ["b","a","b"], Uname sorts to ["a","b"], so branch {0} gets data[1] and
            // branch {1} gets data[0] and data[2]. All keys are scanned once for each distinct
            // value.
            for (int i = 0; i < Uname.Count; i++)
            {
                for (int j = 0; j < key.Count; j++)
                    if (key[j] == Uname[i])
                        myTree.AddRange(new List<object> { data[j] }, new GH_Path(i));

            }

            return myTree;

        }




        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.Explode_Object;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("D02351FA-7AE5-4A1C-B028-E5EB6BE69EBC"); }
        }



    }
}
