/*
 * Moves a single geometry item by the vector from Pt1 to Pt2, optionally unitized, then scaled by
 * Amplitude. The incoming goo is unwrapped into a GeometryBase through a type switch, then
 * duplicated, translated and sent out. Goo of any unlisted type gives no output. Both points are
 * optional but must be supplied together.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;


namespace Flexibility.Panel
{
    public class Move2Point : GH_Component
    {
        public Move2Point()
          : base("Move 2Point", "Move2Point", "Flexibility\n" + "Move geometry between two points or along a vector", "Flexibility", "Panel")
        { }

        public override GH_Exposure Exposure { get { return GH_Exposure.secondary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G*", "Geometry to move", GH_ParamAccess.item);
            pManager.AddPointParameter("Point1", "Pt1", "Start Point", GH_ParamAccess.item);
            pManager.AddPointParameter("Point2", "Pt2", "End Point", GH_ParamAccess.item);
            pManager.AddNumberParameter("Amplitude", "amp", "Amplitude of the movement along the vector", GH_ParamAccess.item, 1.0);
            pManager.AddBooleanParameter("Unitize", "ut", "Unitize the vector", GH_ParamAccess.item, false);

            // Set proper optional flags after all parameters are added:
            pManager[1].Optional = true;
            // Pt1, Pt2 and Amplitude may be left unconnected; Unitize relies on its false default
            // instead.
            pManager[2].Optional = true;
            pManager[3].Optional = true;

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Moved Geometry", GH_ParamAccess.item);




        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            IGH_Goo goo = null;
            GeometryBase geo = null;
            Point3d P1 = Point3d.Unset;
            Point3d P2 = Point3d.Unset;
            double amp = 1.0;
            bool U = false;

            //retrieve the inputs
            if (!da.GetData(0, ref goo) || goo == null)
                return;
            // A missing point stays Point3d.Unset, whose IsValid is false; the check further down
            // uses this to detect a half-defined vector.
            if (!da.GetData(1, ref P1))
                P1 = Point3d.Unset;
            if (!da.GetData(2, ref P2))
                P2 = Point3d.Unset;
            da.GetData(3, ref amp);
            da.GetData(4, ref U);

            // Move
            // Convert goo to geometry if not already do:
            if (goo != null)
            {
                // Circle, rectangle, arc and line wrappers become NURBS curves and a box becomes a
                // Brep, so that every case yields a GeometryBase that can be duplicated and
                // translated; the remaining cases take the wrapped geometry as it is.
                switch (goo)
                {
                    case GH_Circle circle:
                        geo = circle.Value.ToNurbsCurve();
                        break;
                    case GH_Rectangle rectangle:
                        geo = rectangle.Value.ToNurbsCurve();
                        break;
                    case GH_Arc arc:
                        geo = arc.Value.ToNurbsCurve();
                        break;
                    case GH_Line line:
                        geo = line.Value.ToNurbsCurve();
                        break;
                    case GH_Box box:
                        geo = box.Value.ToBrep();
                        break;
                    case GH_Surface surface:
                        geo = surface.Value;
                        break;
                    case GH_Point point:
                        geo = new Rhino.Geometry.Point(point.Value);
                        break;
                    case GH_Curve curve:
                        geo = curve.Value;
                        break;
                    case GH_Mesh mesh:
                        geo = mesh.Value;
                        break;
                    case GH_Brep brep:
                        geo = brep.Value;
                        break;
                    case GH_SubD subd:
                        geo = subd.Value;
                        break;
                    case GH_Extrusion extrusion:
                        geo = extrusion.Value;
                        break;
                }
            }

            // Any goo type not matched above leaves geo null, and the solve ends with no output.
            if (geo == null)
                return;

            // The duplicate is translated, so the geometry held upstream stays in place.
            GeometryBase geo2 = geo.Duplicate();

            // Exactly one point given is an error. With neither given, both are Point3d.Unset with
            // equal coordinates, so the difference is the zero vector and the geometry comes out
            // unmoved.
            if (P1.IsValid != P2.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Both Pt1 and Pt2 are needed to define the move vector.");
                return;
            }

            // For example, Pt1 (0,0,0), Pt2 (3,4,0) and amplitude 2 give (0.6,0.8,0) then
            // (1.2,1.6,0) when unitized, and (6,8,0) when not.
            Vector3d Vec = new Rhino.Geometry.Vector3d(P2 - P1);
            if (U)
                Vec.Unitize();



            // Amplitude is applied after unitizing, so with Unitize on it sets the move distance
            // directly.
            Vec = Vec * amp;

            geo2.Translate(Vec);
            GeometryBase geo1 = geo2;

            //output
            da.SetData(0, geo1);


        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Flexibility.Properties.Resources.Move_2Point;
            }

        }

        public override Guid ComponentGuid => new Guid("085C6B7A-98A9-4CFE-9D6F-172C53DDA5DD");

    }

}
