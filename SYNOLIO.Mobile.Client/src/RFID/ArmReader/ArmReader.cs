using System;
using System.Collections.Generic;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;


namespace SYNOLIO.Mobile.Client.RFID.ArmReader
{
    /// <summary>
    /// Reader for an STX/ETX framed binary protocol. It checks a CRC-CCITT checksum, acknowledges
    /// each tag read, and answers clock requests.
    /// </summary>
    public class ArmReader : BaseReader, IRFIDReader
    {
        private string tag;
        public Action<byte[]> SendData { get; set; }
        public Action<string> TagRead { get; set; }
        private readonly IBroadcaster broadcaster;
        // keep buffer between receive calls
        // keep getting data packets to form a complete ArmReader package
        private List<byte> incomingData;
        private readonly bool normalizationFlag;

        /// <summary>
        /// This constructor uses the BaseReader default manipulation flags.
        /// </summary>
        public ArmReader(IBroadcaster broadcaster)
        {
            this.broadcaster = broadcaster;
            this.incomingData = new List<byte>();
        }
        public ArmReader(IBroadcaster broadcaster, bool doChangeFdxToBdeStandard, bool doStripLeading00, bool doReverseNibbleOrder,
                         int truncateTagToLength, bool doConvertTagToDecimal, bool doChangeNibbleBitOrder)
         : base(doChangeFdxToBdeStandard, doStripLeading00, doReverseNibbleOrder, truncateTagToLength, doConvertTagToDecimal, doChangeNibbleBitOrder)
        {
            this.broadcaster = broadcaster;
            this.incomingData = new List<byte>();
        }

        // Additional constructor that supports normalization
        public ArmReader(bool enableNormalization, IBroadcaster broadcaster, bool doChangeFdxToBdeStandard, bool doStripLeading00, bool doReverseNibbleOrder,
                         int truncateTagToLength, bool doConvertTagToDecimal, bool doChangeNibbleBitOrder)
         : base(doChangeFdxToBdeStandard, doStripLeading00, doReverseNibbleOrder, truncateTagToLength, doConvertTagToDecimal, doChangeNibbleBitOrder)
        {
            normalizationFlag = enableNormalization;
            this.broadcaster = broadcaster;
            this.incomingData = new List<byte>();
        }

        public void ProcessReceivedData(byte[] data)
        {
            // This has to be reset in between packages. 
            // If a package was missed it will screw up the next packages code if it is not reset
            // in between <STX> ... <ETX>
            if (data.Length == 1 && data[0] == 0x02) 
            {
                incomingData = new List<byte>();
                incomingData.Add(data[0]); 
            }
            else if (data.Length > 5 && data[0] == 0x02 && data[data.Length - 1] == 0x03)
            {
                incomingData = new List<byte>();
                for (int i = 0; i < data.Length; i++)
                {
                    incomingData.Add(data[i]);
                }
            }
            else
            {
                for (int i = 0; i < data.Length; i++)
                {
                    incomingData.Add(data[i]);
                }
            }

            // packet has to be a minimum of 10 bytes, start with STX and end with ETX
            if ((incomingData.Count >= 10) 
                && incomingData[0] == 0x02 
                && incomingData[incomingData.Count - 1] == 0x03)
            {
                // ArmReader packet found
                // copy the packet to a safe place so the incomingData buffer can be cleared out
                byte[] packageData = new byte[incomingData.Count];
                for (int i = 0; i < incomingData.Count; i++)
                {
                    packageData[i] = incomingData[i];
                }

                // Clear data waiting to be processed for next scan of tag
                incomingData = new List<byte>();

                // prepare checksum input data
                byte[] crc = new byte[4];
                // incoming data has the format:
                // STX {CMD} {Status} {PackageNoHi} {PackageNoLow} {Data} {Checksum} ETX
                // the checksum is 4 characters long
                // 1) copying the 4 checksum chars before the ETX to crc
                Array.Copy(packageData, packageData.Length - 5, crc, 0, 4);
                // 2) create an array to hold {CMD} {Status} {PackageNoHi} {PackageNoLow} {Data},
                //    which are used in the CRC calculation
                byte[] replyDataBuf = new byte[packageData.Length- 6];
                // 3) copying all the characters from packageData, starting 1 from the start, to replyDataBuf
                Array.Copy(packageData, 1, replyDataBuf, 0, packageData.Length- 6);
                // The checksum covers CMD through the last data byte, with STX, the checksum
                // characters and ETX left out. For a 20-byte frame that is 14 bytes starting at
                // index 1.
                ushort checksum = CRC16.CRC_ccitt(0, replyDataBuf, (ushort)replyDataBuf.Length);

                //convert the 4 character checksum in the packet to a checksum number
                // what the device sent has to equal what is calculated here
                ushort inputChecksum = 0;
                bool checksumParsed = true;
                try
                {
                    inputChecksum = Convert.ToUInt16(System.Text.Encoding.Default.GetString(crc, 0, 4), 16);
                }
                catch (Exception ex) when (ex is FormatException || ex is ArgumentException)
                {
                    checksumParsed = false;
                }

                if (checksumParsed && inputChecksum == checksum)
                {
                    // make the data readable
                    ArmReaderMessage message = new ArmReaderMessage
                    {
                        StrByte = packageData[0],
                        CmdByte = packageData[1],
                        Status = packageData[2],
                        PackageNoHi = packageData[3],
                        PackageNoLow = packageData[4],
                        EndByte = packageData[packageData.Length - 1]
                    };

                    // Commands not listed here are dropped without an acknowledgement.
                    switch (message.CmdByte)
                    {
                        case (byte)' ': //0x20
                        case (byte)'"': //0x22
                            ReadData(packageData, message);
                            break;
                        case (byte)'2': //0x32
                            SetDateTime(message);
                            break;
                    }
                }
                else
                {
                    broadcaster.Broadcast(new SYNOLIO.Mobile.Broadcast.Notification.NotificationMessage("RFID Scan Failed. Data is corrupt. Checksum does not match", null));
                }
            }
        }

