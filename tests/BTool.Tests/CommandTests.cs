/*
 * Follows commands from a Send call to the port bytes and checks the pieces around that path.
 * Packets on the wire start with a 4-byte header: type, opcode LSB first, and payload length. The
 * tests cover the header builder, the text-to-bytes converters, where several commands place their
 * fields, refusal of malformed addresses, and how the receive side splits and joins incoming bytes
 * into packets. Sends go through the window's transmit thread, so checks that read the port poll
 * with WaitFor.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace BTool.Tests
{
    [Collection("UI")]
    public class CommandTests
    {
        [Fact]
        public void SentCommandReachesThePortAsOnePacket()
        {
            FakePort port = new FakePort();
            Forms.DeviceForm devForm = new Forms.DeviceForm("test", port);
            try
            {
                devForm.HCIExt_SetTxPowerCmd.txPower = HCICmds.HCIExt.TxPower.ZerodBm;
                Assert.True(devForm.sendCmds.Send(devForm.HCIExt_SetTxPowerCmd));
                // Type 0x01, opcode 0xFC01 LSB first, payload length 1, then the transmit power
                // byte.
                byte[] expected = { 0x01, 0x01, 0xFC, 0x01, (byte)HCICmds.HCIExt.TxPower.ZerodBm };
                Assert.True(TestSupport.WaitFor(() => port.Written().Length >= expected.Length));
                Assert.Equal(expected, port.Written());
            }
            finally
            {
                devForm.Close();
            }
        }

        [Fact]
        public void HeaderCarriesTypeOpcodeAndLength()
        {
            List<byte> data = new List<byte> { 0xAA, 0xBB, 0xCC };
            int index = 0;
            // LoadMsgHeader inserts the header before the three payload bytes; index ends at 4,
            // just past the header.
            Assert.True(new DeviceFormUtils().LoadMsgHeader(ref data, ref index, 0x01, 0xFD8A));
            Assert.Equal(new byte[] { 0x01, 0x8A, 0xFD, 0x03, 0xAA, 0xBB, 0xCC }, data.ToArray());
            Assert.Equal(4, index);

            // A 256-byte payload cannot be stated in the one-byte length field, so the header is
            // refused.
            List<byte> tooLong = Enumerable.Repeat((byte)0, 256).ToList();
            index = 0;
            Assert.False(new DeviceFormUtils().LoadMsgHeader(ref tooLong, ref index, 0x01, 0xFD8A));
        }

        [Fact]
        public void TextIsTurnedIntoBytesInItsOrder()
        {
            DeviceFormUtils utils = new DeviceFormUtils();
            // An address is reversed to LSB first, so "11:22:33:44:55:66" becomes 66 55 44 33 22
            // 11.
            Assert.Equal(new byte[] { 0x66, 0x55, 0x44, 0x33, 0x22, 0x11 }, utils.String2BDA_LSBMSB("11:22:33:44:55:66"));
            // Spaces, colons and a "0x" prefix are all accepted between hex bytes, and the byte
            // order is kept.
            Assert.Equal(new byte[] { 0x01, 0x02, 0xFF }, utils.String2Bytes_LSBMSB("01 0x02:FF", 16));
            Assert.Equal(new ushort[] { 0x0001, 0x1234 }, utils.String2UInt16_LSBMSB("0x0001;0x1234", 16));
            // With CharRadix each character becomes its own character code.
            Assert.Equal(new byte[] { (byte)'1', (byte)'2' }, utils.String2Bytes_LSBMSB("12", DeviceFormUtils.CharRadix));
            // Each case returns null: GG is not hex, 0x100 does not fit in a byte, and 0x10000
            // does not fit in a ushort.
            Assert.Null(utils.String2BDA_LSBMSB("11:22:GG"));
            Assert.Null(utils.String2Bytes_LSBMSB("100", 16));
            Assert.Null(utils.String2UInt16_LSBMSB("0x10000", 16));
        }

        // Sends and returns the packet once all of it is written.
        private static byte[] SentPacket(FakePort port, System.Func<bool> send)
        {
            // Remembers how much was already written so packets from earlier sends are skipped.
            int start = port.Written().Length;
            Assert.True(send());
            // Waits until more than the 4 header bytes are present, then until the total equals
            // the header plus the length byte at offset 3; a 6-byte payload needs start + 10
            // bytes.
            Assert.True(TestSupport.WaitFor(() => port.Written().Length > start + 4 && port.Written().Length == start + 4 + port.Written()[start + 3]));
            return port.Written().Skip(start).ToArray();
        }

        [Fact]
        public void FieldsGoWhereTheInterfacePutsThem()
        {
            FakePort port = new FakePort();
            Forms.DeviceForm devForm = new Forms.DeviceForm("test", port);
            try
            {
                devForm.GAP_Authenticate.secReq_keyDist = 0x11;
                devForm.GAP_Authenticate.pairReq_keyDist = 0x22;
                byte[] packet = SentPacket(port, () => devForm.sendCmds.Send(devForm.GAP_Authenticate));
                // pairReq_keyDist ends the packet and secReq_keyDist sits seven bytes from the
                // end.
                Assert.Equal(0x22, packet[packet.Length - 1]);
                Assert.Equal(0x11, packet[packet.Length - 7]);

                // connection handle, attribute handle, value
                devForm.GATT_WriteCharDesc.connHandle = 0x0000;
                devForm.GATT_WriteCharDesc.handle = 0x0123;
                devForm.GATT_WriteCharDesc.value = "01:00";
                // Skip(4) drops the header; the handle 0x0123 is written as 23 01 and the value
                // text as 01 00.
                Assert.Equal(new byte[] { 0x00, 0x00, 0x23, 0x01, 0x01, 0x00 }, SentPacket(port, () => devForm.sendCmds.Send(devForm.GATT_WriteCharDesc)).Skip(4));

                // the sync CTE types end the packet, "no AoA" in bit 0
                devForm.GapScan_PeriodicAdvCreateSync.syncTypeDoNotSyncAoaCte = HCICmds.EnableDisable.Enable;
                Assert.Equal(0x01, SentPacket(port, () => devForm.sendCmds.Send(devForm.GapScan_PeriodicAdvCreateSync)).Last());
            }
            finally
            {
                devForm.Close();
            }
        }

        [Fact]
        public void BadAddressSendsNothing()
        {
            FakePort port = new FakePort();
            Forms.DeviceForm devForm = new Forms.DeviceForm("test", port);
            try
            {
                // "11:22:XX" has both bad digits and too few bytes; Send shows one message box and
                // returns false.
                devForm.HCIExt_SetBDADDRCmd.bleDevAddr = "11:22:XX";
                bool sent = true;
                Assert.Equal(1, TestSupport.ClosingMsgBoxes(() => sent = devForm.sendCmds.Send(devForm.HCIExt_SetBDADDRCmd)));
                Assert.False(sent);
                // With the peer address parameter selected, a two-byte address is refused in the
                // same way.
                devForm.GapAdv_setParam.paramId = HCICmds.GAP.AdvParamId.GAP_ADV_PARAM_PEER_ADDRESS;
                devForm.GapAdv_setParam.peerAddress = "11:22";
                Assert.Equal(1, TestSupport.ClosingMsgBoxes(() => sent = devForm.sendCmds.Send(devForm.GapAdv_setParam)));
                Assert.False(sent);
                // Neither refused command reached the queue or the port.
                Assert.Equal(0, devForm.threadMgr.txDataOut.dataQ.Count);
                Assert.Empty(port.Written());
            }
            finally
            {
                devForm.Close();
            }
        }

        [Fact]
        public void ReceiveSideFramesSplitAndJoinedPackets()
        {
            // Only Frame is used here, so the receiver is built without its two constructor
            // arguments.
            RxDataInThread rx = new RxDataInThread(null, null);
            byte[] complete = { 0x04, 0x0E, 0x04, 0x01, 0x03, 0x0C, 0x00 };
            byte[] status = { 0x04, 0xFF, 0x06, 0x7F, 0x06, 0x00, 0x01, 0xFC, 0x00 };

            // Four bytes of a seven-byte event give no packet; they are held until the rest
            // arrives.
            Assert.Empty(rx.Frame(complete.Take(4).ToArray(), 4));
            // The rest of the first event, a lone 0x00, then a whole second event in one read; the
            // assertions expect exactly two packets from it.
            byte[] rest = complete.Skip(4).Concat(new byte[] { 0x00 }).Concat(status).ToArray();
            List<RxDataIn> packets = rx.Frame(rest, rest.Length);

            Assert.Equal(2, packets.Count);
            Assert.Equal(0x000E, packets[0].eventOpCode);
            // A command complete event takes its command opcode from parameter bytes 1 and 2: 03
            // 0C gives 0x0C03.
            Assert.Equal(0x0C03, packets[0].cmdOpCode);
            Assert.Equal(new byte[] { 0x01, 0x03, 0x0C, 0x00 }, packets[0].data);
            // A vendor event takes its event opcode from its first two parameter bytes, 7F 06
            // gives 0x067F, and length is the parameter length byte, 6.
            Assert.Equal(0x067F, packets[1].eventOpCode);
            Assert.Equal(0xFC01, packets[1].cmdOpCode);
            Assert.Equal(6, packets[1].length);
        }
    }
}
