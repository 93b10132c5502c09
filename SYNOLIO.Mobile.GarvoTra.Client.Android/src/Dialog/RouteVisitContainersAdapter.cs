/*
 * Binds a view model's lift distribution items to list rows that show site, container type,
 * planned quantity, address and a container count with increase and decrease buttons. Clicks
 * change the item's count in place, keep it at zero or above, notify the view model and redraw the
 * list.
 */
using System;
using Android.Content;
using Android.Widget;
using Android.Views;
using SYNOLIO.Mobile.GarvoTra.Client.Android;
using SYNOLIO.Mobile.GarvoTra.Client.ViewModels;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Dialog
{
    using View = global::Android.Views.View;
    public class RouteVisitContainersAdapter: BaseAdapter<LiftDistributionItem>
    {

        readonly Context context;
        LiftDistributionViewModel viewModel;

        public RouteVisitContainersAdapter(Context context, LiftDistributionViewModel viewModel)
        {
            this.context = context;
            this.viewModel = viewModel;
        }

        /// <summary>
        /// Reads the view model's list on each call, so the adapter reflects the current items and
        /// count.
        /// </summary>
        public override LiftDistributionItem this[int position] => viewModel.LiftDistributionItems[position];

        public override int Count => viewModel.LiftDistributionItems.Count;

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = this[position];
            var view = convertView;
            // Rows are recycled: a null convertView inflates a new row, otherwise the old row is
            // rebound with this position's data.
            if (view == null)
            {
                view = LayoutInflater.From(context).Inflate(Resource.Layout.item_route_visit_container, parent, false);
            }

            view.FindViewById<TextView>(Resource.Id.TxtRoutePanelCustomerSite).Text = item.CustomerSiteName;
            view.FindViewById<TextView>(Resource.Id.TxtRoutePanelContainerTypeDescription).Text = item.ContainerTypeDescription;
            view.FindViewById<TextView>(Resource.Id.TxtRoutePanelVisitPlannedQuantity).Text = item.PlannedQuantity.ToString();
            view.FindViewById<TextView>(Resource.Id.TxtRoutePanelCustomerSiteAddress).Text = item.Address;
            view.FindViewById<TextView>(Resource.Id.TxtRoutePanelVisitContainerCount).Text = item.ContainerCount.ToString();

            var btnDecrease = view.FindViewById<TextView>(Resource.Id.TxtRoutePanelVisitDecreaseButton);
            // Removing before adding keeps a recycled row from collecting one handler per bind,
            // which would apply one click several times. The tag is reset to the current position
            // so the shared handler finds the right item.
            btnDecrease.Click -= OnDecreaseButtonClick;
            btnDecrease.Click += OnDecreaseButtonClick;
            btnDecrease.Tag = position;

            var btnIncrease = view.FindViewById<TextView>(Resource.Id.TxtRoutePanelVisitIncreaseButton);
            btnIncrease.Click -= OnIncreaseButtonClick;
            btnIncrease.Click += OnIncreaseButtonClick;
            btnIncrease.Tag = position;

            return view;
        }

        private void OnIncreaseButtonClick(object sender, EventArgs e)
        {
            ChangeValue(sender, (p) => p.ContainerCount++);
        }

        private void OnDecreaseButtonClick(object sender, EventArgs e)
        {
            ChangeValue(sender, (p) => p.ContainerCount--);
        }

        /// <summary>
        /// Reads the item index from the button tag, applies the change, then clamps: decreasing a
        /// count of 0 gives -1, which is set back to 0. The view model is notified even when the
        /// clamp leaves the count unchanged.
        /// </summary>
        private void ChangeValue(object sender, Action<LiftDistributionItem> action)
        {
            var button = (TextView)sender;
            var index = (int)button.Tag;
            var parameter = this[index];
            action(parameter);
            if (parameter.ContainerCount < 0)
            {
                parameter.ContainerCount = 0;
            }
            viewModel.RaiseContainerQuantityChanged();
            this.NotifyDataSetChanged();
        }
    }
}
