using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Flexibility.surface
{
    /// <summary>
    /// Cuts a Brep with mixed cutter geometry and outputs the pieces, or the input Brep alone when
    /// nothing cuts it.
    /// </summary>
    public class SplitBrep : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the SplitBrep class.
        /// </summary>
        public SplitBrep()
          : base("SplitBrep", "SplitBrep",
              "Flexibility\n\f SplitBrep",
              "Flexibility", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Brep", GH_ParamAccess.item);
            pManager.AddGeometryParameter("Cutters", "cutters", "cutters", GH_ParamAccess.list);
            pManager.AddVectorParameter("normal", "Norm", "normal", GH_ParamAccess.item, Vector3d.ZAxis);
            pManager.AddBooleanParameter("planView", "planView", "planView", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Tolerance", "Tol", "Tolerance", GH_ParamAccess.item, GH_Component.DocumentTolerance());
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Brep", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="da">The da object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess da)
        {
            var _b = new Brep();
            var _GeoInput = new List<GeometryBase>();
            Vector3d normal = new Vector3d(0, 0, 1);
            bool plan_view = false;
            double tolerance = 0.01;

            var _input = new List<IGH_GeometricGoo> { };

            // With no cutters connected the component returns before setting any output, so
            // nothing is passed downstream.
            if (!da.GetDataList(1, _input))
                return;

            List<GeometryBase> geo = new List<GeometryBase>();

            foreach (IGH_GeometricGoo goo in _input)
            {
                // every type need to be convert to parametric element
                switch (goo)
                {
                    // Line and Box are value structs, not GeometryBase, so they become a NURBS
                    // curve and a Brep first.
                    case GH_Line g:
                        geo.Add(g.Value.ToNurbsCurve());
                        break;
                    case GH_Box g:
                        geo.Add(g.Value.ToBrep());
                        break;
                    case GH_Surface g:
                        geo.Add(g.Value);
                        break;
                    // Point3d is also a struct; wrapping it in Point gives it a geometry object.
                    case GH_Point g:
                        geo.Add(new Rhino.Geometry.Point(g.Value));
                        break;
                    case GH_Curve g:
                        geo.Add(g.Value);
                        break;
                    case GH_Mesh g:
                        geo.Add(g.Value);
                        break;
                    case GH_Brep g:
                        geo.Add(g.Value);
                        break;
                    case GH_SubD g:
                        geo.Add(g.Value);
                        break;
                    case GH_Extrusion g:
                        geo.Add(g.Value.ToBrep());
                        break;
                }
            }
            _GeoInput = geo;

            // The locals above are only fallbacks; the registered defaults (Z axis, false,
            // document tolerance) normally overwrite them here.
            da.GetData(0, ref _b);
            da.GetData(2, ref normal);
            da.GetData(3, ref plan_view);
            da.GetData(4, ref tolerance);

            var output = _b.Split(_GeoInput, normal, plan_view, tolerance);
            // An empty result means no cutter split the Brep, so the original is returned as the
            // single piece.
            if (output.Length < 1)
            {
                output = new Brep[] { _b };
            }

            da.SetDataList(0, output);
        }
        public override GH_Exposure Exposure => GH_Exposure.senary;

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Split_Breppp;
        
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("84AF0B8E-AFF7-4005-88CE-DC0A3ED8543D");
    }
}
