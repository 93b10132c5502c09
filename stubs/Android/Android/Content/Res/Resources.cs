// Stand-in of Mono.Android (.NET for Android): Android.Content.Res, read from the app's Resources/ and Assets/ folders.
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.StandIn;
using Android.Util;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { Density = 1f, WidthPixels = 1280, HeightPixels = 800 };

        public Configuration Configuration { get; } = new Configuration();

        public string GetString(int id) => ResourceTable.GetString(id);

        public string GetString(int id, params Java.Lang.Object[] formatArgs) => JavaFormat.Format(GetString(id), formatArgs);

        public string[] GetStringArray(int id) => ResourceTable.GetStringArray(id);

        public Color GetColor(int id) => new Color(ResourceTable.GetColor(id));

        public Color GetColor(int id, Theme theme) => GetColor(id);

        public Drawable GetDrawable(int id) => new Drawable { ResourceId = id };

        public Drawable GetDrawable(int id, Theme theme) => GetDrawable(id);

        /// <summary>
        /// defPackage is ignored in this stub, whereas Android looks the name up in that package.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage) => ResourceTable.GetIdentifier(defType, name);

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string name) : base(name) { }
        }

        public class Theme : Java.Lang.Object
        {
            internal static readonly Theme Instance = new Theme();

            public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray(set, attrs);
        }
    }

    public class TypedArray : Java.Lang.Object
    {
        private readonly IAttributeSet set;
        private readonly int[] attrs;

        internal TypedArray(IAttributeSet set, int[] attrs)
        {
            this.set = set;
            this.attrs = attrs;
        }

        private string Raw(int index) => set?.GetAttributeValue(null, ResourceTable.GetName(attrs[index]));

        public string GetString(int index) => ResourceTable.ResolveText(Raw(index));
        public string GetText(int index) => Raw(index) == null ? null : GetString(index);
        public Java.Lang.ICharSequence GetTextFormatted(int index) => Raw(index) == null ? null : new Java.Lang.String(GetString(index));
        public bool GetBoolean(int index, bool defValue) => bool.TryParse(Raw(index), out var b) ? b : defValue;
        public Android.Graphics.Color GetColor(int index, int defValue) => new Android.Graphics.Color(Raw(index) == null ? defValue : ResourceTable.ResolveColor(Raw(index)));

        public Drawable GetDrawable(int index)
        {
            var raw = Raw(index);
            return raw == null ? null : new Drawable { ResourceId = ResourceTable.ResolveReference(raw) };
        }

        /// <summary>
        /// Does nothing in this stub; on Android, calling the array after Recycle throws.
        /// </summary>
        public void Recycle() { }
    }

    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2,
    }

    [Flags]
    public enum ScreenLayout
    {
        SizeSmall = 1,
        SizeNormal = 2,
        SizeLarge = 3,
        SizeXlarge = 4,
        SizeMask = 15,
    }

    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; } = Orientation.Landscape;
        public ScreenLayout ScreenLayout { get; set; } = ScreenLayout.SizeLarge;
        public int ScreenWidthDp { get; set; } = 1280;
        public Java.Util.Locale Locale { get; set; } = new Java.Util.Locale("en", "GB");
    }

    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();

        public System.IO.Stream Open(string fileName) => System.IO.File.OpenRead(System.IO.Path.Combine(Screen.AppFolder, "Assets", fileName));
    }
}
