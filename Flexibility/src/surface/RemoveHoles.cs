/*
 * Removes inner loops (holes) from a brep, either all of them or only those picked by index, and
 * also outputs the curves of every inner loop. The static idx helper scans the loop list for inner
 * loops and returns their 3D curves, handing the matching 2D curves out through its out parameter.
 * When indices are given, SolveInstance repeats the same scan to map hole numbers to loop
 * component indices.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Geometry.Collections;

namespace Flexibility.surface
{

    
    public class RemoveHoles : GH_Component
    {
        public RemoveHoles() : base("Remove Holes", "RemoveHoles",
              @"Flexibility" + "\n" + "\u000C " + "RemoveHoles in  Brep",
            "Flexibility", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Brep", GH_ParamAccess.item);
            pManager.AddIntegerParameter("indices", "ixs", "indices if  null! All Holes Removed", GH_ParamAccess.list);
            pManager[1].Optional = true;

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Brep", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curve2d", "2d", "Curve2d", GH_ParamAccess.list);

        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep brep = new Brep();
            List<int> ints = new List<int>();

            da.GetData(0, ref brep);

            // GetDataList returns false when the optional indices input has no data, which selects
            // the remove-all branch below.
            bool hasIndices = da.GetDataList(1, ints);

            List<Curve> crvList = new List<Curve>();


            // Output 1 receives the 3D inner-loop curves that idx returns, in loop order, before
            // either removal branch runs.
            da.SetDataList(1, idx(brep, out crvList));

            if (hasIndices)
            {

                BrepLoopList loops = brep.Loops;

                List<int> indexBrepTypeHoles = new List<int>();

                // Builds a map from hole number to loop index. For example, with loops [outer,
                // inner, inner] it holds [1, 2], so hole 1 means loop 2.
                for (var i = 0; i < loops.Count; i++)
                {
                    if (loops[i].LoopType == BrepLoopType.Inner)
                        indexBrepTypeHoles.Add(i);
                }
                List<ComponentIndex> indexBrepTypeHoles_Holes = new List<ComponentIndex>();

                foreach (var hole in ints)
                {
                    // Hole numbers at or beyond the number of inner loops are skipped without any
                    // message.
                    if (hole < indexBrepTypeHoles.Count)
                        indexBrepTypeHoles_Holes.Add(((GeometryBase)loops[indexBrepTypeHoles[hole]]).ComponentIndex());
                }
                var brep1 = ((Brep)brep.RemoveHoles(indexBrepTypeHoles_Holes, DocumentTolerance()));
                da.SetData(0, brep1);
            }

            else
            {
                // Without indices every hole is removed within the document tolerance.
                da.SetData(0, brep.RemoveHoles(Grasshopper.Kernel.GH_Component.DocumentTolerance()));
            }
        }


        /// <summary>
        /// Returns 3D curves and fills cd with 2D curves, both ordered by hole number as
        /// SolveInstance uses it.
        /// </summary>
        static public List<Curve> idx(Brep brep,out List<Curve> cd)
        {
            BrepLoopList loops = brep.Loops;
            List<int> indexBrepTypeHoles = new List<int>();
            for (int i = 0; i < loops.Count; i++)
            {
                if (loops[i].LoopType == BrepLoopType.Inner)
                {
                    indexBrepTypeHoles.Add(i);
                }
            }
            List<ComponentIndex> indexBrepTypeHoles_Holes = new List<ComponentIndex>();
            List<Curve> crvList = new List<Curve>();
            List<Curve> crvList2 = new List<Curve>();
            for (int i = 0; i < indexBrepTypeHoles.Count; i++)
            {
                crvList.Add(loops[indexBrepTypeHoles[i]].To3dCurve());
                crvList2.Add(loops[indexBrepTypeHoles[i]].To2dCurve());
            }
            cd = crvList2;
            return crvList;
        }


        protected override System.Drawing.Bitmap Icon => Properties.Resources.RemoveHoles;
        public override GH_Exposure Exposure => GH_Exposure.senary;

        public override Guid ComponentGuid
        { get { return new Guid("{88A85AD3-385A-4887-9C39-063530980ECF}"); } }
    }
}
