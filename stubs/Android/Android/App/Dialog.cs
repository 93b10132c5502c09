// Stand-in of Mono.Android (.NET for Android): Android.App dialogs; a shown dialog is listed in Screen.Dialogs.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.StandIn;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        private bool dismissed;

        public Dialog(Context context) : this(context, 0) { }

        public Dialog(Context context, int themeResId)
        {
            Context = context;
            OwnerActivity = context as Activity;
            Window = new Window(context);
        }

        protected Dialog(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public Context Context { get; }
        public Activity OwnerActivity { get; set; }
        public Window Window { get; }
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; } = true;
        public bool CanceledOnTouchOutside { get; private set; } = true;
        public string Title { get; private set; }

        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;
        public event EventHandler ShowEvent;

        public void SetContentView(View view)
        {
            var content = (ViewGroup)Window.DecorView;
            content.RemoveAllViews();
            content.AddView(view);
        }

        public void SetContentView(int layoutResID)
        {
            var content = (ViewGroup)Window.DecorView;
            content.RemoveAllViews();
            LayoutInflater.From(Context).Inflate(layoutResID, content, true);
        }

        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);

        public virtual void SetTitle(string title) => Title = title;
        public virtual void SetTitle(int titleId) => Title = Context.GetString(titleId);
        public void SetCancelable(bool flag) => Cancelable = flag;
        public void SetCanceledOnTouchOutside(bool cancel) => CanceledOnTouchOutside = cancel;

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }

        private bool created;

        public virtual void Show()
        {
            UiLoop.Run(() =>
            {
                if (!created) { created = true; OnCreate(null); }
                if (IsShowing) return;
                IsShowing = true;
                dismissed = false;
                Screen.AddDialog(this);
                ShowEvent?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Hide()
        {
            UiLoop.Run(() =>
            {
                IsShowing = false;
                Screen.RemoveDialog(this);
            });
        }

        public virtual void Dismiss()
        {
            UiLoop.Run(() =>
            {
                IsShowing = false;
                Screen.RemoveDialog(this);
                if (dismissed) return;
                dismissed = true;
                DismissEvent?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Raises CancelEvent on every call, unlike Android, which sends its cancel notice only
        /// once before dismissing.
        /// </summary>
        public void Cancel()
        {
            UiLoop.Run(() =>
            {
                CancelEvent?.Invoke(this, EventArgs.Empty);
                Dismiss();
            });
        }
    }

    public class AlertDialog : Dialog
    {
        private readonly Dictionary<int, Button> buttons = new Dictionary<int, Button>();

        protected AlertDialog(Context context) : base(context) { }
        protected AlertDialog(Context context, int themeResId) : base(context, themeResId) { }

        public string Message { get; private set; }
        public Drawable Icon { get; private set; }
        public View View { get; private set; }

        /// <summary>
        /// Returns a button as soon as SetButton has run, while Android returns null until showing
        /// creates the dialog; these buttons are also never added to the content view.
        /// </summary>
        public Button GetButton(int whichButton) => buttons.TryGetValue(whichButton, out var button) ? button : null;

        public void SetMessage(string message) => Message = message;
        // Android installs the view when the dialog is first shown, so a view built into an earlier, never shown dialog is free.
        public void SetView(View view) { View = view; (view?.Parent as ViewGroup)?.RemoveView(view); SetContentView(view); }
        public void SetIcon(int iconId) => Icon = new Drawable { ResourceId = iconId };

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
        {
            var button = new Button(Context) { Text = text, Id = whichButton };
            button.Click += (s, e) =>
            {
                handler?.Invoke(this, new DialogClickEventArgs(whichButton));
                Dismiss();
            };
            buttons[whichButton] = button;
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Context context;
            private readonly int theme;
            private string title, message;
            private int iconId;
            private View view;
            private bool cancelable = true;
            private readonly List<(int Which, string Text, EventHandler<DialogClickEventArgs> Handler)> buttons = new List<(int, string, EventHandler<DialogClickEventArgs>)>();

            public Builder(Context context) : this(context, 0) { }
            public Builder(Context context, int themeResId) { this.context = context; theme = themeResId; }

            public Context Context => context;

            public Builder SetTitle(string value) { title = value; return this; }
            public Builder SetTitle(int value) { title = context.GetString(value); return this; }
            public Builder SetMessage(string value) { message = value; return this; }
            public Builder SetMessage(int value) { message = context.GetString(value); return this; }
            public Builder SetMessage(Java.Lang.ICharSequence value) { message = value?.ToString(); return this; }
            public Builder SetIcon(int value) { iconId = value; return this; }
            public Builder SetView(View value) { view = value; return this; }
            public Builder SetView(int layoutResId) { view = LayoutInflater.From(context).Inflate(layoutResId, null); return this; }
            public Builder SetCancelable(bool value) { cancelable = value; return this; }

            private Builder Button(int which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                buttons.Add((which, text, handler));
                return this;
            }

            private static EventHandler<DialogClickEventArgs> Wrap(IDialogInterfaceOnClickListener listener) =>
                listener == null ? null : (s, e) => listener.OnClick((IDialogInterface)s, e.Which);

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button((int)DialogButtonType.Positive, text, handler);
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(context.GetString(textId), handler);
            public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => SetPositiveButton(text, Wrap(listener));
            public Builder SetPositiveButton(int textId, IDialogInterfaceOnClickListener listener) => SetPositiveButton(textId, Wrap(listener));
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button((int)DialogButtonType.Negative, text, handler);
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(context.GetString(textId), handler);
            public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) => SetNegativeButton(text, Wrap(listener));
            public Builder SetNegativeButton(int textId, IDialogInterfaceOnClickListener listener) => SetNegativeButton(textId, Wrap(listener));
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button((int)DialogButtonType.Neutral, text, handler);
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton(context.GetString(textId), handler);
            public Builder SetNeutralButton(string text, IDialogInterfaceOnClickListener listener) => SetNeutralButton(text, Wrap(listener));
            public Builder SetNeutralButton(int textId, IDialogInterfaceOnClickListener listener) => SetNeutralButton(textId, Wrap(listener));

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(context, theme);
                if (title != null) dialog.SetTitle(title);
                if (message != null) dialog.SetMessage(message);
                if (iconId != 0) dialog.SetIcon(iconId);
                if (view != null) dialog.SetView(view);
                dialog.SetCancelable(cancelable);
                foreach (var (which, text, handler) in buttons) dialog.SetButton(which, text, handler);
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    // The stand-in shows the given time; OK reports it.
    public class TimePickerDialog : AlertDialog
    {
        /// <summary>
        /// is24HourView is ignored and no picker is shown, so OK reports the hour and minute passed
        /// in, where Android reports the user's choice.
        /// </summary>
        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            SetMessage($"{hourOfDay:00}:{minute:00}");
            SetButton((int)DialogButtonType.Positive, "OK", (s, e) => callBack?.Invoke(this, new TimeSetEventArgs(hourOfDay, minute)));
            SetButton((int)DialogButtonType.Negative, "Cancel", null);
        }

        public class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(int hourOfDay, int minute) { HourOfDay = hourOfDay; Minute = minute; }
            public int HourOfDay { get; }
            public int Minute { get; }
        }
    }

    // The stand-in shows the given date; OK reports it. Months count from 0, as on Android.
    public class DatePickerDialog : AlertDialog
    {
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            SetMessage(new DateTime(year, monthOfYear + 1, dayOfMonth).ToLongDateString());
            SetButton((int)DialogButtonType.Positive, "OK", (s, e) => callBack?.Invoke(this, new DateSetEventArgs(year, monthOfYear, dayOfMonth)));
            SetButton((int)DialogButtonType.Negative, "Cancel", null);
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(int year, int monthOfYear, int dayOfMonth) { Year = year; MonthOfYear = monthOfYear; DayOfMonth = dayOfMonth; }
            public int Year { get; }
            public int MonthOfYear { get; }
            public int DayOfMonth { get; }
            public DateTime Date => new DateTime(Year, MonthOfYear + 1, DayOfMonth);
        }
    }

    /// <summary>
    /// Max, Progress and Indeterminate are only stored and draw nothing, unlike Android's progress
    /// display.
    /// </summary>
    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public ProgressDialog(Context context, int theme) : base(context, theme) { }

        public int Max { get; set; } = 100;
        public int Progress { get; set; }
        public bool Indeterminate { get; set; } = true;
    }
}
