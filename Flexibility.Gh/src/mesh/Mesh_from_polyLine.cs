/*
 * Turns a list of curves into meshes and, if asked, into joined Breps. Input curves are split by
 * runtime type: closed polyline-like curves each become a mesh through CreateFromClosedPolyline,
 * and all other curves are meshed together through CreateFromLines. The mode input picks which of
 * the two branches run. Every resulting mesh then gets the same cleanup pass (cap, flip, merge
 * coplanar faces, unweld, normals) before it is written to the mesh output. When MToB is set, the
 * cleaned meshes are converted to Breps, joined and optionally face-merged for the second output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Rhino.Collections;
using GH_IO;
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.Kernel.Data;
using Rhino.Geometry.Collections;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;




namespace Flexibility.Gh.mesh
{
    public class Mesh_from_polyLine : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Mesh_from_polyLine class.
        /// </summary>
        public Mesh_from_polyLine()
          : base("Mesh from PolyCurve", "MeshFpoly",
              "Flexibility.Gh" + "\n\f" + " Mesh_from_Close polyLine Or Lines",
              "Flexibility.Gh", "Mesh")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // List access: every wired curve is sorted later by its runtime type, so lines and
            // closed polylines can be mixed in one input.
            pManager.AddCurveParameter("lines", "lines", "lines or Closed PolyLine to create mesh", GH_ParamAccess.list);
            // Passed to CreateFromLines as its limit on edges per face; it has no effect on closed
            // polylines.
            pManager.AddIntegerParameter("maxedge", "maxedge", "maxedge for mesh from polyline", GH_ParamAccess.item, 16);
            // 0 merges coplanar mesh faces, 1 merges coplanar Brep faces (only when MToB is on), 2
            // does both, 3 or any other value does neither.
            pManager.AddIntegerParameter("merge?", "merge?", "MergeAllCoplanarFacesMesh?", GH_ParamAccess.item, 2);
            pManager.AddBooleanParameter("flipnormal?", "flipN?", "flip Normal Mesh?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("unweld?", "unweld?", "unweld Mesh?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("joint?", "joint?", "joint? Mesh?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Cap", "Cap?", "Cap Mesh holes?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("MeshToNurbs?", "MToB?", "MeshToNurbsBrep?", GH_ParamAccess.item, false);
            // Values other than 0, 1 or 2 skip both meshing branches, so both outputs stay empty.
            pManager.AddIntegerParameter("mode", "mode", "0=Mesh from Line/1=Mesh From PolyLine/2=Both", GH_ParamAccess.item, 2);

            // Index 8 is the mode input because indices follow registration order; reordering the
            // Add calls above breaks these casts.
            Param_Integer param = (Param_Integer)pManager[8];
            param.AddNamedValue("Mesh from Line ", 0);
            param.AddNamedValue("Mesh From PolyLine", 1);
            param.AddNamedValue("Both", 2);

            // Index 2 is the merge input.
            Param_Integer param1 = (Param_Integer)pManager[2];
            param1.AddNamedValue("Merge Mesh ", 0);
            param1.AddNamedValue("Merge Brep", 1);
            param1.AddNamedValue("Both", 2);
            param1.AddNamedValue("None", 3);
           


        }



        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh From Polyline Or Line", GH_ParamAccess.list);
            pManager.AddBrepParameter("Brep", "Brep", "Brep From Polyline Or Line", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The da object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            // These initial values only hold if GetData fails; an unwired input yields the default
            // registered with it.
            List<Curve> crv = new List<Curve>();
            int maxedge = 8;
            int merge = 2;
            bool flip = false;
            bool unweld = false;
            bool joint = false;
            bool cap = false;
            bool tonurbs = false;
            int mode = 0;

            da.GetDataList(0, crv);
            da.GetData(1, ref maxedge);
            da.GetData(2, ref merge);
            da.GetData(3, ref flip);
            da.GetData(4, ref unweld);
            da.GetData(5, ref joint);
            da.GetData(6, ref cap);
            da.GetData(7, ref tonurbs);
            da.GetData(8, ref mode);


            Mesh mPolyline = null;
            Mesh lineMesh = null;
            List<Mesh> polyLineMesh = new List<Mesh>();
            List<Mesh> newMesh = new List<Mesh>();
            List<Rhino.Geometry.Brep> brep = new List<Rhino.Geometry.Brep>();
            var mergemesh = new Mesh();

            List<Curve> linecurve = new List<Curve>();
            List<Curve> polycurve = new List<Curve>();


            // Any mode other than 0 or 1 shows "Both", even though only 2 actually runs both
            // branches.
            Message = "Both";

            if (mode == 1) Message = "From PyLine";
            if (mode == 0) Message = "From Line ";

            foreach (var item in crv)
            {
                // The full type name is compared as a string, so subclasses or other curve types
                // never count as polylines.
                string dd = item.GetType().ToString();

                // Only closed curves of the listed types go to the polyline branch; open polylines
                // and every other curve go to the line branch.
                if ((dd == "Rhino.Geometry.PolyCurve" || dd == "Rhino.Geometry.Polyline" || dd == "Rhino.Geometry.PolylineCurve") && item.IsClosed)
                    polycurve.Add(item);
                else linecurve.Add(item);
            }

            if ((mode == 0 || mode == 2) && linecurve.Count != 0)
            {
                // CreateFromLines takes an array, so the list is copied element by element.
                Curve[] curves = new Curve[linecurve.Count];
                for (int i = 0; i < linecurve.Count; i++)
                    curves[i] = linecurve[i];

                //call for LineMesh
                lineMesh = Rhino.Geometry.Mesh.CreateFromLines(curves, maxedge, 0.0001);

                // Null means the lines could not be meshed; nothing is then added for this branch.
                if (lineMesh != null)
                {
                    //fix normal
                    lineMesh.UnifyNormals();
                    // UnifyNormals makes face orientation consistent and RebuildNormals then
                    // recomputes face and vertex normals from it.
                    lineMesh.RebuildNormals();

                    newMesh.Add(lineMesh);
                }
            }





            if ((mode == 1 || mode == 2) && polycurve.Count != 0)
            {
                // Each closed curve is converted with a 1e-6 tolerance, so arc segments of a
                // PolyCurve become dense polylines while straight segments keep their corners.
                foreach (var item in polycurve)
                {
                    //make pCurve to polyline and make mesh
                    PolylineCurve pCrv = item.ToPolyline(0.000001, 0.000001, 0, 0);
                    Rhino.Geometry.Polyline polyline = pCrv.ToPolyline();
                    mPolyline = Rhino.Geometry.Mesh.CreateFromClosedPolyline(polyline);
                    // A polyline that cannot be meshed is skipped silently and the loop goes on
                    // with the next one.
                    if (mPolyline == null) continue;

                    //fix normal
                    mPolyline.UnifyNormals();
                    mPolyline.RebuildNormals();

                    polyLineMesh.Add(mPolyline);

                    // With joint set, every polyline mesh is also appended into one shared mesh,
                    // which replaces the separate meshes in the output below; the line mesh is
                    // never joined in.
                    if (joint) mergemesh.Append(mPolyline);
                }


                if (!joint) newMesh.AddRange(polyLineMesh);
                else
                    newMesh.Add(mergemesh);



            }

            //fix mesh
            for (int i = 0; i < newMesh.Count; i++)

            {

                // The steps run in this order on each mesh, so holes filled here are also flipped
                // and merged by the later steps.
                if (cap)
                {
                    newMesh[i].FillHoles();
                    newMesh[i].RebuildNormals();
                }
                // All four flags are set: vertex normals, face normals, face orientation and ngons
                // are all reversed.
                if (flip) newMesh[i].Flip(true, true, true, true);
                // Merging uses the document's angle tolerance, so the result depends on the open
                // Rhino document's settings.
                if (merge == 0 || merge == 2) newMesh[i].MergeAllCoplanarFaces(DocumentAngleTolerance());
                if (unweld)
                {
                    // Splits shared vertices wherever adjacent faces meet at more than 30 degrees;
                    // true lets vertex normals be changed.
                    newMesh[i].Unweld(RhinoMath.ToRadians(30), true);
                    newMesh[i].ExplodeAtUnweldedEdges();
                }
                // A final normal pass restores consistent orientation after the flip, merge and
                // unweld steps.
                newMesh[i].UnifyNormals();
                newMesh[i].RebuildNormals();
            }





            // Meshes are output before any Brep work, so the MToB and Brep merge settings never
            // change output 0.
            da.SetDataList(0, newMesh);


            //make brep from mesh;
            if (tonurbs)
            {
                // Trimmed conversion gives one Brep face per mesh face, e.g. a 4-face mesh becomes
                // a 4-face Brep.
                for (int j = 0; j < newMesh.Count; j++)
                    brep.Add(Rhino.Geometry.Brep.CreateFromMesh(newMesh[j], true));

                // Breps that share edges within document tolerance are joined, so adjacent
                // polyline meshes can come out as one Brep.
                Rhino.Geometry.Brep[] joinedBreps = Rhino.Geometry.Brep.JoinBreps(brep, DocumentTolerance());


                // Brep face merging only happens for merge values 1 or 2.
                if (merge == 1 || merge == 2)
                {
                    for (int i = 0; i < joinedBreps.Length; i++)
                        joinedBreps[i].MergeCoplanarFaces(DocumentAngleTolerance());
                }

                // When MToB is false this output is never set and stays empty.
                da.SetDataList(1, joinedBreps);
            }
        }



        #region cool stuffs
        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.Mesh_from_polyLine;


            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("25B7970E-3783-47FA-A46C-9EFAA749AA6F"); }
        }
        #endregion
    }
}
