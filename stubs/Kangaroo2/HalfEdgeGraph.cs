// Stand-in for the Kangaroo2 plug-in's half-edge graph of lines (its multi-pipe methods): line
// ends within the tolerance are one node, and each line is two half-edges, one each way, stored
// side by side.
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Kangaroo2Component.UtilityComponents.MultiPipeMethods
{
    public class HalfEdgeGraph
    {
        public List<Node> Nodes { get; } = new List<Node>();
        public List<HalfEdge> HalfEdges { get; } = new List<HalfEdge>();

        public void AddEdge(Line line, double tolerance)
        {
            Node from = NodeAt(line.From, tolerance), to = NodeAt(line.To, tolerance);
            var there = new HalfEdge(from, to); var back = new HalfEdge(to, from);
            HalfEdges.Add(there); HalfEdges.Add(back);
            from.Outgoing.Add(there); to.Outgoing.Add(back);
        }

        private Node NodeAt(Point3d point, double tolerance)
        {
            var node = Nodes.FirstOrDefault(n => n.Position.DistanceTo(point) <= tolerance);
            if (node == null) Nodes.Add(node = new Node(point));
            return node;
        }
    }

    public class Node
    {
        internal Node(Point3d position) { Position = position; }
        public Point3d Position { get; }
        internal List<HalfEdge> Outgoing { get; } = new List<HalfEdge>();

        /// <summary>Where the node's edges lead, one point an edge.</summary>
        public List<Point3d> GetNeighbourPositions() => Outgoing.Select(h => h.End.Position).ToList();
    }

    public class HalfEdge
    {
        internal HalfEdge(Node start, Node end) { Start = start; End = end; }
        internal Node Start { get; }
        internal Node End { get; }

        public Line GetLine() => new Line(Start.Position, End.Position);

        public Vector3d GetDirection(bool unitize)
        {
            var d = End.Position - Start.Position;
            if (unitize) d.Unitize();
            return d;
        }
    }
}
