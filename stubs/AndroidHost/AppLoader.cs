// Stand-in host playing Android's part: loads the app's assembly with its dependencies and reads its AndroidManifest.xml.
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using System.Text.Json;
using System.Xml.Linq;

namespace AndroidHost
{
    internal sealed class AppLoader
    {
        private static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
        private readonly string folder;
        private readonly Dictionary<string, string> managed = new(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, (string Path, int Rank)> native = new(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Type> javaNames = new(StringComparer.OrdinalIgnoreCase);

        public AppLoader(string folder) { this.folder = folder; }

        public Assembly Assembly { get; private set; }
        public string Package { get; private set; }
        public Type ApplicationType { get; private set; }
        public Type LauncherType { get; private set; }

        // The app is the assembly named by the one *.deps.json in its folder (its own build output).
        public void Load(string assemblyFile)
        {
            var deps = Directory.GetFiles(folder, "*.deps.json");
            assemblyFile ??= deps.Length == 1 ? deps[0].Substring(0, deps[0].Length - ".deps.json".Length) + ".dll"
                : Path.Combine(folder, "SYNOLIO.Mobile.GarvoTra.Client.Android.dll");
            var depsFile = Path.ChangeExtension(assemblyFile, null) + ".deps.json";
            if (File.Exists(depsFile)) ReadDeps(depsFile);
            // Assemblies and native libraries are resolved from the build folder, the deps file
            // and the NuGet cache, where a device loads them from the app's APK.
            AssemblyLoadContext.Default.Resolving += (context, name) =>
            {
                var path = Path.Combine(folder, name.Name + ".dll");
                if (!File.Exists(path) && !managed.TryGetValue(name.Name, out path)) return null;
                return File.Exists(path) ? context.LoadFromAssemblyPath(path) : null;
            };
            AssemblyLoadContext.Default.ResolvingUnmanagedDll += (assembly, name) =>
            {
                var key = Path.GetFileNameWithoutExtension(name);
                if (!native.TryGetValue(key, out var entry) && !native.TryGetValue("lib" + key, out entry)) return IntPtr.Zero;
                return NativeLibrary.Load(entry.Path);
            };
            Assembly = AssemblyLoadContext.Default.LoadFromAssemblyPath(Path.GetFullPath(assemblyFile));
        }

        // Package assets listed in the deps file: from the app folder when copied there, else from the NuGet cache.
        private void ReadDeps(string depsFile)
        {
            var arch = RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant();
            var rids = new List<string> { RuntimeInformation.RuntimeIdentifier, "linux-" + arch, "linux", "unix-" + arch, "unix" };
            var cache = Environment.GetEnvironmentVariable("NUGET_PACKAGES")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".nuget", "packages");
            using var doc = JsonDocument.Parse(File.ReadAllText(depsFile));
            var libraries = doc.RootElement.GetProperty("libraries");
            foreach (var target in doc.RootElement.GetProperty("targets").EnumerateObject().First().Value.EnumerateObject())
            {
                if (!libraries.TryGetProperty(target.Name, out var library) || library.GetProperty("type").GetString() != "package") continue;
                var root = Path.Combine(cache, library.TryGetProperty("path", out var p) ? p.GetString() : target.Name.ToLowerInvariant());
                string Locate(string asset) => File.Exists(Path.Combine(folder, asset)) ? Path.Combine(folder, asset) : Path.Combine(root, asset);
                if (target.Value.TryGetProperty("runtime", out var runtime))
                    foreach (var asset in runtime.EnumerateObject()) managed.TryAdd(Path.GetFileNameWithoutExtension(asset.Name), Locate(asset.Name));
                if (!target.Value.TryGetProperty("runtimeTargets", out var targets)) continue;
                foreach (var asset in targets.EnumerateObject())
                {
                    // A lower rank wins for native assets. On a 64-bit x86 Linux machine, a
                    // library listed both for linux-x64 and for unix keeps the linux-x64 file,
                    // since unix ranks 4.
                    var rank = rids.IndexOf(asset.Value.GetProperty("rid").GetString());
                    if (rank < 0) continue;
                    var name = Path.GetFileNameWithoutExtension(asset.Name);
                    if (asset.Value.GetProperty("assetType").GetString() == "runtime") managed[name] = Locate(asset.Name);
                    else if (!native.TryGetValue(name, out var old) || rank < old.Rank) native[name] = (Locate(asset.Name), rank);
                }
            }
        }

        // Package, application class and the MAIN/LAUNCHER activity; prints the manifest classes it cannot find.
        public void ReadManifest()
        {
            var manifest = XDocument.Load(Path.Combine(folder, "AndroidManifest.xml")).Root;
            Package = (string)manifest.Attribute("package");
            IndexJavaNames();
            var application = manifest.Element("application");
            var appName = (string)application?.Attribute(A + "name");
            ApplicationType = appName == null ? typeof(Android.App.Application) : Find(appName);
            foreach (var component in application?.Elements() ?? Enumerable.Empty<XElement>())
            {
                var type = Find((string)component.Attribute(A + "name"));
                if (type == null) Console.WriteLine($"! manifest: no class for {component.Name.LocalName} {(string)component.Attribute(A + "name")}");
                var filters = component.Elements("intent-filter");
                // Only the first activity with both MAIN and LAUNCHER is kept, where a device's
                // launcher lists every such activity.
                if (component.Name.LocalName == "activity" && LauncherType == null
                    && filters.Any(f => f.Elements("action").Any(e => (string)e.Attribute(A + "name") == "android.intent.action.MAIN")
                                     && f.Elements("category").Any(e => (string)e.Attribute(A + "name") == "android.intent.category.LAUNCHER")))
                    LauncherType = type;
            }
        }

        // Java names as the manifest writes them: the Name of [Activity]/[Application]/[Service]/[BroadcastReceiver]/[Register],
        // else the lower-cased namespace and the class name.
        private void IndexJavaNames()
        {
            Type[] types;
            try { types = Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            types = types.Where(t => t.IsClass && !t.IsAbstract && typeof(Java.Lang.Object).IsAssignableFrom(t)).ToArray();
            foreach (var type in types)
            {
                foreach (var attribute in type.GetCustomAttributesData().Where(a => a.AttributeType.Namespace is "Android.App" or "Android.Content" or "Android.Runtime"))
                {
                    var name = attribute.NamedArguments.Where(a => a.MemberName == "Name").Select(a => a.TypedValue.Value as string).FirstOrDefault()
                        ?? (attribute.AttributeType == typeof(Android.Runtime.RegisterAttribute) ? attribute.ConstructorArguments[0].Value as string : null);
                    if (name != null) javaNames.TryAdd(name.Replace('/', '.'), type);
                }
            }
            foreach (var type in types)
            {
                var name = type.Name;
                for (var outer = type.DeclaringType; outer != null; outer = outer.DeclaringType) name = outer.Name + "_" + name;
                javaNames.TryAdd((type.Namespace == null ? "" : type.Namespace.ToLowerInvariant() + ".") + name, type);
            }
        }

        private Type Find(string javaName)
        {
            if (javaName == null) return null;
            if (javaName.StartsWith(".")) javaName = Package + javaName;
            else if (!javaName.Contains('.')) javaName = Package + "." + javaName;
            return javaNames.TryGetValue(javaName, out var type) ? type : null;
        }
    }
}
