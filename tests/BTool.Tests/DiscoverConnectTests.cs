/*
 * Runs the discover-and-connect form through scan, connect, terminate, cancel and connection
 * parameter reads without a device. The transmit thread is stopped, so each command the form sends
 * stays in the queue, where TakeQueued drains it for checking. Answers are built as vendor events
 * and passed through Frame and ProcessRxDataIn on the test thread, so the form's status and lists
 * can be checked right after each one. bleType is a shared static that chooses between two command
 * sets; each test sets it before building the window and sets it back to Ble in finally.
 */
using System.Collections.Generic;
using System.Linq;
using BTool.Forms;
using BTool.Forms.Operation;
using Xunit;

namespace BTool.Tests
{
    [Collection("UI")]
    public class DiscoverConnectTests
    {
        /// <summary>
        /// Six-byte device addresses stored LSB first, as they appear inside events.
        /// </summary>
        private static readonly byte[] AddrA = { 0x01, 0xA1, 0x2D, 0x13, 0xB1, 0xB0 };
        private static readonly byte[] AddrB = { 0x02, 0x33, 0x22, 0x11, 0x4C, 0xD8 };

        /// <summary>
        /// Builds a vendor event: type 0x04, code 0xFF, length equal to the parameters plus the 2
        /// opcode bytes, the opcode LSB first, then the parameters; opcode 0x0606 with 4 parameter
        /// bytes gives length 6.
        /// </summary>
        private static byte[] VendorEvent(ushort opCode, params byte[][] parts)
        {
            byte[] parameters = parts.SelectMany(p => p).ToArray();
            return new byte[] { 0x04, 0xFF, (byte)(parameters.Length + 2), (byte)opCode, (byte)(opCode >> 8) }.Concat(parameters).ToArray();
        }

        private static byte[] Bytes(params byte[] bytes) { return bytes; }

        /// <summary>
        /// Frames the bytes and processes each packet on the calling thread.
        /// </summary>
        private static void Receive(DeviceForm devForm, byte[] packet)
        {
            foreach (RxDataIn rxDataIn in devForm.threadMgr.rxDataIn.Frame(packet, packet.Length))
            {
                devForm.threadMgr.rxDataIn.ProcessRxDataIn(rxDataIn);
            }
        }

        /// <summary>
        /// Drains the transmit queue in order, so each check sees only what the steps since the
        /// last drain queued.
        /// </summary>
        private static List<TxDataOut> TakeQueued(DeviceForm devForm)
        {
            List<TxDataOut> queued = new List<TxDataOut>();
            TxDataOut txDataOut = null;
            while (devForm.threadMgr.txDataOut.dataQ.RemoveQHead(ref txDataOut, 0))
            {
                queued.Add(txDataOut);
            }
            return queued;
        }

        /// <summary>
        /// A device window whose transmit thread is stopped, so sent commands stay in dataQ.
        /// </summary>
        private static DeviceForm NewDeviceForm(SharedAppObjs.BleType bleType, out DiscoverConnectForm form)
        {
            SharedAppObjs.bleType = bleType;
            DeviceForm devForm = new DeviceForm("test", new FakePort());
            devForm.threadMgr.txDataOut.Stop();
            form = (DiscoverConnectForm)devForm.discoverConnectForm;
            return devForm;
        }

