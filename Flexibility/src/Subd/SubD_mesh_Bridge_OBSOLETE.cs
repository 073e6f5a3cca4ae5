/*
 * Bridges selected faces or naked edges of two meshes with lofted SubD strips and joins those
 * strips to the meshes converted to SubD. In face mode each selected face becomes a closed
 * polyline; bridg.seams lines up the two loops' seams, bridg.SubDloft lofts them, and the bridged
 * faces are taken out of copies of the meshes. In edge mode naked-edge segments chosen by index
 * are lofted directly. Both modes then join the bridges onto the base SubDs one by one, each
 * join's output feeding the next. When the two meshes are duplicates within 0.01, only one base
 * copy is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Rhino;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;
using Rhino.NodeInCode;

namespace Flexibility.Subd
{
    public class SubD_mesh_Bridge_OBSOLETE : GH_Component
    {

        public SubD_mesh_Bridge_OBSOLETE()
          : base("SubD Mesh Bridge", "SubDBridge",
              "Flexibility\n\u000C SubD or (mesh)Bridge",
              "Flexibility", "Subd")
        {
        }
        #region input and ouput

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("subdA", "subdA", "subdA Or Mesh", GH_ParamAccess.item);
            pManager.AddMeshParameter("subdB", "subdB", "subdB Or Mesh", GH_ParamAccess.item);
            pManager.AddIntegerParameter("IndicesA", "Ix-A", "IndicesA(list of index Faces to Bridge it in SubDA)", GH_ParamAccess.list, new List<int> { 2, 8 });
            pManager.AddIntegerParameter("IndicesB", "Ix-B", "IndicesB(list of index Faces to Bridge it in SubDB)", GH_ParamAccess.list, new List<int> { 2, 6 });
            // Per-bridge list settings are matched to bridges by position; when a list is shorter
            // than the bridge count, its last entry is reused.
            pManager.AddNumberParameter("Parameter", "Param", "0=<Parameter<=1 TO Balance seam for per bridge(list)", GH_ParamAccess.list, new List<double> { 0, 0.88 });
            pManager.AddBooleanParameter("flip?", "flip", "flip?(list)Parameteron bridge ", GH_ParamAccess.list, new List<bool> { false });
            pManager.AddBooleanParameter("CreasesBridge?", "Cr-sBr", "CreasesBridge?(list)", GH_ParamAccess.list, new List<bool> { false });
            pManager.AddBooleanParameter("Creasesjoin?", "Cr-J", "Creasesjoin Bridges and base Subd?(list)", GH_ParamAccess.list, new List<bool> { false });
            pManager.AddIntegerParameter("Divisions", "Div", "Divisions(list of number Of Divisions faces( Bridges) )", GH_ParamAccess.list, new List<int> { 1 });
            pManager.AddIntegerParameter("SubdOrMesh?", "M?", "Subd Or Mesh Output? #SubD=0 /#Mesh=1", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("BridgeFace?Edge", "Face?Edge", "BridgeFace or Edge?\n \u000C if true Bridge Faces\n \u000C else Bridge Edge", GH_ParamAccess.item, true);

            // Input 9 gets two named values, 0 for SubD and 1 for mesh output.
            Param_Integer param = (Param_Integer)pManager[9];
            param.AddNamedValue("#SubD Output", 0);
            param.AddNamedValue(" #Mesh Output", 1);

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("subd(mesh)", "subd", "subdA Or Mesh", GH_ParamAccess.list);
        }

        #endregion

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Mesh subdA = new Mesh();
            Mesh subdB = new Mesh();
            List<int> indicesA = new List<int>();
            List<int> indicesB = new List<int>();
            List<double> Parameter = new List<double>();
            List<bool> flip = new List<bool>();
            List<bool> del = new List<bool>();
            List<int> Divisions = new List<int>();
            List<bool> Creasesjoin = new List<bool>();
            int SubdOrMesh = 1;
            bool FaceOr = true;

            // The lists are read by position, not by name. Input 5 goes into Creasesjoin and is
            // passed to seams as its flip argument. Input 6 goes into flip and becomes SubDloft's
            // crease argument. Input 7 goes into del and is the JoinSubDs crease flag.
            da.GetData(0, ref subdA);
            da.GetData(1, ref subdB);
            da.GetDataList(2, indicesA);
            da.GetDataList(3, indicesB);
            da.GetDataList(4, Parameter);
            da.GetDataList(5, Creasesjoin);
            da.GetDataList(6, flip);
            da.GetDataList(7, del);
            da.GetDataList(8, Divisions);
            da.GetData(9, ref SubdOrMesh);
            da.GetData(10, ref FaceOr);

            Message = "bridge 2 Subd(SubD Output)" + "\n Bridge Faces";
            if (SubdOrMesh == 1)
                Message = "bridge 2 Subd(Mesh Output)" + "\n Bridge Faces";

            // A value outside 0..1 only raises an error message and solving goes on. Every value
            // other than 1 then takes the SubD output path.
            if (SubdOrMesh > 1 || SubdOrMesh < 0)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "#SubD=0 /#Mesh=1");
            // Empty lists fall back to single values here, so that later indexing by Count - 1
            // never hits -1 for these four lists.
            if (Divisions.Count == 0)
                Divisions = new List<int> { 1 };
            if (Parameter.Count == 0)
                Parameter = new List<double> { 0.55 };
            if (indicesA.Count == 0)
                indicesA = new List<int> { 2 };

            if (indicesB.Count == 0)
                indicesB = new List<int> { 2 };

            SubD[] finalSubd = new SubD[1];

            if (subdA != null && subdB != null)
            {
                List<int> ListA = new List<int>();
                List<int> ListB = new List<int>();
                // Union of a list with itself drops repeated indices and keeps first occurrences
                // in order, so {2, 8, 2} becomes {2, 8}.
                if (indicesA.Count != 0)
                    ListA = indicesA.Union(indicesA).ToList();
                if (indicesB.Count != 0)
                    ListB = indicesB.Union(indicesB).ToList();

                List<SubD> Bridge = new List<SubD>();
                List<SubD> mesh = new List<SubD>();

                int Parameterindex = 0;
                int Flipindex = 0;
                int Divisionsindex = 0;
                int Creasesindex = 0;





                if (FaceOr)
                {
                    // Faces are paired by position, ListA[q] with ListB[q]. Entries of ListA past
                    // the end of ListB get no bridge.
                    for (int q = 0; q < ListA.Count; q++)
                    {
                        List<Curve> Crv = new List<Curve>();
                        if (q < ListB.Count)
                        {
                            // GetTopologicalVertices returns the face's corner indices in the
                            // face's winding order. The indices refer to TopologyVertices, which
                            // is why the points are read from there.
                            var topologicalVerticesA = subdA.DuplicateMesh().Faces.GetTopologicalVertices(ListA[q]);
                            List<int> topologicalVerticesA_list = topologicalVerticesA.ToList();
                            // Repeating the first vertex closes the loop, so the polyline and its
                            // NURBS curve are closed. ChangeClosedCurveSeam in seams needs closed
                            // curves.
                            topologicalVerticesA_list.Add(topologicalVerticesA_list.ElementAt(0));//close polyline

                            var topologicalVerticesB = subdB.DuplicateMesh().Faces.GetTopologicalVertices(ListB[q]);
                            List<int> topologicalVerticesB_list = topologicalVerticesB.ToList();
                            topologicalVerticesB_list.Add(topologicalVerticesB_list.ElementAt(0));//close polyline

                            List<Point3d> point3DA = new List<Point3d>();
                            List<Point3d> point3DB = new List<Point3d>();
                            foreach (int pt in topologicalVerticesA_list)
                                point3DA.Add((Point3d)subdA.TopologyVertices[pt]);
                            foreach (int pt in topologicalVerticesB_list)
                                point3DB.Add((Point3d)subdB.TopologyVertices[pt]);

                            Polyline polylineA = new Polyline(point3DA);
                            Polyline polylineB = new Polyline(point3DB);
                            Crv.Add(polylineA.ToNurbsCurve());
                            Crv.Add(polylineB.ToNurbsCurve());

                            // Index clamp example: with Parameter {0, 0.88} and q = 3, the index
                            // is 1 and 0.88 is used.
                            Parameterindex = q >= Parameter.Count ? Parameter.Count - 1 : q;
                            Flipindex = q >= flip.Count ? flip.Count - 1 : q;
                            Divisionsindex = q >= Divisions.Count ? Divisions.Count - 1 : q;
                            Creasesindex = q >= Creasesjoin.Count ? Creasesjoin.Count - 1 : q;
                            List<Curve> result = new List<Curve>();
                            result = bridg.seams(Crv, Parameter[Parameterindex], Creasesjoin[Creasesindex]);
                            // Lofts the two aligned loops with corners on, degree argument 2 and
                            // the matching division count.
                            Bridge.Add(bridg.SubDloft(result, true, flip[Flipindex], 2, Divisions[Divisionsindex]));
                        }
                    }

                    // The copy keeps subdA unchanged while faces are pulled out of it below.
                    Mesh Duplicatesubda = subdA.DuplicateMesh();

                    // Turning both meshes into Breps allows a geometric duplicate test. A and B
                    // being the same mesh is caught here even when they come in as separate
                    // objects.
                    Brep divsub1 = Brep.CreateFromMesh(subdA, false);
                    Brep divsub2 = Brep.CreateFromMesh(subdB, false);
                    List<int> ListBif = new List<int>();
                    // ListBif keeps only the B indices that have an A partner, so the faces
                    // removed from B are exactly the faces bridged on B.
                    for (int q = 0; q < ListB.Count; q++)
                    {
                        if (q < ListA.Count)
                            ListBif.Add(ListB[q]);
                    }
                        
                    if (divsub1.IsDuplicate(divsub2, .01) || divsub2.IsDuplicate(divsub1, .01))
                    {
                        if (SubdOrMesh == 1)//mesh
                            Message = "bridge 1 Subd(Mesh Output)" + "\n Bridge Faces";
                        else//SubD
                            Message = "bridge 1 Subd(SubD Output)" + "\n Bridge Faces";//subd
                        // For one shared mesh, the A and B faces all come out of the same copy,
                        // which leaves both holes in a single base SubD.
                        ListA.AddRange(ListB);
                        // ExtractFaces removes the listed faces from the copy, and the openings
                        // left behind are where the bridge strips attach when joined.
                        Duplicatesubda.Faces.ExtractFaces(ListA);
                        mesh.Add(SubD.CreateFromMesh(Duplicatesubda));
                    }
                    else
                    {//meshes


                        Duplicatesubda.Faces.ExtractFaces(ListA);
                        Mesh Duplicatesubdb = subdB.DuplicateMesh();
                        Duplicatesubdb.Faces.ExtractFaces(ListBif);

                        mesh.Add(SubD.CreateFromMesh(Duplicatesubda));
                        mesh.Add(SubD.CreateFromMesh(Duplicatesubdb));
                    }

                    int retParameterindex = 0;
                    int retCreasesindex = 0;
                    // The join is done again after each added bridge. The array it returns becomes
                    // the new list, so later bridges join onto what has already been merged.
                    foreach (SubD rt in Bridge)
                    {
                        mesh.Add(rt);
                        // The crease flag for the n-th join is del[n], clamped to the last entry
                        // of del. For example, del {true} gives true for every join.
                        retParameterindex = retCreasesindex < del.Count ? retCreasesindex : del.Count - 1;
                        finalSubd = SubD.JoinSubDs(mesh, GH_Component.DocumentTolerance(), del[retParameterindex]);
                        mesh = new List<SubD>(finalSubd);
                        retCreasesindex++;
                    }
                }
                else
                {
                    Mesh FinalSubdA = subdA;
                    Mesh FinalSubdB = subdB;

                    List<Curve> naksedEdgesA = new List<Curve>();
                    List<Curve> naksedEdgesB = new List<Curve>();

                    // Each naked-edge polyline is split into straight segments and appended in
                    // order. The index inputs in this mode count across this flattened segment
                    // list, not mesh edges.
                    Polyline[] naksedEdgesSubdA = FinalSubdA.GetNakedEdges();
                    foreach (Polyline pl in naksedEdgesSubdA)
                    {
                        naksedEdgesA.AddRange(pl.GetSegments().ToList().ConvertAll(z => z.ToNurbsCurve()));
                    }
                    Polyline[] naksedEdgesSubdB = FinalSubdB.GetNakedEdges();
                    foreach (Polyline pl in naksedEdgesSubdB)
                    {
                        naksedEdgesB.AddRange(pl.GetSegments().ToList().ConvertAll(z => z.ToNurbsCurve()));
                    }
                    for (int t = 0; t < ListA.Count; t++)
                    {
                        if (t < ListB.Count)
                        {
                            Flipindex = t >= flip.Count ? flip.Count - 1 : t;
                            Divisionsindex = t >= Divisions.Count ? Divisions.Count - 1 : t;

                            // With two naked loops of 4 segments each on A, index 5 picks the
                            // second segment of the second loop.
                            Curve C1 = naksedEdgesA[ListA[t]];
                            Curve C2 = naksedEdgesB[ListB[t]];

                            List<Curve> result = new List<Curve>();
                            result.Add(C1);
                            result.Add(C2);


                            // Reversing C1 when the directions disagree keeps the loft from
                            // twisting between the two edges.
                            if (!Curve.DoDirectionsMatch(result[0], result[1]))
                            {
                                result[0].Reverse();

                            }

                            SubD brigeSubd = new SubD();
                            brigeSubd = bridg.SubDloft(result, true, flip[Flipindex], 2, Divisions[Divisionsindex]);

                            Bridge.Add(brigeSubd);

                        }
                    }
                    Brep divsub1 = Brep.CreateFromMesh(subdA, false);
                    Brep divsub2 = Brep.CreateFromMesh(subdB, false);
                    if (divsub1.IsDuplicate(divsub2, .01) || divsub2.IsDuplicate(divsub1, .01))
                    {
                        if (SubdOrMesh == 1)
                            Message = "bridge 1 Subd(Mesh Output)" + "\n Bridge Edges";
                        else
                            Message = "bridge 1 Subd(SubD Output)" + "\n Bridge Edges";
                        // Edge mode builds the base SubD from the whole mesh with Smooth options
                        // and removes no faces, since the bridges attach to edges that are already
                        // open.
                        mesh.Add(SubD.CreateFromMesh(subdA, SubDCreationOptions.Smooth));
                    }
                    else
                    {
                        if (SubdOrMesh == 1)
                            Message = "bridge 2 Subd(Mesh Output)" + "\n Bridge Edges";
                        else

                            Message = "bridge 2 Subd(SubD Output)" + "\n Bridge Edges";


                        mesh.Add(SubD.CreateFromMesh(subdA, SubDCreationOptions.Smooth));


                        mesh.Add(SubD.CreateFromMesh(subdB, SubDCreationOptions.Smooth));
                    }
                    int Creasesjoinindex = 0;
                    int Creasesjoin1D = 0;
                    // This loop works like the face-mode join loop, each join using the clamped
                    // del flag.
                    foreach (SubD brigeSubd in Bridge)
                    {
                        mesh.Add(brigeSubd);


                        Creasesjoinindex = Creasesjoin1D < del.Count ? Creasesjoin1D : del.Count - 1;
                        finalSubd = SubD.JoinSubDs(mesh, GH_Component.DocumentTolerance(), del[Creasesjoinindex]);


                        mesh = new List<SubD>(finalSubd);
                        Creasesjoin1D++;
                    }
                }

                SubD[] FinalSubd = finalSubd;


                // Mesh output takes the control net of the first joined SubD only; SubD output
                // sends the whole joined array.
                if (SubdOrMesh == 1)
                    da.SetData(0, Mesh.CreateFromSubDControlNet(finalSubd[0]));

                else
                {da.SetDataList(0, FinalSubd);}
            }

        }

        protected override System.Drawing.Bitmap Icon => Flexibility.Properties.Resources.BridgeSubDddddd;

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        public override Guid ComponentGuid
        {
            get { return new Guid("6B453539-D5BC-4CF2-8622-FB91CAD63FB4"); }
        }
        public static class bridg
        {


            /// <summary>
            /// Reparametrizing to [0, 1] lets the Parameter input act as a fraction of the curve's
            /// domain.
            /// </summary>
            public static void rep(ref Curve a)
            {
                Interval Range = new Interval(0, 1);
                a.Domain = Range;
            }

            /// <summary>
            /// Returns copies of the two closed curves, turned to run the same way and with their
            /// seams moved so they line up for lofting. The flip flag reverses C2 once more after
            /// the direction match.
            /// </summary>
            public static List<Curve> seams(List<Curve> crv, double Parameter, bool flip)
            {
                List<Curve> CrvTarget = crv;
                double parameter = Parameter;
                List<Curve> crvResult = new List<Curve>();
                Curve C1 = CrvTarget[0].DuplicateCurve();
                Curve C2 = CrvTarget[1].DuplicateCurve();
                if (!Curve.DoDirectionsMatch(C2, C1))
                    C2.Reverse();
                if (flip)
                    C2.Reverse();
                rep(ref C1);
                double namePointT1 = 0;

                // The seam of C1 moves to the given fraction; with parameter 0.25 it moves a
                // quarter of the way through C1's domain.
                C1.ChangeClosedCurveSeam(parameter);
                crvResult.Add(C1);
                rep(ref C2);
                // C2's new seam is the point on it closest to C1's seam point, so the loft's first
                // rung runs between nearby points.
                C2.ClosestPoint(C1.PointAt(parameter), out namePointT1);


                C2.ChangeClosedCurveSeam(namePointT1);
                crvResult.Add(C2);



                return crvResult;
            }

            /// <summary>
            /// Converts each curve to NURBS and lofts them as an open SubD. corner and crease feed
            /// the loft's corner and crease flags, and v sets the divisions between curves.
            /// </summary>
            public static Rhino.Geometry.SubD SubDloft(List<Curve> curve, bool corner, bool crease, int u, int v)
            {
                List<NurbsCurve> curves = new List<NurbsCurve>();
                foreach (Curve c in curve)
                {
                    // Only a degree argument of 6 or more takes the SubD-friendly path, rebuilt
                    // with u control points; every caller here passes 2, so plain NURBS conversion
                    // is used.
                    if (u >= 6)//exeption for control Curve degree
                        curves.Add(NurbsCurve.CreateSubDFriendly(c, u, c.IsClosed));
                    else
                        curves.Add(c.ToNurbsCurve());
                }
                SubD sub = SubD.CreateFromLoft(curves, false, corner, crease, v);
                return sub;
            }

            //Explode crv just grasshopper component
            public static object Explode(Rhino.Geometry.Curve crv, bool res)
            {
                // Looks up Grasshopper's Explode component by name and runs it on the curve and
                // the recursive flag. Error messages are dropped, and null comes back when the
                // component is not found.
                var info_Explode = Components.FindComponent("Explode");
                var Values = new object[] { crv, res };
                if (info_Explode != null)
                {
                    string[] errors;
                    var result = info_Explode.Evaluate(Values, true, out errors);
                    var output = result;
                    return output;
                }
                else
                    return null;
            }


        }
    }
}
