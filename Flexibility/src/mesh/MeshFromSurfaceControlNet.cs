/*
 * Grasshopper component that builds a mesh from a surface's control net. By the mode input it
 * outputs the mesh whole, one mesh per face, one joined boundary curve per face, or one Brep per
 * face. Modes 1 to 3 all work from the same per-face list, which is built on every solve whatever
 * the mode. The component Message shows the mode that ran.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using Flexibility.Properties;

namespace Flexibility.mesh
{
    public class MeshFromSurfaceControlNet : GH_Component
    {
        public MeshFromSurfaceControlNet()
          : base("Mesh From Surface Control Net", "MeshFromSrfNet",
              "Flexibility\n\u000C Created Mesh From Surface Control Net", "Flexibility", "Mesh")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "Srf", "Surface", GH_ParamAccess.item);
            pManager.AddIntegerParameter("mode", "m", "mode", GH_ParamAccess.item, 0);
            
            ((Param_Integer)pManager[1]).AddNamedValue("Mesh", 0);
            ((Param_Integer)pManager[1]).AddNamedValue(" Mesh faces", 1);
            ((Param_Integer)pManager[1]).AddNamedValue("Polyline Mesh", 2);
            ((Param_Integer)pManager[1]).AddNamedValue("Surface Panel", 3);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Mesh or PolylineMesh", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Surface input = null;
            var type = 2;
            da.GetData(0, ref input);
            da.GetData(1, ref type);

            var mesh = Mesh.CreateFromSurfaceControlNet(input);

            var breps = new List<Brep>();
            if (type == 0)
                da.SetData(0, mesh);
            // Set on every solve; modes 1 to 3 overwrite it below.
            Message = " Mesh";
            //

            var mymesh = mesh.DuplicateMesh();
            var meshcollection = new List<Mesh>();
            var which = new List<int> {0};
            // ExtractFaces removes the listed faces from mymesh and returns them as a new mesh, so
            // taking index 0 once per face of the original peels the copy apart face by face: with
            // 6 faces, six calls each take whichever face is now first.
            for (var i = 0; i < mesh.Faces.Count; i++)
                meshcollection.Add(mymesh.Faces.ExtractFaces(which));

            if(type ==1)
                        {
                            da.SetDataList(0, meshcollection);
                            Message = " Mesh faces ";
                            Message = "Mesh faces";
                        }
            //
            if (type == 2)
            {
                var Templist = new List<Curve>();
                var templist2 = new List<Curve>();
                foreach (var createmesh in meshcollection)
                {
                    // Each extracted mesh has a single face, so its topology edges 0 to 3 (0 to 2
                    // for a triangle) are that face's sides, and joining them gives one closed
                    // curve.
                    for (var i = 0; i < (createmesh.Faces[0].IsQuad ? 4 : 3); i++)
                        Templist.Add(createmesh.TopologyEdges.EdgeLine(i).ToNurbsCurve());

                    templist2.Add(Curve.JoinCurves(Templist)[0]);
                    Templist.Clear();
                }

                da.SetDataList(0, templist2);
                Message = "Polyline Mesh";
            }

            if (type > 2)
            {
                //
                foreach (var createmesh in meshcollection)
                {
                    // The true argument asks for trimmed triangles, so triangular faces become
                    // trimmed surfaces.
                    breps.Add(Brep.CreateFromMesh(createmesh, true));
                }

                da.SetDataList(0, breps);
                Message = "Surface Panel";
            }
        }

        protected override System.Drawing.Bitmap Icon => Resources.control_polygon;

        public override Guid ComponentGuid => new Guid("10B81177-D3E5-4894-ADA5-C30422D876B9");



    }
}
