// Stand-in of Mono.Android (.NET for Android): Android.Util.
using System;
using Android.Runtime;

namespace Android.Util
{
    public interface IAttributeSet : IJavaObject
    {
        int AttributeCount { get; }
        string GetAttributeValue(string namespaceURI, string name);
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 1f;
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float ScaledDensity { get; set; } = 1f;
        public float Xdpi { get; set; } = 160f;
        public float Ydpi { get; set; } = 160f;
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit switch
        {
            ComplexUnitType.Dip => value * metrics.Density,
            ComplexUnitType.Sp => value * metrics.ScaledDensity,
            _ => value,
        };
    }

    public static class Log
    {
        /// <summary>
        /// Messages go to standard error instead of logcat, and the result is always 0 rather than
        /// Android's count of bytes written.
        /// </summary>
        private static int Write(string level, string tag, string msg)
        {
            Console.Error.WriteLine($"{level}/{tag}: {msg}");
            return 0;
        }

        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        public static int Error(string tag, string msg, Exception tr) => Write("E", tag, msg + Environment.NewLine + tr);
    }
}

namespace Android.Util
{
    public class SparseBooleanArray : Java.Lang.Object
    {
        private readonly System.Collections.Generic.SortedDictionary<int, bool> values = new System.Collections.Generic.SortedDictionary<int, bool>();

        public int Size() => values.Count;
        public int KeyAt(int index) => System.Linq.Enumerable.ElementAt(values.Keys, index);
        public bool ValueAt(int index) => System.Linq.Enumerable.ElementAt(values.Values, index);
        public bool Get(int key) => values.TryGetValue(key, out var v) && v;
        public void Put(int key, bool value) => values[key] = value;
        public void Clear() => values.Clear();
    }
}
