// Stand-in of Mono.Android (.NET for Android): the Java.Lang types the app uses.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IJavaObject
    {
        public Object() { }

        public Object(IntPtr handle, JniHandleOwnership transfer) { Handle = handle; }

        public IntPtr Handle { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }

        /// <summary>
        /// Numbers and booleans wrap into the internal Boxed type, not the Java.Lang wrapper
        /// classes of .NET for Android, so casts to those classes fail.
        /// </summary>
        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(bool value) => new Boxed(value);
        public static implicit operator Object(int value) => new Boxed(value);
        public static implicit operator Object(long value) => new Boxed(value);
        public static implicit operator Object(double value) => new Boxed(value);
        public static implicit operator Object(float value) => new Boxed(value);
        public static explicit operator string(Object value) => value?.ToString();
        public static explicit operator bool(Object value) => (bool)((Boxed)value).Value;
        public static explicit operator int(Object value) => Convert.ToInt32(((Boxed)value).Value);
        public static explicit operator long(Object value) => Convert.ToInt64(((Boxed)value).Value);
        public static explicit operator double(Object value) => Convert.ToDouble(((Boxed)value).Value);
    }

    internal sealed class Boxed : Object
    {
        public Boxed(object value) { Value = value; }
        public object Value { get; }
        public override string ToString() => Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
        public override bool Equals(object obj) => obj is Boxed b && Equals(Value, b.Value);
        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
    }

    public interface ICharSequence : IJavaObject, System.Collections.Generic.IEnumerable<char>
    {
        char CharAt(int index);
        int Length();
        ICharSequence SubSequenceFormatted(int start, int end);
        string ToString();
    }

    public sealed class String : Object, ICharSequence
    {
        private readonly string value;

        public String() : this(string.Empty) { }
        public String(string value) { this.value = value ?? string.Empty; }

        public char CharAt(int index) => value[index];
        public int Length() => value.Length;
        public ICharSequence SubSequenceFormatted(int start, int end) => new String(value.Substring(start, end - start));
        public override string ToString() => value;
        public override bool Equals(object obj) => obj is String s ? s.value == value : obj is string t && t == value;
        public override int GetHashCode() => value.GetHashCode();
        public System.Collections.Generic.IEnumerator<char> GetEnumerator() => value.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => value.GetEnumerator();
    }

    public interface IRunnable : IJavaObject
    {
        void Run();
    }

    public class Thread : Object, IRunnable
    {
        private readonly Action action;
        private System.Threading.Thread thread;

        public Thread() { }
        public Thread(Action action) { this.action = action; }
        public Thread(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public string Name { get; set; }

        public virtual void Run() => action?.Invoke();

        public virtual void Start()
        {
            // Each call starts a new background thread. Java throws IllegalThreadStateException on
            // a second start, and Java threads are not daemons by default, so they keep the
            // process alive.
            thread = new System.Threading.Thread(Run) { IsBackground = true, Name = Name };
            thread.Start();
        }
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }
        public IllegalStateException(string message) : base(message) { }
    }

    public class ProcessBuilder : Object
    {
        private readonly string[] command;

        public ProcessBuilder(params string[] command) { this.command = command; }

        /// <summary>
        /// Returns nothing, where Java's start returns the Process. A failure throws
        /// System.IO.IOException, not the Java.IO.IOException of .NET for Android, and catch
        /// clauses tell the two apart.
        /// </summary>
        public void Start()
        {
            var info = new System.Diagnostics.ProcessStartInfo(command[0]) { UseShellExecute = false };
            for (int i = 1; i < command.Length; i++) info.ArgumentList.Add(command[i]);
            try
            {
                System.Diagnostics.Process.Start(info);
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                throw new System.IO.IOException(e.Message, e);
            }
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class DeprecatedAttribute : Attribute
    {
    }
}
