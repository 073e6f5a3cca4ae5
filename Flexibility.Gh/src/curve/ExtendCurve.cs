/*
 * Grasshopper component that lengthens or shortens one curve and outputs the result. The mode
 * input picks the method: by a fixed length (a negative length trims instead), up to a set of
 * boundary objects, or up to a point. The side input picks which end or ends change, and the style
 * input picks the shape of the added piece. SolveInstance first converts the boundary list to
 * RhinoCommon geometry and reads the other inputs. It then writes a two-line status label under
 * the component, runs the chosen extension and sets the single output.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using System;
using System.Collections.Generic;


namespace Flexibility.Gh.curve
{
    public class ExtendCurve : GH_Component
    {

        /// <summary>
        /// Initializes a new instance of the ExtendCurve class.
        /// </summary>
        public ExtendCurve()
          : base("ExtendCurve", "ExtendCrv", "Flexibility.Gh\n\u000C ExtendCurve", "Flexibility.Gh", "Curve")
        { }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Input order fixes the indices used below: 0 curve, 1 boundary list, 2 point, 3
            // length, 4 side, 5 style, 6 mode. SolveInstance reads by these same numbers, so
            // reordering inputs here means changing both places.
            pManager.AddCurveParameter("Curve", "Crv" , "Curve", GH_ParamAccess.item);
            pManager.AddGeometryParameter("Geometry", "Geo", "GeometryToExtendcurveToIt/" +
                "Allowable object types are Curve,Surface,Brep.", GH_ParamAccess.list);
            pManager.AddPointParameter("Point", "Point", "Point to extend curve to it", GH_ParamAccess.item);
            pManager.AddNumberParameter("lenght", "lenght", "lenght to extend ot trim Curve", GH_ParamAccess.item, 2.85);
            pManager.AddIntegerParameter("side", "side", "side ToExtend /0=None/1=Start/2=End/3=Both ", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("style", "style", "style Toextend/0=Line/1=Arc/2=Smooth", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("mode", "mode", "Toextend/0=lenght/1=Geometry/2=Point", GH_ParamAccess.item, 0);

            // Named values let users pick from a menu. The integers match RhinoCommon's CurveEnd
            // enum (None 0, Start 1, End 2, Both 3), and SolveInstance casts side to that enum
            // directly.
            var extendParam = pManager[4] as Param_Integer;
            extendParam.AddNamedValue("#None?", 0);
            extendParam.AddNamedValue("#Start?", 1);
            extendParam.AddNamedValue("#End?", 2);
            extendParam.AddNamedValue("#Both?", 3);

            // Index 5 is the style input. Its values 0 to 2 line up with CurveExtensionStyle Line,
            // Arc and Smooth, the enum that style is cast to.
            var modeParam = pManager[5] as Param_Integer;
            modeParam.AddNamedValue("*Line?", 0);
            modeParam.AddNamedValue("*Arc?", 1);
            modeParam.AddNamedValue("*Smooth?", 2);

            // Index 6 is the mode input, whose three values select the three extension branches at
            // the end of SolveInstance.
            var styleParam = pManager[6] as Param_Integer;
            styleParam.AddNamedValue("*by lenght?", 0);
            styleParam.AddNamedValue("*by Geometry", 1);
            styleParam.AddNamedValue("*by Point?", 2);

            // Only the boundary list and the point may be left unconnected, since each is needed
            // by just one mode. The other inputs have defaults.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv",  "Curve", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>

        protected override void SolveInstance(IGH_DataAccess da)
        {
            // These starting values apply only when GetData finds nothing; connected inputs or
            // their registered defaults overwrite them.
            Curve c = null;
            List<Grasshopper.Kernel.Types.IGH_GeometricGoo> geometriesToExtend = new List<Grasshopper.Kernel.Types.IGH_GeometricGoo>();
            List<GeometryBase> geometries = new List<GeometryBase>();
            Point3d point = new Point3d();
            double  lenght = 2.87 ;
            int side = 1; int style = 1; int mode = 0;
            // Boundary items arrive as Grasshopper wrapper types. Each recognized wrapper is
            // unwrapped or converted to a GeometryBase so RhinoCommon's Extend overload can take
            // it, and items of any other type are dropped without a message.
            if (da.GetDataList(1, geometriesToExtend))
            {
                foreach (var geometry in geometriesToExtend)
                {
                    switch (geometry)
                    {
                        // Circles, rectangles, arcs and lines are RhinoCommon structs rather than
                        // GeometryBase objects, so they are turned into NURBS curves first.
                        case Grasshopper.Kernel.Types.GH_Circle gh_Circle:
                            geometries.Add(gh_Circle.Value.ToNurbsCurve());
                            break;
                        case Grasshopper.Kernel.Types.GH_Rectangle gh_Rectangle:
                            geometries.Add(gh_Rectangle.Value.ToNurbsCurve());
                            break;
                        case Grasshopper.Kernel.Types.GH_Arc gh_Arc:
                            geometries.Add(gh_Arc.Value.ToNurbsCurve());
                            break;
                        case Grasshopper.Kernel.Types.GH_Line gh_Line:
                            geometries.Add(gh_Line.Value.ToNurbsCurve());
                            break;
                        // A box likewise becomes a Brep, and a point is wrapped in a Point object
                        // so it can sit in the same list.
                        case Grasshopper.Kernel.Types.GH_Box gh_Box:
                            geometries.Add(gh_Box.Value.ToBrep());
                            break;
                        case Grasshopper.Kernel.Types.GH_Surface gh_Surface:
                            geometries.Add(gh_Surface.Value);
                            break;
                        case Grasshopper.Kernel.Types.GH_Point gh_Point:
                            geometries.Add(new Point(gh_Point.Value));
                            break;
                        case Grasshopper.Kernel.Types.GH_Curve gh_curve:
                            geometries.Add(gh_curve.Value);
                            break;
                        case Grasshopper.Kernel.Types.GH_Mesh gh_mesh:
                            geometries.Add(gh_mesh.Value);
                            break;
                        case Grasshopper.Kernel.Types.GH_Brep gh_Brep:
                            geometries.Add(gh_Brep.Value);
                            break;
                        case Grasshopper.Kernel.Types.GH_SubD gh_SubD:
                            geometries.Add(gh_SubD.Value);
                            break;

                    }
                }
            }
                // The return values of these reads are not checked, so an unconnected optional
                // point stays at the origin.
                da.GetData(0, ref c);
                da.GetData(2, ref point);
                da.GetData(3, ref lenght);
                da.GetData(4, ref side);
                da.GetData(5, ref style);
                da.GetData(6, ref mode);
            // The label shows the mode on the first line and the side on the second. Any side
            // above 2 reads as Both and anything below 1 as None, and any mode other than 0 or 1
            // is labeled as point mode.
            if (mode == 0)
            {
                if (side == 1)
                {
                    Message = "by lenght" + "\n#Start";

                }
                else if (side == 2)
                {
                    Message = "by lenght" + "\n#End";

                }
                else if (side > 2)
                {
                    Message = "by lenght" + "\n#Both";

                }
                else
                {
                    Message = "by lenght" + "\n#None";

                }

            }
            else if (mode == 1)
            {
                if (side == 1)
                {
                    Message = "by Geometryt" + "\n#Start";

                }
                else if (side == 2)
                {
                    Message = "by Geometryt" + "\n#End";

                }
                else if (side > 2)
                {
                    Message = "by Geometryt" + "\n#Both";

                }
                else
                {
                    Message = "by Geometryt" + "\n#None";

                }
            }
            else
            {
                if (side == 1)
                {
                    Message = "by Point" + "\n#Start";

                }
                else if (side == 2)
                {
                    Message = "by Point" + "\n#End";

                }
                else if (side > 2)
                {
                    Message = "by Point" + "\n#Both";

                }
                else
                {
                    Message = "by Point" + "\n#None";

                }
            }



            Curve extended = null;
            SubD subD = null;

            // The sign of the length picks the operation. For example, length 2 on side 2 adds 2
            // units past the end, 0 returns the input curve unchanged, and -1.5 trims 1.5 units
            // off that end.
            if (mode == 0)
            {
                if (lenght > 0)
                {
                    extended = c.Extend((CurveEnd)side, lenght, (CurveExtensionStyle)style);
                }
                else if (lenght == 0)
                { extended = c; }
                else extended = c.Trim((CurveEnd)side, -lenght);

            }
            if (mode == 1)
            {
                // A duplicate of each SubD boundary is converted to a Brep, with unpacked faces
                // and local G1 handling at extraordinary vertices. The other boundary objects pass
                // through as they are.
                List<GeometryBase> extendToGeomtry = new List<GeometryBase>();
                for (int i = 0; i < geometries.Count; i++)
                {
                    if (geometries[i].GetType() == typeof(SubD))
                    {
                        subD = geometries[i].Duplicate() as SubD;
                        extendToGeomtry.Add(subD.ToBrep(new SubDToBrepOptions(false, SubDToBrepOptions.ExtraordinaryVertexProcessOption.LocalG1)));
                    }
                    else extendToGeomtry.Add(geometries[i]);
                }

                // With no curve or an empty boundary list, extended stays null and null is written
                // to the output.
                if (c != null && geometries.Count != 0)
                    extended = c.Extend((CurveEnd)side, (CurveExtensionStyle)style, extendToGeomtry);
            }
            if (mode == 2)
            {
                // Side values 0 to 2 go straight to the point overload. For Both, the start is
                // extended to the point first, and that result's end is then extended to the same
                // point.
                if (side <= 2)
                    extended = c.Extend((CurveEnd)side, (CurveExtensionStyle)style, point);
                if (side > 2)
                {
                    Curve start = c.Extend(CurveEnd.Start, (CurveExtensionStyle)style, point);
                    extended = start.Extend(CurveEnd.End, (CurveExtensionStyle)style, point);
                }

            }

            // If the mode matched no branch, or an Extend call returned null, null is what gets
            // written.
            da.SetData(0, extended);
        }


        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get => Properties.Resources.extend; 

        }

        /// <summary>
        /// Quinary places the component in the fifth group of its panel tab.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }
        /// Gets the unique ID for this component. Do not change this ID after release.
        public override Guid ComponentGuid
        {
            get { return new Guid("5015E7B6-48E4-4D60-BDB5-92FDDD2281E6"); }
        }

    }
}
