// Stand-in host playing Android's part: prints what the device shows and finds views by their id names.
using System.Reflection;
using System.Text;
using Android.App;
using Android.StandIn;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;

namespace AndroidHost
{
    internal sealed class HostError : Exception
    {
        public HostError(string message) : base(message) { }
    }

    internal sealed class Display
    {
        private readonly Dictionary<int, string> names = new();
        private readonly Dictionary<string, int> ids = new();

        // Id names from the app's _Microsoft.Android.Resource.Designer.ResourceConstant.Id, and android:NAME for the platform's.
        public Display(Assembly app)
        {
            var constants = app.GetType("_Microsoft.Android.Resource.Designer.ResourceConstant+Id");
            if (constants != null) AddIds(constants, "");
            AddIds(typeof(Android.Resource.Id), "android:");
        }

        private void AddIds(Type type, string prefix)
        {
            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
            {
                var id = (int)field.GetValue(null);
                names.TryAdd(id, prefix + field.Name);
                ids.TryAdd(prefix + field.Name, id);
            }
        }

        public string Name(int id) => names.TryGetValue(id, out var name) ? name : null;

        public int Id(string name) => ids.TryGetValue(name, out var id) ? id : throw new HostError($"no id named {name}");

        public static bool IsList(View view) => view is AdapterView || view is RecyclerView;

        // ---- printing

        public string Print()
        {
            var sb = new StringBuilder();
            var activity = Screen.CurrentActivity;
            sb.AppendLine(activity == null ? "== (no activity)" : $"== {activity.GetType().Name}{(string.IsNullOrEmpty(activity.Title) ? "" : " " + Q(activity.Title))}");
            if (activity != null)
            {
                Children(activity.Window.DecorView, 1, sb);
                if (activity is AndroidX.AppCompat.App.AppCompatActivity compat && compat.SupportActionBar.TabCount > 0)
                {
                    var bar = compat.SupportActionBar;
                    sb.AppendLine("tabs: " + string.Join(" | ", Enumerable.Range(0, bar.TabCount).Select(i => (bar.GetTabAt(i) == bar.SelectedTab ? "*" : "") + bar.GetTabAt(i).Text)));
                }
            }
            foreach (var open in Shown())
            {
                switch (open)
                {
                    case Dialog dialog:
                        sb.AppendLine($"dialog {dialog.GetType().Name}{(dialog.Title == null ? "" : " " + Q(dialog.Title))}");
                        if (dialog is AlertDialog alert && alert.Message != null) sb.AppendLine("  message " + Q(alert.Message));
                        Children(dialog.Window.DecorView, 1, sb);
                        if (dialog is AlertDialog withButtons)
                        {
                            var buttons = new[] { ("positive", -1), ("negative", -2), ("neutral", -3) }
                                .Select(b => (b.Item1, Button: withButtons.GetButton(b.Item2)))
                                .Where(b => b.Button != null && b.Button.Visibility == ViewStates.Visible)
                                .Select(b => $"{b.Item1} {Q(b.Button.Text)}{(b.Button.Enabled ? "" : " disabled")}").ToList();
                            if (buttons.Count > 0) sb.AppendLine("  buttons: " + string.Join(" | ", buttons));
                        }
                        break;
                    case PopupMenu popup:
                        sb.AppendLine("popup menu: " + MenuText(popup.Menu));
                        break;
                    case PopupWindow window:
                        sb.AppendLine("popup window");
                        Node(window.ContentView, 1, sb);
                        break;
                }
            }
            foreach (var toast in Screen.Toasts) sb.AppendLine("toast " + Q(toast));
            // Each toast is printed once, by the next print, and then dropped, where a device
            // keeps a toast up for its set duration.
            Screen.ClearToasts();
            if (activity?.OptionsMenu != null && activity.OptionsMenu.Items.Any(i => i.IsVisible)) sb.AppendLine("menu: " + MenuText(activity.OptionsMenu));
            foreach (var view in ActionViews()) Node(view, 1, sb);
            return sb.ToString();
        }

