/*
 * Turns each face of a mesh into an inset frame, and optionally into an inset panel.
 * Avg.MeshToPoly converts each face into a closed polyline. SolveInstance copies each polyline and
 * scales the copy about its center. Because list indices and vertex order are kept, the original
 * and scaled polylines pair up segment by segment. Each pair of matching segments is joined into
 * one quad, and all quads go into the frame mesh. When the optional boolean is supplied and true,
 * the scaled polylines are also meshed into the panel output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Flexibility.Panel;

namespace Flexibility.Panel

{
    public class Inset_Mesh : GH_Component

    {
        /// <summary>
        /// Initializes a new instance of the Inset_Mesh class.
        /// </summary>
        public Inset_Mesh()
          : base("Inset Mesh", "Inset Mesh",
              "Flexibility\n\f Inset Mesh",
              "Flexibility", "Panel")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "mesh", "Mesh", GH_ParamAccess.item);
            // Despite its label, this value is a scale factor, not a distance: the default 0.85
            // keeps 85% of each face's size about its center, and values above 1 enlarge it.
            pManager.AddNumberParameter("Distance", "dist", "Distance", GH_ParamAccess.item, 0.85);
            pManager.AddBooleanParameter("Panel?", "P?", "if true(Panel+ frame output ) \nelse only frame(faster)", GH_ParamAccess.item);
            pManager[2].Optional = true;

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("frame","frame","frame Mesh",GH_ParamAccess.item);
            pManager.AddMeshParameter("Panel","Panel", "Panel Mesh", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Mesh msh = null;
            // 2.5555 only survives if input 1 yields no data.
            double dist = 2.5555;
            bool p = false;
            da.GetData(0, ref msh);
            da.GetData(1, ref dist);

            // GetData returns false when the optional input gives nothing, so panels are built
            // only when a value was supplied and that value is true.
            bool isPanel = da.GetData(2, ref p);

            List<Polyline> plnInsetList = new List<Polyline>();
            // There is one polyline per face, in face-index order, so index p1 in plnlist and
            // plnInsetList refers to the same face.
            List<Polyline> plnlist = avg.MeshToPoly(msh).ToList();

            foreach (Polyline pln in plnlist)
            {
                Point3d centerPt = pln.CenterPoint();
                // Example: a unit square centered at the origin, scaled with dist 0.85, becomes a
                // square of side 0.85 with the same center.
                Transform xShrink = Transform.Scale(centerPt,dist);
                // The copy keeps the original for the outer edge, and its unchanged vertex order
                // makes segment s of both polylines correspond.
                Polyline pln2 = pln.Duplicate();
                pln2.Transform(xShrink);
                plnInsetList.Add(pln2);
            }

            MeshingParameters meshingParams = new MeshingParameters(0.0,10);
            Mesh frmBase = new Mesh();
            Mesh panel = new Mesh();

            for (int p1 = 0; p1 < plnlist.Count; p1++)
            {
                if (p&&isPanel)
                {
                    
                    // The panel is built from the inset outline only; the tiny tolerance merges
                    // coplanar triangles of a planar face back into one face.
                    Mesh panelPart = Mesh.CreateFromClosedPolyline(plnInsetList[p1]);
                    panelPart.MergeAllCoplanarFaces(0.0000001);
                    panel.Append(panelPart);
                }
                // A closed polyline from a quad face has 4 segments and one from a triangle has 3,
                // so each face gives 4 or 3 frame quads.
                for (int s = 0; s < plnlist[p1].SegmentCount; s++)
                {
                    Mesh mshpart = new Mesh();
                    
                    List<Point3d> pts = new List<Point3d>();
                    // The corners are outer start, outer end, inner end, inner start, giving a
                    // non-crossing loop. For a unit square with dist 0.85 each quad is a trapezoid
                    // strip 0.075 wide.
                    pts.Add(plnlist[p1].SegmentAt(s).PointAt(0.0));
                    pts.Add(plnlist[p1].SegmentAt(s).PointAt(1.0));
                    pts.Add(plnInsetList[p1].SegmentAt(s).PointAt(1.0));
                    pts.Add(plnInsetList[p1].SegmentAt(s).PointAt(0.0));

                    mshpart.Vertices.AddVertices(pts);
                    mshpart.Faces.AddFace(0,1,2,3);
                    frmBase.Append(mshpart);
                } 
            }

            // When panels were not requested, the panel output is an empty mesh.
            da.SetData(0, new GH_Mesh(frmBase));
            da.SetData(1, new GH_Mesh(panel));

        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.insetMesh;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("48897CA0-F87E-444E-96D7-7C7271E725B2"); }
        }
        public static class avg
        {
            /// <summary>
            /// Returns an array the same length as mesh.Faces, whose entry i is face i's outline as
            /// a closed polyline.
            /// </summary>
            public static Polyline[] MeshToPoly(Mesh mesh)
            {
                Polyline[] arrPolylines = new Polyline[mesh.Faces.Count];

                for (int i = 0; i < arrPolylines.Length; i++)
                {
                    MeshFace f = mesh.Faces[i];
                    Polyline pln;
                    if (f.IsQuad)
                    {
                        // The first vertex A is repeated at the end to close the loop, giving 5
                        // points for a quad and 4 for a triangle.
                        pln = new Polyline(new Point3d[] { mesh.Vertices.Point3dAt(f.A), mesh.Vertices.Point3dAt(f.B), mesh.Vertices.Point3dAt(f.C), mesh.Vertices.Point3dAt(f.D), mesh.Vertices.Point3dAt(f.A) });

                    }
                    else
                    {
                        pln = new Polyline(new Point3d[] { mesh.Vertices.Point3dAt(f.A), mesh.Vertices.Point3dAt(f.B), mesh.Vertices.Point3dAt(f.C), mesh.Vertices.Point3dAt(f.A) });
                    }
                    arrPolylines[i] = pln;

                }

                return arrPolylines;
            }


        }
    }
}
