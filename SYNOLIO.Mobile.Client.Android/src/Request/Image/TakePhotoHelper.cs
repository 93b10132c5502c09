using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Graphics;
using Android.Media;

namespace SYNOLIO.Mobile.Client.Android.Request.Image
{
    using Orientation = global::Android.Media.Orientation;
    public static class TakePhotoHelper
    {
        // Maximum allowed photo dimensions before compression
        private const int MaxAllowedPhotoWidth = 1080;
        private const int MaxAllowedPhotoHeight = 720;

        /// <summary>
        /// Message raised when <see cref="Media.MediaPickerActivity.OnActivityResult"/> can not
        /// decode the image return by the camera 
        /// </summary>
        public const string CameraDecodeFailedMessage = "Camera returned no decodable image bytes";

        /// <summary>
        /// Get the EXIF Orientation of a photo, owing to how accelerometers work,
        /// pressing the shutter whilst the mobile is in a certain orientation can
        /// result in the photo data having a rotation applied
        /// </summary>
        /// <param name="filePath">The path to the photo file</param>
        public static int GetExifOrientationDegrees(string filePath)
        {
            // A missing path means no rotation, the same as an unreadable or normal tag.
            if (string.IsNullOrEmpty(filePath))
                return 0;

            try
            {
                using (var exif = new ExifInterface(filePath))
                {
                    var orientation = exif.GetAttributeInt(
                        ExifInterface.TagOrientation,
                        (int)Orientation.Normal);

                    switch (orientation)
                    {
                        case (int)Orientation.Rotate90:
                            return 90;
                        case (int)Orientation.Rotate180:
                            return 180;
                        case (int)Orientation.Rotate270:
                            return 270;
                        // Flipped and transposed orientations also map to 0, so mirroring is never
                        // corrected.
                        default:
                            return 0;
                    }
                }
            }
            catch
            {
                // If EXIF reading fails, assume no rotation needed
                return 0;
            }
        }

        /// <summary>
        /// This method will overlay text onto the photo data, the <paramref name="textOverlays"/>
        /// will be stacked ontop of each other in an ordered list (starting from the first item
        /// at the top and appending down the photo)
        /// </summary>
        /// <param name="data">The photo data to overlay</param>
        /// <param name="textOverlays">The list of items to overlay the photo (ordered from top to the bottom)</param>
        public static byte[] OverlayPhotoWithText(byte[] data, IList<string> textOverlays)
        {
            byte[] processedPhotoData = null;
            if (data != null && data.Length > 0 && textOverlays != null && textOverlays.Any())
            {
                int photoFileLengthCharCount;
                int textSize;
                int padding;

                photoFileLengthCharCount = data.Length.ToString().Length;

                // Sets base text size based on the character count needed to display the image file length
                textSize = photoFileLengthCharCount <= 6 ? photoFileLengthCharCount * photoFileLengthCharCount : photoFileLengthCharCount * 13;

                padding = 10;

                var paint = new Paint
                {
                    AntiAlias = true,
                    FilterBitmap = true,
                    Dither = true,
                    Color = Color.White,
                    TextSize = textSize,
                    TextAlign = Paint.Align.Left
                };

                try
                {
                    var photoToOverlay = BitmapFactory.DecodeByteArray(data, 0, data.Length);

                    // Undecodable bytes come back unchanged rather than as null.
                    if (photoToOverlay == null)
                        return data;

                    // Android OS does not know where to correctly align-center the text on a same-size
                    // photo, so the photo is first resized by minus 1px and Android handles the rest
                    var photoToOverlayResized = Bitmap.CreateScaledBitmap(photoToOverlay, photoToOverlay.Width - 1, photoToOverlay.Height - 1, false);
                    
                    // The source bitmap is released as soon as the scaled copy exists, so only one
                    // full-size decode is held while the larger canvas is allocated.
                    photoToOverlay.Recycle();

                    // The new bitmap is as tall as the photo plus one textSize row per overlay
                    // line plus padding; with 3 lines at 36px and 10px padding, that adds 118px
                    // above the photo.
                    var photoWithTextData = Bitmap.CreateBitmap(photoToOverlayResized.Width, photoToOverlayResized.Height + (textSize * textOverlays.Count) + padding, Bitmap.Config.Argb8888);

                    using (var canvas = new Canvas(photoWithTextData))
                    {
                        // Set the background of the canvas to be fully transparent for the PNG. JPEGs don't support
                        // transparency so the image will remain all white
                        canvas.DrawColor(Color.White, PorterDuff.Mode.Clear);

                        // Overlay the text above the photo, starting at the LHS-BOTTOM
                        canvas.DrawBitmap(photoToOverlayResized, 0, (textSize * textOverlays.Count) + padding, paint);

                        // Loop through the text overlays and draw them, starting from the top (ordered from top to bottom list)

                        for (int i = 1; i <= textOverlays.Count(); i++)
                        {
                            // DrawText takes the y of the text baseline, so line i sits at i *
                            // textSize; the first line's baseline is one textSize down, which
                            // keeps its glyphs inside the band.
                            canvas.DrawText(textOverlays[i - 1], padding, i * textSize, paint);
                        }
                    }

                    using (var stream = new MemoryStream())
                    {
                        if (photoWithTextData.Compress(Bitmap.CompressFormat.Jpeg, 100, stream))
                        {
                            processedPhotoData = stream.ToArray();
                        }
                    }
                    
                    photoWithTextData.Recycle();
                    photoToOverlayResized.Recycle(); 
                }
                finally
                {
                    paint?.Dispose();
                }

                // This is null when JPEG encoding fails, unlike the early returns, which hand back
                // the input unchanged.
                return processedPhotoData;
            }

            return data;
        }

