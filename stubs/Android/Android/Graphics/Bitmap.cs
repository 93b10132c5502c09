// Stand-in of Mono.Android (.NET for Android): Android.Graphics bitmaps (ARGB pixels in memory, stored as PNG)
// and drawables.
using System;
using System.IO;
using System.IO.Compression;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        private readonly int[] pixels;
        private readonly Config config;

        private Bitmap(int width, int height, Config config)
        {
            Width = width;
            Height = height;
            this.config = config;
            pixels = new int[width * height];
        }

        public int Width { get; }
        public int Height { get; }
        public bool IsRecycled { get; private set; }

        public Config GetConfig() => config;

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height, config);

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            // Only Rotation is read from the matrix in this stub, and only 90, 180 and 270 turn
            // the image. Android applies the whole matrix at any angle.
            var rotation = (int)(m?.Rotation ?? 0);
            bool swap = rotation % 180 != 0;
            var result = new Bitmap(swap ? height : width, swap ? width : height, source.config);
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                {
                    var (tx, ty) = rotation switch
                    {
                        90 => (height - 1 - j, i),
                        180 => (width - 1 - i, height - 1 - j),
                        270 => (j, width - 1 - i),
                        _ => (i, j),
                    };
                    result.pixels[ty * result.Width + tx] = source.GetPixel(x + i, y + j);
                }
            return result;
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            // Uses nearest-neighbour sampling whatever filter says, whereas Android blends pixels
            // when filter is true. Example: going from 4 wide to 2 wide reads source columns 0 and
            // 2.
            var result = new Bitmap(dstWidth, dstHeight, src.config);
            for (int y = 0; y < dstHeight; y++)
                for (int x = 0; x < dstWidth; x++)
                    result.pixels[y * dstWidth + x] = src.GetPixel(x * src.Width / dstWidth, y * src.Height / dstHeight);
            return result;
        }

        public Bitmap Copy(Config config, bool isMutable)
        {
            var result = new Bitmap(Width, Height, config);
            Array.Copy(pixels, result.pixels, pixels.Length);
            return result;
        }

        public int GetPixel(int x, int y) => pixels[y * Width + x];

        internal void SetPixelSafe(int x, int y, int color)
        {
            if (x >= 0 && y >= 0 && x < Width && y < Height) pixels[y * Width + x] = color;
        }

        public void SetPixels(int[] source, int offset, int stride, int x, int y, int width, int height)
        {
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    pixels[(y + j) * Width + x + i] = source[offset + j * stride + i];
        }

        public void EraseColor(int color) => Array.Fill(pixels, color);

        /// <summary>
        /// Only sets the flag in this stub, so pixels stay readable. On Android the pixels are
        /// freed and GetPixel then throws.
        /// </summary>
        public void Recycle() => IsRecycled = true;

        // Both formats are written as PNG: the stand-in has no JPEG encoder.
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            Png.Write(stream, Width, Height, pixels);
            return true;
        }

        internal static Bitmap FromPixels(int width, int height, int[] argb)
        {
            var bitmap = new Bitmap(width, height, Config.Argb8888);
            Array.Copy(argb, bitmap.pixels, argb.Length);
            return bitmap;
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            private readonly string name;
            private CompressFormat(string name) { this.name = name; }
            public static CompressFormat Jpeg { get; } = new CompressFormat("JPEG");
            public static CompressFormat Png { get; } = new CompressFormat("PNG");
            public override string ToString() => name;
        }

        public sealed class Config : Java.Lang.Object
        {
            private Config() { }
            public static Config Argb8888 { get; } = new Config();
        }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            var bytes = new byte[length];
            Array.Copy(data, offset, bytes, 0, length);
            if (!Png.TryReadSize(bytes, out var width, out var height) && !Jpeg.TryReadSize(bytes, out width, out height)) return null;
            if (opts != null)
            {
                opts.OutWidth = width;
                opts.OutHeight = height;
                if (opts.InJustDecodeBounds) return null;
            }
            // Any sample size is used as given in this stub, whereas Android rounds it down to a
            // power of two. Example: 3 acts as 2 on Android but divides by 3 here.
            int sample = Math.Max(1, opts?.InSampleSize ?? 1);
            // Only PNG pixels are decoded. A JPEG, or a PNG this codec cannot read, comes back all
            // white at its full size, where Android would decode the real image.
            var bitmap = Png.TryRead(bytes, out var pixels)
                ? Bitmap.FromPixels(width, height, pixels)
                : Bitmap.FromPixels(width, height, BlankPixels(width, height));
            return sample == 1 ? bitmap : Bitmap.CreateScaledBitmap(bitmap, Math.Max(1, width / sample), Math.Max(1, height / sample), true);
        }

        public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);

        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            var bytes = File.ReadAllBytes(pathName);
            return DecodeByteArray(bytes, 0, bytes.Length, opts);
        }

        private static int[] BlankPixels(int width, int height)
        {
            var pixels = new int[width * height];
            Array.Fill(pixels, unchecked((int)0xFFFFFFFF));
            return pixels;
        }

        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }
    }

    internal static class Jpeg
    {
        public static bool TryReadSize(byte[] b, out int width, out int height)
        {
            width = height = 0;
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return false;
            int i = 2;
            while (i + 9 < b.Length)
            {
                if (b[i] != 0xFF) return false;
                var marker = b[i + 1];
                var len = (b[i + 2] << 8) | b[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = (b[i + 5] << 8) | b[i + 6];
                    width = (b[i + 7] << 8) | b[i + 8];
                    return true;
                }
                i += 2 + len;
            }
            return false;
        }
    }

    // Minimal PNG codec: writes 8-bit RGBA, reads 8-bit RGB/RGBA non-interlaced images.
    internal static class Png
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public static void Write(Stream stream, int width, int height, int[] argb)
        {
            stream.Write(Signature, 0, 8);
            var header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            Chunk(stream, "IHDR", header);
            using var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + width * 4];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        var c = argb[y * width + x];
                        row[1 + x * 4] = (byte)(c >> 16);
                        row[2 + x * 4] = (byte)(c >> 8);
                        row[3 + x * 4] = (byte)c;
                        row[4 + x * 4] = (byte)(c >> 24);
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            Chunk(stream, "IDAT", raw.ToArray());
            Chunk(stream, "IEND", Array.Empty<byte>());
        }

        public static bool TryReadSize(byte[] b, out int width, out int height)
        {
            width = height = 0;
            if (b.Length < 24 || !b.AsSpan(0, 8).SequenceEqual(Signature)) return false;
            width = ReadInt(b, 16);
            height = ReadInt(b, 20);
            return true;
        }

        public static bool TryRead(byte[] b, out int[] argb)
        {
            argb = null;
            if (!TryReadSize(b, out var width, out var height)) return false;
            int depth = b[24], type = b[25], interlace = b[28];
            if (depth != 8 || (type != 2 && type != 6) || interlace != 0) return false;
            int bpp = type == 6 ? 4 : 3;
            using var idat = new MemoryStream();
            for (int i = 8; i + 8 <= b.Length;)
            {
                var len = ReadInt(b, i);
                var name = System.Text.Encoding.ASCII.GetString(b, i + 4, 4);
                if (name == "IDAT") idat.Write(b, i + 8, len);
                i += 12 + len;
            }
            idat.Position = 0;
            using var z = new ZLibStream(idat, CompressionMode.Decompress);
            int stride = width * bpp;
            var prev = new byte[stride];
            var cur = new byte[stride];
            argb = new int[width * height];
            for (int y = 0; y < height; y++)
            {
                int filter = z.ReadByte();
                z.ReadExactly(cur, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= bpp ? cur[i - bpp] : 0, up = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
                    cur[i] = (byte)(cur[i] + filter switch
                    {
                        1 => a,
                        2 => up,
                        3 => (a + up) / 2,
                        4 => Paeth(a, up, c),
                        _ => 0,
                    });
                }
                for (int x = 0; x < width; x++)
                {
                    int o = x * bpp;
                    int alpha = bpp == 4 ? cur[o + 3] : 255;
                    argb[y * width + x] = (alpha << 24) | (cur[o] << 16) | (cur[o + 1] << 8) | cur[o + 2];
                }
                (prev, cur) = (cur, prev);
            }
            return true;
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        private static void Chunk(Stream stream, string type, byte[] data)
        {
            var head = new byte[8];
            WriteInt(head, 0, data.Length);
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            stream.Write(head, 0, 8);
            stream.Write(data, 0, data.Length);
            var crc = Crc(head.AsSpan(4, 4), data);
            var tail = new byte[4];
            WriteInt(tail, 0, (int)crc);
            stream.Write(tail, 0, 4);
        }

        private static uint Crc(ReadOnlySpan<byte> type, byte[] data)
        {
            uint c = 0xFFFFFFFF;
            foreach (var b in type) c = Step(c, b);
            foreach (var b in data) c = Step(c, b);
            return c ^ 0xFFFFFFFF;
        }

        private static uint Step(uint c, byte b)
        {
            c ^= b;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            return c;
        }

        private static void WriteInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        private static int ReadInt(byte[] b, int at) => (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        // The resource the drawable came from (0 when made in code).
        public int ResourceId { get; internal set; }
        public int Alpha { get; private set; } = 255;
        public Color? ColorFilter { get; private set; }

        public Drawable Mutate() => this;
        public void SetAlpha(int alpha) => Alpha = alpha;
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = color;
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; }
    }

    public enum ShapeType
    {
        Rectangle = 0,
        Oval = 1,
    }

    public class GradientDrawable : Drawable
    {
        public ShapeType Shape { get; private set; }
        public float CornerRadius { get; private set; }
        public Color Color { get; private set; }

        public void SetShape(ShapeType shape) => Shape = shape;
        public void SetCornerRadius(float radius) => CornerRadius = radius;
        public void SetColor(int argb) => Color = new Color(argb);
    }
}
