/*
 * Captures Rhino viewports to image files on disk and can sharpen and colour-tint each image
 * before saving. SolveInstance reads the inputs by index, scales the size, maps the format number
 * to an extension and an ImageFormat, and then picks all viewports, a list of named views or the
 * active view. CaptureViewport renders each view to a bitmap, runs ApplySharpen and then
 * ApplyMonochrome when requested, and saves the file. It returns either the saved path or an error
 * string, and these are joined into the single Output value. The tint colour goes from
 * SolveInstance to CaptureViewport through instance fields, so each solve must set those fields
 * before any capture runs.
 */
using Grasshopper.Kernel;
using Rhino;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

/// <summary>
/// Captures Rhino viewport images and optionally applies sharpening and monochrome tinting.
/// </summary>
public class Capture : GH_Component
{
    /// <summary>
    /// Tint colour read from input 10 on each solve. CaptureViewport reads it instead of taking it
    /// as a parameter.
    /// </summary>
    private Color monoColor;
    /// <summary>
    /// True only when input 10 supplied a colour on the current solve. It decides whether
    /// ApplyMonochrome runs.
    /// </summary>
    private bool monoColorProvided = false;

    public Capture()
        : base("Capture", "Capture",
               "Flexibility\u000C Capture in Viewport",
               "Flexibility", "View")
    {
    }

