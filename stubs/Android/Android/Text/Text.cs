// Stand-in of Mono.Android (.NET for Android): Android.Text.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.Runtime;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        NumberFlagDecimal = 8192,
        TextFlagCapCharacters = 4096,
        TextFlagMultiLine = 131072,
        TextVariationPassword = 128,
    }

    [Flags]
    public enum SpanTypes
    {
        ExclusiveExclusive = 33,
    }

    public static class TextUtils
    {
        public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);

        public sealed class TruncateAt : Java.Lang.Object
        {
            private readonly string name;
            private TruncateAt(string name) { this.name = name; }
            public static TruncateAt End { get; } = new TruncateAt("END");
            public static TruncateAt Marquee { get; } = new TruncateAt("MARQUEE");
            public override string ToString() => name;
        }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
        {
            Text = text;
            Start = start;
            BeforeCount = beforeCount;
            AfterCount = afterCount;
        }

        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }

    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public interface IEditable : ISpanned
    {
    }

    public interface IInputFilter : IJavaObject
    {
        Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    // Text with spans; the stand-in keeps the characters and drops the styling.
    public class SpannedString : Java.Lang.Object, ISpanned
    {
        protected string text;

        public SpannedString(string text) { this.text = text ?? string.Empty; }
        public SpannedString(Java.Lang.ICharSequence source) : this(source?.ToString()) { }

        public char CharAt(int index) => text[index];
        public int Length() => text.Length;
        public Java.Lang.ICharSequence SubSequenceFormatted(int start, int end) => new SpannedString(text.Substring(start, end - start));
        public override string ToString() => text;
        public IEnumerator<char> GetEnumerator() => text.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => text.GetEnumerator();
    }

    public class SpannableString : SpannedString
    {
        public SpannableString(string text) : base(text) { }
        public SpannableString(Java.Lang.ICharSequence source) : base(source) { }

        /// <summary>
        /// Spans are dropped here, where Android's SpannableString keeps them for display and for
        /// getSpans.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) { }
    }

    public class SpannableStringBuilder : SpannableString, IEditable
    {
        public SpannableStringBuilder() : base(string.Empty) { }
        public SpannableStringBuilder(string text) : base(text) { }

        public SpannableStringBuilder Append(string value) { text += value; return this; }
        public SpannableStringBuilder Append(Java.Lang.ICharSequence value) { text += value?.ToString(); return this; }
    }

    public static class Html
    {
        /// <summary>
        /// Only &lt;br&gt; becomes a line break and every other tag is stripped, with its
        /// formatting lost, where Android's Html.fromHtml keeps formatting such as bold and links
        /// as spans.
        /// </summary>
        public static ISpanned FromHtml(string source) =>
            new SpannedString(System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(source ?? string.Empty, "<br\\s*/?>", "\n"), "<[^>]+>", string.Empty)));
    }
}

namespace Android.Text.Style
{
    public class ForegroundColorSpan : Java.Lang.Object
    {
        public ForegroundColorSpan(Android.Graphics.Color color) { Color = color; }
        public Android.Graphics.Color Color { get; }
    }

    public class StyleSpan : Java.Lang.Object
    {
        public StyleSpan(Android.Graphics.TypefaceStyle style) { Style = style; }
        public Android.Graphics.TypefaceStyle Style { get; }
    }

    public class UnderlineSpan : Java.Lang.Object
    {
    }
}

namespace Android.Text.Format
{
    public static class DateFormat
    {
        /// <summary>
        /// Always reports 24-hour format, where Android reads the user's time-format setting and
        /// the locale.
        /// </summary>
        public static bool Is24HourFormat(Android.Content.Context context) => true;
    }
}
