// Stand-in of Mono.Android (.NET for Android): Android.Media; sounds are not played.
using System;
using Android.Content;

namespace Android.Media
{
    public enum Stream
    {
        Music = 3,
    }

    public enum Tone
    {
        DtmfD = 15,
        CdmaAnswer = 23,
    }

    public enum RingtoneType
    {
        Notification = 2,
    }

    public enum Orientation
    {
        Normal = 1,
        Rotate180 = 3,
        Rotate90 = 6,
        Rotate270 = 8,
    }

    public class ToneGenerator : Java.Lang.Object
    {
        public ToneGenerator(Stream streamType, int volume) { }
        public bool StartTone(Tone toneType, int durationMs) => true;
    }

    public class MediaPlayer : Java.Lang.Object
    {
        public static MediaPlayer Create(Context context, int resid) => new MediaPlayer();
        public event EventHandler Completion;
        // The stand-in plays no sound: it completes at once.
        public void Start() => Completion?.Invoke(this, EventArgs.Empty);
        public void Release() { }
    }

    public class Ringtone : Java.Lang.Object
    {
        public void Play() { }
    }

    public static class RingtoneManager
    {
        /// <summary>
        /// The same uri comes back for any type; Android gives a different default uri for each
        /// ringtone type.
        /// </summary>
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/notification_sound");
        public static Ringtone GetRingtone(Context context, Android.Net.Uri ringtoneUri) => new Ringtone();
    }

    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";

        public ExifInterface(string filename) { }

        // The stand-in's images carry no EXIF data.
        public int GetAttributeInt(string tag, int defaultValue) => defaultValue;
    }
}
