using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Flexibility.tick
{
    /// <summary>
    /// Collects curves to draw as a component's preview, each with its colour and width. Mode 0
    /// keeps the whole curve; any other mode draws it dashed, in pieces of one unit with gaps of
    /// one unit.
    /// </summary>
    public class CurveProcessor
    {
        private readonly List<Curve> _curves = new List<Curve>();
        private readonly List<Color> _colors = new List<Color>();
        private readonly List<int> _widths = new List<int>();

        public void Clear()
        {
            _curves.Clear();
            _colors.Clear();
            _widths.Clear();
        }

        public void ProcessCurve(Curve curve, int mode, Color colour, int width)
        {
            if (curve == null) return;
            var pieces = new List<Curve> { curve };
            if (mode != 0)
            {
                pieces.Clear();
                double length = curve.GetLength();
                for (double s = 0; s < length; s += 2.0)
                {
                    var piece = curve.Trim(Param(curve, s), Param(curve, System.Math.Min(s + 1.0, length)));
                    if (piece != null) pieces.Add(piece);
                }
            }
            foreach (var piece in pieces)
            {
                _curves.Add(piece);
                _colors.Add(colour);
                _widths.Add(width);
            }
        }

        private static double Param(Curve curve, double length) =>
            curve.Domain.ParameterAt(length / curve.GetLength());

        public void DrawViewportWires(IGH_PreviewArgs args)
        {
            for (int i = 0; i < _curves.Count; i++)
                args.Display.DrawCurve(_curves[i], _colors[i], _widths[i]);
        }
    }
}
