/*
 * Lists barcode formats, from one-dimensional codes such as CODE39 and EAN13 to two-dimensional
 * ones such as QRCode and DataMatrix.
 */
namespace SYNOLIO.Mobile.Client.Android.Request.Barcode
{
    public enum BarcodeType
    {
        CODE39,
        CODE128,
        UPCA,
        EAN8,
        EAN13,
        ITF,
        Codabar,
        Plessey,
        MSI,
        QRCode,
        PDF417,
        Aztec,
        DataMatrix
    }
}
