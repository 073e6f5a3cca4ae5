// Stand-in for Rhino's document (Rhino.RhinoDoc): its objects are kept in a Rhino3dm File3dm, so
// what is added can be counted, read back and saved as a real .3dm file.
using System;
using Rhino.FileIO;

namespace Rhino
{
    public class RhinoDoc
    {
        public static RhinoDoc ActiveDoc { get; } = new RhinoDoc();
        public File3dm Model { get; } = new File3dm();
        public File3dmObjectTable Objects => Model.Objects;
        public double ModelAbsoluteTolerance { get; set; } = 0.001;
        public double ModelAngleToleranceRadians { get; set; } = Math.PI / 180;
        public double ModelAngleToleranceDegrees => ModelAngleToleranceRadians * 180 / Math.PI;
    }
}
