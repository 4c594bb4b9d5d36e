using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using HCICmds;

namespace BTool.Forms
{
    /// <summary>
    /// The Unit Test branch of the Advanced Commands tab: commands sent in bulk, and events built
    /// from a test buffer and handed to the receive side as if the device had sent them.
    /// </summary>
    public partial class DeviceForm
    {
        private const int numEventWaves = 3;

        // Frames the test events in a buffer of its own, apart from the receive thread's.
        private RxDataInThread testRxDataIn;
        private readonly object testRxLock = new object();
        private volatile bool closing;

        /// <summary>
        /// Sends the command once for each value of its parameter id, then puts the id back.
        /// </summary>
        public void Send(object cmdPkt)
        {
            PropertyInfo paramId = cmdPkt.GetType().GetProperties().First(p => p.PropertyType.IsEnum && p.Name.ToLower().Contains("paramid"));
            object value = paramId.GetValue(cmdPkt);
            foreach (object id in Enum.GetValues(paramId.PropertyType))
            {
                paramId.SetValue(cmdPkt, id);
                SendObj(cmdPkt);
            }
            paramId.SetValue(cmdPkt, value);
        }

        /// <summary>
        /// Every command object of the tree but UTIL_ForceBoot, which the tab sends only after
        /// asking.
        /// </summary>
        public void SendAllMsgs()
        {
            foreach (FieldInfo field in typeof(DeviceForm).GetFields())
            {
                if (field.FieldType.Namespace.StartsWith("HCICmds") && field.Name != "UTIL_ForceBoot")
                {
                    SendObj(field.GetValue(this));
                }
            }
        }

        public void SendAttrDataCmds()
        {
            object[] cmds =
            {
                GATT_ReadCharValue, GATT_ReadUsingCharUUID, GATT_ReadMultiCharValues, GATT_ReadCharDesc,
                GATT_ReadLongCharValue, GATT_ReadLongCharDesc, GATT_WriteNoRsp, GATT_SignedWriteNoRsp,
                GATT_WriteCharValue, GATT_WriteLongCharValue, GATT_ReliableWrites, GATT_WriteCharDesc,
                GATT_WriteLongCharDesc,
            };
            foreach (object cmd in cmds)
            {
                SendObj(cmd);
            }
        }

        /// <summary>
        /// Initialises the device as a central, then reads its address, build and features.
        /// </summary>
        public void TestCase()
        {
            SendObj(SharedAppObjs.bleType == SharedAppObjs.BleType.Ble3 ? (object)GAP_DeviceInitBle3 : GAP_DeviceInit);
            SendObj(HCI_ReadBdAddr);
            SendObj(HCIExt_BuildRevisionCmd);
            SendObj(HCI_LEReadLocalSupportedFeatures);
        }

        public void PeripheralDeviceInit()
        {
            if (SharedAppObjs.bleType == SharedAppObjs.BleType.Ble3)
            {
                sendCmds.Send(new HCICmds.GAP.GAP_DeviceInitBle3 { peripheralProfileRole = EnableDisable.Enable, centralProfileRole = EnableDisable.Disable });
            }
            else
            {
                sendCmds.Send(new HCICmds.GAP.GAP_DeviceInit { peripheralProfileRole = EnableDisable.Enable, centralProfileRole = EnableDisable.Disable });
            }
        }

        // Each event kind: the bytes that make an event of it, then the test buffer.
        public void SendHCI_CommandCompleteEvents(byte[] data)
        {
            foreach (ushort cmdOpCode in new ushort[] { 0x0C03, 0x1009, 0x2022, 0x2030 })
            {
                SendTestEvent(0x0E, data, 0x01, (byte)cmdOpCode, (byte)(cmdOpCode >> 8));
            }
        }

        public void SendHCI_CommandStatusEvents(byte[] data)
        {
            foreach (ushort cmdOpCode in new ushort[] { 0x2013, 0x2016, 0x2032 })
            {
                SendTestEvent(0x0F, data, 0x00, 0x01, (byte)cmdOpCode, (byte)(cmdOpCode >> 8));
            }
        }

        public void SendHCI_HardwareErrorEvents(byte[] data)
        {
            SendTestEvent(0x10, data);
        }

