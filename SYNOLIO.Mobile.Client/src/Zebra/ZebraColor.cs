/*
 * Two colours; default(ZebraColor) is Black (0).
 */
namespace SYNOLIO.Mobile.Client.Zebra;

public enum ZebraColor
{
    Black,
    White,
}
