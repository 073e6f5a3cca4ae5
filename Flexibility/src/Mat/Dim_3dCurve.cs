/*
 * Draws length dimensions along open curves in Grasshopper and can add them to the Rhino document.
 * For each curve it offsets a copy toward a side point and puts inward-pointing arrows and short
 * cross ticks at its ends. It then extends that copy and places the measured length as masked text
 * at its midpoint. Sizes come from the document's current dimension style, either as they are (By
 * Style) or on a duplicated style with user overrides, set through the typed API with reflection
 * as a fallback. SolveInstance runs CreatePreview on every solve to build GeometryBundles and
 * preview output. BakeBundles adds those bundles to the document only when Bake changes from false
 * to true, as one undo step, and deletes everything it added if any step fails.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Flexibility.Properties;

namespace Flexibility.Mat
{
    /// <summary>
    /// Grasshopper component whose solve builds dimension geometry for each input curve and bakes
    /// it on demand; the helpers below hold no state apart from the static BakeStates map.
    /// </summary>
    public class Dim_3dCurve : GH_Component
    {
        #region Class Data

        /// <summary>
        /// Fallback offset distance when the Offset input is not positive; also halved to give the
        /// registered Text Height default of 5.
        /// </summary>
        private const double DEFAULT_OFFSET_DISTANCE = 10.0;
        /// <summary>
        /// Fallback cross length toward the curve, used when the style gives no positive value for
        /// the extension properties read in GetAnnotationValues.
        /// </summary>
        private const double DEFAULT_TOWARD = 5.0;
        /// <summary>
        /// Fallback cross length away from the curve when the style's ExtensionLineExtension is
        /// missing or not positive.
        /// </summary>
        private const double DEFAULT_AWAY = 2.5;
        /// <summary>
        /// Fallback amount by which the dimension curve is extended at each end when the style's
        /// DimensionLineExtension is missing or not positive.
        /// </summary>
        private const double DEFAULT_EXTENSION = 2.5;
        /// <summary>
        /// Decimal places used when no valid precision is available; also the registered default of
        /// the Precision input.
        /// </summary>
        private const int DEFAULT_PRECISION = 2;
        /// <summary>
        /// Minimum distance between the two points of each arrow leader, and the arrow length
        /// fallback when the style has none.
        /// </summary>
        private const double LEADER_DIRECTION_LENGTH = 1.0;
        /// <summary>
        /// Multiplier on the model tolerance that sets a floor for leader point spacing and arrow
        /// size; with a tolerance of 0.001 the floor is 0.01, so the 1.0 above normally wins.
        /// </summary>
        private const double TOLERANCE_POINT_SPACING_FACTOR = 10.0;

        /// <summary>
        /// Last seen Bake value for each component instance, keyed by InstanceGuid. Because it is
        /// static, it survives between solves and is shared by every instance in the process.
        /// SolveInstance compares against it so that it bakes only once for each false-to-true
        /// change of the Bake input.
        /// </summary>
        private static readonly Dictionary<Guid, bool> BakeStates =
            new Dictionary<Guid, bool>();

        #endregion

        /// <summary>
        /// Registers the display name, nickname and description, and places the component in the
        /// Flexibility tab under the Mat panel.
        /// </summary>
        public Dim_3dCurve()
            : base(
                "Dim-3dCurve",
                "Dim3dCurve",
                "Flexibility\n \u000C3dCurve-DimCurve",
                "Flexibility",
                "Mat"
            )
        {
        }


        #region GH Settings: Parameters

        /// <summary>
        /// SolveInstance reads inputs by index, so inserting or reordering a parameter here
        /// requires updating every DA.GetData index and the pManager[2] and pManager[15] lookups
        /// below.
        /// </summary>
        protected override void RegisterInputParams(
            GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter(
                "Curve",
                "C",
                "Curves to dimension",
                GH_ParamAccess.list);

            // Plane.Unset is not a valid plane, so with nothing connected GetCurvePlane uses each
            // curve's own fitted plane.
            pManager.AddPlaneParameter(
                "Plane",
                "P",
                "Dimension Plane",
                GH_ParamAccess.item,
                Plane.Unset);

            // Optional; when nothing is connected the point stays Point3d.Unset and CreatePreview
            // uses the origin of each curve's plane instead.
            pManager.AddPointParameter(
                "Side Point",
                "SP",
                "Point to offset towards",
                GH_ParamAccess.item);

            pManager.AddNumberParameter(
                "Offset",
                "O",
                "Offset distance",
                GH_ParamAccess.item,
                1.0);

            pManager.AddNumberParameter(
                "Toward",
                "T",
                "Cross toward curve",
                GH_ParamAccess.item,
                1.0);

            pManager.AddNumberParameter(
                "Away",
                "A",
                "Cross away from curve",
                GH_ParamAccess.item,
                1.0);

            pManager.AddNumberParameter(
                "Extension",
                "E",
                "Extension length",
                GH_ParamAccess.item,
                0.1);

            pManager.AddBooleanParameter(
                "Text In View",
                "TV",
                "Orient text to view",
                GH_ParamAccess.item,
                false);

            pManager.AddBooleanParameter(
                "Run",
                "R",
                "Run the component",
                GH_ParamAccess.item,
                true);

            pManager.AddBooleanParameter(
                "Bake",
                "B",
                "Bake the dimensions",
                GH_ParamAccess.item,
                false);

            pManager.AddBooleanParameter(
                "Group",
                "G",
                "Group baked objects",
                GH_ParamAccess.item,
                true);

            pManager.AddBooleanParameter(
                "By Style",
                "BS",
                "Use dimension style",
                GH_ParamAccess.item,
                true);

            pManager.AddNumberParameter(
                "Text Height",
                "TH",
                "Text Height",
                GH_ParamAccess.item,
                DEFAULT_OFFSET_DISTANCE / 2.0);

            pManager.AddIntegerParameter(
                "Precision",
                "Pr",
                "Dimension precision",
                GH_ParamAccess.item,
                DEFAULT_PRECISION);

            pManager.AddNumberParameter(
                "Arrow Size",
                "AS",
                "Arrow Size",
                GH_ParamAccess.item,
                7.0);

            // Integer arrow style. The value travels as text, e.g. 6 becomes "6", and is parsed
            // into whatever enum the style's arrow property uses; numeric text maps to the member
            // with that numeric value.
            pManager.AddIntegerParameter(
                "Arrow Style",
                "ASt",
                "Arrow Style",
                GH_ParamAccess.item,
                6);

            // Index 2 is Side Point and index 15 is Arrow Style; the cast below assumes index 15
            // is the integer parameter registered above and throws NullReferenceException
            // otherwise.
            pManager[2].Optional = true;
            pManager[15].Optional = true;

            Param_Integer param = pManager[15] as Param_Integer;
            // Named values only label the integer choices in the Grasshopper UI; the component
            // still receives the number, not the label.
            param.AddNamedValue("None", 0);
            param.AddNamedValue("UserBlockone", 1);
            param.AddNamedValue("SolidTriangle", 2);
            param.AddNamedValue("Dot", 3);
            param.AddNamedValue("Tick", 4);
            param.AddNamedValue("ShortTriangle", 5);
            param.AddNamedValue("OpenArrow", 6);
            param.AddNamedValue("Rectangle", 7);
            param.AddNamedValue("LongTriangle", 8);
            param.AddNamedValue("LongerTriangle", 9);
        }

        /// <summary>
        /// Output 0 carries preview geometry, output 1 the ids of objects added by a bake (empty
        /// when no bake happened on this solve), and output 2 a status text.
        /// </summary>
        protected override void RegisterOutputParams(
            GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter(
                "Preview",
                "P",
                "Preview geometry",
                GH_ParamAccess.list);

            pManager.AddGenericParameter(
                "Baked IDs",
                "IDs",
                "Guids of baked objects",
                GH_ParamAccess.list);

            pManager.AddTextParameter(
                "Status",
                "S",
                "Status/Errors",
                GH_ParamAccess.item);
        }

        /// <summary>
        /// Reads the inputs, runs CreatePreview whenever Run is true, and bakes only on the solve
        /// where Bake switches from false to true.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var curves = new List<Curve>();

            // Without at least one curve the solve ends here and no outputs are set, not even the
            // status.
            if (!DA.GetDataList(0, curves))
                return;

            // The local initial values below only survive when GetData finds nothing. Inputs with
            // registered defaults supply those defaults instead, while the optional Side Point
            // stays Unset.
            Plane plan = Plane.Unset;
            DA.GetData(1, ref plan);

            Point3d sidePoint = Point3d.Unset;
            DA.GetData(2, ref sidePoint);

            double offset = DEFAULT_OFFSET_DISTANCE;
            DA.GetData(3, ref offset);

            double toward = DEFAULT_TOWARD;
            DA.GetData(4, ref toward);

            double away = DEFAULT_AWAY;
            DA.GetData(5, ref away);

            double ext = DEFAULT_EXTENSION;
            DA.GetData(6, ref ext);

            bool textInView = false;
            DA.GetData(7, ref textInView);

            bool run = true;
            DA.GetData(8, ref run);

            bool bake = false;
            DA.GetData(9, ref bake);

            bool groupBakedObjects = true;
            DA.GetData(10, ref groupBakedObjects);

            bool byStyle = true;
            DA.GetData(11, ref byStyle);

            double textHeight = 1.0;
            DA.GetData(12, ref textHeight);

            int precision = DEFAULT_PRECISION;
            DA.GetData(13, ref precision);

            double arrowSize = 1.0;
            DA.GetData(14, ref arrowSize);

            int arrowStyle = 0;
            DA.GetData(15, ref arrowStyle);

            // Converted to text so it can be compared with "none" and later handed to Enum.Parse
            // through TrySetProperty.
            string arrowStyleValue = arrowStyle.ToString();

            var preview = new List<GeometryBase>();
            var baked = new List<Guid>();
            string status = "Waiting.";

            // Identity of this component instance on the canvas; it is the BakeStates key and a
            // token in custom style names.
            Guid componentGuid = InstanceGuid;

            bool previousBakeState = false;

            if (BakeStates.ContainsKey(componentGuid))
            {
                previousBakeState = BakeStates[componentGuid];
            }

            // Rising-edge detection: true only when Bake is true now and was false, or unrecorded,
            // on the previous solve. For example, Bake values true, true, false, true over four
            // solves bake on the first and fourth solves only.
            bool wasBaked = bake && !previousBakeState;
            // Recorded before Run is checked, so a false-to-true change of Bake made while Run is
            // false is used up and does not bake when Run later turns on unless Bake is cycled
            // again.
            BakeStates[componentGuid] = bake;

            var bundles = new List<GeometryBundle>();
            DimensionStyle finalStyle = null;
            AnnotationStyleValues finalValues = null;

            if (run)
            {
                // Fills bundles, preview, the working style and the resolved values through out
                // parameters. CreatePreview resets these to empty or null first, so a failed
                // preview leaves nothing to bake.
                status = CreatePreview(
                    curves,
                    sidePoint,
                    offset,
                    toward,
                    away,
                    ext,
                    byStyle,
                    textHeight,
                    precision,
                    arrowSize,
                    arrowStyleValue,
                    componentGuid,
                    plan,
                    out bundles,
                    out preview,
                    out finalStyle,
                    out finalValues);

                // Baking reuses the bundles just built for preview, so the baked geometry matches
                // what was displayed on this solve.
                if (wasBaked &&
                    bundles.Count > 0 &&
                    finalStyle != null &&
                    finalValues != null)
                {
                    string bakeStatus = BakeBundles(
                        bundles,
                        groupBakedObjects,
                        finalStyle,
                        byStyle,
                        finalValues,
                        componentGuid,
                        out baked);

                    // The bake result is appended to the preview status, e.g. "Preview: 2 curve(s)
                    // | ... | Baked 2 curve(s), 12 object(s), 2 independent group(s) | ...".
                    status = status + " | " + bakeStatus;
                }
            }
            else
            {
                // The baked list also stays empty here, and all three outputs are still set below.
                preview.Clear();
                status = "Preview is off. Set run = True.";
            }

            DA.SetDataList(0, preview);
            DA.SetDataList(1, baked);
            DA.SetData(2, status);
        }
        #endregion


        #region Component Identity

        protected override System.Drawing.Bitmap Icon
        {
            get { return Resources.DimensionCurve3d; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary; }
        }

        /// <summary>
        /// Grasshopper identifies saved instances of this component by this fixed id, so it must
        /// not change.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("08FF1194-BA25-442E-A0D5-6CEC00B14628"); }
        }

        #endregion

        #region Value Helpers

        /// <summary>
        /// Returns value as a double only when it converts and is strictly positive; null,
        /// unconvertible input, zero and negatives all yield fallback. For example, -3 with
        /// fallback 10 gives 10, and 2.5 gives 2.5.
        /// </summary>
        private double PositiveFloat(
            object value,
            double fallback)
        {
            if (value == null)
                return fallback;

            double result;

            try
            {
                result = Convert.ToDouble(value);
            }
            catch
            {
                return fallback;
            }

            if (result <= 0.0)
                return fallback;

            return result;
        }

        /// <summary>
        /// Converts value to an int and clamps it into 0..15; only null or a failed conversion
        /// returns fallback. For example, 20 becomes 15 and -2 becomes 0.
        /// </summary>
        private int ValidPrecision(
            object value,
            int fallback)
        {
            if (value == null)
                return fallback;

            int result;

            try
            {
                result = Convert.ToInt32(value);
            }
            catch
            {
                return fallback;
            }

            return Math.Max(
                0,
                Math.Min(result, 15));
        }

        /// <summary>
        /// Returns a unit-length copy and leaves the argument unchanged. A zero vector makes
        /// Unitize fail and raises ArgumentException, which CreateBundle catches to reject the
        /// curve.
        /// </summary>
        private Vector3d Unitized(Vector3d vector)
        {
            Vector3d result = new Vector3d(vector);

            if (!result.Unitize())
                throw new ArgumentException(
                    "Zero length vector.");

            return result;
        }

        /// <summary>
        /// Reads, by reflection, the first existing readable public property among propertyNames,
        /// in the given order, so callers list preferred names first. Any exception from the lookup
        /// or the getter moves on to the next name. Fallback is returned only when no name succeeds
        /// or obj is null; a property that exists but returns null yields null, not fallback.
        /// </summary>
        private object GetPropertyValue(
            object obj,
            string[] propertyNames,
            object fallback)
        {
            if (obj == null)
                return fallback;

            foreach (string name in propertyNames)
            {
                try
                {
                    PropertyInfo info =
                        obj.GetType().GetProperty(name);

                    if (info != null && info.CanRead)
                        return info.GetValue(obj, null);
                }
                catch
                {
                }
            }

            return fallback;
        }

        #endregion

        #region Reflection Helpers

        /// <summary>
        /// Writes value to the first writable property among propertyNames whose type is string,
        /// bool, double, int, Color or an enum, converting value to that type. A name that is
        /// missing, read-only, of another type, or whose conversion throws is skipped and the next
        /// name is tried. Returns true on the first successful write.
        /// </summary>
        private bool TrySetProperty(
            object obj,
            string[] propertyNames,
            object value)
        {
            if (obj == null)
                return false;

            foreach (string name in propertyNames)
            {
                try
                {
                    PropertyInfo info =
                        obj.GetType().GetProperty(name);

                    if (info == null || !info.CanWrite)
                        continue;

                    Type type = info.PropertyType;

                    if (type == typeof(string))
                    {
                        info.SetValue(
                            obj,
                            Convert.ToString(value),
                            null);

                        return true;
                    }

                    if (type == typeof(bool))
                    {
                        info.SetValue(
                            obj,
                            Convert.ToBoolean(value),
                            null);

                        return true;
                    }

                    if (type == typeof(double))
                    {
                        info.SetValue(
                            obj,
                            Convert.ToDouble(value),
                            null);

                        return true;
                    }

                    if (type == typeof(int))
                    {
                        info.SetValue(
                            obj,
                            Convert.ToInt32(value),
                            null);

                        return true;
                    }

                    // Unboxing cast: it succeeds only when value is already a Color; anything else
                    // throws, is swallowed, and the next name is tried.
                    if (type == typeof(Color))
                    {
                        info.SetValue(
                            obj,
                            (Color)value,
                            null);

                        return true;
                    }

                    if (type.IsEnum)
                    {
                        // Enum.Parse ignores case and also accepts numeric text, so both
                        // "OpenArrow" and "6" can be written here.
                        object enumValue = Enum.Parse(
                            type,
                            Convert.ToString(value),
                            true);

                        info.SetValue(
                            obj,
                            enumValue,
                            null);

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
        /// Tries each enum name against each writable enum property, with properties in the outer
        /// loop and names in the inner loop, so the first listed name the enum has wins. Names the
        /// enum lacks throw and are skipped. Returns false when no combination parses.
        /// </summary>
        private bool TrySetEnumProperty(
            object obj,
            string[] propertyNames,
            string[] enumNames)
        {
            if (obj == null)
                return false;

            foreach (string propertyName in propertyNames)
            {
                try
                {
                    PropertyInfo info =
                        obj.GetType().GetProperty(propertyName);

                    if (info == null || !info.CanWrite || !info.PropertyType.IsEnum)
                        continue;

                    foreach (string enumName in enumNames)
                    {
                        try
                        {
                            object value = Enum.Parse(
                                info.PropertyType,
                                enumName,
                                true);

                            info.SetValue(obj, value, null);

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

        #endregion

        #region Text Mask

        /// <summary>
        /// Turns on the style's text mask with a transparent colour, the viewport background as
        /// colour source where that enum value exists, no frame, and the given offset, with
        /// negatives clamped to 0. Each setting is tried through the typed API and again through
        /// reflection. Returns true when any typed setter or the reflective mask switch succeeded.
        /// </summary>
        private bool ConfigureStyleTextMask(
            DimensionStyle style,
            double maskOffset)
        {
            if (style == null)
                return false;

            double offset = Math.Max(maskOffset, 0.0);
            bool changed = false;

            try
            {
                style.DrawTextMask = true;
                changed = true;
            }
            catch
            {
            }

            // The reflection path sets the switch under either name, so a style whose typed setter
            // threw can still be changed.
            if (TrySetProperty(
                style,
                new string[] { "DrawTextMask", "MaskEnabled" },
                true))
            {
                changed = true;
            }

            // The first matching enum name becomes the mask colour source; the order of the list
            // sets the preference.
            TrySetEnumProperty(
                style,
                new string[] { "MaskColorSource" },
                new string[]
                {
                    "ViewportBackground",
                    "ViewportColor",
                    "BackgroundColor",
                    "Background"
                });

            TrySetEnumProperty(
                style,
                new string[] { "MaskFrameType" },
                new string[] { "NoFrame" });

            try
            {
                style.MaskColor = Color.Transparent;
                changed = true;
            }
            catch
            {
            }

            TrySetProperty(
                style,
                new string[] { "MaskColor" },
                Color.Transparent);

            try
            {
                style.MaskOffset = offset;
                changed = true;
            }
            catch
            {
            }

            TrySetProperty(
                style,
                new string[] { "MaskOffset" },
                offset);

            return changed;
        }

        /// <summary>
        /// Applies the same masking sequence as ConfigureStyleTextMask to one text entity, and also
        /// sets MaskUsesViewportColor so the mask follows the viewport background. Only the typed
        /// setters count toward the returned flag.
        /// </summary>
        private bool ApplyTextMask(
            TextEntity text,
            double maskOffset)
        {
            if (text == null)
                return false;

            double offset = Math.Max(maskOffset, 0.0);
            bool changed = false;

            try
            {
                text.MaskEnabled = true;
                changed = true;
            }
            catch
            {
            }

            TrySetProperty(
                text,
                new string[] { "MaskEnabled", "DrawTextMask" },
                true);

            try
            {
                text.MaskUsesViewportColor = true;
                changed = true;
            }
            catch
            {
            }

            TrySetProperty(
                text,
                new string[] { "MaskUsesViewportColor" },
                true);

            TrySetEnumProperty(
                text,
                new string[] { "MaskColorSource" },
                new string[]
                {
                    "ViewportBackground",
                    "ViewportColor",
                    "BackgroundColor",
                    "Background"
                });

            try
            {
                text.MaskColor = Color.Transparent;
                changed = true;
            }
            catch
            {
            }

            TrySetProperty(
                text,
                new string[] { "MaskColor" },
                Color.Transparent);

            try
            {
                text.MaskOffset = offset;
                changed = true;
            }
            catch
            {
            }

            TrySetProperty(
                text,
                new string[] { "MaskOffset" },
                offset);

            TrySetEnumProperty(
                text,
                new string[] { "MaskFrameType" },
                new string[] { "NoFrame" });

            return changed;
        }

        #endregion

        #region DimensionStyle Setters

        /// <summary>
        /// Sets a positive text height on the style, trying the typed setter first and then the
        /// reflective names. Null styles and non-positive heights are refused with false and leave
        /// the style as it was.
        /// </summary>
        private bool SetTextHeight(
            DimensionStyle style,
            double value)
        {
            if (style == null)
                return false;

            if (value <= 0.0)
                return false;

            try
            {
                style.TextHeight = value;
                return true;
            }
            catch
            {
            }

            return TrySetProperty(
                style,
                new string[]
                {
                    "TextHeight",
                    "TextHeightMillimeters"
                },
                value);
        }

        /// <summary>
        /// Clamps precision to 0..15 and stores it as LengthResolution; for example, 20 is stored
        /// as 15.
        /// </summary>
        private bool SetPrecision(
            DimensionStyle style,
            int value)
        {
            if (style == null)
                return false;

            value = ValidPrecision(
                value,
                DEFAULT_PRECISION);

            try
            {
                style.LengthResolution = value;
                return true;
            }
            catch
            {
            }

            return TrySetProperty(
                style,
                new string[] { "LengthResolution" },
                value);
        }

        /// <summary>
        /// Stores a positive arrow size as the style's leader arrow length; zero or negative sizes
        /// leave the duplicated value in place.
        /// </summary>
        private bool SetArrowSize(
            DimensionStyle style,
            double value)
        {
            if (style == null)
                return false;

            if (value <= 0.0)
                return false;

            try
            {
                style.LeaderArrowLength = value;
                return true;
            }
            catch
            {
            }

            return TrySetProperty(
                style,
                new string[] { "LeaderArrowLength" },
                value);
        }

        /// <summary>
        /// Empty text and "none" in any case are refused, so the style keeps its own arrow. Other
        /// text is written through TrySetProperty, whose enum branch parses names or numbers. An
        /// integer input of 0 becomes "0", which is not refused here.
        /// </summary>
        private bool SetArrowStyle(
            DimensionStyle style,
            object value)
        {
            if (style == null)
                return false;

            if (value == null)
                return false;

            string textValue =
                Convert.ToString(value).Trim();

            if (string.IsNullOrEmpty(textValue) ||
                textValue.ToLower() == "none")
            {
                return false;
            }

            return TrySetProperty(
                style,
                new string[]
                {
                    "LeaderArrowType",
                    "ArrowType",
                    "LeaderArrowStyle",
                    "ArrowStyle"
                },
                textValue);
        }

        /// <summary>
        /// Reads the style's leader arrow length, through the typed property first and by
        /// reflection if that throws, and keeps it only when positive; otherwise returns fallback.
        /// </summary>
        private double GetLeaderArrowLength(
            DimensionStyle style,
            double fallback)
        {
            if (style == null)
                return fallback;

            try
            {
                return PositiveFloat(
                    style.LeaderArrowLength,
                    fallback);
            }
            catch
            {
            }

            return PositiveFloat(
                GetPropertyValue(
                    style,
                    new string[] { "LeaderArrowLength" },
                    fallback),
                fallback);
        }

        #endregion

        #region DimensionStyle Management

        /// <summary>
        /// Builds "CurveDim_" + the first 8 hex digits of the component id + "_" + 10 hex digits of
        /// a fresh Guid, 28 characters in all. The random part gives each call a new name, so
        /// repeated bakes from one component do not reuse a style name.
        /// </summary>
        private string MakeUniqueStyleName(Guid componentGuid)
        {
            string shortToken =
                Guid.NewGuid().ToString("N").Substring(
                    0,
                    10);

            string componentToken =
                componentGuid.ToString("N").Substring(
                    0,
                    8);

            return "CurveDim_" +
                   componentToken +
                   "_" +
                   shortToken;
        }

        /// <summary>
        /// Makes an in-memory copy of the source style with a unique name, the user overrides, and
        /// a text mask that keeps the source style's mask offset. The copy is not added to the
        /// document here; RegisterCustomStyle does that at bake time.
        /// </summary>
        private DimensionStyle PrepareCustomStyle(
            DimensionStyle sourceStyle,
            Guid componentGuid,
            double textHeight,
            int precision,
            double arrowSize,
            object arrowStyle)
        {
            // Works on a duplicate so that previews do not change the document's current style.
            DimensionStyle style = sourceStyle.Duplicate();

            if (style == null)
                return null;

            try
            {
                style.Name = MakeUniqueStyleName(componentGuid);
            }
            catch
            {
            }

            SetTextHeight(
                style,
                textHeight);

            SetPrecision(
                style,
                precision);

            SetArrowSize(
                style,
                arrowSize);

            SetArrowStyle(
                style,
                arrowStyle);

            // Non-positive or unreadable offsets become 0, so the mask offset is never negative.
            double sourceMaskOffset = Math.Max(
                PositiveFloat(
                    GetPropertyValue(
                        sourceStyle,
                        new string[] { "MaskOffset" },
                        0.0),
                    0.0),
                0.0);

            ConfigureStyleTextMask(
                style,
                sourceMaskOffset);

            return style;
        }

        /// <summary>
        /// In By Style mode returns an unmodified copy of the current style; otherwise returns a
        /// renamed copy carrying the overrides. Returns null when there is no source style.
        /// </summary>
        private DimensionStyle DuplicateStyleWithOverrides(
            DimensionStyle sourceStyle,
            bool byStyle,
            Guid componentGuid,
            double textHeight,
            int precision,
            double arrowSize,
            object arrowStyle)
        {
            if (sourceStyle == null)
                return null;

            if (byStyle)
            {
                return sourceStyle.Duplicate();
            }

            return PrepareCustomStyle(
                sourceStyle,
                componentGuid,
                textHeight,
                precision,
                arrowSize,
                arrowStyle);
        }

        /// <summary>
        /// Resolves the numeric values that drive the geometry. Style lengths are read by
        /// reflection and multiplied by DimensionScaleValue; with scale 10 and a style text height
        /// of 2.5, the height becomes 25. In manual mode positive overrides replace text height and
        /// arrow size without scaling, so an override of 5 gives 5 whatever the scale.
        /// </summary>
        private AnnotationStyleValues GetAnnotationValues(
            DimensionStyle style,
            double tolerance,
            bool byStyle,
            double textHeightOverride,
            int precisionOverride,
            double arrowSizeOverride,
            object arrowStyleOverride)
        {
            double scale = PositiveFloat(
                GetPropertyValue(
                    style,
                    new string[] { "DimensionScaleValue" },
                    1.0),
                1.0);

            // FixedExtensionLength is preferred and ExtensionLineExtension is used only when the
            // first cannot be read; a non-positive value from whichever is read falls back to
            // DEFAULT_TOWARD before scaling.
            double toward = PositiveFloat(
                GetPropertyValue(
                    style,
                    new string[]
                    {
                        "FixedExtensionLength",
                        "ExtensionLineExtension"
                    },
                    DEFAULT_TOWARD),
                DEFAULT_TOWARD) * scale;

            double away = PositiveFloat(
                GetPropertyValue(
                    style,
                    new string[] { "ExtensionLineExtension" },
                    DEFAULT_AWAY),
                DEFAULT_AWAY) * scale;

            double extension = PositiveFloat(
                GetPropertyValue(
                    style,
                    new string[] { "DimensionLineExtension" },
                    DEFAULT_EXTENSION),
                DEFAULT_EXTENSION) * scale;

            // The floor keeps arrows visible when the tolerance is large. With leader length 0.5,
            // scale 1 and tolerance 0.01, the result is max(0.5, 0.1) = 0.5.
            double arrowSize = Math.Max(
                GetLeaderArrowLength(
                    style,
                    LEADER_DIRECTION_LENGTH) * scale,
                tolerance * TOLERANCE_POINT_SPACING_FACTOR);

            double textHeight = PositiveFloat(
                GetPropertyValue(
                    style,
                    new string[]
                    {
                        "TextHeight",
                        "TextHeightMillimeters"
                    },
                    1.0),
                1.0) * scale;

            int precision = ValidPrecision(
                GetPropertyValue(
                    style,
                    new string[] { "LengthResolution" },
                    DEFAULT_PRECISION),
                DEFAULT_PRECISION);

            double maskOffset = Math.Max(
                PositiveFloat(
                    GetPropertyValue(
                        style,
                        new string[] { "MaskOffset" },
                        0.0),
                    0.0),
                0.0);

            // Either an enum value read from the style or null when none of the listed properties
            // exists.
            object arrowStyle = GetPropertyValue(
                style,
                new string[]
                {
                    "LeaderArrowType",
                    "ArrowType",
                    "LeaderArrowStyle",
                    "ArrowStyle"
                },
                null);

            // Overrides apply only in manual mode; in By Style mode every value comes from the
            // style.
            if (!byStyle)
            {
                textHeight = PositiveFloat(
                    textHeightOverride,
                    textHeight);

                // precisionOverride is an int, so ValidPrecision only clamps it here and the
                // style's precision is not used as a fallback in this branch.
                precision = ValidPrecision(
                    precisionOverride,
                    precision);

                arrowSize = PositiveFloat(
                    arrowSizeOverride,
                    arrowSize);

                // A blank or "none" override keeps the style's arrow style, matching the refusal
                // rule in SetArrowStyle.
                if (arrowStyleOverride != null)
                {
                    string value =
                        Convert.ToString(arrowStyleOverride).Trim();

                    if (!string.IsNullOrEmpty(value) &&
                        value.ToLower() != "none")
                    {
                        arrowStyle = value;
                    }
                }
            }

            return new AnnotationStyleValues(
                toward,
                away,
                extension,
                arrowSize,
                textHeight,
                precision,
                maskOffset,
                arrowStyle);
        }

        #endregion

        #region Geometry Helpers

        /// <summary>
        /// Chooses the plane for offsetting and annotating one curve. A valid component plane wins
        /// when the curve is planar within tolerance; otherwise the curve's own plane is used if
        /// TryGetPlane finds one. A valid component plane is the last resort when no fitted plane
        /// exists. Returns null when none of these applies, and CreatePreview then counts the curve
        /// as failed.
        /// </summary>
        private Plane? GetCurvePlane(
            Curve curve,
            double tolerance,
            Plane componentPlane)
        {
            if (curve == null)
                return null;

            bool isPlanar = curve.IsPlanar(tolerance);

            Plane planeResult;

            bool hasPlane = curve.TryGetPlane(
                out planeResult,
                tolerance);

            bool hasComponentPlane =
                componentPlane.IsValid;

            if (isPlanar && hasComponentPlane)
                return componentPlane;

            if (hasPlane)
                return planeResult;

            if (hasComponentPlane)
                return componentPlane;

            return null;
        }

        /// <summary>
        /// Builds an orthonormal plane at origin whose X axis follows tangent and whose Z axis is
        /// the base plane's normal with its tangent component removed. Example: tangent (1,0,1) and
        /// base normal (0,0,1) give X = (0.707,0,0.707), Z = (-0.707,0,0.707) and Y = Z × X =
        /// (0,1,0). Fallbacks to base or world axes handle zero or parallel vectors.
        /// </summary>
        private Plane CreateLocalArrowPlane(
            Point3d origin,
            Vector3d tangent,
            Plane basePlane)
        {
            Vector3d xAxis = tangent;

            if (!xAxis.Unitize())
            {
                xAxis = basePlane.XAxis;

                if (!xAxis.Unitize())
                    xAxis = Vector3d.XAxis;
            }

            Vector3d zAxis = basePlane.ZAxis;

            if (!zAxis.Unitize())
                zAxis = Vector3d.ZAxis;

            // Removes the part of Z that lies along X (Gram-Schmidt), making Z perpendicular to
            // the tangent. It collapses to zero when the tangent is parallel to the normal, which
            // is handled just below.
            zAxis = zAxis - (xAxis * (zAxis * xAxis));

            if (!zAxis.Unitize())
            {
                zAxis = Vector3d.CrossProduct(
                    xAxis,
                    basePlane.YAxis);

                if (!zAxis.Unitize())
                    zAxis = Vector3d.ZAxis;
            }

            Vector3d yAxis = Vector3d.CrossProduct(
                zAxis,
                xAxis);

            if (!yAxis.Unitize())
            {
                yAxis = basePlane.YAxis;

                if (!yAxis.Unitize())
                    yAxis = Vector3d.YAxis;
            }

            return new Plane(origin, xAxis, yAxis);
        }

        /// <summary>
        /// Offsets the curve within plane by distance with sharp corners. Returns the single
        /// result, or the pieces joined when they join into exactly one curve; returns null when
        /// the offset fails or stays in several pieces.
        /// </summary>
        private Curve OffsetCurve(
            Curve curve,
            Plane plane,
            double distance,
            double tolerance)
        {
            if (curve == null)
                return null;

            Curve[] offsetCurves = curve.Offset(
                plane,
                distance,
                tolerance,
                CurveOffsetCornerStyle.Sharp);

            if (offsetCurves == null ||
                offsetCurves.Length == 0)
            {
                return null;
            }

            if (offsetCurves.Length == 1)
                return offsetCurves[0];

            Curve[] joined = Curve.JoinCurves(
                offsetCurves,
                tolerance);

            if (joined != null && joined.Length == 1)
                return joined[0];

            return null;
        }

        /// <summary>
        /// Returns the squared distance from point to its closest point on curve, or
        /// double.MaxValue when the curve is null or the search fails. Callers only compare these
        /// results, so squaring keeps the ordering.
        /// </summary>
        private double DistanceToCurve(
            Curve curve,
            Point3d point)
        {
            if (curve == null)
                return double.MaxValue;

            double t;

            if (!curve.ClosestPoint(
                point,
                out t))
            {
                return double.MaxValue;
            }

            return curve.PointAt(t).DistanceToSquared(point);
        }

        /// <summary>
        /// Chooses the offset side: both offsets are built, and the one whose curve passes closer
        /// to sidePoint sets the sign. If only one direction succeeds, its sign is used; if neither
        /// does, the result is null. Ties choose the positive side. The magnitude is always
        /// |distance|, so a distance of 10 yields 10 or -10.
        /// </summary>
        private double? GetSignedOffset(
            Curve curve,
            Plane plane,
            Point3d sidePoint,
            double distance,
            double tolerance)
        {
            Curve positive = OffsetCurve(
                curve,
                plane,
                Math.Abs(distance),
                tolerance);

            Curve negative = OffsetCurve(
                curve,
                plane,
                -Math.Abs(distance),
                tolerance);

            if (positive == null && negative == null)
                return null;

            if (positive == null)
                return -Math.Abs(distance);

            if (negative == null)
                return Math.Abs(distance);

            double dp = DistanceToCurve(
                positive,
                sidePoint);

            double dn = DistanceToCurve(
                negative,
                sidePoint);

            return dp <= dn
                ? Math.Abs(distance)
                : -Math.Abs(distance);
        }

        /// <summary>
        /// Reverses result when pairing its ends crosswise with source's ends is shorter than
        /// pairing start with start and end with end, so the dimension curve runs the same way as
        /// the measured curve. Example: source from (0,0) to (10,0) and result from (10,5) to (0,5)
        /// give a direct sum of 22.4 and a reversed sum of 10, so result is reversed.
        /// </summary>
        private void OrientCurveLikeSource(
            Curve source,
            Curve result)
        {
            if (source == null || result == null)
                return;

            double direct =
                source.PointAtStart.DistanceTo(
                    result.PointAtStart) +
                source.PointAtEnd.DistanceTo(
                    result.PointAtEnd);

            double reversed =
                source.PointAtStart.DistanceTo(
                    result.PointAtEnd) +
                source.PointAtEnd.DistanceTo(
                    result.PointAtStart);

            if (reversed < direct)
                result.Reverse();
        }

        /// <summary>
        /// Returns a copy lengthened by amount at both ends with straight-line extensions, or the
        /// plain copy when amount is at most the tolerance. Returns null if either extension fails.
        /// </summary>
        private Curve ExtendCurve(
            Curve curve,
            double amount,
            double tolerance)
        {
            if (curve == null)
                return null;

            Curve result = curve.DuplicateCurve();

            if (amount <= tolerance)
                return result;

            result = result.Extend(
                CurveEnd.Start,
                amount,
                CurveExtensionStyle.Line);

            if (result == null)
                return null;

            return result.Extend(
                CurveEnd.End,
                amount,
                CurveExtensionStyle.Line);
        }

        #endregion

        #region Geometry Creation

        /// <summary>
        /// Builds a leader without text from point to a second point pointSpacing along
        /// inwardTangent, so the arrowhead sits at point. The landing is turned off so only the
        /// two-point segment is drawn. Throws ArgumentException through Unitized when the tangent
        /// is zero.
        /// </summary>
        private Leader CreateArrow(
            Point3d point,
            Vector3d inwardTangent,
            Plane plane,
            DimensionStyle style,
            double pointSpacing)
        {
            Vector3d tangent = Unitized(
                inwardTangent);

            Point3d target = point + tangent * pointSpacing;

            Point3d[] points = new Point3d[]
            {
                point,
                target
            };

            // The empty string gives the leader no text; the style sets how the arrowhead looks.
            Leader arrow = Leader.Create(
                "",
                plane,
                style,
                points);

            if (arrow == null)
                return null;

            arrow.LeaderHasLanding = false;
            arrow.LeaderLandingLength = 0.0;

            return arrow;
        }

        /// <summary>
        /// Builds the short tick line across the dimension curve at dimensionPoint, perpendicular
        /// to tangent within plane. The perpendicular is flipped to point toward the source curve,
        /// and the line then runs away units outward and toward units inward. Example: plane normal
        /// Z, tangent X, dimensionPoint (0,10,0), sourcePoint (0,0,0), toward 1 and away 1 flip the
        /// normal to (0,-1,0), giving a line from (0,11,0) to (0,9,0). Returns null when tangent is
        /// parallel to the plane normal.
        /// </summary>
        private Curve CreateCross(
            Point3d sourcePoint,
            Point3d dimensionPoint,
            Vector3d tangent,
            Plane plane,
            double toward,
            double away)
        {
            Vector3d normal = Vector3d.CrossProduct(
                plane.Normal,
                tangent);

            if (!normal.Unitize())
                return null;

            // This flip makes the tangent's direction irrelevant, which is why CreateBundle can
            // pass the end tangent without negating it.
            if (normal * (sourcePoint - dimensionPoint) < 0.0)
            {
                normal.Reverse();
            }

            Line line = new Line(
                dimensionPoint - normal * away,
                dimensionPoint + normal * toward);

            return new LineCurve(line);
        }

        /// <summary>
        /// Places the length of measuredCurve as centred, masked text at the arc-length midpoint of
        /// dimensionCurve, aligned with its tangent. The number comes from the source curve, not
        /// from the offset or extended curve, so offsetting and extension do not change the label.
        /// </summary>
        private TextEntity CreateText(
            Curve measuredCurve,
            Curve dimensionCurve,
            Plane plane,
            DimensionStyle style,
            AnnotationStyleValues values)
        {
            if (measuredCurve == null ||
                dimensionCurve == null ||
                style == null ||
                values == null)
            {
                return null;
            }

            double t;

            // Takes the parameter at half the arc length; if that fails, it uses the midpoint of
            // the parameter domain, which can differ from the length midpoint on unevenly
            // parameterised curves.
            if (!dimensionCurve.NormalizedLengthParameter(
                0.5,
                out t))
            {
                t = (dimensionCurve.Domain.T0 +
                     dimensionCurve.Domain.T1) * 0.5;
            }

            Point3d origin = dimensionCurve.PointAt(t);

            Vector3d tangent = Unitized(
                dimensionCurve.TangentAt(t));

            Vector3d localX = tangent;

            Vector3d localY = Unitized(
                Vector3d.CrossProduct(
                    plane.Normal,
                    localX));

            // Flips the text axes when the tangent points against the plane's X axis, so text
            // along a right-to-left curve is not drawn upside down.
            if (localX * plane.XAxis < 0.0)
            {
                localX.Reverse();
                localY.Reverse();
            }

            Plane textPlane = new Plane(
                origin,
                localX,
                localY);

            // Fixed-point format with the resolved precision and invariant culture; for example,
            // length 12.3456 at precision 2 gives "12.35" with a dot on any system locale.
            string value = measuredCurve.GetLength()
                .ToString(
                    "F" + values.Precision.ToString(),
                    CultureInfo.InvariantCulture);

            TextEntity entity = TextEntity.Create(
                value,
                textPlane,
                style,
                false,
                0.0,
                0.0);

            if (entity == null)
                return null;

            entity.Justification =
                TextJustification.Center |
                TextJustification.Middle;

            try
            {
                // Sets the height from the resolved values, which in manual mode can differ from
                // the style's own height; if this throws, the style height remains.
                entity.TextHeight = values.TextHeight;
            }
            catch
            {
            }

            ApplyTextMask(
                entity,
                values.MaskOffset);

            return entity;
        }

        /// <summary>
        /// Assembles one curve's annotation and returns null as soon as any piece fails, so
        /// CreatePreview counts the curve as failed. Arrow points, tangents and crosses are taken
        /// from the offset curve before it is extended. The arrows and ticks therefore mark the
        /// true ends while the drawn line overshoots by Extension.
        /// </summary>
        private GeometryBundle CreateBundle(
            Curve sourceCurve,
            Plane plane,
            double signedOffset,
            DimensionStyle style,
            AnnotationStyleValues values,
            double tolerance)
        {
            if (sourceCurve == null ||
                style == null ||
                values == null)
            {
                return null;
            }

            Curve dimensionCurve = OffsetCurve(
                sourceCurve,
                plane,
                signedOffset,
                tolerance);

            if (dimensionCurve == null)
                return null;

            // Offsetting can reverse the direction. Aligning first makes start and end refer to
            // the same ends as the source, which the crosses rely on when they pair source and
            // dimension points.
            OrientCurveLikeSource(
                sourceCurve,
                dimensionCurve);

            Point3d startPoint =
                dimensionCurve.PointAtStart;

            Point3d endPoint =
                dimensionCurve.PointAtEnd;

            Vector3d startTangent;
            Vector3d endTangent;

            // Zero-length tangents make Unitized throw; the curve is then rejected instead of
            // stopping the whole solve.
            try
            {
                startTangent = Unitized(
                    dimensionCurve.TangentAtStart);

                endTangent = Unitized(
                    dimensionCurve.TangentAtEnd);
            }
            catch
            {
                return null;
            }

            // Spacing between leader points is 1.0 unless the tolerance is large; for example, a
            // tolerance of 0.5 gives 5.
            double pointSpacing = Math.Max(
                LEADER_DIRECTION_LENGTH,
                tolerance * TOLERANCE_POINT_SPACING_FACTOR);

            bool sourceIsPlanar =
                sourceCurve.IsPlanar(tolerance);

            Plane startPlane = plane;
            Plane endPlane = plane;

            // Planar curves use the curve plane for both arrows. Non-planar curves get a plane at
            // each end that contains the tangent, so each leader lies along its end of the curve.
            if (!sourceIsPlanar)
            {
                startPlane = CreateLocalArrowPlane(
                    startPoint,
                    startTangent,
                    plane);

                // The end uses the reversed tangent so the end arrow points back into the curve,
                // mirroring the start arrow.
                endPlane = CreateLocalArrowPlane(
                    endPoint,
                    -endTangent,
                    plane);
            }

            Leader startArrow = CreateArrow(
                startPoint,
                startTangent,
                startPlane,
                style,
                pointSpacing);

            Leader endArrow = CreateArrow(
                endPoint,
                -endTangent,
                endPlane,
                style,
                pointSpacing);

            if (startArrow == null || endArrow == null)
                return null;

            Curve startCross = CreateCross(
                sourceCurve.PointAtStart,
                startPoint,
                startTangent,
                plane,
                values.Toward,
                values.Away);

            Curve endCross = CreateCross(
                sourceCurve.PointAtEnd,
                endPoint,
                endTangent,
                plane,
                values.Toward,
                values.Away);

            if (startCross == null || endCross == null)
                return null;

            // Extension happens after the arrows and crosses are built, so they stay at the
            // unextended ends.
            dimensionCurve = ExtendCurve(
                dimensionCurve,
                values.Extension,
                tolerance);

            if (dimensionCurve == null)
                return null;

            TextEntity text = CreateText(
                sourceCurve,
                dimensionCurve,
                plane,
                style,
                values);

            if (text == null)
                return null;

            return new GeometryBundle(
                dimensionCurve,
                startArrow,
                endArrow,
                startCross,
                endCross,
                text);
        }

        #endregion

        #region Preview and Bake Logic

        /// <summary>
        /// Resolves the style and values once, then builds one bundle per input curve and flattens
        /// the bundles into preview geometry. Null, closed, plane-less, non-offsettable or
        /// otherwise failed curves are counted in the Failed tally and skipped. Returns a status
        /// string; the out parameters are assigned on every path, left empty or null on early
        /// exits.
        /// </summary>
        private string CreatePreview(
            List<Curve> curves,
            Point3d sidePoint,
            double offset,
            double toward,
            double away,
            double ext,
            bool byStyle,
            double textHeight,
            int precision,
            double arrowSize,
            object arrowStyle,
            Guid componentGuid,
            Plane plan,
            out List<GeometryBundle> bundles,
            out List<GeometryBase> preview,
            out DimensionStyle finalStyle,
            out AnnotationStyleValues finalValues)
        {
            bundles = new List<GeometryBundle>();
            preview = new List<GeometryBase>();
            finalStyle = null;
            finalValues = null;

            RhinoDoc doc = RhinoDoc.ActiveDoc;

            if (doc == null)
                return "No active Rhino document.";

            if (curves == null || curves.Count == 0)
                return "No valid curves.";

            // The model absolute tolerance governs planarity tests, offsets, joins and the
            // extension threshold for every curve.
            double tolerance =
                doc.ModelAbsoluteTolerance;

            DimensionStyle sourceStyle =
                doc.DimStyles.Current;

            if (sourceStyle == null)
                return "No active DimensionStyle.";

            finalStyle = DuplicateStyleWithOverrides(
                sourceStyle,
                byStyle,
                componentGuid,
                textHeight,
                precision,
                arrowSize,
                arrowStyle);

            if (finalStyle == null)
                return "Cannot create DimensionStyle.";

            // In manual mode finalStyle already carries the overrides, and GetAnnotationValues
            // applies them once more to the values it reads back.
            finalValues = GetAnnotationValues(
                finalStyle,
                tolerance,
                byStyle,
                textHeight,
                precision,
                arrowSize,
                arrowStyle);

            // In both modes the component inputs override the offset and the cross and extension
            // lengths, but only when positive; otherwise the offset uses DEFAULT_OFFSET_DISTANCE
            // and the others keep the style values.
            double offsetValue = PositiveFloat(
                offset,
                DEFAULT_OFFSET_DISTANCE);

            finalValues.Toward = PositiveFloat(
                toward,
                finalValues.Toward);

            finalValues.Away = PositiveFloat(
                away,
                finalValues.Away);

            finalValues.Extension = PositiveFloat(
                ext,
                finalValues.Extension);

            int failed = 0;

            // All curves share finalStyle and finalValues, so every bundle uses the same sizes.
            foreach (Curve curve in curves)
            {
                // Closed curves are rejected because the annotation needs separate start and end
                // points.
                if (curve == null || curve.IsClosed)
                {
                    failed++;
                    continue;
                }

                Plane? curvePlane = GetCurvePlane(
                    curve,
                    tolerance,
                    plan);

                if (!curvePlane.HasValue)
                {
                    failed++;
                    continue;
                }

                Plane localPlane = curvePlane.Value;

                Point3d localSidePoint = sidePoint;

                // Without a side point, the plane origin decides the offset side.
                if (!localSidePoint.IsValid)
                {
                    localSidePoint = localPlane.Origin;
                }

                double? signedOffset =
                    GetSignedOffset(
                        curve,
                        localPlane,
                        localSidePoint,
                        offsetValue,
                        tolerance);

                if (!signedOffset.HasValue)
                {
                    failed++;
                    continue;
                }

                GeometryBundle bundle =
                    CreateBundle(
                        curve,
                        localPlane,
                        signedOffset.Value,
                        finalStyle,
                        finalValues,
                        tolerance);

                if (bundle == null)
                {
                    failed++;
                    continue;
                }

                bundles.Add(bundle);

                // Null items are skipped for preview, but CreateBundle does not return a bundle
                // with null items, so all six pieces are added.
                foreach (KeyValuePair<string, GeometryBase> item in
                    bundle.Items())
                {
                    if (item.Value != null)
                        preview.Add(item.Value);
                }
            }

            // When every curve fails, the status reports no geometry instead of counts, and
            // SolveInstance does not bake because the bundle list is empty.
            if (bundles.Count == 0)
                return "No dimension geometry.";

            string mode = byStyle
                ? "ByStyle"
                : "Manual Overrides";

            // Example result: "Preview: 3 curve(s) | Failed: 1 | Manual Overrides | Text Height: 5
            // | Leader Arrow Size: 7 | Precision: 2".
            return string.Format(
                "Preview: {0} curve(s) | Failed: {1} | {2} | Text Height: {3} | Leader Arrow Size: {4} | Precision: {5}",
                bundles.Count,
                failed,
                mode,
                finalValues.TextHeight,
                finalValues.ArrowSize,
                finalValues.Precision);
        }

        /// <summary>
        /// Adds a named copy of style to the document's dimension style table with the overrides
        /// and text mask. It then writes the overrides to the stored entry again through Modify and
        /// reads back its Id. Returns false, with a message in error, at the first failing step;
        /// styleIndex and styleId stay -1 and Guid.Empty until set.
        /// </summary>
        private bool RegisterCustomStyle(
            RhinoDoc doc,
            DimensionStyle style,
            Guid componentGuid,
            double textHeight,
            int precision,
            double arrowSize,
            object arrowStyle,
            double maskOffset,
            out int styleIndex,
            out Guid styleId,
            out string error)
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

            // Makes a fresh copy with its own unique name, so the preview working style stays
            // separate from the table entry.
            DimensionStyle customStyle =
                style.Duplicate();

            if (customStyle == null)
            {
                error = "Cannot duplicate custom DimensionStyle.";
                return false;
            }

            try
            {
                customStyle.Name =
                    MakeUniqueStyleName(
                        componentGuid);
            }
            catch
            {
            }

            SetTextHeight(
                customStyle,
                textHeight);

            SetPrecision(
                customStyle,
                precision);

            SetArrowSize(
                customStyle,
                arrowSize);

            SetArrowStyle(
                customStyle,
                arrowStyle);

            ConfigureStyleTextMask(
                customStyle,
                maskOffset);

            try
            {
                styleIndex = doc.DimStyles.Add(
                    customStyle,
                    false);
            }
            catch (Exception ex)
            {
                error =
                    "Cannot add custom DimensionStyle: " +
                    ex.Message;

                return false;
            }

            if (styleIndex < 0)
            {
                error =
                    "Cannot add custom DimensionStyle to Rhino document.";

                return false;
            }

            // The stored entry is copied, given the same overrides and written back, so the table
            // entry carries them after Add.
            DimensionStyle doubleCheckedStyle =
                doc.DimStyles[styleIndex].Duplicate();

            if (doubleCheckedStyle == null)
            {
                error =
                    "Cannot access registered DimensionStyle.";

                return false;
            }

            SetTextHeight(
                doubleCheckedStyle,
                textHeight);

            SetPrecision(
                doubleCheckedStyle,
                precision);

            SetArrowSize(
                doubleCheckedStyle,
                arrowSize);

            SetArrowStyle(
                doubleCheckedStyle,
                arrowStyle);

            ConfigureStyleTextMask(
                doubleCheckedStyle,
                maskOffset);

            try
            {
                doc.DimStyles.Modify(
                    doubleCheckedStyle,
                    styleIndex,
                    false);
            }
            catch (Exception ex)
            {
                error =
                    "Cannot modify registered DimensionStyle: " +
                    ex.Message;

                return false;
            }

            DimensionStyle registeredStyle =
                doc.DimStyles[styleIndex];

            if (registeredStyle == null)
            {
                error =
                    "Custom DimensionStyle registration failed.";

                return false;
            }

            // An empty Id would make AssignStyle skip the style, so it is treated as a failure.
            if (registeredStyle.Id == Guid.Empty)
            {
                error =
                    "Registered DimensionStyle has an invalid Id.";

                return false;
            }

            styleId = registeredStyle.Id;

            return true;
        }

        /// <summary>
        /// Returns the Id of the document's current style, or Guid.Empty when it cannot be read,
        /// e.g. when Current is null.
        /// </summary>
        private Guid GetCurrentStyleId(
            RhinoDoc doc)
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
        /// Points text and leaders at the style with styleId; curves and other geometry carry no
        /// style. An empty id leaves the geometry unchanged. These are the same objects held in the
        /// bundles and added to the preview list.
        /// </summary>
        private void AssignStyle(
            GeometryBase geometry,
            Guid styleId)
        {
            if (geometry == null ||
                styleId == Guid.Empty)
            {
                return;
            }

            TextEntity text =
                geometry as TextEntity;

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

            Leader leader =
                geometry as Leader;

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
        /// In manual mode applies the resolved text height and mask directly to text again, so the
        /// baked text keeps them whatever the style holds. Does nothing for geometry that is not
        /// text or in By Style mode.
        /// </summary>
        private void ApplyDirectOverrides(
            GeometryBase geometry,
            bool byStyle,
            AnnotationStyleValues values)
        {
            if (geometry == null || byStyle || values == null)
                return;

            TextEntity text =
                geometry as TextEntity;

            if (text == null)
                return;

            try
            {
                text.TextHeight =
                    values.TextHeight;
            }
            catch
            {
            }

            ApplyTextMask(
                text,
                values.MaskOffset);
        }

        /// <summary>
        /// Adds one bundle item to the document on the current layer, named "CurveDim_" plus its
        /// bundle key, e.g. "CurveDim_StartArrow". The style and overrides are applied before the
        /// add. Returns Guid.Empty for null input or for geometry that is not text, leader or
        /// curve, which BakeBundles treats as a failure.
        /// </summary>
        private Guid AddGeometry(
            RhinoDoc doc,
            string name,
            GeometryBase geometry,
            Guid styleId,
            bool byStyle,
            AnnotationStyleValues values)
        {
            if (doc == null || geometry == null)
                return Guid.Empty;

            AssignStyle(
                geometry,
                styleId);

            ApplyDirectOverrides(
                geometry,
                byStyle,
                values);

            TextEntity textForAttributes =
                geometry as TextEntity;

            // The mask is applied in both modes here, since ApplyDirectOverrides only acts in
            // manual mode.
            if (textForAttributes != null)
            {
                ApplyTextMask(
                    textForAttributes,
                    values.MaskOffset);
            }

            ObjectAttributes attributes =
                new ObjectAttributes();

            attributes.Name =
                "CurveDim_" + name;

            attributes.LayerIndex =
                doc.Layers.CurrentLayerIndex;

            TextEntity text =
                geometry as TextEntity;

            if (text != null)
            {
                return doc.Objects.AddText(
                    text,
                    attributes);
            }

            Leader leader =
                geometry as Leader;

            if (leader != null)
            {
                return doc.Objects.AddLeader(
                    leader,
                    attributes);
            }

            Curve curve =
                geometry as Curve;

            if (curve != null)
            {
                return doc.Objects.AddCurve(
                    curve,
                    attributes);
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Creates a new document group and adds every non-empty id to it. Returns the group's
        /// index, or -1 when there are no ids or the group cannot be created.
        /// </summary>
        private int MakeGroup(
            RhinoDoc doc,
            List<Guid> objectIds)
        {
            if (doc == null ||
                objectIds == null ||
                objectIds.Count == 0)
            {
                return -1;
            }

            int group = doc.Groups.Add();

            if (group < 0)
                return -1;

            foreach (Guid id in objectIds)
            {
                if (id != Guid.Empty)
                {
                    doc.Groups.AddToGroup(
                        group,
                        id);
                }
            }

            return group;
        }

        /// <summary>
        /// Bakes all bundles as one undo step. The style id comes from the document's current style
        /// in By Style mode, or from a newly registered custom style in manual mode. Each bundle's
        /// six items are added in Items order and, when requested, grouped per curve. Any failure
        /// throws into the catch, which deletes every object added so far and returns the error in
        /// the status.
        /// </summary>
        private string BakeBundles(
            List<GeometryBundle> bundles,
            bool groupBakedObjects,
            DimensionStyle sourceStyle,
            bool byStyle,
            AnnotationStyleValues values,
            Guid componentGuid,
            out List<Guid> baked)
        {
            baked = new List<Guid>();

            RhinoDoc doc = RhinoDoc.ActiveDoc;

            if (doc == null)
                return "No active Rhino document.";

            if (bundles == null || bundles.Count == 0)
                return "Nothing to bake.";

            // The undo record is closed in finally, so it ends even when an exception is thrown.
            uint undoRecord =
                doc.BeginUndoRecord("CurveDim Bake");

            List<int> createdGroups =
                new List<int>();

            try
            {
                Guid styleId;

                // The current style is read at bake time; if it cannot be read, styleId stays
                // empty and AssignStyle leaves each object's style untouched.
                if (byStyle)
                {
                    styleId = GetCurrentStyleId(doc);
                }
                else
                {
                    int styleIndex;
                    string styleError;

                    bool registered =
                        RegisterCustomStyle(
                            doc,
                            sourceStyle,
                            componentGuid,
                            values.TextHeight,
                            values.Precision,
                            values.ArrowSize,
                            values.ArrowStyle,
                            values.MaskOffset,
                            out styleIndex,
                            out styleId,
                            out styleError);

                    // Throwing sends registration failures through the same cleanup and status
                    // path as geometry failures.
                    if (!registered)
                        throw new Exception(styleError);

                    if (styleId == Guid.Empty)
                        throw new Exception(
                            "Custom DimensionStyle has no valid Id.");
                }

                for (int i = 0; i < bundles.Count; i++)
                {
                    GeometryBundle bundle = bundles[i];
                    List<Guid> idsInBundle = new List<Guid>();

                    foreach (KeyValuePair<string, GeometryBase> item in
                        bundle.Items())
                    {
                        Guid id = AddGeometry(
                            doc,
                            item.Key,
                            item.Value,
                            styleId,
                            byStyle,
                            values);

                        // One failing item stops the bake; the message names the item key and the
                        // 1-based curve number, e.g. "Cannot bake EndCross for curve 2".
                        if (id == Guid.Empty)
                        {
                            throw new Exception(
                                "Cannot bake " +
                                item.Key +
                                " for curve " +
                                (i + 1).ToString());
                        }

                        idsInBundle.Add(id);
                        baked.Add(id);
                    }

                    // One group per curve, so each dimension can be selected as a unit
                    // independently of the others.
                    if (groupBakedObjects)
                    {
                        int group = MakeGroup(
                            doc,
                            idsInBundle);

                        if (group < 0)
                        {
                            throw new Exception(
                                "Cannot create group for curve " +
                                (i + 1).ToString());
                        }

                        createdGroups.Add(group);
                    }
                }

                doc.Views.Redraw();

                string styleMode = byStyle
                    ? "Current Rhino Style"
                    : string.Format(
                        "Custom Style | TextHeight: {0} | ArrowSize: {1} | Precision: {2} | Text Mask: Enabled",
                        values.TextHeight,
                        values.ArrowSize,
                        values.Precision);

                return string.Format(
                    "Baked {0} curve(s), {1} object(s), {2} independent group(s) | {3}",
                    bundles.Count,
                    baked.Count,
                    createdGroups.Count,
                    styleMode);
            }
            catch (Exception ex)
            {
                // The rollback removes every object added before the failure; delete errors are
                // ignored so the remaining ids are still tried.
                foreach (Guid id in baked)
                {
                    try
                    {
                        doc.Objects.Delete(id, true);
                    }
                    catch
                    {
                    }
                }

                // Cleared so the Baked IDs output does not list deleted objects.
                baked.Clear();

                return "Bake failed: " +
                       ex.Message;
            }
            finally
            {
                if (undoRecord != 0)
                    doc.EndUndoRecord(
                        undoRecord);
            }
        }

        #endregion

        #region Support Classes

        /// <summary>
        /// Mutable set of resolved sizes shared by every bundle of one solve; CreatePreview
        /// overwrites Toward, Away and Extension after construction. Toward and Away are the tick
        /// lengths on each side of the dimension curve, Extension is the overshoot at each end, and
        /// Precision is the number of decimal places in the label. ArrowStyle is either a value
        /// read from the style or override text.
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

            public AnnotationStyleValues(
                double toward,
                double away,
                double extension,
                double arrowSize,
                double textHeight,
                int precision,
                double maskOffset,
                object arrowStyle)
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
        /// Holds the six pieces of one curve's dimension; CreateBundle only builds it when all six
        /// exist.
        /// </summary>
        private class GeometryBundle
        {
            public Curve DimensionCurve;
            public Leader StartArrow;
            public Leader EndArrow;
            public Curve StartCross;
            public Curve EndCross;
            public TextEntity LengthText;

            public GeometryBundle(
                Curve dimensionCurve,
                Leader startArrow,
                Leader endArrow,
                Curve startCross,
                Curve endCross,
                TextEntity lengthText)
            {
                DimensionCurve =
                    dimensionCurve;

                StartArrow =
                    startArrow;

                EndArrow =
                    endArrow;

                StartCross =
                    startCross;

                EndCross =
                    endCross;

                LengthText =
                    lengthText;
            }

            /// <summary>
            /// Returns the pieces as key/geometry pairs in a fixed order: dimension curve, start
            /// arrow, end arrow, start cross, end cross, text. The keys become baked object names
            /// and appear in bake error messages, and this order is the order of the preview output
            /// and of baking.
            /// </summary>
            public List<KeyValuePair<string, GeometryBase>> Items()
            {
                return new List<KeyValuePair<string, GeometryBase>>()
                {
                    new KeyValuePair<string, GeometryBase>(
                        "DimensionCurve",
                        DimensionCurve),

                    new KeyValuePair<string, GeometryBase>(
                        "StartArrow",
                        StartArrow),

                    new KeyValuePair<string, GeometryBase>(
                        "EndArrow",
                        EndArrow),

                    new KeyValuePair<string, GeometryBase>(
                        "StartCross",
                        StartCross),

                    new KeyValuePair<string, GeometryBase>(
                        "EndCross",
                        EndCross),

                    new KeyValuePair<string, GeometryBase>(
                        "LengthText",
                        LengthText)
                };
            }
        }

        #endregion
    }
}
