/*
 * Draws a curved length dimension beside each open planar input curve as a Grasshopper preview,
 * and can bake it into the active Rhino document. SolveInstance reads the inputs and detects a
 * False-to-True edge on Bake through the static BakeStates map, which is keyed by component
 * instance. It then calls CreatePreview, which picks one DimensionStyle for the pass and derives
 * annotation sizes from it. For each curve, CreatePreview offsets the curve toward the Side Point
 * and builds a GeometryBundle of offset curve, two leader arrows, two cross lines and a length
 * label. BakeBundles runs only on that edge, with Run on and at least one bundle, and adds every
 * bundle inside one undo record, deleting what it added if any step throws. Style and mask
 * settings go through reflection helpers that try several property names and swallow failures, so
 * those settings are applied where the platform allows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Flexibility.Properties;

namespace Flexibility.Mat
{
    public class DimCurve_OBSOLETE : GH_Component
    {
        private const double DEFAULT_OFFSET_DISTANCE = 10.0;
        private const double DEFAULT_TOWARD = 5.0;
        private const double DEFAULT_AWAY = 2.5;
        private const double DEFAULT_EXTENSION = 2.5;
        private const int DEFAULT_PRECISION = 2;
        /// <summary>
        /// Step length from each arrow's first point to its second point along the tangent, and
        /// also the fallback leader arrow length when the style gives none.
        /// </summary>
        private const double LEADER_DIRECTION_LENGTH = 1.0;
        /// <summary>
        /// Multiplied by the model absolute tolerance to give a floor for leader point spacing and
        /// arrow size; with tolerance 0.001 the floor is 0.01, so the 1.0 default wins.
        /// </summary>
        private const double TOLERANCE_POINT_SPACING_FACTOR = 10.0;

        /// <summary>
        /// Holds the last Bake value per component instance across solves, so a bake fires once per
        /// False-to-True change; the dictionary is static and shared by all instances, and
        /// InstanceGuid keys keep their states apart.
        /// </summary>
        private static readonly Dictionary<Guid, bool> BakeStates = new Dictionary<Guid, bool>();

        public DimCurve_OBSOLETE()
            : base("DimCurve", "DimCurve", "Flexibility\n \fDimCurve", "Flexibility", "Mat")
        {
        }

        /// <summary>
        /// The registration order fixes the indices 0 to 14 that SolveInstance reads with
        /// DA.GetData, so adding or moving an input means updating those indices too.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Crv", "Open planar curves to dimension.", GH_ParamAccess.list);
            // An Unset default lets CreatePreview detect a missing side point through IsValid and
            // fall back to the curve plane origin.
            pManager.AddPointParameter("Side Point", "Side", "A point indicating the offset side.", GH_ParamAccess.item, Point3d.Unset);
            pManager.AddNumberParameter("Offset", "Offset", "Dimension curve offset distance.", GH_ParamAccess.item, DEFAULT_OFFSET_DISTANCE);
            pManager.AddNumberParameter("Toward", "Toward", "Extension line distance toward the source curve.", GH_ParamAccess.item, DEFAULT_TOWARD);
            pManager.AddNumberParameter("Away", "Away", "Extension line distance away from dimension curve.", GH_ParamAccess.item, DEFAULT_AWAY);
            pManager.AddNumberParameter("Extension", "Ext", "Dimension curve extension at both ends.", GH_ParamAccess.item, DEFAULT_EXTENSION);
            pManager.AddBooleanParameter("Text In View", "TextView", "Reserved input for compatibility with the original script.", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Run", "Run", "Enable preview generation.", GH_ParamAccess.item, true);
            // The rising edge is detected in SolveInstance; holding this True does not bake again
            // on later solves.
            pManager.AddBooleanParameter("Bake", "Bake", "Bake dimensions on a False-to-True trigger.", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Group", "Group", "Create one independent Rhino group for each input curve.", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("By Style", "ByStyle", "Use the current Rhino DimensionStyle without manual overrides.", GH_ParamAccess.item, true);
            pManager.AddNumberParameter("Text Height", "TextHeight", "Custom text height when By Style is False.", GH_ParamAccess.item, 1.0);
            pManager.AddIntegerParameter("Precision", "Precision", "Length precision when By Style is False.", GH_ParamAccess.item, DEFAULT_PRECISION);
            pManager.AddNumberParameter("Arrow Size", "ArrowSize", "Leader arrow size when By Style is False.", GH_ParamAccess.item, 1.0);
            pManager.AddTextParameter("Arrow Style", "ArrowStyle", "Leader arrow type when By Style is False.", GH_ParamAccess.item, "SolidTriangle");
        }

        /// <summary>
        /// Output indices 0, 1 and 2 must match the DA.SetData calls at the end of SolveInstance.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Preview", "Preview", "Generated preview geometry.", GH_ParamAccess.list);
            pManager.AddGenericParameter("Baked IDs", "IDs", "Rhino object IDs created during the last bake.", GH_ParamAccess.list);
            pManager.AddTextParameter("Status", "Status", "Component status and bake report.", GH_ParamAccess.item);
        }

        /// <summary>
        /// Resolved sizes for one preview pass, filled by GetAnnotationValues and then partly
        /// overwritten by CreatePreview; CreateBundle, CreateText and BakeBundles read it.
        /// ArrowStyle holds whatever the style property returned, or a trimmed override string.
        /// </summary>
        private class AnnotationStyleValues
        {
            public double Toward;
            public double Away;
            public double Extension;
            public double ArrowSize;
            public double TextHeight;
            public int Precision;
            public double MaskOffset;
            public object ArrowStyle;

            public AnnotationStyleValues(double toward, double away, double extension, double arrowSize, double textHeight, int precision, double maskOffset, object arrowStyle)
            {
                Toward = toward;
                Away = away;
                Extension = extension;
                ArrowSize = arrowSize;
                TextHeight = textHeight;
                Precision = precision;
                MaskOffset = maskOffset;
                ArrowStyle = arrowStyle;
            }
        }

        /// <summary>
        /// All geometry for one dimensioned curve; CreatePreview keeps these for preview output and
        /// BakeBundles adds them to the document.
        /// </summary>
        private class GeometryBundle
        {
            public Curve DimensionCurve;
            public Leader StartArrow;
            public Leader EndArrow;
            public Curve StartCross;
            public Curve EndCross;
            public TextEntity LengthText;

            public GeometryBundle(Curve dimensionCurve, Leader startArrow, Leader endArrow, Curve startCross, Curve endCross, TextEntity lengthText)
            {
                DimensionCurve = dimensionCurve;
                StartArrow = startArrow;
                EndArrow = endArrow;
                StartCross = startCross;
                EndCross = endCross;
                LengthText = lengthText;
            }

            /// <summary>
            /// Returns the six parts with fixed names in a fixed order; the names become the
            /// CurveDim_ object names at bake and appear in bake errors. CreatePreview skips null
            /// entries, but at bake a null entry makes AddGeometry return Guid.Empty and aborts the
            /// bake.
            /// </summary>
            public List<KeyValuePair<string, GeometryBase>> Items()
            {
                return new List<KeyValuePair<string, GeometryBase>>()
                {
                    new KeyValuePair<string, GeometryBase>("DimensionCurve", DimensionCurve),
                    new KeyValuePair<string, GeometryBase>("StartArrow", StartArrow),
                    new KeyValuePair<string, GeometryBase>("EndArrow", EndArrow),
                    new KeyValuePair<string, GeometryBase>("StartCross", StartCross),
                    new KeyValuePair<string, GeometryBase>("EndCross", EndCross),
                    new KeyValuePair<string, GeometryBase>("LengthText", LengthText)
                };
            }
        }

        private double PositiveFloat(object value, double fallback)
        {
            if (value == null) return fallback;

            double number;
            try
            {
                number = Convert.ToDouble(value);
            }
            catch
            {
                return fallback;
            }

            return number <= 0.0 ? fallback : number;
        }

        /// <summary>
        /// Converts to int and clamps the result to 0..15, so 20 becomes 15 and -1 becomes 0; null
        /// or an unconvertible value returns fallback instead of clamping it.
        /// </summary>
        private int ValidPrecision(object value, int fallback)
        {
            if (value == null) return fallback;

            int precision;
            try
            {
                precision = Convert.ToInt32(value);
            }
            catch
            {
                return fallback;
            }

            return Math.Max(0, Math.Min(precision, 15));
        }

        /// <summary>
        /// Vector3d is a struct, so the argument is left as it was; a zero vector throws
        /// ArgumentException, which propagates out of CreateBundle and CreatePreview to the caller.
        /// </summary>
        private Vector3d Unitized(Vector3d vector)
        {
            Vector3d result = new Vector3d(vector);
            if (!result.Unitize()) throw new ArgumentException("Zero length vector.");
            return result;
        }

        /// <summary>
        /// Tries public properties in the given name order and returns the first readable one's
        /// value even when that value is null or zero. A missing property or a throwing getter
        /// moves on to the next name, and fallback is returned only when no name matches.
        /// </summary>
        private object GetPropertyValue(object obj, string[] propertyNames, object fallback)
        {
            if (obj == null) return fallback;

            foreach (string name in propertyNames)
            {
                try
                {
                    PropertyInfo prop = obj.GetType().GetProperty(name);
                    if (prop != null && prop.CanRead) return prop.GetValue(obj, null);
                }
                catch
                {
                }
            }

            return fallback;
        }

        /// <summary>
        /// Writes into the first writable property among the names whose type it handles: string,
        /// bool, double, int, Color, or an enum parsed case-insensitively from the value's text.
        /// Other property types, conversion errors and setter exceptions all move on to the next
        /// name; returns true on the first successful write.
        /// </summary>
        private bool TrySetProperty(object obj, string[] propertyNames, object value)
        {
            if (obj == null) return false;

            foreach (string name in propertyNames)
            {
                try
                {
                    PropertyInfo prop = obj.GetType().GetProperty(name);
                    if (prop == null || !prop.CanWrite) continue;

                    Type type = prop.PropertyType;
                    if (type == typeof(string))
                    {
                        prop.SetValue(obj, Convert.ToString(value), null);
                        return true;
                    }
                    if (type == typeof(bool))
                    {
                        prop.SetValue(obj, Convert.ToBoolean(value), null);
                        return true;
                    }
                    if (type == typeof(double))
                    {
                        prop.SetValue(obj, Convert.ToDouble(value), null);
                        return true;
                    }
                    if (type == typeof(int))
                    {
                        prop.SetValue(obj, Convert.ToInt32(value), null);
                        return true;
                    }
                    if (type == typeof(Color))
                    {
                        prop.SetValue(obj, (Color)value, null);
                        return true;
                    }
                    if (type.IsEnum)
                    {
                        object enumValue = Enum.Parse(type, Convert.ToString(value), true);
                        prop.SetValue(obj, enumValue, null);
                        return true;
                    }
                }
                catch
                {
                }
            }

            return false;
        }

        /// <summary>
        /// For each named enum property, the candidate member names are tried in order and the
        /// first one the enum defines is set, so the array acts as a preference list; returns false
        /// when no property or member fits.
        /// </summary>
        private bool TrySetEnumProperty(object obj, string[] propertyNames, string[] enumNames)
        {
            if (obj == null) return false;

            foreach (string propName in propertyNames)
            {
                try
                {
                    PropertyInfo prop = obj.GetType().GetProperty(propName);
                    if (prop == null || !prop.CanWrite || !prop.PropertyType.IsEnum) continue;

                    foreach (string enumName in enumNames)
                    {
                        try
                        {
                            object enumValue = Enum.Parse(prop.PropertyType, enumName, true);
                            prop.SetValue(obj, enumValue, null);
                            return true;
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }
            }

            return false;
        }

        /// <summary>
        /// Turns on the style's text mask with a transparent color and a non-negative offset, plus
        /// a background color source and no frame where those enums allow it. Each setting is tried
        /// once through the typed property and again by reflection. The result is true if any typed
        /// assignment or the DrawTextMask/MaskEnabled reflective write succeeded, and no caller
        /// reads it.
        /// </summary>
        private bool ConfigureStyleTextMask(Rhino.DocObjects.DimensionStyle style, double maskOffset)
        {
            if (style == null) return false;

            // A negative offset is clamped to zero before both write attempts.
            double offset = Math.Max(maskOffset, 0.0);
            bool configured = false;

            try
            {
                style.DrawTextMask = true;
                configured = true;
            }
            catch
            {
            }

            if (TrySetProperty(style, new string[] { "DrawTextMask", "MaskEnabled" }, true))
            {
                configured = true;
            }

            TrySetEnumProperty(
                style,
                new string[] { "MaskColorSource" },
                new string[] { "ViewportBackground", "ViewportColor", "BackgroundColor", "Background" });

            TrySetEnumProperty(
                style,
                new string[] { "MaskFrameType" },
                new string[] { "NoFrame" });

            try
            {
                style.MaskColor = Color.Transparent;
                configured = true;
            }
            catch
            {
            }

            TrySetProperty(style, new string[] { "MaskColor" }, Color.Transparent);

            try
            {
                style.MaskOffset = offset;
                configured = true;
            }
            catch
            {
            }

            TrySetProperty(style, new string[] { "MaskOffset" }, offset);

            return configured;
        }

        /// <summary>
        /// Same two-step pattern as ConfigureStyleTextMask, applied to a single label, which also
        /// gets MaskUsesViewportColor set. Only the typed assignments set the result, and every
        /// caller ignores it.
        /// </summary>
        private bool ApplyTextMask(TextEntity text, double maskOffset)
        {
            if (text == null) return false;

            double offset = Math.Max(maskOffset, 0.0);
            bool applied = false;

            try
            {
                text.MaskEnabled = true;
                applied = true;
            }
            catch
            {
            }

            TrySetProperty(text, new string[] { "MaskEnabled", "DrawTextMask" }, true);

            try
            {
                text.MaskUsesViewportColor = true;
                applied = true;
            }
            catch
            {
            }

            TrySetProperty(text, new string[] { "MaskUsesViewportColor" }, true);

            TrySetEnumProperty(
                text,
                new string[] { "MaskColorSource" },
                new string[] { "ViewportBackground", "ViewportColor", "BackgroundColor", "Background" });

            try
            {
                text.MaskColor = Color.Transparent;
                applied = true;
            }
            catch
            {
            }

            TrySetProperty(text, new string[] { "MaskColor" }, Color.Transparent);

            // Mask offset controls the blank padding around the text.
            try
            {
                text.MaskOffset = offset;
                applied = true;
            }
            catch
            {
            }

            TrySetProperty(text, new string[] { "MaskOffset" }, offset);

            TrySetEnumProperty(
                text,
                new string[] { "MaskFrameType" },
                new string[] { "NoFrame" });

            return applied;
        }
        /// <summary>
        /// Rejects a null style or a non-positive height; if the typed setter throws, it retries by
        /// reflection on TextHeight and then on TextHeightMillimeters.
        /// </summary>
        private bool SetTextHeight(Rhino.DocObjects.DimensionStyle style, double value)
        {
            if (style == null || value <= 0.0) return false;
            try
            {
                style.TextHeight = value;
                return true;
            }
            catch
            {
                return TrySetProperty(style, new string[] { "TextHeight", "TextHeightMillimeters" }, value);
            }
        }

        /// <summary>
        /// The value is clamped to 0..15 before being stored as LengthResolution, so a precision of
        /// 22 is stored as 15.
        /// </summary>
        private bool SetPrecision(Rhino.DocObjects.DimensionStyle style, int value)
        {
            if (style == null) return false;
            value = ValidPrecision(value, DEFAULT_PRECISION);
            try
            {
                style.LengthResolution = value;
                return true;
            }
            catch
            {
                return TrySetProperty(style, new string[] { "LengthResolution" }, value);
            }
        }

        /// <summary>
        /// Non-positive sizes are rejected, leaving the style's arrow length unchanged.
        /// </summary>
        private bool SetArrowSize(Rhino.DocObjects.DimensionStyle style, double value)
        {
            if (style == null || value <= 0.0) return false;
            try
            {
                style.LeaderArrowLength = value;
                return true;
            }
            catch
            {
                return TrySetProperty(style, new string[] { "LeaderArrowLength" }, value);
            }
        }

        /// <summary>
        /// Empty text, or "none" in any case, leaves the style's arrow unchanged. Other text is
        /// parsed case-insensitively as an enum member on the first matching property, so
        /// "solidtriangle" matches "SolidTriangle" when the enum defines it; an unknown name
        /// changes nothing.
        /// </summary>
        private bool SetArrowStyle(Rhino.DocObjects.DimensionStyle style, object value)
        {
            if (style == null || value == null) return false;
            string text = Convert.ToString(value).Trim();
            if (string.IsNullOrEmpty(text) || text.ToLower() == "none") return false;

            return TrySetProperty(style, new string[] { "LeaderArrowType", "ArrowType", "LeaderArrowStyle", "ArrowStyle" }, text);
        }

        /// <summary>
        /// Reads LeaderArrowLength directly and uses reflection if the getter throws; a zero or
        /// negative length returns fallback.
        /// </summary>
        private double GetLeaderArrowLength(Rhino.DocObjects.DimensionStyle style, double fallback)
        {
            if (style == null) return fallback;
            try
            {
                return PositiveFloat(style.LeaderArrowLength, fallback);
            }
            catch
            {
                return PositiveFloat(GetPropertyValue(style, new string[] { "LeaderArrowLength" }, fallback), fallback);
            }
        }

        /// <summary>
        /// Combines the first 8 hex digits of the instance Guid with 10 hex digits of a fresh Guid;
        /// each call gives a new name, so every manual-mode bake adds another style to the
        /// document.
        /// </summary>
        private string MakeUniqueStyleName(Guid componentGuid)
        {
            string stamp = Guid.NewGuid().ToString("N").Substring(0, 10);
            string owner = componentGuid.ToString("N").Substring(0, 8);
            return "CurveDim_" + owner + "_" + stamp;
        }

        /// <summary>
        /// Works on a duplicate that is renamed and given the manual overrides and text mask. The
        /// mask offset is taken from sourceStyle and becomes zero when that property is missing or
        /// not positive.
        /// </summary>
        private Rhino.DocObjects.DimensionStyle PrepareCustomStyle(Rhino.DocObjects.DimensionStyle sourceStyle,
            Guid componentGuid, double textHeight, int precision, double arrowSize, object arrowStyle)
        {
            Rhino.DocObjects.DimensionStyle style = sourceStyle.Duplicate();
            if (style == null) return null;

            // Always create a new unique style. It is not an in-place modification of the source style.
            try
            {
                style.Name = MakeUniqueStyleName(componentGuid);
            }
            catch
            {
            }

            SetTextHeight(style, textHeight);
            SetPrecision(style, precision);
            SetArrowSize(style, arrowSize);
            SetArrowStyle(style, arrowStyle);

            double maskOffset = Math.Max(PositiveFloat(GetPropertyValue(sourceStyle, new string[] { "MaskOffset" }, 0.0), 0.0), 0.0);
            ConfigureStyleTextMask(style, maskOffset);

            return style;
        }

        /// <summary>
        /// With byStyle the result is an unrenamed copy of the current style with its own settings;
        /// otherwise the overrides go into a renamed copy. Neither copy is added to the document
        /// here; only BakeBundles registers a style.
        /// </summary>
        private Rhino.DocObjects.DimensionStyle DuplicateStyleWithOverrides(Rhino.DocObjects.DimensionStyle sourceStyle,
            bool byStyle, Guid componentGuid, double textHeight, int precision, double arrowSize, object arrowStyle)
        {
            if (sourceStyle == null) return null;
            if (byStyle) return sourceStyle.Duplicate();

            return PrepareCustomStyle(sourceStyle, componentGuid, textHeight, precision, arrowSize, arrowStyle);
        }

        /// <summary>
        /// Reads sizes from the style and multiplies each by DimensionScaleValue, which is 1.0 when
        /// missing or not positive. Each fallback is divided by the scale first, so a missing
        /// property still gives the plain default: with scale 2 and no DimensionLineExtension, the
        /// extension is 1.25 * 2 = 2.5.
        /// </summary>
        private AnnotationStyleValues GetAnnotationValues(Rhino.DocObjects.DimensionStyle style, double tolerance, bool byStyle,
            double textHeightOverride, int precisionOverride, double arrowSizeOverride, object arrowStyleOverride)
        {
            double scale = PositiveFloat(GetPropertyValue(style, new string[] { "DimensionScaleValue" }, 1.0), 1.0);
            // A FixedExtensionLength of 0 does not fall through to ExtensionLineExtension:
            // GetPropertyValue returns the 0, and PositiveFloat replaces it with 5.0 / scale.
            double toward = PositiveFloat(GetPropertyValue(style, new string[] { "FixedExtensionLength", "ExtensionLineExtension" }, 5.0 / scale), 5.0 / scale) * scale;
            double away = PositiveFloat(GetPropertyValue(style, new string[] { "ExtensionLineExtension" }, 2.5 / scale), 2.5 / scale) * scale;
            double extension = PositiveFloat(GetPropertyValue(style, new string[] { "DimensionLineExtension" }, 2.5 / scale), 2.5 / scale) * scale;
            // The arrow size is floored at ten times the tolerance. With scale 1, an arrow length
            // of 0 that falls back to 1.0, and tolerance 0.01, the size is max(1.0, 0.1) = 1.0.
            double arrowSize = Math.Max(GetLeaderArrowLength(style, LEADER_DIRECTION_LENGTH) * scale, tolerance * TOLERANCE_POINT_SPACING_FACTOR);
            double textHeight = PositiveFloat(GetPropertyValue(style, new string[] { "TextHeight" }, 1.0), 1.0) * scale;
            int precision = ValidPrecision(GetPropertyValue(style, new string[] { "LengthResolution" }, DEFAULT_PRECISION), DEFAULT_PRECISION);
            // The mask offset and precision are not multiplied by the scale, unlike the lengths
            // above.
            double maskOffset = Math.Max(PositiveFloat(GetPropertyValue(style, new string[] { "MaskOffset" }, 0.0), 0.0), 0.0);
            object arrowStyle = GetPropertyValue(style, new string[] { "LeaderArrowType", "ArrowType", "LeaderArrowStyle", "ArrowStyle" }, null);

            // In manual mode the style passed in already carries the overrides, so text height and
            // arrow size come out scaled and are then set back here. With scale 2 and Text Height
            // 1, the read gives 2.0 and the override restores 1.0. Precision is always clamped,
            // never replaced by the fallback, so -3 becomes 0.
            if (!byStyle)
            {
                textHeight = PositiveFloat(textHeightOverride, textHeight);
                precision = ValidPrecision(precisionOverride, precision);
                arrowSize = PositiveFloat(arrowSizeOverride, arrowSize);

                if (arrowStyleOverride != null)
                {
                    string text = Convert.ToString(arrowStyleOverride).Trim();
                    if (!string.IsNullOrEmpty(text) && text.ToLower() != "none")
                    {
                        arrowStyle = text;
                    }
                }
            }

            return new AnnotationStyleValues(toward, away, extension, arrowSize, textHeight, precision, maskOffset, arrowStyle);
        }

        /// <summary>
        /// Returns null when the curve is not planar within tolerance; CreatePreview counts that as
        /// a failed curve.
        /// </summary>
        private Plane? GetCurvePlane(Curve curve, double tolerance)
        {
            if (curve == null) return null;
            Plane plane;
            if (curve.TryGetPlane(out plane, tolerance)) return plane;
            return null;
        }

        /// <summary>
        /// Offsets in the given plane with sharp corners, and the sign of distance picks the side.
        /// A single piece is returned as is; several pieces are used only if they join into exactly
        /// one curve, otherwise null.
        /// </summary>
        private Curve OffsetCurve(Curve curve, Plane plane, double distance, double tolerance)
        {
            if (curve == null) return null;
            Curve[] offsets = curve.Offset(plane, distance, tolerance, CurveOffsetCornerStyle.Sharp);
            if (offsets == null || offsets.Length == 0) return null;
            if (offsets.Length == 1) return offsets[0];

            Curve[] joined = Curve.JoinCurves(offsets, tolerance);
            if (joined != null && joined.Length == 1) return joined[0];
            return null;
        }

        /// <summary>
        /// Returns the squared distance, or Double.MaxValue when no closest point is found. It is
        /// only used for comparison, where squaring keeps the order.
        /// </summary>
        private double DistanceToCurve(Curve curve, Point3d point)
        {
            if (curve == null) return Double.MaxValue;
            double t;
            if (!curve.ClosestPoint(point, out t)) return Double.MaxValue;
            return curve.PointAt(t).DistanceToSquared(point);
        }

        /// <summary>
        /// Offsets to both sides and returns the signed distance whose offset passes closer to
        /// sidePoint; if only one side succeeds that side is used, and null means neither did. The
        /// input sign is ignored, and a tie goes to the positive side: distance 10 with a side
        /// point nearer the negative offset gives -10.
        /// </summary>
        private double? GetSignedOffset(Curve curve, Plane plane, Point3d sidePoint, double distance, double tolerance)
        {
            Curve positive = OffsetCurve(curve, plane, Math.Abs(distance), tolerance);
            Curve negative = OffsetCurve(curve, plane, -Math.Abs(distance), tolerance);

            if (positive == null && negative == null) return null;
            if (positive == null) return -Math.Abs(distance);
            if (negative == null) return Math.Abs(distance);

            return DistanceToCurve(positive, sidePoint) <= DistanceToCurve(negative, sidePoint)
                ? Math.Abs(distance)
                : -Math.Abs(distance);
        }

        /// <summary>
        /// Reverses result in place when pairing crossed ends is shorter. For a source from (0,0)
        /// to (10,0) and an offset from (10,10) to (0,10), the same-direction sum is 28.28 and the
        /// crossed sum is 20, so it reverses. Start then sits beside start, which CreateCross
        /// relies on.
        /// </summary>
        private void OrientCurveLikeSource(Curve source, Curve result)
        {
            if (source == null || result == null) return;

            double sameDirection = source.PointAtStart.DistanceTo(result.PointAtStart) + source.PointAtEnd.DistanceTo(result.PointAtEnd);
            double oppositeDirection = source.PointAtStart.DistanceTo(result.PointAtEnd) + source.PointAtEnd.DistanceTo(result.PointAtStart);
            if (oppositeDirection < sameDirection) result.Reverse();
        }

        /// <summary>
        /// Always returns a new curve. An amount at or below the tolerance skips extension;
        /// otherwise each end is extended by a straight segment of that length, and a failure at
        /// either end gives null.
        /// </summary>
        private Curve ExtendCurve(Curve curve, double amount, double tolerance)
        {
            if (curve == null) return null;
            Curve result = curve.DuplicateCurve();
            if (amount <= tolerance) return result;

            result = result.Extend(CurveEnd.Start, amount, CurveExtensionStyle.Line);
            if (result == null) return null;
            return result.Extend(CurveEnd.End, amount, CurveExtensionStyle.Line);
        }

        /// <summary>
        /// Builds a two-point leader with empty text, from point to point + unit * pointSpacing,
        /// and removes its landing. A zero tangent throws through Unitized.
        /// </summary>
        private Leader CreateArrow(Point3d point, Vector3d inwardTangent, Plane plane, Rhino.DocObjects.DimensionStyle style, double pointSpacing)
        {
            Vector3d unit = Unitized(inwardTangent);
            Point3d secondPoint = point + unit * pointSpacing;
            Leader leader = Leader.Create("", plane, style, new Point3d[] { point, secondPoint });
            if (leader == null) return null;

            leader.LeaderHasLanding = false;
            leader.LeaderLandingLength = 0.0;
            return leader;
        }

        /// <summary>
        /// The in-plane perpendicular is normal × tangent, flipped to face the source. With normal
        /// Z, tangent +X, source at y=0 and dimension point at y=10, +Y flips to -Y, and the
        /// default line spans y=12.5 to y=5.
        /// </summary>
        private Curve CreateCross(Point3d sourcePoint, Point3d dimensionPoint, Vector3d tangent, Plane plane, double toward, double away)
        {
            Vector3d normal = Unitized(Vector3d.CrossProduct(plane.Normal, Unitized(tangent)));
            if (normal * (sourcePoint - dimensionPoint) < 0.0) normal.Reverse();

            Line line = new Line(dimensionPoint - normal * away, dimensionPoint + normal * toward);
            return new LineCurve(line);
        }

        /// <summary>
        /// Places the label at the arc-length midpoint of the extended dimension curve, aligned
        /// with its tangent; if the normalized length lookup fails, the domain midpoint is used
        /// instead.
        /// </summary>
        private TextEntity CreateText(Curve measuredCurve, Curve dimensionCurve, Plane plane, Rhino.DocObjects.DimensionStyle style, AnnotationStyleValues values)
        {
            if (measuredCurve == null || dimensionCurve == null || style == null || values == null) return null;

            double parameter;
            if (!dimensionCurve.NormalizedLengthParameter(0.5, out parameter))
            {
                parameter = (dimensionCurve.Domain.T0 + dimensionCurve.Domain.T1) * 0.5;
            }

            Point3d point = dimensionCurve.PointAt(parameter);
            Vector3d sourceTangent = Unitized(dimensionCurve.TangentAt(parameter));
            Vector3d localX = sourceTangent;
            // A right-handed in-plane frame: Y is the plane normal crossed with the tangent, so
            // the text lies flat in the curve's plane.
            Vector3d localY = Unitized(Vector3d.CrossProduct(plane.Normal, localX));

            // Keep the text reading along the plane's increasing X direction,
            // so it does not appear upside down.
            if (localX * plane.XAxis < 0.0)
            {
                localX.Reverse();
                localY.Reverse();
            }

            Plane textPlane = new Plane(point, localX, localY);
            // The label shows the source curve's length, not the offset curve's, with fixed
            // decimals and invariant culture, so a length of 12.3456 at precision 2 gives "12.35"
            // whatever the machine's locale.
            string labelText = measuredCurve.GetLength().ToString("F" + values.Precision.ToString(), CultureInfo.InvariantCulture);
            TextEntity text = TextEntity.Create(labelText, textPlane, style, false, 0.0, 0.0);
            if (text == null) return null;

            // Middle-center justification centers the label on the midpoint, over the dimension
            // curve.
            text.Justification = TextJustification.MiddleCenter;
            try
            {
                // The height is set in both modes, so in ByStyle mode the preview label uses the
                // style height multiplied by DimensionScaleValue.
                text.TextHeight = values.TextHeight;
            }
            catch
            {
            }

            ApplyTextMask(text, values.MaskOffset);
            return text;
        }

        /// <summary>
        /// Ends and tangents come from the oriented offset before it is extended, so the arrows and
        /// crosses sit at the measured ends. Only then is the curve extended for display and the
        /// label placed on the extended copy. Any null step returns null, which CreatePreview
        /// counts as a failure.
        /// </summary>
        private GeometryBundle CreateBundle(Curve sourceCurve, Plane plane, double signedOffset,
            Rhino.DocObjects.DimensionStyle style, AnnotationStyleValues values, double tolerance)
        {
            Curve dimensionCurve = OffsetCurve(sourceCurve, plane, signedOffset, tolerance);
            if (dimensionCurve == null) return null;
            OrientCurveLikeSource(sourceCurve, dimensionCurve);

            Point3d start = dimensionCurve.PointAtStart;
            Point3d end = dimensionCurve.PointAtEnd;
            Vector3d startTangent = Unitized(dimensionCurve.TangentAtStart);
            Vector3d endTangent = Unitized(dimensionCurve.TangentAtEnd);

            double leaderSpacing = Math.Max(LEADER_DIRECTION_LENGTH, tolerance * TOLERANCE_POINT_SPACING_FACTOR);
            Leader startArrow = CreateArrow(start, startTangent, plane, style, leaderSpacing);
            // The end tangent is negated so both arrows point inward along the curve.
            Leader endArrow = CreateArrow(end, -endTangent, plane, style, leaderSpacing);
            if (startArrow == null || endArrow == null) return null;

            Curve startCross = CreateCross(sourceCurve.PointAtStart, start, startTangent, plane, values.Toward, values.Away);
            Curve endCross = CreateCross(sourceCurve.PointAtEnd, end, endTangent, plane, values.Toward, values.Away);
            // The extension runs past the crosses by values.Extension at each end; the crosses
            // keep their unextended positions.
            dimensionCurve = ExtendCurve(dimensionCurve, values.Extension, tolerance);
            if (dimensionCurve == null) return null;

            TextEntity text = CreateText(sourceCurve, dimensionCurve, plane, style, values);
            if (text == null) return null;

            return new GeometryBundle(dimensionCurve, startArrow, endArrow, startCross, endCross, text);
        }

        /// <summary>
        /// All out values are set first, so every early return leaves empty lists and a null style
        /// and values, which SolveInstance checks before baking. The returned string becomes the
        /// Status output.
        /// </summary>
        private string CreatePreview(List<Curve> curves, Point3d sidePoint, double offset, double toward, double away, double ext,
            bool byStyle, double textHeight, int precision, double arrowSize, object arrowStyle, Guid componentGuid,
            out List<GeometryBundle> bundles, out List<GeometryBase> preview, out Rhino.DocObjects.DimensionStyle finalStyle, out AnnotationStyleValues finalValues)
        {
            bundles = new List<GeometryBundle>();
            preview = new List<GeometryBase>();
            finalStyle = null;
            finalValues = null;

            RhinoDoc doc = RhinoDoc.ActiveDoc;
            if (doc == null) return "No active Rhino document.";
            if (curves == null || curves.Count == 0) return "No valid curves.";

            double tolerance = doc.ModelAbsoluteTolerance;
            Rhino.DocObjects.DimensionStyle sourceStyle = doc.DimStyles.Current;
            if (sourceStyle == null) return "No active DimensionStyle.";

            // One style is chosen for the whole pass, so every curve shares the same arrows and
            // text settings.
            finalStyle = DuplicateStyleWithOverrides(sourceStyle, byStyle, componentGuid, textHeight, precision, arrowSize, arrowStyle);
            if (finalStyle == null) return "Cannot create DimensionStyle.";

            finalValues = GetAnnotationValues(finalStyle, tolerance, byStyle, textHeight, precision, arrowSize, arrowStyle);
            // A zero or negative Offset falls back to 10.
            double distanceOffset = PositiveFloat(offset, DEFAULT_OFFSET_DISTANCE);
            // Positive inputs replace the style-derived values. The input defaults are positive,
            // so style values for Toward, Away and Extension apply only when an input is zero or
            // negative.
            finalValues.Toward = PositiveFloat(toward, finalValues.Toward);
            finalValues.Away = PositiveFloat(away, finalValues.Away);
            finalValues.Extension = PositiveFloat(ext, finalValues.Extension);

            int failed = 0;
            foreach (Curve original in curves)
            {
                // Null and closed curves are skipped and counted as failed rather than stopping
                // the pass.
                if (original == null || original.IsClosed)
                {
                    failed++;
                    continue;
                }

                Plane? planeValue = GetCurvePlane(original, tolerance);
                if (planeValue == null)
                {
                    failed++;
                    continue;
                }

                Plane plane = planeValue.Value;
                Point3d user = sidePoint;
                // Without a valid side point, the curve plane's origin decides which side the
                // offset goes to.
                if (!user.IsValid) user = plane.Origin;

                double? signedOffset = GetSignedOffset(original, plane, user, distanceOffset, tolerance);
                if (signedOffset == null)
                {
                    failed++;
                    continue;
                }

                GeometryBundle bundle = CreateBundle(original, plane, signedOffset.Value, finalStyle, finalValues, tolerance);
                if (bundle == null)
                {
                    failed++;
                    continue;
                }

                bundles.Add(bundle);
                foreach (KeyValuePair<string, GeometryBase> item in bundle.Items())
                {
                    if (item.Value != null) preview.Add(item.Value);
                }
            }

            // With no bundles the status reports no geometry even when curves were given, and
            // SolveInstance then skips baking.
            if (bundles.Count == 0) return "No dimension geometry.";
            string styleMode = byStyle ? "ByStyle" : "Manual Overrides";
            return String.Format("Preview: {0} curve(s) | Failed: {1} | {2} | Text Height: {3} | Leader Arrow Size: {4} | Precision: {5}",
                bundles.Count, failed, styleMode, finalValues.TextHeight, finalValues.ArrowSize, finalValues.Precision);
        }

        /// <summary>
        /// Adds a renamed copy of the style to the document, reads the stored entry back by index,
        /// reapplies the same overrides and mask to a duplicate and writes it back with Modify. It
        /// then checks that the stored style has a non-empty Id. Each failure sets error and
        /// returns false, which BakeBundles turns into an exception that rolls back the bake.
        /// </summary>
        private bool RegisterCustomStyle(RhinoDoc doc, Rhino.DocObjects.DimensionStyle style,
            Guid componentGuid, double textHeight, int precision, double arrowSize, object arrowStyle, double maskOffset,
            out int styleIndex, out Guid styleId, out string error)
        {
            styleIndex = -1;
            styleId = Guid.Empty;
            error = "";

            if (doc == null)
            {
                error = "No active Rhino document.";
                return false;
            }

            if (style == null)
            {
                error = "Custom DimensionStyle is invalid.";
                return false;
            }

            Rhino.DocObjects.DimensionStyle styleToAdd = style.Duplicate();
            if (styleToAdd == null)
            {
                error = "Cannot duplicate custom DimensionStyle.";
                return false;
            }

            try
            {
                styleToAdd.Name = MakeUniqueStyleName(componentGuid);
            }
            catch
            {
            }

            SetTextHeight(styleToAdd, textHeight);
            SetPrecision(styleToAdd, precision);
            SetArrowSize(styleToAdd, arrowSize);
            SetArrowStyle(styleToAdd, arrowStyle);
            ConfigureStyleTextMask(styleToAdd, maskOffset);

            try
            {
                styleIndex = doc.DimStyles.Add(styleToAdd, false);
            }
            catch (Exception ex)
            {
                error = "Cannot add custom DimensionStyle: " + ex.Message;
                return false;
            }

            // A negative index means the style table did not accept the style.
            if (styleIndex < 0)
            {
                error = "Cannot add custom DimensionStyle to Rhino document.";
                return false;
            }

            Rhino.DocObjects.DimensionStyle registered = doc.DimStyles[styleIndex].Duplicate();
            if (registered == null)
            {
                error = "Cannot access registered DimensionStyle.";
                return false;
            }

            SetTextHeight(registered, textHeight);
            SetPrecision(registered, precision);
            SetArrowSize(registered, arrowSize);
            SetArrowStyle(registered, arrowStyle);
            ConfigureStyleTextMask(registered, maskOffset);

            try
            {
                doc.DimStyles.Modify(registered, styleIndex, false);
            }
            catch (Exception ex)
            {
                error = "Cannot modify registered DimensionStyle: " + ex.Message;
                return false;
            }

            Rhino.DocObjects.DimensionStyle validatedStyle = doc.DimStyles[styleIndex];
            if (validatedStyle == null)
            {
                error = "Custom DimensionStyle registration failed.";
                return false;
            }

            if (validatedStyle.Id == Guid.Empty)
            {
                error = "Registered DimensionStyle has an invalid Id.";
                return false;
            }

            styleId = validatedStyle.Id;
            return true;
        }

        /// <summary>
        /// Returns Guid.Empty when the current style cannot be read, and AssignStyle then leaves
        /// the geometry's style as it was.
        /// </summary>
        private Guid GetCurrentStyleId(RhinoDoc doc)
        {
            try
            {
                return doc.DimStyles.Current.Id;
            }
            catch
            {
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Only text and leaders are given a style id; curves and other geometry are left alone, as
        /// is any geometry when styleId is empty.
        /// </summary>
        private void AssignStyle(GeometryBase geometry, Guid styleId)
        {
            if (geometry == null || styleId == Guid.Empty) return;

            TextEntity text = geometry as TextEntity;
            if (text != null)
            {
                try
                {
                    text.DimensionStyleId = styleId;
                }
                catch
                {
                }
                return;
            }

            Leader leader = geometry as Leader;
            if (leader != null)
            {
                try
                {
                    leader.DimensionStyleId = styleId;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Applies only in manual mode and only to text: it reapplies the resolved height and mask
        /// after AssignStyle has pointed the label at the registered style.
        /// </summary>
        private void ApplyDirectOverrides(GeometryBase geometry, bool byStyle, AnnotationStyleValues values)
        {
            if (geometry == null || byStyle || values == null) return;

            TextEntity text = geometry as TextEntity;
            if (text == null) return;

            try
            {
                text.TextHeight = values.TextHeight;
            }
            catch
            {
            }

            ApplyTextMask(text, values.MaskOffset);
        }

        /// <summary>
        /// Modifies the bundle's own objects before adding them. The mask is applied to text in
        /// both modes, so ByStyle bakes also get a masked label. Objects go on the current layer
        /// with names such as CurveDim_LengthText; geometry other than text, leader or curve
        /// returns Guid.Empty, which BakeBundles treats as failure.
        /// </summary>
        private Guid AddGeometry(RhinoDoc doc, string name, GeometryBase geometry, Guid styleId, bool byStyle, AnnotationStyleValues values)
        {
            if (doc == null || geometry == null) return Guid.Empty;

            AssignStyle(geometry, styleId);
            ApplyDirectOverrides(geometry, byStyle, values);
            TextEntity textForMask = geometry as TextEntity;
            if (textForMask != null)
                ApplyTextMask(textForMask, values.MaskOffset);

            ObjectAttributes attr = new ObjectAttributes();
            attr.Name = "CurveDim_" + name;
            attr.LayerIndex = doc.Layers.CurrentLayerIndex;

            TextEntity text = geometry as TextEntity;
            if (text != null) return doc.Objects.AddText(text, attr);

            Leader leader = geometry as Leader;
            if (leader != null) return doc.Objects.AddLeader(leader, attr);

            Curve curve = geometry as Curve;
            if (curve != null) return doc.Objects.AddCurve(curve, attr);

            return Guid.Empty;
        }

        /// <summary>
        /// Creates one new group and adds each non-empty id to it; returns -1 when there is no
        /// document, no ids, or group creation fails.
        /// </summary>
        private int MakeGroup(RhinoDoc doc, List<Guid> objectIds)
        {
            if (doc == null || objectIds == null || objectIds.Count == 0) return -1;

            int groupIndex = doc.Groups.Add();
            if (groupIndex < 0) return -1;

            foreach (Guid id in objectIds)
            {
                if (id != Guid.Empty) doc.Groups.AddToGroup(groupIndex, id);
            }

            return groupIndex;
        }

        /// <summary>
        /// Points annotations at the current style in ByStyle mode, and otherwise registers one new
        /// custom style per bake. Objects are added six per curve, and each curve's set is
        /// optionally grouped. Any failure throws into the catch, which deletes every object added
        /// so far, empties baked and returns the error as status.
        /// </summary>
        private string BakeBundles(List<GeometryBundle> bundles, bool groupBakedObjects,
            Rhino.DocObjects.DimensionStyle sourceStyle, bool byStyle, AnnotationStyleValues values, Guid componentGuid,
            out List<Guid> baked)
        {
            baked = new List<Guid>();
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            if (doc == null) return "No active Rhino document.";
            if (bundles == null || bundles.Count == 0) return "Nothing to bake.";

            // A zero record id means no record was opened, so the finally block only ends a record
            // that exists, on success and on failure alike.
            uint undoRecord = doc.BeginUndoRecord("CurveDim Bake");
            List<int> groups = new List<int>();

            try
            {
                Guid styleId;
                if (byStyle)
                {
                    styleId = GetCurrentStyleId(doc);
                }
                else
                {
                    int styleIndex;
                    string styleError;
                    // sourceStyle is the style CreatePreview resolved, which already carries the
                    // overrides in manual mode; RegisterCustomStyle adds a fresh copy of it rather
                    // than this instance.
                    bool registered = RegisterCustomStyle(doc, sourceStyle, componentGuid, values.TextHeight, values.Precision, values.ArrowSize, values.ArrowStyle, values.MaskOffset, out styleIndex, out styleId, out styleError);
                    if (!registered) throw new Exception(styleError);

                    if (styleId == Guid.Empty)
                    {
                        throw new Exception("Custom DimensionStyle has no valid Id.");
                    }
                }

                for (int curveIndex = 0; curveIndex < bundles.Count; curveIndex++)
                {
                    GeometryBundle bundle = bundles[curveIndex];
                    List<Guid> objectIds = new List<Guid>();

                    foreach (KeyValuePair<string, GeometryBase> item in bundle.Items())
                    {
                        Guid objectId = AddGeometry(doc, item.Key, item.Value, styleId, byStyle, values);
                        if (objectId == Guid.Empty)
                        {
                            // The curve number is 1-based so the message matches the order of the
                            // Curve input list.
                            throw new Exception("Cannot bake " + item.Key + " for curve " + (curveIndex + 1).ToString());
                        }

                        objectIds.Add(objectId);
                        baked.Add(objectId);
                    }

                    if (groupBakedObjects)
                    {
                        int groupIndex = MakeGroup(doc, objectIds);
                        if (groupIndex < 0)
                        {
                            throw new Exception("Cannot create group for curve " + (curveIndex + 1).ToString());
                        }
                        groups.Add(groupIndex);
                    }
                }

                doc.Views.Redraw();
                string styleMode = byStyle
                    ? "Current Rhino Style"
                    : String.Format("Custom Style | TextHeight: {0} | ArrowSize: {1} | Precision: {2} | Text Mask: Enabled", values.TextHeight, values.ArrowSize, values.Precision);
                return String.Format("Baked {0} curve(s), {1} object(s), {2} independent group(s) | {3}", bundles.Count, baked.Count, groups.Count, styleMode);
            }
            catch (Exception ex)
            {
                foreach (Guid id in baked)
                {
                    // Each delete is attempted on its own, so one failed delete does not stop
                    // removal of the rest.
                    try { doc.Objects.Delete(id, true); } catch { }
                }
                baked.Clear();
                return "Bake failed: " + ex.Message;
            }
            finally
            {
                if (undoRecord != 0) doc.EndUndoRecord(undoRecord);
            }
        }

        /// <summary>
        /// The local defaults match the registered defaults and apply when an optional input
        /// supplies no data.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> curves = new List<Curve>();
            Point3d sidePoint = Point3d.Unset;
            double offset = DEFAULT_OFFSET_DISTANCE;
            double toward = DEFAULT_TOWARD;
            double away = DEFAULT_AWAY;
            double extension = DEFAULT_EXTENSION;
            bool textInView = false;
            bool run = true;
            bool bake = false;
            bool group = true;
            bool byStyle = true;
            double textHeight = 1.0;
            int precision = DEFAULT_PRECISION;
            double arrowSize = 1.0;
            string arrowStyle = "SolidTriangle";

            // Without curve data the solve returns before BakeStates is updated, so that solve's
            // Bake value is not recorded and all outputs stay unset.
            if (!DA.GetDataList(0, curves)) return;
            DA.GetData(1, ref sidePoint);
            DA.GetData(2, ref offset);
            DA.GetData(3, ref toward);
            DA.GetData(4, ref away);
            DA.GetData(5, ref extension);
            DA.GetData(6, ref textInView);
            DA.GetData(7, ref run);
            DA.GetData(8, ref bake);
            DA.GetData(9, ref group);
            DA.GetData(10, ref byStyle);
            DA.GetData(11, ref textHeight);
            DA.GetData(12, ref precision);
            DA.GetData(13, ref arrowSize);
            DA.GetData(14, ref arrowStyle);

            List<GeometryBase> preview = new List<GeometryBase>();
            List<Guid> baked = new List<Guid>();
            string status = "Waiting.";

            Guid owner = InstanceGuid;
            bool oldBake = false;
            if (BakeStates.ContainsKey(owner)) oldBake = BakeStates[owner];
            // A bake fires only when Bake is True now and was not True at this instance's previous
            // recorded solve.
            bool triggerBake = bake && !oldBake;
            // The state is stored before the Run check, so switching Bake to True while Run is
            // False uses up the edge without baking.
            BakeStates[owner] = bake;

            List<GeometryBundle> bundles = new List<GeometryBundle>();
            Rhino.DocObjects.DimensionStyle finalStyle = null;
            AnnotationStyleValues finalValues = null;

            if (run)
            {
                status = CreatePreview(curves, sidePoint, offset, toward, away, extension, byStyle, textHeight, precision, arrowSize, arrowStyle, owner, out bundles, out preview, out finalStyle, out finalValues);
                // Baking also needs at least one bundle and a resolved style and values, so a pass
                // where every curve failed never reaches BakeBundles.
                if (triggerBake && bundles.Count > 0 && finalStyle != null && finalValues != null)
                {
                    string bakeStatus = BakeBundles(bundles, group, finalStyle, byStyle, finalValues, owner, out baked);
                    status = status + " | " + bakeStatus;
                }
            }
            else
            {
                preview.Clear();
                status = "Preview is off. Set Run = True.";
            }

            DA.SetDataList(0, preview);
            // Baked ids are non-empty only on the solve that baked; the next solve outputs an
            // empty list.
            DA.SetDataList(1, baked);
            DA.SetData(2, status);
        }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar, while definitions that already
        /// contain it still load it through ComponentGuid.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        protected override Bitmap Icon
        {
            get { return Resources.Curve_Dim2; }
        }

        public override Guid ComponentGuid
        {
            // Saved definitions find this component by this fixed id, so changing it breaks their
            // link to it.
            get { return new Guid("64905CB3-1EB9-410C-9E0C-E0BEC993787A"); }
        }
    }
}
