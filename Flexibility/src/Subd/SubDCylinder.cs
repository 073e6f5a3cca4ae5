/*
 * Builds a cylinder from a plane, radius and height, meshes it with Mesh.CreateFromCylinder, and
 * outputs either that mesh or a SubD converted from it. The integer cap mode chooses which ends
 * get capped. Together with the SubD-or-mesh toggle it also sets the two-line Message shown under
 * the component. SolveInstance reads every input first, then resolves the cap flags, then clamps
 * the two division counts, and only then meshes, so the mesher always receives counts of at least
 * 1.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Subd
{
    public class SubDCylinder : GH_Component
    {
        public SubDCylinder()
          : base("SubDCylinder", "SubDCylinder",
            "Flexibility\n\f SubDCylinder",
            "Flexibility", "Subd")
        { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // SolveInstance reads the inputs back by position, so the order of these registrations
            // fixes the indices 0 to 10 used there.
            pManager.AddPlaneParameter("Plane", "Pl", "Plane", GH_ParamAccess.item,new Plane(new Point3d(0,0,0), Vector3d.ZAxis));
            pManager.AddNumberParameter("height", "h", "height", GH_ParamAccess.item, 12.85);
            pManager.AddNumberParameter("Radius", "R", "Radius", GH_ParamAccess.item, 10.85);
            pManager.AddIntegerParameter("X.Count", "X.C", "X.Count", GH_ParamAccess.item, 8);
            pManager.AddIntegerParameter("Y.Count", "Y.C", "Y.Count", GH_ParamAccess.item, 8);
            pManager.AddBooleanParameter("Interpolate", "InreP", "Interpolate", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Creases?", "Cres?", "Creases?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("SubdOrMesh?", "Subd?", "Subd Or Mesh?", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Circumcirbe?", "Circ?", "Circumcirbe?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("quadCaps?", "quad?", "quadCaps?", GH_ParamAccess.item, true);
            pManager.AddIntegerParameter("Cap?", "Cap?", "Cap ", GH_ParamAccess.item,0);
            // Index 10 is the cap-mode integer registered just above; casting it lets the four
            // choices 0 to 3 be attached as named values.
            var param = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[10];
        
            param.AddNamedValue("Both Cap ", 0);
            param.AddNamedValue("CapBottom ", 1);
            param.AddNamedValue("CapTop ", 2);
            param.AddNamedValue("Not Cop ", 3);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Subd", "S", "Subd or Mesh ", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            // These locals keep their values only when GetData leaves them untouched; otherwise
            // the connected or registered input value replaces them.
            Plane plane=new Plane();
            double height=12.85;
            double radius = 8.85;
            int divisions=5;
            int division = 13;
            bool interpolate=false;
            bool crease=false;
            bool subdormesh=true;
            bool circumscribe=false;
            bool quadCaps = true;
            int mode=0;
            // Both ends start capped, and only modes 1, 2 and 3 clear one or both flags, so mode 0
            // and any out-of-range number such as 7 keep both caps.
            bool capBottom=true;
            bool capTop=true;


            da.GetData(0, ref plane);
            da.GetData(1,ref height);
            da.GetData(2, ref radius);
            da.GetData(3, ref divisions);
            da.GetData(4, ref division);
            da.GetData(5, ref interpolate);
            da.GetData(6, ref crease);
            da.GetData(7, ref subdormesh);
            da.GetData(8, ref circumscribe);
            da.GetData(9, ref quadCaps);
            da.GetData(10, ref mode);
            // This sets the both-caps label first; each mode block below overwrites Message when
            // its mode matches.
            if (!subdormesh) Message = "Both Cap\n Mesh ";
               else  Message = "Both Cap\n SubD ";
            if(mode==1)
            {
                capBottom = true;
                capTop = false;
                if (!subdormesh) Message = "Cap Bottom\n Mesh ";
                  else  Message = "Cap Bottom\n SubD ";
            }

            if (mode == 2)
            {
                capBottom = false;
                capTop = true;
                if (!subdormesh) Message = "Cap Top\n Mesh ";
                   else  Message = "Cap Top\n SubD ";
            }
            if (mode == 3)
            {
                Message = "Not Cap";
                if (!subdormesh) Message = "Not Cap\n Mesh ";
                  else  Message = "Not Cap\n SubD ";

                capBottom = false;
                capTop =false;
            }


            object result;
            Mesh mesh = new Mesh();
            // Counts below 1 are clamped to 1 so the mesher never gets zero or a negative number;
            // for example, an X.Count of -3 becomes 1.
            var div=divisions<1?1:divisions;
            var div_ = division < 1 ? 1 : division;
            // With quad caps on, an odd around count is raised to the next even number, because
            // quad caps need an even count; for example, 13 becomes 14, while 8 stays 8.
            if ((div_ % 2 != 0) && quadCaps) div_++;
            // The circle lies on the input plane, centred at its origin, and the cylinder extends
            // height along the plane normal; div is the vertical count and div_ is the count
            // around.
            mesh=Mesh.CreateFromCylinder(new Cylinder(new Circle(plane,radius),height), div, div_,capBottom,capTop,circumscribe,quadCaps);

             if(subdormesh)
            {
                // option holds default creation settings and options starts from the
                // convex-corners-and-interior-creases preset; the crease toggle picks which one is
                // used, and interpolate sets InterpolateMeshVertices in either branch.
                var option = new SubDCreationOptions();
                var options = SubDCreationOptions.ConvexCornersAndInteriorCreases;

              if(crease)
                {
                    if (interpolate)
                        options.InterpolateMeshVertices = true;
                }
            else
                { options = option;
                    if (interpolate) options.InterpolateMeshVertices = true;
                }
            // result is typed as object so that one SetData call can emit either the SubD or the
            // Mesh through the generic geometry output.
            result = SubD.CreateFromMesh(mesh, options);


            }
            else result=mesh;
           
            da.SetData(0, result);

            
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.SubDCylinder;

        public override Guid ComponentGuid
        {
            get { return new Guid("2992D251-9B87-4FE6-ABE5-F5C81F8996AE"); }
        }
    }
}
