/*
 * Gathers text from a TSL reader across receive calls and raises TagRead once for each "EP:" line
 * in a completed response. ProcessReceivedData decodes each chunk, restarts its buffer whenever a
 * chunk holds ".iv", and otherwise appends. Once the buffer holds an "EP:" with a ".iv" before it
 * and an "OK:" terminator after that marker, the block goes to ProcessData and the buffer is
 * emptied.
 */
using System;
using System.Text;
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.Client.RFID.TSLReader
{
    public class TSLReader : IRFIDReader
    {
        private readonly IBroadcaster broadcaster;

        private StringBuilder incomingData;
        public Action<string> TagRead { get; set; }
        public Action<byte[]> SendData { get; set; }

        public TSLReader(IBroadcaster broadcaster)
        {
            this.broadcaster = broadcaster;
            incomingData = new StringBuilder();
        }

        public void ProcessReceivedData(byte[] buffer)
        {
            var data = Encoding.Default.GetString(buffer, 0, buffer.Length);
            var startIndex = data.IndexOf(".iv");

            if (startIndex >= 0)
            {
                // Text before the ".iv" marker in this chunk, and any earlier partial response, is
                // discarded.
                incomingData = new StringBuilder(data.Substring(startIndex));
            }
            else
            {
                incomingData.Append(data);
            }

            var dataString = incomingData.ToString();
            var endIndex = dataString.IndexOf("EP:");

            if (endIndex >= 0)
            {
                // Searches backwards from the first "EP:" for the nearest ".iv" start marker.
                var startIdx = dataString.LastIndexOf(".iv", endIndex);

                if (startIdx >= 0)
                {
                    var terminatorIndex = dataString.IndexOf("OK:\r\n\r\n", startIdx);

                    if (startIdx >= 0 && terminatorIndex >= 0)
                    {
                        // The added 7 is the length of "OK:\r\n\r\n", so the block ends with its
                        // terminator; until that arrives the buffer keeps growing.
                        var dataToProcess = dataString.Substring(startIdx, terminatorIndex - startIdx + 7);
                        ProcessData(dataToProcess);
                        incomingData = new StringBuilder();
                    }
                }
            }
        }

        private void ProcessData(string data)
        {
            int startOfTag = 0;

            while (data.IndexOf("EP:") >= 0)
            {
                // Each search starts four past the previous hit, beginning at 4, which is enough
                // because the block starts with ".iv".
                startOfTag = data.IndexOf("EP:", startOfTag + 4);

                if (startOfTag >= 0)
                {
                    var lineEndIndex = data.IndexOf("\r\n", startOfTag);
                    // Skips "EP:" and the one character after it: for ".iv\r\nEP:
                    // 3000ABC\r\nOK:\r\n\r\n" the tag is "3000ABC".
                    var tag = data.Substring(startOfTag + 4, lineEndIndex - startOfTag - 4);

                    if (TagRead != null)
                    {
                        TagRead.Invoke(tag);
                    }

                    if (data.IndexOf("EP:", startOfTag + 4) < 0)
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
        }
    }
}
