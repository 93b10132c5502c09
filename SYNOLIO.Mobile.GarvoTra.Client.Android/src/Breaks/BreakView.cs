/*
 * Shows a running break timer: a background thread wakes about once a second and, on the UI
 * thread, writes the time elapsed since the value given to SetStartTime, or blanks the text while
 * none is set. The end button, the home action and back all go through EndBreakAndClose. It
 * invokes OnBreakEnd, sets the flag that stops the timer loop and closes the view. OnViewClosed is
 * invoked from the Closed event handler. OnDestroy sets the same flag, so the loop also exits when
 * the activity is destroyed some other way. SysUserBreakView is the registered activity subclass.
 */
using System;
using System.Threading;
using Android.App;
using Android.Runtime;
using SYNOLIO.Mobile.GarvoTra.Client.Breaks.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Android;
using AndroidX.AppCompat.App;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Breaks
{
	public class BreakView : MobileActivity, IBreakView
	{
		/// <summary>
		/// Protected so that a subclass constructor can choose another layout; it is read in
		/// OnCreateActivity, which runs after construction.
		/// </summary>
		protected int resourceLayoutId = Resource.Layout.breakview;

		DateTime? _startTime;
		/// <summary>
		/// Set by EndBreakAndClose and OnDestroy; UpdateTimeThread checks it before each tick, so
		/// the loop ends within about a second of it being set.
		/// </summary>
		private bool _isThreadKilled;

		public Action OnBreakEnd
		{
			get;
			set;
		}

		public Action OnViewClosed
		{
			get;
			set;
		}

		protected override void OnCreateActivity(global::Android.OS.Bundle bundle)
		{
			base.OnCreateActivity(bundle);
			
			SetContentView(resourceLayoutId);

			SupportActionBar.SetDisplayHomeAsUpEnabled(true);

			var btnEndBreak = FindViewById<global::Android.Widget.Button>(Resource.Id.btn_end_break);

			btnEndBreak.Click += (s, e) => { EndBreakAndClose(); };

			Closed += OnClosed;

			//starts the break timer thread to make the timer work
			new Thread(() =>
			{
				UpdateTimeThread();

			}) { IsBackground = true }.Start();

			OnBackPressedDispatcher.AddCallback(this, new global::SYNOLIO.Mobile.Client.Android.BackPressedCallback(() => DoBack(), true));
		}

		private void OnClosed(object sender, EventArgs e)
		{
			OnViewClosed?.Invoke();
		}

		protected override void UpdateStatus(string message)
		{

		}

		private void EndBreakAndClose()
		{
			// ends the break
			OnBreakEnd?.Invoke();

			// Stops the timer loop before closing so it does not keep posting text updates for a
			// closed view.
			_isThreadKilled = true;

			// closes the view
			Close();
		}

		public override bool OnOptionsItemSelected(global::Android.Views.IMenuItem item)
		{
			// Only items in group 0 are examined, so the home (up) button enabled in
			// OnCreateActivity ends the break; every other item falls through to the base handler.
			switch (item.GroupId)
			{
				case 0:
					switch (item.ItemId)
					{
						case global::Android.Resource.Id.Home:
							EndBreakAndClose();
							return true;
					}
					break;
			}

			return base.OnOptionsItemSelected(item);
		}

		void DoBack()
		{
			EndBreakAndClose();
		}

		public void SetTitle(BreakTypeEnum breakType)
		{
			// Posted to the UI thread so SetTitle can be called from any thread; any break type
			// other than the three listed gets the rest break title.
			RunOnUiThread(() =>
			{
				switch (breakType)
				{
					case BreakTypeEnum.LunchBreak:
						Title = Resources.GetString(Resource.String.txt_take_break);
						break;
					case BreakTypeEnum.EventTime:
						Title = Resources.GetString(Resource.String.txt_event_time);
						break;
					case BreakTypeEnum.WaitingTime:
						Title = Resources.GetString(Resource.String.txt_waiting_time);
						break;
					default:
						Title = Resources.GetString(Resource.String.txt_rest_break);
						break;
				}

            });

        }

		public void SetStartTime(DateTime time)
		{
			// Makes no UI update here; the timer thread picks up the new value on its next tick,
			// within about a second.
			_startTime = time;
		}


		protected override void OnDestroy()
		{
			_isThreadKilled = true;
			base.OnDestroy();
		}


        private void UpdateTimeThread()
        {
            while (!_isThreadKilled)
            {
                RunOnUiThread(() =>
                {
                    if (_startTime != null)
                    {
                        // Example: a start of 09:15:00 and a current time of 10:20:07 give a span
                        // of 01:05:07, shown as "01 <hours>   05 <mins>   07 <seconds>" using the
                        // three localized unit strings.
                        TimeSpan? timeElapsedSinceStartOfBreak = DateTime.Now - _startTime;

                        FindViewById<global::Android.Widget.TextView>(Resource.Id.txv_time_left).Text = string.Format("{0:hh} {1}   {0:mm} {2}   {0:ss} {3}", 
                            timeElapsedSinceStartOfBreak, 
                            Resources.GetString(Resource.String.txt_hours),
                            Resources.GetString(Resource.String.txt_mins),
                            Resources.GetString(Resource.String.txt_seconds));
                    }
                    else
                    {
                        FindViewById<global::Android.Widget.TextView>(Resource.Id.txv_time_left).Text = string.Empty;
                    }
                });

                // This one-second sleep sets the refresh rate of the displayed timer.
                Thread.Sleep(1000);
            }
        }
    }

    /// <summary>
    /// Sys User Break View
    /// </summary>
    [Activity]
    public class SysUserBreakView : BreakView
    {
        public SysUserBreakView() : base()
        {
            // Assigns the same layout that the base field initializer already set;
            // OnCreateActivity reads the value later.
            resourceLayoutId = Resource.Layout.breakview;
        }
    }
}
