/*
 * Turns a frame's separately set bytes into the bytes sent on the wire, and reads the data bytes
 * back as ASCII text; Message builds a fresh array on each read, so later changes to any property
 * show up in the next frame.
 */
using System.Collections.Generic;
using System.Text;

namespace SYNOLIO.Mobile.Client.RFID.ArmReader
{
    /// <summary>
    /// One frame: STX {CMD} {Status} {PackageNoHi} {PackageNoLow} {Data} {Checksum} ETX, the checksum
    /// being the CRC-CCITT of CMD through Data written as 4 hex characters.
    /// </summary>
    public class ArmReaderMessage
    {
        public byte StrByte { get; set; }
        public byte CmdByte { get; set; }
        public byte Status { get; set; }
        public byte PackageNoHi { get; set; }
        public byte PackageNoLow { get; set; }
        public byte[] Data { get; set; }
        public byte EndByte { get; set; }

        /// <summary>
        /// A null Data gives an empty tag rather than throwing.
        /// </summary>
        public string Tag => Data == null ? string.Empty : Encoding.ASCII.GetString(Data);

        public byte[] Message
        {
            get
            {
                var body = new List<byte> { CmdByte, Status, PackageNoHi, PackageNoLow };
                if (Data != null)
                {
                    body.AddRange(Data);
                }
                // The CRC starts from 0 and covers only body, so StrByte and EndByte never change
                // it.
                ushort checksum = CRC16.CRC_ccitt(0, body.ToArray(), (ushort)body.Count);

                var frame = new List<byte> { StrByte };
                frame.AddRange(body);
                // X4 pads with zeros in uppercase, so 0x00F0 becomes "00F0".
                frame.AddRange(Encoding.ASCII.GetBytes(checksum.ToString("X4")));
                frame.Add(EndByte);
                return frame.ToArray();
            }
        }
    }
}
