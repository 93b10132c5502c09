/*
 * Feeds the add-charge dialog's list with job charges, showing each charge's name and a localized
 * expected or unexpected label, and reuses rows through convertView.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Dialog;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Container.Adapter
{
	using View = global::Android.Views.View;

	public class AddJobChargeDialogAdapter : BaseAdapter<JobCharge>
	{
		protected IList<JobCharge> items;

		protected Activity context;

		public AddJobChargeDialogAdapter(Activity context, IList<JobCharge> jobCharges)
		{
			this.context = context;
			items = jobCharges;
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override JobCharge this[int position]
		{
			get { return items?[position]; }
		}

		public override int Count
		{ 
			get
			{
				// A null list counts as empty, so the widget requests no rows.
				return items?.Count ?? 0;
			}
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			if (convertView == null)
			{
				// A row is inflated only when no recycled one is offered; a reused row keeps its
				// old texts until they are overwritten below.
				convertView = LayoutInflater.From(context).Inflate(Resource.Layout.listitem_addjobcharge_dialog, parent, false);
			}

			var jobCharge = items[position];
			var nameView = convertView.FindViewById<TextView>(Resource.Id.addJobChargeDialogListItem_nameTextView);
			nameView.Text = jobCharge.Name;

			var expectedView = convertView.FindViewById<TextView>(Resource.Id.addJobChargeDialogListItem_isExpectedTextView);
			// Both branches set the text, so a recycled row never shows a stale label.
			if (jobCharge.IsExpected)
			{
				expectedView.Text = context.Resources.GetString(Resource.String.expected);
			}
			else
			{
				expectedView.Text = context.Resources.GetString(Resource.String.unexpected);
			}

			return convertView;
		}
	}
}
