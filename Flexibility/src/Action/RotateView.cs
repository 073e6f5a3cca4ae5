using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Flexibility.action
{
	/// <summary>
	/// Turns a viewport by the angle input around the Vector input, pivoting on the centre of the
	/// supplied geometry, each time it solves with Run true.
	/// </summary>
	public class RotateView : GH_Component
	{
		bool _degreesTol;
		/// <summary>
		/// Each implementation of GH_Component must provide a public 
		/// constructor without any arguments.
		/// Category represents the Tab in which the component will appear, 
		/// Subcategory the panel. If you use non-existing tab or panel names, 
		/// new tabs/panels will automatically be created.
		/// </summary>
		public RotateView()
		  : base("RotateView", "RotateView",
			  "Flexibility\n\fRotateView ",
			  "Flexibility", "Action")
		{
		}

		/// <summary>
		/// Registers all the input parameters for this component.
		/// </summary>
		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			pManager.AddGeometryParameter("Geometry", "Geo", "Geometry", GH_ParamAccess.list);
			pManager.AddBooleanParameter("Run", "Run", "Run", GH_ParamAccess.item, false);
			pManager.AddTextParameter("ViewportNames", "ViewNames", "ViewportNames\n if no name The ActiveView will be View", GH_ParamAccess.item);
			pManager.AddNumberParameter("AngleRotation", "Angle", "angleRotation", GH_ParamAccess.item, 2.5);
			// The default axis is world Z, so without a vector the view turns about a vertical
			// line through the geometry centre.
			pManager.AddVectorParameter("Vector", "vector", "Vector for Rotate around it", GH_ParamAccess.item, Rhino.Geometry.Vector3d.ZAxis);
			pManager[2].Optional = true;
			// Marking the input as an angle lets the user switch it between degrees and radians in
			// the Grasshopper UI.
			Param_Number p = (Param_Number)pManager[3];
			p.AngleParameter = true;
		}

		/// <summary>
		/// Registers all the output parameters for this component.
		/// </summary>
		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
		}
		protected override void BeforeSolveInstance()
		{
			// The unit setting is read before each solution so SolveInstance knows whether to
			// convert the angle.
			_degreesTol = ((Param_Number)Params.Input[3]).UseDegrees;

		}
		/// <summary>
		/// This is the method that actually does the work.
		/// </summary>
		/// <param name="da">The DA object is used to retrieve from inputs and store in outputs.</param>
		protected override void SolveInstance(IGH_DataAccess da)
		{
			double angleToRotate = 2.8888888888888;


			List<IGH_GeometricGoo> GGs = new List<IGH_GeometricGoo>();
			// With no geometry the component stops here, so there is no pivot point and the view
			// is not turned.
			if (!da.GetDataList(0, GGs)) return;
			List<GeometryBase> compiledGeometry = new List<GeometryBase>();

			foreach (var GG in GGs)
			{
				// Each wrapper is turned into a GeometryBase so the bounding box can take them all
				// together. Types not listed here are skipped and do not move the pivot.
				switch (GG)
				{
					case GH_Circle circle:
						compiledGeometry.Add(circle.Value.ToNurbsCurve());
						break;

					case GH_Rectangle rectangle:
						compiledGeometry.Add(rectangle.Value.ToNurbsCurve());
						break;

					case GH_Arc arc:
						compiledGeometry.Add(arc.Value.ToNurbsCurve());
						break;

					case GH_Line line:
						compiledGeometry.Add(line.Value.ToNurbsCurve());
						break;

					case GH_Box box:
						compiledGeometry.Add(box.Value.ToBrep());
						break;

					case GH_Surface surface:
						compiledGeometry.Add(surface.Value);
						break;

					case GH_Point point:
						compiledGeometry.Add(new Rhino.Geometry.Point(point.Value));
						break;

					case GH_Curve curve:
						compiledGeometry.Add(curve.Value);
						break;

					case GH_Mesh mesh:
						compiledGeometry.Add(mesh.Value);
						break;

					case GH_Brep brep:
						compiledGeometry.Add(brep.Value);
						break;

					case GH_SubD subD:
						compiledGeometry.Add(subD.Value);
						break;



				}
			}
			RhinoDoc doc = RhinoDoc.ActiveDoc;
			bool run = false;
			string viewName = "";
			double angleRotation = 0;
			Rhino.Geometry.Vector3d vector = new Rhino.Geometry.Vector3d();

			da.GetData(1, ref run);
			// The view name is optional. takeName is true only when a name was supplied; otherwise
			// the active view is used.
			bool takeName = da.GetData(2, ref viewName);
			da.GetData(3, ref angleRotation);
			da.GetData(4, ref vector);


			Rhino.Display.RhinoViewport vv = new Rhino.Display.RhinoViewport();

			BoundingBox bb = bbx(compiledGeometry);
			Rhino.Display.RhinoView _view = doc.Views.ActiveView;
			// The second argument makes the name match case-sensitive.
			if (takeName) _view = RhinoDoc.ActiveDoc.Views.Find(viewName, true);
			if (_view == null)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No view found with the name " + viewName);
				return;
			}
			if (run)
			{
				// Rotate takes radians. For example, 45 in degree mode becomes about 0.7854.
				angleToRotate =  _degreesTol?
							  RhinoMath.ToRadians(angleRotation)
							  : angleRotation;
				// The pivot is the centre of the combined bounding box. For a single box from
				// 0,0,0 to 2,4,6 the view turns about 1,2,3.
				_view.ActiveViewport.Rotate(angleToRotate, vector, bbx(compiledGeometry).Center);
			}
			// The redraw runs whether or not Run is true, so the viewport refreshes on every
			// solution.
			_view.Redraw();
		}
		/// <summary>
		/// Provides an Icon for every component that will be visible in the User Interface.
		/// Icons need to be 24x24 pixels.
		/// </summary>
		protected override System.Drawing.Bitmap Icon
		{
			get
			{
				// You can add image files to your project resources and access them like this:
				return Properties.Resources.RotateView;
			}
		}

		public override GH_Exposure Exposure => GH_Exposure.quarternary;
		/// <summary>
		/// Combines the bounding boxes of all items. The result starts as Unset, so an empty list
		/// returns an Unset box, and the first Union takes the first item's box.
		/// </summary>
		private BoundingBox bbx(List<GeometryBase> geometry)
		{
			List<GeometryBase> g = geometry;
			Rhino.Geometry.Box box = new Box();
			Rhino.Geometry.BoundingBox bbx = BoundingBox.Unset;
			List<Rhino.Geometry.Box> boxes = new List<Rhino.Geometry.Box>();
			Rhino.Geometry.BoundingBox BBX = BoundingBox.Unset;
			List<Rhino.Geometry.Box> bB = new List<Rhino.Geometry.Box>();
			for (int i = 0; i < g.Count; i++)
			{
				bbx = g[i].GetBoundingBox(false);
				BBX.Union(bbx);
				boxes.Add(box);
			}
			return BBX;
		}
		/// <summary>
		/// Gets the unique ID for this component. Do not change this ID after release.
		/// </summary>
		public override Guid ComponentGuid
		{
			get { return new Guid("720C8140-C7AE-4646-AFAC-33683367887F"); }
		}
	}
}
