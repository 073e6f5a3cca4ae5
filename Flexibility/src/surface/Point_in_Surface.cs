/*
 * Grasshopper component that classifies a point against the first face of a Brep. The point is
 * projected to its closest spot on that face, and a plane is built there from the face normal. The
 * joined boundary edges are then tested for containment of the point in that plane. It outputs a
 * Boolean for inside, the raw containment result, and a fixed text holding C# code for similar
 * steps.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.surface
{
    public class Point_in_Surface : GH_Component
    {
        public Point_in_Surface() : base("Point in Surface", "Point in Surface", "Flexibility\n\f Point in Surface?", "Flexibility", "Surface") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "Surface", "Surface", GH_ParamAccess.item);
            pManager.AddPointParameter("Point", "Pt", "Point", GH_ParamAccess.item);
            // The default tolerance follows the active document's absolute tolerance.
            pManager.AddNumberParameter("Tolerance", "tol", "Tolerance", GH_ParamAccess.item, GH_Component.DocumentTolerance());
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Result", "R,", "Result if true inside else outside or Conicident", GH_ParamAccess.item);
            pManager.AddIntegerParameter("r", "r", "\n\f Inside=1\n\f Conicident=3,\n\f Outside=2", GH_ParamAccess.item);
            pManager.AddTextParameter("Code", "code", "C#Code", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Brep item = null;
            var pt = Point3d.Unset;
            var tol = 0.00001;
            da.GetData(0, ref item);
            da.GetData(1, ref pt);
            da.GetData(2, ref tol);
            var p = Plane.Unset;
            double u;
            double v;
            // Only face 0 is used, so a multi-face Brep is judged by its first face alone.
            var surface = item.Faces[0].DuplicateSurface();
            surface.ClosestPoint(pt, out u, out v);
            var point = surface.PointAt(u, v);
            var normal = surface.NormalAt(u, v);
            // This plane sits at the closest point and is normal to the face there; Contains
            // evaluates both the point and the boundary curve in it.
            var plane = new Plane(point, normal);
            // All Brep edges are joined and only the first joined curve is tested, so any other
            // loops play no part.
            var crv = Curve.JoinCurves(item.Edges)[0];
            // Coincident and Outside both give false here. Output 1 keeps the distinction, with
            // Inside=1, Outside=2 and Coincident=3 as its parameter description states.
            var A = crv.Contains(pt, plane, tol) == PointContainment.Inside;
            da.SetData(0, A);
            da.SetData(1, crv.Contains(pt, plane, tol));
            // This is text only and is never run; it reads a Surface rather than a Brep and
            // converts it to reach the edges.
            var script = "\r\n            Surface item = null;\r\n            Point3d pt= Point3d.Unset;\r\n            double tol = 0.00001;\r\n            da.GetData(0, ref item);\r\n            da.GetData(1, ref pt);\r\n            da.GetData(2, ref tol);\r\n            Plane p = Plane.Unset;\r\n            double u;\r\n            double v;\r\n            item.ClosestPoint(pt, out u, out v);\r\n            Point3d point = item.PointAt(u, v);\r\n            Vector3d normal = item.NormalAt(u, v);\r\n            Plane plane = new Plane(point, normal);\r\n            Curve crv = NurbsCurve.JoinCurves((Brep.TryConvertBrep(item).Edges))[0];\r\n           \r\n            bool A = crv.Contains(pt, plane, tol) == PointContainment.Inside;\r\n            da.SetData(0, A);\r\n            da.SetData(1, crv.Contains(pt, plane, tol));";
            da.SetData(2, script);
        }

        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.ptinSrf;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("CB2904C7-0314-4D5B-B417-173A8DFB97F1");
            }
        }
    }
}
