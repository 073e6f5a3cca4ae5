/*
 * Builds SubD bridges between two meshes and joins them with the meshes into SubD output. For each
 * paired index, face mode turns one face of each mesh into a closed polyline, and edge mode takes
 * one naked-edge segment of each mesh. The pair is lofted into a SubD, which the nested bridg
 * helpers do by aligning seams and making the curves SubD-friendly. Face mode removes the bridged
 * faces from copies of the inputs, and edge mode converts the whole inputs. The base SubDs and
 * each loft are joined one loft at a time, and the result is returned as SubDs or as a mesh from
 * the first result's control net.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using Grasshopper.Kernel.Parameters;
using Rhino.NodeInCode;
namespace Flexibility.Gh.Subd
{

    /// <summary>
    /// The nested bridg class holds the helpers. rep sets a curve domain to 0..1, and seams copies
    /// two closed curves, matches their direction and moves both seams to corresponding points.
    /// SubDloft lofts the curves into a SubD, using CreateSubDFriendly only when u is 6 or more.
    /// </summary>
    public class SubD_mesh_Bridge : GH_Component
    {
        /// B Each implementation of GH_Component must provide a public
        /// constructor wit out any arguments.
        /// Category represents the Tab in which the component will appear,
        /// Subcategory the panel.No need to override subcat unless you need it.No need to name the component
        public static class bridg { public static void rep(ref Curve a) { Interval cc = new Interval(0, 1); a.Domain = cc; }  public static List<Curve> seams(List<Curve> crv, double Parameter, bool flip) { var a = crv; var b = Parameter; var c = new List<Curve>(); var TSeam = a[0].DuplicateCurve(); var BSeam = a[1].DuplicateCurve(); if (!Curve.DoDirectionsMatch(BSeam, TSeam)) BSeam.Reverse(); if (flip) BSeam.Reverse(); rep(ref TSeam); double close = 0; TSeam.ChangeClosedCurveSeam(b); c.Add(TSeam); rep(ref BSeam); BSeam.ClosestPoint(TSeam.PointAt(b), out close); BSeam.ChangeClosedCurveSeam(close); c.Add(BSeam); return c; }  public static SubD SubDloft(List<Curve> curve, bool corner, bool crease, int u, int v) { var FriendlyC = new List<NurbsCurve>(); foreach (var cc in curve) { if (u >= 6) FriendlyC.Add(NurbsCurve.CreateSubDFriendly(cc, u, cc.IsClosed)); else FriendlyC.Add(cc.ToNurbsCurve()); } var tt = SubD.CreateFromLoft(FriendlyC, false, corner, crease, v); return tt; }  public static object Explode(Curve crv, bool res) { var o = Rhino.NodeInCode.Components.FindComponent("Explode"); var i = new object[] { crv, res }; if (o != null) { object[] tt = o.Evaluate(i, true, out string[] vs); object[] ts = tt; return ts; }return null;} }
        /// <summary>
        /// The first two strings are the name and nickname, then the description, the tab and the
        /// panel.
        /// </summary>
        public SubD_mesh_Bridge() :
            base("SubDMeshBridge", "SubDBridge", "Flexibility.Gh\n\u000C SubD or (mesh)Bridge", "Flexibility.Gh", "Subd")
        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("subdA", "subdA", "subdA Or Mesh", GH_ParamAccess.item);
            pManager.AddMeshParameter("subdB", "subdB", "subdB Or Mesh", GH_ParamAccess.item);
            // A face index refers to mesh faces in face mode and to positions in the flattened
            // list of naked-edge segments in edge mode.
            pManager.AddIntegerParameter("IndicesA", "IndicesA","IndicesA(list of index Faces to Bridge it in SubDA)", GH_ParamAccess.list, new List<int>() { 2, 8 });
            pManager.AddIntegerParameter("IndicesB", "IndicesB", "IndicesB(list of index Faces to Bridge it in SubDB)", GH_ParamAccess.list, new List<int>() { 2, 6 });
            // Each value is a normalized parameter on the first curve of a face-mode bridge, after
            // its domain is set to 0..1.
            pManager.AddNumberParameter("Parameter", "Parameter", "0=<Parameter<=1 TO Balance seam for per bridge(list)", GH_ParamAccess.list, new List<double>() { 0.0, 0.88 });
            pManager.AddBooleanParameter("flip?", "flip", "flip?(list)Parameteron bridge ", GH_ParamAccess.list, new List<bool>() { false });
            pManager.AddBooleanParameter("CreasesBridge?", "CreasesBr", "CreasesBridge?(list)", GH_ParamAccess.list, new List<bool>() { false });
            pManager.AddBooleanParameter("Creasesjoin?", "CreasesJ", "Creasesjoin Bridges and base Subd?(list)", GH_ParamAccess.list, new List<bool>() { false });
            pManager.AddIntegerParameter("Divisions", "Div", "Divisions(list of number Of Divisions faces( Bridges) )", GH_ParamAccess.list, new List<int>() {1 });
            // Any value other than 1 produces SubD output, and values outside 0 and 1 also raise a
            // warning.
            pManager.AddIntegerParameter("SubdOrMesh?", " Or M?", "Subd Or Mesh Output? #SubD=0 /#Mesh=1", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("BridgeFace?Edge", "BridgeFace?Edge","BridgeFace or Edge?\n if true Bridge Faces\n else Bridge Edge", GH_ParamAccess.item,true);
            // Index 9 is the SubdOrMesh input registered above, so the cast to Param_Integer holds
            // only while the registration order stays the same.
            var output = (Param_Integer)pManager[9];
            output.AddNamedValue("#SubD Output", 0);
            output.AddNamedValue(" #Mesh Output", 1);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("subd(mesh)", "subd", "subdA Or Mesh",GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess da) {
            Mesh subdA = new Mesh(); Mesh subdB = new Mesh(); 
            List<int> IndiA = new List<int>(); List<int> IndiB = new List<int>(); 
            List<double> Para = new List<double>(); List<bool> Flip = new List<bool>(); 
            List<bool> CreasesJ = new List<bool>();
            List<int> div = new List<int>(); List<bool> boEd = new List<bool>();
            int SubdOrMesh = 1; bool BridgeFE = true;
            // The list from input 5 becomes boEd, which is passed to seams as its flip flag, and
            // the list from input 6 becomes Flip, which is passed to SubDloft as its crease flag.
            da.GetData(0, ref subdA); da.GetData(1, ref subdB); da.GetDataList(2, IndiA); da.GetDataList(3, IndiB); 
            da.GetDataList(4, Para); da.GetDataList(5, boEd); da.GetDataList(6, Flip);  da.GetDataList(7, CreasesJ);  da.GetDataList(8, div);
            da.GetData(9, ref SubdOrMesh); da.GetData(10, ref BridgeFE);

            Message = "bridge 2 Subd(SubD Output)\n Bridge Faces";
                if (SubdOrMesh == 1) Message = "bridge 2 Subd(Mesh Output)\n Bridge Faces";
                if(SubdOrMesh > 1 || SubdOrMesh<0) AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "#SubD=0 /#Mesh=1");
                // Empty lists are replaced with one-element defaults, because the per-bridge
                // lookups below index the last element of each list.
                if (div.Count == 0) div = new List<int>() { 1 };
                if (Para.Count == 0) Para = new List<double>() { .55 };
                if (IndiA.Count == 0) IndiA = new List<int>() { 2 };
                if (IndiB.Count == 0) IndiB = new List<int>() { 2 };
                // This stays a one-element array with no SubD in it unless at least one join runs.
                SubD[] newSubDs = new SubD[1];
                if (subdA != null && subdB != null)
                {
                List<int> IndicesA = new List<int>();
                List<int> IndicesB = new List<int>();
                // Union of a list with itself removes repeats and keeps the first-seen order, so
                // {2, 8, 2} becomes {2, 8}.
                if (IndiA.Count != 0)  IndicesA = IndiA.Union(IndiA).ToList();
                if (IndiB.Count != 0)  IndicesB = IndiB.Union(IndiB).ToList();
                
             
                    List<SubD> loft = new List<SubD>(); List<SubD> SubDBridges = new List<SubD>();
                     int n = 0; int s = 0; int l = 0; int d = 0;
                    if (BridgeFE)
                    {
                    // Indices are paired by position, and entries in A that have no partner in B
                    // are skipped.
                    for (int i = 0; i < IndicesA.Count; i++)
                    {
                        List<Curve> curves = new List<Curve>();
                        if (i < IndicesB.Count)
                        {
                            var IndicesVertA_index = subdA.DuplicateMesh().Faces.GetTopologicalVertices(IndicesA[i]);
                            // Repeating the first vertex closes the polyline, so a quad face gives
                            // 5 points.
                            var newA = IndicesVertA_index.ToList(); newA.Add(newA[0]);

                            var IndicesVertB_index = subdB.DuplicateMesh().Faces.GetTopologicalVertices(IndicesB[i]);
                            var newB = IndicesVertB_index.ToList(); newB.Add(newB[0]);

                            List<Point3d> BVert = new List<Point3d>();
                            List<Point3d> TVert = new List<Point3d>();
                            foreach (var x in newA) BVert.Add(subdA.TopologyVertices[x]);
                            foreach (var x in newB) TVert.Add(subdB.TopologyVertices[x]);
                            var bp = new Polyline(BVert); var tp = new Polyline(TVert);
                            curves.Add(bp.ToNurbsCurve()); curves.Add(tp.ToNurbsCurve());

                            // Each per-bridge value clamps to the last list entry, so with Para
                            // {0.0, 0.88} the bridges at i = 1, 2 and 3 all use 0.88.
                            n = ((i >= Para.Count) ? (Para.Count - 1) : i);
                            d = ((i >= boEd.Count) ? (boEd.Count - 1) : i);
                            s = ((i >= Flip.Count) ? (Flip.Count - 1) : i);
                            l = ((i >= div.Count) ? (div.Count - 1) : i);
                            var se = new List<Curve>();
                            // The first curve, from mesh A, keeps its seam at Para[n], and the
                            // second has its seam moved to the point closest to that one.
                            se = bridg.seams(curves, Para[n], boEd[d]);



                            // With u = 2 the curves are converted with ToNurbsCurve, and div[l]
                            // sets the loft's span count.
                            loft.Add(bridg.SubDloft(se, true, Flip[s], 2, div[l]));

                        }
                    }
                    // The meshes are turned into Breps only to test whether both inputs are the
                    // same mesh within 0.01. IndicesB_del keeps only the B indices that had a
                    // partner in A.
                    Mesh A = subdA.DuplicateMesh(); var Ab = Brep.CreateFromMesh(subdA, false); var Bb = Brep.CreateFromMesh(subdB, false); var IndicesB_del = new List<int>();
                    for (int i = 0; i < IndicesB.Count; i++) { if (i < IndicesA.Count) IndicesB_del.Add(IndicesB[i]); }
                    if (Ab.IsDuplicate(Bb, 0.01) || Bb.IsDuplicate(Ab, 0.01)) {
                        if (SubdOrMesh == 1) Message = "bridge 1 Subd(Mesh Output)\n Bridge Faces"; else Message = "bridge 1 Subd(SubD Output)\n Bridge Faces"; 
                        // When both inputs are one mesh, both index sets are extracted from a
                        // single copy, leaving one base SubD with openings where the bridges
                        // attach.
                        IndicesA.AddRange(IndicesB); A.Faces.ExtractFaces(IndicesA); SubDBridges.Add(SubD.CreateFromMesh(A));
                    } else {
                        A.Faces.ExtractFaces(IndicesA); var B = subdB.DuplicateMesh();B.Faces.ExtractFaces(IndicesB_del);
                        SubDBridges.Add(SubD.CreateFromMesh(A));SubDBridges.Add(SubD.CreateFromMesh(B));
                    }
                    // Each loft is added to the running list, which is then joined and rebuilt
                    // from the result. Step k uses CreasesJ[k], or the last entry once the list
                    // runs out.
                    int h = 0; int k = 0;
                    foreach (var bridge in loft) {
                        SubDBridges.Add(bridge);
                        h = (k< CreasesJ.Count) ? k : CreasesJ.Count-1;
                        newSubDs = SubD.JoinSubDs(SubDBridges, GH_Component.DocumentTolerance(), CreasesJ[h]); // results in one quad SubD
                        SubDBridges = new List<SubD>(newSubDs);
                        k++;
                    }
                    }
                    else {
                    var A = subdA;
                    var B = subdB;
                    // Edge mode works on the inputs directly rather than on copies. Every
                    // naked-edge polyline is split into segments, and the segments are placed one
                    // after another in a single list.
                    var Ac = new List<Curve>(); var Bc = new List<Curve>();  var Aee = A.GetNakedEdges(); var Bee = B.GetNakedEdges();
                    foreach (var x in Aee)Ac.AddRange(x.GetSegments().ToList().ConvertAll(z => z.ToNurbsCurve()));
                    foreach (var x in Bee)Bc.AddRange(x.GetSegments().ToList().ConvertAll(z => z.ToNurbsCurve()));
                    
                   
                    for (int i = 0; i < IndicesA.Count; i++)
                    {
                        if (i < IndicesB.Count) {     
                            s = ((i >= Flip.Count) ? (Flip.Count - 1) : i);
                            l = ((i >= div.Count) ? (div.Count - 1) : i);
                            // An index past the end of the segment list throws when it is read.
                            Curve c1 = Ac[IndicesA[i]];
                            Curve c2 = Bc[IndicesB[i]] ;
                    List<Curve> PressedCurve = new List<Curve>(); PressedCurve.Add(c1); PressedCurve.Add(c2);
                    // If the two segments run in opposite directions, the first one is reversed so
                    // the loft does not twist.
                    if (Curve.DoDirectionsMatch(PressedCurve[0], PressedCurve[1]) == false) { PressedCurve[0].Reverse(); }
                    SubD test = bridg.SubDloft(PressedCurve, true, Flip[s], 2, div[l]);loft.Add(test);}
                    }
                    var Abb = Brep.CreateFromMesh(subdA, false); var Bbb = Brep.CreateFromMesh(subdB, false);
                    if (Abb.IsDuplicate(Bbb, 0.01) || Bbb.IsDuplicate(Abb, 0.01)) {
                        if (SubdOrMesh == 1) Message = "bridge 1 Subd(Mesh Output)\n Bridge Edges"; else Message = "bridge 1 Subd(SubD Output)\n Bridge Edges"; 
                        // In edge mode the whole mesh is converted with Smooth options, and no
                        // faces are removed.
                        SubDBridges.Add(SubD.CreateFromMesh(subdA, SubDCreationOptions.Smooth));
                    } else {
                        if (SubdOrMesh == 1) Message = "bridge 2 Subd(Mesh Output)\n Bridge Edges"; else Message = "bridge 2 Subd(SubD Output)\n Bridge Edges"; 
                        SubDBridges.Add(SubD.CreateFromMesh(subdA, SubDCreationOptions.Smooth));
                        SubDBridges.Add(SubD.CreateFromMesh(subdB, SubDCreationOptions.Smooth));
                    }
                    int h2 = 0; int k2 = 0;
                    foreach (var bridge in loft) {
                        SubDBridges.Add(bridge);
                        h2 = (k2< CreasesJ.Count) ? k2 : CreasesJ.Count-1; 
                        newSubDs = SubD.JoinSubDs(SubDBridges, GH_Component.DocumentTolerance(), CreasesJ[h2]); // results in one quad SubD
                        SubDBridges = new List<SubD>(newSubDs);
                        k2++;
                    }
                    }
                    var output = newSubDs;
                  
                // SubD mode returns every piece the final join produced, while mesh mode returns
                // only the control-net mesh of the first piece.
                if (SubdOrMesh != 1) da.SetDataList(0, output); else da.SetData(0, Mesh.CreateFromSubDControlNet(newSubDs[0] ));
            }
        
        }
        
        protected override System.Drawing.Bitmap Icon => Properties.Resources.BridgeSubDddddd;
        /// <summary>
        /// The component appears in the seventh exposure group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.septenary;  

        public override Guid ComponentGuid => new Guid("6B453539-D5BC-4CF2-8622-FB91CAD63FB4");
        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
    }
}