        [Theory]
        [InlineData(SharedAppObjs.BleType.Ble3)]
        [InlineData(SharedAppObjs.BleType.Ble)]
        public void ScanConnectAndTerminate(SharedAppObjs.BleType bleType)
        {
            DiscoverConnectForm form;
            DeviceForm devForm = NewDeviceForm(bleType, out form);
            bool ble3 = bleType == SharedAppObjs.BleType.Ble3;
            try
            {
                form.Scan();
                // One scan command is queued, and its opcode depends on the BLE type.
                Assert.Equal(new ushort[] { (ushort)(ble3 ? 0xFE04 : 0xFE51) }, TakeQueued(devForm).Select(t => t.cmdOpCode));
                Assert.Equal(DiscoverConnectCmn.Status.Scan, form.status);
                if (ble3)
                {
                    // Ble3: a device-information event for AddrA, then a discovery-done event that
                    // lists AddrA and AddrB.
                    Receive(devForm, VendorEvent(0x060D, Bytes(0x00, 0x00, 0x00), AddrA, Bytes(0xD3, 0x00)));
                    Receive(devForm, VendorEvent(0x0601, Bytes(0x00, 0x02, 0x00, 0x00), AddrA, Bytes(0x00, 0x01), AddrB));
                }
                else
                {
                    byte[] rest = new byte[16];
                    // Ble: one report each for AddrA and AddrB, then a third 0x0613 event with no
                    // address, after which the assertions expect the scan to have ended.
                    Receive(devForm, VendorEvent(0x0613, Bytes(0x00, 0x00, 0x00, 0x40, 0x00, 0x13, 0x00), AddrA, rest));
                    Receive(devForm, VendorEvent(0x0613, Bytes(0x00, 0x00, 0x00, 0x40, 0x00, 0x13, 0x01), AddrB, rest));
                    Receive(devForm, VendorEvent(0x0613, Bytes(0x00, 0x00, 0x00, 0x02, 0x00, 0x00, 0x00)));
                }
                // Peripherals are listed with addresses shown MSB first.
                Assert.Equal(new[] { "B0:B1:13:2D:A1:01", "D8:4C:11:22:33:02" }, form.scanConnectForm.linkPeripherals.Select(p => p.addrBDA));
                Assert.Equal(DiscoverConnectCmn.Status.Idle, form.status);

                form.scanConnectForm.lbPeripherals.SelectedIndex = 1;
                form.Connect();
                List<TxDataOut> queued = TakeQueued(devForm);
                ushort setParam = (ushort)(ble3 ? 0xFE30 : 0xFE60);
                // Four parameter-set commands go out before the connect command, using the opcodes
                // of the chosen BLE type.
                Assert.Equal(new ushort[] { setParam, setParam, setParam, setParam, (ushort)(ble3 ? 0xFE09 : 0xFE62) }, queued.Select(t => t.cmdOpCode));
                byte[] connect = queued[4].data;
                // The 0x01 byte and AddrB begin 2 bytes later in the Ble3 connect packet than in
                // the Ble one.
                Assert.Equal(new byte[] { 0x01 }.Concat(AddrB), connect.Skip(ble3 ? 6 : 4).Take(7));
                Assert.Equal(DiscoverConnectCmn.Status.Establish, form.status);

                // A link-established event for AddrB with connection handle 0 adds one handle
                // entry and one connection.
                Receive(devForm, VendorEvent(0x0605, Bytes(0x00, 0x01), AddrB, Bytes(0x00, 0x00, 0x08, 0x50, 0x00, 0x00, 0x00, 0xD0, 0x07, 0x00)));
                Assert.Equal(DiscoverConnectCmn.Status.Idle, form.status);
                Assert.Equal(new object[] { "0x0000" }, form.scanConnectForm.cbConnHandle.Items.Cast<object>());
                Assert.Single(devForm.connectInfoList);

                form.Terminate();
                // Terminate packet: opcode 0xFE0A, length 3, handle 0x0000, then reason 0x13.
                Assert.Equal(new byte[] { 0x01, 0x0A, 0xFE, 0x03, 0x00, 0x00, 0x13 }, TakeQueued(devForm).Single().data);
                Assert.Equal(DiscoverConnectCmn.Status.Terminate, form.status);
                // The terminated event returns status to Idle and clears both the handle list and
                // the connection list.
                Receive(devForm, VendorEvent(0x0606, Bytes(0x00, 0x00, 0x00, 0x16)));
                Assert.Equal(DiscoverConnectCmn.Status.Idle, form.status);
                Assert.Empty(form.scanConnectForm.cbConnHandle.Items);
                Assert.Empty(devForm.connectInfoList);
            }
            finally
            {
                devForm.Close();
                SharedAppObjs.bleType = SharedAppObjs.BleType.Ble;
            }
        }

