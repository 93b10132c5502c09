/*
 * Renders a string as an Android bitmap barcode with ZXing, in a symbology fixed when the
 * generator is constructed. Each call maps the app's BarcodeType to a ZXing BarcodeFormat. It then
 * passes that format, along with the size, margin and pure-barcode options, to a ZXing.Mobile
 * BarcodeWriter, which draws the bitmap. The generator keeps no state beyond the chosen type, so
 * one instance can produce many images.
 */
using Android.Graphics;
using ZXing;
using ZXing.Common;
using ZXing.Mobile;

namespace SYNOLIO.Mobile.Client.Android.Request.Barcode
{
    public class BarcodeGenerator
    {
        private readonly BarcodeType _barcodeType;

        public BarcodeGenerator(BarcodeType type)
        {
            _barcodeType = type;
        }

        /// <summary>
        /// Width, height and margin go to ZXing unchanged. When isPureBarcode is true, ZXing leaves
        /// the content text out of the image and draws only the symbol.
        /// </summary>
        public Bitmap GenerateBitmap(string content, int width, int height, int margin, bool isPureBarcode)
        {
            var barcodeFormat = GetZXingFormat(_barcodeType);

            var options = new EncodingOptions
            {
                Width = width,
                Height = height,
                Margin = margin,
                PureBarcode = isPureBarcode
            };

            var writer = new BarcodeWriter
            {
                Format = barcodeFormat,
                Options = options
            };

            return writer.Write(content);
        }


        /// <summary>
        /// Each listed BarcodeType maps to the ZXing format of the same name; for example, QRCode
        /// gives QR_CODE and UPCA gives UPC_A. Any value without a case, such as a member added to
        /// the enum later or a cast integer, falls back to CODE_128.
        /// </summary>
        private BarcodeFormat GetZXingFormat(BarcodeType type)
        {
            // Default to Code128 in case no barcode type exists
            var format = BarcodeFormat.CODE_128;

            switch (type)
            {
                case BarcodeType.Aztec:
                    format = BarcodeFormat.AZTEC;
                    break;

                case BarcodeType.CODE128:
                    format = BarcodeFormat.CODE_128;
                    break;

                case BarcodeType.Codabar:
                    format = BarcodeFormat.CODABAR;
                    break;

                case BarcodeType.CODE39:
                    format = BarcodeFormat.CODE_39;
                    break;

                case BarcodeType.DataMatrix:
                    format = BarcodeFormat.DATA_MATRIX;
                    break;

                case BarcodeType.EAN13:
                    format = BarcodeFormat.EAN_13;
                    break;

                case BarcodeType.EAN8:
                    format = BarcodeFormat.EAN_8;
                    break;

                case BarcodeType.ITF:
                    format = BarcodeFormat.ITF;
                    break;

                case BarcodeType.MSI:
                    format = BarcodeFormat.MSI;
                    break;

                case BarcodeType.PDF417:
                    format = BarcodeFormat.PDF_417;
                    break;

                case BarcodeType.Plessey:
                    format = BarcodeFormat.PLESSEY;
                    break;

                case BarcodeType.QRCode:
                    format = BarcodeFormat.QR_CODE;
                    break;

                case BarcodeType.UPCA:
                    format = BarcodeFormat.UPC_A;
                    break;
            }

            return format;
        }
    }
}
