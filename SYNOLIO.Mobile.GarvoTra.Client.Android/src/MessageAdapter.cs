/*
 * Shows messages as rows with a send date, preview text, a background chosen by priority, and read
 * or unread styling. SetItems copies the given messages into the adapter's own list, so later
 * changes to the caller's list do not reach the adapter. It does not notify the view.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    using View = global::Android.Views.View;

	public class MessageAdapter : BaseAdapter<IMessage>
	{
		private readonly Activity _context;
		private readonly IList<IMessage> _messages;

		/// <summary>
		/// Used when the runtime rebuilds the wrapper from a Java handle. _context and _messages
		/// stay null in that case, which is why Count checks for null.
		/// </summary>
		public MessageAdapter(IntPtr javaReference, JniHandleOwnership handle) : base(javaReference, handle)
		{
		}

		public MessageAdapter(Activity context)
		{
			_context = context;
			_messages = new List<IMessage>(); ;
		}

		public override View GetView(int position, View view, ViewGroup parent)
		{
			if (view == null)
			{
				view = LayoutInflater.From(_context).Inflate(Resource.Layout.ItemMessage, parent, false);
			}

			IMessage item = _messages[position];
			// The "d" format is the current culture's short date pattern.
			view.FindViewById<TextView>(Resource.Id.IMtvSendDate).Text = (item.SentDate == null)
				? "SentDate Unavailable"
				: item.SentDate.Value.ToString("d");
			view.FindViewById<TextView>(Resource.Id.IMtvMessagePreview).Text = item.ContentPreview;
			// High maps to red and Normal to orange; every other priority value maps to green.
			switch (item.Priority)
			{
				case MessagePriority.High:
					view.Background = AndroidX.Core.Content.ContextCompat.GetDrawable(_context, Resource.Drawable.ic_red_priority_ripple);
					break;
				case MessagePriority.Normal:
					view.Background = AndroidX.Core.Content.ContextCompat.GetDrawable(_context, Resource.Drawable.ic_orange_priority_ripple);
					break;
				default:
					view.Background = AndroidX.Core.Content.ContextCompat.GetDrawable(_context, Resource.Drawable.ic_green_priority_ripple);
					break;
			}

			// Unread messages get bold text and the unread icon, and read ones get normal text and
			// the read icon. Both branches set every property, so recycled rows are reset.
			if (!item.ReadDate.HasValue)
			{
				view.FindViewById<TextView>(Resource.Id.IMtvSendDate).SetTypeface(null, TypefaceStyle.Bold);
				view.FindViewById<TextView>(Resource.Id.IMtvMessagePreview).SetTypeface(null, TypefaceStyle.Bold);
				view.FindViewById<ImageView>(Resource.Id.IMImageViewUnRead).Visibility = ViewStates.Visible;
				view.FindViewById<ImageView>(Resource.Id.IMImageViewRead).Visibility = ViewStates.Gone;
			}
			else
			{
				view.FindViewById<TextView>(Resource.Id.IMtvSendDate).SetTypeface(null, TypefaceStyle.Normal);
				view.FindViewById<TextView>(Resource.Id.IMtvMessagePreview).SetTypeface(null, TypefaceStyle.Normal);
				view.FindViewById<ImageView>(Resource.Id.IMImageViewUnRead).Visibility = ViewStates.Gone;
				view.FindViewById<ImageView>(Resource.Id.IMImageViewRead).Visibility = ViewStates.Visible;
			}

			// Runs after the read styling, so an outgoing message shows italic in place of bold or
			// normal.
			if (item.MessageDirection == MessageDirectionEnum.Outgoing)
			{
				view.FindViewById<TextView>(Resource.Id.IMtvSendDate).SetTypeface(null, TypefaceStyle.Italic);
				view.FindViewById<TextView>(Resource.Id.IMtvMessagePreview).SetTypeface(null, TypefaceStyle.Italic);
			}

			return view;
		}

		public override long GetItemId(int position) => position;

		public override int Count
		{
			get
			{
				if (_messages != null)
				{
					return _messages.Count;
				}
				return 0;
			}
		}

		public override IMessage this[int position] => _messages[position];

		/// <summary>
		/// Clears and refills the same list instance that the indexer and Count read.
		/// </summary>
		public void SetItems(IList<IMessage> messages)
		{
			_messages.Clear();
			foreach (IMessage message in messages)
			{
				_messages.Add(message);
			}
		}
	}
}
