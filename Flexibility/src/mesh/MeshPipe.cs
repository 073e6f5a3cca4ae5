/*
 * Grasshopper component that wraps Mesh.CreateFromCurvePipe. It sweeps a mesh pipe of the given
 * radius along a curve, taking the segment count around the pipe, the lengthwise accuracy,
 * faceting and cap style from the inputs. When a local segment count is supplied, the nested
 * number helpers first reparameterize the curve to 0..1 and cut that domain into equal intervals
 * for the pipe call; otherwise the interval list stays empty.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using Flexibility.Properties;

using Rhino;
using Grasshopper;

namespace Flexibility.mesh
{
    public class MeshPipe : GH_Component
    {
        public MeshPipe()
          : base("Mesh Pipe", "MeshPipe", "Flexibility\n\u000C MeshPipe",
              "Flexibility", "Mesh")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "crv", "curve", GH_ParamAccess.item);
            pManager.AddNumberParameter("Radius", "R", "Radius",
                           GH_ParamAccess.item, 0.855);
            pManager.AddIntegerParameter("Accuracy", "Ac", "Accuracy",
                                     GH_ParamAccess.item, 30);
            pManager.AddIntegerParameter("Segment", "Seg", "Segment",
                                        GH_ParamAccess.item, 5);
            pManager.AddBooleanParameter("faceted", "face", "faceted",
                                       GH_ParamAccess.item,false);
            pManager.AddIntegerParameter("Lsegment", "Lseg", "Lsegment",
                                     GH_ParamAccess.item);
            // The cap value is cast straight to MeshPipeCapStyle, so the named values below must
            // keep the enum's numbering.
            pManager.AddIntegerParameter("Cap", "C?", "Cap",
                                   GH_ParamAccess.item, 2);
            pManager[5].Optional = true;
            //
            ((Param_Integer)pManager[6]).AddNamedValue("None", 0);
            ((Param_Integer)pManager[6]).AddNamedValue("Flat", 1);
            ((Param_Integer)pManager[6]).AddNamedValue("Box", 2);
            ((Param_Integer)pManager[6]).AddNamedValue("Dome", 3);
           
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Curve crv = null;
            // These locals matter only when an input has no data; for the inputs that have
            // registered defaults (0.855, 30, 5, false, 2), those defaults normally replace them.
            double raduis = 0.86;
            int accuracy = 30;
            int edge = 8;
            bool faceted=false;
            int cap = 1;
            int localsegment = 8;
            da.GetData(0, ref crv);
            da.GetData(1, ref raduis);
            da.GetData(2, ref accuracy);
            da.GetData(3, ref edge);
            da.GetData(4, ref faceted);
            // set is true only when Lsegment has data, and it decides whether intervals are built.
            bool set= da.GetData(5, ref localsegment);
            // Reparameterizing to 0..1 lets the fractions built below serve directly as curve
            // parameters.
            number.rp(ref crv);
            // For the cap we can specify none, flat, box or dome
            da.GetData(6, ref cap);
            var list = new List<Interval>();
            var localdomain = new List<double>();
            // Example: Lsegment 4 gives steps of 0.25, so localdomain becomes 0, 0.25, 0.5, 0.75,
            // 1 and consecutive turns it into four intervals.
            var divide = (double)1 / localsegment;
            var count1 = 0.0;
            localdomain.Add(0);
            if (set)
            {
                for (var i = 0; i < localsegment; i++)
                {
                    count1 = count1 + divide;
                    localdomain.Add(count1);
                }

                list = number.consecutive(localdomain);
            }

           // edge is the number of segments around the pipe and accuracy its lengthwise density;
           // with an empty list no local intervals are given.
           var  meshpipe =  Mesh.CreateFromCurvePipe(crv, raduis, edge, accuracy, (MeshPipeCapStyle)cap, faceted, list);
            da.SetData(0, meshpipe);
        }
        


        protected override System.Drawing.Bitmap Icon => Resources.meshPipe;
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("F7BF0019-A5B9-4E16-9B06-9E22F9236E44");
            }
        }

        public static class number
        {
            /// <summary>
            /// Pairs each value with the next one, so n values yield n - 1 intervals and fewer than
            /// two yield an empty list.
            /// </summary>
            public static List<Interval> consecutive(List<double> number)
            {
                var prealist = new List<Interval>();
                for (var i = 1; i < number.Count; i++)
                {
                    dynamic pre = new Interval(number[i - 1], number[i]);
                    prealist.Add(pre);
                }

                return prealist;
            }


            public static void rp(ref Curve curve)
            {
                // Changes the curve's Domain in place through the ref parameter; only the
                // parameter range changes, not the shape.
                var interval = new Interval(0, 1);
                curve.Domain = interval;
            }
        }
    }
}
