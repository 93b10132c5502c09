/*
 * Builds ASCII byte arrays in which every line ends with CR LF. Text and BlankLine emit lines as
 * given. The three justify methods split text with Wrap into lines no longer than LineLength, then
 * pad each line. PrinterWidth and CPI may be changed between calls, because LineLength is
 * recomputed from them on every use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// Formats text as lines for a Zebra printer in line-print mode. A line holds PrinterWidth (in
/// inches) times CPI characters; longer text wraps at spaces onto further lines.
/// </summary>
public class ZebraPrinter
{
    private const string NewLine = "\r\n";

    public decimal PrinterWidth { get; set; } = 4m;

    public int CPI { get; set; } = 10;

    /// <summary>
    /// The defaults give 4 x 10 = 40 characters; a fractional product is truncated, e.g. 2.5 x 7 =
    /// 17.5 gives 17.
    /// </summary>
    private int LineLength => (int)(PrinterWidth * CPI);

    public byte[] Text(string text)
    {
        return Encoding.ASCII.GetBytes(text + NewLine);
    }

    public byte[] BlankLine(int count = 1)
    {
        return Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat(NewLine, count)));
    }

    public byte[] LeftJustifyText(string text)
    {
        return Lines(text, line => line);
    }

    public byte[] CenterJustifyText(string text)
    {
        // Pads on the left by half the free space, rounded down: a 10 character line on a 40
        // character width gets 15 spaces.
        return Lines(text, line => line.PadLeft(line.Length + (LineLength - line.Length) / 2));
    }

    public byte[] RightJustifyText(string text)
    {
        // PadLeft never cuts, so a line already LineLength long is left as it is.
        return Lines(text, line => line.PadLeft(LineLength));
    }

    private byte[] Lines(string text, Func<string, string> justify)
    {
        // Null text is treated as empty, which Wrap turns into one empty line.
        return Encoding.ASCII.GetBytes(string.Concat(Wrap(text ?? string.Empty).Select(line => justify(line) + NewLine)));
    }

    private IEnumerable<string> Wrap(string text)
    {
        var line = new StringBuilder();
        foreach (var word in text.Split(' '))
        {
            var rest = word;
            // A word longer than a line first flushes the current line, then is cut into
            // full-length pieces; the shorter remainder joins the normal flow below.
            while (rest.Length > LineLength)
            {
                if (line.Length > 0)
                {
                    yield return line.ToString();
                    line.Clear();
                }

                yield return rest.Substring(0, LineLength);
                rest = rest.Substring(LineLength);
            }

            // The +1 counts the separating space: at 40 characters, a 30 character line plus a 10
            // character word needs 41, so the line is flushed first.
            if (line.Length > 0 && line.Length + 1 + rest.Length > LineLength)
            {
                yield return line.ToString();
                line.Clear();
            }

            if (line.Length > 0)
            {
                line.Append(' ');
            }

            line.Append(rest);
        }

        yield return line.ToString();
    }
}
