/*
 * Converts a SubD to a Brep with SubD.ToBrep. An integer input selects the extraordinary-vertex
 * processing option, and a boolean selects whether faces are packed. Both choices are summarised
 * in Message as "Pack" or "NotPack" followed by the option name.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.Subd
{
    public class SubDToNurbs : GH_Component
    {

        public SubDToNurbs()
          : base("SubDToNurbs", "SubDToNurbs",
              "Flexibility\n\f SubDToNurbs",
              "Flexibility", "Subd")
        { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSubDParameter("SubD", "S", "SubD Geometry", GH_ParamAccess.item);
            
            // The tooltip describes values 0 to 3, while the named values below also offer 4.
            pManager.AddIntegerParameter("ExtVertex", "EV",
                "\n\f" +
            "ExtraordinaryVertex  \n\f"+
            "None== 0\n"+
            "The NURBS patches are used as is. At extraordinary vertices, the brep vertex may not be G1. Typically the deviation bewtween the brep and SubD surface is smallest with this option.     \n\f"+
            "LocalG1==1\n"+ 
            " At extraordinary vertices, the NURBS patches are modified so they are G1 at the extraordinary vertex. Typically the deviation bewtween the brep and SubD surface is larger than None and smaller than LocalG1x and LocalG2.    \n\f" +
            " LocalG2==2\n"+
            " At extraordinary vertices, the NURBS patches are modified so they are G2 at the extraordinary vertex. Typically the deviation bewtween the brep and SubD surface is larger than LocalG1 and LocalG1x.              \n\f"+ 
            " LocalG1x==3\n"+ 
            "  At extraordinary vertices, the NURBS patches are modified so they are G1 at the extraordinary vertex and tend to be closer to G1 along edges near the extraordinary vertex. Typically the deviation bewtween the brep and SubD surface is larger than LocalG1 and smaller than LocalG2. ", GH_ParamAccess.item, 1);
            var param = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[1];
            param.AddNamedValue("None", 0);
            param.AddNamedValue("LocalG1", 1);
            param.AddNamedValue("LocalG2", 2);
            param.AddNamedValue("LocalG1x", 3);
            param.AddNamedValue("LocalG1xx",4);
            pManager.AddBooleanParameter("PackFaces", "PackF?", "PackFaces?", GH_ParamAccess.item, false);
         
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Brep", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            // The empty SubD is replaced by the input through GetData. The local default of 2 for
            // extra applies only if GetData leaves it, since the registered default is 1.
            SubD subD = new SubD();
            
            bool PackFaces = false;
            int extra = 2;
            da.GetData(0,ref subD);
            da.GetData(2, ref PackFaces);
            da.GetData(1, ref extra);
           
            // The initial text is always replaced by one of the two branches below.
            var mode = "PackFaces";
            if (!PackFaces) mode = "NotPack";
            else mode = "Pack";
            
            // The switch affects only the label; for example, PackFaces true with extra 3 shows
            // "Pack" above "LocalG1x".
            switch (extra)
            {
                case 0: 
                    Message = mode + "\nNone";
                    break; 
                case 1:
                    Message = mode + "\nLocalG1";
                    break;
                case 2: Message = mode + "\nLocalG2";
                    break;
                case 3:
                    Message = mode + "\nLocalG1x";
                    break;
                case 4: Message = mode + "\nLocalG1xx";
                    break;
                // Numbers outside 0 to 4 are labelled "None", yet the conversion below still uses
                // the raw number.
                default: Message = mode + "\nNone";
                    break;
            }
            // The integer is cast to byte and then to the option enum, so the input numbers must
            // match the enum's underlying values. In an unchecked context, 257 wraps to 1 through
            // the byte cast.
            var brep = subD.ToBrep(new SubDToBrepOptions(PackFaces, (SubDToBrepOptions.ExtraordinaryVertexProcessOption)(byte)extra));

            da.SetData(0, brep);
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.SubDToNurbs;

        public override Guid ComponentGuid
        {
            get { return new Guid("DEA24D68-B28D-4BED-B26F-10316AC100A7"); }
        }
    }
}
