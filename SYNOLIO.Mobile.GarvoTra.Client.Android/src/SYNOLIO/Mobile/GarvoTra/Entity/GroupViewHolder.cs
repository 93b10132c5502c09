/*
 * Holds a group row's name text, progress bar and progress text.
 */
using System;
using Android.Widget;
using Java.Lang;

namespace SYNOLIO.Mobile.GarvoTra.Entity
{
	public class GroupViewHolder : Java.Lang.Object
	{
		public TextView Name { get; set; }
		public ProgressBar ProgressBar { get; set; }
		public TextView Progress { get; set; }
	}
}
