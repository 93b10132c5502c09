/*
 * Shows and edits one collection job taken from the host editor activity. The editable parts are
 * the arrival and departure times at the customer site and the driver notes; it also shows the
 * access window, the access notes and one row per access time entry, all read-only. Edits are
 * written straight back into the shared job object by TextChanged handlers as the user types or
 * picks, so there is no separate save step. Tapping a time label opens a time picker bound to that
 * label, and each change to the label's text goes through GetDateTime before it is stored.
 */
using Android.OS;
using AndroidX.Fragment.App;
using System;
using System.Linq;
using System.Text;
using Android.Views;
using Android.Widget;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Adapter;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Collection.Fragments;
using SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets;
using AndroidX.ViewPager.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    using Fragment = AndroidX.Fragment.App.Fragment;

	using System;
	using SYNOLIO.Mobile.GarvoTra.Entity;
	using View = global::Android.Views.View;

	public class CollectionJobAccessNotesFragment : Fragment
	{
		/// <summary>
		/// The host activity cast to the editor, which owns the CollectionJob being edited; the
		/// `as` cast yields null for any other host.
		/// </summary>
		protected CollectionJobEditorView EditorActivity => Activity as CollectionJobEditorView;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			View view = inflater.Inflate(Resource.Layout.CollectionJob_AccessNotes, container, false);
			// When there is no job, the bare inflated layout is returned with nothing filled in or
			// wired up.
			if (view != null && EditorActivity.CollectionJob != null)
			{
				TextView timeOnPicker = view.FindViewById<TextView>(Resource.Id.CollectionJob_AccessNotes_TimeOn);
				TextView timeOffPicker = view.FindViewById<TextView>(Resource.Id.CollectionJob_AccessNotes_TimeOff);
				EditText driverNotes = view.FindViewById<EditText>(Resource.Id.CollectionJob_AccessNotes_Notes);

				DateTime? timeOn = EditorActivity.CollectionJob.TimeInCustomerSite;
				DateTime? timeOff = EditorActivity.CollectionJob.TimeOutCustomerSite;

				if (timeOnPicker != null)
				{
					// The placeholder text is set first and replaced by the short time only when a
					// time is stored.
					timeOnPicker.Text = Resources.GetString(Resource.String.JobDetailsPage_TimeSetText);
					if (timeOn != null)
					{
						timeOnPicker.Text = ((DateTime)timeOn).ToShortTimeString();
					}

					// The picker starts at the job's current arrival time, read when the label is
					// clicked, or at the current time when none is stored.
					timeOnPicker.Click += (s, e) =>
					{
						DateTime dateTime = DateTime.Now;
						if (EditorActivity.CollectionJob.TimeInCustomerSite != null)
						{
							dateTime = (DateTime)EditorActivity.CollectionJob.TimeInCustomerSite;
						}

						Widgets.TimePickerFragment newFrag = new Widgets.TimePickerFragment(dateTime, timeOnPicker);
						// The tag tells the start picker apart from the end picker in the child
						// fragment manager.
						newFrag.Show(ChildFragmentManager, "START_TIME_PICKER");
					};

					// This handler is attached after the initial text is set, so filling the label
					// does not write back to the job. Text that does not parse, such as the
					// placeholder, makes GetDateTime return null, which clears the stored time.
					timeOnPicker.TextChanged += (s, e) =>
					{
						EditorActivity.CollectionJob.TimeInCustomerSite = GetDateTime(e.Text.ToString(), EditorActivity.CollectionJob.TimeInCustomerSite);
					};
				}

				if (timeOffPicker != null)
				{
					timeOffPicker.Text = Resources.GetString(Resource.String.JobDetailsPage_TimeSetText);
					if (timeOff != null)
					{
						timeOffPicker.Text = ((DateTime)timeOff).ToShortTimeString();
					}

					timeOffPicker.Click += (s, e) =>
					{
						DateTime dateTime = DateTime.Now;
						if (EditorActivity.CollectionJob.TimeOutCustomerSite != null)
						{
							dateTime = (DateTime)EditorActivity.CollectionJob.TimeOutCustomerSite;
						}

						Widgets.TimePickerFragment newFrag = new Widgets.TimePickerFragment(dateTime, timeOffPicker);
						newFrag.Show(ChildFragmentManager, "END_TIME_PICKER");
					};

					timeOffPicker.TextChanged += (s, e) =>
					{
						EditorActivity.CollectionJob.TimeOutCustomerSite = GetDateTime(e.Text.ToString(), EditorActivity.CollectionJob.TimeOutCustomerSite);
					};
				}

				if (driverNotes != null)
				{
					// The notes are set before their handler is attached, for the same reason as
					// the time labels: only user edits reach the job.
					driverNotes.Text = EditorActivity.CollectionJob.DriverNotes;
					driverNotes.TextChanged += (s, e) =>
					{
						EditorActivity.CollectionJob.DriverNotes = e.Text.ToString();
					};
				}

				// The access window row is hidden only when both bounds are missing; when one is
				// set, the other shows as an empty string. "t" is the culture's short time
				// pattern.
				if (!EditorActivity.CollectionJob.AccessStartTime.HasValue && !EditorActivity.CollectionJob.AccessEndTime.HasValue)
				{
					view.FindViewById<LinearLayout>(Resource.Id.CollectionJob_AccessNotes_AccessTimes_Layout).Visibility = ViewStates.Gone;
				}
				else
				{
					view.FindViewById<LinearLayout>(Resource.Id.CollectionJob_AccessNotes_AccessTimes_Layout).Visibility = ViewStates.Visible;
					view.FindViewById<TextView>(Resource.Id.CollectionJob_AccessNotes_AccessIn).Text =
						EditorActivity.CollectionJob.AccessStartTime.HasValue ? EditorActivity.CollectionJob.AccessStartTime.Value.ToString("t") : string.Empty;
					view.FindViewById<TextView>(Resource.Id.CollectionJob_AccessNotes_AccessOut).Text =
						EditorActivity.CollectionJob.AccessEndTime.HasValue ? EditorActivity.CollectionJob.AccessEndTime.Value.ToString("t") : string.Empty;

				}
				view.FindViewById<TextView>(Resource.Id.CollectionJob_AccessNotes_AccessNotes).Text = EditorActivity.CollectionJob.AccessNotes;

				// A null or empty AccessTimes list hides the whole details section.
				if (EditorActivity.CollectionJob.AccessTimes == null ||
					EditorActivity.CollectionJob.AccessTimes.Count < 1)
				{
					view.FindViewById<LinearLayout>(Resource.Id.CollectionJob_AccessNotes_AccessDetails_Layout).Visibility = ViewStates.Gone;
				}
				else
				{
					view.FindViewById<LinearLayout>(Resource.Id.CollectionJob_AccessNotes_AccessDetails_Layout).Visibility = ViewStates.Visible;

					LinearLayout detailsLayout = view.FindViewById<LinearLayout>(Resource.Id.CollectionJob_AccessNotes_AccessDetails_ListView);
					// Clears the container so that it holds exactly one row for each entry added
					// below.
					detailsLayout.RemoveAllViews();

					foreach (JobAccessTimeEntity jobAccessTimeEntity in EditorActivity.CollectionJob.AccessTimes)
					{
						View accessTimeView = EditorActivity.LayoutInflater.Inflate(Resource.Layout.CollectionJob_AccessNote_AccessTime, null);
					
						// Missing bounds show "??:??", and rows use a fixed 24-hour "HH:mm"
						// format, unlike the culture-based "t" used above.
						accessTimeView.FindViewById<TextView>(Resource.Id.AccessNote_AccessTime_AccessIn).Text =
							jobAccessTimeEntity.AccessStartTime.HasValue ? jobAccessTimeEntity.AccessStartTime.Value.ToString("HH:mm") : "??:??";
						accessTimeView.FindViewById<TextView>(Resource.Id.AccessNote_AccessTime_AccessOut).Text =
							jobAccessTimeEntity.AccessEndTime.HasValue ? jobAccessTimeEntity.AccessEndTime.Value.ToString("HH:mm") : "??:??";
						accessTimeView.FindViewById<TextView>(Resource.Id.AccessNote_AccessTime_Contact).Text = jobAccessTimeEntity.AccessContact;
						accessTimeView.FindViewById<TextView>(Resource.Id.AccessNote_AccessTime_AccessNotes).Text = jobAccessTimeEntity.AccessNotes;
					
						detailsLayout.AddView(accessTimeView);
					}
				}
			}

			return view;
		}

		/// <summary>
		/// Keeps only the hour and minute of the parsed text. The calendar date comes from the
		/// existing value, or from today when that is null; seconds are zeroed and the kind is
		/// Local. Example: "14:30" with an existing value at 09:05 on some day gives 14:30:00 on
		/// that same day. Text that fails to parse gives null.
		/// </summary>
		private DateTime? GetDateTime(string text, DateTime? dateTime)
		{
			if (DateTime.TryParse(text, out DateTime date))
			{
				int year = DateTime.Now.Year;
				int month = DateTime.Now.Month;
				int day = DateTime.Now.Day;

				if (dateTime != null)
				{
					DateTime dateTimeNotNull = (DateTime)dateTime;
					year = dateTimeNotNull.Year;
					month = dateTimeNotNull.Month;
					day = dateTimeNotNull.Day;
				}

				return new DateTime(year, month, day, date.Hour, date.Minute, 0, DateTimeKind.Local);
			}

			return null;
		}
	}
}
