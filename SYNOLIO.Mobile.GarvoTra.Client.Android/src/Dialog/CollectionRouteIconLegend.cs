using Android.OS;
using Android.Views;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android.Widgets;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    using View = global::Android.Views.View;
	/// <summary>
	/// Dialog showing the route icon legend, with one button that only closes it.
	/// </summary>
	public class CollectionRouteIconLegend : MobileDialogFragment, MobileDialogFragment.IMobileDialogEventListener
	{
		/// <summary>
		/// Empty constructor for dynamically created instances by system and/or OnSaveInstanceState
		/// </summary>
		public CollectionRouteIconLegend()
		{
		}

		public override View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.collection_route_gridview_icon_legend, null, false);

			// first time: add the button
			if (savedInstanceState == null)
			{	
				// Added only on first creation; after a restore the button is assumed to come back
				// with the saved state, and adding it again would repeat it.
				AddButton(ParentContext.Resources.GetString(Resource.String.dialog_ok), "CANCEL", true);
			}

			Cancelable = false;

			return view;
		}

		/// <summary>
		/// If the default implementation of this dialog will suffice then this property may be ignored.

		/// HOWEVER if any specific event behaviour is required in response to button clicks then this
		/// abstract property should be overriden to provide a listener (e.g. this) who implments
		/// IMobileDialogEventListener interface
		/// </summary>
		protected override MobileDialogFragment.IMobileDialogEventListener DialogEventListener
		{
			// Returning this routes button clicks to DialogButtonClicked below.
			get { return this; }
		}

		#region Implementation of IMobileDialogEventListener

		/// <summary>
		/// Mobile dialog fragment callback after a dialog button has been clicked
		/// </summary>
		/// <param name="dialog">The MobileDialogFragment calling this</param>
		/// <param name="buttonTag">The tag of the button that was clicked, e.g. "BUTTON_OK"</param>
		public void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag)
		{
			// Any button tag closes the dialog; the "CANCEL" tag is never checked.
			Dismiss();
		}
		#endregion
	}
}
