/*
 * Lists helper users who share at least one linked outlet with the logged-in user, lets the user
 * filter them by name, and on OK opens a QR code screen for the chosen helper. The view binds to
 * the commands and properties here rather than raising events. On activation, RefreshHelpers
 * broadcasts a request for all users, and its callback builds Helpers and fills FilteredHelpers
 * through the UI dispatcher. The RefreshFilteredHelpers command then rebuilds FilteredHelpers from
 * Helpers using SearchText and clears the selection.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class HelperListController : GarvoTraBaseController<IHelperListView>
    {
        private SysUserEntity selectedHelper;
        public int RouteId { get; set; }
        public RelayCommand OkClickCommand { get; }
        public RelayCommand OnCancelClickCommand { get; }
        public string SearchText { get; set; }
        public SysUserEntity SelectedHelper
        {
            get => selectedHelper;
            set
            {
                // Set stores the value and notifies bound listeners, so the view sees selection
                // changes made here, such as the reset in FilterHelpers.
                Set(ref selectedHelper, value);
            }
        }
        public RelayCommand RefreshFilteredHelpers { get; }

        public IList<SysUserEntity> Helpers { get; set; }

        public SmartCollection<SysUserEntity> FilteredHelpers { get; } = new();
        public SYNOLIO.Mobile.Entity.IUIDispatcher UIDispatcher;

        public HelperListController(IBroadcastController broadcastController, IToaster toaster, SYNOLIO.Mobile.Entity.IUIDispatcher uIDispatcher) :
            base(broadcastController, toaster)
        {
            OnCancelClickCommand = new RelayCommand(CancelClick);
            RefreshFilteredHelpers = new RelayCommand(FilterHelpers);
            OkClickCommand = new RelayCommand(OkClick);
            UIDispatcher = uIDispatcher;
        }

        protected override void OnActivated(object sender, EventArgs e)
        {
            base.OnActivated(sender, e);

            RefreshHelpers();
        }

        private void OkClick()
        {
            // OK does nothing until a helper is selected.
            if (SelectedHelper == null)
            {
                return;
            }

            var param = new Dictionary<string, object>();
            param.Add("RouteId", RouteId);
            param.Add("HelperName", SelectedHelper.Forename + ' ' + SelectedHelper.Surname);
            param.Add("Username", SelectedHelper.SysUserName);
            // The QR code screen receives the route id, the helper's display name built as
            // forename, space, surname, and the helper's username.
            Broadcast(new ShowControllerMessage(this, typeof(HelperShowQRCodeController), param, showModal: true));
        }


        private void RefreshHelpers()
        {
            Broadcast(new GetAllEntitiesMessage<SysUserEntity>(users =>
            {
                // A null or empty result leaves Helpers and the shown list as they were.
                if (users != null && users.Count > 0)
                {
                    var loggedInUser = users.FirstOrDefault(u => u.SysUserId == ApplicationManager.Instance.LoggedInUserId);

                    // Keeps users of type User that have at least one outlet id in common with the
                    // logged-in user, who is found by LoggedInUserId.
                    Helpers = users.Where(h => h.UserType == UserType.User &&
                                                (h.LinkedOutletIds?.Count > 0 &&
                                                h.LinkedOutletIds.Any(x => loggedInUser.LinkedOutletIds.Any(y => y == x)))).ToList();

                    // The logged-in user is appended after filtering.
                    Helpers?.Add(loggedInUser);

                    // Sorted by surname and then forename, and handed to ResetWithDispatcher
                    // together with UIDispatcher.
                    FilteredHelpers.ResetWithDispatcher(
                        Helpers
                            ?.OrderBy(o => o.Surname)
                            .ThenBy(t => t.Forename)
                            .ToList(), UIDispatcher);
                }
            }));
        }


        private void FilterHelpers()
        {
            IList<SysUserEntity> GetFilteredHelpers()
            {
                // Empty search text returns the whole Helpers list, which is still null before the
                // first load completes.
                if (string.IsNullOrEmpty(SearchText))
                {
                    return Helpers;
                }

                // Case-insensitive substring match on "Forename Surname", so text that spans the
                // end of a forename, the space and the start of a surname also matches.
                return (Helpers ?? new List<SysUserEntity>())
                    .Where(h => (h.Forename + ' ' + h.Surname).ToLower().Contains(SearchText.ToLower()))
                    .ToList();
            }

            // The selection is cleared on every filter, so a helper hidden by the new filter
            // cannot stay selected.
            SelectedHelper = null;

            FilteredHelpers.Reset(GetFilteredHelpers());
        }

        private void CancelClick()
        {
            // Cancel closes the controller without broadcasting anything.
            Close();
        }

    }
}
