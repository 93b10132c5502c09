/*
 * Base dialog fragment that carries its own state across recreation. The title, the button list
 * and every value passed to SaveState sit in one Bundle, which OnSaveInstanceState stores under
 * StateKey and OnCreate takes back. OnCreateView rebuilds the button views from the list and
 * places the subclass content above the button bar. Button clicks and a cancel both report a tag
 * to DialogEventListener. The generic subclass ties the dialog to a view model whose DialogResult
 * task ShowDialog returns, and detaches its bindings on destroy.
 */
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using AndroidX.Fragment.App;
using GalaSoft.MvvmLight.Helpers;
using SYNOLIO.Mobile.Client.Android.Util;
using SYNOLIO.Mobile.GarvoTra.Client.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.Client.Android.Widgets
{
    using View = global::Android.Views.View;
    using DialogFragment = global::AndroidX.Fragment.App.DialogFragment;
    using FragmentManager = global::AndroidX.Fragment.App.FragmentManager;
    /// <summary>
    /// Dialog whose content comes from OnCreateContentView, with a row of buttons under it that
    /// report their tag to the DialogEventListener. The title, the buttons and the values kept
    /// through SaveState live in a bundle saved with the fragment.
    /// </summary>
    public abstract class MobileDialogFragment : DialogFragment
    {
        private const string StateKey = "MobileDialogFragment_State";
        /// <summary>
        /// Text, tag and cancel flag are stored as three arrays in the same order, one index per
        /// button.
        /// </summary>
        private const string ButtonTextsKey = "MobileDialogFragment_ButtonTexts";
        private const string ButtonTagsKey = "MobileDialogFragment_ButtonTags";
        private const string ButtonCancelsKey = "MobileDialogFragment_ButtonCancels";

        public interface IMobileDialogEventListener
        {
            void DialogButtonClicked(MobileDialogFragment dialog, string buttonTag);
        }

        /// <summary>
        /// Replaced by the saved bundle in OnCreate, so a recreated dialog keeps the title and the
        /// values set before it was first shown.
        /// </summary>
        private Bundle state = new Bundle();
        private readonly List<(string Text, string Tag, bool IsCancel)> buttons = new List<(string Text, string Tag, bool IsCancel)>();
        /// <summary>
        /// Created in OnCreateView; AddButton has to be called from OnCreateContentView or later,
        /// because it adds the new view to this bar.
        /// </summary>
        private LinearLayout buttonBar;

        public string Title
        {
            get { return state.GetString(nameof(Title)); }
            set { state.PutString(nameof(Title), value); }
        }

        /// <summary>
        /// Set when the dialog opens the keyboard itself; otherwise the keyboard is kept hidden.
        /// </summary>
        public bool IsKeyboardAddedFromTheChild { get; set; }

        protected Context ParentContext => Activity;

        /// <summary>
        /// Null by default, so clicks and cancels go nowhere until a subclass supplies a listener.
        /// </summary>
        protected virtual IMobileDialogEventListener DialogEventListener => null;

        public virtual View OnCreateContentView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (savedInstanceState != null && savedInstanceState.ContainsKey(StateKey))
            {
                state = savedInstanceState.GetBundle(StateKey);
                var texts = state.GetStringArray(ButtonTextsKey);
                var tags = state.GetStringArray(ButtonTagsKey);
                var cancels = state.GetBooleanArray(ButtonCancelsKey);
                // Example: texts [OK, Cancel], tags [ok, cancel] and cancels [false, true] rebuild
                // the entries (OK, ok, false) and (Cancel, cancel, true).
                for (int i = 0; i < texts.Length; i++)
                {
                    buttons.Add((texts[i], tags[i], cancels[i]));
                }
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var layout = new LinearLayout(ParentContext) { Orientation = Orientation.Vertical };
            buttonBar = new LinearLayout(ParentContext) { Orientation = Orientation.Horizontal };
            // Rebuilds views for the buttons restored in OnCreate before the subclass content is
            // created.
            foreach (var button in buttons)
            {
                AddButtonView(button.Text, button.Tag);
            }

            var content = OnCreateContentView(inflater, layout, savedInstanceState);
            if (content != null)
            {
                layout.AddView(content);
            }

            // The bar is added last, so it sits under the content.
            layout.AddView(buttonBar);

            if (!string.IsNullOrEmpty(Title))
            {
                Dialog?.SetTitle(Title);
            }

            return layout;
        }

        public override void OnResume()
        {
            base.OnResume();
            if (!IsKeyboardAddedFromTheChild)
            {
                // Applied on every resume, so the keyboard is hidden again each time the dialog
                // returns to the foreground.
                Dialog?.Window?.SetSoftInputMode(SoftInput.StateAlwaysHidden);
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // The button list is copied into the state bundle on each save, so the saved arrays
            // match the buttons present at that moment.
            state.PutStringArray(ButtonTextsKey, buttons.Select(b => b.Text).ToArray());
            state.PutStringArray(ButtonTagsKey, buttons.Select(b => b.Tag).ToArray());
            state.PutBooleanArray(ButtonCancelsKey, buttons.Select(b => b.IsCancel).ToArray());
            outState.PutBundle(StateKey, state);
            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Back or a tap outside counts as a click on the first button marked isCancel.
        /// </summary>
        public override void OnCancel(IDialogInterface dialog)
        {
            base.OnCancel(dialog);
            var cancelButton = buttons.FirstOrDefault(b => b.IsCancel);
            // With no cancel button, FirstOrDefault returns the default tuple, whose Tag is null,
            // so nothing is reported.
            if (cancelButton.Tag != null)
            {
                DialogEventListener?.DialogButtonClicked(this, cancelButton.Tag);
            }
        }

        protected void AddButton(string text, string tag, bool isCancel = false)
        {
            buttons.Add((text, tag, isCancel));
            AddButtonView(text, tag);
        }

        private void AddButtonView(string text, string tag)
        {
            // Zero width with weight 1 makes the buttons share the bar equally: with three
            // buttons, each takes a third.
            var button = new Button(ParentContext)
            {
                Text = text,
                LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1)
            };
            button.Click += (s, e) => DialogEventListener?.DialogButtonClicked(this, tag);
            buttonBar.AddView(button);
        }

        protected T GetState<T>(string key, ref T field)
        {
            // The bundle is read only while the field is still null. After recreation the first
            // read fills the field, and later reads return it directly.
            if (field == null && state.ContainsKey(key))
            {
                field = state.GetSerializedObject<T>(key);
            }

            return field;
        }

        protected void SaveState<T>(string key, T value, ref T field)
        {
            // Writing both the field and the bundle lets the value survive recreation through
            // OnSaveInstanceState.
            field = value;
            state.PutSerializedObject(key, value);
        }

        protected void ShowToast(string message, IToastDuration duration = IToastDuration.Short, IToastType type = IToastType.Information)
        {
            new Toaster().ShowToast(message, duration, type);
        }

        protected void HideKeyboard(global::Android.App.Activity activity, View view)
        {
            var inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
        }
    }

    /// <summary>
    /// Dialog over a view model whose DialogResult is the dialog's result.
    /// </summary>
    public abstract class MobileDialogFragment<TViewModel, TResult> : MobileDialogFragment where TViewModel : DialogResultModel<TResult>
    {
        /// <summary>
        /// Subclasses add their bindings here; OnDestroy detaches them so the view model stops
        /// updating the destroyed views.
        /// </summary>
        protected readonly IList<Binding> Bindings = new List<Binding>();

        public TViewModel ViewModel { get; set; }

        public Task<TResult> ShowDialog(FragmentManager fragmentManager)
        {
            // ViewModel must be set first. The returned task completes when the view model's
            // DialogResult is completed, not when the dialog appears.
            Show(fragmentManager, GetType().Name);
            return ViewModel.DialogResult.Task;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            foreach (var binding in Bindings)
            {
                binding.Detach();
            }

            Bindings.Clear();
        }
    }
}
