using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

public static class Fillet
{
    /// <summary>
    /// Fillet the corners of a curve.
    /// </summary>
    /// <param name="curve">The input curve</param>
    /// <param name="Radius">The fillet radius</param>
    /// <returns>A Curve Filleted.</returns>
    public static Curve FilletCorner(Curve curve, double Radius)
    {
        // A null or invalid curve gives null rather than a curve, so callers must check the
        // result.
        if (curve == null || !curve.IsValid)
            return null;

        // A negative radius returns the same curve instance, not a copy.
        if (Radius < 0.0)
            return curve;
        // A radius below the model tolerance would give arcs too small to matter, so the same
        // instance comes back unchanged.
        if (Radius < RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
            return curve;


        Curve filletedCurve = null;
        Polyline pline;
        // Polylines are filleted from their vertices. Any other curve is split at its C0 kinks and
        // filleted with Curve.GetFilletPoints.
        if (curve.TryGetPolyline(out pline))
            filletedCurve = FilletPolylineCorners(pline, Radius);
        else
            filletedCurve = FilletCurveCorners(curve, Radius);

        return filletedCurve;
    }

    //---------------------
    // HELPER: construyo un arco con startPoint, startTangent y endPoint
    private static Arc CreateArc_SED(Point3d start, Point3d end, Vector3d startTangent)
    {
        // Returns Arc.Unset when the endpoints coincide within tolerance or the tangent is
        // degenerate. Callers test IsValid before using the arc.
        if (start.DistanceTo(end) < RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
            return Arc.Unset;
        if (startTangent.IsTiny(1e-12))
            return Arc.Unset;
        return new Arc(start, startTangent, end);
    }

    // Fillet polyline, insertando siempre el arco descripto por (start,tangent,end).
    public static PolyCurve FilletPolylineCorners(Polyline p, double radius)
    {
        var pc = new PolyCurve();
        double tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
        // In a closed polyline the last point repeats p[0], so the corner at p[0] takes p[Count -
        // 2] as its previous point.
        bool isClosed = p.IsClosed;

        // --- Cierre: si es cerrada, filletamos también el vértice que cruza el origen
        if (isClosed)
        {
            Arc arcClose = FilletSegments(p[p.Count - 2], p[0], p[1], radius);
            if (arcClose.IsValid)
            {
                // The arc at the seam goes in first. Every later connector starts from
                // pc.PointAtEnd, and the last closing line returns to this arc's start.
                pc.Append(arcClose);
            }
        }

        // --- Filetear los vértices internos
        for (int i = 1; i < p.Count - 1; ++i)
        {
            Arc arc = FilletSegments(p[i - 1], p[i], p[i + 1], radius);
            // A corner whose arc cannot be built adds no segments here.
            if (!arc.IsValid) continue;

            // Conectar con el último punto en el PolyCurve, no con p[i]
            Point3d startConnect = (pc.SegmentCount > 0) ? pc.PointAtEnd : p[0];
            // Connectors shorter than tolerance are skipped so the PolyCurve gets no zero-length
            // pieces.
            if (startConnect.DistanceTo(arc.StartPoint) > tol)
                pc.Append(new LineCurve(startConnect, arc.StartPoint));

            pc.Append(arc);
        }

        // --- Conectar con el final
        if (isClosed)
        {
            if (pc.PointAtEnd.DistanceTo(pc.PointAtStart) > tol)
                pc.Append(new LineCurve(pc.PointAtEnd, pc.PointAtStart));
        }
        else
        {
            // An open polyline with no valid arcs becomes a single line from p[0] to p.Last.
            Point3d endConnect = (pc.SegmentCount > 0) ? pc.PointAtEnd : p[0];
            if (endConnect.DistanceTo(p.Last) > tol)
                pc.Append(new LineCurve(endConnect, p.Last));
        }
        return pc;
    }

    private static Arc FilletSegments(Point3d A, Point3d B, Point3d C, double radius)
    {
        // Zero-length legs have no direction, so no arc is possible.
        double lenAB = A.DistanceTo(B);
        double lenBC = B.DistanceTo(C);
        if (lenAB < 1e-9 || lenBC < 1e-9) return Arc.Unset;

        // vectores desde B hacia A y hacia C
        Vector3d vAB = A - B;
        Vector3d vBC = C - B;

        // direcciones unitarias desde B hacia A y hacia C
        Vector3d uA = vAB; uA.Unitize();
        // These are unit directions pointing from B towards A and towards C.
        Vector3d uC = vBC; uC.Unitize();

        // ángulo interno entre los dos vectores
        double theta = Vector3d.VectorAngle(uA, uC);

        // distancia del tangent point desde B:
        double dist = (radius / Math.Tan(0.5 * theta));

        // limitar si es muy grande
        if (dist > 0.5 * lenAB) dist = 0.5 * lenAB;
        // The tangent distance is capped at half of each leg so arcs at neighbouring corners
        // cannot overlap. When capped, the arc is tighter than the requested radius.
        if (dist > 0.5 * lenBC) dist = 0.5 * lenBC;

        // puntos tangentes
        Point3d T1 = B + uA * dist; // sobre BA
        // With a right angle, tan(theta/2) = 1 and dist = radius. For radius 2 and legs of 10, T1
        // and T2 sit 2 from B. On a straight run (theta = pi), dist is near 0, and CreateArc_SED
        // rejects the arc because T1 and T2 coincide.
        Point3d T2 = B + uC * dist; // sobre BC

        // tangente en T1 hacia B: vector desde T1 hacia B = B - T1 = -uA*dist
        // la dirección en T1 es la dirección de entrada en B: (-uA)
        Vector3d tangentAtT1 = B-A;

        // Crear arco usando start=T1, end=T2, startDirection=tangentAtT1
        Arc arc = CreateArc_SED(T1, T2,tangentAtT1);
        return arc;
    }

    /// <summary>
    /// Redondea esquinas de una curva usando Curve.GetFilletPoints.
    /// </summary>
    /// <param name="c">Curva original</param>
    /// <param name="radius">Radio de fillet</param>
    /// <returns>Curva resultante con esquinas redondeadas</returns>
    public static Curve FilletCurveCorners(Curve c, double radius)
    {
        // A periodic curve is returned as an unchanged copy.
        if (c.IsPeriodic)
            return c.DuplicateCurve();

        // Crear subsegmentos desde las discontinuidades (esquinas)
        List<Curve> segments = CreateCurveSegments(c);
        if (segments == null || segments.Count == 0)
            return c.DuplicateCurve();

        var pc = new PolyCurve();
        // With one segment the loop does not run, and only segments[idx] is appended.
        int idx = segments.Count - 1;

        // Caso especial: si la curva es cerrada
        if (c.IsClosed && segments.Count > 1)
        {
            // For a closed curve, the corner where the last segment meets the first is filleted
            // first. Both segments are trimmed so the loop below works on the shortened pieces.
            if (FilletArc(segments[idx], segments[0], radius, out double tA, out double tB, out Arc arc))
            {
                pc.Append(arc);
                segments[idx] = segments[idx].Trim(segments[idx].Domain.Min, tA);
                segments[0] = segments[0].Trim(tB, segments[0].Domain.Max);
            }
        }

        // Resto de las esquinas internas
        for (int i = 0; i < segments.Count - 1; i++)
        {
            Curve A = segments[i];
            Curve B = segments[i + 1];

            if (FilletArc(A, B, radius, out double tA, out double tB, out Arc arc))
            {
                // Recortar y agregar el arco al PolyCurve
                A = A.Trim(A.Domain.Min, tA);
                // The trimmed next segment is written back, so the next corner and the final
                // append use the shortened piece.
                segments[i + 1] = B.Trim(tB, B.Domain.Max);

                pc.Append(A);
                pc.Append(arc);
            }
            else
            {
                // Si no hay fillet posible, conservar la original
                pc.Append(A);
            }
        }

        // Añadir el último segmento
        pc.Append(segments[idx]);

        return pc;
    }

    /// <summary>
    /// Helper para usar Curve.GetFilletPoints y devolver los puntos tangentes y el arco.
    /// </summary>
    private static bool FilletArc(Curve A, Curve B, double radius, out double tA, out double tB, out Arc arc)
    {
        // The parameter hints pick the corner where A ends and B starts. When this fails, the out
        // values are set to NaN and Unset.
        bool result = Curve.GetFilletPoints(A, B, radius, A.Domain.Max, B.Domain.Min, out tA, out tB, out Plane plane);
        if (!result)
        {
            tA = double.NaN;
            tB = double.NaN;
            arc = Arc.Unset;
            return false;
        }

        Point3d A1 = A.PointAt(tA);
        Point3d A2 = B.PointAt(tB);
        // The arc is built from A's tangent at the trim point, not from the returned plane.
        Vector3d tangent = A.TangentAt(tA);

        arc = CreateArc_SED(A1, A2, tangent);
        // This can be false even after GetFilletPoints succeeded. Callers use tA and tB only when
        // it is true.
        return arc.IsValid;
    }

    /// <summary>
    /// Divide una curva en segmentos separados por discontinuidades C0.
    /// </summary>
    private static List<Curve> CreateCurveSegments(Curve c)
    {
        var segments = new List<Curve>();
        double start = c.Domain.Min;
        double end = c.Domain.Max;
        double t;

        while (c.GetNextDiscontinuity(Continuity.C0_continuous, start, end, out t))
        {
            Curve seg = c.Trim(start, t);
            // Null trims are skipped, so the list can hold fewer pieces than there are kinks.
            if (seg != null)
            {
                // A one-segment PolyCurve is unwrapped to its single segment.
                if (seg is PolyCurve pline && pline.SegmentCount == 1)
                    seg = pline.SegmentCurve(0);

                segments.Add(seg);
            }
            start = t;
        }

        // Añadir el último pedazo
        if (end > start + 1e-9)
        {
            Curve last = c.Trim(start, end);
            if (last != null) segments.Add(last);
        }

        return segments;
    }
}
