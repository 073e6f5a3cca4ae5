/*
 * Offsets one Brep, surface, mesh or SubD by a distance and picks the routine by matching the
 * input's runtime type name. Each type follows the same three cases. One case is a single offset
 * by dist. Another is a two-sided solid, made by offsetting to -dist and then offsetting that
 * result by 2*dist with solid on. The last is two separate sheets at -dist and +dist. Coplanar
 * faces can be merged afterwards, tolerances come from the active Rhino document, and the second
 * output always reports the type name, even when no branch matches and no geometry is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace Flexibility.Gh.action
{
    public class OffsetGeometry : GH_Component
    {
        public OffsetGeometry()
            : base("OffsetGeometry", "OffsetGeometry", "Flexibility.Gh\n\f OffsetGeometry(Brep ,Mesh,SuBD)", "Flexibility.Gh", "Action")
        {
        
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "Geo", "Brep Or Mesh Or Subd", GH_ParamAccess.item);
            // The input defaults here are what a disconnected input supplies; the starting values
            // of the locals in SolveInstance matter only when GetData fails.
            pManager.AddNumberParameter("distance", "dist", "distance", GH_ParamAccess.item,2.55);
            pManager.AddBooleanParameter("Solid?", "solid", "SolidOffset?", GH_ParamAccess.item,false);
            // round is passed to CreateOffsetBrep in its extend argument and is not used by the
            // mesh or SubD paths.
            pManager.AddBooleanParameter("round", "round", "round", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Bothside?", "2side??", "Bothside?", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("MergeAllFace?", "mergeF?", "MergeAllFace?", GH_ParamAccess.item, false);


        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Brep Or Mesh Or Subd", GH_ParamAccess.item);
            // Receives the full runtime type name of the input, for example Rhino.Geometry.Mesh,
            // as a single item.
            pManager.AddTextParameter("r", "r", "type", GH_ParamAccess.list);
        
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            GeometryBase geometry = null;
            double dist = 0.55;
            bool round = true;
            bool solid = true;
            bool bothside = false;
            bool mergeface = false;

            da.GetData(0, ref geometry);
            da.GetData(1, ref dist);
            da.GetData(2, ref solid);
            da.GetData(3, ref round);
            da.GetData(4, ref bothside);
            da.GetData(5, ref mergeface);
            Message = "OneSide";

            if (bothside) Message = "Bothside";

            // Matching is by exact type name, so any other type, such as a curve or an extrusion,
            // falls through every branch and leaves the geometry output unset.
            string type = geometry.GetType().ToString();
            if (type == "Rhino.Geometry.Brep" || type == "Rhino.Geometry.PlaneSurface" || type == "Rhino.Geometry.NurbsSurface")

            {
                // Turns a plane or NURBS surface into a Brep so all three Brep-like types share
                // one path.
                var brep = Brep.TryConvertBrep(geometry);
                List<Brep> outlist = new List<Brep>();
                Brep[] outbrepa;
                Brep[] outbreps;

                Brep brpSplit = brep ;
                // Acts in place on brpSplit, which is the same object as brep, splitting faces at
                // kinks beyond the 0.01 kink tolerance before any offset.
                brpSplit.Faces.SplitKinkyFaces(0.01);

                if (bothside & solid)
                {
                    // With dist 2.55, this call gives a sheet at -2.55, and the next offsets that
                    // sheet by 5.1 with solid on, so the solid spans from -2.55 to +2.55 around
                    // the original, 5.1 thick. The returned array replaces whatever the outbreps
                    // out argument received.
                    outbreps = Rhino.Geometry.Brep.CreateOffsetBrep(brpSplit, -dist, false, round, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, out outbrepa, out outbreps);
                    outbreps = Rhino.Geometry.Brep.CreateOffsetBrep(outbreps[0], 2*dist, true, round, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, out outbrepa, out outbreps);
                    da.SetData(0, outbreps[0]);


                }
                else if (bothside && !solid)
                {
                    outbreps = Rhino.Geometry.Brep.CreateOffsetBrep(brpSplit, -dist, false, round, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, out outbrepa, out outbreps);
                    // The first sheet is duplicated here because outbreps is reassigned by the
                    // next call.
                    Rhino.Geometry.Brep one = outbreps[0].DuplicateBrep();
                    // Offsetting the -dist sheet by 2*dist places the second sheet at +dist from
                    // the original.
                    outbreps = Rhino.Geometry.Brep.CreateOffsetBrep(outbreps[0], 2 * dist, false, round, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, out outbrepa, out outbreps);
                    outlist.Add(one);
                    outlist.Add(outbreps[0]);
                    da.SetDataList(0, outlist);
          
                      
                }
                else
                {
                    // Single-sided case: solid decides whether the space between the original and
                    // the offset is closed into a solid.
                    outbreps = Rhino.Geometry.Brep.CreateOffsetBrep(brpSplit, dist, solid, round, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, out outbrepa, out outbreps);
                    da.SetData(0, outbreps[0]);
                }

                // Runs only for solid results and replaces the value already set on output 0 with
                // the merged Brep; MergeCoplanarFaces edits outbreps[0] in place.
                if (mergeface  & solid)
                {
                  bool merg= outbreps[0].MergeCoplanarFaces(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                    da.SetData(0, outbreps[0]);

                }


                

              
                
            }
            else if (type == "Rhino.Geometry.Mesh")
            {
                Mesh mesh = geometry as Mesh;
                List<Mesh> list = new List<Mesh>();
                List<Mesh> list2 = new List<Mesh>();
                
                // Unlike the Brep path, the mesh and SubD paths apply the merge in every case,
                // solid or not.
                if (bothside & solid)
                {
                   Mesh ofmesh1 = mesh.Offset(-dist, false);
                    ofmesh1 = ofmesh1.Offset(2*dist, true);
                    if (mergeface)
                    {
                        ofmesh1.MergeAllCoplanarFaces(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians);
                        da.SetData(0, ofmesh1);
                    }



                    else
                        da.SetData(0, ofmesh1);


                }
                else if (bothside && !solid)
                {
           
                    Mesh ofmesh1 = mesh.Offset(-dist, false);
                    list2.Add(ofmesh1);
                    // Offset returns a new mesh, so the first sheet already stored in list2 is
                    // kept unchanged.
                    ofmesh1 = ofmesh1.Offset(2*dist, false);
                    list2.Add(ofmesh1);
                    var sortedList = list2.ToList();
                    da.SetDataList(0, sortedList);

                    if (mergeface)
                    {

                        // MergeAllCoplanarFaces changes each mesh in place, so list holds the same
                        // objects as list2, and the later SetDataList replaces the earlier one.
                        foreach (Mesh dd in list2)
                        { dd.MergeAllCoplanarFaces(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians);
                          list.Add(dd);
                        }
                      

                        da.SetDataList(0, list);

                    }

                    else
                        da.SetDataList(0, list2);


                }
                else
                { Mesh ofmesh = mesh.Offset(dist, solid);
                    if (mergeface)
                    {
                        ofmesh.MergeAllCoplanarFaces(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians);
                    }
                    da.SetData(0, ofmesh);
                }
            }
            else if (type == "Rhino.Geometry.SubD")
            {
                SubD sd = geometry as SubD;
                List<SubD> list = new List<SubD>();
                List<SubD> list2 = new List<SubD>();
                
                if (bothside & solid)
                {
                    // The same -dist then 2*dist scheme as the Brep and mesh paths, so with dist 1
                    // the solid spans from -1 to +1.
                    SubD ofsub1 = sd.Offset(-dist, false);
                    ofsub1 = ofsub1.Offset(2 * dist, true);
                    if (mergeface)
                    {
                        ofsub1.MergeAllCoplanarFaces(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians);
                    }
                    
                    da.SetData(0, ofsub1);


                }
                else if (bothside && !solid)
                {
            
                        SubD ofsub = sd.Offset(-dist, false);
                    list2.Add(ofsub);
                    // The second sheet is offset from the first, so it lands at +dist from the
                    // original SubD.
                    ofsub = ofsub.Offset(2*dist, false);
                    list2.Add(ofsub);
                    var sortedList = list2.ToList();
                    da.SetDataList(0, sortedList);

                    if (mergeface)
                    {

                        foreach (SubD dd in list2)
                        { dd.MergeAllCoplanarFaces(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians);
                            list.Add(dd);
                        }
                       
                        da.SetDataList(0, list);

                    }

                    else
                        da.SetDataList(0, list2);

                  
                }
                else
                {
                    SubD ofsub = sd.Offset(dist, solid);
                    if (mergeface)
                    {
                        ofsub.MergeAllCoplanarFaces(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians);
                    }
                    da.SetData(0, ofsub);
                }


                
            }
            // Set after every branch, so the type name is reported even when output 0 received
            // nothing.
            da.SetData(1,type);

        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Flexibility.Gh.Properties.Resources.OffdsetGeooooo;
            }
        }

        public override GH_Exposure Exposure
        {
            // senary places the component in the sixth group of its panel.
            get { return GH_Exposure.senary; }
        }
        public object RhinoDocument { get; private set; }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component in saved definitions by this id, so changing it
            // breaks existing files.
            get { return new Guid("D83AD33C-9C9C-49C2-B4A7-F5393FEFE5A8"); }
        }

    }   
}
