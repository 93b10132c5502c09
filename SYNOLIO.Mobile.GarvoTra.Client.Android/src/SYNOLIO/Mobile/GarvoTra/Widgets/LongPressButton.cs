/*
 * A press-and-hold button: holding it for three seconds grows a progress bar across its width and
 * then raises Press, while releasing earlier resets the bar. A System.Timers timer ticks every 50
 * ms off the UI thread and posts each step through the activity's RunOnUiThread. When the canUndo
 * attribute is set, Press fires straight away on touch down with no hold. The widget needs an
 * Activity context, given directly or wrapped once in a ContextThemeWrapper.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Timers;
using static Android.Resource;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;

namespace SYNOLIO.Mobile.GarvoTra.Widgets
{
    using Timer = System.Timers.Timer;
    using IOnTouchListener = Android.Views.View.IOnTouchListener;
    using Resource = SYNOLIO.Mobile.GarvoTra.Client.Android.Resource;

	[Register("com.garvotra.widgets.LongPressButton")]
	public class LongPressButton : RelativeLayout, IOnTouchListener
	{
		public event EventHandler Press;
		readonly Android.App.Activity _context;
		View _llProgress;
		LinearLayout _llCanUndo;
		System.Timers.Timer _animatedTimer;
		DateTime? _pressTime;
		int _incrementValue;
		bool _canUndo;
		ImageView _ivIcon;
		TextView _tvText;
		const int _longPressLengthInSeconds = 3;
		const int _uiRefreshTimerInMilliseconds = 50;
		/// <summary>
		/// Matches the 60 ticks of 50 ms in three seconds, so the bar reaches full width about when
		/// Press fires.
		/// </summary>
		private int _totalParts = 60; // divides between incrementer updates

		/// <summary>
		/// Runtime constructor for an existing Java object; it sets up no fields.
		/// </summary>
		protected LongPressButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public LongPressButton(Context context) : base(context)
		{
			_context = GetActivityContext(context);
			Init();
		}

		public LongPressButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			_context = GetActivityContext(context);
			Init();
			SetAttributes(attrs);
		}

		public LongPressButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			_context = GetActivityContext(context);
			Init();
			SetAttributes(attrs);
		}

		public LongPressButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: base(context, attrs, defStyleAttr, defStyleRes)
		{
			_context = GetActivityContext(context);
			Init();
			SetAttributes(attrs);
		}

		private void SetAttributes(IAttributeSet attrs)
		{
			// Attributes are read only when the activity has a theme; otherwise the state left by
			// Init stays.
			if (_context.Theme != null)
			{
				TypedArray a = _context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.LongPressButton, 0, 0);
				_canUndo = a.GetBoolean(Resource.Styleable.LongPressButton_canUndo, false);
				_llCanUndo.Visibility = _canUndo ? ViewStates.Gone : ViewStates.Visible;
				_ivIcon.SetImageDrawable(a.GetDrawable(Resource.Styleable.LongPressButton_icon));
				_tvText.Text = a.GetText(Resource.Styleable.LongPressButton_longPressButton_text);
				_llProgress.SetBackgroundColor(a.GetColor(Resource.Styleable.LongPressButton_progressBackground, Android.Resource.Color.Transparent));
			}
		}

		private void Init()
		{
			Inflate(_context, Resource.Layout.WidgetLongPressButton, this);
			_llProgress = FindViewById(Resource.Id.WLPBllProgress);
			_llCanUndo = FindViewById<LinearLayout>(Resource.Id.WLPBllCanUndo);
			_ivIcon = FindViewById<ImageView>(Resource.Id.WLPBIVIcon);
			_tvText = FindViewById<TextView>(Resource.Id.WLPBTVText);
			SetOnTouchListener(this);
			_animatedTimer = new Timer(_uiRefreshTimerInMilliseconds);
			_animatedTimer.Elapsed += new ElapsedEventHandler(AnimatedTimerOnElapsed);
			Progress = 0;
		}

		/// <summary>
		/// Returns null for any other context, and Init and SetAttributes use the result without a
		/// check.
		/// </summary>
		private Activity GetActivityContext(Context context)
		{
			var castedContext = context as Activity;
			if (castedContext != null)
			{
				return castedContext;
			}

			var wrapper = context as Android.Views.ContextThemeWrapper;
			if (wrapper != null)
			{
				var casted_context = wrapper.BaseContext as Activity;
				if (casted_context != null)
				{
					return casted_context;
				}
			}

			return null;
		}

		private void AnimatedTimerOnElapsed(Object sender, ElapsedEventArgs e)
		{
			// Copied once, because a touch up can clear _pressTime on the UI thread while this
			// runs on a pool thread.
			var pressTime = _pressTime;
			if (pressTime.HasValue)
			{
				if ((DateTime.Now - pressTime.Value).TotalSeconds < _longPressLengthInSeconds)
				{
					_context.RunOnUiThread(() =>
					{
						// Ticks already queued when the timer was stopped find it disabled and do
						// nothing.
						if (_animatedTimer.Enabled)
						{
							Progress = Progress + _incrementValue;
						}
					});
				}
				else
				{
					_context.RunOnUiThread(() =>
					{
						if (_animatedTimer.Enabled)
						{
							// Stopping the timer before raising Press makes Press fire once per
							// hold. _pressTime is kept until the finger lifts.
							_animatedTimer.Stop();
							Press?.Invoke(this, new EventArgs());
						}
					});
				}
			}
		}

		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			if (changed)
			{
				// The step per tick is the right edge divided by 60, rounded up. For example, r =
				// 720 gives 12 pixels, and 60 ticks give 720.
				_incrementValue = (int)Math.Ceiling((double)r / _totalParts);
			}

			base.OnLayout(changed, l, t, r, b);
		}

		public bool OnTouch(View v, MotionEvent e)
		{
			if (e.Action == MotionEventActions.Down)
			{
				if (_canUndo)
				{
					Press?.Invoke(this, new EventArgs());
				}
				else
				{
					_pressTime = DateTime.Now;
					_animatedTimer.Start();
				}
			}
			else if (e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Cancel)
			{
				// Releasing or cancelling stops the timer and collapses the bar, whether or not
				// Press already fired.
				_pressTime = null;
				_animatedTimer.Stop();
				Progress = 0;
			}

			// Returning true consumes the down event, which is needed to receive the later up or
			// cancel.
			return true;
		}

		int Progress
		{
			get
			{
				// Returns the width of the progress view's layout parameters, or 0 when they are
				// not RelativeLayout parameters.
				if ((_llProgress.LayoutParameters as RelativeLayout.LayoutParams) != null)
				{
					return (_llProgress.LayoutParameters as RelativeLayout.LayoutParams).Width;
				}

				return 0;
			}

			set
			{
				// Replaces the layout parameters with fresh ones that keep only the current
				// height, so any rules set on them in the layout are dropped.
				_llProgress.LayoutParameters = new RelativeLayout.LayoutParams(value, _llProgress?.LayoutParameters?.Height ?? 0);
			}
		}
	}
}
