/*
 * Grasshopper component that connects two meshes, or one mesh to itself, with lofted SubD bridges
 * and outputs the joined SubD or a mesh from its control net. In face mode, each pair of chosen
 * faces becomes two closed boundary polylines. Their seams are aligned by bridg.seams or the
 * shared seam routine, they are lofted by bridg.SubDloft, and the source faces are removed from
 * copies of the meshes. In edge mode, chosen naked-edge segments are lofted instead and the whole
 * meshes are kept. Bridges are then joined into the base SubDs one at a time, and per-bridge
 * option lists are read by position with their last item reused for later bridges.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using Microsoft.Win32;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.NodeInCode;
using Rhino.Runtime;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.GUI;
using GH_IO;
using GH_IO.Serialization;
using Grasshopper.GUI.Canvas;

namespace Flexibility.Subd
{
    public class SubD_mesh_Bridge : GH_Component
    {
        #region Menu Options
        /// <summary>
        /// Menu-only option, not a wired input; it is saved with the document and, when true, makes
        /// both modes run the shared seam routine before lofting.
        /// </summary>
        private bool _adjustSeamS = true;
        #endregion
        public SubD_mesh_Bridge()
           : base("SubDMeshBridge", "SubDBridge",
               "Flexibility\n\f SubD or (mesh)Bridge",
               "Flexibility",
               "Subd")
        {

        }

        #region Properties
        /// <summary>
        /// The setter refreshes Message, so both toggling and loading from file update the canvas
        /// label.
        /// </summary>
        public bool AdjustSeamS { get => _adjustSeamS; set { _adjustSeamS = value; UpdateMessage(); } }
        #endregion
        #region Message Display Method
        private void UpdateMessage()
        {
            string messageText = "";
            messageText += "\n\fAdjustSeamS: " + (AdjustSeamS ? "Yes" : "No");
            this.Message = messageText;
        }
        #endregion
        #region IO
        /// <summary>
        /// Uses the same key as Write, and goes through the property so the label is refreshed as
        /// well.
        /// </summary>
        public override bool Read(GH_IReader reader)
        {
            AdjustSeamS = reader.GetBoolean("AdjustSeamS");
            return base.Read(reader);
        }

        public override bool Write(GH_IWriter writer)
        {
            writer.SetBoolean("AdjustSeamS", AdjustSeamS);
            return base.Write(writer);
        }
        #endregion
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);

            // Separator
            GH_DocumentObject.Menu_AppendSeparator(menu);

            // AdjustSeam
            ToolStripMenuItem AdjustSeamSItem = new ToolStripMenuItem("AdjustSeamS", null, (sender, e) =>
            {
                // Flips the option and forces a recompute so the output reflects the new seam mode
                // at once.
                AdjustSeamS = !AdjustSeamS;
                ExpireSolution(recompute: true);
            })
            { Checked = AdjustSeamS, BackColor = AdjustSeamS ? Color.LightGreen : Color.MediumVioletRed };
            // Hover turns the item orange; on leaving, the colour is re-read from the current
            // state: green when on, violet-red when off.
            AdjustSeamSItem.MouseEnter += (sender, e) => AdjustSeamSItem.BackColor = Color.Orange;
            AdjustSeamSItem.MouseLeave += (sender, e) => AdjustSeamSItem.BackColor = AdjustSeamS ? Color.LightGreen : Color.MediumVioletRed;
            menu.Items.Add(AdjustSeamSItem);

        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {

            pManager.AddMeshParameter("subdA", "S-A", "subdA Or Mesh", GH_ParamAccess.item);
            pManager.AddMeshParameter("subdB", "S-B", "subdB Or Mesh", GH_ParamAccess.item);
            // In face mode these are mesh face indices; in edge mode they index the flattened list
            // of naked-edge segments built in SolveInstance, not mesh edge indices.
            pManager.AddIntegerParameter("IndicesA", "Indx-A", "IndicesA(list of index Faces to Bridge it in SubDA)", GH_ParamAccess.list, new List<int> { 2, 8 });
            pManager.AddIntegerParameter("IndicesB", "Indx-B", "IndicesB(list of index Faces to Bridge it in SubDB)", GH_ParamAccess.list, new List<int> { 2, 6 });
            // Besides setting each bridge's seam position, the first value also decides, when
            // AdjustSeamS is on, whether the extra bridg.seams pass runs, since 0 skips it.
            pManager.AddNumberParameter("Param", "Par", "0=<Parameter<=1 TO Balance seam for per bridge(list)", GH_ParamAccess.list, new List<double> { 0 });
            pManager[4].Optional = true;
            pManager.AddBooleanParameter("flip?", "flip", "flip?(list)Parameteron bridge ", GH_ParamAccess.list, new List<bool> { false });
            pManager.AddBooleanParameter("CreasesBr?", "CrsBr", "CreasesBridge?(list)", GH_ParamAccess.list, new List<bool> { false });
            pManager.AddBooleanParameter("Creasesj?", "CrsJ", "Creasesjoin Bridges and base Subd?(list)", GH_ParamAccess.list, new List<bool> { false });
            pManager.AddIntegerParameter("Divisions", "Div", "Divisions(list of number Of Divisions faces( Bridges) )", GH_ParamAccess.list, new List<int> { 1 });
            // Any value other than 1 gives SubD output; values outside 0..1 only raise a warning.
            pManager.AddIntegerParameter("SubdOrMesh?", " Mesh?", "Subd Or Mesh Output? #SubD=0 /#Mesh=1", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Face?Edge", "Face?", "BridgeFace or Edge?\r if true Bridge Faces\r else Bridge Edge", GH_ParamAccess.item, true);

           ( (Param_Integer)pManager[9]).AddNamedValue("#SubD Output",0);
            ((Param_Integer)pManager[9]).AddNamedValue(" #Mesh Output", 1);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Holds either every joined SubD piece or a single mesh made from the first piece.
            pManager.AddGeometryParameter("Subd(mesh)", "S", "subdA Or Mesh", GH_ParamAccess.list);


        }
        /// <summary>
        /// Reads inputs, fills defaults, builds one loft per index pair, builds the base SubD or
        /// SubDs, and then joins the bridges into them in order.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Mesh subdA = new Mesh();
            Mesh subdB = new Mesh();
            List<int> indexFacesA = new List<int>();
            List<int> indexFacesB = new List<int>();
            List<double> Parameter = new List<double>();
            List<bool> flip = new List<bool>();
            List<bool> creases = new List<bool>();
            List<int> division = new List<int>();
            List<bool> creasej = new List<bool>();
            int subdOrMesh = 1;
            bool Face = true;
            Message = "Rhiht Click to Component To Select adjustSeamS";
            da.GetData(0, ref subdA);
            da.GetData(1, ref subdB);
            da.GetDataList(2, indexFacesA);
            da.GetDataList(3, indexFacesB);
            bool isComputer = da.GetDataList(4, Parameter);
            da.GetDataList(5, flip);
            da.GetDataList(6, creases);
            da.GetDataList(7, creasej);
            da.GetDataList(8, division);
            da.GetData(9, ref subdOrMesh);
            da.GetData(10, ref Face);
            var adjustSeamS = AdjustSeamS;
            Message = $"bridge 2 Subd(SubD Output)\n Bridge Faces\n\f" + "Right-click → Select 'Adjust Seam S'";
            if (subdOrMesh == 1)
                Message = $"bridge 2 Subd(Mesh Output)\n Bridge Faces " + "\n\fRight-click → Select 'Adjust Seam S'";
            if (subdOrMesh > 1 || subdOrMesh < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"#SubD=0 /#Mesh=1");
            }
            // Empty lists fall back to defaults so the clamped lookups below always have an item
            // to read.
            if (division.Count == 0) division = new List<int> { 1 };
            if (Parameter.Count == 0) Parameter = new List<double> { 0.55 };
            if (indexFacesA.Count == 0) indexFacesA = new List<int> { 2 };
            if (indexFacesB.Count == 0) indexFacesB = new List<int> { 2 };
            // Stays this initial one-element array if no bridge gets joined.
            var subd = new Rhino.Geometry.SubD[1];
            if (subdA != null && subdB != null)
            {
                List<int> indexr = new List<int>();
                List<int> indexd = new List<int>();
                // A union with itself drops repeated indices while keeping first-seen order, e.g.
                // {2,8,2} becomes {2,8}.
                if (indexFacesA.Count != 0) indexr = indexFacesA.Union(indexFacesA).ToList();
                if (indexFacesB.Count != 0) indexd = indexFacesB.Union(indexFacesB).ToList();
                List<SubD> Blist = new List<SubD>();
                List<SubD> SubDlist = new List<SubD>();
                int par = 0;
                int d = 0;
                List<Curve> crvss = new List<Curve>();
                // Pairs are formed by position; extra indices in the longer list are ignored.
                if (Face == true)//face
                { for (int i = 0; i < indexr.Count; i++)
                    {
                        List<Curve> crv = new List<Curve>();
                        if (i < indexd.Count)
                        {
                            // The face's topological vertices are taken in order; appending the
                            // first one closes the loop, so a quad gives a closed polyline of 5
                            // points.
                            var topIndicesA = subdA.DuplicateMesh().Faces.GetTopologicalVertices(indexr[i]);
                            var topA = topIndicesA.ToList();
                            topA.Add(topA[0]);
                            var topIndicesB = subdB.DuplicateMesh().Faces.GetTopologicalVertices(indexd[i]);
                            var topB = topIndicesB.ToList();
                            topB.Add(topB[0]);
                            List<Point3d> aa = new List<Point3d>();
                            List<Point3d> bb = new List<Point3d>();

                            foreach (var j in topA) aa.Add(subdA.TopologyVertices[j]);
                            foreach (var j in topB) bb.Add(subdB.TopologyVertices[j]);

                            var polyline1 = new Polyline(aa);
                            var polyline2 = new Polyline(bb);
                            crv.Add(polyline1.ToNurbsCurve()); crv.Add(polyline2.ToNurbsCurve());


                            // Clamp to the last item: with Parameter {0.2, 0.7}, bridge 0 uses 0.2
                            // and every later bridge uses 0.7.
                            var parro = Math.Min(i, Parameter.Count - 1);
                            var divro = Math.Min(i, division.Count - 1);
                            var flipi = Math.Min(i, flip.Count - 1);
                            var creasr = Math.Min(i, creases.Count - 1);


                            var newc = new List<Curve>();
                            if (!adjustSeamS)
                            {
                                newc = bridg.seams(crv, Parameter[parro], flip[flipi]);
                            }
                            else
                            {
                                // The shared routine aligns the seams first; the second pass with
                                // this bridge's own parameter runs only when the first Parameter
                                // value is nonzero.
                                crvss = Flexibility.surface.seam.seams(crv, 0);
                                if (!(Parameter[0] == 0)) newc = bridg.seams(crvss, Parameter[parro], flip[flipi]);
                                else newc = crvss;
                            }
                            // With u=2, SubDloft only converts the curves without rebuilding them;
                            // corner is always on, and division becomes the loft's divisions
                            // count.
                            SubDlist.Add(bridg.SubDloft(newc, true, creases[creasr], 2, division[divro]));
                        }


                    }
                    // Works on a copy, so removing faces leaves the input mesh untouched.
                    Mesh adj = subdA.DuplicateMesh();
                    // Breps are built only to test whether A and B are the same geometry within
                    // 0.01.
                    var adnd = Brep.CreateFromMesh(subdA, false);
                    var alld = Brep.CreateFromMesh(subdB, false);
                    // B's indices are cut to A's length, so only faces that got a bridge are
                    // removed from B.
                    var newindexd = new List<int>();
                    for (int i = 0; i < indexd.Count; i++)
                    {
                        if (i < indexr.Count)
                            newindexd.Add(indexd[i]);
                    }
                    // When the same mesh is on both inputs, both face sets are removed from one
                    // copy, giving a single base SubD to join the bridges into.
                    if (adnd.IsDuplicate(alld, 0.01) || alld.IsDuplicate(adnd, 0.01))
                    {
                        if (subdOrMesh == 1)
                            Message = $"bridge 1 Subd(Mesh Output)\n Bridge Faces\n\f" + "Right-click → Select 'Adjust Seam S'";
                        else Message = $"bridge 1 Subd(SubD Output)\n Bridge Faces\n\f" + "Right-click → Select 'Adjust Seam S'";
                        indexr.AddRange(indexd);
                        // ExtractFaces removes the listed faces from adj, leaving the openings
                        // where the bridges attach.
                        adj.Faces.ExtractFaces(indexr);
                        Blist.Add(SubD.CreateFromMesh(adj));
                    }
                    else
                    { 
                        adj.Faces.ExtractFaces(indexr);
                        Mesh xx = subdB.DuplicateMesh(); 
                        xx.Faces.ExtractFaces(newindexd );
                        Blist.Add(SubD.CreateFromMesh(adj));
                        Blist.Add(SubD.CreateFromMesh(xx));
                    }

                    // Each bridge is joined into everything joined so far, using its own crease
                    // flag from creasej; JoinSubDs can return several pieces, and all of them are
                    // carried into the next join.
                    var comp = 0; var itr = 0;
                    foreach (var i in SubDlist)
                    {
                        Blist.Add(i);
                        comp = Math.Min(itr, creasej.Count - 1);
                        subd = SubD.JoinSubDs(Blist, GH_Component.DocumentTolerance(), creasej[comp]);

                        Blist = new List<SubD>(subd); itr++;
                    }
                }
                else//EDGE

                {
                    // The inputs are used without copying because only their naked edges are read
                    // here.
                    Mesh adj = subdA;
                    Mesh all = subdB;
                    List<Curve> polyA = new List<Curve>();
                    List<Curve> polyB = new List<Curve>();

                    // Each naked-edge polyline is split into segments; IndicesA and IndicesB index
                    // this flat list, ordered by polyline and then by segment.
                    Polyline[] NVA = adj.GetNakedEdges();

                    foreach (var i in NVA)
                    {
                        polyA.AddRange(i.GetSegments().ToList().ConvertAll(z => z.ToNurbsCurve()));
                    }
                    Polyline[] NVd = all.GetNakedEdges();
                    foreach (var i in NVd)
                    {
                        polyB.AddRange(i.GetSegments().ToList().ConvertAll(z => z.ToNurbsCurve()));
                    }
                    int add = 0;
                    for (int i = 0; i < indexr.Count; i++)
                    {
                        if (i < indexd.Count)
                        {
                            // Same clamp-to-last lookup as in face mode, written as a conditional.
                            d = (i >= creases.Count) ? creases.Count - 1 : i;
                            par = (i >= division.Count) ? division.Count - 1 : i;
                            add = Math.Min(i, flip.Count - 1);
                            var curA = polyA[indexr[i]];
                            var curB = polyB[indexd[i]];
                            var loft = new List<Curve>();
                            loft.Add(curA);
                            loft.Add(curB);
                            // Reversing curA makes both segments run the same way so the loft does
                            // not twist; flip reverses curA again after the seam step.
                            if (!(Curve.DoDirectionsMatch(loft[0], loft[1])))
                            {
                                loft[0].Reverse();
                            }
                            if (adjustSeamS) loft = Flexibility.surface.seam.seams(loft, 0);
                            if (flip[add])
                            {
                                loft[0].Reverse();
                            }
                            SubD s = bridg.SubDloft(loft, true, creases[d], 2, division[par]);
                            SubDlist.Add(s);
                        }
                    }
                    // Same same-geometry test as in face mode, deciding between one and two base
                    // SubDs.
                    var adnd = Brep.CreateFromMesh(subdA, false);
                    var alld = Brep.CreateFromMesh(subdB, false);
                    if (adnd.IsDuplicate(alld, 0.01) || alld.IsDuplicate(adnd, 0.01))
                    {
                        
                        if (subdOrMesh == 1)
                            Message = $"bridge 1 Subd(Mesh Output)\n Bridge Edges\n\f" + "Right-click → Select 'Adjust Seam S'";
                        else Message = $"bridge 1 Subd(SubD Output)\n Bridge Edges\n\f" + "Right-click → Select 'Adjust Seam S'";
                        // Edge mode keeps the whole meshes and converts them with smooth creation
                        // options; the bridges meet them along their open boundaries.
                        Blist.Add(SubD.CreateFromMesh(subdA, SubDCreationOptions.Smooth));
                    }
                    else
                    {
                        if (subdOrMesh == 1)
                            Message = $"bridge 2 Subd(Mesh Output)\n Bridge Edges\n\f" + "Right-click → Select 'Adjust Seam S'";
                        else Message = $"bridge 2 Subd(SubD Output)\n Bridge Edges\n\f" + "Right-click → Select 'Adjust Seam S'";
                        Blist.Add(SubD.CreateFromMesh(subdA, SubDCreationOptions.Smooth));
                        Blist.Add(SubD.CreateFromMesh(subdB, SubDCreationOptions.Smooth));
                    }

                    var comp = 0; var itr = 0;
                    foreach (var i in SubDlist)
                    {
                        Blist.Add(i);
                        comp = Math.Min(itr, creasej.Count - 1);
                        subd = SubD.JoinSubDs(Blist, GH_Component.DocumentTolerance(), creasej[comp]);

                        Blist = new List<SubD>(subd); itr++;
                    }

                }
                // Mesh output converts only subd[0], so any other joined pieces are not output in
                // that mode.
                var su = subd;
                if (subdOrMesh != 1)
                    da.SetDataList(0, su);
                else da.SetData(0, Rhino.Geometry.Mesh.CreateFromSubDControlNet(subd[0]));
            }
        }

        protected override System.Drawing.Bitmap Icon => Flexibility.Properties.Resources.BridgeSubDddddd;

        public override GH_Exposure Exposure => GH_Exposure.octonary;

        public override Guid ComponentGuid
        {
            get { return new Guid("6B453538-D5BC-4CF7-8622-FB91CAD63FB7"); }
        }

        /// <summary>
        /// Helpers used by SolveInstance to align loop seams and to loft curves into a SubD.
        /// </summary>
        public static class bridg
        {
            /// <summary>
            /// Reparameterizes the curve to [0,1] so seam parameters act as fractions of its
            /// domain.
            /// </summary>
            public static void rep(ref Curve a)
            { Interval the = new Interval(0, 1); a.Domain = the; }
            /// <summary>
            /// Works on copies of the first two curves: the second is matched to the first's
            /// direction and then reversed if flip is set. The first curve's seam moves to pa, and
            /// the second's seam moves to its closest point to the first curve at pa, so both loops
            /// start near each other.
            /// </summary>
            public static List<Curve> seams(List<Curve> crv, double Parameter, bool flip)
            {
                List<Curve> @in = crv; double pa = Parameter; List<Curve> out1 = new List<Curve>();
                Curve tr1 = @in[0].DuplicateCurve(); Curve tr2 = @in[1].DuplicateCurve();
                if (!(Curve.DoDirectionsMatch(tr2, tr1))) tr2.Reverse();
                if (flip == true) tr2.Reverse();
                rep(ref tr1); double close = 0; tr1.ChangeClosedCurveSeam(pa); out1.Add(tr1);
                rep(ref tr2); tr2.ClosestPoint(tr1.PointAt(pa), out close); tr2.ChangeClosedCurveSeam(close); out1.Add(tr2);
                return out1;
            }
            /// <summary>
            /// u is a control-point count: at 6 or more, each curve is rebuilt SubD-friendly with u
            /// points and keeps its closedness; below 6 the curves are only converted. The loft is
            /// open, corner and crease are passed as the add-corners and add-creases flags, and v
            /// is passed as the divisions count.
            /// </summary>
            public static SubD SubDloft(List<Curve> curve, bool corner, bool crease, int u, int v)
            {
                List<NurbsCurve> newcrv = new List<NurbsCurve>();
                foreach (var i in curve)
                { if (u >= 6) newcrv.Add(NurbsCurve.CreateSubDFriendly(i, u, i.IsClosed)); else newcrv.Add(i.ToNurbsCurve()); }
                SubD subdCrvs = SubD.CreateFromLoft(newcrv, false, corner, crease, v);
                return subdCrvs;
            }
            /// <summary>
            /// Runs Grasshopper's Explode component through NodeInCode on the curve, with res as
            /// its second input, and returns the evaluated output, or null when the component is
            /// not found.
            /// </summary>
            public static object Explode(Curve crv, bool res)
            {
                var comp = Components.FindComponent("Explode");
                var cc = new object[] { crv, res };
                if (comp != null)
                {
                    var aa = comp.Evaluate(cc, true, out var messages);
                    var outs = aa;
                    return outs;
                }
                else return null;
            }


        }
    }
}
