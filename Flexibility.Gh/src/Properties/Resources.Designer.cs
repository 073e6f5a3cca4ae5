namespace Flexibility.Gh.Properties {

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal partial class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Flexibility.Gh.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static System.Drawing.Bitmap all {
            get {
                object obj = ResourceManager.GetObject("all", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap ang_plllll {
            get {
                object obj = ResourceManager.GetObject("ang_plllll", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap angleunit {
            get {
                object obj = ResourceManager.GetObject("angleunit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Apply_UV_curves {
            get {
                object obj = ResourceManager.GetObject("Apply_UV_curves", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap arc_se_c {
            get {
                object obj = ResourceManager.GetObject("arc_se_c", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Array_along_curve {
            get {
                object obj = ResourceManager.GetObject("Array_along_curve", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap avrageoffset {
            get {
                object obj = ResourceManager.GetObject("avrageoffset", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap bake_pxr {
            get {
                object obj = ResourceManager.GetObject("bake_pxr", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap bake_Split_Brep__A {
            get {
                object obj = ResourceManager.GetObject("bake_Split_Brep__A", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap bakep {
            get {
                object obj = ResourceManager.GetObject("bakep", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap BlendArcLine {
            get {
                object obj = ResourceManager.GetObject("BlendArcLine", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap BlendCrvee {
            get {
                object obj = ResourceManager.GetObject("BlendCrvee", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap BlendCurve2 {
            get {
                object obj = ResourceManager.GetObject("BlendCurve2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap BlendSrf {
            get {
                object obj = ResourceManager.GetObject("BlendSrf", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap BoleanSplit {
            get {
                object obj = ResourceManager.GetObject("BoleanSplit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap BondingBox {
            get {
                object obj = ResourceManager.GetObject("BondingBox", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Brep_to_mesh {
            get {
                object obj = ResourceManager.GetObject("Brep_to_mesh", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap BridgeSubDddddd {
            get {
                object obj = ResourceManager.GetObject("BridgeSubDddddd", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap CanferSurfacw {
            get {
                object obj = ResourceManager.GetObject("CanferSurfacw", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap ChamferCurveVarible {
            get {
                object obj = ResourceManager.GetObject("ChamferCurveVarible", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap chanfr_fillet {
            get {
                object obj = ResourceManager.GetObject("chanfr_fillet", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap closeCurve {
            get {
                object obj = ResourceManager.GetObject("closeCurve", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap closeCurveeee {
            get {
                object obj = ResourceManager.GetObject("closeCurveeee", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Connect {
            get {
                object obj = ResourceManager.GetObject("Connect", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap control_polygon {
            get {
                object obj = ResourceManager.GetObject("control_polygon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Create_a_SubD_Truncated_Cone {
            get {
                object obj = ResourceManager.GetObject("Create_a_SubD_Truncated_Cone", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap CreatedSolide {
            get {
                object obj = ResourceManager.GetObject("CreatedSolide", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Curve_from_cross_section_profiles {
            get {
                object obj = ResourceManager.GetObject("Curve_from_cross_section_profiles", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Curve_from_cross_section_profiles_ {
            get {
                object obj = ResourceManager.GetObject("Curve_from_cross_section_profiles_", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Curve_oriention {
            get {
                object obj = ResourceManager.GetObject("Curve_oriention", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Curve2viwe {
            get {
                object obj = ResourceManager.GetObject("Curve2viwe", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap CurvePreview {
            get {
                object obj = ResourceManager.GetObject("CurvePreview", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap CurvePreviewN {
            get {
                object obj = ResourceManager.GetObject("CurvePreviewN", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap CurveRegion {
            get {
                object obj = ResourceManager.GetObject("CurveRegion", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap CurveRegion_ {
            get {
                object obj = ResourceManager.GetObject("CurveRegion_", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap CurveRegion_pt {
            get {
                object obj = ResourceManager.GetObject("CurveRegion_pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Curveseam {
            get {
                object obj = ResourceManager.GetObject("Curveseam", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap deleteAAAA {
            get {
                object obj = ResourceManager.GetObject("deleteAAAA", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap dice {
            get {
                object obj = ResourceManager.GetObject("dice", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap disatchIndex {
            get {
                object obj = ResourceManager.GetObject("disatchIndex", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Dispatch {
            get {
                object obj = ResourceManager.GetObject("Dispatch", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap divide_branch {
            get {
                object obj = ResourceManager.GetObject("divide_branch", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap dup_brep {
            get {
                object obj = ResourceManager.GetObject("dup_brep", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap dup_Curveeee {
            get {
                object obj = ResourceManager.GetObject("dup_Curveeee", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap DUP_GEO {
            get {
                object obj = ResourceManager.GetObject("DUP_GEO", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Duvide_branch {
            get {
                object obj = ResourceManager.GetObject("Duvide_branch", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap edgeSurface {
            get {
                object obj = ResourceManager.GetObject("edgeSurface", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap egg {
            get {
                object obj = ResourceManager.GetObject("egg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap ehs {
            get {
                object obj = ResourceManager.GetObject("ehs", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap enable {
            get {
                object obj = ResourceManager.GetObject("enable", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap erase {
            get {
                object obj = ResourceManager.GetObject("erase", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap exp_mesh {
            get {
                object obj = ResourceManager.GetObject("exp_mesh", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap exp_mesh_plus {
            get {
                object obj = ResourceManager.GetObject("exp_mesh_plus", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap exp_meshnew {
            get {
                object obj = ResourceManager.GetObject("exp_meshnew", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap extend {
            get {
                object obj = ResourceManager.GetObject("extend", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap extract_value_list {
            get {
                object obj = ResourceManager.GetObject("extract_value_list", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap ExtrudeBothhhh {
            get {
                object obj = ResourceManager.GetObject("ExtrudeBothhhh", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap extrudeUnsplit {
            get {
                object obj = ResourceManager.GetObject("extrudeUnsplit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap fabric {
            get {
                object obj = ResourceManager.GetObject("fabric", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap filletCurve {
            get {
                object obj = ResourceManager.GetObject("filletCurve", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap filletPolyCurve {
            get {
                object obj = ResourceManager.GetObject("filletPolyCurve", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap filletSrf__ {
            get {
                object obj = ResourceManager.GetObject("filletSrf__", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap filletSurfacew {
            get {
                object obj = ResourceManager.GetObject("filletSurfacew", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap fitcrv {
            get {
                object obj = ResourceManager.GetObject("fitcrv", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap flip_and_sort_list {
            get {
                object obj = ResourceManager.GetObject("flip_and_sort_list", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Flip_direction {
            get {
                object obj = ResourceManager.GetObject("Flip_direction", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap fractal {
            get {
                object obj = ResourceManager.GetObject("fractal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap fractal_c {
            get {
                object obj = ResourceManager.GetObject("fractal_c", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap fractala {
            get {
                object obj = ResourceManager.GetObject("fractala", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap fractalB {
            get {
                object obj = ResourceManager.GetObject("fractalB", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap geooffsetRed {
            get {
                object obj = ResourceManager.GetObject("geooffsetRed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Grasshopper_Kernel_Special_GH_Cluster {
            get {
                object obj = ResourceManager.GetObject("Grasshopper_Kernel_Special_GH_Cluster", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap hach_boundry {
            get {
                object obj = ResourceManager.GetObject("hach_boundry", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap hatch_b__1_ {
            get {
                object obj = ResourceManager.GetObject("hatch_b__1_", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap hatch_b__2_ {
            get {
                object obj = ResourceManager.GetObject("hatch_b__2_", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap hatch_boundry {
            get {
                object obj = ResourceManager.GetObject("hatch_boundry", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Insert_inTree {
            get {
                object obj = ResourceManager.GetObject("Insert_inTree", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap inset_Subd {
            get {
                object obj = ResourceManager.GetObject("inset_Subd", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap insetMesh {
            get {
                object obj = ResourceManager.GetObject("insetMesh", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap insetSubD {
            get {
                object obj = ResourceManager.GetObject("insetSubD", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Line2Side {
            get {
                object obj = ResourceManager.GetObject("Line2Side", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap loft {
            get {
                object obj = ResourceManager.GetObject("loft", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Make_periodic {
            get {
                object obj = ResourceManager.GetObject("Make_periodic", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Make_periodic_Surface {
            get {
                object obj = ResourceManager.GetObject("Make_periodic_Surface", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Make_surface_periodic {
            get {
                object obj = ResourceManager.GetObject("Make_surface_periodic", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Make2D {
            get {
                object obj = ResourceManager.GetObject("Make2D", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap mergecoplanerSrf {
            get {
                object obj = ResourceManager.GetObject("mergecoplanerSrf", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap MergSrf {
            get {
                object obj = ResourceManager.GetObject("MergSrf", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Mesh_from_polyLine {
            get {
                object obj = ResourceManager.GetObject("Mesh_from_polyLine", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap MeshBooleanSplit {
            get {
                object obj = ResourceManager.GetObject("MeshBooleanSplit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap MeshcontorolSrf {
            get {
                object obj = ResourceManager.GetObject("MeshcontorolSrf", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap MeshFillHoles {
            get {
                object obj = ResourceManager.GetObject("MeshFillHoles", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Meshh_patch {
            get {
                object obj = ResourceManager.GetObject("Meshh_patch", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap meshPipe {
            get {
                object obj = ResourceManager.GetObject("meshPipe", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap meshSplit {
            get {
                object obj = ResourceManager.GetObject("meshSplit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap MeshToNurbs {
            get {
                object obj = ResourceManager.GetObject("MeshToNurbs", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap MeshUnweld {
            get {
                object obj = ResourceManager.GetObject("MeshUnweld", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap MeshUnweldEdge {
            get {
                object obj = ResourceManager.GetObject("MeshUnweldEdge", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap network {
            get {
                object obj = ResourceManager.GetObject("network", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Nurbs_to_SubD {
            get {
                object obj = ResourceManager.GetObject("Nurbs_to_SubD", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap OffdsetGeooooo {
            get {
                object obj = ResourceManager.GetObject("OffdsetGeooooo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Offset {
            get {
                object obj = ResourceManager.GetObject("Offset", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap OFFSET_GEOMETRY {
            get {
                object obj = ResourceManager.GetObject("OFFSET_GEOMETRY", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap OFFSET_GEOMETRY_IC {
            get {
                object obj = ResourceManager.GetObject("OFFSET_GEOMETRY_IC", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap offsetCrv1 {
            get {
                object obj = ResourceManager.GetObject("offsetCrv1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap offsetCrvee {
            get {
                object obj = ResourceManager.GetObject("offsetCrvee", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap OffsetCurve {
            get {
                object obj = ResourceManager.GetObject("OffsetCurve", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap OffsetPolylineMesh {
            get {
                object obj = ResourceManager.GetObject("OffsetPolylineMesh", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap overkillBXX {
            get {
                object obj = ResourceManager.GetObject("overkillBXX", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap PANEL_TriC {
            get {
                object obj = ResourceManager.GetObject("PANEL_TriC", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap PartitionList__2_ {
            get {
                object obj = ResourceManager.GetObject("PartitionList__2_", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap patch_Srf {
            get {
                object obj = ResourceManager.GetObject("patch_Srf", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap patch_Srfgg {
            get {
                object obj = ResourceManager.GetObject("patch_Srfgg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap PatchMeshh {
            get {
                object obj = ResourceManager.GetObject("PatchMeshh", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap pie_chart {
            get {
                object obj = ResourceManager.GetObject("pie_chart", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap placeHolder {
            get {
                object obj = ResourceManager.GetObject("placeHolder", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Plane_Surface {
            get {
                object obj = ResourceManager.GetObject("Plane_Surface", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Point_in_Curves {
            get {
                object obj = ResourceManager.GetObject("Point in Curves", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap PolylineAngle {
            get {
                object obj = ResourceManager.GetObject("PolylineAngle", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Previwes {
            get {
                object obj = ResourceManager.GetObject("Previwes", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap previwes2side {
            get {
                object obj = ResourceManager.GetObject("previwes2side", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap QuadRemesh {
            get {
                object obj = ResourceManager.GetObject("QuadRemesh", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap rail_revolve {
            get {
                object obj = ResourceManager.GetObject("rail_revolve", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap RandomReduce {
            get {
                object obj = ResourceManager.GetObject("RandomReduce", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Rebuild_mesh_normals {
            get {
                object obj = ResourceManager.GetObject("Rebuild_mesh_normals", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Rebuildsrf {
            get {
                object obj = ResourceManager.GetObject("Rebuildsrf", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Redoo {
            get {
                object obj = ResourceManager.GetObject("Redoo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Reduce_Mesh {
            get {
                object obj = ResourceManager.GetObject("Reduce_Mesh", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap RefitTrim {
            get {
                object obj = ResourceManager.GetObject("RefitTrim", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap remap {
            get {
                object obj = ResourceManager.GetObject("remap", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap remove_dup_numbers {
            get {
                object obj = ResourceManager.GetObject("remove_dup_numbers", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap RemoveDuplicateCurves {
            get {
                object obj = ResourceManager.GetObject("RemoveDuplicateCurves", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap RemoveHoles {
            get {
                object obj = ResourceManager.GetObject("RemoveHoles", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Renumbered_Data {
            get {
                object obj = ResourceManager.GetObject("Renumbered_Data", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Renumbered_Dataaaa {
            get {
                object obj = ResourceManager.GetObject("Renumbered_Dataaaa", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap reparamatize {
            get {
                object obj = ResourceManager.GetObject("reparamatize", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap reparamtiz_n {
            get {
                object obj = ResourceManager.GetObject("reparamtiz_n", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap ReTrim {
            get {
                object obj = ResourceManager.GetObject("ReTrim", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap revolve {
            get {
                object obj = ResourceManager.GetObject("revolve", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap RibbonOffset {
            get {
                object obj = ResourceManager.GetObject("RibbonOffset", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap RotateCamera {
            get {
                object obj = ResourceManager.GetObject("RotateCamera", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap RotateView {
            get {
                object obj = ResourceManager.GetObject("RotateView", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap round {
            get {
                object obj = ResourceManager.GetObject("round", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Sdl2side {
            get {
                object obj = ResourceManager.GetObject("Sdl2side", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Shell {
            get {
                object obj = ResourceManager.GetObject("Shell", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Shrink_trimmed_surface {
            get {
                object obj = ResourceManager.GetObject("Shrink_trimmed_surface", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap shrinktrimmedsrf {
            get {
                object obj = ResourceManager.GetObject("shrinktrimmedsrf", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Single_SubD_face {
            get {
                object obj = ResourceManager.GetObject("Single_SubD_face", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap sketch {
            get {
                object obj = ResourceManager.GetObject("sketch", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SoftEditCurvee {
            get {
                object obj = ResourceManager.GetObject("SoftEditCurvee", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SoftEditSrf {
            get {
                object obj = ResourceManager.GetObject("SoftEditSrf", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Sort_Along_Curve {
            get {
                object obj = ResourceManager.GetObject("Sort Along Curve", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Sort_ket_sep {
            get {
                object obj = ResourceManager.GetObject("Sort_ket_sep", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap spiral {
            get {
                object obj = ResourceManager.GetObject("spiral", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Spiral_Variable {
            get {
                object obj = ResourceManager.GetObject("Spiral_Variable", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Spli_Brep_plannn {
            get {
                object obj = ResourceManager.GetObject("Spli_Brep_plannn", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap split_brep {
            get {
                object obj = ResourceManager.GetObject("split_brep", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Split_Breppp {
            get {
                object obj = ResourceManager.GetObject("Split_Breppp", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Split_Kinky_Surface {
            get {
                object obj = ResourceManager.GetObject("Split_Kinky_Surface", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SplitAllCrv {
            get {
                object obj = ResourceManager.GetObject("SplitAllCrv", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap splitplan_brep {
            get {
                object obj = ResourceManager.GetObject("splitplan_brep", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Srf_From_pt_uv_ {
            get {
                object obj = ResourceManager.GetObject("Srf_From_pt_uv_", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Subd_Curvefriendly {
            get {
                object obj = ResourceManager.GetObject("Subd_Curvefriendly", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SubD_Ellipsoid {
            get {
                object obj = ResourceManager.GetObject("SubD_Ellipsoid", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Subd_friendly {
            get {
                object obj = ResourceManager.GetObject("Subd_friendly", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap subd_PackFaces {
            get {
                object obj = ResourceManager.GetObject("subd_PackFaces", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SubD_Plane {
            get {
                object obj = ResourceManager.GetObject("SubD_Plane", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Subd_Rail_Revolve {
            get {
                object obj = ResourceManager.GetObject("Subd_Rail_Revolve", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SubD_Revolve {
            get {
                object obj = ResourceManager.GetObject("SubD_Revolve", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SubD_Sphere {
            get {
                object obj = ResourceManager.GetObject("SubD_Sphere", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SubD_T_Cone {
            get {
                object obj = ResourceManager.GetObject("SubD_T_Cone", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SubD_Torus {
            get {
                object obj = ResourceManager.GetObject("SubD_Torus", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SubDBox {
            get {
                object obj = ResourceManager.GetObject("SubDBox", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SubDCone {
            get {
                object obj = ResourceManager.GetObject("SubDCone", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SubDCylinder {
            get {
                object obj = ResourceManager.GetObject("SubDCylinder", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SubDFillHoles {
            get {
                object obj = ResourceManager.GetObject("SubDFillHoles", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Subdivide {
            get {
                object obj = ResourceManager.GetObject("Subdivide", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SubDjoin {
            get {
                object obj = ResourceManager.GetObject("SubDjoin", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SubdLoft {
            get {
                object obj = ResourceManager.GetObject("SubdLoft", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SubDnetwork {
            get {
                object obj = ResourceManager.GetObject("SubDnetwork", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SubdOffset {
            get {
                object obj = ResourceManager.GetObject("SubdOffset", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SubDsweep1 {
            get {
                object obj = ResourceManager.GetObject("SubDsweep1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SubDsweep2 {
            get {
                object obj = ResourceManager.GetObject("SubDsweep2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SubDToNurbs {
            get {
                object obj = ResourceManager.GetObject("SubDToNurbs", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SubDVertices {
            get {
                object obj = ResourceManager.GetObject("SubDVertices", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SurfaceComponents_SurfaceComponents_Component_MergeCoPlanarFaces {
            get {
                object obj = ResourceManager.GetObject("SurfaceComponents_SurfaceComponents_Component_MergeCoPlanarFaces", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SurfaceComponents_SurfaceComponents_Component_Sweep2 {
            get {
                object obj = ResourceManager.GetObject("SurfaceComponents_SurfaceComponents_Component_Sweep2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap sweep1_2 {
            get {
                object obj = ResourceManager.GetObject("sweep1_2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap sweep1segment {
            get {
                object obj = ResourceManager.GetObject("sweep1segment", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap tas {
            get {
                object obj = ResourceManager.GetObject("tas", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap text {
            get {
                object obj = ResourceManager.GetObject("text", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap tog {
            get {
                object obj = ResourceManager.GetObject("tog", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap TreeStatistics {
            get {
                object obj = ResourceManager.GetObject("TreeStatistics", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap TRIM {
            get {
                object obj = ResourceManager.GetObject("TRIM", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap undoo {
            get {
                object obj = ResourceManager.GetObject("undoo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Untrim {
            get {
                object obj = ResourceManager.GetObject("Untrim", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap uvn {
            get {
                object obj = ResourceManager.GetObject("uvn", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap vectors {
            get {
                object obj = ResourceManager.GetObject("vectors", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Wire_Preview {
            get {
                object obj = ResourceManager.GetObject("Wire_Preview", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap ZoomSelect {
            get {
                object obj = ResourceManager.GetObject("ZoomSelect", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
