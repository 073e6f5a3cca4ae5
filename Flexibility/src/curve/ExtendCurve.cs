/*
 * Extends or trims one curve, in one of three modes chosen by the mode input: by signed length, up
 * to a set of geometry objects, or up to a point. SolveInstance converts the incoming geometry to
 * RhinoCommon objects and reads the other inputs. It then sets the canvas message from mode and
 * side, runs the branch for the chosen mode and outputs that branch's curve. Side and style
 * integers are cast straight to CurveEnd and CurveExtensionStyle. AutomaticSide and
 * AutomaticSidePoint choose the nearer curve end when side is 4.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Flexibility.Properties;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rec = Rhino.Geometry.Rectangle3d;

namespace Flexibility.curve
{
    /// <summary>
    /// Takes one curve per solution and returns one curve; when no branch assigns a result, the
    /// output is null.
    /// </summary>
    public class ExtendCurve : GH_Component
    {
      public ExtendCurve() : base("Extend Curve", "Extend Crv", "Flexibility\n"
          +"\u000C"+" ExtendCurve", "Flexibility", "Curve") { }

      protected override void RegisterInputParams(GH_InputParamManager pManager)
      {
          pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);
          pManager.AddGeometryParameter("Geometry", "Geo", "GeometryToExtendcurveToIt/"
          +"Allowable object types are Curve,Surface,Brep.", GH_ParamAccess.list);
          pManager.AddPointParameter("Point", "Point", "Point to extend curve to it",
          GH_ParamAccess.item);
          // Lengths are signed: positive extends, zero leaves the end as it is, and negative trims
          // by the absolute value; 2.85 is used when nothing is connected.
          pManager.AddNumberParameter("lenght", "lenght", "lenght to extend ot trim ACurve",
          GH_ParamAccess.list, 2.85);
          // Side takes 0 to 4 through the named values below; 4 (nearest) is acted on only in
          // geometry and point modes, while length mode treats it like 3.
          pManager.AddIntegerParameter("side", "side", "side ToExtend /0=None"+
          "/1=Start/2=End/3=Both ", GH_ParamAccess.item, 1);
          // Style values match CurveExtensionStyle: 0 Line, 1 Arc, 2 Smooth; a second entry is
          // read only when the two ends are extended one after the other.
          pManager.AddIntegerParameter("style", "style", "style Toextend/0=Line"+
              "/1=Arc/2=Smooth", GH_ParamAccess.list, 1);
          pManager.AddIntegerParameter("mode", "mode", "Toextend/0=lenght"+
              "/1=Geometry/2=Point", GH_ParamAccess.item, 0);
          // Indexes follow registration order, so 4 is side, 5 is style and 6 is mode.
          Param_Integer msg0= (Param_Integer)pManager[4];
          msg0.AddNamedValue("#None?", 0);
          msg0.AddNamedValue("#Start?", 1);
          msg0.AddNamedValue("#End?", 2);
          msg0.AddNamedValue("#Both?", 3);
          msg0.AddNamedValue("# nearest ?", 4);
          Param_Integer msgInt = (Param_Integer)pManager[5];
          msgInt.AddNamedValue("*Line?", 0);
          msgInt.AddNamedValue("*Arc?", 1);
          msgInt.AddNamedValue("*Smooth?", 2);
          Param_Integer msgInt1= (Param_Integer)pManager[6];
          msgInt1.AddNamedValue("*by lenght?", 0);
          msgInt1.AddNamedValue("*by Geometry", 1);
          msgInt1.AddNamedValue("*by Point?", 2);
          // Geometry and point are optional because each is needed only by its own mode.
          pManager[1].Optional = true;
          pManager[2].Optional = true;
      }

      protected override void RegisterOutputParams(GH_OutputParamManager pManager)
      {
          pManager.AddCurveParameter("Curve", "Crv", "Curve", GH_ParamAccess.item);
      }

      protected override void SolveInstance(IGH_DataAccess da)
      {
             
        Curve curve =null;
        List<IGH_GeometricGoo > goo = new List<IGH_GeometricGoo>();
        List<GeometryBase> geo = new List<GeometryBase>();
        // If no point is connected it stays at the origin, and point mode then extends towards the
        // origin.
        var pt1 = new Point3d();
        var lenght = new List<double>();
        int stage=1;
        List<int> style = new List<int>();
        int mode = 0;

        // Wraps each incoming goo as GeometryBase: circles, rectangles, arcs and lines become
        // NURBS curves, boxes and extrusions become Breps, and points become Point objects; any
        // goo type not listed is dropped without notice.
        if (da.GetDataList(1, goo))
            foreach (var t in goo)
            {
                
                switch (t)
                {
                    case GH_Circle o:
                        geo.Add(o.Value.ToNurbsCurve());
                        break;
                    case GH_Rectangle o:
                        geo.Add(o.Value.ToNurbsCurve());
                        break;
                    case GH_Arc o:
                        geo.Add(o.Value.ToNurbsCurve());
                        break;
                    case GH_Line o:
                        geo.Add(o.Value.ToNurbsCurve());
                        break;
                    case GH_Box o:
                        geo.Add(o.Value.ToBrep());
                        break;
                    case GH_Surface o:
                        geo.Add(o.Value);
                        break;
                    case GH_Point o:
                        geo.Add(new Rhino.Geometry.Point(o.Value));
                        break;
                    case GH_Curve o:
                        geo.Add(o.Value);
                        break;
                    case GH_Mesh o:
                        geo.Add(o.Value);
                        break;
                    case GH_Brep o:
                        geo.Add(o.Value);
                        break;
                    case GH_SubD o:
                        geo.Add(o.Value);
                        break;
                    case GH_Extrusion o:
                        geo.Add(o.Value.ToBrep());
                        break;
                }

                
            }
       
        // If no curve arrives, curve stays null.
        da.GetData(0, ref curve);
        da.GetData(2, ref pt1);
        da.GetDataList(3, lenght);
        da.GetData(4, ref stage);
        da.GetDataList(5, style);
        da.GetData(6, ref mode);

        // Decide Messages 
        
       
            if (mode == 0 )
            {
                // Length mode labels any side above 2 as Both, matching how it extends.
                if  (stage ==1 )
                    Message ="by lenght\n#Start";
               else if  (stage ==2)
                    Message ="by lenght\n#End";
                else if  (stage >2)
                    Message ="by lenght\n#Both";
               else  Message ="by lenght\n#None";
            }
            else if (mode ==1 )
            {
                // Geometry and point modes label 4 as nearest and any value outside 1 to 4 as
                // None.
                if  (stage ==1 )
                    Message ="by Geometryt\n#Start";
               else if  (stage ==2)
                    Message ="by Geometryt\n#End";
                else  if (stage ==3 )
                    Message ="by Geometryt\n#Both";
                else if(stage==4)
                    Message ="by Geometryt\n#nearest";
                else Message ="by Geometryt\n#None";
            }
            else 
            {
                // Any mode other than 0 and 1 gets these point labels, but only mode 2 computes a
                // curve, so other modes output null.
                if  (stage ==1 )
                    Message ="by Point\n#Start";
               else if  (stage ==2)
                    Message ="by Point\n#End";
                else if  (stage ==3)
                    Message ="by Point\n#Both";
                else if(stage==4)
                    Message ="by Point\n#nearest";
                else Message ="by Point\n#None";
            
            }
        
        Curve extCur=null;
        SubD subD =null ;
        CurveEnd toEnd;

        
        // by lenght
        if (mode ==0)
        {
            // Any count other than two, or a side below 3, uses only the first length and first
            // style for the end chosen by side. With no lengths supplied, the default of 2.85
            // applies. Side is cast to CurveEnd, so 0 is None and any side above 2 is Both.
            CurveEnd lenEnd = stage > 2 ? CurveEnd.Both : (CurveEnd)stage;
            // Example: lengths {5} with side 2 extends the end by 5; lengths {-1} with side 1
            // trims 1 from the start; lengths {3, 4} with side 1 still uses only 3.
            if (lenght.Count !=2 || stage < 3)  
            {
                if (lenght[0]>0)
                    extCur = curve.Extend(lenEnd, lenght[0], (CurveExtensionStyle) style[0]);
                else if (lenght[0]==0)
                    extCur = curve;
                else
                    extCur = curve.Trim(lenEnd, -lenght[0]) as Curve;
            } 
            else if (stage > 2 && lenght.Count ==2) 
            {
                // With two lengths and side 3 or above, each end gets its own length and style:
                // start uses length[0] and style[0], end uses length[1] and style[1]. When style
                // holds one entry, the end reuses style[0].
                if (lenght[0]>0)
                    curve = curve.Extend((CurveEnd)1, lenght[0], (CurveExtensionStyle) style[0]);
                else if (lenght[0]==0)
                    curve = curve.DuplicateCurve();
                else
                    curve = curve.Trim((CurveEnd)1, -lenght[0]) as Curve;
                // The end is worked on the curve already changed at the start, so lengths {3, -1}
                // give a curve 3 longer at the start and 1 shorter at the end.
                if(lenght[1]>0)
                    curve = curve.Extend((CurveEnd)2, lenght[1], (CurveExtensionStyle) style[style.Count > 1 ? 1 : 0]);
                else if (lenght[1]==0)
                    curve = curve.DuplicateCurve();
                else
                    curve = curve.Trim((CurveEnd)2, -lenght[1]) as Curve;
                extCur = curve;
            }

       }
          
        // Computed for every mode from the raw geometry list; geometry mode with side 4 recomputes
        // it from the converted list before using it.
        toEnd= AutomaticSide(geo, curve);
        if (mode ==1 )
        {
            // gg holds the geometry passed to Extend, with every SubD replaced by a Brep converted
            // from a duplicate of it.
            List<GeometryBase> gg =new List<GeometryBase>();
            for(int i =0 ;i <geo.Count ;++i )
            {
                if (geo[i].GetType() ==typeof(SubD))
                {
                    subD =geo[i].Duplicate() as SubD;
                    gg.Add(subD.ToBrep(new SubDToBrepOptions(false, SubDToBrepOptions.ExtraordinaryVertexProcessOption.LocalG1)));
                }
                else gg.Add(geo[i]);                    
            }
            // Needs a curve and at least one geometry object; otherwise extCur stays null in this
            // mode.
            if (curve!=null && geo.Count > 0)
            {
              // Side 4 picks whichever end lies nearer the curve point closest to the geometry;
              // any other side is cast directly, so 3 extends both ends.
              if (stage == 4)
              {
                  toEnd =  AutomaticSide(gg, curve);
                  extCur = curve.Extend((CurveEnd)toEnd, (CurveExtensionStyle) style[0], gg);
              }
              else  extCur = curve.Extend((CurveEnd)stage, (CurveExtensionStyle) style[0], gg);
            }
            
        }

        // by Point
        if (mode ==2 )
        {
           // Sides 0 to 2 cast directly to None, Start or End.
           if(stage <=2 )
                extCur = curve.Extend((CurveEnd)stage, (CurveExtensionStyle) style[0], pt1);
           if (stage ==3)   
           {
                // Start uses style[0]; end uses style[1] if present, else style[0], and is applied
                // to the curve already extended at its start.
                int n = style[0];
                if (style.Count >1) n = style[1];
                Curve reg = curve.Extend((CurveEnd)1, (CurveExtensionStyle) style[0], pt1);
                extCur = reg.Extend((CurveEnd)2, (CurveExtensionStyle) n, pt1);
           }
           if (stage ==4)   
           {
               // Side 4 compares the point's distance to each endpoint.
               toEnd=AutomaticSidePoint(pt1, curve);
                extCur = curve.Extend((CurveEnd)toEnd, (CurveExtensionStyle) style[0], pt1);
           }
        }
        da.SetData(0, extCur);
       }

       /// <summary>
       /// ClosestPoints sets pointPart to the curve point nearest any of the geometry objects; the
       /// end nearer that point wins, and ties go to End. Example: a line from (0,0,0) to (10,0,0)
       /// whose closest point is (2,0,0) gives distances 2 and 8, so Start.
       /// </summary>
       public static CurveEnd AutomaticSide(List<GeometryBase> g , Curve crv)
       {
            Point3d endPart = crv.PointAtEnd;
            Point3d startPart = crv.PointAtStart;
            Point3d pointPart, Atpoint; int x;
            crv.ClosestPoints(g, out pointPart, out Atpoint, out x);
            if ( startPart.DistanceTo(pointPart) <endPart.DistanceTo(pointPart) )
                return CurveEnd.Start;  
            return    CurveEnd.End;

        }
       /// <summary>
       /// Compares the point's own distances to the two endpoints; equal distances return End.
       /// </summary>
       public static CurveEnd AutomaticSidePoint(Point3d pts , Curve crv)
       {
            Point3d endPart = crv.PointAtEnd;
            if ( crv.PointAtStart.DistanceTo(pts) <endPart.DistanceTo(pts) )
                return CurveEnd.Start;  
            return    CurveEnd.End;

        }
       /// <summary>
       /// Places the component in the fifth exposure section of its panel.
       /// </summary>
       public override GH_Exposure Exposure
       {
           get { return GH_Exposure.quinary; }
       }
       protected override Bitmap Icon
       {
           get { return Resources.extend; }
       }

       /// <summary>
       /// Fixed identifier by which Grasshopper recognises this component in saved definitions, so
       /// it must stay the same.
       /// </summary>
       public override Guid ComponentGuid
       {
           get { return new Guid("5015E7B6-48E4-4D60-BDB5-92FDDD2281E6"); }
       }
    }
}