        private void Children(View view, int depth, StringBuilder sb)
        {
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++) Node(group.GetChildAt(i), depth, sb);
        }

        // A view is printed when it has an id name, text or state; containers without either only pass their children on.
        private void Node(View view, int depth, StringBuilder sb)
        {
            if (view == null || view.Visibility != ViewStates.Visible) return;
            var name = Name(view.Id);
            var state = Describe(view);
            bool shown = name != null || state != null || IsList(view);
            if (shown) sb.Append(' ', depth * 2).Append(name ?? "-").Append(' ').Append(view.GetType().Name).AppendLine(state);
            if (IsList(view)) Rows((ViewGroup)view, depth + 1, sb);
            else Children(view, shown ? depth + 1 : depth, sb);
        }

        private static string Describe(View view)
        {
            var parts = new List<string>();
            switch (view)
            {
                case TextView text:
                    if (text.Text.Length > 0 || text is EditText) parts.Add(Q(text.Text));
                    if (text.Text.Length == 0 && !string.IsNullOrEmpty(text.Hint)) parts.Add("hint:" + Q(text.Hint));
                    if (!string.IsNullOrEmpty(text.Error)) parts.Add("error:" + Q(text.Error));
                    break;
                case SearchView search:
                    parts.Add(Q(search.Query));
                    break;
                case ProgressBar progress when !progress.Indeterminate:
                    parts.Add($"{progress.Progress}/{progress.Max}");
                    break;
                case ViewPager pager when pager.Adapter != null:
                    parts.Add("pages: " + string.Join(" | ", Enumerable.Range(0, pager.Adapter.Count)
                        .Select(i => (i == pager.CurrentItem ? "*" : "") + (pager.Adapter.GetPageTitle(i) ?? i.ToString()))));
                    break;
            }
            // An unnamed image button is known to a person by its icon: shown by its content description.
            if (view.Id <= 0 && view is ImageView && !string.IsNullOrEmpty(view.ContentDescription)) parts.Add("icon:" + Q(view.ContentDescription));
            if (view is CompoundButton check) parts.Add(check.Checked ? "[x]" : "[ ]");
            if (!view.Enabled) parts.Add("disabled");
            return parts.Count == 0 ? null : " " + string.Join(" ", parts);
        }

        // Rows by position; * marks the checked (list) or selected (spinner) one.
        private void Rows(ViewGroup list, int depth, StringBuilder sb)
        {
            for (int i = 0; i < list.ChildCount; i++)
            {
                var row = list.GetChildAt(i);
                bool mark = list is AbsListView abs ? abs.IsItemChecked(i) : list is Spinner spinner && spinner.SelectedItemPosition == i;
                var texts = new List<string>();
                RowTexts(row, texts);
                sb.Append(' ', depth * 2).Append(mark ? "*" : "").Append(i).Append(": ").AppendLine(string.Join(" | ", texts));
            }
        }

        // The row's texts; buttons with id names show the name, to tap them by `tap ID ROW`.
        private void RowTexts(View view, List<string> texts)
        {
            if (view.Visibility != ViewStates.Visible) return;
            var text = (view as TextView)?.Text.Replace("\n", "\\n") ?? "";
            if (view is CompoundButton check) text = (text + (check.Checked ? " [x]" : " [ ]")).Trim();
            var name = Name(view.Id);
            if (name != null && (view is Button || view is ImageButton)) text = text.Length == 0 ? $"[{name}]" : $"[{name}] {text}";
            if (text.Length > 0) texts.Add(text);
            if (view is ViewGroup group && !IsList(view))
                for (int i = 0; i < group.ChildCount; i++) RowTexts(group.GetChildAt(i), texts);
        }

        public string MenuText(IMenu menu) => string.Join(" | ", ((Menu)menu).Items.Where(i => i.IsVisible).Select(i =>
            $"{Name(i.ItemId) ?? "#" + i.ItemId}: {i.Title}{(i.IsEnabled ? "" : " disabled")}{(i.IsCheckable ? (i.IsChecked ? " [x]" : " [ ]") : "")}"
            + (i.HasSubMenu ? " (" + MenuText(i.SubMenu) + ")" : "")));

