// Stand-in of Mono.Android (.NET for Android): the Java.IO, Java.Nio and Java.Util types the app uses.
using System;
using Android.Runtime;

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        /// <summary>
        /// Made absolute at once; Java's File keeps a relative path as given and resolves it only
        /// in AbsolutePath.
        /// </summary>
        public File(string path) { Path = System.IO.Path.GetFullPath(path); }
        public File(string parent, string child) : this(System.IO.Path.Combine(parent ?? string.Empty, child)) { }
        public File(File parent, string child) : this(parent?.Path, child) { }

        public string Path { get; }
        public string AbsolutePath => Path;
        public string Name => System.IO.Path.GetFileName(Path);
        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
        public bool IsDirectory => System.IO.Directory.Exists(Path);
        public long TotalSpace => new System.IO.DriveInfo(System.IO.Path.GetPathRoot(Path)).TotalSize;
        public long FreeSpace => new System.IO.DriveInfo(System.IO.Path.GetPathRoot(Path)).AvailableFreeSpace;

        public bool Delete()
        {
            if (System.IO.File.Exists(Path)) { System.IO.File.Delete(Path); return true; }
            // A non-empty directory throws IOException here, whereas Java's delete returns false.
            if (System.IO.Directory.Exists(Path)) { System.IO.Directory.Delete(Path); return true; }
            return false;
        }

        public void DeleteOnExit() => AppDomain.CurrentDomain.ProcessExit += (s, e) => Delete();

        public bool Mkdirs()
        {
            if (System.IO.Directory.Exists(Path)) return false;
            System.IO.Directory.CreateDirectory(Path);
            return true;
        }

        public Java.Nio.FileNio.IPath ToPath() => new Java.Nio.FileNio.FilePath(Path);

        /// <summary>
        /// No prefix check here; Java throws IllegalArgumentException for a prefix shorter than
        /// three characters.
        /// </summary>
        public static File CreateTempFile(string prefix, string suffix, File directory)
        {
            var dir = directory?.Path ?? System.IO.Path.GetTempPath();
            System.IO.Directory.CreateDirectory(dir);
            var path = System.IO.Path.Combine(dir, prefix + Guid.NewGuid().ToString("N") + (suffix ?? ".tmp"));
            System.IO.File.WriteAllBytes(path, Array.Empty<byte>());
            return new File(path);
        }

        public override string ToString() => Path;
    }

    public class FileOutputStream : Java.Lang.Object
    {
        private readonly System.IO.FileStream stream;

        public FileOutputStream(File file) { stream = new System.IO.FileStream(file.Path, System.IO.FileMode.Create); }
        public FileOutputStream(string path) : this(new File(path)) { }

        public void Write(byte[] buffer) => stream.Write(buffer, 0, buffer.Length);
        public void Close() => stream.Dispose();

        protected override void Dispose(bool disposing)
        {
            if (disposing) stream.Dispose();
        }
    }

    public class RandomAccessFile : Java.Lang.Object
    {
        private readonly System.IO.StreamReader reader;

        /// <summary>
        /// The mode is ignored and the file is only read, so it must already exist; in Java, "rw"
        /// creates the file.
        /// </summary>
        public RandomAccessFile(string path, string mode) { reader = new System.IO.StreamReader(path); }

        public string ReadLine() => reader.ReadLine();
        public void Close() => reader.Dispose();

        protected override void Dispose(bool disposing)
        {
            if (disposing) reader.Dispose();
        }
    }
}

namespace Java.Nio.FileNio
{
    public interface IPath : IJavaObject
    {
    }

    internal sealed class FilePath : Java.Lang.Object, IPath
    {
        public FilePath(string path) { Value = path; }
        public string Value { get; }
        public override string ToString() => Value;
    }

    public static class Files
    {
        /// <summary>
        /// The options are ignored, so an existing target always throws. Missing parent folders are
        /// created, where Java throws NoSuchFileException.
        /// </summary>
        public static IPath Copy(IPath source, IPath target, params Java.Lang.Object[] options)
        {
            var to = ((FilePath)target).Value;
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(to));
            System.IO.File.Copy(((FilePath)source).Value, to, false);
            return target;
        }
    }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        public Locale(string language) : this(language, string.Empty) { }
        public Locale(string language, string country) { Language = language; Country = country; }

        public string Language { get; }
        public string Country { get; }

        /// <summary>
        /// The country is left empty; Java's default locale also carries it.
        /// </summary>
        public static Locale Default => new Locale(System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName);

        public override string ToString() => string.IsNullOrEmpty(Country) ? Language : Language + "_" + Country;
    }

    public sealed class UUID : Java.Lang.Object
    {
        private readonly Guid value;

        private UUID(Guid value) { this.value = value; }

        public static UUID FromString(string name) => new UUID(Guid.Parse(name));

        public override string ToString() => value.ToString();
    }
}
