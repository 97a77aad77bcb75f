/*
 * Images: thumbnails written to a cache file and sent to the response, and EXIF data of photos.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;

namespace NorteNor.Modules.xBlog
{
    public static class GenerateThumbnail
    {
        /// <summary>
        /// Mode W: width fixed; H: height fixed; CUT: cropped to Width x Height; HW: stretched;
        /// any other (AUTO): fitted inside Width x Height. The ratio is kept except for HW.
        /// </summary>
        public static void PushThumbnail(string SourceFile, string ThumbnailFile, int Width, int Height, string Mode)
        {
            using (Image source = Image.FromFile(SourceFile))
            {
                int sx = 0, sy = 0, sw = source.Width, sh = source.Height, w = Width, h = Height;
                switch ((Mode ?? "").ToUpper())
                {
                    case "W": h = source.Height * Width / source.Width; break;
                    case "H": w = source.Width * Height / source.Height; break;
                    case "HW": break;
                    case "CUT":
                        if ((double)source.Width / source.Height > (double)Width / Height)
                        { sw = source.Height * Width / Height; sx = (source.Width - sw) / 2; }
                        else
                        { sh = source.Width * Height / Width; sy = (source.Height - sh) / 2; }
                        break;
                    default:
                        double scale = Math.Min((double)Width / source.Width, (double)Height / source.Height);
                        w = (int)(source.Width * scale); h = (int)(source.Height * scale);
                        break;
                }
                using (Bitmap thumb = new Bitmap(Math.Max(w, 1), Math.Max(h, 1)))
                using (Graphics g = Graphics.FromImage(thumb))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    g.Clear(Color.Transparent);
                    g.DrawImage(source, new Rectangle(0, 0, thumb.Width, thumb.Height), new Rectangle(sx, sy, sw, sh), GraphicsUnit.Pixel);
                    using (FileStream file = File.Create(ThumbnailFile))
                        thumb.Save(file, FormatOf(ThumbnailFile));
                }
            }
            HttpResponse Response = HttpContext.Current.Response;
            Response.Clear();
            Response.ContentType = "image/" + FormatOf(ThumbnailFile).ToString().ToLower();
            Response.WriteFile(ThumbnailFile);
            Response.Flush();
            Response.End();
        }

        private static ImageFormat FormatOf(string File)
        {
            switch (Path.GetExtension(File).ToLower())
            {
                case ".png": return ImageFormat.Png;
                case ".gif": return ImageFormat.Gif;
                case ".bmp": return ImageFormat.Bmp;
                default: return ImageFormat.Jpeg;
            }
        }
    }

    public class EXIFMetaData
    {
        public class Metadata
        {
            public string Make { get; set; }
            public string Model { get; set; }
            public string DateTimeOriginal { get; set; }
            public string ExposureTime { get; set; }
            public string FNumber { get; set; }
            public string ISOSpeed { get; set; }
            public string FocalLength { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public Metadata GetEXIFMetaData(Image Img)
        {
            var items = Img.PropertyItems.ToDictionary(p => p.Id);
            Func<int, string> text = id => items.ContainsKey(id) ? Encoding.ASCII.GetString(items[id].Value).TrimEnd('\0', ' ') : null;
            Func<int, string> rational = id =>
            {
                if (!items.ContainsKey(id) || items[id].Value.Length < 8) return null;
                uint n = BitConverter.ToUInt32(items[id].Value, 0), d = BitConverter.ToUInt32(items[id].Value, 4);
                return d == 0 ? n.ToString() : n % d == 0 ? (n / d).ToString() : n + "/" + d;
            };
            return new Metadata
            {
                Make = text(0x010F),
                Model = text(0x0110),
                DateTimeOriginal = text(0x9003),
                ExposureTime = rational(0x829A),
                FNumber = rational(0x829D),
                ISOSpeed = items.ContainsKey(0x8827) ? BitConverter.ToUInt16(items[0x8827].Value, 0).ToString() : null,
                FocalLength = rational(0x920A),
                Width = Img.Width,
                Height = Img.Height
            };
        }
    }
}
