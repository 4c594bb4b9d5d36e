/*
 * Two tests drive a DeviceForm over a FakePort. The first sends every event built from one
 * counting buffer and checks that the decoded fields reach the callbacks set on the form's
 * rspDataIn. The second checks the command packets the program writes. It expects one packet for
 * each GAP parameter id, and a full set when all messages are sent.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace BTool.Tests
{
    /// <summary>
    /// xUnit does not run tests in one collection in parallel, and these tests share
    /// Application.OpenForms and the UI message loop.
    /// </summary>
    [Collection("UI")]
    public class UnitTestModeTests
    {
        /// <summary>
        /// Range(0, 0xFF) yields 255 bytes, 0x00 through 0xFE.
        /// </summary>
        private static readonly byte[] testData = Enumerable.Range(0, 0xFF).Select(i => (byte)i).ToArray();

        /// <summary>
        /// Splits what the program wrote into command packets: 0x01, opcode, length, parameters.
        /// </summary>
        private static List<byte[]> Packets(byte[] written)
        {
            List<byte[]> packets = new List<byte[]>();
            // Each packet is 4 header bytes plus the length byte at i + 3. For example, 01 31 FE
            // 01 05 is 4 + 1 = 5 bytes, and the next packet starts right after it.
            for (int i = 0; i < written.Length; i += 4 + written[i + 3])
            {
                Assert.Equal(0x01, written[i]);
                packets.Add(written.Skip(i).Take(4 + written[i + 3]).ToArray());
            }
            return packets;
        }

        [Fact]
        public void TestEventsAreDecodedAndReachTheirHandlers()
        {
            FakePort port = new FakePort();
            Forms.DeviceForm devForm = new Forms.DeviceForm("test", port);
            try
            {
                GapEstablishLinkRsp.RspInfo link = new GapEstablishLinkRsp.RspInfo();
                AttWriteRsp.RspInfo write = new AttWriteRsp.RspInfo();
                LeSetDataLengthRsp.RspInfo dataLength = new LeSetDataLengthRsp.RspInfo();
                List<ushort> cmdStatus = new List<ushort>();
                // The callbacks are replaced so each one stores or appends what it is handed for
                // the asserts below.
                RspDataIn rspDataIn = devForm.threadMgr.rspDataIn;
                rspDataIn.gapEstablishLinkRsp.GapEstablishLinkRspCallback = info => link = info;
                rspDataIn.attWriteRsp.AttWriteRspCallback = info => write = info;
                rspDataIn.leSetDataLengthRsp.LeSetDataLengthRspCallback = info => dataLength = info;
                rspDataIn.extCmdStatus.ExtCmdStatusCallback = info => cmdStatus.Add(info.gapHciCmdStat.cmdOpCode);

                devForm.SendAllEvents(testData);

                // After its event bytes each event carries the buffer 00 01 02 ...: status 0, then fields.
                Assert.True(link.success);
                // The handle is read little-endian from bytes 08 09. The address is bytes 02 to 07
                // shown in reverse order.
                Assert.Equal(0x0908, link.gapEstablishLink.connHandle);
                Assert.Equal("07:06:05:04:03:02", devForm.connectInfoList.Single().bDA);
                Assert.True(write.success);
                // After status 00, the handle is bytes 01 02 read little-endian, so it is 0x0201.
                Assert.Equal(0x0201, write.aTT_WriteRsp.attMsgHdr.connHandle);
                Assert.True(dataLength.success);
                Assert.Equal(0x0201, dataLength.leSetDataLengthRsp.handle);
                // The order matters: one status opcode is recorded for each command-status event,
                // in the order the events arrived.
                Assert.Equal(new ushort[] { 0xFC01, 0xFD8A, 0xFE00, 0xFE31 }, cmdStatus);
            }
            finally
            {
                // Closing in finally keeps a failed test from leaving an open form that later UI
                // tests would see.
                devForm.Close();
            }
        }

        [Fact]
        public void ComplexMsgIsSentOnceForEachParamIdAndAllMsgsGoOut()
        {
            FakePort port = new FakePort();
            Forms.DeviceForm devForm = new Forms.DeviceForm("test", port);
            try
            {
                devForm.GAP_GetParamValue.paramId = HCICmds.GAP.GapParamIds.GAP_PARAM_SM_TIMEOUT;
                devForm.Send(devForm.GAP_GetParamValue);
                Assert.True(TestSupport.WaitFor(() => port.Written().Length >= 7 * 5));
                // Opcode 0xFE31 is written little-endian as 31 FE, followed by length 1 and one id
                // byte for each id from 0 to 6. Seven 5-byte packets make 35 bytes.
                Assert.Equal(Enumerable.Range(0, 7).Select(id => new byte[] { 0x01, 0x31, 0xFE, 0x01, (byte)id }), Packets(port.Written()));
                // Sending all ids still leaves the field set to the value chosen before the send.
                Assert.Equal(HCICmds.GAP.GapParamIds.GAP_PARAM_SM_TIMEOUT, devForm.GAP_GetParamValue.paramId);

                // The expected total is the seven packets already written plus cmdCount more from
                // SendAllMsgs.
                int cmdCount = typeof(Forms.DeviceForm).GetFields().Count(f => f.FieldType.Namespace.StartsWith("HCICmds")) - 1;
                // A count of 0 means no modal dialog opened during SendAllMsgs.
                Assert.Equal(0, TestSupport.ClosingMsgBoxes(() => devForm.SendAllMsgs()));
                Assert.True(TestSupport.WaitFor(() => devForm.threadMgr.txDataOut.dataQ.Count == 0 && Packets(port.Written()).Count >= 7 + cmdCount));
                // An exact match after the wait also catches any extra packet beyond the expected
                // total.
                Assert.Equal(7 + cmdCount, Packets(port.Written()).Count);
            }
            finally
            {
                devForm.Close();
            }
        }
    }
}
