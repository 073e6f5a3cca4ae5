/*
 * Turns each face of a mesh into a frame of quads around a shrunken copy of the face's outline,
 * and can also build a panel that fills that inner outline. SolveInstance first splits the input
 * into one single-face mesh per face and joins each face's edges into a closed border curve. For
 * each border it builds the inner outline by offset, by scale or by one of two averaging calls, as
 * chosen by the mode input. Faces that are not selected, or whose distance is outside the range
 * for the mode, pass through unchanged. Frames and panels are returned as meshes, or as SubDs when
 * the SubD flag is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;

namespace Flexibility.Gh.Subd
{
    public class InsetMeshSubD : GH_Component
    {
        public InsetMeshSubD()
          : base("InsetMeshOrSubD", "InsetMeshSubd",
              "Flexibility.Gh\n\f InsetMesh Or SubD",
              "Flexibility.Gh", "SubD")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.item);
            pManager.AddNumberParameter("dist", "dist", "dist if 0 Or 1  and mode==1or2or3 doesnt Offset", GH_ParamAccess.list,0.5);
            pManager.AddBooleanParameter("join", "join", "join?", GH_ParamAccess.item,true);
            pManager.AddNumberParameter("tolerance", "tol", "tolerance", GH_ParamAccess.item, DocumentTolerance());
            pManager.AddIntegerParameter("mode", "mode", "0=Offset/1=scale/2=AvrageEdge/3=AvrageVertex", GH_ParamAccess.item, 2);
            pManager.AddBooleanParameter("SubD?", "subd?", "subd true for mesh or subD input and will output SubD", GH_ParamAccess.item, true);
            pManager.AddIntegerParameter("index", "Index", "Index faces to Subd if null All faces will Inset by List Of dist", GH_ParamAccess.list);
            // The mode input is the fifth one registered, so it sits at index 4. The named values
            // give that integer input a picker for the four modes.
            var param = pManager[4] as Param_Integer;
            param.AddNamedValue("#0=Offset ", 0);
            param.AddNamedValue("#1=scale ", 1);
            param.AddNamedValue("#2=AvrageEdg ", 2);
            param.AddNamedValue("#3=AvrageVertex ", 3);
            // The face index list may be left empty, and SolveInstance then treats every face as
            // selected.
            pManager[6].Optional = true;
            // Panelmode is registered last, so SolveInstance reads it from index 7, after the
            // optional index input.
            pManager.AddBooleanParameter("Panelmode", "Panelmode", "Panelmode if true panel inset Available and \n false olny inset panel Available and Algorithm faster ", GH_ParamAccess.item, false);
        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Frame ", "Frame ", "Frame ", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Panel ", "Panel ", "Panel", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Mesh mesh1 = new Mesh();
            List<double> dist = new List<double>();
            bool join = true;
            double tolerance = 0.001;
            int mode = 2;
            List<int> index_list = new List<int>();
            bool subdOrMesh = false;
            bool modepanel = false;

            da.GetData(0, ref mesh1);
            da.GetDataList(1, dist);
            da.GetData(2, ref join);
            da.GetData(3, ref tolerance);
            da.GetData(4, ref mode);
            da.GetData(5, ref subdOrMesh);
            da.GetDataList(6, index_list);
            da.GetData(7, ref modepanel);

            // Faces whose normals differ by a right angle or more get separate vertices along
            // their shared edge, and the normals are updated.
            mesh1.Unweld(Math.PI * 0.5, true);


            List<Mesh> listpanel = new List<Mesh>();
            List<Mesh> listpanelsubd = new List<Mesh>();
            Mesh joinedmesh = new Mesh();

            Message = "SubD Output";
            if (subdOrMesh == false) Message = "Mesh Output";

            Point3d center1; Vector3d normal1;
            List<Curve> Border = new List<Curve>(); List<int> index2dex = new List<int>() { 0 };
            List<int> FaceList = new List<int>();
            List<Mesh> facelist = new List<Mesh>();
            List<Curve> faceline1 = new List<Curve>();
            List<Curve> faceline2 = new List<Curve>();
            List<int> facelistIndex1 = new List<int>();
            int num2;


            if (mesh1 != null)
            {
                // ExtractFaces removes the faces it returns from the mesh it is called on, so a
                // duplicate is used up here and mesh1 stays whole. Extracting index 0 on each pass
                // takes the next face still left, which gives one single-face mesh per original
                // face, in order.
                Mesh copy = mesh1.Duplicate() as Mesh;
                for (int i2 = 0; i2 < mesh1.Faces.Count; i2++)
                {
                    facelist.Add(copy.Faces.ExtractFaces(index2dex));
                }
                foreach (Mesh face in facelist.ToList())
                {
                    // A single-face mesh has three topology edges for a triangle and four for a
                    // quad. Joining their lines gives the face's closed border, and faceline2 is
                    // cleared so the next face starts from an empty list.
                    for (int k2 = 0; k2 < (face.Faces[0].IsQuad ? 4 : 3); k2++)
                        faceline2.Add(face.TopologyEdges.EdgeLine(k2).ToNurbsCurve());
                    faceline1.Add(Curve.JoinCurves(faceline2)[0]);
                    faceline2.Clear();
                }
                Border = faceline1.ToList();
            }


            // The index input is read a second time here. When nothing is supplied, every border
            // index from 0 to Border.Count-1 is selected.
            if (!da.GetDataList(6, FaceList))
            {
                for (int k1 = 0; k1 < Border.Count; k1++) facelistIndex1.Add(k1);
            }
            else facelistIndex1 = FaceList.ToList();

            num2 = 0;

            for (int j1 = 0; j1 < Border.Count; j1++)
            {
                // center1 and normal1 from this call set the plane for the mode 0 offset and the
                // centre for the mode 1 scale.
                pl.DeFace(mesh1, j1, out center1, out normal1);
                DataTree<Point3d> quadpoints = new DataTree<Point3d>();

                // Each face uses the distance at its own index, and when there are fewer distances
                // than faces the last one is reused. For example, distances {0.2, 0.5} give face 4
                // the value 0.5.
                num2 = j1 < dist.Count ? j1 : dist.Count - 1;
                Curve[] off = new Curve[30];
                Polyline offsetcurve = null;
                // Because && binds tighter than ||, a selected face is inset when its distance is
                // strictly between 0 and 1, or in mode 0 with any distance. For example, mode 1
                // with a distance of 0 or 1 leaves the face unchanged.
                if (dist[num2] < 1 && dist[num2] != 0 && dist[num2] > 0 && facelistIndex1.Contains(j1) || (mode == 0 && facelistIndex1.Contains(j1)))
                {
                    if (mode == 0)
                    {
                        // Offsets the border in the plane through center1 with normal normal1,
                        // keeping sharp corners.
                        off = Border[j1].Offset(center1, normal1, dist[num2], tolerance, CurveOffsetCornerStyle.Sharp);
                        if (off == null || off.Length == 0)
                        {
                            // When the offset fails, the original face is kept in both frame
                            // collections, so that face still appears in the result.
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Offset failed for face " + j1 + "; face kept unchanged.");
                            Mesh kept = mesh1.DuplicateMesh().Faces.ExtractFaces(new List<int>() { j1 });
                            listpanel.Add(kept);
                            joinedmesh.Append(kept);
                            continue;
                        }
                        offsetcurve = pl.topoly(off[0]);     
                    }
                    else if (mode == 1)
                    {
                        // Scaling the border about center1 moves each corner toward that point.
                        // For example, a distance of 0.5 puts each corner halfway to the centre.
                        Transform transform2 = Transform.Scale(center1, dist[num2]);
                        Curve copy2 = Border[j1].DuplicateCurve();
                        copy2.Transform(transform2);
                        offsetcurve = pl.topoly(copy2);
                    }
                    else if (mode >= 2)
                    {
                        // Mode 2 passes the polyline's CenterPoint as the reference point. Mode 3
                        // passes what avg.avragepoint returns for all of the polyline's stored
                        // points.
                        Polyline polyline2 = pl.topoly(Border[j1]);
                        Point3d point = polyline2.CenterPoint();
                        List<Point3d> points3 = new List<Point3d>();
                        if (mode == 2)
                        {
                             offsetcurve = avg.AvragePointOffset(polyline2, dist[num2], point);
                        }
                        else
                        {
                            for (int k2 = 0; k2 < polyline2.Count; k2++) points3.Add(polyline2[k2]);
                            offsetcurve = avg.AvragePointOffset(polyline2, dist[num2], avg.avragepoint(points3));
                        }
                    }
                    
                    List<Point3d> offsetpoints = new List<Point3d>();
                    Polyline brep2 = pl.topoly(Border[j1]);

                    if (modepanel)
                    {

                        // A closed polyline repeats its first point, so Count is 4 for a triangle
                        // and 5 for a quad. offsetpoints gets one more copy of the first point
                        // before the panel is built.
                        if (offsetcurve.IsClosed)
                        {
                            for (int j2 = 0; j2 < offsetcurve.Count; j2++)
                            {
                                offsetpoints.Add(offsetcurve[j2]);
                            }
                            offsetpoints.Add(offsetcurve[0]);
                            Mesh mesh2 = new Mesh();
                            // Count 4 gives one triangle face (0,1,2) and Count 5 gives one quad
                            // face (0,1,2,3). The repeated closing points are added as vertices
                            // but no face uses them.
                            if (offsetcurve.Count < 6)
                            {

                                mesh2.Vertices.AddVertices(offsetpoints);
                                if (offsetcurve.Count < 5) mesh2.Faces.AddFace(0, 1, 2);
                                else mesh2.Faces.AddFace(0, 1, 2, 3);
                                mesh2.UnifyNormals();
                                mesh2.RebuildNormals();
                                listpanelsubd.Add(mesh2);
                            }

                            if (offsetcurve.Count > 5 || offsetcurve.IsClosed == false)
                            {
                                Polyline polypatch = new Polyline(offsetpoints);
                                // An outline with more than four corners is filled with a patch
                                // mesh bounded by the outline. The patch uses the document angle
                                // tolerance, trims back to the boundary and uses 5 divisions.
                                Mesh mpatch = Mesh.CreatePatch(polypatch, DocumentAngleTolerance(), null, null, null, null, true, 5);

                                listpanelsubd.Add(mpatch);
                            }

                        }
                    }

                    Mesh copy3 = new Mesh();
                    // Builds one quad per border segment from the border segment's ends at
                    // parameters 0 and 1 and the matching inner segment's ends in reverse order,
                    // so the four points run around the strip. A quad face gives four strips. This
                    // relies on the inner outline having the same segment order as the border.
                    for (int l1 = 0; l1 < brep2.SegmentCount; l1++)
                    {
                        NurbsCurve nurbsCurve = brep2.SegmentAt(l1).ToNurbsCurve();
                        rp.ReparametrizeCurve(nurbsCurve);
                        // Each segment gets its own branch of quadpoints, so Branch(l1) holds
                        // exactly the four corners of that strip.
                        GH_Path path = new GH_Path(l1);
                        quadpoints.Add(nurbsCurve.PointAt(0.0), path);
                        quadpoints.Add(nurbsCurve.PointAt(1.0), path);

                        nurbsCurve = offsetcurve.SegmentAt(l1).ToNurbsCurve();
                        rp.ReparametrizeCurve(nurbsCurve);
                        quadpoints.Add(nurbsCurve.PointAt(1.0), path);
                        quadpoints.Add(nurbsCurve.PointAt(0.0), path);
                        Mesh copy2 = new Mesh();
                        copy2.Vertices.AddVertices(quadpoints.Branch(l1));
                        copy2.Faces.AddFace(0, 1, 2, 3);
                        copy2.UnifyNormals();
                        copy2.RebuildNormals();
                        copy3.Append(copy2);
                    }
                    listpanel.Add(copy3);
                    joinedmesh.Append(copy3);
                }
                else
                {
                    // Unchanged faces are taken from a duplicate, so mesh1 keeps every face for
                    // the later indices.
                    List<int> facelistIndex2 = new List<int>() { j1 };
                    Mesh mesh3 = mesh1.DuplicateMesh();
                    Mesh item = mesh3.Faces.ExtractFaces(facelistIndex2);
                    listpanel.Add(item);
                    joinedmesh.Append(item);
                }
            }



            // For mesh output, panel meshes go to output 1. Frames go to output 0 either as one
            // joined mesh or as one mesh per face, depending on join.
            if (subdOrMesh == false)
            {
                da.SetDataList(1, listpanelsubd);
                if (join) { joinedmesh.UnifyNormals(); joinedmesh.RebuildNormals(); da.SetData(0, joinedmesh); }
                else { da.SetDataList(0, listpanel); }

            }

            // SubD output ignores join: the frames are always joined and converted as a single
            // SubD. Panels are converted only when Panelmode is on.
            if (subdOrMesh)
            {
                if (modepanel)
                {
                    List<SubD> subDs = new List<SubD>();
                    foreach (var panels in listpanelsubd)
                    {
                        subDs.Add(SubD.CreateFromMesh(panels));
                        da.SetDataList(1, subDs);
                    }
                    
                }
                joinedmesh.UnifyNormals(); joinedmesh.RebuildNormals();
                
                da.SetData(0, SubD.CreateFromMesh(joinedmesh));
            }
            

        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.insetSubD;
        public override GH_Exposure Exposure => GH_Exposure.septenary;

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("976A59C0-45E9-4185-BE33-163242A2E985");
            }
        }
    }
}
