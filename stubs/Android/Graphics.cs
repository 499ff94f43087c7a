// Stand-in for Android.Graphics (no Android here); the pixel work is handed on to SkiaSharp.
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        readonly uint argb;
        Color(uint argb) { this.argb = argb; }
        public static Color Black => new Color(0xFF000000);
        public static Color White => new Color(0xFFFFFFFF);
        public static int GetRedComponent(int color) => (color >> 16) & 0xFF;
        public static int GetGreenComponent(int color) => (color >> 8) & 0xFF;
        public static int GetBlueComponent(int color) => color & 0xFF;
        internal SKColor sk => new SKColor(argb);
    }

    public class Bitmap
    {
        public class Config
        {
            public static readonly Config Argb8888 = new Config(SKColorType.Rgba8888, SKAlphaType.Premul);
            public static readonly Config Rgb565 = new Config(SKColorType.Rgb565, SKAlphaType.Opaque);
            internal readonly SKColorType type;
            internal readonly SKAlphaType alpha;
            Config(SKColorType type, SKAlphaType alpha) { this.type = type; this.alpha = alpha; }
        }

        internal readonly SKBitmap sk;
        internal Bitmap(SKBitmap sk) { this.sk = sk; }
        public int Width => sk.Width;
        public int Height => sk.Height;
        public int GetPixel(int x, int y) => (int)(uint)sk.GetPixel(x, y);
        public void SetPixel(int x, int y, Color color) => sk.SetPixel(x, y, color.sk);
        /// <summary>
        /// isMutable is ignored here and every bitmap can be changed, whereas Android's SetPixel
        /// throws on an immutable bitmap.
        /// </summary>
        public Bitmap Copy(Config config, bool isMutable) => new Bitmap(sk.Copy(config.type));
        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(new SKBitmap(width, height, config.type, config.alpha));
    }

    public static class BitmapFactory
    {
        public class Options
        {
            public bool InPurgeable;
            public Bitmap.Config InPreferredConfig = Bitmap.Config.Argb8888;
        }

        /// <summary>
        /// A null opts throws here, whereas Android accepts null and uses default options.
        /// </summary>
        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            using SKBitmap decoded = SKBitmap.Decode(pathName);
            return decoded == null ? null : new Bitmap(decoded.Copy(opts.InPreferredConfig.type));
        }
    }

    public class ColorMatrix
    {
        internal float[] values = { 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 1, 0 };

        // Mixes each channel toward the pixel's luminance; 0 gives gray.
        public void SetSaturation(float sat)
        {
            float r = 0.213f * (1 - sat), g = 0.715f * (1 - sat), b = 0.072f * (1 - sat);
            values = new[] { r + sat, g, b, 0, 0, r, g + sat, b, 0, 0, r, g, b + sat, 0, 0, 0, 0, 0, 1, 0 };
        }
    }

    public class ColorFilter
    {
        internal SKColorFilter sk;
    }

    public class ColorMatrixColorFilter : ColorFilter
    {
        public ColorMatrixColorFilter(ColorMatrix matrix) { sk = SKColorFilter.CreateColorMatrix(matrix.values); }
    }

    public class Paint
    {
        internal readonly SKPaint sk = new SKPaint();
        public void SetColorFilter(ColorFilter filter) => sk.ColorFilter = filter.sk;
    }

    public class Canvas
    {
        readonly SKCanvas sk;
        public Canvas(Bitmap bitmap) { sk = new SKCanvas(bitmap.sk); }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
            sk.DrawBitmap(bitmap.sk, left, top, paint.sk);
            sk.Flush();
        }
    }
}
