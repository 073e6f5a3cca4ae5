/*
 * Removes repeated items from mixed geometry and outputs the rest, showing the counts before and
 * after. Grasshopper goo is first converted to Rhino GeometryBase objects, with circles,
 * rectangles, arcs and lines turned into NURBS curves and boxes into Breps. When UnifyUVN is true,
 * the list then passes through uvns.tafkik. Items are compared with GeometryBase.GeometryEquals
 * against a shrinking copy, and the first of each matching group is kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino;


namespace Flexibility.Gh.action
{
    public class RemoveDuplicate_Geometry : GH_Component
    {

        public RemoveDuplicate_Geometry()
            : base("RemoveDuplicate Geometry", "RemoveDupGeo", "Flexibility.Gh\n\f RemoveDuplicate Geometry", "Flexibility.Gh", "Action")
        {
           
        
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "Geometry", "Geometry", GH_ParamAccess.list);
            pManager[0].Optional = false;
            pManager.AddBooleanParameter("UnifyUVN", "UnifyUVN", "RemoveDUPLICATE if Unify \f U ,\f V ,\f N direction", GH_ParamAccess.item,true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "Geo", "Geometry", GH_ParamAccess.list);

        }
       
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<IGH_GeometricGoo> items = new List<IGH_GeometricGoo>();
            // With no readable input, the method returns before setting any output.
            if (!da.GetDataList(0, items)) return;
            List<GeometryBase> src = new List<GeometryBase>();

            foreach (IGH_GeometricGoo goo in items)
            {
                // Goo of any type not listed here adds nothing, so it is missing from both the
                // output and the before count.
                switch (goo)
                {
                    case GH_Circle circle:
                        src.Add(circle.Value.ToNurbsCurve());
                        break;
                    case GH_Rectangle rectangle:
                        src.Add(rectangle.Value.ToNurbsCurve());
                        break;
                    case GH_Arc arc:
                        src.Add(arc.Value.ToNurbsCurve());
                        break;
                    case GH_Line line:
                        src.Add(line.Value.ToNurbsCurve());
                        break;
                    case GH_Box box:
                        src.Add(box.Value.ToBrep());
                        break;
                    case GH_Surface surface:
                        src.Add(surface.Value);
                        break;
                    case GH_Point point:
                        // A Point3d is not a GeometryBase, so it is wrapped in a Point object
                        // before comparison.
                        src.Add(new Rhino.Geometry.Point(point.Value));
                        break;
                    case GH_Curve curve:
                        src.Add(curve.Value);
                        break;
                    case GH_Mesh mesh:
                        src.Add(mesh.Value);
                        break;
                    case GH_Brep brep:
                        src.Add(brep.Value);
                        break;
                    case GH_SubD subd:
                        src.Add(subd.Value);
                        break;
                }
            }
            bool unify = true;
             da.GetData(1, ref unify);
            // Unification runs on the converted list, so before counts its result rather than the
            // raw items.
            if (unify)src=uvns.tafkik(src);

            // Removals happen only on this copy, so the src loop keeps its indices.
            List<GeometryBase> src1 = src.ToList();

            List<object> l = new List<object>();
            bool b = false;
            for (int i = 0; i < src.Count; i++)
            {

                List<int> listCount = new List<int>();
                for (int ic = 0; ic < src1.Count; ic++)
                {
                    // src[i] also matches its own entry while that entry is still in the copy, so
                    // only a count above one removes anything.
                    b = GeometryBase.GeometryEquals(src[i],src1[ic]);
                    if (b) listCount.Add(ic);

                }
                if (listCount.Count > 1)
                {
                    // The lowest-indexed match stays. Subtracting j makes up for the shift from
                    // each earlier removal: matches at 2, 4 and 7 keep 2 and then remove index 4,
                    // then index 6.
                    listCount.RemoveAt(0);
                    listCount.Sort();
                    for (int j = 0; j < listCount.Count ; j++)
                    {
                        int numder = listCount[j] - j;
                        src1.RemoveAt(numder);
                    }
                }

            }
           da.SetDataList(0,src1);
            string before = src.Count.ToString();
            string After = src1.Count.ToString();
            Message = "" + '\f' +
                    "before=" + before
                    + "\f" + "After=" + After;
          
        }
       

      

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
              return Flexibility.Gh.Properties.Resources.DUP_GEO;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("971806B4-E963-420C-9299-A9697B7A81C2"); }
        }
    }
}
