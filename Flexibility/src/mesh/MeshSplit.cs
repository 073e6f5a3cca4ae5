/*
 * Splits one mesh in up to three stages: first by curves, then by cutter meshes, then by planes.
 * Curves are projected onto the mesh and pulled into polylines, which split it into pieces. Breps
 * and SubDs are turned into meshes and join the mesh cutters. Each stage takes the pieces left by
 * the one before, so the output is the mesh after every stage that had input. The projected
 * polylines are a second output.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Flexibility.mesh
{
    public class MeshSplit : GH_Component
    {
        public MeshSplit()
          : base("Mesh Split", "MeshSplit",
              "Flexibility\n\u000C MeshSplit",
              "Flexibility", "Mesh")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The mesh is the only required input. With no cutters, planes or curves, it is output
            // unchanged as a single piece.
            pManager.AddMeshParameter("mesh", "m", "mesh To Split it!", GH_ParamAccess.item);
            pManager.AddGeometryParameter("cutter", "cut", "cutter must Meah Or Curve Or Brep", GH_ParamAccess.list);
            pManager.AddPlaneParameter("cutplane", "pl", "plane  ", GH_ParamAccess.list);
            pManager.AddVectorParameter("d", "d", "direction", GH_ParamAccess.list);
            // The default tolerance is the document tolerance, read when the parameter is
            // registered.
            pManager.AddNumberParameter("t", "t", "tolerance", GH_ParamAccess.item, Grasshopper.Kernel.GH_Component.DocumentTolerance());
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            // Flattening and simplifying the tolerance input keeps one value per solution even
            // when a tree is connected.
            pManager[4].DataMapping = GH_DataMapping.Flatten;
            pManager[4].Simplify = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("mesh", "m", "mesh", GH_ParamAccess.list);
            pManager.AddCurveParameter("ProjectCurve ", "PCrve ", "ProjectCurve to target Mesh", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Mesh inputMesh = new Mesh();
            List<GeometryBase> cutterGeo = new List<GeometryBase>();
            List<Plane> cuterPlane = new List<Plane>();
            List<Vector3d> direction = new List<Vector3d>();
            // This value stays only if input 4 gives nothing.
            double tolerance = 0.001;
            //GET
            da.GetData(0, ref inputMesh);
            da.GetDataList(1, cutterGeo);
            da.GetDataList(2, cuterPlane);
            da.GetDataList(3, direction);
            da.GetData(4, ref tolerance);
            List<Mesh> splitedMesh = new List<Mesh>();
            // Every stage reads this list, so the first stage starts from the uncut input mesh.
            splitedMesh.Add(inputMesh);

            // An input of exactly 0.001 is swapped for the document tolerance, just like the unset
            // case.
            if (tolerance == .001) tolerance = Grasshopper.Kernel.GH_Component.DocumentTolerance();

            List<Mesh> cutterMesh = new List<Mesh>();
            List<Curve> cutterCurve = new List<Curve>();

            // sorting cutter geometryBase and convet to mesh or Curve
            foreach (var item in cutterGeo)
            {

                // The match is on the exact runtime type name. A type not listed here falls
                // through to the error branch and is not used as a cutter.
                if (item.GetType().ToString() == "Rhino.Geometry.Mesh") cutterMesh.Add(item as Mesh);
                else if (item.GetType().ToString() == "Rhino.Geometry.NurbsCurve" ||
                    item.GetType().ToString() == "Rhino.Geometry.PolylineCurve" ||
                    item.GetType().ToString() == "Rhino.Geometry.Polyline" ||
                    item.GetType().ToString() == "Rhino.Geometry.LineCurve" ||
                    item.GetType().ToString() == "Rhino.Geometry.ArcCurve" ||
                    item.GetType().ToString() == "Rhino.Geometry.PolyCurve" ||
                    item.GetType().ToString() == "Rhino.Geometry.Line ") cutterCurve.Add((item as Curve).ToNurbsCurve());
                else if (item.GetType().ToString() == "Rhino.Geometry.Brep") { Brep igeo = item as Brep; var brepMesh = new Mesh(); foreach (var m in Mesh.CreateFromBrep(igeo, MeshingParameters.FastRenderMesh) ?? new Mesh[0]) brepMesh.Append(m); cutterMesh.Add(brepMesh); }
                else if (item.GetType().ToString() == "Rhino.Geometry.SubD") { SubD igeo = item as SubD; cutterMesh.Add(Mesh.CreateFromSubD(igeo, 1)); }
                else this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "input mesh Or Curve  Only");
            }

            // For example, with three curves and two directions, curve 2 gets iPos 1 and uses
            // direction[1].
            int iPos = 0;
            if (cutterCurve.Count != 0)
            {
                List<PolylineCurve> Outwires = new List<PolylineCurve>();
                for (int u = 0; u < cutterCurve.Count; u++)
                {

                    // Curves past the end of the direction list reuse the last direction; with no
                    // directions at all the world Z axis is used.
                    iPos = u >= direction.Count ? direction.Count - 1 : u;
                    Vector3d dir = direction.Count == 0 ? Vector3d.ZAxis : direction[iPos];
                    Curve[] projected = Curve.ProjectToMesh(cutterCurve[u], inputMesh, dir, tolerance);
                    // A curve that does not project onto the mesh is skipped, so it adds no
                    // polyline.
                    if (projected == null || projected.Length == 0) continue;

                    // Only the first projected piece is used, pulled onto the surface as a
                    // polyline.
                    Outwires.Add(inputMesh.PullCurve(projected[0], tolerance));
                }
                List<PolylineCurve> RailsPojected = Outwires;


                da.SetDataList(1, RailsPojected);

                // All polylines split the mesh at once. The resulting pieces replace the uncut
                // input in splitedMesh.
                var Amesh = inputMesh.SplitWithProjectedPolylines(RailsPojected, tolerance);

                Mesh combined = new Mesh();
                for (int i = 0; i < Amesh.Length; i++)
                {

                    combined.Append(Amesh[i]);
                }

                splitedMesh = Amesh.ToList();
            }

            List<Mesh> dumyMesh = new List<Mesh>();
            if (cutterMesh.Count != 0)
            {
                foreach (var item in cutterMesh)
                {
                    // Each outer pass splits every current piece by the whole cutter list. The
                    // pass runs once per cutter mesh.
                    dumyMesh = new List<Mesh>();
                    foreach (var item2 in splitedMesh)
                    {
                        dumyMesh.AddRange(item2.Split(cutterMesh));
                    }
                    splitedMesh = dumyMesh;
                }
            }

            // by  Plane
            List<Mesh> dumyMesh2 = new List<Mesh>(splitedMesh);
            List<Mesh> resultMesh = new List<Mesh>();
            if (cuterPlane.Count != 0)
            {
                foreach (var item in cuterPlane)
                {
                    resultMesh = new List<Mesh>();
                    foreach (var item2 in dumyMesh2)
                    {
                        // Each plane splits every piece left by the previous plane. The splits
                        // chain, so two planes can cut a piece into four.
                        resultMesh.AddRange(item2.Split(item));
                    }
                    dumyMesh2 = resultMesh;
                }
            }

            da.SetDataList(0, dumyMesh2);





        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Flexibility.Properties.Resources.meshSplit;
            }
        }
        public override GH_Exposure Exposure => GH_Exposure.senary;

        /// <summary>
        /// Saved definitions find the component by this identifier.
        /// </summary>
        public override Guid ComponentGuid => new Guid("FCBC403A-3116-483A-94BB-8970EAA72D9A");
    }
}
