// Stand-in host playing Android's part: starts the app as Android would and drives its screens from standard input.
//
// Usage: dotnet AndroidHost.dll --app DIR --data DIR [--assembly FILE] [--settle MS]
//   --app   the app's output folder (its assembly, AndroidManifest.xml, Resources/, Assets/); --data the device's data folder.
//   It creates the manifest's application class, starts the MAIN/LAUNCHER activity and prints the screen; then reads
//   commands, one a line, and after each runs the UI loop until it settles (no work for MS ms, default 300) and prints
//   the screen again. IDs are id names as printed; ROW is a row number as printed.
//     tap ID [ROW]      click a view, a list row, or the view ID inside row ROW of a list
//     hold ID SECONDS   press and hold a view (touch down, wait, touch up)
//     type ID TEXT      set the text of a text field        check ID    tap a check box / switch / radio button
//     type ID ROW TEXT  set the text of the text field ID inside row ROW of a list
//     select ID ROW     choose a spinner item, list row, radio group button or pager page; `select tabs ROW` picks a tab,
//                       `select - ROW` an item of the first spinner with no id
//     enter ID [ACTION] the keyboard's Enter key (no ACTION) or action key (search, go, done, next, send) on a text field
//     menu ID           an item of the open popup menu, else of the options menu (ID: id name or title)
//     button positive|negative|neutral   a button of the top alert dialog
//     back | wait SECONDS | screen | scan TEXT (the next barcode scan) | location LAT LON | quit
//   Exits 0 on quit or end of input, 1 when the app crashes (an exception no handler took; the exception is printed).
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Android.App;
using Android.StandIn;
using Android.Views;
using Android.Widget;

namespace AndroidHost
{
    internal static class Program
    {
        private static TimeSpan settle = TimeSpan.FromMilliseconds(300);
        private static Display display;

