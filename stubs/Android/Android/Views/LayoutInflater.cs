// Stand-in of Mono.Android (.NET for Android): Android.Views.LayoutInflater, building views from the app's
// Resources/layout/NAME.xml (or another folder's XML resource).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.StandIn;
using Android.Util;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        // Set by the fragment support: makes the view of a <fragment> element (class name, attributes, parent).
        internal static Func<Context, string, IAttributeSet, ViewGroup, View> FragmentViewFactory;

        private static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        protected LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }

        /// <summary>
        /// Each call gives a new inflater, where Android returns the context's
        /// LAYOUT_INFLATER_SERVICE.
        /// </summary>
        public static LayoutInflater From(Context context) => new LayoutInflater(context);
        public static LayoutInflater FromContext(Context context) => From(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Build(resource, root);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        private View Build(int resource, ViewGroup root)
        {
            var (kind, name) = ResourceTable.Lookup(resource);
            if (name == null) throw new Android.Content.Res.Resources.NotFoundException($"Resource ID #0x{resource:x}");
            // Only SimpleListItem2 is built here; any other android: layout becomes a lone
            // TextView with id Text1, where Android inflates the framework layout.
            if (name.StartsWith("android:")) return FrameworkLayout(name.Substring(8));
            var element = LoadLayout(kind, name);
            // Android throws InflateException for a merge root without a root view and
            // attachToRoot; this stub has no such check.
            if (element.Name.LocalName == "merge")
            {
                foreach (var child in element.Elements()) AddChild(root, child);
                return root;
            }
            // The top view gets no LayoutParameters from root here, where Android sets
            // root.generateLayoutParams on it whenever root is given.
            var view = CreateView(element, root);
            view.FinishInflate();
            return view;
        }

        // Any XML resource inflates, from its own folder (layout/, drawable/, ...).
        private static XElement LoadLayout(string kind, string name)
        {
            var dir = System.IO.Path.Combine(Screen.AppFolder, "Resources", kind);
            var file = System.IO.Directory.Exists(dir)
                ? System.IO.Directory.GetFiles(dir, "*.xml").FirstOrDefault(f =>
                    string.Equals(System.IO.Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                : null;
            if (file == null) throw new InflateException($"Layout file not found: Resources/{kind}/{name}.xml");
            return XDocument.Load(file).Root;
        }

        private View CreateView(XElement element, ViewGroup parent)
        {
            var attrs = new XmlAttributeSet(element);
            var tag = element.Name.LocalName;
            View view;
            if (tag == "include")
            {
                var layout = ResourceTable.ResolveReference((string)element.Attribute("layout"));
                view = Build(layout, null);
                var id = attrs.GetAttributeValue(ResourceTable.AndroidNs, "id");
                if (id != null) view.Id = ResourceTable.ResolveReference(id);
                var visibility = attrs.GetAttributeValue(ResourceTable.AndroidNs, "visibility");
                // Only id and visibility carry over, where Android's include also applies the
                // layout_* attributes.
                if (visibility == "gone") view.Visibility = ViewStates.Gone;
                if (visibility == "invisible") view.Visibility = ViewStates.Invisible;
                return view;
            }
            if (tag == "fragment" || tag == "androidx.fragment.app.FragmentContainerView")
            {
                var className = attrs.GetAttributeValue(ResourceTable.AndroidNs, "name") ?? attrs.GetAttributeValue(null, "class");
                if (className != null && FragmentViewFactory != null) return FragmentViewFactory(Context, className, attrs, parent);
                // With no fragment factory, an empty FrameLayout stands in and no fragment is
                // created.
                view = new Android.Widget.FrameLayout(Context, attrs);
                return view;
            }
            if (tag == "view") tag = (string)element.Attribute("class");
            view = Instantiate(tag, attrs);
            if (view is ViewGroup group)
            {
                foreach (var child in element.Elements()) AddChild(group, child);
            }
            return view;
        }

        private void AddChild(ViewGroup parent, XElement element)
        {
            var name = element.Name.LocalName;
            // These elements are dropped, where Android gives focus to the parent or sets its tag.
            if (name == "requestFocus" || name == "tag") return;
            var child = CreateView(element, parent);
            if (child == parent) return;
            // As the parent's generateLayoutParams(attrs): the child gets its layout_width / layout_height.
            child.LayoutParameters ??= new ViewGroup.LayoutParams(LayoutSize(element, "layout_width"), LayoutSize(element, "layout_height"));
            if (child.Parent == null) parent.AddView(child);
            child.FinishInflate();
        }

        private static int LayoutSize(XElement element, string name)
        {
            var value = (string)element.Attribute(XName.Get(name, ResourceTable.AndroidNs));
            return value == "match_parent" || value == "fill_parent" ? ViewGroup.LayoutParams.MatchParent
                : int.TryParse(new string((value ?? "").TakeWhile(char.IsDigit).ToArray()), out var size) ? size : ViewGroup.LayoutParams.WrapContent;
        }

        private View Instantiate(string tag, IAttributeSet attrs)
        {
            var type = FindViewType(tag) ?? throw new InflateException($"Binary XML: Error inflating class {tag}");
            var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            try
            {
                if (ctor != null) return (View)ctor.Invoke(new object[] { Context, attrs });
                ctor = type.GetConstructor(new[] { typeof(Context) }) ?? throw new InflateException($"Binary XML: Error inflating class {tag}: no constructor");
                return (View)ctor.Invoke(new object[] { Context });
            }
            catch (TargetInvocationException e)
            {
                // Constructor exceptions surface unwrapped, where Android wraps them in
                // InflateException.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        internal static Type FindViewType(string tag)
        {
            lock (typeCache)
            {
                if (typeCache.TryGetValue(tag, out var cached)) return cached;
                Type found = null;
                if (!tag.Contains('.'))
                {
                    foreach (var ns in new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." })
                        found ??= typeof(View).Assembly.GetType(ns + tag);
                }
                else
                {
                    found = FindType(tag) ?? FindType(JavaToDotNet(tag));
                }
                typeCache[tag] = found;
                return found;
            }
        }

        private static Type FindType(string fullName)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var type in types)
                {
                    if (!typeof(View).IsAssignableFrom(type) || type.IsAbstract || type.IsGenericTypeDefinition) continue;
                    if (string.Equals(type.FullName, fullName, StringComparison.OrdinalIgnoreCase)) return type;
                    var register = type.GetCustomAttribute<Android.Runtime.RegisterAttribute>(false);
                    if (register != null && (register.Name == fullName || register.Name.Replace('/', '.') == fullName)) return type;
                }
            }
            return null;
        }

        // androidx.recyclerview.widget.RecyclerView -> AndroidX.RecyclerView.Widget.RecyclerView
        private static string JavaToDotNet(string name)
        {
            var parts = name.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i] == "androidx") parts[i] = "AndroidX";
                else if (parts[i].Length > 0) parts[i] = char.ToUpperInvariant(parts[i][0]) + parts[i].Substring(1);
            }
            return string.Join(".", parts);
        }

        private View FrameworkLayout(string name)
        {
            switch (name)
            {
                case "SimpleListItem2":
                    var layout = new Android.Widget.LinearLayout(Context) { Orientation = Android.Widget.Orientation.Vertical };
                    layout.AddView(new Android.Widget.TextView(Context) { Id = Android.Resource.Id.Text1 });
                    layout.AddView(new Android.Widget.TextView(Context) { Id = Android.Resource.Id.Text2 });
                    return layout;
                default:
                    return new Android.Widget.TextView(Context) { Id = Android.Resource.Id.Text1 };
            }
        }
    }

    public class InflateException : Exception
    {
        public InflateException(string message) : base(message) { }
    }

    // The attributes of one layout element, as the view constructors read them.
    internal sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        private readonly XElement element;

        public XmlAttributeSet(XElement element) { this.element = element; }

        public int AttributeCount => element.Attributes().Count();

        public string GetAttributeValue(string namespaceURI, string name)
        {
            if (name == null) return null;
            var attribute = namespaceURI == null
                ? element.Attributes().FirstOrDefault(a => a.Name.LocalName == name)
                : element.Attribute(XName.Get(name, namespaceURI));
            return attribute?.Value;
        }
    }
}