        public void SendHCI_NumberOfCompletedPacketsEvents(byte[] data)
        {
            SendTestEvent(0x13, data, 0x01);
        }

        public void SendHCI_LE_GenericReportEvents(byte[] data)
        {
            foreach (byte subEventCode in new byte[] { 0x04, 0x07, 0x0C })
            {
                SendTestEvent(0x3E, data, subEventCode);
            }
        }

        public void SendHCI_LE_ExtEvents(byte[] data)
        {
            ushort[] eventOpCodes =
            {
                0x0501, 0x0503, 0x0505, 0x0507, 0x0509, 0x050B, 0x050D, 0x0511, 0x0513, 0x0517, 0x0519, 0x051B, 0x051D,
                0x0600, 0x0601, 0x0605, 0x0606, 0x0607, 0x060A, 0x060B, 0x060D,
            };
            foreach (ushort eventOpCode in eventOpCodes)
            {
                SendTestEvent(RxDataInThread.VendorEvent, data, (byte)eventOpCode, (byte)(eventOpCode >> 8));
            }
        }

        public void SendGAP_HCI_ExtentionCommandStatusEvents(byte[] data)
        {
            foreach (ushort cmdOpCode in new ushort[] { 0xFC01, 0xFD8A, 0xFE00, 0xFE31 })
            {
                SendTestEvent(RxDataInThread.VendorEvent, data, 0x7F, 0x06, 0x00, (byte)cmdOpCode, (byte)(cmdOpCode >> 8));
            }
        }

        public void SendAllEvents(byte[] data)
        {
            SendHCI_CommandCompleteEvents(data);
            SendHCI_CommandStatusEvents(data);
            SendHCI_HardwareErrorEvents(data);
            SendHCI_NumberOfCompletedPacketsEvents(data);
            SendHCI_LE_GenericReportEvents(data);
            SendHCI_LE_ExtEvents(data);
            SendGAP_HCI_ExtentionCommandStatusEvents(data);
        }

        /// <summary>
        /// Wave n sends every event n times, and every command once when withMsgs is set.
        /// </summary>
        public void SendEventWaves(bool withMsgs)
        {
            byte[] data = Enumerable.Range(0, 0xFF).Select(i => (byte)i).ToArray();
            for (int wave = 1; wave <= numEventWaves && !closing; wave++)
            {
                DisplayMsg(SharedAppObjs.MsgType.Info, "Event Wave " + wave + " Of " + numEventWaves);
                if (withMsgs)
                {
                    SendAllMsgs();
                }
                for (int i = 0; i < wave; i++)
                {
                    SendAllEvents(data);
                }
            }
        }

        /// <summary>
        /// Sends waves of commands and events on a thread until the window closes; each round
        /// waits until its commands have gone out.
        /// </summary>
        public void SendAllForever()
        {
            Thread thread = new Thread(() =>
            {
                while (!closing)
                {
                    SendEventWaves(true);
                    while (!closing && threadMgr.txDataOut.dataQ.Count > 0)
                    {
                        Thread.Sleep(100);
                    }
                }
            }) { IsBackground = true, Name = "SendAllForever" };
            FormClosed += (s, e) => { closing = true; thread.Join(); };
            thread.Start();
        }

        private void SendObj(object cmdPkt)
        {
            if (!closing)
            {
                typeof(SendCmds).GetMethod("Send", new Type[] { cmdPkt.GetType() }).Invoke(sendCmds, new object[] { cmdPkt });
            }
        }

        private void SendTestEvent(byte eventCode, byte[] data, params byte[] head)
        {
            byte[] eventData = head.Concat(data).Take(0xFF).ToArray();
            byte[] packet = new byte[] { RxDataInThread.EventPacket, eventCode, (byte)eventData.Length }.Concat(eventData).ToArray();
            lock (testRxLock)
            {
                if (closing)
                {
                    return;
                }
                if (testRxDataIn == null)
                {
                    testRxDataIn = new RxDataInThread(this, null);
                }
                foreach (RxDataIn rxDataIn in testRxDataIn.Frame(packet, packet.Length))
                {
                    testRxDataIn.ProcessRxDataIn(rxDataIn);
                }
            }
        }
    }
}
