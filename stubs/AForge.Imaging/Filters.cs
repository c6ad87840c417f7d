// Stands in for the AForge.Imaging library: the three colour filters CCFinder offers.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AForge.Imaging.Filters
{
    public interface IFilter
    {
        /// <summary>
        /// Returns a filtered copy; the source bitmap is left as it is.
        /// </summary>
        Bitmap Apply(Bitmap image);
    }

    /// <summary>
    /// Runs Map over every pixel of a 32 bpp copy of the image.
    /// </summary>
    public abstract class PixelFilter : IFilter
    {
        public Bitmap Apply(Bitmap image)
        {
            var result = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
            using (var g = Graphics.FromImage(result))
            {
                g.DrawImage(image, 0, 0, image.Width, image.Height);
            }
            var data = result.LockBits(new Rectangle(0, 0, result.Width, result.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            var bytes = new byte[data.Stride * data.Height];
            Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
            // Byte order in memory is blue, green, red, alpha.
            for (int i = 0; i + 3 < bytes.Length; i += 4)
            {
                double r = bytes[i + 2], g = bytes[i + 1], b = bytes[i];
                Map(ref r, ref g, ref b);
                bytes[i + 2] = Clamp(r);
                bytes[i + 1] = Clamp(g);
                bytes[i] = Clamp(b);
            }
            Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
            result.UnlockBits(data);
            return result;
        }

        protected abstract void Map(ref double r, ref double g, ref double b);

        private static byte Clamp(double v)
        {
            return (byte)Math.Max(0, Math.Min(255, Math.Round(v)));
        }
    }

    public class Grayscale : PixelFilter
    {
        private readonly double _cr, _cg, _cb;

        public Grayscale(double cr, double cg, double cb)
        {
            _cr = cr;
            _cg = cg;
            _cb = cb;
        }

        protected override void Map(ref double r, ref double g, ref double b)
        {
            r = g = b = _cr * r + _cg * g + _cb * b;
        }
    }

    /// <summary>
    /// Spreads each channel away from the middle grey by a fixed factor.
    /// </summary>
    public class ContrastCorrection : PixelFilter
    {
        private const double Factor = 1.4;

        protected override void Map(ref double r, ref double g, ref double b)
        {
            r = 128 + (r - 128) * Factor;
            g = 128 + (g - 128) * Factor;
            b = 128 + (b - 128) * Factor;
        }
    }

    public class Sepia : PixelFilter
    {
        protected override void Map(ref double r, ref double g, ref double b)
        {
            double nr = 0.393 * r + 0.769 * g + 0.189 * b;
            double ng = 0.349 * r + 0.686 * g + 0.168 * b;
            double nb = 0.272 * r + 0.534 * g + 0.131 * b;
            r = nr;
            g = ng;
            b = nb;
        }
    }
}
