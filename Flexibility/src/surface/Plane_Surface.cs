/*
 * Grasshopper component that builds a flat NURBS surface on an input plane. It takes two size
 * intervals, plus a degree and a control-point count for each direction, and outputs the surface
 * with a mesh of its control net. Inputs are read in registration order, then the surface is made,
 * then both outputs are set.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Drawing;

namespace Flexibility.surface
{
	public class Plane_Surface : GH_Component
	{
		public Plane_Surface() : base("Plane Surface", "PlaneSurface", "Flexibility\n\f Plane Surface", "Flexibility", "Surface")
		{
		}

		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			// Defaults let the component solve with nothing connected, giving a 15 by 15 extent on
			// world XY.
			pManager.AddPlaneParameter("Plane", "Pln", "Plane", GH_ParamAccess.item, Plane.WorldXY);
			pManager.AddIntervalParameter("XSize", "X", "XSize", GH_ParamAccess.item, new Interval(0, 15));
			pManager.AddIntervalParameter("YSize", "Y", "YSize", GH_ParamAccess.item, new Interval(0, 15));
			pManager.AddIntegerParameter("uDegree ", "Udeg", "uDegree ", GH_ParamAccess.item, 5);
			pManager.AddIntegerParameter("vDegree ", "Vdeg", "vDegree ", GH_ParamAccess.item, 5);
			// Degree 5 with 6 points is the smallest valid pair and gives one span each way, since
			// spans equal point count minus degree.
			pManager.AddIntegerParameter("uPtCount ", "Upt", "uPointCount ", GH_ParamAccess.item, 6);
			pManager.AddIntegerParameter("vPtCount ", "Vpt", "vPointCount ", GH_ParamAccess.item, 6);
		}

		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.AddSurfaceParameter("Surface", "Srf", "Surface", GH_ParamAccess.item);
			pManager.AddMeshParameter("Mesh", "Mesh", "M", GH_ParamAccess.item);

		}

		protected override void SolveInstance(IGH_DataAccess da)
		{
			Plane plane=new Plane();
			Interval xSize=new Interval();
			Interval ySize=new Interval();

			int uDegree = 5;
			int vDegree = 5;
			int uPointCount = 5;
			int vPointCount = 5;
			da.GetData(0,ref plane); 
			da.GetData(1,ref xSize);
			da.GetData(2,ref ySize); 
			da.GetData(3,ref uDegree);
			da.GetData(4,ref vDegree);
			da.GetData(5,ref uPointCount); 
			da.GetData(6,ref vPointCount);

			Rhino.Geometry.NurbsSurface nurbsSurface = Rhino.Geometry.NurbsSurface.CreateFromPlane(plane, xSize, ySize, uDegree, vDegree, uPointCount, vPointCount);
			// A null result means RhinoCommon rejected the inputs, so returning here leaves both
			// outputs empty.
			if (nurbsSurface == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Surface could not be created; each point count must be greater than its degree."); return; }
			
			// Meshes the control-point grid, not the surface itself: 6 by 6 points give 36
			// vertices and 25 quads.
			Mesh mesh = Mesh.CreateFromSurfaceControlNet(nurbsSurface);
			da.SetData(0, nurbsSurface);
			da.SetData(1, mesh);

		
		}




		protected override Bitmap Icon
		{
			get
			{
				return Properties.Resources.Plane_Surface;
			}
		}

		public override GH_Exposure Exposure
		{
			get
			{
				return GH_Exposure.tertiary;
			}
		}

		public override Guid ComponentGuid
		{
			get
			{
				// Grasshopper matches saved instances of the component by this GUID, so it must
				// not change.
				return new Guid("97B53023-19BD-4BE5-B98E-7491CD76A03B");
			}
		}
	}

}
