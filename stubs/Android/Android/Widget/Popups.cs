// Stand-in of Mono.Android (.NET for Android): Android.Widget popups; a shown one is listed in Screen.Dialogs.
using System;
using Android.Content;
using Android.Runtime;
using Android.StandIn;
using Android.Views;

namespace Android.Widget
{
    public class PopupMenu : Java.Lang.Object
    {
        private readonly Context context;
        private IOnMenuItemClickListener listener;

        public PopupMenu(Context context, View anchor)
        {
            this.context = context;
            Anchor = anchor;
            Menu = new Menu(context);
        }

        public View Anchor { get; }
        public IMenu Menu { get; }
        public MenuInflater MenuInflater => new MenuInflater(context);

        public void SetOnMenuItemClickListener(IOnMenuItemClickListener value) => listener = value;

        public void Show() => UiLoop.Run(() => Screen.AddDialog(this));
        public void Dismiss() => UiLoop.Run(() => Screen.RemoveDialog(this));

        // Taps an item of the shown popup.
        public bool PerformItemClick(IMenuItem item)
        {
            Dismiss();
            return listener != null && listener.OnMenuItemClick(item);
        }

        public interface IOnMenuItemClickListener : IJavaObject
        {
            bool OnMenuItemClick(IMenuItem item);
        }
    }

    public class PopupWindow : Java.Lang.Object
    {
        /// <summary>
        /// The focusable argument is dropped here; the real PopupWindow keeps it as its focusable
        /// setting.
        /// </summary>
        public PopupWindow(View contentView, int width, int height, bool focusable)
        {
            ContentView = contentView;
            Width = width;
            Height = height;
        }

        public View ContentView { get; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool IsShowing { get; private set; }

        public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y) => UiLoop.Run(() =>
        {
            IsShowing = true;
            Screen.AddDialog(this);
        });

        public void Dismiss() => UiLoop.Run(() =>
        {
            IsShowing = false;
            Screen.RemoveDialog(this);
        });
    }

    public class NumberPicker : LinearLayout
    {
        public NumberPicker(Context context) : base(context) { }

        public interface IFormatter : IJavaObject
        {
            string Format(int value);
        }
    }
}
