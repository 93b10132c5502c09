/*
 * Holds a list item row's view references: icon, the reference, container, material, tag and
 * serial texts, the tag and serial layouts, and a status image.
 */
using System;
using Android.Widget;
using Java.Lang;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
	public class ItemViewHolder : Java.Lang.Object
	{
		public ImageView Icon { get; set; }
		public TextView Reference { get; set; }
		public TextView Container { get; set; }
		public TextView Material { get; set; }
		public TextView Tag { get; set; }
		public LinearLayout TagLayout { get; set; }
		public TextView Serial { get; set; }
		public LinearLayout SerialLayout { get; set; }
		public ImageView Status { get; set; }
	}
}