        [Fact]
        public void ConnectionSettingsOutOfRangeOrInconsistentAreRefused()
        {
            using (ConnectionSettingsForm settings = new ConnectionSettingsForm())
            {
                // Each of the four out-of-range values is refused with its own message box.
                Assert.Equal(4, TestSupport.ClosingMsgBoxes(() =>
                {
                    settings.SetMinConnInt(5);
                    settings.SetMaxConnInt(3201);
                    settings.SetPeripheralLatency(500);
                    settings.SetSupervisionTimeout(9);
                }));
                // The refused values leave 80, 80, 0 and 2000 in place.
                Assert.Equal(new uint[] { 80, 80, 0, 2000 }, new[] { settings.GetMinConnInt(), settings.GetMaxConnInt(), settings.GetPeripheralLatency(), settings.GetSupervisionTimeout() });

                settings.SetMinConnInt(6);
                settings.SetMaxConnInt(3200);
                settings.SetPeripheralLatency(499);
                settings.SetSupervisionTimeout(3200);
                Assert.False(settings.CheckConnectionSettings());   // 3200 * 4 > 500 * 3200 fails
                settings.SetPeripheralLatency(3);
                Assert.False(settings.CheckConnectionSettings());   // 12800 > 12800 fails
                settings.SetPeripheralLatency(2);
                Assert.True(settings.CheckConnectionSettings());
                // A minimum interval above the maximum is refused even though each is in range.
                settings.SetMinConnInt(3200);
                settings.SetMaxConnInt(3199);
                Assert.False(settings.CheckConnectionSettings());
            }
        }

        [Fact]
        public void StatusFollowsRequestsAndAnswers()
        {
            DiscoverConnectForm form;
            DeviceForm devForm = NewDeviceForm(SharedAppObjs.BleType.Ble3, out form);
            try
            {
                // Connect with no peripheral selected shows one message box, queues nothing and
                // leaves status at Idle.
                Assert.Equal(1, TestSupport.ClosingMsgBoxes(form.Connect));
                Assert.Empty(TakeQueued(devForm));
                Assert.Equal(DiscoverConnectCmn.Status.Idle, form.status);

                form.Scan();
                Assert.False(form.scanConnectForm.btnScan.Enabled);
                Assert.True(form.scanConnectForm.btnCancel.Enabled);
                form.Cancel();
                Assert.Equal(DiscoverConnectCmn.Status.ScanCancel, form.status);
                Assert.False(form.scanConnectForm.btnCancel.Enabled);
                // Scan and then cancel queue the scan command followed by the cancel command.
                Assert.Equal(new ushort[] { 0xFE04, 0xFE05 }, TakeQueued(devForm).Select(t => t.cmdOpCode));
                // A command status with status 0x12 for opcode 0xFE05 ends the cancel and
                // re-enables scanning.
                Receive(devForm, VendorEvent(0x067F, Bytes(0x12, 0x05, 0xFE, 0x00)));
                Assert.Equal(DiscoverConnectCmn.Status.Idle, form.status);
                Assert.True(form.scanConnectForm.btnScan.Enabled);

                form.GetConnectionParameters();
                // Four get-parameter requests; data[4], the first payload byte after the header,
                // is the parameter id.
                Assert.Equal(new byte[] { 0x15, 0x16, 0x1A, 0x19 }, TakeQueued(devForm).Select(t => t.data[4]));
                ushort[] values = { 24, 40, 4, 600 };
                foreach (ushort value in values)
                {
                    Assert.Equal(DiscoverConnectCmn.Status.GetSet, form.status);
                    // Each answer is a success status for opcode 0xFE31 with a 2-byte value LSB
                    // first; status stays GetSet until the fourth answer.
                    Receive(devForm, VendorEvent(0x067F, Bytes(0x00, 0x31, 0xFE, 0x02, (byte)value, (byte)(value >> 8))));
                }
                Assert.Equal(DiscoverConnectCmn.Status.Idle, form.status);
                ConnectionSettingsForm settings = form.connectionSettingsForm;
                // The answers fill the settings in the order the requests were sent.
                Assert.Equal(new uint[] { 24, 40, 4, 600 }, new[] { settings.GetMinConnInt(), settings.GetMaxConnInt(), settings.GetPeripheralLatency(), settings.GetSupervisionTimeout() });
            }
            finally
            {
                devForm.Close();
                SharedAppObjs.bleType = SharedAppObjs.BleType.Ble;
            }
        }
    }
}
