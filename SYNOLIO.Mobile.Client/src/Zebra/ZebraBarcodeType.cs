/*
 * Barcode types for Zebra output; Code128 is the only member, so the default value is Code128.
 */
namespace SYNOLIO.Mobile.Client.Zebra;

public enum ZebraBarcodeType
{
    Code128,
}
