// Stand-in of Mono.Android (.NET for Android): Android.Views menus, read from the app's Resources/menu/NAME.xml.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.StandIn;

namespace Android.Views
{
    [Flags]
    public enum ShowAsAction
    {
        Never = 0,
        IfRoom = 1,
        Always = 2,
        WithText = 4,
        CollapseActionView = 8,
    }

    public interface IMenu : IJavaObject
    {
        IMenuItem FindItem(int id);
        void RemoveItem(int id);
        IMenuItem Add(int groupId, int itemId, int order, int titleRes);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem Add(string title);
        IMenuItem GetItem(int index);
        int Size();
        void Clear();
    }

    public interface ISubMenu : IMenu
    {
    }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        int GroupId { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        Drawable Icon { get; }
        View ActionView { get; }
        bool HasSubMenu { get; }
        ISubMenu SubMenu { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        bool IsChecked { get; }
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetIcon(Drawable icon);
        IMenuItem SetTitle(string title);
        IMenuItem SetTitle(int title);
        IMenuItem SetActionView(View view);
        IMenuItem SetActionView(int resId);
        void SetShowAsAction(ShowAsAction actionEnum);
        IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum);
    }

    // The menu the stand-in builds for an activity or popup; the host lists and taps its items.
    public class Menu : Java.Lang.Object, ISubMenu
    {
        private readonly Context context;

        public Menu(Context context) { this.context = context; }

        public List<MenuItem> Items { get; } = new List<MenuItem>();

        public IMenuItem FindItem(int id)
        {
            foreach (var item in Items)
            {
                if (item.ItemId == id) return item;
                var found = item.SubMenuItems?.FindItem(id);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Every item with the id is removed, where Android removes the first match.
        /// </summary>
        public void RemoveItem(int id) => Items.RemoveAll(i => i.ItemId == id);
        public IMenuItem Add(int groupId, int itemId, int order, int titleRes) => Add(groupId, itemId, order, context.GetString(titleRes));

        /// <summary>
        /// The order argument is ignored; items keep insertion order, where Android sorts by order.
        /// </summary>
        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem(context, groupId, itemId, title);
            Items.Add(item);
            return item;
        }

        public IMenuItem Add(string title) => Add(0, 0, 0, title);
        public IMenuItem GetItem(int index) => Items[index];
        public int Size() => Items.Count;
        public void Clear() => Items.Clear();
    }

    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        private readonly Context context;
        private string title;

        internal MenuItem(Context context, int groupId, int itemId, string title)
        {
            this.context = context;
            GroupId = groupId;
            ItemId = itemId;
            this.title = title;
        }

        public int ItemId { get; }
        public int GroupId { get; }
        public string Title => title;
        public Java.Lang.ICharSequence TitleFormatted => new Java.Lang.String(title);
        public Drawable Icon { get; private set; }
        public View ActionView { get; private set; }
        public ShowAsAction ShowAsAction { get; private set; }
        internal Menu SubMenuItems { get; set; }
        public bool HasSubMenu => SubMenuItems != null;
        public ISubMenu SubMenu => SubMenuItems;
        public bool IsVisible { get; private set; } = true;
        public bool IsEnabled { get; private set; } = true;
        public bool IsChecked { get; private set; }
        public bool IsCheckable { get; internal set; }

        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public IMenuItem SetChecked(bool @checked) { IsChecked = @checked; return this; }
        public IMenuItem SetIcon(int iconRes) { Icon = new Drawable { ResourceId = iconRes }; return this; }
        public IMenuItem SetIcon(Drawable icon) { Icon = icon; return this; }
        public IMenuItem SetTitle(string value) { title = value; return this; }
        public IMenuItem SetTitle(int value) { title = context.GetString(value); return this; }
        // As on Android, an action view without an id takes the item's.
        public IMenuItem SetActionView(View view)
        {
            if (view != null && view.Id <= 0) view.Id = ItemId;
            ActionView = view;
            return this;
        }

        public IMenuItem SetActionView(int resId) => SetActionView(LayoutInflater.From(context).Inflate(resId, null));
        public void SetShowAsAction(ShowAsAction actionEnum) => ShowAsAction = actionEnum;
        public IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum) { ShowAsAction = actionEnum; return this; }
    }

    public class MenuInflater : Java.Lang.Object
    {
        private readonly Context context;

        public MenuInflater(Context context) { this.context = context; }

        public void Inflate(int menuRes, IMenu menu)
        {
            var name = ResourceTable.GetName(menuRes) ?? throw new Android.Content.Res.Resources.NotFoundException($"Resource ID #0x{menuRes:x}");
            var dir = System.IO.Path.Combine(Screen.AppFolder, "Resources", "menu");
            var file = System.IO.Directory.Exists(dir)
                ? System.IO.Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(System.IO.Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                : null;
            if (file == null) throw new InflateException($"Menu file not found: Resources/menu/{name}.xml");
            // Only this class's Menu is accepted; any other IMenu fails the cast.
            AddItems((Menu)menu, XDocument.Load(file).Root, 0);
        }

        private void AddItems(Menu menu, XElement parent, int groupId)
        {
            XNamespace android = ResourceTable.AndroidNs;
            XNamespace app = "http://schemas.android.com/apk/res-auto";
            foreach (var element in parent.Elements())
            {
                if (element.Name.LocalName == "group")
                {
                    // Only the group's id is read; Android also applies a group's visible, enabled
                    // and checkableBehavior to its items.
                    AddItems(menu, element, ResourceTable.ResolveReference((string)element.Attribute(android + "id")));
                    continue;
                }
                if (element.Name.LocalName != "item") continue;
                var item = (MenuItem)menu.Add(groupId, ResourceTable.ResolveReference((string)element.Attribute(android + "id")), 0,
                    ResourceTable.ResolveText((string)element.Attribute(android + "title")));
                var icon = (string)element.Attribute(android + "icon");
                if (icon != null) item.SetIcon(ResourceTable.ResolveReference(icon));
                // Only literal "true" and "false" are read; resource references such as @bool are
                // ignored.
                if ((string)element.Attribute(android + "visible") == "false") item.SetVisible(false);
                if ((string)element.Attribute(android + "enabled") == "false") item.SetEnabled(false);
                if ((string)element.Attribute(android + "checkable") == "true") item.IsCheckable = true;
                if ((string)element.Attribute(android + "checked") == "true") item.SetChecked(true);
                var actionLayout = (string)element.Attribute(android + "actionLayout") ?? (string)element.Attribute(app + "actionLayout");
                if (actionLayout != null) item.SetActionView(ResourceTable.ResolveReference(actionLayout));
                var actionViewClass = (string)element.Attribute(android + "actionViewClass") ?? (string)element.Attribute(app + "actionViewClass");
                if (actionViewClass != null) item.SetActionView((View)Activator.CreateInstance(LayoutInflater.FindViewType(actionViewClass), context));
                var show = (string)element.Attribute(android + "showAsAction") ?? (string)element.Attribute(app + "showAsAction") ?? string.Empty;
                // The collapseActionView token is ignored, and unknown or empty text gives Never.
                item.SetShowAsAction((show.Contains("always") ? ShowAsAction.Always : show.Contains("ifRoom") ? ShowAsAction.IfRoom : ShowAsAction.Never)
                    | (show.Contains("withText") ? ShowAsAction.WithText : 0));
                var sub = element.Element("menu");
                if (sub != null)
                {
                    item.SubMenuItems = new Menu(context);
                    AddItems(item.SubMenuItems, sub, 0);
                }
            }
        }
    }
}
