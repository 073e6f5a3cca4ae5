using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Collections;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry.Collections;
using System.Drawing;

namespace Flexibility.Gh.mesh
{
    /// <summary>
    /// Grasshopper component that splits one mesh by curves, by meshes or breps or SubDs, and then
    /// by planes, in that fixed order; each stage feeds its pieces to the next.
    /// </summary>
    public class MeshSplit : GH_Component
    {

        /// <summary>
        /// Initializes a new instance of the MeshSplit class.
        /// </summary>
        public MeshSplit()
          : base("MeshSplit", "MeshSplit",
              "Flexibility.Gh\n"+"\f MeshSplit",
              "Flexibility.Gh", "Mesh")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("mesh", 
               "mesh", 
               "mesh To Split it!", 
               GH_ParamAccess.item);
            pManager.AddGeometryParameter("cutter", 
                "cut", 
                "cutter must Meah Or Curve Or Brep", 
                GH_ParamAccess.list);
            pManager.AddPlaneParameter("cutterplane", 
                "pl", 
                "plane  " , 
                GH_ParamAccess.list);
            pManager.AddVectorParameter("direction", 
                "dir",
                "direction", 
                GH_ParamAccess.list);
            pManager.AddNumberParameter("tolerance",
                "tol",
                "tolerance",
                GH_ParamAccess.item,
                GH_Component.DocumentTolerance()); 

            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            // Tolerance is a single value, so any tree arriving here is flattened rather than
            // driving extra solutions.
            pManager[4].DataMapping = GH_DataMapping.Flatten;
            pManager[4].Simplify = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("mesh",
                "mesh",
                "mesh", 
                GH_ParamAccess.list);
            pManager.AddCurveParameter("ProjectCurve ",
                "ProCrve ",
                "ProjectCurve to target Mesh", 
                GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Mesh TargetMesh = new Mesh();
            List<GeometryBase> cutter = new List<GeometryBase>();
            var planes = new List<Plane>();
            var directions = new List<Vector3d>();
            var tol = 0.001;
            da.GetData(0, ref TargetMesh);
            da.GetDataList(1, cutter);
            da.GetDataList(2, planes);
            da.GetDataList(3, directions);
            da.GetData(4, ref tol);

            List<Mesh> targetMeshes = new List<Mesh>();
            targetMeshes.Add(TargetMesh);
            // 0.001 works as a sentinel for "not set", so an explicit 0.001 from the user is also
            // swapped for the document tolerance.
            if (tol == 0.001) tol = DocumentTolerance();

            var Cuttermeshes = new List<Mesh>();
            var CutCRV = new List<Curve>();
            // Cutters are sorted by runtime type; any curve type is converted to a NURBS curve.
            foreach (var item in cutter)
            {
                if (item.GetType().ToString() == "Rhino.Geometry.Mesh") Cuttermeshes.Add(item as Mesh);
                else if (item is Curve) CutCRV.Add((item as Curve).ToNurbsCurve());
                else if (item.GetType().ToString() == "Rhino.Geometry.Brep")
                {
                    var cc = item as Brep;
                    // All meshes of the brep render mesh are joined into one cutter.
                    var brepMeshes = Mesh.CreateFromBrep(cc, MeshingParameters.FastRenderMesh);
                    if (brepMeshes != null && brepMeshes.Length > 0)
                    {
                        var brepMesh = new Mesh();
                        foreach (var bm in brepMeshes) brepMesh.Append(bm);
                        Cuttermeshes.Add(brepMesh);
                    }
                }
                else if (item.GetType().ToString() == "Rhino.Geometry.SubD")
                {
                    var cc = item as SubD;
                    // The 1 is the SubD density passed to mesh creation.
                    Cuttermeshes.Add(Mesh.CreateFromSubD(cc, 1));
                }
                else AddRuntimeMessage((GH_RuntimeMessageLevel)255, "input mesh Or Curve  Only");
            }
        
            var index = 0;
            if (CutCRV.Count != 0)
            {
                var projectCrvs = new List<PolylineCurve>();
                for (int i = 0; i < CutCRV.Count; i++)
                {
                    // Directions reuse the last entry when there are fewer directions than curves;
                    // with no directions at all the curve is pulled straight onto the mesh.
                    index = (i >= directions.Count) ? directions.Count - 1 : i;
                    if (index < 0)
                    {
                        projectCrvs.Add(TargetMesh.PullCurve(CutCRV[i], tol));
                        continue;
                    }

                    // Only the first projection result per curve is used, then pulled onto the
                    // mesh so it lies on the surface for the split; a curve that misses is skipped.
                    var projected = Curve.ProjectToMesh(CutCRV[i], TargetMesh, directions[index], tol);
                    if (projected == null || projected.Length == 0) continue;
                    projectCrvs.Add(TargetMesh.PullCurve(projected[0], tol));


                }
                var projectCRVout = projectCrvs;
                da.SetDataList(1, projectCRVout);
                // Curve pieces replace the single input mesh as the starting set for the
                // mesh-cutter stage.
                var pieces = TargetMesh.SplitWithProjectedPolylines(projectCrvs, tol);
                var temp = new Mesh();
                for (int i = 0; i < pieces.Length; i++)
                        temp.Append(pieces[i]);
                targetMeshes = pieces.ToList();

            }
            var targetMeshesfinal = new List<Mesh>(); 
            if (Cuttermeshes.Count != 0)
            {//cutt with mesh

                // The loop variable is not used: every pass splits by the whole cutter list, so
                // the split is repeated once per cutter mesh.
                foreach (var m in Cuttermeshes)
                {
                    targetMeshesfinal = new List<Mesh>();
                    foreach (var tar in targetMeshes)
                        targetMeshesfinal.AddRange(tar.Split(Cuttermeshes));
                    targetMeshes = targetMeshesfinal;
                }
            }
            // Copy so plane splitting starts from the current pieces whether or not any cutter
            // stage ran.
            var targetMeshesfinal2 = new List<Mesh>(targetMeshes);
            var targetMeshesfinal3 = new List<Mesh>();
            if (planes.Count != 0)
            {//cutt with plane
                foreach (var plane in planes)
                {
                    targetMeshesfinal3 = new List<Mesh>();
                    foreach (var tar in targetMeshesfinal2)
                        targetMeshesfinal3.AddRange(tar.Split(plane));


                    // Each plane splits every piece left by the previous plane, so N planes
                    // compound their cuts.
                    targetMeshesfinal2 = targetMeshesfinal3;
                }
            }
            var targetMeshesfinalout = targetMeshesfinal2;
            da.SetDataList(0, targetMeshesfinalout);

        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Flexibility.Gh.Properties.Resources.meshSplit;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.senary;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("FCBC403A-3116-483A-94BB-8970EAA72D9A"); }
        }
    }
}
