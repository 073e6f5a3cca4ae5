/*
 * Grasshopper component that builds a patch Brep. It reads a list of geometry wrappers and
 * converts each recognized kind into a Rhino GeometryBase: circles, rectangles, arcs and lines
 * become NURBS curves, boxes become Breps, points become Point objects, and curves, surfaces,
 * meshes, Breps and SubDs pass through as they are. It then reads the numeric and boolean settings
 * and hands everything to Brep.CreatePatch with the document tolerance. The result goes to the
 * single Brep output.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Gh.surface
{
    public class Patch_Geo_ : GH_Component
    {
        public Patch_Geo_(): base("Patch", "Patch", "Flexibility.Gh\n\u000C Patch(Geometry)", "Flexibility.Gh", "Surface")
        {
        }

        protected override void
            RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
             // List access, so the whole set of geometry arrives in one solve and feeds the
             // conversion switch below.
             pManager.AddGeometryParameter("Geometry", "Geo", "Geometry Curve ,Brep, Srf,Or Point To patchSrf", GH_ParamAccess.list);
            // Made optional at the end of this method; with nothing connected, Srf stays null and
            // that null is what CreatePatch receives as the starting surface.
            pManager.AddSurfaceParameter("StartingSurface", "StrtSrf", "Starting Surfac can be Null", GH_ParamAccess.item);
            pManager.AddIntegerParameter("uSpans", "uSpans", "uSpans", GH_ParamAccess.item, 12);
            pManager.AddIntegerParameter("vSpans", "vSpans", "vSpans", GH_ParamAccess.item, 12);
            pManager.AddBooleanParameter("trim?", "trim", "trim", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("tangency?", "tangency", "tangency", GH_ParamAccess.item, true);
            pManager.AddNumberParameter("pointSpacing", "ptSpacing", "pointSpacing", GH_ParamAccess.item, 1.25);
            pManager.AddNumberParameter("flexibility", "flexibility", "flexibility", GH_ParamAccess.item, 2.0);
            pManager.AddNumberParameter("surfacePull", "surfacePull", "surfacePull", GH_ParamAccess.item, 12);
            // Default of four false flags; whatever length the input has is copied unchanged into
            // the bool array given to CreatePatch.
            pManager.AddBooleanParameter("fixEdges", "fixEdges", "fixEdges", GH_ParamAccess.list, new List<bool> { false, false, false ,false});
            pManager.AddIntegerParameter("divisions", "divisions", "divisions", GH_ParamAccess.item, 12);

            pManager[1].Optional = true;
        }

        protected override void
            RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
           pManager.AddBrepParameter("Surface", "Surface", "Surface", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            // These initial values survive only when the matching GetData call reads nothing. When
            // an input falls back to its registered default, such as 12 spans, that default
            // replaces the local value, such as 10.
            Rhino.Geometry.Surface Srf = null;
            int uSpans = 10;
            int vSpans = 10;
            bool trim = true;
            bool tangency = true;
            double pointSpacing = 1.25;
            double surfacePull = 12.0;
            double flexibility = 2.0;
            List<bool> fixEdges = new List<bool> { false, false, false, false};
            int divisions = 12;

            List<Rhino.Geometry.GeometryBase> geoms = new List<Rhino.Geometry.GeometryBase>();
            List<Grasshopper.Kernel.Types.IGH_GeometricGoo> GH_Goos = new List<Grasshopper.Kernel.Types.IGH_GeometricGoo>();
            // If the geometry list cannot be read, solving stops here and no output is set.
            if (!da.GetDataList(0, GH_Goos))
                return;

            List<Rhino.Geometry.GeometryBase> Geometries = new List<Rhino.Geometry.GeometryBase>();
            foreach (var goo in GH_Goos)
            {
                // Dispatch is on the concrete wrapper type. Any other goo reaches default and is
                // skipped without a message, so CreatePatch may receive fewer items than were
                // supplied, or none. For example, a circle and a point as input give one
                // NurbsCurve and one Point here.
                switch (goo)
                {
                    case Grasshopper.Kernel.Types.GH_Circle cir:
                        Geometries.Add(cir.Value.ToNurbsCurve());
                        break;
                    case Grasshopper.Kernel.Types.GH_Rectangle Rct:
                        Geometries.Add(Rct.Value.ToNurbsCurve());
                        break;
                    case Grasshopper.Kernel.Types.GH_Arc Arc:
                        Geometries.Add(Arc.Value.ToNurbsCurve());
                        break;
                    case Grasshopper.Kernel.Types.GH_Line Line:
                        Geometries.Add(Line.Value.ToNurbsCurve());
                        break;
                    case Grasshopper.Kernel.Types.GH_Box Box:
                        Geometries.Add(Box.Value.ToBrep());
                        break;
                    case Grasshopper.Kernel.Types.GH_Surface Srff:
                        Geometries.Add(Srff.Value);
                        break;
                    case Grasshopper.Kernel.Types.GH_Point Pt:
                        // Point3d is a struct rather than a GeometryBase, so it is wrapped in a
                        // Point object to fit the list.
                        Geometries.Add(new Point(Pt.Value));
                        break;
                    case Grasshopper.Kernel.Types.GH_Curve Crv:
                        Geometries.Add(Crv.Value);
                        break;
                    case Grasshopper.Kernel.Types.GH_Mesh Msh:
                        Geometries.Add(Msh.Value);
                        break;
                    case Grasshopper.Kernel.Types.GH_Brep Brp:
                        Geometries.Add(Brp.Value);
                        break;
                    case Grasshopper.Kernel.Types.GH_SubD Sd:
                        Geometries.Add(Sd.Value);
                        break;
                    default:
                        break;
                }
            }

            // Reads are by input index and must match the registration order above: 1 is the
            // starting surface and 10 is divisions.
            da.GetData(1, ref Srf);
            da.GetData(2, ref uSpans);
            da.GetData(3, ref vSpans);
            da.GetData(4, ref trim);
            da.GetData(5, ref tangency);
            da.GetData(6, ref pointSpacing);
            da.GetData(7, ref flexibility);
            da.GetData(8, ref surfacePull);
            // GetDataList appends to the list rather than replacing it, so input is read into an
            // empty list that replaces the four prefilled values only when data arrives.
            List<bool> fixEdgesIn = new List<bool>();
            if (da.GetDataList(9, fixEdgesIn))
                fixEdges = fixEdgesIn;
            da.GetData(10, ref divisions);

            // CreatePatch takes a bool array, so the list is copied element by element into an
            // array of the same length.
            bool[] fixEs = new bool[fixEdges.Count];
            for (int i = 0; i < fixEdges.Count; i++)
                fixEs[i] = fixEdges[i];

            // Tolerance comes from the Grasshopper document rather than an input. Whatever
            // CreatePatch returns, including null, is written straight to output 0.
            Brep rc = Brep.CreatePatch(Geometries, Srf, uSpans, vSpans, trim, tangency, pointSpacing, flexibility, surfacePull, fixEs, GH_Component.DocumentTolerance());
            da.SetData(0, rc);
        }


        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Flexibility.Gh.Properties.Resources.patch_Srf;
            }
        }
        /// <summary>
        /// Tertiary places the component in the third group of its panel.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        } 
       
        /// <summary>
        /// Grasshopper identifies the component in saved definitions by this GUID, so it has to
        /// stay constant.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("23FE3EFB-108E-4D57-932C-5C6DBA4F38CD"); }
        }
    }
}
