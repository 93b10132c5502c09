/*
 * Builds one ZPL label as a list of command strings. Callers place fonts, text, text boxes, boxes
 * and barcodes in a portrait layout measured against an 832-dot width. Each method maps its point
 * through GetTransposedCoordinate, which rotates it for landscape and multiplies it by
 * ScaleFactor, and most sizes get the same factor. In landscape the field orientation is set to R,
 * and each element's X is pulled back by its height so it lands where the rotation puts it.
 * SetFont must come before the text calls, which read the stored font height; GetZPLCommands then
 * wraps the collected commands between ^XA and ^XZ.
 */
using System;
using System.Collections.Generic;
using SYNOLIO.Mobile.Client;

namespace SYNOLIO.Mobile.Client.Zebra
{
    public class ZPLBuilder
    {
        private readonly int labelWidth;
        private readonly bool isLandscape;
        /// <summary>
        /// Scaled height from the last SetFont; it stays 0 until SetFont runs, and then landscape
        /// text gets no X correction.
        /// </summary>
        private int currentFontHeight;
        private readonly IList<string> commands = new List<string>();
        /// <summary>
        /// Reference width for the caller's coordinates; labelWidth affects only ScaleFactor.
        /// </summary>
        private readonly int defaultWidth = 832;
        public ZPLBuilder(int labelWidth, bool isLandscape)
        {
            this.labelWidth = labelWidth;
            this.isLandscape = isLandscape;
        }

        /// <summary>
        /// Integer division: an 832 label gives 1, a 1664 label gives 2, and any width under 832
        /// gives 1, the smallest factor, so scaled values never become 0.
        /// </summary>
        public int ScaleFactor
        {
            get
            {
                return Math.Max(1, labelWidth / defaultWidth);
            }
        }

        public IList<string> GetZPLCommands()
        {
            // Builds a new list on each call and never clears commands, so calling it twice
            // returns the same label again.
            List<string> zplCommandset = new List<string>()
            {
                "^XA"
            };

            // ^FW sets the default field orientation: R turns every later field 90 degrees, and N
            // leaves fields unrotated.
            zplCommandset.Add(string.Format("^FW{0}", isLandscape ? "R" : "N"));
            zplCommandset.AddRange(commands);
            zplCommandset.Add("^XZ");

            return zplCommandset;
        }

        public void SetFont(string fontId, int height, int? width)
        {
            // Example with ScaleFactor 2: SetFont("0", 30, 20) stores 60 and adds "^CF0,60,40";
            // with a null width only "^CF0,60" is added.
            currentFontHeight = height * ScaleFactor;
            string fontCommandString = string.Format("^CF{0},{1}", fontId, currentFontHeight);

            if (width != null)
            {
                fontCommandString += string.Format(",{0}", width * ScaleFactor);
            }

            commands.Add(fontCommandString);
        }

        public void AddText(int x, int y, string text, bool invertColor)
        {
            var coordinates = GetTransposedCoordinate(x, y);

            // Must correct the x position for drawing portrait text in landscape mode
            if (isLandscape)
            {
                // Example in landscape, scale 1, font height 30: AddText(10, 100, ...) transposes
                // to (732, 10), then X becomes 702, which gives "^FO702,10^FD...^FS".
                coordinates.X -= currentFontHeight;
            }

            commands.Add(string.Format("^FO{0},{1}{2}^FD{3}^FS", coordinates.X, coordinates.Y, invertColor ? "^FR" : string.Empty, text));
        }

        public void AddTextBox(int x, int y, int width, int maxLines, string alignment, string text, bool invertColor)
        {
            var coordinates = GetTransposedCoordinate(x, y);

            // Must correct the x position for drawing portrait text in landscape mode
            if (isLandscape)
            {
                // The box can hold up to maxLines lines of the current font, so the offset is
                // their combined height; alignment is upper-cased and must not be null.
                coordinates.X -= maxLines * currentFontHeight;
            }

            var command = string.Format("^FO{0},{1}", coordinates.X, coordinates.Y);
            if (invertColor)
                command += "^FR";

            // Width is scaled like the other sizes; the line count is not.
            command += string.Format("^FB{0},{1},0,{2},0^FD{3}^FS", width * ScaleFactor, maxLines, alignment.ToUpper(), text);

            commands.Add(command);
        }

        public void AddBox(int x, int y, int width, int height, int borderWidth, ZebraColor color, int cornerRadius, bool invertColor)
        {
            var coordinates = GetTransposedCoordinate(x, y);

            // Scaling comes before the landscape swap, so X is pulled back by the scaled height
            // and the ^GB width and height trade places; cornerRadius is not scaled. Example in
            // landscape, scale 1: AddBox(0, 0, 200, 50, ...) maps to (832, 0), X becomes 782, and
            // ^GB gets width 50 and height 200.
            width *= ScaleFactor;
            height *= ScaleFactor;
            borderWidth *= ScaleFactor;

            if(isLandscape)
            {
                coordinates.X -= height;
                var tempWidth = width;
                width = height;
                height = tempWidth;
            }
            var command = string.Format("^FO{0},{1}", coordinates.X, coordinates.Y);
            if (invertColor)
                command += "^FR";

            command += string.Format("^GB{0},{1},{2},{3},{4}^FS", width, height, borderWidth, GetZebraColorString(color), cornerRadius);

            commands.Add(command);
        }

        public void AddBarcode(int x, int y, int width, int height, string data, ZebraBarcodeType barcodeType, bool invertColor)
        {
            var coordinates = GetTransposedCoordinate(x, y);

            // Only the bar height is scaled. The width goes into ^BY unscaled, and because ^BY
            // sets defaults for every later barcode field, it is added as a command of its own
            // first.
            height *= ScaleFactor;
            if (isLandscape)
            {
                coordinates.X -= height;
            }

            string barcodeBlockCommand = string.Format("^BY{0},2,{1}", width, height);
            commands.Add(barcodeBlockCommand);

            string command = string.Format("^FO{0},{1}", coordinates.X, coordinates.Y);
            if (invertColor)
                command += "^FR";

            // Only Code128 adds a barcode field command; for any other type the field holds just
            // the origin and an optional ^FR.
            if (barcodeType == ZebraBarcodeType.Code128)
                command += string.Format("^BC^FD{0}^FS", data);

            commands.Add(command);
        }

        private string GetZebraColorString(ZebraColor color)
        {
            // Any colour other than Black maps to white.
            if (color == ZebraColor.Black)
                return "B";

            return "W";
        }

        private Coordinate GetTransposedCoordinate(int x, int y)
        {
            int transposedX = x;
            int transposedY = y;
            if (isLandscape)
            {
                // Landscape rotation turns (x, y) into (832 - y, x) before scaling; for example,
                // (10, 100) at ScaleFactor 2 becomes (732, 10) and then (1464, 20).
                transposedX = defaultWidth - y;
                transposedY = x;
            }

            transposedX *= ScaleFactor;
            transposedY *= ScaleFactor;

            return new Coordinate(transposedX, transposedY);
        }

        /// <summary>
        /// Mutable so the Add methods can shift X after transposing.
        /// </summary>
        private class Coordinate
        {
            public int X { get; set; }
            public int Y { get; set; }

            public Coordinate(int x, int y)
            {
                X = x;
                Y = y;
            }
        }
    }
}
