/*
 * Wraps Rhino 8's face-extension connect operation as a Grasshopper component. It takes two Breps,
 * picks one face of each by index, and extends those faces from the given edges so that they
 * connect. Inputs are read in order and the solve stops at the first missing one, so nothing is
 * output unless all six are present. Tolerances come from the active Rhino document when there is
 * one, with fixed fallbacks otherwise. The two resulting Breps go to the two outputs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;


namespace Flexibility.Rhno8
{
    public class Connect_Surface : GH_Component
    {
        public Connect_Surface()
            : base("Connect Surface", "Connect Surface", "Flexibility\n\f" +
                  "Connect 2 Surface (only for Rhino8)",
                  "Flexibility", "Rhino8")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
        
            // The face index selects a face from BrepA.Faces. The edge index is not looked up
            // here; it is passed unchanged to the connect call.
            pManager.AddBrepParameter("BrepA", "A", "First Brep for connection", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Face IndexA", "Fac-A", "Face index of BrepA", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Edge IndexA", "Edg-A", "Edge index of BrepA", GH_ParamAccess.item);

            pManager.AddBrepParameter("BrepB", "B", "Second Brep for connection", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Face IndexB", "Fac-B", "Face index of BrepB", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Edge IndexB", "Edg-B", "Edge index of BrepB", GH_ParamAccess.item);

        }
            

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("OutBrepA", "A", "Result Brep A after connection", GH_ParamAccess.item);
            pManager.AddBrepParameter("OutBrepB", "B", "Result Brep B after connection", GH_ParamAccess.item);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {

            Brep BrepA = null;
            // These -1 values are always overwritten before use, because a failed read returns
            // before the connect call.
            int FaceIndex1 = -1;
            int EdgeIndex1 = -1;

            Brep BrepB = null;
            int FaceIndex2 = -1;
            int EdgeIndex2 = -1;

            if (!DA.GetData(0, ref BrepA)) return;
            if (!DA.GetData(1, ref FaceIndex1)) return;
            if (!DA.GetData(2, ref EdgeIndex1)) return;

            if (!DA.GetData(3, ref BrepB)) return;
            if (!DA.GetData(4, ref FaceIndex2)) return;
            if (!DA.GetData(5, ref EdgeIndex2)) return;

            Brep outA, outB;
            // If either Brep is null, both outputs are left unset.
            if (BrepA != null && BrepB != null)
            {
                // When no document is active, the fallbacks are 0.001 model units and PI/180
                // radians, which is one degree.
                Brep.ExtendBrepFacesToConnect(BrepA.Faces[FaceIndex1], EdgeIndex1,
                   BrepB.Faces[FaceIndex2], EdgeIndex2,
                   Rhino.RhinoDoc.ActiveDoc?.ModelAbsoluteTolerance ?? 1e-3,
                   Rhino.RhinoDoc.ActiveDoc?.ModelAngleToleranceRadians ?? (Math.PI / 180.0),
                   out outA, out outB);
                DA.SetData(0, outA);
                DA.SetData(1, outB);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Flexibility.Properties.Resources.Connect_surfaces; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("7276EC65-127C-4795-833D-953B302FD1FC"); }
        }
    }

}
