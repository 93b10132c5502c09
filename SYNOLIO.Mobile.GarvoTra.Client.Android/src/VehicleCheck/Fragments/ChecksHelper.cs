/*
 * Fills a vehicle-check screen with a check-type label, a list of safety checks and two completion
 * counters, all drawn from an IVehicleCheckContext. Resume must run first: it stores the activity
 * and the context that every other member reads, then builds the list. RefreshCheck redraws the
 * adapter already in place and recounts, without rebuilding the list. All view work is posted
 * through the activity's RunOnUiThread.
 */
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.VehicleCheck.View;
using SYNOLIO.Mobile.GarvoTra.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.VehicleCheck.Fragments {
    public class ChecksHelper {
        /// <summary>
        /// Set only by Resume; RefreshCheck needs Resume to have run before it is called.
        /// </summary>
        private Activity Activity;
        private IVehicleCheckContext DataContext;

        public void Resume(Activity activity, IVehicleCheckContext dataContext) {
            Activity = activity;
            DataContext = dataContext;
            RefreshChecks();
        }

        /// <summary>
        /// Reuses the attached adapter, so the list keeps the order and pass/fail mode it was built
        /// with. When the list or its adapter is missing, only the counters are refreshed.
        /// </summary>
        public void RefreshCheck() {
            Activity.RunOnUiThread(() => {
                ListView listview = Activity.FindViewById<ListView>(Resource.Id.checks);
                if (listview is not null && listview.Adapter is not null) {
                    SafetyCheckListAdapter adapter = (SafetyCheckListAdapter)listview.Adapter;
                    adapter.NotifyDataSetChanged();
                }
                RefreshCompletedCheckCount();
            });
        }

        private void RefreshChecks() {
            VehicleCheckEntity entity = DataContext.VehicleCheck;

            // With no VehicleCheck in the context, nothing on screen changes.
            if (entity is not null) {
                Activity.RunOnUiThread(() => {
                    TextView checkTypeTextView = Activity.FindViewById<TextView>(Resource.Id.checktype);
                    // PreTrip and Routine get their own label; any other check type blanks the
                    // label.
                    if (entity.CheckType == VehicleCheckEntity.VehicleCheckType.PreTrip) {
                        checkTypeTextView.Text = Activity.Resources.GetString(Resource.String.fragment_vehicle_check_vehicle_check_type_pretrip);
                    } else if (entity.CheckType == VehicleCheckEntity.VehicleCheckType.Routine) {
                        checkTypeTextView.Text = Activity.Resources.GetString(Resource.String.fragment_vehicle_check_vehicle_check_type_routine);
                    } else {
                        checkTypeTextView.Text = string.Empty;
                    }

                    LinearLayout checksContainer = Activity.FindViewById<LinearLayout>(Resource.Id.checkemptyview);

                    // The lifted comparison is false for a null Checks list as well as an empty
                    // one, so both take the else branch.
                    if (entity.Checks?.Count > 0) {
                        ListView listview = Activity.FindViewById<ListView>(Resource.Id.checks);
                        listview.Adapter = new SafetyCheckListAdapter(
                            Activity,
                            entity.Checks.OrderByDescending(c => c.IsMandatory).ThenBy(c => c.Description).ToList(),
                            DataContext.PassFailOptionsOnVehicleSafetyChecksEnabled
                        );
                        SafetyCheckListAdapter adapter = (SafetyCheckListAdapter)listview.Adapter;
                        adapter.NotifyDataSetChanged();
                        RefreshCompletedCheckCount();
                    } else {
                        // With no checks, the layout under checkemptyview is hidden and the list
                        // is left untouched.
                        checksContainer.Visibility = ViewStates.Gone;
                    }
                });
            }
        }

        private void RefreshCompletedCheckCount() {
            // With no vehicle check or no checks, both counters keep their previous text.
            if (DataContext.VehicleCheck is not null) {
                if (DataContext.VehicleCheck.Checks?.Count > 0) {
                    Activity.RunOnUiThread(() => {
                        TextView textView = Activity.FindViewById<TextView>(Resource.Id.text_checks);
                        TextView mandatoryComplete_textView = Activity.FindViewById<TextView>(Resource.Id.mandatorycomplete);
                        int total = DataContext.VehicleCheck.Checks.Count;
                        int mandatoryTotal = DataContext.VehicleCheck.Checks.Count(x => x.IsMandatory == true);
                        int complete, mandatoryComplete;

                        // In pass/fail mode a check counts as done when it is passed or failed;
                        // otherwise only IsCompleted counts. Example: A mandatory and passed, B
                        // mandatory and unset, C optional and failed gives 2/3 overall and 1/2
                        // mandatory.
                        if (DataContext.PassFailOptionsOnVehicleSafetyChecksEnabled) {
                            complete = DataContext.VehicleCheck.Checks.Count(x => x.CheckPassed || x.CheckFailed == true);
                            mandatoryComplete = DataContext.VehicleCheck.Checks.Count(x => x.IsMandatory == true && (x.CheckPassed || x.CheckFailed == true));
                        } else {
                            complete = DataContext.VehicleCheck.Checks.Count(x => x.IsCompleted == true);
                            mandatoryComplete = DataContext.VehicleCheck.Checks.Count(x => x.IsMandatory == true && x.IsCompleted == true);
                        }

                        // Shown as done/total, for example "2/3".
                        textView.Text = $"{complete}/{total}";
                        mandatoryComplete_textView.Text = $"{mandatoryComplete}/{mandatoryTotal}";
                    });
                }
            }
        }
    }
}
