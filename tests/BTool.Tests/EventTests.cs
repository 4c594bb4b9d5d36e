/*
 * Checks how incoming HCI events are decoded and where they go. One test feeds bytes through a
 * FakePort and waits for a notification callback and a new entry in the connection list; the
 * others decode single packets with a standalone receiver. They cover an extension command answer,
 * packets that must stay undecoded and reach no handler, the find-info status rules, and how
 * find-info answers fill the attribute table in handle order. Event builds a plain packet: type
 * 0x04, the event code, and a one-byte parameter length.
 */
using System.Linq;
using Xunit;

namespace BTool.Tests
{
    [Collection("UI")]
    public class EventTests
    {
        private static byte[] Event(byte eventCode, params byte[] parameters)
        {
            return new byte[] { 0x04, eventCode, (byte)parameters.Length }.Concat(parameters).ToArray();
        }

        private static HCIReplies Decode(byte[] packet)
        {
            // Single throws unless framing yields exactly one packet.
            return HCIReplies.Decode(new RxDataInThread(null, null).Frame(packet, packet.Length).Single());
        }

        [Fact]
        public void EventsFromThePortReachTheirHandlerAndTheConnectionList()
        {
            FakePort port = new FakePort();
            Forms.DeviceForm devForm = new Forms.DeviceForm("test", port);
            try
            {
                AttHandleValueNotification.RspInfo rspInfo = new AttHandleValueNotification.RspInfo();
                bool fired = false;
                // The port's data is processed off the test thread, so the callback records its
                // result for the polling wait.
                devForm.threadMgr.rspDataIn.attHandleValueNotification.AttHandleValueNotificationCallback = info => { rspInfo = info; fired = true; };

                // GAP_EstablishLink: status, addrType, address (LSB first), connHandle 1, role, interval, latency, timeout, clock accuracy
                port.Feed(Event(0xFF, 0x05, 0x06, 0x00, 0x00, 0x66, 0x55, 0x44, 0x33, 0x22, 0x11, 0x01, 0x00, 0x08, 0x50, 0x00, 0x00, 0x00, 0xD0, 0x07, 0x00));
                // ATT_HandleValueNotification: status, connHandle 1, pduLen 6, handle 0x0025, value
                port.Feed(Event(0xFF, 0x1B, 0x05, 0x00, 0x01, 0x00, 0x06, 0x25, 0x00, 0x01, 0x02, 0x03, 0x04));

                Assert.True(TestSupport.WaitFor(() => fired));
                Assert.True(rspInfo.success);
                // The event code is read LSB first from the first two parameter bytes, 1B 05.
                Assert.Equal(0x051B, rspInfo.header.eventCode);
                Assert.Equal(1, rspInfo.aTT_HandleValueNotification.attMsgHdr.connHandle);
                Assert.Equal(0x0025, rspInfo.aTT_HandleValueNotification.handle);
                Assert.Equal("01:02:03:04", rspInfo.aTT_HandleValueNotification.value);
                // The established link is in the list, with its address shown MSB first.
                ConnectInfo link = devForm.connectInfoList.Single();
                Assert.Equal(1, link.handle);
                Assert.Equal("11:22:33:44:55:66", link.bDA);
            }
            finally
            {
                devForm.Close();
            }
        }

        [Fact]
        public void ExtensionCommandAnswerCarriesItsCommand()
        {
            // HCIExt_BuildRevisionDone: status, command opcode 0xFC12, then the revisions
            HCIReplies hciReplies = Decode(Event(0xFF, 0x12, 0x04, 0x00, 0x12, 0xFC, 0x34, 0x12, 0x00, 0x01));
            Assert.Equal(0x00, hciReplies.hciLeExtEvent.header.eventStatus);
            Assert.Equal(0xFC12, hciReplies.hciLeExtEvent.hciExtCmdDone.cmdOpCode);
            // data holds the bytes that follow the command opcode.
            Assert.Equal(new byte[] { 0x34, 0x12, 0x00, 0x01 }, hciReplies.hciLeExtEvent.hciExtCmdDone.data);
        }