    /// <summary>
    /// Registration order sets the parameter indices 0 to 11. SolveInstance reads the inputs by
    /// those numbers, so inserting or reordering inputs means renumbering every DA.GetData call.
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
        pManager.AddTextParameter("ViewNames", "VN", "List of view names to capture for example:Perspective,Top ,Left,...", GH_ParamAccess.list, "Perspective");
        pManager[0].Optional = true;
        pManager.AddTextParameter("FolderPath", "FP", "Folder path to save images", GH_ParamAccess.item, @"C:\Capture");
        pManager.AddTextParameter("FileNameWithoutExtension", "FN", "File name without extension", GH_ParamAccess.item, "Capture");
        pManager.AddIntegerParameter("Format", "F", "Image format (0=jpg, 1=png, 2=bmp, 3=tiff)", GH_ParamAccess.item, 0);
        // Index 3 is the Format parameter just added. Its named values let the user pick jpg, png,
        // bmp or tiff from a list instead of typing 0 to 3.
        var formatParam = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[3];
        formatParam.AddNamedValue("jpg", 0);
        formatParam.AddNamedValue("png", 1);
        formatParam.AddNamedValue("bmp", 2);
        formatParam.AddNamedValue("tiff", 3);
        pManager.AddIntegerParameter("Width", "W", "Image width", GH_ParamAccess.item, 1920);
        pManager.AddIntegerParameter("Height", "H", "Image height", GH_ParamAccess.item, 1080);
        pManager.AddBooleanParameter("TransparentBackground", "TB", "Transparent background (only for PNG and TIFF)", GH_ParamAccess.item, false);
        pManager[6].Optional = true;
        pManager.AddBooleanParameter("AllViewport", "AV", "Capture all viewports", GH_ParamAccess.item, false);
        pManager.AddBooleanParameter("Run", "R", "Run the capture", GH_ParamAccess.item, false);
        pManager[8].Optional = true;
        pManager.AddNumberParameter("Scale", "S", "Scale factor for image dimensions", GH_ParamAccess.item, 1.0);
        pManager.AddColourParameter("Mono Color", "MC", "Optional monochrome overlay color", GH_ParamAccess.item);
        // ParamCount - 1 refers to the parameter added on the line above, here Mono Color, which
        // has no default value.
        pManager[pManager.ParamCount - 1].Optional = true;
        pManager.AddNumberParameter("Sharpness", "SH", "Sharpen strength from 0.0 to 5.0", GH_ParamAccess.item, 0.0);
        pManager[pManager.ParamCount - 1].Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
        // Output captured file paths or error messages
        pManager.AddTextParameter("Output", "O", "Output file paths or error messages", GH_ParamAccess.item);
    }

    /// <summary>
    /// Exits quietly when a required input is missing. When Run is false it writes a message
    /// instead of capturing, and otherwise it outputs the saved paths and error messages.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
        var viewNames = new List<string>();
        string folderPath = "";
        string fileNameWithoutExtension = "";
        int formatInt = 0;
        int width = 0, height = 0;
        bool transparentBackground = false;
        bool allViewports = false;
        bool run = false;
        double scale = 1.0;
        double sharpnessStrength = 0.0;

        // Monochrome input
        monoColorProvided = DA.GetData(10, ref monoColor);
        if (monoColorProvided)
            base.Message = "Mono";

        // The mono colour is read before the required inputs, so the fields are updated even when
        // a later missing input ends the solve early. The return value of GetDataList is kept as
        // viewsSpecified to select the named-views branch.
        bool viewsSpecified = DA.GetDataList(0, viewNames);
        if (!DA.GetData(1, ref folderPath)) return;
        if (!DA.GetData(2, ref fileNameWithoutExtension)) return;
        if (!DA.GetData(3, ref formatInt)) return;
        if (!DA.GetData(4, ref width)) return;
        if (!DA.GetData(5, ref height)) return;
        // A missing TransparentBackground value falls back to false instead of stopping the solve.
        // Sharpness likewise stays at 0.0 if unread.
        if (!DA.GetData(6, ref transparentBackground)) transparentBackground = false;
        if (!DA.GetData(7, ref allViewports)) return;
        if (!DA.GetData(8, ref run)) return;
        if (!DA.GetData(9, ref scale)) return;
        DA.GetData(11, ref sharpnessStrength);

        // Nothing is captured or written until Run is true.
        if (!run)
        {
            DA.SetData(0, "Run is set to false.");
            return;
        }

        // The product is truncated toward zero. For example, 1920 × 0.5 gives 960 and 1080 × 0.75
        // gives 810.
        width = (int)(width * scale);
        height = (int)(height * scale);

        string fileFormat = null;
        switch (formatInt)
        {
            case 0: fileFormat = "jpg"; break;
            case 1: fileFormat = "png"; break;
            case 2: fileFormat = "bmp"; break;
            case 3: fileFormat = "tiff"; break;
        }
        // Any number outside 0 to 3 leaves fileFormat null and ends the solve with this message.
        if (fileFormat == null)
        {
            DA.SetData(0, "Unsupported file format.");
            return;
        }

        // fileFormat can only be one of the four strings set above, so exactly one branch assigns
        // imageFormat.
        ImageFormat imageFormat = null;
        if (fileFormat.Equals("jpg", StringComparison.OrdinalIgnoreCase) || fileFormat.Equals("jpeg", StringComparison.OrdinalIgnoreCase))
            imageFormat = ImageFormat.Jpeg;
        else if (fileFormat.Equals("png", StringComparison.OrdinalIgnoreCase))
            imageFormat = ImageFormat.Png;
        else if (fileFormat.Equals("bmp", StringComparison.OrdinalIgnoreCase))
            imageFormat = ImageFormat.Bmp;
        else if (fileFormat.Equals("tiff", StringComparison.OrdinalIgnoreCase))
            imageFormat = ImageFormat.Tiff;

        // Each captured file name is this base path plus an optional "_viewname" suffix and the
        // extension.
        string baseFilePath = Path.Combine(folderPath, fileNameWithoutExtension);
        string capturedFiles = "";

        // All viewports takes precedence over the ViewNames list, and the list takes precedence
        // over the active view.
        if (allViewports)
        {
            // Both flags include standard model views and page (layout) views.
            var allViews = RhinoDoc.ActiveDoc.Views.GetViewList(true, true);
            foreach (var view in allViews)
            {
                if (view != null)
                {
                    // In this branch the suffix is the viewport's own name, so two views with the
                    // same active viewport name write to the same file.
                    string vpFilePath = baseFilePath + "_" + view.ActiveViewport.Name + "." + fileFormat;
                    capturedFiles += CaptureViewport(view, vpFilePath, imageFormat, width, height, fileFormat, transparentBackground, sharpnessStrength);
                }
            }
        }
        else if (viewNames != null && viewNames.Count > 0 && viewsSpecified)
        {
            foreach (var nm in viewNames)
            {
                // The name is matched case-insensitively. Unknown names add a message to the
                // output instead of stopping the loop.
                var foundView = RhinoDoc.ActiveDoc.Views.Find(nm, false);
                if (foundView != null)
                {
                    string vpFilePath = baseFilePath + "_" + nm + "." + fileFormat;
                    capturedFiles += CaptureViewport(foundView, vpFilePath, imageFormat, width, height, fileFormat, transparentBackground, sharpnessStrength);
                }
                else
                {
                    capturedFiles += $"View '{nm}' not found";
                }
            }
        }
        else
        {
            var activeView = RhinoDoc.ActiveDoc.Views.ActiveView;
            if (activeView != null)
            {
                string singlePath = baseFilePath + "." + fileFormat;
                capturedFiles = CaptureViewport(activeView, singlePath, imageFormat, width, height, fileFormat, transparentBackground, sharpnessStrength);
            }
            else
            {
                capturedFiles = "No active view found.";
            }
        }

        DA.SetData(0, capturedFiles);
    }

    /// <summary>
    /// Captures a view, optionally applies sharpening and monochrome tinting, and saves to disk.
    /// </summary>
    private string CaptureViewport(Rhino.Display.RhinoView view, string filePath, ImageFormat format,
                                   int width, int height,
                                   string fileFormat,
                                   bool transparentBackground,
                                   double sharpnessStrength)
    {
        // Any exception becomes a returned error string, so one failing view does not stop the
        // other captures in the loop.
        try
        {
            // Capture raw bitmap
            var viewCapture = new Rhino.Display.ViewCapture
            {
                Width = width,
                Height = height,
                ScaleScreenItems = false,
                TransparentBackground = (fileFormat == "png" || fileFormat == "tiff") && transparentBackground
            };
            view.Redraw();
            Bitmap bitmap = viewCapture.CaptureToBitmap(view);
            view.Redraw();

            if (bitmap != null)
            {
                // The later steps work on a new Bitmap built from the captured one.
                Bitmap finalBitmap = new Bitmap(bitmap);

                // Optional sharpen before monochrome
                if (sharpnessStrength > 0)
                    finalBitmap = ApplySharpen(finalBitmap, sharpnessStrength);

                // Apply monochrome if a color was provided
                if (monoColorProvided)
                    finalBitmap = ApplyMonochrome(finalBitmap, monoColor);

                // Ensure output directory exists
                string dir = Path.GetDirectoryName(filePath);
                // Creates the whole folder path if it is missing, so a fresh output folder needs
                // no setup.
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);

                // Save, with JPEG using 100% quality
                if (format.Equals(ImageFormat.Jpeg))
                {
                    // JPEG is saved through the codec with quality 100. The other formats use the
                    // default encoder settings.
                    var jpegEncoder = GetEncoder(ImageFormat.Jpeg);
                    var encoderParams = new EncoderParameters(1);
                    encoderParams.Param[0] = new EncoderParameter(Encoder.Quality, 100L);
                    finalBitmap.Save(filePath, jpegEncoder, encoderParams);
                }
                else
                {
                    finalBitmap.Save(filePath, format);
                }

                finalBitmap.Dispose();
                return filePath;
            }
            // Reached when CaptureToBitmap returns null. The error text is added to the output
            // instead of a path.
            return $"Failed to capture view '{view.ActiveViewport.Name}'.";
        }
        catch (Exception ex)
        {
            return $"Error capturing view '{view.ActiveViewport.Name}': {ex.Message}";
        }
    }

    /// <summary>
    /// Converts a full-color bitmap to grayscale, then tints it with the chosen color.
    /// </summary>
    private Bitmap ApplyMonochrome(Bitmap source, Color tint)
    {
        // Uses luminance weights 0.3/0.59/0.11, then scales each tint channel by gray/255 and
        // keeps the source alpha. For example, pixel (200,100,50) gives gray 124. With tint
        // (255,0,0) that becomes (124,0,0), and with a white tint it becomes (124,124,124).
        Bitmap result = new Bitmap(source.Width, source.Height);
        for (int y = 0; y < source.Height; y++)
        {
            for (int x = 0; x < source.Width; x++)
            {
                Color pixel = source.GetPixel(x, y);
                int gray = (int)(pixel.R * 0.3 + pixel.G * 0.59 + pixel.B * 0.11);
                int r = (int)(tint.R * gray / 255.0);
                int g = (int)(tint.G * gray / 255.0);
                int b = (int)(tint.B * gray / 255.0);
                result.SetPixel(x, y, Color.FromArgb(pixel.A, r, g, b));
            }
        }
        return result;
    }

    /// <summary>
    /// Applies a basic 3×3 sharpen kernel scaled by strength.
    /// </summary>
    private Bitmap ApplySharpen(Bitmap image, double strength)
    {
        // Strength is clamped to 0 to 5. The kernel weights always sum to 1, so flat areas keep
        // their colour and only edges are boosted. For example, with s = 1, a centre of 100 and
        // four neighbours of 80, the result is 5·100 − 4·80 = 180.
        double s = Math.Min(Math.Max(strength, 0.0), 5.0);
        double[,] kernel = new double[,]
        {
            { 0.0, -s,       0.0 },
            { -s,   1 + 4*s, -s  },
            { 0.0, -s,       0.0 }
        };

        Bitmap output = new Bitmap(image.Width, image.Height);
        // The loops start at 1 and stop one short of each edge, so the 3×3 window never reads
        // outside the image.
        for (int y = 1; y < image.Height - 1; y++)
        {
            for (int x = 1; x < image.Width - 1; x++)
            {
                double rSum = 0, gSum = 0, bSum = 0;
                for (int ky = -1; ky <= 1; ky++)
                {
                    for (int kx = -1; kx <= 1; kx++)
                    {
                        Color p = image.GetPixel(x + kx, y + ky);
                        double w = kernel[ky + 1, kx + 1];
                        rSum += p.R * w;
                        gSum += p.G * w;
                        bSum += p.B * w;
                    }
                }
                // Each sum is truncated and then clamped to 0 to 255, because sharpening can
                // overshoot in both directions.
                int nr = Math.Min(Math.Max((int)rSum, 0), 255);
                int ng = Math.Min(Math.Max((int)gSum, 0), 255);
                int nb = Math.Min(Math.Max((int)bSum, 0), 255);
                output.SetPixel(x, y, Color.FromArgb(image.GetPixel(x, y).A, nr, ng, nb));
            }
        }
        return output;
    }

    /// <summary>
    /// Matches codecs by format GUID and returns null when none matches.
    /// </summary>
    private ImageCodecInfo GetEncoder(ImageFormat format)
    {
        var encoders = ImageCodecInfo.GetImageDecoders();
        foreach (var e in encoders)
            if (e.FormatID == format.Guid)
                return e;
        return null;
    }

    protected override System.Drawing.Bitmap Icon => Flexibility.Properties.Resources.Capture;
    public override Guid ComponentGuid => new Guid("E8F52337-324E-4D28-A909-6CB704EAE3C5");
}
