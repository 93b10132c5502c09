/*
 * Lets a view pick a reason and returns it as the close result. Each activation loads reasons for
 * ReasonCategory and CompanyOutletId on a background task and sends them to the view; the first
 * activation also passes any preset RejectReasonId. Selecting closes with the chosen reason, while
 * cancelling closes without setting one.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using System.Linq;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class ReasonSelectorController<VT> : GarvoTraBaseController<VT>
         where VT : IReasonSelectorView
    {
        public ReasonCategoryEnum ReasonCategory { get; set; }
        public ReasonEntity SelectedReason { get; private set; }
        public int? RejectReasonId { get; set; }
        public int CompanyOutletId { get; set; }

        public ReasonSelectorController(IBroadcastController broadcastController, IToaster toaster)
            : base(broadcastController, toaster)
        {
        }

        public override void AttachView(VT viewType)
        {
            viewType.SelectReason += OnSelectReason;
            viewType.Cancel += OnCancel;
        }

        protected override async void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);
            await GetReasonsAndSendToView();
        }

        protected override void OnFirstActivated(object sender, EventArgs e)
        {
            base.OnFirstActivated(sender, e);

            if (RejectReasonId.HasValue)
            {
                View.RejectReasonId = RejectReasonId.Value;
            }
        }

        protected virtual Task GetReasonsAndSendToView()
        {
            // The callback sends nothing for a null or empty list, leaving the view's current
            // reasons in place.
            return Task.Run(() => ReasonHelper.GetReasons(this, ReasonCategory, CompanyOutletId, reasons =>
            {
                if (reasons != null && reasons.Count > 0)
                {
                    // Keeps the first entry per ReasonId, so ids 3, 3, 5 reach the view as 3, 5.
                    View.SetReasons(reasons.GroupBy(i => i.ReasonId).Select(g => g.First()).ToList());
                }
            }));
        }

        protected virtual void OnSelectReason(ReasonEntity reason)
        {
            // A null reason or non-positive id becomes a placeholder with ReasonId 0, so a
            // selection never closes with a null result.
            if (reason != null && reason.ReasonId > 0)
            {
                SelectedReason = reason;
            }
            else
            {
                SelectedReason = new ReasonEntity { ReasonId = 0 };
            }
            CloseResult = SelectedReason;
            Close();
        }

        private void OnCancel()
        {
            // Leaves CloseResult as it was.
            Close();
        }
    }
}
