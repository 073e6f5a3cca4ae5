/*
 * Grasshopper component that can split a Brep's kinky faces at document tolerance, sends the Brep
 * to its output, and on request adds it to the active Rhino document. Inputs are read by index in
 * the order they are registered, so the GetData indices must match RegisterInputParams.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System;
using System.Runtime.InteropServices;

namespace Flexibility.Gh.action
{
  public class BakeBrep : Grasshopper.Kernel.GH_Component
  {
    public BakeBrep() : base
      (
          "BakeBrepUnsplit",//Component Name
          "BakeBrep",// Nickname
          "Flexibility.Gh\n\u000C BakeBrepUnsplit Or Split",
          "Flexibility.Gh", //TabName
          "Action" //PanelName
      )
    {
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddBrepParameter("Brep", "Brep", "Brep", Grasshopper.Kernel.GH_ParamAccess.item);
      pManager.AddBooleanParameter("SplitKinkyFaces?", "SplitFaces?", "SplitKinkyFaces", Grasshopper.Kernel.GH_ParamAccess.item, false);
      pManager.AddBooleanParameter("bake?", "bake", "bake", Grasshopper.Kernel.GH_ParamAccess.item, false);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddBrepParameter("Brep", "Brep", "Brep", Grasshopper.Kernel.GH_ParamAccess.item);
    }

    protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess da)
    {
      Brep brep = null;
      bool split = false;
      bool iftobake = false;


      // Unconnected inputs take the registered defaults, which are false for both toggles.
      da.GetData(0, ref brep);
      da.GetData(1, ref split);
      da.GetData(2, ref iftobake);



      // The Brep is converted before it is changed. SplitKinkyFaces edits the faces in place with
      // compaction on, so the output carries the split faces.
      brep = Brep.TryConvertBrep(brep);
      if (split)
        brep.Faces.SplitKinkyFaces(GH_Component.DocumentTolerance(), true);



      da.SetData(0, brep);

      if (iftobake)
      {
        Guid tempobj;
        // The brep is added first to get an object id, then replaced with the same geometry. The
        // split toggle is passed as Replace's third argument.
        tempobj = Rhino.RhinoDoc.ActiveDoc.Objects.AddBrep(brep);
        bool del = false;
        if (split)
          del = true;
        Rhino.RhinoDoc.ActiveDoc.Objects.Replace(tempobj, brep, del);
      }


    }

    protected override System.Drawing.Bitmap Icon => Properties.Resources.bake_pxr;

    public override Guid ComponentGuid
    {
      get { return new Guid("3A5F6CF3-1DE3-4678-AAE3-682612B4D5AC"); }
    }
  }
}
