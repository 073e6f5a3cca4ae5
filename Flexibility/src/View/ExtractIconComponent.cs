/*
 * Grasshopper component that writes the 24x24 icon of every object on its own canvas to a folder,
 * as PNG, JPG or PNG-embedded SVG. Nothing happens until Run is true and the path is not blank.
 * For each icon an optional sharpening pass and then an optional monochrome tint are applied, each
 * producing a new bitmap. The file is then written under a name cleaned of invalid characters, and
 * the number of files written is output.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using Grasshopper.Kernel;

namespace Flexibility.View
{
    public class ExtractIconComponent : GH_Component
    {
        public ExtractIconComponent() 
            : base("Extract Icon", "extractIcon",
                "Flexibility - Extract all component icons from canvas with sharpness & monochrome support.",
                "Flexibility", "View")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.senary;
        public override Guid ComponentGuid => new Guid("A3F7D3C7-1F38-4C27-9D2C-7A1E5C174B98");

        protected override Bitmap Icon =>
            Properties.Resources.extractIcon;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Save Path", "P", "Folder path to save icons", GH_ParamAccess.item, string.Empty);

            // Format (0=PNG, 1=JPG, 2=SVG)
            var formatParam = new Grasshopper.Kernel.Parameters.Param_Integer();
            formatParam.Name = "Format";
            formatParam.NickName = "F";
            formatParam.Description = "Output format: PNG(0), JPG(1), SVG(2)";
            formatParam.Access = GH_ParamAccess.item;
            formatParam.AddNamedValue("PNG", 0);
            formatParam.AddNamedValue("JPG", 1);
            formatParam.AddNamedValue("SVG", 2);
            // Persistent data makes PNG (0) the default when nothing is connected.
            formatParam.SetPersistentData(0);
            pManager.AddParameter(formatParam);

            // Sharpness
            pManager.AddNumberParameter("Sharpness", "S", "Sharpness level (0–5)", GH_ParamAccess.item, 0);

            // Monochrome color (optional)
            int monoIndex = pManager.AddColourParameter("Mono Color", "MC", "Optional monochrome color (leave empty for original)", GH_ParamAccess.item);
            pManager[monoIndex].Optional = true;

            // Run trigger
            pManager.AddBooleanParameter("Run", "R", "Trigger to execute", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Count", "C", "Number of saved icons", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string savePath = string.Empty;
            int format = 0;
            double sharpness = 0;
            Color monoColor = Color.Empty;
            bool hasMono = false;
            bool run = false;

            // Every input except Mono Color must yield a value, or the solve ends with no output.
            // Run being false also ends it.
            if (!DA.GetData(0, ref savePath)) return;
            if (!DA.GetData(1, ref format)) return;
            if (!DA.GetData(2, ref sharpness)) return;
            // hasMono is true only when a colour actually arrived, so the tint is skipped when the
            // input is empty.
            hasMono = DA.GetData(3, ref monoColor); // optional
            if (!DA.GetData(4, ref run)) return;
            if (!run) return;

            if (string.IsNullOrWhiteSpace(savePath))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Save path is empty.");
                return;
            }

            // Sharpness is clamped to 0..5; for example, 7 becomes 5 and -1 becomes 0.
            sharpness = Math.Max(0, Math.Min(5, sharpness));
            // CreateDirectory also builds any missing parent folders and does nothing if the
            // folder already exists.
            Directory.CreateDirectory(savePath);

            int count = 0;
            // OnPingDocument is the Grasshopper document holding this component, so the
            // component's own icon is exported too.
            foreach (var obj in OnPingDocument().Objects)
            {
                if (obj == null) continue;
                var img = obj.Icon_24x24;
                if (img == null) continue;

                // Apply sharpness (alpha-safe)
                if (sharpness > 0)
                    img = ApplySharpnessPreserveAlpha(img, sharpness);

                // Apply monochrome effect if selected
                if (hasMono)
                    img = ApplyMonochrome(img, monoColor);

                // Objects with the same name map to the same file, so a later one overwrites an
                // earlier one.
                string safeName = MakeFileSafeName(obj.Name);
                string filePath = "";

                // ===== Save based on selected format =====
                if (format == 0) // PNG
                {
                    filePath = Path.Combine(savePath, $"{safeName}.png");
                    img.Save(filePath, ImageFormat.Png);
                }
                else if (format == 1) // JPG
                {
                    filePath = Path.Combine(savePath, $"{safeName}.jpg");
                    var encoder = GetEncoder(ImageFormat.Jpeg);
                    var encParams = new EncoderParameters(1);
                    // JPEG quality is set to 100 through an encoder parameter.
                    encParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
                    img.Save(filePath, encoder, encParams);
                }
                else if (format == 2) // SVG
                {
                    filePath = Path.Combine(savePath, $"{safeName}.svg");
                    SaveBitmapAsSvg(img, filePath);
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid format! Use 0=PNG, 1=JPG, 2=SVG.");
                    // An unknown format skips the object without counting it, and the warning is
                    // raised once per object.
                    continue;
                }

                count++;
            }

            DA.SetData(0, count);
        }

        // ===== Sharpness filter (keeps alpha channel clean) =====
        private Bitmap ApplySharpnessPreserveAlpha(Bitmap image, double level)
        {
            // The new 32bpp ARGB bitmap starts fully transparent, and the loops below skip the
            // outermost ring of pixels. That one-pixel border therefore stays transparent in the
            // result.
            Bitmap sharpImage = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
            double factor = level;
            // Sharpening kernel whose weights sum to 1, so flat areas keep their value. With level
            // 1 the centre is 5 and each edge neighbour is -1; a uniform value of 100 gives 5*100
            // - 4*100 = 100.
            double[][] kernel = {
                new double[] { 0, -factor, 0 },
                new double[] { -factor, 1 + 4 * factor, -factor },
                new double[] { 0, -factor, 0 }
            };

            int width = image.Width;
            int height = image.Height;

            for (int y = 1; y < height - 1; y++)
            {
                for (int x = 1; x < width - 1; x++)
                {
                    double r = 0, g = 0, b = 0, a = 0;
                    for (int ky = -1; ky <= 1; ky++)
                    {
                        for (int kx = -1; kx <= 1; kx++)
                        {
                            Color p = image.GetPixel(x + kx, y + ky);
                            double k = kernel[ky + 1][kx + 1];
                            r += p.R * k;
                            g += p.G * k;
                            b += p.B * k;
                            // Alpha goes through the same kernel as the colour channels, and all
                            // four results are clamped to 0..255.
                            a += p.A * k;
                        }
                    }
                    sharpImage.SetPixel(x, y, Color.FromArgb(Clamp255(a), Clamp255(r), Clamp255(g), Clamp255(b)));
                }
            }
            return sharpImage;
        }

        // Monochrome conversion
        private Bitmap ApplyMonochrome(Bitmap image, Color monoColor)
        {
            Bitmap mono = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);

            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    Color c = image.GetPixel(x, y);

                    // Weighted luminance in 0..255 scales the chosen colour. For a grey pixel of
                    // 100 the ratio is about 0.392, so a red tint of (255,0,0) yields R=100, G=0,
                    // B=0.
                    double luminance = 0.299 * c.R + 0.587 * c.G + 0.114 * c.B;

                    double ratio = luminance / 255.0;

                    int outR = Clamp255(monoColor.R * ratio);
                    int outG = Clamp255(monoColor.G * ratio);
                    int outB = Clamp255(monoColor.B * ratio);

                    // The source alpha is kept, so transparent areas stay transparent after
                    // tinting.
                    Color result = Color.FromArgb(c.A, outR, outG, outB);

                    mono.SetPixel(x, y, result);
                }
            }
            return mono;
        }

        /// <summary>
        /// The cast truncates toward zero before clamping: 255.9 becomes 255 and -3.2 becomes -3,
        /// which is then clamped to 0.
        /// </summary>
        private int Clamp255(double val) =>
            Math.Max(0, Math.Min(255, (int)val));

        // Clean filename
        private string MakeFileSafeName(string name)
        {
            // Every character that the platform rejects in file names becomes '_', so "A/B" is
            // saved as "A_B".
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return name;
        }

        // JPG encoder helper
        private ImageCodecInfo GetEncoder(ImageFormat format)
        {
            // Looks up the codec whose FormatID matches the format's Guid; returns null when none
            // is found.
            foreach (var codec in ImageCodecInfo.GetImageDecoders())
                if (codec.FormatID == format.Guid) return codec;
            return null;
        }

        // SVG export (basic version)
        private void SaveBitmapAsSvg(Bitmap bmp, string filePath)
        {
            using (var ms = new MemoryStream())
            {
                // The bitmap is PNG-encoded in memory and embedded as a base64 data URI in one
                // image element of the same size. The SVG file therefore holds raster pixels, not
                // traced vectors.
                bmp.Save(ms, ImageFormat.Png);
                string base64Image = Convert.ToBase64String(ms.ToArray());
                string svgContent =
                    $"<svg xmlns='http://www.w3.org/2000/svg' width='{bmp.Width}' height='{bmp.Height}'>" +
                    $"<image href='data:image/png;base64,{base64Image}' width='{bmp.Width}' height='{bmp.Height}' />" +
                    "</svg>";
                File.WriteAllText(filePath, svgContent, Encoding.UTF8);
            }
        }
    }
}
