using Android.Graphics;

namespace SYNOLIO.Mobile.Client.Android.Widgets.Image
{
    public static class ImageHelper
    {
        /// <summary>
        /// Returns the decode subsampling factor, truncated to an int; results below 1 are treated
        /// by the decoder as 1.
        /// </summary>
        public static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            // Raw height and width of image
            var height = (float)options.OutHeight;
            var width = (float)options.OutWidth;
            double inSampleSize = 1d;

            // A zero height is replaced by height times the short/long ratio, for example
            // 4000x3000 gives 3000*0.75 = 2250.
            if (reqHeight == 0)
            {
                // Calculate new height, matching ratio before resizing...
                double ratio = 0;
                if (width > height)
                {
                    ratio = height / width;
                }
                else
                {
                    ratio = width / height;
                }

                reqHeight = (int)(height * ratio);
            }

            if (height > reqHeight || width > reqWidth)
            {
                //Calculate ratios of height and width to requested height and width
                inSampleSize = width > height
                    ? height / reqHeight
                    : width / reqWidth;
            }

            return (int)inSampleSize;
        }

        /// <summary>
        /// Decode specific image size to avoid memory issues, will result in smaller maximum image size boundaries
        /// </summary>
        public static Bitmap DecodeSampledBitmapFromByteArray(byte[] imageBytes, int reqWidth, int reqHeight)
        {
            // First decode with inJustDecodeBounds=true to check dimensions
            var options = new BitmapFactory.Options
            {
                InJustDecodeBounds = true
            };

            // This bounds-only pass fills OutWidth and OutHeight without allocating pixels.
            using (BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length, options)) { };

            // Calculate inSampleSize
            options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);

            // Decode bitmap with inSampleSize set
            options.InJustDecodeBounds = false;

            return BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length, options);
        }

        /// <summary>
        /// Returns 0 for a null image. Otherwise the formula simplifies to height/ratio, for
        /// example 800x600 gives 450.
        /// </summary>
        public static int CalculateProportionedHeight(Bitmap image)
        {
            if (image == null)
            {
                return 0;
            }

            // Raw height and width of image
            var height = (float)image.Height;
            var width = (float)image.Width;

            double ratio = 0;
            if (height > width)
            {
                ratio = height / width;
            }
            else
            {
                ratio = width / height;
            }

            return (int)(height / (height * ratio) * height);
        }
    }
}
