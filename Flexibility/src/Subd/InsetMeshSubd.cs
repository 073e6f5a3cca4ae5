using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Flexibility.Subd
{
    /// <summary>
    /// Grasshopper component that insets each mesh face into a frame ring and an optional centre
    /// panel. Output is mesh or SubD.
    /// </summary>
    public class InsetMeshSubD : GH_Component
    {
        public InsetMeshSubD()
          : base("InsetMeshOrSubD", "InsetMeshSubd",
              "Flexibility\n\u000c InsetMesh Or ASubD",
              "Flexibility", "SubD")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);
            pManager.AddNumberParameter("dist", "dist", "dist if 0 Or 1  and mode==1or2or3 doesnt Offset",
                GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("join", "join", "join?", GH_ParamAccess.item, true);
            pManager.AddNumberParameter("tolerance", "tol", "tolerance", GH_ParamAccess.item, DocumentTolerance());
            pManager.AddIntegerParameter("mode", "mode", "0=Offset/1=scale/2=AvrageEdge/3=AvrageVertex", GH_ParamAccess.item, 2);
            pManager.AddBooleanParameter("SubD?", "subd?", "subd true for mesh or subD input and will output ASubD", GH_ParamAccess.item, true);
            pManager.AddIntegerParameter("index", "Inx", "Index faces to Subd if null All faces will Inset by List Of dist", GH_ParamAccess.list);
            Param_Integer param = (Param_Integer)pManager[4];
            param.AddNamedValue("#0=Offset ", 0);
            param.AddNamedValue("#1=scale ", 1);
            param.AddNamedValue("#2=AvrageEdg ", 2);
            param.AddNamedValue("#3=AvrageVertex ", 3);
            pManager[6].Optional = true;
            pManager.AddBooleanParameter("Panelmode", "P mode", "Panelmode if true panel inset Available and \n false olny inset panel Available and Algorithm faster ", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // outputs for inset panel and inset frame
            pManager.AddGeometryParameter("Frame ", "F", "Frame ", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Panel ", "P ", "Panel", GH_ParamAccess.list);
        }

        /// <summary>
        /// Each face becomes a closed polyline. Selected faces with a valid distance get an inner
        /// polyline, and quads join each outer edge to the matching inner edge. Other faces pass
        /// through unchanged.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Mesh mesh = new Mesh();
            List<double> ll = new List<double>();
            bool join = true;
            double tolerance = .001;
            int mm = 2;
            List<int> index = new List<int>();
            bool SubdOuput = false;
            bool panelMode = false;
            // get input
            da.GetData(0, ref mesh);
            da.GetDataList(1, ll);
            da.GetData(2, ref join);
            da.GetData(3, ref tolerance);
            da.GetData(4, ref mm);
            da.GetData(5, ref SubdOuput);
            da.GetDataList(6, index);
            da.GetData(7, ref panelMode);
            // Splits edges where faces meet at more than 90 degrees, so those faces no longer
            // share vertices. This acts on a copy of the input mesh.
            mesh = mesh.DuplicateMesh();
            mesh.Unweld(Rhino.RhinoMath.ToRadians(90), true);
            // point3d to move and normel to move towards

            List<Mesh> meshFrame = new List<Mesh>();

            List<Mesh> MeshPanel = new List<Mesh>();

            if (SubdOuput) Message = "SubD Output";
            if (!SubdOuput) Message = "Mesh Output";
            Mesh frameToRender = new Mesh();
            Point3d pt;
            Vector3d n;
            List<Curve> crvs = new List<Curve>();
            List<int> rightNombers = new List<int>();
            if (mesh != null)
            {
                Mesh m = mesh.Duplicate() as Mesh;
                crvs = MeshToPoly(mesh: m).ToList(); // breake input mesh to a series of polyline
                // Without index input, every face is inset. With it, only the listed face indices
                // are.
                if (!da.GetDataList(6, index))
                {
                    for (int i = 0; i < crvs.Count; i++)
                    {
                        rightNombers.Add(i);
                    }
                }
                else { rightNombers = index.ToList(); }
                int variable = 0;
                for (int i = 0; i < crvs.Count; i++)
                {
                    pl.DeFace(mesh, i, out pt, out n); //    put vertex faces inlist and output plane nommel to that plane
                    DataTree<Point3d> triangleToQuad = new DataTree<Point3d>();
                    // selecting a number to offset if we have numberlist of offsets we need this 
                    variable = i < ll.Count ? i : ll.Count - 1;
                    Curve[] cc = new Curve[30];
                    Polyline centralP = null; // we need the inset panel polyline for both mesh and subd output out this variable allways gives that out ;)
                    // Modes 1 to 3 inset only when the distance is strictly between 0 and 1. Mode
                    // 0 insets with any distance. Either way, the face must be selected.
                    if (ll[variable] < 1.0 && ll[variable] != 0.0 && ll[variable] > 0.0 && rightNombers.Contains(i) || mm == 0 && rightNombers.Contains(i)) //selecting the face i offset or not if not outout planer mesh
                    {
                        // we have different inset methods here user can select 
                        if (mm == 0)
                        {
                            cc = crvs[i].Offset(pt, n, ll[variable], tolerance, CurveOffsetCornerStyle.Sharp);
                            if (cc == null || cc.Length == 0)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Offset failed for face " + i);
                                Mesh failed = mesh.DuplicateMesh().Faces.ExtractFaces(new List<int> { i });
                                meshFrame.Add(failed);
                                frameToRender.Append(failed);
                                continue;
                            }
                            centralP = cc[0].topoly(); // output central panel
                        }
                        else if (mm == 1)
                        {
                            // scale will be different from method above we use curve here for main methods above we use polylines the reason is the rebuild better than polyline for scaling
                            Transform scale = Transform.Scale(pt, ll[variable]);
                            Curve crv = crvs[i].DuplicateCurve();
                            crv.Transform(scale);
                            centralP = crv.topoly();
                        }
                        else if (mm >= 2)
                        {
                            Polyline polyline0 = crvs[i].topoly();
                            Point3d pt0 = polyline0.CenterPoint();
                            List<Point3d> pts0 = new List<Point3d>();
                            if (mm == 2)
                            {
                                centralP = avg.AvragePointOffset(polyline0, ll[variable],
                        pt0);
                            }
                            else
                            {
                                for (int j = 0; j < polyline0.Count; j++)
                                {
                                    pts0.Add(polyline0[j]);
                                }
                                // for now it works with a varation but average edge work better makes nicer shape for this

                                centralP = avg.AvragePointOffset(polyline0, ll[variable],
                            avg.avragepoint(pts0)); //3 good result for this
                            }

                        }

                        List<Point3d> ToClose = new List<Point3d>();
                        Polyline surfacePolyline = crvs[i].topoly();
                        if (panelMode)
                        {
                            if (centralP.IsClosed)
                            {
                                {
                                    for (int j = 0; j < centralP.Count; j++)
                                    {
                                        ToClose.Add(centralP[j]);
                                    }
                                    // The first point is repeated so the panel point list is
                                    // closed.
                                    ToClose.Add(centralP[0]);
                                    Mesh panel_0 = new Mesh();
                                    // A closed triangle has 4 points and a closed quad has 5. Both
                                    // become one mesh face; larger polygons go to the patch below.
                                    if (centralP.Count < 6)
                                    {
                                        panel_0.Vertices.AddVertices(ToClose);
                                        // With 5 points, indices 0 to 3 are the four quad corners,
                                        // and index 4 repeats index 0.
                                        if (centralP.Count >= 5)
                                            panel_0.Faces.AddFace(0, 1, 2, 3);
                                        else panel_0.Faces.AddFace(0, 1, 2);
                                        panel_0.UnifyNormals();
                                        panel_0.RebuildNormals();
                                        MeshPanel.Add(panel_0);
                                    }
                                    // the reason that we need this method is that it does the complex mesh or polyline like star polyline or complex mesh Wells consider this method have some error some times 
                                    if (centralP.Count >= 6 || centralP.IsClosed == false)
                                    {


                                        Polyline plToClose = new Polyline(ToClose);
                                        Mesh panel1 = Mesh.CreatePatch(plToClose, DocumentAngleTolerance(), null, null, null, null, true, 5);
                                        MeshPanel.Add(panel1);
                                    }

                                }
                            }
                        }

                        Mesh mesh1 = new Mesh();
                        // re MakeShape out local poly to mesh frames
                        for (int j = 0; j < surfacePolyline.SegmentCount; j++)
                        {
                            // A weird problem with subdiv when we make mesh usually subdiv want to have control points next to each other but in some cases it jus not work i fix it with this part of code that rebuild polyline in srf of subd shape mesh
                            NurbsCurve curve = surfacePolyline.SegmentAt(j).ToNurbsCurve();
                            rp.ReparametrizeCurve(curve);
                            GH_Path path = new GH_Path(j);
                            triangleToQuad.Add(curve.PointAt(0), path);
                            triangleToQuad.Add(curve.PointAt(1), path);
                            curve = centralP.SegmentAt(j).ToNurbsCurve();
                            rp.ReparametrizeCurve(curve);
                            // The inner points are added in reverse so the quad winds around its
                            // border without crossing itself.
                            triangleToQuad.Add(curve.PointAt(1), path);
                            triangleToQuad.Add(curve.PointAt(0), path);
                            Mesh meshpp = new Mesh();
                            meshpp.Vertices.AddVertices(triangleToQuad.Branch(j));
                            meshpp.Faces.AddFace(0, 1, 2, 3);
                            meshpp.UnifyNormals();
                            meshpp.RebuildNormals();
                            mesh1.Append(meshpp);
                        }
                        meshFrame.Add(mesh1);
                        frameToRender.Append(mesh1);
                    }
                    else // if this face is out of list we got mesh planer 
                    {
                        // An unselected or non-inset face is copied out as its own single-face
                        // mesh, so it still appears in the frame output.
                        List<int> a = new List<int> { i };
                        Mesh mm0 = mesh.DuplicateMesh();
                        Mesh oo = mm0.Faces.ExtractFaces(a);
                        meshFrame.Add(oo);
                        frameToRender.Append(oo);
                    }
                }

                if (!SubdOuput)
                {
                    da.SetDataList(1, MeshPanel);
                    // With join on, output 0 is one combined mesh. Otherwise it is one mesh per
                    // face.
                    if (join)
                    {
                        frameToRender.UnifyNormals();
                        frameToRender.RebuildNormals();
                        da.SetData(0, frameToRender);

                    }
                    else
                    {
                        da.SetDataList(0, meshFrame);
                    }

                }
                if (SubdOuput)
                {
                    if (panelMode)
                    {
                        List<SubD> subds = new List<SubD>();
                        // Each panel becomes its own SubD; the list is set once after the loop.
                        foreach (var item in MeshPanel)
                        {
                            subds.Add(SubD.CreateFromMesh(item));

                        }
                        da.SetDataList(1, subds);
                    }
                    frameToRender.UnifyNormals();
                    frameToRender.RebuildNormals();
                    // The whole frame is always output as one SubD in this mode, whatever the join
                    // setting.
                    da.SetData(0, SubD.CreateFromMesh(frameToRender));
                }
            }
        }

        // the method that convert mesh to polyline 
        private List<Curve> MeshToPoly(Mesh mesh)
        {
            var edges = new Curve[mesh.Faces.Count];
            // Each iteration writes only its own slot, so the parallel loop needs no locking and
            // keeps face order.
            Parallel.For(0, edges.Length, i =>
            {
                var f = mesh.Faces[i];
                // Each face becomes a closed polyline that repeats its first vertex: 5 points for
                // a quad, 4 for a triangle.
                var pl = f.IsQuad
                ? new PolylineCurve(new Point3d[] { mesh.Vertices.Point3dAt(f.A),
                                                    mesh.Vertices.Point3dAt(f.B),
                                                    mesh.Vertices.Point3dAt(f.C),
                                                    mesh.Vertices.Point3dAt(f.D),
                                                    mesh.Vertices.Point3dAt(f.A) })
                : new PolylineCurve(new Point3d[] { mesh.Vertices.Point3dAt(f.A),
                                                    mesh.Vertices.Point3dAt(f.B),
                                                    mesh.Vertices.Point3dAt(f.C),
                                                    mesh.Vertices.Point3dAt(f.A) });
                edges[i] = pl;
            });
            return edges.ToList();
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.insetSubD;

        public override GH_Exposure Exposure => GH_Exposure.octonary;
        public override Guid ComponentGuid
        {
            get { return new Guid("976A59C0-45E9-4185-BE33-163242A2E985"); }
        }


    }



    internal class Public
    {
        public Public()
        {
        }
    }
}