        /// <summary>
        /// Apply EXIF rotation to photo data, correcting orientation based on accelerometer position
        /// </summary>
        /// <param name="data">The original photo data</param>
        /// <param name="rotationDegrees">Rotation in degrees (0, 90, 180, 270)</param>
        public static byte[] ApplyExifRotation(byte[] data, int rotationDegrees)
        {
            if (rotationDegrees == 0 || data == null || data.Length == 0)
            {
                return data;
            }

            var originalBitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);
            if (originalBitmap == null)
            {
                return data;
            }

            Bitmap rotatedBitmap = null;
            try
            {
                var matrix = new Matrix();
                // The angle is applied clockwise. It comes from GetExifOrientationDegrees, so only
                // 0, 90, 180 or 270 are expected.
                matrix.PostRotate(rotationDegrees);
                rotatedBitmap = Bitmap.CreateBitmap(
                    originalBitmap,
                    0,
                    0,
                    originalBitmap.Width,
                    originalBitmap.Height,
                    matrix,
                    true);

                using (var stream = new MemoryStream())
                {
                    rotatedBitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                    return stream.ToArray();
                }
            }
            finally
            {
                // Both bitmaps are recycled even if Compress throws. rotatedBitmap may still be
                // null at that point.
                originalBitmap.Recycle();
                rotatedBitmap?.Recycle();
            }
        }

        public static byte[] CompressPhoto(byte[] data)
        {
            // Empty input gives null here, while the other helpers return the input as it was
            // given.
            if (data == null || data.Length == 0) 
            {
                return null;
            }

            var originalBitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);
            if (originalBitmap == null)
                return null;

            // Compress/resize to reasonable dimensions
            var resizedBitmap = ScaleBitmap(originalBitmap, MaxAllowedPhotoWidth, MaxAllowedPhotoHeight);

            // ScaleBitmap can return the same instance, either when a limit is not positive or when
            // the scaled size equals the decoded size, so the original is recycled only when it
            // differs.
            if (!resizedBitmap.Equals(originalBitmap))
                originalBitmap.Recycle();

            byte[] processedPhotoData = null;

            using (var stream = new MemoryStream())
            {
                // Quality 25 trades detail for upload size; a failed encode leaves the result
                // null.
                if (resizedBitmap.Compress(Bitmap.CompressFormat.Jpeg, 25, stream))
                {
                    processedPhotoData = stream.ToArray();
                }
            }

            resizedBitmap.Recycle();

            return processedPhotoData;
        }

        /// <summary>
        /// Scale the bitmap down to fit <paramref name="maxWidth"/> &amp; <paramref name="maxHeight"/>
        /// </summary>
        public static Bitmap ScaleBitmap(Bitmap bitmap, int maxWidth, int maxHeight)
        {
            if (maxHeight > 0 && maxWidth > 0)
            {
                int width = bitmap.Width;
                int height = bitmap.Height;

                var initialRatio = (float)width / height;
                var restrictedRatio = (float)maxWidth / maxHeight;

                int resizedWidth = maxWidth;
                int resizedHeight = maxHeight;

                // If the photo is narrower than the allowed box, height is the limit; otherwise
                // width is. For 3000x4000 in 1080x720, the ratio is 0.75 against 1.5, giving
                // 540x720. For 4000x3000, the ratio is 1.333, giving 1080x810.
                if (restrictedRatio > initialRatio)
                {
                    resizedWidth = (int)(maxHeight * initialRatio);
                }
                else
                {
                    // The resulting height can exceed maxHeight, as 810 > 720 shows, because only
                    // the ratio comparison picks the bound. Smaller photos are scaled up to these
                    // sizes as well.
                    resizedHeight = (int)(maxWidth / initialRatio);
                }

                return Bitmap.CreateScaledBitmap(bitmap, resizedWidth, resizedHeight, true);
            }

            // Non-positive limits return the same instance, so a caller that recycles the original
            // must check that the two are different objects.
            return bitmap;
        }
    }
}
