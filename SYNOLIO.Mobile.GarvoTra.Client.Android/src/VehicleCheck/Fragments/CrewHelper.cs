/*
 * Binds the vehicle check's crew section to its views: a read-only total, an editable count of
 * additional crew and, when enabled, a multi-select list of available users. Resume caches the
 * activity and check data, wires the inputs and loads the list, while Pause detaches the list's
 * check handler. The list's contents and its checked rows go through SetCrewAvailable,
 * RefreshCrewAvailable and UpdateSelectedCrew. Check events add or remove entries in the check's
 * Crew collection. Every change stores NumberOfCrew as Crew.Count plus AdditionalCrew and writes
 * it to the total field.
 */
using Android.App;
using Android.Runtime;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.VehicleCheck.View;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.VehicleCheck.Fragments
{
    /// <summary>
    /// Crew queries are forwarded to the hosting activity, which must itself implement
    /// IVehicleCheckCrewContext.
    /// </summary>
    public class CrewHelper : IVehicleCheckCrewContext
    {
        private Activity activity;
        private IVehicleCheckContext dataContext;
        private IVehicleCheckCrewContext crewDataContext;
        /// <summary>
        /// Owned copy of the last list passed to SetCrewAvailable; row indexes in the selector
        /// correspond to positions in this list.
        /// </summary>
        private List<SysUserEntity> crewAvailable;
        private CheckableEntityListView crewSelector;

        /// <summary>
        /// Resume attaches the handler again, so removing it here keeps one subscription per
        /// pause/resume cycle; otherwise every check would be handled once per earlier resume.
        /// </summary>
        public void Pause()
        {
            if (crewSelector != null)
            {
                crewSelector.ItemChecked -= OnCrewSelectorItemChecked;
            }
        }

        public void Resume(Activity activity, IVehicleCheckContext dataContext)
        {
            this.activity = activity;
            this.dataContext = dataContext;
            // The cast throws if the activity does not implement IVehicleCheckCrewContext.
            this.crewDataContext = (IVehicleCheckCrewContext)activity;

            EditText noOfCrew = activity.FindViewById<EditText>(Resource.Id.vehicle_check_no_of_crew);
            if (noOfCrew != null)
            {
                noOfCrew.Enabled = false;
                noOfCrew.Clickable = false;
                noOfCrew.Text = dataContext.VehicleCheck.NumberOfCrew.ToString("0");
            }

            EditText noOfAdditionalCrew = activity.FindViewById<EditText>(Resource.Id.vehicle_check_no_of_additional_crew);
            if (noOfAdditionalCrew != null)
            {
                noOfAdditionalCrew.Text = dataContext.VehicleCheck.AdditionalCrew.ToString("0");
                noOfAdditionalCrew.SetSelectAllOnFocus(true);
                // Empty text stores 0 and writes "0" back into the field; text that does not parse
                // as an int puts the stored values back into both fields. For example, with 2
                // checked members and "3" typed, AdditionalCrew is 3 and NumberOfCrew is 5.
                noOfAdditionalCrew.TextChanged += (s, numOfCrewChangedEventArgs) =>
                {
                    int additionalCrew;
                    string newNumberOfCrew = numOfCrewChangedEventArgs.Text.ToString();
                    if (string.IsNullOrEmpty(newNumberOfCrew))
                    {
                        dataContext.VehicleCheck.AdditionalCrew = 0;
                        noOfAdditionalCrew.Text = dataContext.VehicleCheck.AdditionalCrew.ToString("0");

                        dataContext.VehicleCheck.NumberOfCrew = dataContext.VehicleCheck.AdditionalCrew + dataContext.VehicleCheck.Crew.Count;
                        noOfCrew.Text = (dataContext.VehicleCheck.AdditionalCrew + dataContext.VehicleCheck.Crew.Count).ToString("0");
                    }
                    else if (int.TryParse(newNumberOfCrew, out additionalCrew))
                    {
                        dataContext.VehicleCheck.AdditionalCrew = additionalCrew;
                        dataContext.VehicleCheck.NumberOfCrew = dataContext.VehicleCheck.AdditionalCrew + dataContext.VehicleCheck.Crew.Count;
                        noOfCrew.Text = dataContext.VehicleCheck.NumberOfCrew.ToString("0");
                    }
                    else
                    {
                        noOfAdditionalCrew.Text = dataContext.VehicleCheck.AdditionalCrew.ToString("0");
                        noOfCrew.Text = dataContext.VehicleCheck.NumberOfCrew.ToString("0");
                    }
                };

            }

            LinearLayout membersLayout = activity.FindViewById<LinearLayout>(Resource.Id.vehicle_check_crew_members);
            // The same flag sets the layout's visibility and decides whether the selector is
            // wired.
            membersLayout.Visibility = ShowCrewMembersOnVehicleCheck().ToVisibility();
            if (ShowCrewMembersOnVehicleCheck())
            {
                crewSelector = activity.FindViewById<CheckableEntityListView>(Resource.Id.vehicle_check_crew_selector);
                crewSelector.ItemChecked += OnCrewSelectorItemChecked;
                crewSelector.RequestFocus();

                SetCrewAvailable(GetCrewAvailable());
            }
        }

        public IList<SysUserEntity> GetCrewAvailable()
        {
            return crewDataContext.GetCrewAvailable();
        }

        public bool ShowCrewMembersOnVehicleCheck()
        {
            return crewDataContext.ShowCrewMembersOnVehicleCheck();
        }

        /// <summary>
        /// The copy is made on the UI thread because RefreshCrewAvailable touches the selector. A
        /// null list counts as empty, which clears every row.
        /// </summary>
        public void SetCrewAvailable(IList<SysUserEntity> crewAvailable)
        {
            activity.RunOnUiThread(() =>
            {
                if (this.crewAvailable == null)
                {
                    this.crewAvailable = new List<SysUserEntity>();
                }

                this.crewAvailable.Clear();

                if (crewAvailable == null)
                {
                    crewAvailable = new List<SysUserEntity>();
                }

                this.crewAvailable.AddRange(crewAvailable);

                RefreshCrewAvailable();
            });
        }

        private void RefreshCrewAvailable()
        {
            // Items are bound again only when the list differs from the rows shown, clearing the
            // old rows' checks; then the checked state is re-applied by index into this list.
            if (crewSelector.Adapter == null || crewSelector.Count != crewAvailable.Count || crewAvailable.Where((c, i) => crewSelector.GetPositionOf(c) != i).Any())
            {
                crewSelector.ChoiceMode = ChoiceMode.Multiple;
              crewSelector.SetItems(activity, crewAvailable.ToArray<IMobileEntity>(), "Surname", "Forename", null, null, true);
            }

            UpdateSelectedCrew();
        }

        private void OnCrewSelectorItemChecked(object sender, CheckableEntityListView.CheckableEntityCheckedChangeEventArgs e)
        {
            // A member is matched by SysUserId. Only an uncheck of a recorded member or a check of
            // an unrecorded one changes Crew, so repeated events never add duplicates.
            SysUserEntity checkChangedCrewMember = e.Entity as SysUserEntity;
            VehicleCheckCrewMemberEntity member = dataContext.VehicleCheck.Crew.FirstOrDefault(c => c.SysUserId == checkChangedCrewMember.SysUserId);
            if (!e.IsChecked && member != null)
            {
                dataContext.VehicleCheck.Crew.Remove(member);
            }
            else if (e.IsChecked && member == null)
            {
                dataContext.VehicleCheck.Crew.Add(new VehicleCheckCrewMemberEntity() { SysUserId = checkChangedCrewMember.SysUserId, SysUserName = checkChangedCrewMember.SysUserName, UserForename = checkChangedCrewMember.Forename, UserSurname = checkChangedCrewMember.Surname });
            }

            this.UpdateCrewCount();
        }

        /// <summary>
        /// Each recorded member is matched by SysUserId. For example, with available users [A, B,
        /// C] and C in Crew, row 2 is checked. A member who is not in the available list finds no
        /// row but stays in Crew and is still counted. If Crew is null, the count is not updated.
        /// </summary>
        private void UpdateSelectedCrew()
        {
            if (dataContext.VehicleCheck.Crew != null)
            {
                foreach (VehicleCheckCrewMemberEntity selectedCrewMember in dataContext.VehicleCheck.Crew)
                {
                    int index = crewAvailable.IndexOf(crewAvailable.FirstOrDefault(c => c.SysUserId == selectedCrewMember.SysUserId));
                    if (index >= 0 && index <= crewAvailable.Count - 1)
                    {
                        crewSelector.SetItemChecked(index, true);
                    }
                }

                UpdateCrewCount();
            }
        }

        /// <summary>
        /// The total field is looked up again on each call and is written only if it exists in the
        /// current layout.
        /// </summary>
        private void UpdateCrewCount()
        {
            dataContext.VehicleCheck.NumberOfCrew = dataContext.VehicleCheck.Crew.Count + dataContext.VehicleCheck.AdditionalCrew;

            EditText noOfCrew = activity.FindViewById<EditText>(Resource.Id.vehicle_check_no_of_crew);
            if (noOfCrew != null)
            {
                noOfCrew.Text = dataContext.VehicleCheck.NumberOfCrew.ToString("0");
            }
        }
    }
}
