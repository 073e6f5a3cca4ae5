/*
 * Builds interpolated curves through a tree of points along four neighbour directions.
 * SolveInstance copies the input into a DataTree and runs Grasshopper's Relative Item component in
 * code four times, each with a different offset. Each run pairs every point with a neighbour in
 * the same branch or the next one, and convert.conver turns each result pair into point trees.
 * convert.PolyToInterpolate links each point to its partner with a two-point polyline, joins those
 * lines, reads the joined vertices back through explode and fits a curve through them with intcrv.
 * The four resulting curve lists go to outputs A to D.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using Grasshopper;
using Rhino.NodeInCode;

namespace Flexibility.Panel
{
    /// <summary>
    /// Grasshopper component whose four outputs hold curves for four neighbour directions in the
    /// point tree.
    /// </summary>
    public class Triangle_Curve : GH_Component
    {
        public Triangle_Curve()
          : base("Triangle ACurve", "Triangle ACurve", "Flexibility\n\f Triangle ACurve", "Flexibility", "Panel")
        {
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("points", "Points", "points", GH_ParamAccess.tree);
            pManager.AddBooleanParameter("Wrappaths", "Wrappaths", "Wrappaths", GH_ParamAccess.item,false);
            pManager.AddBooleanParameter("Wrapitems", "Wrapitems", "Wrapitems", GH_ParamAccess.item, false);
            // Passed unchanged to Curve.CreateInterpolatedCurve for every output curve.
            pManager.AddIntegerParameter("degree", "degree", "degree", GH_ParamAccess.item, 3);
            pManager.AddBooleanParameter("close", "close", "close", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("A", "A", "A", GH_ParamAccess.list);
            pManager.AddCurveParameter("B", "B", "B", GH_ParamAccess.list);
            pManager.AddCurveParameter("C", "C", "C", GH_ParamAccess.list);
            pManager.AddCurveParameter("D", "D", "D", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {

            DataTree<object> PTree = new DataTree<object>();
            bool Wrappaths = false;
            bool Wrapitems = false;
            int degree = 5;
            // These initial values only survive if GetData finds no value; the registered input
            // defaults normally replace them.
            bool close = false;

            Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.IGH_Goo> PTreeA;
            da.GetDataTree(0, out PTreeA);
            da.GetData(1, ref Wrappaths);
            da.GetData(2, ref Wrapitems);
            da.GetData(3, ref degree);
            da.GetData(4, ref close);


            // Copies every branch under its own path, because RelativeItem expects a
            // DataTree<object> rather than a GH_Structure.
            for (int i = 0; i < (PTreeA).PathCount; i++) PTree.AddRange(PTreeA.Branches[i], new Grasshopper.Kernel.Data.GH_Path(PTreeA.Paths[i]));
            PTree.SimplifyPaths();

            // Offsets use Relative Item syntax, branch offset in braces and item offset in
            // parentheses, so "{0}(1)" pairs each item with the next item in the same branch.
            dynamic HPTree1_0 = RelativeItem(PTree, "{0}(1)", Wrappaths, Wrapitems);

            dynamic HPTree2 = RelativeItem(PTree, "{1}(0)", Wrappaths, Wrapitems);
            dynamic HPTree2_0 = RelativeItem(PTree, "{1}(1)", Wrappaths, Wrapitems);
            // "{1}(-1)" pairs each item with the item one index lower in the next branch; "{1}(1)"
            // on the line above uses one index higher.
            dynamic HPTree2_1 = RelativeItem(PTree, "{1}(-1)", Wrappaths, Wrapitems);

            // Index 0 is the Relative Item output holding the original items and index 1 the
            // output holding their offset partners.
            var HPTreeA0 = convert.conver(HPTree1_0[0]);
            var HPTreeA1 = convert.conver(HPTree1_0[1]);
            var HPTreeB0 = convert.conver(HPTree2[0]);
            var HPTreeB1 = convert.conver(HPTree2[1]);
            var HPTreeC0 = convert.conver(HPTree2_0[0]);
            var HPTreeC1 = convert.conver(HPTree2_0[1]);
            var HPTreeD0 = convert.conver(HPTree2_1[0]);
            var HPTreeD1 = convert.conver(HPTree2_1[1]);

            var A = convert.PolyToInterpolate(HPTreeA0, HPTreeA1, degree, close);
            var B = convert.PolyToInterpolate(HPTreeB0, HPTreeB1, degree, close);
            var C = convert.PolyToInterpolate(HPTreeC0, HPTreeC1, degree, close);
            var D = convert.PolyToInterpolate(HPTreeD0, HPTreeD1, degree, close);




            da.SetDataList(0, A);
            da.SetDataList(1, B);
            da.SetDataList(2, C);
            da.SetDataList(3, D);


        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PANEL_TriC;
            }
        }

        /// <summary>
        /// Runs the installed Relative Item component through Rhino.NodeInCode and returns its
        /// output array, or null when no component named "RelativeItem" is found.
        /// </summary>
        private object RelativeItem(DataTree<object> Tree, string Offset, bool Wrappaths, bool Wrapitems)
        {
            var gh = Components.FindComponent("RelativeItem");
            var values = new object[] { Tree, Offset, Wrappaths, Wrapitems };
            string[] errors;

            if (gh != null)
            {
                var results = gh.Evaluate(values, true, out errors);
                return results;
            }
            else
                return null;
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("8144F54E-AAB7-4B09-B051-924CA8F95205"); }
        }

        public static class convert
        {
            /// <summary>
            /// Branches are renumbered {0}, {1}, ... by position, so original paths are lost; each
            /// item must be a boxed Point3d or the cast throws.
            /// </summary>
            public static DataTree<Point3d> conver(DataTree<object> Tree)
            {

                var TreePt = new DataTree<Point3d>();
                for (var i = 0; i < Tree.BranchCount; i++)
                {
                    TreePt.AddRange(Tree.Branch(i).ConvertAll(j => (Point3d)j), new Grasshopper.Kernel.Data.GH_Path(i));
                }
                return TreePt;
            }

            //对列表进行排序
            public static List<object> sortList(List<object> list, List<double> key)
            {
                // Sorts a copy of the keys and picks items by the first index of each key, so list
                // [a,b,c] with keys [3,1,2] gives [b,c,a], while duplicate keys repeat the first
                // matching item.
                var sortor = key.ToList();
                sortor.Sort();

                List<object> newList = new List<object>();
                foreach (var de in sortor)
                    newList.Add(list[key.IndexOf(de)]);
                return newList;
            }

            /// <summary>
            /// Returns the curve's segments and, through Vertex, each segment's start point plus
            /// the last segment's end point, giving one more point than there are segments.
            /// </summary>
            public static object explode(Curve Curve, out List<Point3d> Vertex)
            {
                var A = Curve;
                var IB = new Interval(0, 1);

                var ABT = Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
                var ABT2 = Rhino.RhinoDoc.ActiveDoc.ModelAngleToleranceRadians;
                var PXJ = new List<Point3d>();

                dynamic outobject = null;

                // Uses the active document's tolerances, so an open Rhino document is needed; when
                // Simplify returns null the original curve is kept.
                Curve DT = A.Simplify(CurveSimplifyOptions.All, ABT, ABT2);

                if (DT != null) { A = DT; } else { A = Curve; }

                outobject = A.DuplicateSegments();

                for (var i = 0; i < outobject.Length; i++)
                {
                    // Reparameterising each segment to 0..1 makes PointAt(0) and PointAt(1) its
                    // start and end.
                    outobject[i].Domain = IB;
                    PXJ.Add(outobject[i].PointAt(0));
                }

                Curve lastSegment = outobject[outobject.Length - 1];
                lastSegment.Domain = IB;
                PXJ.Add(lastSegment.PointAt(1));

                Vertex = PXJ;

                return (outobject);
            }


            // knotstyle 0 uniform 1 chord 2 sqrt, periodic only when close is set
            public static Curve intcrv(List<Point3d> pt, int KnotStyle, int Degree, bool close)
            {
                // Adds to the caller's list, so a list passed with close set gains a repeat of its
                // first point.
                if (close) pt.Add(pt[0]);
                CurveKnotStyle Knot = CurveKnotStyle.Uniform;
                // KnotStyle 0 maps to uniform knots, 1 to chord-length and anything else to
                // square-root chord; close selects the periodic variant.
                if (KnotStyle == 0) { Knot = close ? CurveKnotStyle.UniformPeriodic : CurveKnotStyle.Uniform; }
                else if (KnotStyle == 1) { Knot = close ? CurveKnotStyle.ChordPeriodic : CurveKnotStyle.Chord; }
                else { Knot = close ? CurveKnotStyle.ChordSquareRootPeriodic : CurveKnotStyle.ChordSquareRoot; }
                var C = Curve.CreateInterpolatedCurve(pt, Degree, Knot);
                return C;
                

            }

            /// <summary>
            /// Works in place on both trees: listA is flattened and grafted, and listB also
            /// receives listA's points.
            /// </summary>
            public static List<Curve> PolyToInterpolate(DataTree<Point3d> listA, DataTree<Point3d> listB, int degree, bool close)
            {
                // 将树A扁平化（扁平化，意即将树结构数据上下合并为一条支路），一般还是数据从左到右合并，应该是树上下合并为一条支路（只有一层）
                listA.Flatten(new Grasshopper.Kernel.Data.GH_Path(0));
                // 采用嫁接，将树分支合并为单独一个分支
                listA.Graft(true);
                // 简化，树分支中同一数值即被简化
                listA.SimplifyPaths();

                // 同样将树B合并为单独一个支路，并简化。
                listB.Flatten(new Grasshopper.Kernel.Data.GH_Path(0));
                listB.Graft(true);
                // After flatten, graft and simplify, branch {i} of each tree holds only item i.
                listB.SimplifyPaths();

                // 所有多义线， 点， 曲线所组成列表
                List<Polyline> PXL = new List<Polyline>();
                List<Point3d> PTCGD = new List<Point3d>();
                List<Curve> CurvesToIntercrv = new List<Curve>();

                // 把点树EC的所有元素以原有串联方式一一添加到ET树，相当于复制了原有结构。
                for (int i = 0; i < listA.BranchCount; i++) listB.AddRange(listA.EnsurePath(new Grasshopper.Kernel.Data.GH_Path(i)), new Grasshopper.Kernel.Data.GH_Path(i));

                // 将ET树的每一个元素转化为多义线，结果为列表
                for (int i = 0; i < listB.BranchCount; i++) PXL.Add(new Polyline(listB.EnsurePath(new Grasshopper.Kernel.Data.GH_Path(i))));

                
                // Each listB branch {i} now holds B item i followed by A item i, so every polyline
                // is a single segment from a partner point to its original point.
                var nurbcs = PXL.ConvertAll(w => w.ToNurbsCurve());

                // Segments that share end points join into longer polylines, so consecutive pairs
                // p0-p1 and p1-p2 become one polyline through p0, p1 and p2.
                var XCCX = Curve.JoinCurves(nurbcs);

                foreach (var curve in XCCX)
                {
                    // Only the vertex list is used; PTCGD is replaced on each pass and the
                    // returned segments are discarded.
                    convert.explode(curve, out PTCGD);

                    // Knot style 0 means uniform knots, periodic when close is set.
                    CurvesToIntercrv.Add(convert.intcrv(PTCGD, 0, degree, close));
                }

                return CurvesToIntercrv;
            }
        }
    }
}
