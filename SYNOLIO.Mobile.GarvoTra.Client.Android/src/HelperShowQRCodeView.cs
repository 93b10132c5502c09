/*
 * Shows a helper's login details as a QR code for another device to scan. GenerateQRCode
 * serializes the given HelperLoginModel to JSON, encodes it with the ZXing MultiFormatWriter into
 * a bit matrix, copies that into a bitmap and puts it in the image view, next to a label with the
 * helper's name. The OK button runs the view model's OkClickCommand, and the toolbar Home button
 * goes through OnBackPressed.
 */
using Android.OS;
using Android.Widget;
using SYNOLIO.Mobile.Client.Android.Mvvm;
using SYNOLIO.Mobile.GarvoTra.Client.Controller;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using Android.Views;
using SYNOLIO.Mobile.GarvoTra.Client.Models;
using ZXing;
using Android.Util;
using ZXing.Common;
using Android.Graphics;
using Newtonsoft.Json;
using System;
using GalaSoft.MvvmLight.Helpers;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    public class HelperShowQRCodeView : MvvmActivity<HelperShowQRCodeController>, IHelperShowQRCodeView
    {
        private Button okButton;

        #region Override Methods

        // Creates the Activity and starts the binding
        protected override void OnCreateActivity(Bundle bundle)
        {
            base.OnCreateActivity(bundle);

            SetContentView(SYNOLIO.Mobile.Client.Android.Resource.Layout.Helper_QRCode);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            Title = Resources.GetString(Resource.String.HelperShowQRCodeView_Title);

            // Find the controls
            okButton = FindViewById<Button>(Resource.Id.helperQRCodeContainerOkButton);

            // Button binding
            okButton.SetCommand("Click", ViewModel.OkClickCommand);
        }

        /// <summary>
        /// Updates the status bar if anything isn't true
        /// </summary>
        /// <param name="message">Message</param>
        protected override void UpdateStatus(string message)
        {
            // Only show some status if one's available
            FindViewById<TextView>(Resource.Id.help_container_status_txt_field).Text = message;
        }

        /// <summary>
        /// Actions to take when the top left back button is clicked, i.e. cancel
        /// </summary>
        /// <param name="item">Item</param>
        /// <returns>if has been actioned</returns>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home calls OnBackPressed and then falls through; both branches end by returning the
            // base class result.
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                    OnBackPressed();
                    break;
                default:
                    return base.OnOptionsItemSelected(item);
            }
            return base.OnOptionsItemSelected(item);
        }

        #endregion Override Methods

        #region Public Methods

        public void GenerateQRCode(HelperLoginModel helperDetails)
        {
            FindViewById<TextView>(Resource.Id.help_container_generate_qrcode_name_lbl).Text = $"{Resources.GetString(Resource.String.HelperShowQRCodeView_UserName)} {helperDetails.HelperName}";

            DisplayMetrics metrics = Resources.DisplayMetrics;
            var serializedObject =  JsonConvert.SerializeObject(helperDetails);

            // Both sides use half the screen height, so the requested code is square even in
            // landscape; a 1920 px tall screen asks for 960 × 960.
            var width = metrics.HeightPixels / 2;
            var height = metrics.HeightPixels / 2;
            var multiFormatWriter = new ZXing.MultiFormatWriter();
            BitMatrix bitMatrix = multiFormatWriter.encode(serializedObject, BarcodeFormat.QR_CODE, width, height);
            // The size is read back from the matrix so that the pixel array matches what the
            // encoder actually produced.
            var bitMatrixWidth = bitMatrix.Width;
            var bitMatrixHeight = bitMatrix.Height;
            // Pixels are stored row by row; with a width of 960, row 2 column 5 lands at 2 × 960 +
            // 5 = 1925.
            int[] pixels = new int[bitMatrixWidth * bitMatrixHeight];

            for (int i = 0; i < bitMatrixHeight; i++)
            {
                for (int j = 0; j < bitMatrixWidth; j++)
                {
                    // The matrix indexer takes the column first, so j is x and i is y.
                    if (bitMatrix[j, i])
                    {
                        pixels[i * bitMatrixWidth + j] = Color.Black;
                    }
                    else
                    {
                        pixels[i * bitMatrixWidth + j] = Color.White;
                    }
                }
            }

            // Argb8888 takes the packed int colours directly, and SetPixels reads from offset 0
            // with a stride equal to one matrix row.
            Bitmap bitmap = Bitmap.CreateBitmap(bitMatrixWidth, bitMatrixHeight, Bitmap.Config.Argb8888);
            bitmap.SetPixels(pixels, 0, bitMatrixWidth, 0, 0, bitMatrixWidth, bitMatrixHeight);

            FindViewById<ImageView>(Resource.Id.imageViewQrCode).SetImageBitmap(bitmap);
        }

        #endregion Public Methods
    }
}
