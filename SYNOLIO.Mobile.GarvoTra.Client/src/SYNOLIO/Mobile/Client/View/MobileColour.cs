/*
 * Holds a colour as four bytes, opaque by default, and packs it into one ARGB int.
 */
namespace SYNOLIO.Mobile.Client.View
{
    public class MobileColour
    {
        public byte A { get; set; } = 255;
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public int To32bitARGB()
        {
            // Example: A=255, R=16, G=32, B=48 gives 0xFF102030; with A above 127, bit 31 is set,
            // so the int is negative.
            return (A << 24) | (R << 16) | (G << 8) | B;
        }
    }
}
