/*
 * Encodes a bitmap as PNG bytes and returns null for a null bitmap; PNG is lossless, so the 0
 * quality argument does not degrade it.
 */
using Android.Graphics;
using System.IO;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Util
{
	public static class ImageExtensions
	{
		public static byte[] ToByteArray(this Bitmap image)
		{
			if (image == null)
			{
				return null;
			}

			using var stream = new MemoryStream();
			image.Compress(Bitmap.CompressFormat.Png, 0, stream);
			return stream.ToArray();
		}
	}
}
