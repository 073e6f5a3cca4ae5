/*
 * Registers a Grasshopper component with no inputs or outputs whose solve step converts polylines
 * to other curve types and casts loosely typed items to points. It works only on collections it
 * creates itself, so each run starts from empty data.
 */
using Grasshopper.Kernel;
using Grasshopper;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Flexibility.Gh.action
{
    public class Test : GH_Component
    {
        public Test()
          : base("Test", "Nickname",
              "Description",
              "Flexibility.Gh", "Action")
        {

        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            
            List<Polyline> polylines = new List<Polyline>();
            // Both conversions map one item to one item, so each result has as many entries as the
            // polyline list; here both come out empty.
            List<NurbsCurve> nurbses = polylines.ConvertAll(i => i.ToNurbsCurve());
            List<PolylineCurve> curves = polylines.ConvertAll(w => w.ToPolylineCurve());


            DataTree<Rhino.Geometry.Point3d> pts = new DataTree<Point3d>();
            DataTree<object> Loads = new DataTree<object>();
            // EnsurePath returns the branch at path i and creates it if it is absent. The loop
            // runs zero times because Loads has no branches.
            for (int i = 0; i < Loads.BranchCount; i++) pts.AddRange(Loads.EnsurePath(new Grasshopper.Kernel.Data.GH_Path(i)).Cast<Rhino.Geometry.Point3d>().ToList(), new Grasshopper.Kernel.Data.GH_Path(i));

            List<Object> Insertions = new List<Object>();
            var InsertionsPts = new List<Point3d>();
            // The explicit converter unboxes each object, so any item that is not a boxed Point3d
            // throws InvalidCastException, just as Cast does below.
            InsertionsPts = Insertions.ConvertAll((Converter<Object, Point3d>)(i => (Point3d)i));
            var castPoints = Insertions.Cast<Point3d>().ToList();

        }
        protected override System.Drawing.Bitmap Icon => null;
        /// <summary>
        /// Grasshopper matches saved components to this class by this id, so it must stay fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("7A0AA1A5-FCF2-47DD-A5CE-EA2BD20E0FAE");
    }
}
