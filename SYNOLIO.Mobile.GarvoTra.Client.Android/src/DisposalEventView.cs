/*
 * Disposal-trip version of the shared disposal event screen. It supplies the string resources for
 * the base view's title, header, warning and completion dialog, and after base setup it shows the
 * disposal site section and hides the customer site section.
 */
using Android.Views;
using Android.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
	public class DisposalEventView : BaseDisposalEventView, SYNOLIO.Mobile.GarvoTra.Client.View.IDisposalTripView
	{
		protected override Weighing.WeighingResourceIds ResourceIds => new Weighing.WeighingResourceIds
		{
			InternalSiteWarning = Resource.String.DisposalEventView_InternalCustomerSiteWarning,
			Dialog_CompleteChangesTitle = Resource.String.CompleteTripChanges_Title,
			Dialog_CompleteChanges = Resource.String.CompleteTripChanges_Line,
			Title = Resource.String.DisposalEventView_Title,
			Header = Resource.String.DisposalEventView_Header_Label
		};

		protected override void OnCreateActivity(global::Android.OS.Bundle bundle)
		{
			base.OnCreateActivity(bundle);

			DisposalSiteLayout.Visibility = ViewStates.Visible;
			CustomerSiteLayout.Visibility = ViewStates.Gone;
		}
	}
}
