/*
 * Splits one Brep with a mixed list of cutter geometry and outputs the resulting pieces. Each
 * cutter is unwrapped from its Grasshopper wrapper into plain RhinoCommon geometry. The list then
 * goes, with the normal, plan-view flag and tolerance, to Brep.Split. Lines are turned into NURBS
 * curves, boxes into Breps and points into Point objects; any other cutter type is left out of the
 * list.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Flexibility.Gh.surface
{
    /// <summary>
    /// Grasshopper component with a single Brep input and a list input of cutters; it outputs a
    /// list of the split pieces.
    /// </summary>
    public class SplitBrep : GH_Component
    {
        public SplitBrep() : base("SplitBrep", "SplitBrep", "Flexibility.Gh\n\f SplitBrep", "Flexibility.Gh", "Surface") { }
        protected override void RegisterInputParams(GH_InputParamManager pManager) { 
            pManager.AddBrepParameter("Brep", "B", "Brep", GH_ParamAccess.item);
            pManager.AddGeometryParameter("Cutters", "cutters", "cutters", GH_ParamAccess.list);
            pManager.AddVectorParameter("normal", "Norm", "normal", GH_ParamAccess.item, Vector3d.ZAxis);
            pManager.AddBooleanParameter("planView", "planView", "planView", GH_ParamAccess.item, false);
            // The tolerance input defaults to the document tolerance, so the 0.01 in SolveInstance
            // only stands if no value arrives at all.
            pManager.AddNumberParameter("Tolerance", "Tol", "Tolerance", GH_ParamAccess.item, DocumentTolerance());
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { 
            pManager.AddBrepParameter("Brep", "B", "Brep", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess da) {
            Brep b = new Brep();
            List<GeometryBase> geos = new List<GeometryBase>();
            Vector3d norm=new Vector3d (0,0,1);
            bool planView=false;
            double tol = 0.01;
            List<IGH_GeometricGoo> cutters = new List<IGH_GeometricGoo>();
            // Cutters are read first, and the method returns with no output if none arrive, before
            // the Brep is even read.
            if (!da.GetDataList(1, cutters)) return;
            List<GeometryBase> converted = new List<GeometryBase>();
            foreach (IGH_GeometricGoo cutter in cutters) {
                // Pattern matching on the wrapper type picks the conversion; a cutter whose
                // wrapper matches no case is dropped.
                switch (cutter) {
                    case GH_Line line: converted.Add(line.Value.ToNurbsCurve()); break;
                    case GH_Box box: converted.Add(box.Value.ToBrep()); break;
                    case GH_Surface srf: converted.Add(srf.Value); break;
                    case GH_Point pt: converted.Add(new Rhino.Geometry.Point(pt.Value)); break;
                    case GH_Curve crv: converted.Add(crv.Value); break;
                    case GH_Mesh msh: converted.Add(msh.Value); break;
                    case GH_Brep brep: converted.Add(brep.Value); break;
                    case GH_SubD subD: converted.Add(subD.Value); break;
                }
            }
            geos = converted;
            da.GetData(0, ref b);
            da.GetData(2, ref norm);
            da.GetData (3, ref planView);
            da.GetData(4, ref tol);
            // The normal and planView flag are handed unchanged to RhinoCommon's Brep.Split
            // together with the tolerance, and every returned piece goes to the list output.
            var brepout=b.Split(geos, norm,planView, tol);
            da.SetDataList(0,brepout);
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Split_Breppp;
        public override GH_Exposure Exposure => GH_Exposure.senary;
        public override Guid ComponentGuid { get { return new Guid("84AF0B8E-AFF7-4005-88CE-DC0A3ED8543D"); } }
    }
}
