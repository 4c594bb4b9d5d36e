/*
 * Builds the Discover/Connect tab and turns decoded HCI replies into calls on it.
 * InitDiscoverConnect creates the tab, gives it message and progress callbacks, and stores it in
 * discoverConnectForm. DiscoverConnectEvent casts that field back, so InitDiscoverConnect must run
 * before replies arrive. For each reply it picks at most one action from the first matching reply
 * kind, decoding raw advertiser scanner events by hand. It then runs that action on the tab's
 * thread. NewLinkPeripheral builds each peripheral entry from an address type and address text.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using BTool.Forms.Operation;
using GaldaRo;

namespace BTool.Forms
{
    public partial class DeviceForm
    {
        // GAP_AdvertiserScannerEvent (Ble scan), which HCIReplies leaves undecoded, and its ids.
        private const ushort GapAdvertiserScannerEvent = 0x0613;
        /// <summary>
        /// Event ids are compared against the 32-bit value read at offset 3 of the raw event data.
        /// </summary>
        private const uint GapEvtScanDisabled = 0x00020000;
        private const uint GapEvtAdvReport = 0x00400000;

        /// <summary>
        /// The Discover/Connect tab; callers cast it to DiscoverConnectItf.
        /// </summary>
        public Form discoverConnectForm;

        partial void InitDiscoverConnect()
        {
            DiscoverConnectForm form = new DiscoverConnectForm(this);
            form.DisplayMsgCallback = DisplayMsg;
            FormMain formMain = SharedObjects.mainWin as FormMain;
            if (formMain != null)
            {
                // The progress callback is set only when the main window is a FormMain; otherwise
                // it stays unset.
                form.ShowProgressCallback = formMain.ShowProgress;
            }
            discoverConnectForm = form;
            AddOperationForm("Discover/Connect", form);
        }

        /// <summary>
        /// addrBDA keeps the address as text, and peripheralBDA holds the same address converted to
        /// bytes by String2BDA_LSBMSB.
        /// </summary>
        private static DiscoverConnectCmn.LinkPeripheral NewLinkPeripheral(byte addrType, string addr)
        {
            return new DiscoverConnectCmn.LinkPeripheral
            {
                addrType = addrType,
                addrBDA = addr,
                peripheralBDA = new DeviceFormUtils().String2BDA_LSBMSB(addr),
            };
        }

        /// <summary>
        /// Runs on the receive thread: hands the events of discovery, links, connection
        /// parameters and PHY to the Discover/Connect tab on its own thread.
        /// </summary>
        partial void DiscoverConnectEvent(HCIReplies hciReplies)
        {
            DiscoverConnectForm form = (DiscoverConnectForm)discoverConnectForm;
            HCIReplies.HCI_LE_ExtEvent ext = hciReplies.hciLeExtEvent;
            HCIReplies.HCI_CommandCompleteEvent cmdComplete = hciReplies.hciCommandCompleteEvent;
            HCIReplies.HCI_CommandStatusEvent cmdStatus = hciReplies.hciCommandStatusEvent;
            HCIReplies.HCI_LE_GenericReportEvent leEvent = hciReplies.hCI_LE_GenericReportEvent;
            byte[] data = hciReplies.rxDataIn.data;
            // Stays null when no branch matches, so an unrecognised reply produces no call on the
            // tab.
            MethodInvoker action = null;

            // Branch order decides precedence: an extended event wins over the other reply kinds,
            // and within it only the first non-null sub-event is handled.
            if (ext != null)
            {
                // Read once here and captured by the lambdas below.
                byte status = ext.header.eventStatus;
                if (ext.gapDeviceInformation != null)
                {
                    action = () => form.AddPeripheralDevice(NewLinkPeripheral(ext.gapDeviceInformation.addrType, ext.gapDeviceInformation.addr));
                }
                else if (ext.gapDeviceDiscoveryDone != null)
                {
                    // Adds each device in the done event's list, then marks discovery finished.
                    action = () =>
                    {
                        foreach (HCIReplies.HCI_LE_ExtEvent.GAP_DeviceDiscoveryDone.DevInfo devInfo in ext.gapDeviceDiscoveryDone.devices)
                        {
                            form.AddPeripheralDevice(NewLinkPeripheral(devInfo.addrType, devInfo.addr));
                        }
                        form.DiscoveryDone();
                    };
                }
                else if (ext.gapEstablishLink != null && status == BLEEventStatus.SUCCESS)
                {
                    action = () =>
                    {
                        form.ConnectionNotify(ext.gapEstablishLink.devAddr);
                        // The handle is shown as 0x plus four uppercase hex digits, so handle 1
                        // becomes "0x0001".
                        form.UpdateConnHandles("0x" + ext.gapEstablishLink.connHandle.ToString("X4"));
                    };
                }
                else if (ext.gapEstablishLink != null)
                {
                    // A link event whose status is not SUCCESS reaches only this branch and
                    // reports the failure with that status.
                    action = () => form.EstablishFailed(status);
                }
                else if (ext.gapTerminateLink != null)
                {
                    action = () => form.LinkTerminated(ext.gapTerminateLink.connHandle, ext.gapTerminateLink.reason);
                }
                else if (ext.gapHciCmdStat != null)
                {
                    action = () => form.CommandStatus(ext.gapHciCmdStat.cmdOpCode, status, ext.gapHciCmdStat.data);
                }
            }
            else if (cmdComplete != null && cmdComplete.lE_ReadPhyRsp != null)
            {
                action = () => form.DisplayReadPhyInfo(cmdComplete.lE_ReadPhyRsp, cmdComplete.header.status);
            }
            else if (cmdStatus != null && cmdStatus.cmdOpCode == HCI_LESetPhy.opCodeValue)
            {
                action = () => form.DisplaySetPhyInfo(cmdStatus.status);
            }
            else if (leEvent != null && leEvent.hCI_LE_PhyUpdateCompleteEvent != null)
            {
                action = () => form.DisplayHCI_LE_PhyUpdateCompleteEvent(leEvent.hCI_LE_PhyUpdateCompleteEvent);
            }
            else if (hciReplies.rxDataIn.eventOpCode == GapAdvertiserScannerEvent && data.Length >= 7)
            {
                // Opcode(2), status(1), event id(4), then an advertising report: event type(1),
                // address type(1), address(6, least significant byte first), ...
                uint eventId = BitConverter.ToUInt32(data, 3);
                // A report needs at least 15 bytes: 9 bytes before the address plus the 6 address
                // bytes.
                if (eventId == GapEvtAdvReport && data.Length >= 15)
                {
                    // Bytes 9 to 14 are reversed to put the most significant byte first; bytes 01
                    // 02 03 04 05 06 become "06:05:04:03:02:01".
                    string addr = string.Join(":", data.Skip(9).Take(6).Reverse().Select(b => b.ToString("X2")));
                    // data[8] is the address type, the byte just before the address.
                    action = () => form.AddPeripheralDevice(NewLinkPeripheral(data[8], addr));
                }
                else if (eventId == GapEvtScanDisabled)
                {
                    // Scan disabled ends discovery without adding any devices.
                    action = form.DiscoveryDone;
                }
            }

            if (action != null)
            {
                // BeginInvoke queues the action on the tab's thread without waiting. When the call
                // is already on that thread, the action runs directly.
                if (form.InvokeRequired)
                {
                    form.BeginInvoke(action);
                }
                else
                {
                    action();
                }
            }
        }
    }
}
