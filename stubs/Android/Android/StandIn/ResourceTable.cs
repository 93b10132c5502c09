// Stand-in of Mono.Android (.NET for Android): resource ids from the app's generated ResourceConstant class,
// values from Resources/values/*.xml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Android.StandIn
{
    public static class ResourceTable
    {
        public const string AndroidNs = "http://schemas.android.com/apk/res/android";

        private static readonly object gate = new object();
        private static Dictionary<int, (string Kind, string Name)> byId;
        private static Dictionary<(string, string), int> byName;
        private static Dictionary<(string, string), XElement> values;

        private static void Load()
        {
            if (byId != null) return;
            lock (gate)
            {
                if (byId != null) return;
                var ids = new Dictionary<int, (string, string)>();
                var names = new Dictionary<(string, string), int>();
                AddClass(typeof(Android.Resource), "android:", ids, names);
                var constants = FindConstantsClass();
                if (constants != null) AddClass(constants, string.Empty, ids, names);
                values = LoadValues();
                byName = names;
                byId = ids;
            }
        }

        private static Type FindConstantsClass()
        {
            const string name = "_Microsoft.Android.Resource.Designer.ResourceConstant";
            var type = Screen.AppAssembly?.GetType(name);
            if (type != null) return type;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(name);
                if (type != null) return type;
            }
            return null;
        }

        private static void AddClass(Type type, string prefix, Dictionary<int, (string, string)> ids, Dictionary<(string, string), int> names)
        {
            foreach (var nested in type.GetNestedTypes())
            {
                var kind = nested.Name.ToLowerInvariant();
                foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (field.FieldType != typeof(int)) continue;
                    var id = (int)field.GetValue(null);
                    var key = (kind, prefix + field.Name);
                    names[key] = id;
                    if (kind != "styleable") ids.TryAdd(id, key);
                }
            }
        }

        private static Dictionary<(string, string), XElement> LoadValues()
        {
            var result = new Dictionary<(string, string), XElement>();
            var dir = System.IO.Path.Combine(Screen.AppFolder, "Resources", "values");
            if (!System.IO.Directory.Exists(dir)) return result;
            foreach (var file in System.IO.Directory.GetFiles(dir, "*.xml"))
            {
                foreach (var element in XDocument.Load(file).Root.Elements())
                {
                    var name = (string)element.Attribute("name");
                    if (name == null) continue;
                    var kind = element.Name.LocalName == "item" ? (string)element.Attribute("type") : element.Name.LocalName;
                    if (kind == "string-array" || kind == "integer-array") kind = "array";
                    result[(kind, name)] = element;
                }
            }
            return result;
        }

        public static (string Kind, string Name) Lookup(int id)
        {
            Load();
            return byId.TryGetValue(id, out var entry) ? entry : (null, null);
        }

        public static string GetName(int id) => Lookup(id).Name;

        public static int GetIdentifier(string kind, string name)
        {
            Load();
            return byName.TryGetValue((kind.ToLowerInvariant(), name), out var id) ? id : 0;
        }

        private static XElement Value(int id, string kind)
        {
            var (k, name) = Lookup(id);
            if (name == null) throw new Android.Content.Res.Resources.NotFoundException($"Resource ID #0x{id:x}");
            return values.TryGetValue((kind ?? k, name), out var element) ? element : null;
        }

        public static string GetString(int id)
        {
            var (kind, name) = Lookup(id);
            // The Android string android.R.string.cancel is answered with the fixed text "Cancel"
            // here, where Android returns the device's localized text.
            if (name == "android:Cancel") return "Cancel";
            var element = Value(id, "string");
            return element == null ? name : Unescape(element.Value);
        }

        public static string[] GetStringArray(int id) =>
            Value(id, "array")?.Elements("item").Select(i => ResolveText(i.Value)).ToArray() ?? Array.Empty<string>();

        public static int GetColor(int id)
        {
            if (Lookup(id).Name == "android:Transparent") return 0;
            var element = Value(id, "color");
            // A known color id with no value entry gives opaque black (0xFF000000) here, where
            // Android returns the defined color.
            return element == null ? unchecked((int)0xFF000000) : ResolveColor(element.Value.Trim());
        }

        // Resolves "@string/x" or plain text.
        public static string ResolveText(string raw)
        {
            if (raw == null) return null;
            if (raw.StartsWith("@string/") || raw.StartsWith("@+string/"))
            {
                var id = GetIdentifier("string", raw.Substring(raw.IndexOf('/') + 1));
                return id == 0 ? raw : GetString(id);
            }
            return Unescape(raw);
        }

        // Resolves "@kind/name" (or "@+id/name") to its id; 0 when unknown.
        public static int ResolveReference(string raw)
        {
            if (raw == null || !raw.StartsWith("@")) return 0;
            var slash = raw.IndexOf('/');
            var kind = raw.Substring(1, slash - 1).TrimStart('+');
            var name = raw.Substring(slash + 1);
            if (kind.StartsWith("android:")) return GetIdentifier(kind.Substring(8), "android:" + name);
            return GetIdentifier(kind, name);
        }

        public static int ResolveColor(string raw)
        {
            if (raw.StartsWith("@")) return GetColor(ResolveReference(raw));
            return Android.Graphics.Color.ParseColor(raw).ToArgb();
        }

        private static string Unescape(string text) =>
            text.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\@", "@").Trim('"');
    }

    // Formats Java format strings (%s, %d, %1$s, %.2f) with .NET.
    public static class JavaFormat
    {
        private static readonly Regex spec = new Regex(@"%(?:(\d+)\$)?([-#+ 0,(]*)(\d+)?(?:\.(\d+))?([sSdfx%n])");

        public static string Format(string format, params object[] args)
        {
            int next = 0;
            return spec.Replace(format, m =>
            {
                var conversion = m.Groups[5].Value;
                if (conversion == "%") return "%";
                if (conversion == "n") return "\n";
                var index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
                var arg = args[index];
                var value = arg is Java.Lang.Boxed b ? b.Value : arg;
                // A .NET bool formats as "True" or "False" through the default branch, where
                // Java's %s gives "true" or "false". A negative int under x goes through Int64, so
                // -1 prints as sixteen f digits where Java prints ffffffff.
                string text = conversion switch
                {
                    "d" => Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture),
                    "f" => Convert.ToDouble(value).ToString("F" + (m.Groups[4].Success ? m.Groups[4].Value : "6"), CultureInfo.InvariantCulture),
                    "x" => Convert.ToInt64(value).ToString("x"),
                    "S" => value?.ToString().ToUpperInvariant() ?? "NULL",
                    _ => value?.ToString() ?? "null",
                };
                // Of the flags only '-' (pad right) and '0' (pad with zeros) take effect here,
                // where Java's String.format also applies '+', ' ', ',' grouping and '('.
                if (m.Groups[3].Success)
                {
                    var width = int.Parse(m.Groups[3].Value);
                    text = m.Groups[2].Value.Contains('-') ? text.PadRight(width) : text.PadLeft(width, m.Groups[2].Value.Contains('0') ? '0' : ' ');
                }
                return text;
            });
        }
    }
}
