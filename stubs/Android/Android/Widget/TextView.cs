// Stand-in of Mono.Android (.NET for Android): Android.Widget text views, buttons, images, toasts.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.StandIn;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public class TextView : View
    {
        private string text = string.Empty;
        private IInputFilter[] filters = Array.Empty<IInputFilter>();
        private IOnEditorActionListener editorActionListener;

        public TextView(Context context) : base(context) { }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var value = attrs?.GetAttributeValue(ResourceTable.AndroidNs, "text");
            if (value != null) text = ResourceTable.ResolveText(value);
            Hint = ResourceTable.ResolveText(attrs?.GetAttributeValue(ResourceTable.AndroidNs, "hint"));
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }
        protected TextView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual string Text
        {
            get => text;
            set => SetTextInternal(value);
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => new Java.Lang.String(text);
            set => SetTextInternal(value?.ToString());
        }

        public string Hint { get; set; }
        public string Error { get; set; }
        public InputTypes InputType { get; set; }
        public GravityFlags Gravity { get; set; }
        public TextUtils.TruncateAt Ellipsize { get; set; }
        public Color CurrentTextColor { get; private set; } = Color.Black;
        public float TextSize { get; set; } = 14f;
        public Typeface Typeface { get; set; }
        public int MaxLines { get; private set; } = int.MaxValue;
        public int Length() => text.Length;

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        private void SetTextInternal(string value)
        {
            value ??= string.Empty;
            foreach (var filter in filters)
            {
                // Filters get the current text as the destination span; the real setText passes an
                // empty destination with positions 0 and 0, so filters that count existing
                // characters behave differently.
                var replaced = filter.FilterFormatted(new Java.Lang.String(value), 0, value.Length, new SpannedString(text), 0, text.Length);
                if (replaced != null) value = replaced.ToString();
            }
            var old = text;
            text = value;
            // No before-text-changed step runs here, whereas the real TextView notifies watchers
            // before, during and after the change.
            OnTextChanged(value, 0, old.Length, value.Length);
            TextChanged?.Invoke(this, new TextChangedEventArgs(value, 0, old.Length, value.Length));
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(new SpannableStringBuilder(value)));
        }

        protected virtual void OnTextChanged(IEnumerable<char> text, int start, int lengthBefore, int lengthAfter) { }

        public void SetText(string value, BufferType type) => Text = value;
        public void SetText(Java.Lang.ICharSequence value, BufferType type) => Text = value?.ToString();
        public void SetText(int resid) => Text = Context.GetString(resid);
        public void SetHint(int resid) => Hint = Context.GetString(resid);
        public void Append(string value) => Text = text + value;

        public void SetTextColor(Color color) => CurrentTextColor = color;
        /// <summary>
        /// Both overloads do nothing; the real ones apply the style's text color, size and
        /// typeface.
        /// </summary>
        public void SetTextAppearance(Context context, int resId) { }
        public void SetTextAppearance(int resId) { }
        /// <summary>
        /// The unit is ignored and the size stored as given; the real TextView converts it to
        /// pixels, which TextSize then reports.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create(tf, style);
        public void SetTypeface(Typeface tf) => Typeface = tf;
        public void SetSingleLine() => SetSingleLine(true);
        public void SetSingleLine(bool singleLine) => MaxLines = singleLine ? 1 : int.MaxValue;
        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
        public void SetTextIsSelectable(bool selectable) { }
        public void SetHorizontallyScrolling(bool whether) { }
        public void SetMarqueeRepeatLimit(int marqueeLimit) { }
        public void SetFilters(IInputFilter[] value) => filters = value ?? Array.Empty<IInputFilter>();
        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(Drawable start, Drawable top, Drawable end, Drawable bottom) { }
        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(int start, int top, int end, int bottom) { }
        public void SetOnEditorActionListener(IOnEditorActionListener listener) => editorActionListener = listener;

        // The IME action key (Done, Go, Search) on this field.
        public bool OnEditorAction(ImeAction actionCode)
        {
            if (editorActionListener != null && editorActionListener.OnEditorAction(this, actionCode, null)) return true;
            if (EditorAction == null) return false;
            var args = new EditorActionEventArgs(true, actionCode, null);
            EditorAction(this, args);
            return args.Handled;
        }

        public override string ToString() => $"{GetType().Name}[{text}]";

        public sealed class BufferType : Java.Lang.Object
        {
            private BufferType() { }
            public static BufferType Normal { get; } = new BufferType();
            public static BufferType Spannable { get; } = new BufferType();
            public static BufferType Editable { get; } = new BufferType();
        }

        public interface IOnEditorActionListener : IJavaObject
        {
            bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e);
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
            public bool Handled { get; set; }
            public ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Focusable = true; FocusableInTouchMode = true; }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = true; FocusableInTouchMode = true; }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        protected EditText(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public int SelectionStart { get; private set; }
        public int SelectionEnd { get; private set; }

        public override string Text
        {
            get => base.Text;
            set
            {
                base.Text = value;
                SelectionStart = SelectionEnd = base.Text.Length;
            }
        }

        public void SetSelection(int index) => SetSelection(index, index);

        public void SetSelection(int start, int stop)
        {
            // Only a negative start or an end past the text is rejected, with the .NET exception
            // type; the real selection also rejects a start past the text or a negative end,
            // throwing Java's IndexOutOfBoundsException.
            if (start < 0 || stop > Text.Length) throw new IndexOutOfRangeException($"setSpan ({start} ... {stop}) ends beyond length {Text.Length}");
            SelectionStart = start;
            SelectionEnd = stop;
        }

        public void SelectAll() => SetSelection(0, Text.Length);
        public void SetSelectAllOnFocus(bool selectAllOnFocus) { }
    }

    public class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context context) : base(context) { }
        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public IListAdapter Adapter { get; set; }
        public int Threshold { get; set; } = 2;
        public bool IsPopupShowing { get; private set; }

        public void SetAdapter(IListAdapter adapter) => Adapter = adapter;
        public void ShowDropDown() => IsPopupShowing = true;
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; Focusable = true; }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; Focusable = true; }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }
        protected Button(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public abstract class CompoundButton : Button
    {
        private bool isChecked;

        protected CompoundButton(Context context) : base(context) { }

        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            isChecked = attrs?.GetAttributeValue(ResourceTable.AndroidNs, "checked") == "true";
        }

        protected CompoundButton(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                (Parent as RadioGroup)?.ChildChecked(this, value);
            }
        }

        public void SetChecked(bool value) => Checked = value;

        public virtual void Toggle() => Checked = !Checked;

        internal override void OnPerformClick() => Toggle();

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected CheckBox(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public override void Toggle()
        {
            if (!Checked) Checked = true;
        }
    }

    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context) : base(context) { }
        public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var src = attrs?.GetAttributeValue(ResourceTable.AndroidNs, "src");
            if (src != null) Drawable = new Drawable { ResourceId = ResourceTable.ResolveReference(src) };
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        protected ImageView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public Drawable Drawable { get; private set; }
        public ScaleType GetScaleType() => scaleType;
        private ScaleType scaleType;

        public void SetImageResource(int resId) => Drawable = new Drawable { ResourceId = resId };
        public void SetImageBitmap(Bitmap bm) => Drawable = bm == null ? null : new BitmapDrawable(Resources, bm);
        public void SetImageDrawable(Drawable drawable) => Drawable = drawable;
        /// <summary>
        /// The filter goes only onto the current drawable and is lost if that is null or later
        /// replaced; the real ImageView keeps it and applies it to each drawable it shows.
        /// </summary>
        public void SetColorFilter(Color color) => Drawable?.SetColorFilter(color, PorterDuff.Mode.SrcAtop);
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => Drawable?.SetColorFilter(color, mode);
        public void SetScaleType(ScaleType value) => scaleType = value;
        public Matrix ImageMatrix { get; set; } = new Matrix();

        public sealed class ScaleType : Java.Lang.Object
        {
            private ScaleType() { }
            public static ScaleType CenterInside { get; } = new ScaleType();
            public static ScaleType FitCenter { get; } = new ScaleType();
            public static ScaleType CenterCrop { get; } = new ScaleType();
            public static ScaleType Matrix { get; } = new ScaleType();
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Clickable = true; Focusable = true; }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; Focusable = true; }
        protected ImageButton(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// Progress is stored unclamped here; the real ProgressBar clamps it to its range up to
        /// Max.
        /// </summary>
        public int Progress { get; set; }
        public int Max { get; set; } = 100;
        public bool Indeterminate { get; set; }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class Toast : Java.Lang.Object
    {
        private readonly string text;

        private Toast(string text) { this.text = text; }

        /// <summary>
        /// The duration is dropped; the real Toast keeps it as its Duration.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.GetString(resId));
        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) => new Toast(text?.ToString());

        public void Show() => Screen.AddToast(text);
    }
}
