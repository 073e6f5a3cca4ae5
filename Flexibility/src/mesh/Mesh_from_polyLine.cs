/*
 * Grasshopper component that meshes a list of curves in two ways. Closed polycurves and polyline
 * curves each become a mesh through Mesh.CreateFromClosedPolyline, and all other curves go
 * together into Mesh.CreateFromLines. The mode input chooses which path runs. One shared loop then
 * caps holes, flips, merges coplanar faces and unwelds each result. An optional last step turns
 * the meshes into Breps, joins them and merges coplanar Brep faces.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Rhino.Geometry;
using System.Linq;
using Flexibility.Properties;

namespace Flexibility.mesh
{
    public class Mesh_from_polyLine : GH_Component
    {
        public Mesh_from_polyLine()
          : base("Mesh from PolyCurve", "MeshFpoly", "Flexibility\n\u000C Mesh_from_Close polyLine Or Lines",
                "Flexibility", "Mesh")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("lines", "lines", "lines or Closed PolyLine to create mesh", GH_ParamAccess.list);
            pManager.AddIntegerParameter("maxedge", "maxedge", "maxedge for mesh from polyline", GH_ParamAccess.item, 16);
            // Merge codes used below: 0 merges mesh faces, 1 merges Brep faces, 2 does both and 3
            // neither.
            pManager.AddIntegerParameter("merge?", "merge?", "MergeAllCoplanarFacesMesh?", GH_ParamAccess.item, 2);
            pManager.AddBooleanParameter("flipnormal?", "flipN?", "flip Normal Mesh?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("unweld?", "unweld?", "unweld Mesh?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("joint?", "joint?", "joint? Mesh?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Cap", "Cap?", "Cap Mesh holes?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("MeshToNurbs?", "MToB?", "MeshToNurbsBrep?", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("mode", "mode", "0=Mesh from Line/1=Mesh From PolyLine/2=Both",GH_ParamAccess.item, 2);
            
            //Dropdown
            ((Param_Integer)pManager[8]).AddNamedValue("Mesh from Line ", 0);
            ((Param_Integer)pManager[8]).AddNamedValue("Mesh From PolyLine", 1);
            ((Param_Integer)pManager[8]).AddNamedValue("Both", 2);
            //
            ((Param_Integer)pManager[2]).AddNamedValue("Merge Mesh ", 0);
            ((Param_Integer)pManager[2]).AddNamedValue("Merge Brep", 1);
            ((Param_Integer)pManager[2]).AddNamedValue("Both", 2);
            ((Param_Integer)pManager[2]).AddNamedValue("None", 3);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh From Polyline Or Line", GH_ParamAccess.list);
            pManager.AddBrepParameter("Brep", "Brep", "Brep From Polyline Or Line", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var line = new List<Curve>();
            var edgesize = 8;
            var mergemesh = 2;
            var flipnormal = false;
            var unweld = false;
            var joint = false;
            var cap = false;
            var returntoBrep = false;
            // These locals matter only when an input has no data; the registered defaults, such as
            // 16 for maxedge and 2 for mode, normally replace them.
            var modeinput = 0;

            da.GetDataList(0, line);
            da.GetData(1, ref edgesize);
            da.GetData(2, ref mergemesh);
            da.GetData(3, ref flipnormal);
            da.GetData(4, ref unweld);
            da.GetData(5, ref joint);
            da.GetData(6, ref cap);
            da.GetData(7, ref returntoBrep);
            da.GetData(8, ref modeinput);

            //mode
            Mesh meshLine = null;
            Mesh MeshPoly = null;
            var meshcollect = new List<Mesh>();
            var meshcollect2 = new List<Mesh>();
            var breps = new List<Brep>();
            var empty = new Mesh();
            var lineSeperate = new List<Curve>();
            var PolySeperate = new List<Curve>();

            // Message defaults to Both, which also shows for any mode other than 0 and 1.
            Message = "Both";
            if (modeinput == 1)
                Message = "From PyLine";
            if (modeinput == 0)
                Message = "From Line ";

            //split into 2 operation of mesh from lines or PolyLines
            foreach (var curve in line)
            {
                // Sorting is by runtime type name, so every open curve, and any closed curve of
                // another type such as a NURBS curve, goes to the line path.
                var itemtype = curve.GetType().ToString();
                if ((itemtype == "Rhino.Geometry.PolyCurve" || itemtype == "Rhino.Geometry.Polyline" || itemtype == "Rhino.Geometry.PolylineCurve") && curve.IsClosed)
                    PolySeperate.Add(curve);
                else
                    lineSeperate.Add(curve);
            }

            if ((modeinput == 0|| modeinput == 2) && lineSeperate.Count != 0)
            {
                var curves = new Curve[lineSeperate.Count];
                for (var i = 0; i < lineSeperate.Count; i++)
                    curves[i] = lineSeperate[i];

                // All line-path curves are meshed together into one mesh; edgesize caps the edges
                // per face and 0.0001 is the tolerance.
                meshLine = Mesh.CreateFromLines(curves, edgesize, 0.0001);

                // A null result is skipped, so later steps never touch a missing mesh.
                if (meshLine != null)
                {
                    meshLine.UnifyNormals();
                    meshLine.RebuildNormals();
                    meshcollect2.Add(meshLine);
                }
            }

            if ((modeinput == 1|| modeinput == 2) && PolySeperate.Count != 0)
            {
                foreach (var crv in PolySeperate)
                {
                    // With zero minimum and maximum edge length, each curve becomes a polyline
                    // curve within 0.000001 tolerance and angle tolerance, and the second call
                    // takes its Polyline for meshing.
                    var polyCurve = crv.ToPolyline(0.000001, 0.000001, 0, 0);
                    var polyline = polyCurve.ToPolyline();
                    MeshPoly = Mesh.CreateFromClosedPolyline(polyline);
                    if (MeshPoly == null)
                        continue;
                    MeshPoly.UnifyNormals();
                    MeshPoly.RebuildNormals();
                    meshcollect.Add(MeshPoly);
                   // With joint set, each polygon mesh is also appended into the single mesh
                   // empty, which then replaces the separate meshes in the output.
                   if (joint)
                       empty.Append(MeshPoly);
                }
                
                //if output join? mesh 
                if (!joint)
                    meshcollect2.AddRange(meshcollect);
                else
                    meshcollect2.Add(empty);
            }

            //check if mesh holes and normal need to flip and join uncoplanar mesh

            var pieces = new List<Mesh>();
            // Each step edits the listed mesh in place, in this order: fill holes, flip, merge
            // coplanar faces, unweld.
            for (int i = 0; i < meshcollect2.Count; i++)
            {
                if (cap)
                {
                    meshcollect2[i].FillHoles();
                    meshcollect2[i].RebuildNormals();
                }

                if (flipnormal)
                    meshcollect2[i].Flip(true, true, true, true);
                
                if (mergemesh == 0 || mergemesh == 2)
                    meshcollect2[i].MergeAllCoplanarFaces(DocumentAngleTolerance());
                if (unweld)
                {
                    // Edges whose faces meet at more than 30 degrees are unwelded, then the mesh
                    // is split there; if no parts come back, the whole mesh is kept as one piece.
                    meshcollect2[i].Unweld(RhinoMath.ToRadians(30), true);
                    var parts = meshcollect2[i].ExplodeAtUnweldedEdges();
                    if (parts != null && parts.Length > 0)
                    {
                        foreach (var part in parts)
                        {
                            part.UnifyNormals();
                            part.RebuildNormals();
                        }
                        pieces.AddRange(parts);
                    }
                    else
                        pieces.Add(meshcollect2[i]);
                }
                meshcollect2[i].UnifyNormals();
                meshcollect2[i].RebuildNormals();
            }

            // After unwelding, the exploded pieces take the place of the source meshes in the
            // output.
            if (unweld)
                meshcollect2 = pieces;

            //set output data
            da.SetDataList(0, meshcollect2);

            if (returntoBrep)
            {
                for (var i = 0; i < meshcollect2.Count; i++)
                    breps.Add(Brep.CreateFromMesh(meshcollect2[i], true));

                var testbrep = Brep.JoinBreps(breps, DocumentTolerance());

                if (mergemesh == 1 || mergemesh == 2)
                {
                    // Coplanar Brep faces merge only for merge codes 1 and 2, using the document
                    // angle tolerance.
                    for (var i = 0; i < testbrep.Length; i++)
                        testbrep[i].MergeCoplanarFaces(DocumentAngleTolerance());
                }
                da.SetDataList(1, testbrep);
            }
        }

        protected override System.Drawing.Bitmap Icon => Resources.Mesh_from_polyLine;
        public override Guid ComponentGuid
        {
            get { return new Guid("25B7970E-3783-47FA-A46C-9EFAA749AA6F"); }
        }

    }
}
