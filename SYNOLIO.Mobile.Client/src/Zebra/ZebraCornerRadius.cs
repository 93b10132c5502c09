/*
 * Corner radius levels whose values equal their number, from None (0) to Curved8 (8), so an int
 * from 0 to 8 casts directly.
 */
namespace SYNOLIO.Mobile.Client.Zebra;

public enum ZebraCornerRadius
{
    None = 0,
    Curved1 = 1,
    Curved2 = 2,
    Curved3 = 3,
    Curved4 = 4,
    Curved5 = 5,
    Curved6 = 6,
    Curved7 = 7,
    Curved8 = 8,
}