        private static string Q(string text) => "\"" + (text ?? "").Replace("\n", "\\n") + "\"";

        // ---- finding

        // The open dialogs and popups shown over the top activity (a dialog of an activity below it is out of sight), top last.
        public static List<object> Shown() =>
            Screen.Dialogs.Where(d => d is not Dialog dialog || dialog.OwnerActivity == null || dialog.OwnerActivity == Screen.CurrentActivity).ToList();

        // Where views can be touched: the top dialog or popup window while one is open, else the top activity.
        private static IEnumerable<View> Roots()
        {
            var top = Shown().LastOrDefault();
            if (top is Dialog dialog) yield return dialog.Window.DecorView;
            else if (top is PopupWindow window) yield return window.ContentView;
            else if (top == null && Screen.CurrentActivity != null)
                foreach (var view in ActionViews().Prepend(Screen.CurrentActivity.Window.DecorView)) yield return view;
        }

        // The action views of the options menu's items, shown in the action bar.
        private static IEnumerable<View> ActionViews() =>
            Screen.CurrentActivity?.OptionsMenu?.Items.Where(i => i.IsVisible && i.ActionView != null).Select(i => i.ActionView) ?? Enumerable.Empty<View>();

        public View Find(string name, Func<View, bool> unnamed = null)
        {
            if (!ids.ContainsKey(name)) return Roots().Select(root => SearchUnnamed(root, name, unnamed ?? (v => v is EditText))).FirstOrDefault(v => v != null) ?? throw new HostError($"no id named {name}, nor an unnamed view of that text on the screen");
            var id = Id(name);
            return Roots().Select(root => Search(root, id)).FirstOrDefault(v => v != null) ?? throw new HostError($"{name} is not on the screen");
        }

        // A view without an id, as printed with "-": "-" is the first text field (or other kind asked for), other names a button's text.
        private View SearchUnnamed(View view, string name, Func<View, bool> unnamed)
        {
            if (view == null || view.Visibility != ViewStates.Visible) return null;
            if (view.Id <= 0 && (name == "-" ? unnamed(view) : view is Button button && button.Text == name || view is ImageView && view.ContentDescription == name)) return view;
            if (view is not ViewGroup group || IsList(view)) return null;
            for (int i = 0; i < group.ChildCount; i++)
            {
                var found = SearchUnnamed(group.GetChildAt(i), name, unnamed);
                if (found != null) return found;
            }
            return null;
        }

        // The view with this id inside row `row` of a list on the screen, else the `row`th (from 0) with this id outside lists.
        public View FindInRow(string name, int row)
        {
            var id = Id(name);
            foreach (var list in Roots().SelectMany(Lists))
            {
                var found = row < list.ChildCount ? Search(list.GetChildAt(row), id) : null;
                if (found != null) return found;
            }
            return Roots().SelectMany(root => SearchAll(root, id)).ElementAtOrDefault(row) ?? throw new HostError($"{name} is not in row {row} of a list, nor view {row} of that id on the screen");
        }

        // Depth-first among visible views; rows of lists are not searched.
        private static View Search(View view, int id) => SearchAll(view, id).FirstOrDefault();

        // As Search, every match.
        private static IEnumerable<View> SearchAll(View view, int id)
        {
            if (view == null || view.Visibility != ViewStates.Visible) yield break;
            if (view.Id == id) yield return view;
            if (view is ViewGroup group && !IsList(view))
                for (int i = 0; i < group.ChildCount; i++)
                    foreach (var found in SearchAll(group.GetChildAt(i), id)) yield return found;
        }

        private static IEnumerable<ViewGroup> Lists(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible) yield break;
            if (IsList(view)) { yield return (ViewGroup)view; yield break; }
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    foreach (var list in Lists(group.GetChildAt(i))) yield return list;
        }
    }
}
