/*
 * Adds an options menu to the schedule view with a new-order item whose visibility follows the
 * NewOrderEnabled configuration flag.
 */
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Views;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Android;
using GalaSoft.MvvmLight.Messaging;
using SYNOLIO.Mobile.GarvoTra.Client.Resources;
using Autofac;
using Autofac.Extras.CommonServiceLocator;
using CommonServiceLocator;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.GarvoTra.Client.Street.View;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Street
{
	public class StreetScheduleView : ScheduleView, IStreetScheduleView
	{
		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			base.OnCreateOptionsMenu(menu);
			// The base menu is built first, then the main menu is inflated into it, so the
			// new-order item exists before FindItem looks it up.
			MenuInflater.Inflate(Resource.Menu.main, menu);
			IMenuItem neworder = menu.FindItem(Resource.Id.neworder);
			neworder.SetVisible(GarvoTraConfigurationCollection.Instance.NewOrderEnabled);
			return true;
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			int id = item.ItemId;
			if (id == Resource.Id.neworder)
			{
				// The item counts as handled even when nothing subscribes to NewOrder; every other
				// item goes to the base class.
				if (NewOrder != null)
				{
					NewOrder();
				}
				return true;
			}
			return base.OnOptionsItemSelected(item);
		}
	}
}
