// Stand-in of Mono.Android (.NET for Android): Android.Preferences, Android.Speech.Tts, Android.Telephony.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        private static SharedPreferences instance;

        public static ISharedPreferences GetDefaultSharedPreferences(Context context) =>
            instance ??= new SharedPreferences(System.IO.Path.Combine(Android.StandIn.Screen.DataFolder, "shared_prefs", "default.txt"));

        // Preferences kept as key=value lines in a file under the app's data folder.
        private sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences, ISharedPreferencesEditor
        {
            private readonly string path;
            private readonly Dictionary<string, string> values = new Dictionary<string, string>();

            public SharedPreferences(string path)
            {
                this.path = path;
                if (!System.IO.File.Exists(path)) return;
                foreach (var line in System.IO.File.ReadAllLines(path))
                {
                    var eq = line.IndexOf('=');
                    if (eq > 0) values[Uri.UnescapeDataString(line.Substring(0, eq))] = Uri.UnescapeDataString(line.Substring(eq + 1));
                }
            }

            /// <summary>
            /// Edit hands back the preferences object itself, so a PutString shows in GetString at
            /// once, even before Commit; on Android, edits stay in the editor until Commit or
            /// Apply.
            /// </summary>
            public ISharedPreferencesEditor Edit() => this;
            public string GetString(string key, string defValue) => values.TryGetValue(key, out var v) ? v : defValue;

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                values[key] = value;
                return this;
            }

            public bool Commit()
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
                var lines = new List<string>();
                foreach (var kv in values) lines.Add(Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value ?? string.Empty));
                System.IO.File.WriteAllLines(path, lines);
                return true;
            }
        }
    }
}

namespace Android.Speech.Tts
{
    public enum OperationResult
    {
        Error = -1,
        Success = 0,
    }

    public enum QueueMode
    {
        Flush = 0,
        Add = 1,
    }

    // Speech is printed to the console, not spoken.
    public class TextToSpeech : Java.Lang.Object
    {
        public TextToSpeech(Context context, IOnInitListener listener)
        {
            // Always reports success, posted to the UI loop; Android can report an error when no
            // speech engine starts.
            Android.StandIn.UiLoop.Post(() => listener?.OnInit(OperationResult.Success));
        }

        public OperationResult Speak(string text, QueueMode queueMode, Android.OS.Bundle @params, string utteranceId)
        {
            Console.WriteLine("[speech] " + text);
            return OperationResult.Success;
        }

        public OperationResult Speak(string text, QueueMode queueMode, IDictionary<string, string> @params) => Speak(text, queueMode, null, null);

        public int SetLanguage(Java.Util.Locale loc) => 0;
        public OperationResult Stop() => OperationResult.Success;
        public void Shutdown() { }

        public interface IOnInitListener : IJavaObject
        {
            void OnInit(OperationResult status);
        }
    }
}

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
        public string Line1Number => string.Empty;
    }
}
