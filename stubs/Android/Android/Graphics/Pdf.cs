// Stand-in of Mono.Android (.NET for Android): Android.Graphics.Pdf. Pages are counted from the file; rendering
// leaves the bitmap as the caller filled it.
using System;
using System.Text.RegularExpressions;
using Android.OS;

namespace Android.Graphics.Pdf
{
    public enum PdfRenderMode
    {
        ForDisplay = 1,
        ForPrint = 2,
    }

    public sealed class PdfRenderer : Java.Lang.Object
    {
        public PdfRenderer(ParcelFileDescriptor input)
        {
            var text = System.Text.Encoding.Latin1.GetString(System.IO.File.ReadAllBytes(input.File.Path));
            PageCount = Math.Max(1, Regex.Matches(text, @"/Type\s*/Page(?!s)").Count);
        }

        public int PageCount { get; }

        public Page OpenPage(int index)
        {
            if (index < 0 || index >= PageCount) throw new ArgumentException("Invalid page index");
            return new Page();
        }

        public void Close() { }

        public sealed class Page : Java.Lang.Object
        {
            /// <summary>
            /// Every page reports 595 by 842 points here, whatever its size in the file, unlike
            /// Android, which gives each page's own size.
            /// </summary>
            public int Width => 595;
            public int Height => 842;
            public void Render(Bitmap destination, Rect destClip, Matrix transform, PdfRenderMode renderMode) { }
            public void Close() { }
        }
    }
}
