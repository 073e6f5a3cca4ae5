/*
 * Morphs a piece of geometry along a direction until it lands on a base Brep, keeping its shape
 * rigid. SolveInstance turns the incoming Grasshopper value into Rhino geometry, and a nested
 * SpaceMorph moves each point by projecting it onto the base along the direction. The morpher's
 * constructor must be given the same geometry later passed to Morph, because it records that
 * geometry's extreme corner along the direction. MorphPoint then measures every point's offset
 * from that corner and adds it back to the point's projected hit, so the leading side sits on the
 * base and the rest keeps its height above it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;

using Grasshopper.Kernel.Types;
using System.Windows.Forms;
using Rhino;
using Rhino.Collections;
using Rhino.Geometry.Intersect;
using XForm = Rhino.Geometry.Transform;
using System.Drawing;

namespace Flexibility.Panel
{
    public class Directional_Morpher : GH_Component
    {
        public Directional_Morpher() : base("Directional Morpher", "DirectionalMorpher",
            "Flexibility\n\f Directional Morpher",
            "Flexibility", "Panel")
        {

        }

        /// <summary>
        /// secondary places the component in the second group of the Panel subcategory.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        /// <summary>Registers I/O parameters.</summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "Geo", "Geometry To Morph", GH_ParamAccess.item);
            pManager.AddBrepParameter("Base", "Base", "Base as Brep", GH_ParamAccess.item);
            // The default (0,0,-1) drops geometry straight down along world Z when nothing is
            // connected.
            pManager.AddVectorParameter("Dierection", "D", "Morph Dierection", GH_ParamAccess.item, new Vector3d(0,0,-1));
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Result","R","Result Morph", GH_ParamAccess.item);
        }
         protected override void SolveInstance ( IGH_DataAccess da )
        {
            GeometryBase baseGeom = null;
            IGH_GeometricGoo goo = null;
            if (da.GetData<IGH_GeometricGoo>(0, ref goo))
            {
            // Only the listed wrapper types are converted: circles, rectangles, arcs and lines
            // become NURBS curves and boxes and extrusions become Breps so SpaceMorph can deform
            // them; any other type leaves baseGeom null and no result is produced.
            switch (goo){
            case GH_Circle circle:
                baseGeom = circle.Value.ToNurbsCurve();break;
            case GH_Rectangle rect:
                baseGeom = rect.Value.ToNurbsCurve();break;
            case GH_Arc arc:
                baseGeom = arc.Value.ToNurbsCurve();break;
            case GH_Line line:
                baseGeom = line.Value.ToNurbsCurve();break;
            case GH_Box box:
                baseGeom = box.Value.ToBrep();break;
            case GH_Surface surface:
                baseGeom = surface.Value;break;
            case GH_Point point:
                baseGeom = new Rhino.Geometry.Point(point.Value);break;;
            case GH_Curve curve:
                baseGeom = curve.Value;break;
            case GH_Mesh mesh:
                baseGeom = mesh.Value;break;
            case GH_Brep brep:
                baseGeom = brep.Value;break;
            case GH_SubD subd:
                baseGeom = subd.Value;break;
            case GH_Extrusion extrusion:
                baseGeom = extrusion.Value.ToBrep();break;
            }
            }
            // Duplicate keeps the morph from changing the object taken from the input; the
            // null-conditional covers the case where nothing matched above.
            var targetGeom = baseGeom?.Duplicate();


            Brep target = null;
            Vector3d direction = new Vector3d();
            da.GetData(1, ref target);
            da.GetData(2, ref direction);
            double tol = DocumentTolerance();

            // Both the geometry and the base Brep must be present; an unconnected base leaves
            // target null and the output empty.
            if (baseGeom != null && target != null)
            {
                var geometry = targetGeom.Duplicate();
                var morpher = new InvariantDirectionalMorpher(geometry, new List<Brep> { target }, direction, tol);
                // Morph changes geometry in place, and if any point misses the base, the exception
                // thrown in MorphPoint leaves Morph, so partial overhang fails the whole solve.
                morpher.Morph(geometry);

                var outGeometry = geometry.Duplicate();

                da.SetData(0, outGeometry);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.Directional_Morpher; }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component in saved definitions by this GUID, so it must
            // stay fixed.
            get { return new Guid("{668aa782-2c86-4839-b238-eceab7836d51}"); }
        }

        private class InvariantDirectionalMorpher : SpaceMorph
        {
            private RhinoList<Brep> m_target;
            private Point3d m_lowestPoint;
            private Vector3d m_dir;
            private double m_tol;

            private Line m_line;

            /// <summary>
            /// ThreadStatic gives each thread its own one-slot buffer; a field initializer would
            /// only run for the first thread, so MorphPoint creates it lazily.
            /// </summary>
            [ThreadStatic]
            private static Point3d[] g_arr;

            public InvariantDirectionalMorpher(GeometryBase origin, List<Brep> target, Vector3d dir, double tol)
            {
                // The plane's normal is dir, so the box below is measured in a frame whose local Z
                // runs along the morph direction.
                Plane bboxPlane = new Plane(origin.GetBoundingBox(true).Min, dir);
                Box localBbox;
                origin.GetBoundingBox(bboxPlane, out localBbox);
                // PointAt takes 0 to 1 box parameters, and z = 1 is the face farthest along dir;
                // for dir (0,0,-1) and geometry spanning z 2 to 5 it is a corner at z = 2.
                m_lowestPoint = localBbox.PointAt(0, 0, 1); //grab the side as a point

                m_target = new RhinoList<Brep>(target);
                m_dir = dir;
                // A zero direction cannot be unitized, so world Z is used instead.
                if (!m_dir.Unitize())
                {
                    m_dir = Vector3d.ZAxis;
                }

                m_line = new Line(m_lowestPoint, m_lowestPoint + m_dir); //grab a line part of the default reference
                m_tol = tol;
            }

            public override Point3d MorphPoint(Point3d input)
            {
                if (g_arr == null) g_arr = new Point3d[1];
                g_arr[0] = input;
                // Projects along m_dir onto the base; only the first returned hit is used.
                Point3d[] xsect = Intersection.ProjectPointsToBreps(m_target, g_arr, m_dir, m_tol);
                if (xsect == null || xsect.Length == 0) throw new ArgumentException("This object does not interesect entirely");

                var projectedPoint = xsect[0]; //get the projected point

                // With false the line is unbounded, so this is the foot of the perpendicular from
                // input onto the axis through m_lowestPoint.
                var targetPoint = m_line.ClosestPoint(input, false); //Get the point on the line perpendicular to the input geometry point
                var diff = targetPoint - m_lowestPoint; //This will be the difference to maintain, so the whole geometry moves as a body and does not rotate

                // In the example, an input at z = 5 gives diff (0,0,3) and one at z = 2 gives
                // zero; if both hit the base at z = 0 they end at z = 3 and z = 0.
                return diff + projectedPoint; //reapply the difference to the prjected geometry
            }
        }
    }
}
