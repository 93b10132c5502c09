/*
 * Event data holding the position of a deleted gallery item.
 */
using System;

namespace SYNOLIO.Mobile.Client.Images
{
    public class ImageGalleryItemDeletedEventArgs : EventArgs
	{
		public int Position
		{
			get;
			set;
		}
	}
}