        [Fact]
        public void ShortMalformedOrUnknownPacketsStayRaw()
        {
            byte[][] packets =
            {
                Event(0xFF, 0x05, 0x05, 0x00, 0x00, 0x00, 0x05, 0x01),                          // PDU shorter than its length
                Event(0xFF, new byte[] { 0x05, 0x05, 0x00, 0x00, 0x00, 0x13, 0x03, 0x01, 0x00 }.Concat(new byte[16]).ToArray()),  // find-info format 3
                Event(0xFF, 0x99, 0x06, 0x00),                                                  // unknown vendor event
                Event(0x3E, 0x7F, 0x00),                                                        // unknown LE subevent
                Event(0x0F, 0x00, 0x01),                                                        // command status cut short
            };
            // A fresh RspDataIn with a find-info callback checks that no malformed packet reaches
            // a handler.
            RspDataIn rspDataIn = new RspDataIn();
            bool fired = false;
            rspDataIn.attFindInfoRsp.AttFindInfoRspCallback = info => fired = true;
            foreach (byte[] packet in packets)
            {
                HCIReplies hciReplies = Decode(packet);
                // Each packet must fail the validity check and print as undecoded.
                Assert.False(new RspHandlersUtils().CheckValidResponse(hciReplies));
                Assert.EndsWith("(raw, not decoded)", hciReplies.ToString());
                rspDataIn.ProcessHciReplies(hciReplies);
            }
            Assert.False(fired);
        }

        [Theory]
        [InlineData(0x00, true, true)]
        [InlineData(0x1A, true, true)]
        [InlineData(0x17, false, false)]
        public void FindInfoStatusRules(byte status, bool expectedRetVal, bool expectedSuccess)
        {
            AttFindInfoRsp attFindInfoRsp = new AttFindInfoRsp();
            int calls = 0;
            // success starts opposite to the expected value, so the assertion proves the callback
            // wrote it.
            bool success = !expectedSuccess;
            attFindInfoRsp.AttFindInfoRspCallback = info => { calls++; success = info.success; };
            bool dataFound = false;

            // A find-info event with the given status and an empty list; in each case the callback
            // runs once and dataFound is set.
            bool retVal = attFindInfoRsp.GetATT_FindInfoRsp(Decode(Event(0xFF, 0x05, 0x05, status, 0x01, 0x00, 0x00)), ref dataFound);

            Assert.Equal(expectedRetVal, retVal);
            Assert.True(dataFound);
            Assert.Equal(1, calls);
            Assert.Equal(expectedSuccess, success);
        }

        [Fact]
        public void FindInfoFillsAttrDictInHandleOrder()
        {
            // dict is shared and guarded by the dictAccess mutex; the entry gives FFF1 a known
            // description and indent level.
            AttrUuid.dictAccess.WaitOne();
            AttrUuid.dict["FFF1"] = new AttrUuid.Data { uuid = "FFF1", uuidDesc = "Test Characteristic", indentLevel = 2 };
            AttrUuid.dictAccess.ReleaseMutex();
            AttrData attrData = new AttrData(null);

            // format 2: handle 5, UUID F000FFC1-0451-4000-B000-000000000000 (LSB first)
            Assert.True(attrData.AddReply(Decode(Event(0xFF, 0x05, 0x05, 0x00, 0x01, 0x00, 0x13, 0x02, 0x05, 0x00,
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0xB0, 0x00, 0x40, 0x51, 0x04, 0xC1, 0xFF, 0x00, 0xF0))));
            // format 1: handle 1 UUID 0xFFF1, handle 2 UUID 0xFFF2
            Assert.True(attrData.AddReply(Decode(Event(0xFF, 0x05, 0x05, 0x00, 0x01, 0x00, 0x09, 0x01, 0x01, 0x00, 0xF1, 0xFF, 0x02, 0x00, 0xF2, 0xFF))));

            AttrData.DataAttr[] attrs = attrData.attrDict.Values.ToArray();
            Assert.Equal(new ushort[] { 1, 2, 5 }, attrs.Select(a => a.handle));
            Assert.All(attrs, a => Assert.Equal(1, a.connHandle));
            // A 128-bit UUID is shown MSB first as 32 hex digits with no dashes.
            Assert.Equal(new[] { "FFF1", "FFF2", "F000FFC104514000B000000000000000" }, attrs.Select(a => a.uuidHex));
            Assert.Equal("Test Characteristic", attrs[0].uuidDesc);
            Assert.Equal(2, attrs[0].indentLevel);
            // FFF2 has no dictionary entry, so it gets "Unknown" and the unknown indent level.
            Assert.Equal("Unknown", attrs[1].uuidDesc);
            Assert.Equal(AttrData.unknownIndentLevel, attrs[1].indentLevel);
        }
    }
}