        private void ReadData(byte[] buffer, ArmReaderMessage message)
        {
            // The data is everything between the five header bytes and the final five bytes, which
            // hold the checksum and ETX.
            message.Data = new byte[buffer.Length - 10];
            for (int i = 5; i < buffer.Length - 5; i++)
            {
                message.Data[i - 5] = buffer[i];
            }

            // Takes the 16 characters after the first "R". When there is no "R", IndexOf returns
            // -1 and the search starts at index 0. Fewer than 16 characters gives no tag, but the
            // frame is still acknowledged.
            if (message.Tag.Substring(message.Tag.IndexOf("R") + 1).Length < 16)
            {
                tag = null;
            }
            else
            {
                tag = message.Tag.Substring(message.Tag.IndexOf("R") + 1, 16);
                tag = this.ReformatTag(tag);
            }

            // The acknowledgement is sent before TagRead runs, so an exception in the handler does
            // not stop the reader from receiving its acknowledgement.
            SendAck(message);

            if (tag != null)
            {
                if (TagRead != null)
                {
                    TagRead(tag);
                }
            }
        }
        /*
        * Acknowledgement msg:
        * STX + CMD + STA + PackgeNo_H + PackgeNo_L + ETX
        */
        private void SendAck(ArmReaderMessage message)
        {
            ArmReaderMessage ackMessage = new ArmReaderMessage
            {
                StrByte = message.StrByte,
                CmdByte = message.CmdByte,
                Status = 6,
                PackageNoHi = message.PackageNoHi,
                PackageNoLow = message.PackageNoLow,
                EndByte = message.EndByte
            };

            if (SendData != null)
            {
                SendData(ackMessage.Message);
            }
        }

        /// <summary>
        /// Fields are not zero-padded, so 2021-09-05 is sent as "D202195". The bytes between STX
        /// and ETX are placed inside the Data payload. The result is always true.
        /// </summary>
        private bool SetDateTime(ArmReaderMessage message)
        {
            try
            {
                
                List<byte> bytes = new List<byte>();

                string strDate = "D" +
                    DateTime.Now.Year.ToString() +
                    DateTime.Now.Month.ToString() +
                    DateTime.Now.Day.ToString();

                //2021 9 15
                foreach (Char i in strDate)
                {
                    foreach (Byte b in System.Text.Encoding.ASCII.GetBytes(i.ToString()))
                    {
                        bytes.Add(b);
                    }
                }

                string strTime = "T" +
                    DateTime.Now.Hour.ToString() +
                    DateTime.Now.Minute.ToString() +
                    DateTime.Now.Second.ToString();

                //15 54 44
                foreach (Char i in strTime)
                {
                    foreach (Byte b in System.Text.Encoding.ASCII.GetBytes(i.ToString()))
                    {
                        bytes.Add(b);
                    }
                }

                // STX {CMD} {Status} {PackageNoHi} {PackageNoLow} {Data} {Checksum} ETX
                bytes.Insert(0, message.StrByte);
                bytes.Add(message.EndByte);

                ArmReaderMessage ackMessage = new ArmReaderMessage
                {
                    StrByte = message.StrByte,
                    CmdByte = 0x32,
                    Status = 6,
                    PackageNoHi = message.PackageNoHi,
                    PackageNoLow = message.PackageNoLow,
                    Data = bytes.ToArray(),
                    EndByte = message.EndByte
                };

                if (SendData != null)
                {
                    SendData(ackMessage.Message);
                }
            }
            catch (Exception)
            {
                //do not rethrow exception here causes the app to crash
            }
            return true;
        }
        /// <summary>
        /// Hides the base overload. Arm tags always skip their first four characters.
        /// </summary>
        private string ReformatTag(string manDataReceivedString)
        {
            return ReformatTag(manDataReceivedString, true);
        }
        protected override bool IsNormalizationEnabled()
        {
            return normalizationFlag;
        }
    }
}
