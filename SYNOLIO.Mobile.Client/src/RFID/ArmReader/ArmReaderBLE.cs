using System;
using SYNOLIO.Mobile.Client.Broadcast.Bluetooth;
using SYNOLIO.Mobile.Client.Controller;


namespace SYNOLIO.Mobile.Client.RFID.ArmReader
{
    // Arm reader on a Bluetooth LE serial link: replies to the reader go out over the open Bluetooth connection.
    public class ArmReaderBLE : ArmReader
    {
        public ArmReaderBLE(bool enableNormalization, IController owner, bool doChangeFdxToBdeStandard, bool doStripLeading00, bool doReverseNibbleOrder,
                            int truncateTagToLength, bool doConvertTagToDecimal, bool doChangeNibbleBitOrder)
         : base(enableNormalization, owner, doChangeFdxToBdeStandard, doStripLeading00, doReverseNibbleOrder, truncateTagToLength, doConvertTagToDecimal, doChangeNibbleBitOrder)
        {
            SendData = data => owner.Broadcast(new BluetoothWriteMessage(owner, data, null));
        }
    }
}