        private static void Main(string[] args)
        {
            string app = null, data = null, assembly = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--app": app = Path.GetFullPath(args[i + 1]); break;
                    case "--data": data = Path.GetFullPath(args[i + 1]); break;
                    case "--assembly": assembly = Path.GetFullPath(args[i + 1]); break;
                    case "--settle": settle = TimeSpan.FromMilliseconds(int.Parse(args[i + 1])); break;
                }
            }
            if (app == null || data == null)
            {
                Console.Error.WriteLine("usage: AndroidHost --app DIR --data DIR [--assembly FILE] [--settle MS]");
                Environment.Exit(2);
            }
            int code;
            try
            {
                code = Run(app, data, assembly);
            }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                var crash = "!! the app crashed: " + e;
                // As on Android, an exception no handler took ends the app, after its AppDomain.UnhandledException handlers ran.
                if (e is not HostError)
                    try { ExceptionHandling.RaiseAppDomainUnhandledExceptionEvent(e); }
                    catch (Exception) { }
                Console.WriteLine(crash);
                code = 1;
            }
            Console.Out.Flush();
            Environment.Exit(code);
        }

        private static int Run(string app, string data, string assembly)
        {
            Directory.CreateDirectory(data);
            var loader = new AppLoader(app);
            loader.Load(assembly);
            Screen.AppAssembly = loader.Assembly;
            Screen.AppFolder = app;
            Screen.DataFolder = data;
            loader.ReadManifest();
            if (loader.ApplicationType == null || loader.LauncherType == null) throw new HostError("the manifest's application class or launcher activity is not in the app");
            Screen.PackageName = loader.Package ?? Screen.PackageName;
            ExternalApps.LauncherActivity = loader.LauncherType;
            Type.GetType("Microsoft.Maui.Storage.FileSystem, Microsoft.Maui.Essentials")?
                .GetProperty("AppDataDirectory", BindingFlags.Public | BindingFlags.Static)?.SetValue(null, Path.Combine(data, "files"));
            display = new Display(loader.Assembly);

            UiLoop.Attach();
            Screen.StartApplication(loader.ApplicationType);
            Screen.StartActivity(loader.LauncherType);
            Settle();
            Console.Write(display.Print());

            string line;
            while ((line = ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith('#')) continue;
                if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                var space = line.IndexOf(' ');
                var command = space < 0 ? line : line.Substring(0, space);
                var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
                if (command == "quit") return 0;
                try
                {
                    Execute(command, rest);
                }
                catch (HostError e)
                {
                    Console.WriteLine("! " + e.Message);
                    continue;
                }
                catch (Exception e) when (Android.Runtime.AndroidEnvironment.RaiseUnhandled(e))
                {
                    // An exception thrown in a tap or menu handler goes to the app's handler first, as in the UI loop.
                }
                Settle();
                Console.Write(display.Print());
            }
            return 0;
        }

        private static void Execute(string command, string rest)
        {
            var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string Arg(int i) => i < words.Length ? words[i] : throw new HostError($"{command}: argument {i + 1} is missing");
            switch (command)
            {
                case "tap":
                    if (words.Length < 2 || !int.TryParse(words[^1], out _)) { Click(display.Find(words.Length < 2 ? Arg(0) : rest)); break; }
                    Tap(Arg(0), Number(Arg(1)));
                    break;
                case "hold":
                    var held = display.Find(Arg(0));
                    var seconds = Real(Arg(1));
                    held.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down, 0, 0));
                    Pump(seconds);
                    held.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up, 0, 0));
                    break;
                case "type":
                    var inRow = words.Length > 2 && int.TryParse(words[1], out _) && TryFind(words[0]) == null;
                    var field = inRow ? display.FindInRow(words[0], Number(words[1])) : display.Find(Arg(0));
                    var text = rest.Length > words[0].Length ? rest.Substring(words[0].Length + 1) : "";
                    if (inRow) text = text.Substring(words[1].Length + 1);
                    if (field is SearchView search) { search.SetQuery(text, false); break; }
                    if (field is not TextView textView) throw new HostError($"{words[0]} is not a text field");
                    if (!textView.Enabled) throw new HostError($"{words[0]} is disabled");
                    textView.RequestFocus();
                    textView.Text = text;
                    break;
                case "check":
                    if (display.Find(Arg(0)) is not CompoundButton check) throw new HostError($"{words[0]} is not a check box");
                    Click(check);
                    break;
                case "select":
                    Select(Arg(0), Number(Arg(1)));
                    break;
                case "enter":
                    if (display.Find(Arg(0)) is not TextView editor) throw new HostError($"{words[0]} is not a text field");
                    var action = words.Length < 2 ? Android.Views.InputMethods.ImeAction.Unspecified
                        : Enum.TryParse<Android.Views.InputMethods.ImeAction>(words[1], true, out var a) ? a : throw new HostError("enter ID [search|go|done|next|send]");
                    editor.OnEditorAction(action);
                    break;
                case "menu":
                    Menu(Arg(0));
                    break;
                case "button":
                    if (Display.Shown().LastOrDefault() is not AlertDialog dialog) throw new HostError("no alert dialog on top");
                    int which = Arg(0) switch { "positive" => -1, "negative" => -2, "neutral" => -3, _ => throw new HostError("button positive|negative|neutral") };
                    Click(dialog.GetButton(which) ?? throw new HostError($"the dialog has no {words[0]} button"));
                    break;
                case "back":
                    Screen.Back();
                    break;
                case "wait":
                    Pump(Real(Arg(0)), words.Length > 1 ? words[1] : null);
                    break;
                case "screen":
                    break;
                case "scan":
                    ZXing.Mobile.MobileBarcodeScanner.NextScanText = rest;
                    break;
                case "location":
                    Screen.Location = new Android.Locations.Location("gps")
                    {
                        Latitude = Real(Arg(0)),
                        Longitude = Real(Arg(1)),
                    };
                    break;
                default:
                    throw new HostError($"unknown command {command}");
            }
        }

        private static double Real(string text) => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var x) ? x : throw new HostError($"{text} is not a number");

        private static int Number(string text) => int.TryParse(text, out var n) && n >= 0 ? n : throw new HostError($"{text} is not a row number");

        // A finger tap: the click, or for views that only listen to touches, touch down and up.
        private static void Click(View view)
        {
            if (!view.Enabled) throw new HostError($"{display.Name(view.Id) ?? view.GetType().Name} is disabled");
            if (!view.PerformClick() && view is not CompoundButton)
            {
                view.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down, 0, 0));
                view.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up, 0, 0));
            }
        }

        private static void Tap(string name, int row)
        {
            if (TryFind(name) is ViewGroup group && Display.IsList(group))
            {
                if (row >= group.ChildCount) throw new HostError($"{name} has {group.ChildCount} rows");
                if (group is AdapterView adapterView && adapterView.TapRow(row)) return;
                Click(group.GetChildAt(row));
                return;
            }
            Click(display.FindInRow(name, row));
        }

        private static View TryFind(string name)
        {
            try { return display.Find(name); }
            catch (HostError) { return null; }
        }

        private static void Select(string name, int row)
        {
            if (name == "tabs")
            {
                var bar = (Screen.CurrentActivity as AndroidX.AppCompat.App.AppCompatActivity)?.SupportActionBar;
                if (bar == null || row >= bar.TabCount) throw new HostError($"no tab {row}");
                bar.GetTabAt(row).Select();
                return;
            }
            switch (display.Find(name, v => v is AdapterView))
            {
                case AndroidX.ViewPager.Widget.ViewPager pager:
                    pager.SetCurrentItem(row, false);
                    break;
                case RadioGroup group:
                    var buttons = Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt).OfType<RadioButton>().ToList();
                    if (row >= buttons.Count) throw new HostError($"{name} has {buttons.Count} buttons");
                    buttons[row].Checked = true;
                    break;
                case AdapterView adapterView:
                    if (row >= adapterView.Count) throw new HostError($"{name} has {adapterView.Count} items");
                    adapterView.SetSelection(row);
                    break;
                default:
                    throw new HostError($"{name} has nothing to select");
            }
        }

        private static void Menu(string name)
        {
            var activity = Screen.CurrentActivity ?? throw new HostError("no activity");
            var popup = Display.Shown().LastOrDefault() as PopupMenu;
            var menu = (Android.Views.Menu)(popup?.Menu ?? activity.OptionsMenu);
            var items = menu?.Items.SelectMany(i => i.HasSubMenu ? ((Android.Views.Menu)i.SubMenu).Items.Prepend(i) : new[] { i }).ToList() ?? new List<MenuItem>();
            var item = items.FirstOrDefault(i => i.IsVisible && (display.Name(i.ItemId) == name || i.Title == name || "#" + i.ItemId == name));
            if (item == null && popup == null && name.StartsWith("android:"))
                item = (MenuItem)new Android.Views.Menu(activity).Add(0, display.Id(name), 0, name);   // android:Home, the up button
            if (item == null) throw new HostError($"no menu item {name}");
            if (!item.IsEnabled) throw new HostError($"menu item {name} is disabled");
            if (popup != null) popup.PerformItemClick(item);
            else activity.OnOptionsItemSelected(item);
        }

        // Reads the next line on another thread while the UI loop runs on: the device goes on while a person thinks.
        private static string ReadLine()
        {
            var next = Task.Run(Console.ReadLine);
            while (!next.IsCompleted) UiLoop.Pump(TimeSpan.FromMilliseconds(50), TimeSpan.Zero);
            return next.Result;
        }

        // Runs the UI loop until no work comes for the settle time (at most ten seconds).
        private static void Settle()
        {
            var end = DateTime.UtcNow.AddSeconds(10);
            while (UiLoop.Pump(settle, TimeSpan.Zero) > 0 && DateTime.UtcNow < end) { }
        }

        // Given a view's name, the wait ends once that view shows, and for a list, once it has a row.
        private static void Pump(double seconds, string until = null)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            for (TimeSpan left; (left = end - DateTime.UtcNow) > TimeSpan.Zero && (until == null || !Shows(until));)
                UiLoop.Pump(until == null ? left : TimeSpan.FromMilliseconds(Math.Min(left.TotalMilliseconds, 100)), TimeSpan.Zero);
        }

        private static bool Shows(string name) => TryFind(name) is View view && (view is not ViewGroup group || !Display.IsList(group) || group.ChildCount > 0);
    }
}
