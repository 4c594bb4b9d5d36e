/*
 * Runs a tab that scans for peripherals, opens and ends links, reads and sets a link's PHY, and
 * gets, sets, loads and saves the connection settings. Each command comes in one of two forms,
 * chosen by the shared BLE type. A user action fills one of devForm's shared command objects,
 * sends it through devForm.sendCmds and sets a status. The device's answers come back through the
 * public callbacks (DiscoveryDone, ConnectionNotify, EstablishFailed, LinkTerminated,
 * CommandStatus), which return the status to Idle. The status decides which controls are enabled
 * and whether progress shows, and parameter gets and sets are matched to their answers through a
 * queue and a counter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GaldaRo;
using HCICmds;
using HCICmds.GAP;
using HCICmds.HCI;

namespace BTool.Forms.Operation
{
    /// <summary>
    /// The Discover/Connect tab: scans for peripherals, makes and ends links with the connection
    /// settings, reads and writes those settings on the device and reads and sets a link's PHY.
    /// Ble3 uses the GAP_... commands, Ble the GapScan_ / GapInit_ commands.
    /// </summary>
    public class DiscoverConnectForm : Form, DiscoverConnectItf
    {
        /// <summary>
        /// Passed as the source to every pop-up from ShowMsg.
        /// </summary>
        private const string moduleName = "DiscoverConnectForm";

        /// <summary>
        /// The only status byte that CommandStatus, StatusText and the PHY displays treat as
        /// success; any other value is a failure.
        /// </summary>
        private const byte Success = 0x00;
        /// <summary>
        /// Put in the terminate request's handle when a pending Ble3 link request is cancelled, in
        /// place of a real link handle.
        /// </summary>
        private const ushort CancelEstablishHandle = 0xFFFE;

        // The commands whose failed status ends the operation in progress.
        private static readonly ushort[] OwnOpCodes = { 0xFE04, 0xFE05, 0xFE09, 0xFE0A, 0xFE30, 0xFE31, 0xFE51, 0xFE52, 0xFE60, 0xFE61, 0xFE62, 0xFE64 };

        /// <summary>
        /// Order matches ParamIdsBle3, ParamIds and GetParamValues, so casting a loop index to
        /// ConnParam names the same setting in all of them; reordering only one makes CommandStatus
        /// file answers under the wrong field.
        /// </summary>
        private enum ConnParam { MinConnInt, MaxConnInt, PeripheralLatency, SupervisionTimeout }

        /// <summary>
        /// Indexed by ConnParam position; used only when Ble3.
        /// </summary>
        private static readonly GapParamIdsBle3[] ParamIdsBle3 = { GapParamIdsBle3.TGAP_CONN_EST_INT_MIN, GapParamIdsBle3.TGAP_CONN_EST_INT_MAX,
            GapParamIdsBle3.TGAP_CONN_EST_LATENCY, GapParamIdsBle3.TGAP_CONN_EST_SUPERV_TIMEOUT };
        /// <summary>
        /// Indexed by ConnParam position; used only when not Ble3.
        /// </summary>
        private static readonly InitPhyParamId[] ParamIds = { InitPhyParamId.INIT_PHYPARAM_CONN_INT_MIN, InitPhyParamId.INIT_PHYPARAM_CONN_INT_MAX,
            InitPhyParamId.INIT_PHYPARAM_CONN_LATENCY, InitPhyParamId.INIT_PHYPARAM_SUP_TIMEOUT };

        /// <summary>
        /// Holds the shared command objects that are filled and then sent. Fields set on them
        /// persist into later sends until they are overwritten.
        /// </summary>
        private DeviceForm devForm;
        private MsgBox msgBox = new MsgBox();
        private FormMain.ShowProgressDelegate showProgressCallback;
        private DeviceForm.DisplayMsgDelegate displayMsgCallback;
        private ConnectionSettingsForm connSettingsForm = new ConnectionSettingsForm();
        private ScanConnectForm scanConnForm = new ScanConnectForm();
        /// <summary>
        /// One entry per get command that was sent, in sending order; CommandStatus takes one entry
        /// per get answer, so answers are assumed to come back in the same order.
        /// </summary>
        private Queue<ConnParam> pendingGets = new Queue<ConnParam>();
        /// <summary>
        /// Set commands sent and not yet answered; CommandStatus counts it down and ends GetSet
        /// when it and pendingGets reach zero.
        /// </summary>
        private int pendingSets;

        /// <summary>
        /// Host panels for the two embedded child forms; this one has ScanConnectForm's client
        /// size, 355 by 215.
        /// </summary>
        private Panel plScanConnect = new Panel { Bounds = new Rectangle(6, 19, 355, 215) };
        private Panel plConnectionSettings = new Panel { Bounds = new Rectangle(6, 19, 355, 100) };
        private Button btnGetParams = new Button { Text = "Get", Bounds = new Rectangle(6, 125, 80, 25) };
        private Button btnSetParams = new Button { Text = "Set", Bounds = new Rectangle(92, 125, 80, 25) };
        private Button btnLoadParams = new Button { Text = "Load", Bounds = new Rectangle(195, 125, 80, 25) };
        private Button btnSaveParams = new Button { Text = "Save", Bounds = new Rectangle(281, 125, 80, 25) };

        /// <summary>
        /// Builds the two group boxes and routes the child form's buttons to this form's actions.
        /// The closing UserInputControl call sets the first enabled state from the current status.
        /// </summary>
        public DiscoverConnectForm(DeviceForm deviceForm)
        {
            devForm = deviceForm;
            AutoScroll = true;
            GroupBox gbScanConnect = new GroupBox { Text = "Discover / Connect", Bounds = new Rectangle(8, 8, 368, 240) };
            GroupBox gbConnectionSettings = new GroupBox { Text = "Connection Settings", Bounds = new Rectangle(8, 254, 368, 157) };
            gbScanConnect.Controls.Add(plScanConnect);
            gbConnectionSettings.Controls.AddRange(new Control[] { plConnectionSettings, btnGetParams, btnSetParams, btnLoadParams, btnSaveParams });
            Controls.Add(gbScanConnect);
            Controls.Add(gbConnectionSettings);

            // The child form only owns the buttons; every command is sent from here.
            scanConnForm.btnScan.Click += (s, e) => Scan();
            scanConnForm.btnCancel.Click += (s, e) => Cancel();
            scanConnForm.btnConnect.Click += (s, e) => Connect();
            scanConnForm.btnTerminate.Click += (s, e) => Terminate();
            scanConnForm.btnReadPhy.Click += (s, e) => ReadPhy();
            scanConnForm.btnSetPhy.Click += (s, e) => SetPhy();
            btnGetParams.Click += (s, e) => GetConnectionParameters();
            btnSetParams.Click += (s, e) => SetConnectionParameters();
            btnLoadParams.Click += (s, e) => LoadValues();
            btnSaveParams.Click += (s, e) => SaveValues();
            Load += DiscoverConnectForm_Load;
            UserInputControl();
        }

        /// <summary>
        /// Child forms are embedded on Load, and the stored settings are then put into the fields.
        /// </summary>
        private void DiscoverConnectForm_Load(object sender, EventArgs e)
        {
            Embed(scanConnForm, plScanConnect);
            Embed(connSettingsForm, plConnectionSettings);
            LoadValues();
        }

        /// <summary>
        /// A form must stop being top-level before it can be parented inside a panel; the remaining
        /// steps strip its frame and fill the panel.
        /// </summary>
        private static void Embed(Form form, Panel panel)
        {
            form.TopLevel = false;
            form.Parent = panel;
            form.Visible = true;
            form.Dock = DockStyle.Fill;
            form.ControlBox = false;
            form.ShowIcon = false;
            form.FormBorderStyle = FormBorderStyle.None;
            form.Show();
        }

        public FormMain.ShowProgressDelegate ShowProgressCallback
        {
            set { showProgressCallback = value; }
        }

        public DeviceForm.DisplayMsgDelegate DisplayMsgCallback
        {
            set { displayMsgCallback = value; }
        }

        /// <summary>
        /// Set it through ChangeStatus; a direct set skips both the progress indicator and the
        /// control update.
        /// </summary>
        public DiscoverConnectCmn.Status status { get; set; }

        public ConnectionSettingsForm connectionSettingsForm
        {
            get { return connSettingsForm; }
        }

        public ScanConnectForm scanConnectForm
        {
            get { return scanConnForm; }
        }

        /// <summary>
        /// Read anew on each use, so a change of the shared type applies to the next command sent.
        /// </summary>
        private bool Ble3
        {
            get { return SharedAppObjs.bleType == SharedAppObjs.BleType.Ble3; }
        }

        /// <summary>
        /// Appends a newline; does nothing while no callback is set.
        /// </summary>
        private void DisplayMsg(SharedAppObjs.MsgType msgType, string msg)
        {
            displayMsgCallback?.Invoke(msgType, msg + Environment.NewLine);
        }

        /// <summary>
        /// Logs and also pops up a box. Error maps to an Error log entry and any other type to
        /// Warning.
        /// </summary>
        private void ShowMsg(MsgBox.MsgTypes msgType, string msg)
        {
            DisplayMsg(msgType == MsgBox.MsgTypes.Error ? SharedAppObjs.MsgType.Error : SharedAppObjs.MsgType.Warning, msg);
            msgBox.UserMsgBox(SharedObjects.mainWin, msgType, msg, moduleName);
        }

        /// <summary>
        /// Every status but Idle shows the progress indicator.
        /// </summary>
        private void ChangeStatus(DiscoverConnectCmn.Status newStatus)
        {
            status = newStatus;
            showProgressCallback?.Invoke(newStatus != DiscoverConnectCmn.Status.Idle);
            // Re-runs after every status change so the controls always follow the status.
            UserInputControl();
        }

        /// <summary>
        /// Idle enables everything but Cancel; Scan and Establish only Cancel; the other states
        /// wait for the device with everything disabled.
        /// </summary>
        public void UserInputControl()
        {
            bool idle = status == DiscoverConnectCmn.Status.Idle;
            foreach (Control control in scanConnForm.Controls)
            {
                control.Enabled = idle;
            }
            scanConnForm.btnCancel.Enabled = status == DiscoverConnectCmn.Status.Scan || status == DiscoverConnectCmn.Status.Establish;
            connSettingsForm.UserInputControl(idle);
            btnGetParams.Enabled = btnSetParams.Enabled = btnLoadParams.Enabled = btnSaveParams.Enabled = idle;
        }

        public void Scan()
        {
            // Clearing first makes the count in DiscoveryDone cover only this scan.
            scanConnForm.ClearPeripherals();
            ChangeStatus(DiscoverConnectCmn.Status.Scan);
            // A failed send goes straight back to Idle; otherwise Scan lasts until DiscoveryDone.
            if (!(Ble3 ? devForm.sendCmds.Send(devForm.GAP_DeviceDiscoveryRequestBle3) : devForm.sendCmds.Send(devForm.GapScan_enable)))
            {
                ChangeStatus(DiscoverConnectCmn.Status.Idle);
            }
        }

        /// <summary>
        /// Stops a scan or a link being established; the device's answer ends it.
        /// </summary>
        public void Cancel()
        {
            // Starts true, so in any state other than Scan or Establish nothing is sent and the
            // status is left alone.
            bool sent = true;
            if (status == DiscoverConnectCmn.Status.Scan)
            {
                // The status changes before sending, so every control, Cancel included, is
                // disabled while the cancel is in flight.
                ChangeStatus(DiscoverConnectCmn.Status.ScanCancel);
                sent = Ble3 ? devForm.sendCmds.Send(devForm.GAP_DeviceDiscoveryCancelBle3) : devForm.sendCmds.Send(devForm.GapScan_disable);
            }
            else if (status == DiscoverConnectCmn.Status.Establish)
            {
                ChangeStatus(DiscoverConnectCmn.Status.EstablishCancel);
                if (Ble3)
                {
                    // The shared terminate request keeps this handle until Terminate overwrites
                    // it.
                    devForm.GAP_TerminateLinkRequest.connHandle = CancelEstablishHandle;
                    sent = devForm.sendCmds.Send(devForm.GAP_TerminateLinkRequest);
                }
                else
                {
                    sent = devForm.sendCmds.Send(devForm.GapInit_cancelConnect);
                }
            }
            if (!sent)
            {
                ChangeStatus(DiscoverConnectCmn.Status.Idle);
            }
        }

        /// <summary>
        /// Once discovery has ended, whether by itself or cancelled.
        /// </summary>
        public void DiscoveryDone()
        {
            // The count comes from linkPeripherals, where repeat addresses were never added.
            DisplayMsg(SharedAppObjs.MsgType.Info, "Discovery Done: " + scanConnForm.linkPeripherals.Count + " Devices Found");
            ChangeStatus(DiscoverConnectCmn.Status.Idle);
        }

        public void AddPeripheralDevice(DiscoverConnectCmn.LinkPeripheral linkPeripheral)
        {
            // AddPeripheral refuses an address already listed, so each device is logged once per
            // scan.
            if (scanConnForm.AddPeripheral(linkPeripheral))
            {
                DisplayMsg(SharedAppObjs.MsgType.Info, "Device Found: " + linkPeripheral.addrBDA);
            }
        }

        /// <summary>
        /// Sends the connection settings, then the link request for the chosen peripheral.
        /// </summary>
        public void Connect()
        {
            // Null when nothing in the list is selected.
            DiscoverConnectCmn.LinkPeripheral peripheral = scanConnForm.SelectedPeripheral;
            if (peripheral == null)
            {
                ShowMsg(MsgBox.MsgTypes.Warning, "No Peripheral Chosen" + Environment.NewLine + "Scan And Choose A Peripheral To Connect To");
                return;
            }
            // Checked before the status changes, so invalid settings leave the form Idle with no
            // commands sent.
            if (!CheckConnectionSettings())
            {
                return;
            }
            // The four setting writes go out before the link request. Their answers count
            // pendingSets down, but the GetSet branch in CommandStatus does not apply during
            // Establish. A failed answer still ends the operation.
            ChangeStatus(DiscoverConnectCmn.Status.Establish);
            bool sent = SendConnectionParameters();
            if (sent && Ble3)
            {
                // The peripheral's address type is cast to the command's enum unchanged.
                devForm.GAP_EstablishLinkRequestBle3.addrTypePeer = (AddrTypes)peripheral.addrType;
                devForm.GAP_EstablishLinkRequestBle3.peerAddr = peripheral.addrBDA;
                sent = devForm.sendCmds.Send(devForm.GAP_EstablishLinkRequestBle3);
            }
            else if (sent)
            {
                devForm.GapInit_connect.peerAddressType = (PeerAddrTypes)peripheral.addrType;
                devForm.GapInit_connect.peerAddress = peripheral.addrBDA;
                sent = devForm.sendCmds.Send(devForm.GapInit_connect);
            }
            // Otherwise Establish lasts until ConnectionNotify, EstablishFailed or a failed
            // command status.
            if (!sent)
            {
                ChangeStatus(DiscoverConnectCmn.Status.Idle);
            }
        }

        /// <summary>
        /// After a link is established.
        /// </summary>
        public void ConnectionNotify(string bdAddress)
        {
            // Returns to Idle, whether the link came from Connect or while Idle.
            DisplayMsg(SharedAppObjs.MsgType.Info, "Connected To " + bdAddress);
            ChangeStatus(DiscoverConnectCmn.Status.Idle);
        }

        /// <summary>
        /// Adds the new link's handle ("0x0000") to the handle list and chooses it.
        /// </summary>
        public void UpdateConnHandles(string newConnHandle)
        {
            // Items are compared as strings, so "0x0001" and "0x1" would both be listed.
            // LinkTerminated removes only the "0x" plus four upper-case hex digits form.
            if (!scanConnForm.cbConnHandle.Items.Contains(newConnHandle))
            {
                scanConnForm.cbConnHandle.Items.Add(newConnHandle);
            }
            // Setting Text also makes this handle the one Terminate, ReadPhy and SetPhy use next.
            scanConnForm.cbConnHandle.Text = newConnHandle;
        }

        /// <summary>
        /// The handle typed or chosen, hex with or without 0x; null (after a message) when it is
        /// not one.
        /// </summary>
        private ushort? GetConnHandle()
        {
            // "0x001A" and "001a" both give 26. Empty text, non-hex text or values above FFFF
            // throw and land in the catch.
            string text = scanConnForm.cbConnHandle.Text.Trim();
            try
            {
                return Convert.ToUInt16(text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? text.Substring(2) : text, 16);
            }
            catch (Exception)
            {
                ShowMsg(MsgBox.MsgTypes.Error, "Invalid Connection Handle '" + text + "'");
                return null;
            }
        }

        public void Terminate()
        {
            ushort? connHandle = GetConnHandle();
            if (connHandle == null)
            {
                return;
            }
            // Terminate lasts until LinkTerminated or a failed command status.
            ChangeStatus(DiscoverConnectCmn.Status.Terminate);
            devForm.GAP_TerminateLinkRequest.connHandle = connHandle.Value;
            if (!devForm.sendCmds.Send(devForm.GAP_TerminateLinkRequest))
            {
                ChangeStatus(DiscoverConnectCmn.Status.Idle);
            }
        }

        /// <summary>
        /// A link ended, by Terminate or otherwise: its handle leaves the handle list.
        /// </summary>
        public void LinkTerminated(ushort connHandle, byte reason)
        {
            // Rebuilds the list's form, e.g. handle 1 becomes "0x0001", so Remove matches the
            // entry UpdateConnHandles added.
            string handle = "0x" + connHandle.ToString("X4");
            DisplayMsg(SharedAppObjs.MsgType.Info, "Link " + handle + " Terminated (Reason 0x" + reason.ToString("X2") + ")");
            scanConnForm.cbConnHandle.Items.Remove(handle);
            // Any link ending during Terminate returns to Idle. A link ending in another state
            // leaves the status alone.
            if (status == DiscoverConnectCmn.Status.Terminate)
            {
                ChangeStatus(DiscoverConnectCmn.Status.Idle);
            }
        }

        /// <summary>
        /// A link request that ended without a link (refused, cancelled or timed out).
        /// </summary>
        public void EstablishFailed(byte eventStatus)
        {
            // Returns to Idle whether the attempt was cancelled or refused.
            DisplayMsg(SharedAppObjs.MsgType.Warning, "Establish Link Failed: Status 0x" + eventStatus.ToString("X2"));
            ChangeStatus(DiscoverConnectCmn.Status.Idle);
        }

        /// <summary>
        /// The device's command status for one of the commands this form sends: a parameter's
        /// value goes to its field, and a refused command ends the operation in progress.
        /// </summary>
        public void CommandStatus(ushort cmdOpCode, byte eventStatus, byte[] data)
        {
            // Opcodes outside OwnOpCodes are ignored entirely: no queue change, no status change.
            if (Array.IndexOf(OwnOpCodes, cmdOpCode) < 0)
            {
                return;
            }
            // The code treats 0xFE31 and 0xFE61 as answers to a get. Each answer takes the oldest
            // pending parameter even when it failed, so later answers stay aligned.
            if ((cmdOpCode == 0xFE31 || cmdOpCode == 0xFE61) && pendingGets.Count > 0)
            {
                ConnParam connParam = pendingGets.Dequeue();
                if (eventStatus == Success && data.Length >= 2)
                {
                    // The first two data bytes are read little-endian; data {0x20, 0x03} gives
                    // 0x0320 = 800 for that field. Shorter data or a failure leaves the field
                    // unchanged.
                    SetParamValue(connParam, (uint)(data[0] | (data[1] << 8)));
                }
            }
            else if ((cmdOpCode == 0xFE30 || cmdOpCode == 0xFE60) && pendingSets > 0)
            {
                // The code treats 0xFE30 and 0xFE60 as answers to a set; the counter never goes
                // below zero.
                pendingSets--;
            }

            // Any failed own command in a non-Idle state drops all pending gets and sets and ends
            // the current operation, even if it belongs to a different command.
            if (eventStatus != Success && status != DiscoverConnectCmn.Status.Idle)
            {
                DisplayMsg(SharedAppObjs.MsgType.Warning, "Command 0x" + cmdOpCode.ToString("X4") + " Failed: Status 0x" + eventStatus.ToString("X2"));
                pendingGets.Clear();
                pendingSets = 0;
                ChangeStatus(DiscoverConnectCmn.Status.Idle);
            }
            else if (status == DiscoverConnectCmn.Status.GetSet && pendingGets.Count == 0 && pendingSets == 0)
            {
                ChangeStatus(DiscoverConnectCmn.Status.Idle);
            }
        }

        private bool CheckConnectionSettings()
        {
            // The check itself is in ConnectionSettingsForm; the message spells out the rule it is
            // expected to apply.
            if (!connSettingsForm.CheckConnectionSettings())
            {
                ShowMsg(MsgBox.MsgTypes.Warning, "Connection Settings Are Invalid" + Environment.NewLine
                    + "Valid Settings Must Pass The Following Test" + Environment.NewLine
                    + "Min Interval <= Max Interval And" + Environment.NewLine
                    + "Timeout * 10ms > (1 + Latency) * Max Interval * 1.25ms * 2");
                return false;
            }
            return true;
        }

        private uint[] GetParamValues()
        {
            // Order matches ConnParam: min interval, max interval, latency, timeout.
            return new uint[] { connSettingsForm.GetMinConnInt(), connSettingsForm.GetMaxConnInt(),
                connSettingsForm.GetPeripheralLatency(), connSettingsForm.GetSupervisionTimeout() };
        }

        /// <summary>
        /// Writes the four settings to the device's link parameters (1M PHY for Ble).
        /// </summary>
        private bool SendConnectionParameters()
        {
            uint[] values = GetParamValues();
            // Reset here, so only the sends from this call are counted.
            pendingSets = 0;
            // All four values and the PHY flags are written to the shared object once. For the
            // non-Ble3 family only paramId changes between the four sends.
            GapInit_setPhyParam setPhyParam = devForm.GapInit_setPhyParam;
            setPhyParam.phy1M = EnableDisable.Enable;
            setPhyParam.phy2M = setPhyParam.phyCoded = EnableDisable.Disable;
            // The casts keep only the low 16 bits of each value.
            setPhyParam.minConnectionInterval = (ushort)values[0];
            setPhyParam.maxConnectionInterval = (ushort)values[1];
            setPhyParam.connectionLatency = (ushort)values[2];
            setPhyParam.supervisionTimeout = (ushort)values[3];
            for (int i = 0; i < values.Length; i++)
            {
                bool sent;
                if (Ble3)
                {
                    devForm.GAP_SetParamValueBle3.paramId = ParamIdsBle3[i];
                    devForm.GAP_SetParamValueBle3.value = (ushort)values[i];
                    sent = devForm.sendCmds.Send(devForm.GAP_SetParamValueBle3);
                }
                else
                {
                    setPhyParam.paramId = ParamIds[i];
                    sent = devForm.sendCmds.Send(setPhyParam);
                }
                // Stops at the first failed send and returns false; both callers then go back to
                // Idle.
                if (!sent)
                {
                    return false;
                }
                // Counted only after a successful send, so no answer is awaited for a command that
                // never left.
                pendingSets++;
            }
            return true;
        }

        public void SetConnectionParameters()
        {
            if (!CheckConnectionSettings())
            {
                return;
            }
            // GetSet starts before sending, so CommandStatus can end it when the last answer
            // arrives.
            ChangeStatus(DiscoverConnectCmn.Status.GetSet);
            if (!SendConnectionParameters())
            {
                ChangeStatus(DiscoverConnectCmn.Status.Idle);
            }
        }

        /// <summary>
        /// Asks the device for the four settings; the Set...Value members take the answers.
        /// </summary>
        public void GetConnectionParameters()
        {
            ChangeStatus(DiscoverConnectCmn.Status.GetSet);
            // Drops entries left from an earlier get that was cut short.
            pendingGets.Clear();
            // Both ID arrays hold four entries, so ParamIds.Length bounds the Ble3 loop too.
            for (int i = 0; i < ParamIds.Length; i++)
            {
                bool sent;
                if (Ble3)
                {
                    devForm.GAP_GetParamValueBle3.paramId = ParamIdsBle3[i];
                    sent = devForm.sendCmds.Send(devForm.GAP_GetParamValueBle3);
                }
                else
                {
                    // Non-Ble3 gets always read the 1M PHY's parameters, matching the 1M-only
                    // writes in SendConnectionParameters.
                    devForm.GapInit_getPhyParam.phy = InitPhys.Phy1M;
                    devForm.GapInit_getPhyParam.paramId = ParamIds[i];
                    sent = devForm.sendCmds.Send(devForm.GapInit_getPhyParam);
                }
                if (!sent)
                {
                    pendingGets.Clear();
                    ChangeStatus(DiscoverConnectCmn.Status.Idle);
                    return;
                }
                // Enqueued only after a successful send, in the order CommandStatus will dequeue.
                pendingGets.Enqueue((ConnParam)i);
            }
        }

        private void SetParamValue(ConnParam connParam, uint value)
        {
            // Anything other than the first three goes to the supervision timeout.
            switch (connParam)
            {
                case ConnParam.MinConnInt:
                    SetMinConnIntValue(value);
                    break;
                case ConnParam.MaxConnInt:
                    SetMaxConnIntValue(value);
                    break;
                case ConnParam.PeripheralLatency:
                    SetPeripheralLatencyValue(value);
                    break;
                default:
                    SetSupervisionTimeoutValue(value);
                    break;
            }
        }

        /// <summary>
        /// Used for values read from the device: logged, then put into the field.
        /// </summary>
        public void SetMinConnIntValue(uint value)
        {
            DisplayMsg(SharedAppObjs.MsgType.Info, "Device Min Connection Interval = " + value);
            SetMinConnInt(value);
        }

        public void SetMaxConnIntValue(uint value)
        {
            DisplayMsg(SharedAppObjs.MsgType.Info, "Device Max Connection Interval = " + value);
            SetMaxConnInt(value);
        }

        public void SetPeripheralLatencyValue(uint value)
        {
            DisplayMsg(SharedAppObjs.MsgType.Info, "Device Peripheral Latency = " + value);
            SetPeripheralLatency(value);
        }

        public void SetSupervisionTimeoutValue(uint value)
        {
            DisplayMsg(SharedAppObjs.MsgType.Info, "Device Supervision Timeout = " + value);
            SetSupervisionTimeout(value);
        }

        /// <summary>
        /// These pass the value straight to the settings form without logging.
        /// </summary>
        public void SetMinConnInt(uint interval) { connSettingsForm.SetMinConnInt(interval); }
        public void SetMaxConnInt(uint interval) { connSettingsForm.SetMaxConnInt(interval); }
        public void SetPeripheralLatency(uint latency) { connSettingsForm.SetPeripheralLatency(latency); }
        public void SetSupervisionTimeout(uint timeout) { connSettingsForm.SetSupervisionTimeout(timeout); }

        /// <summary>
        /// Puts the stored connection settings into the fields; false when they fail the check.
        /// </summary>
        public bool LoadUserConnectionSettings()
        {
            // The four stored values go into the fields before they are checked, so invalid ones
            // are still shown.
            SetMinConnInt(Properties.Settings.Default.Connection_MinInterval);
            SetMaxConnInt(Properties.Settings.Default.Connection_MaxInterval);
            SetPeripheralLatency(Properties.Settings.Default.Connection_PeripheralLatency);
            SetSupervisionTimeout(Properties.Settings.Default.Connection_SupervisionTimeout);
            // The settings form's own check, without the pop-up that CheckConnectionSettings adds.
            return connSettingsForm.CheckConnectionSettings();
        }

        public void LoadValues()
        {
            // Only logged, with no pop-up, because this also runs on Load.
            if (!LoadUserConnectionSettings())
            {
                DisplayMsg(SharedAppObjs.MsgType.Warning, "Stored Connection Settings Are Invalid");
            }
        }

        /// <summary>
        /// Stores the connection settings if they pass the check.
        /// </summary>
        public void SaveValues()
        {
            // Invalid settings are never stored; the pop-up explains the rule.
            if (!CheckConnectionSettings())
            {
                return;
            }
            uint[] values = GetParamValues();
            Properties.Settings.Default.Connection_MinInterval = values[0];
            Properties.Settings.Default.Connection_MaxInterval = values[1];
            Properties.Settings.Default.Connection_PeripheralLatency = values[2];
            Properties.Settings.Default.Connection_SupervisionTimeout = values[3];
            // Persists the user settings that LoadUserConnectionSettings reads back.
            Properties.Settings.Default.Save();
        }

        private static string PhyName(byte phy)
        {
            // PHY codes 1 to 3 map to PhyNames, e.g. 2 gives "2M". Codes 0 and 4 give "0x00" and
            // "0x04".
            return phy >= 1 && phy <= ScanConnectForm.PhyNames.Length ? ScanConnectForm.PhyNames[phy - 1] : "0x" + phy.ToString("X2");
        }

        private static string StatusText(byte status)
        {
            // Success, or e.g. 0x0C gives "Failed (0x0C)".
            return status == Success ? "Success" : "Failed (0x" + status.ToString("X2") + ")";
        }

        /// <summary>
        /// No status change; the answer arrives in DisplayReadPhyInfo.
        /// </summary>
        public void ReadPhy()
        {
            ushort? connHandle = GetConnHandle();
            if (connHandle != null)
            {
                devForm.HCI_LEReadPhy.handle = connHandle.Value;
                devForm.sendCmds.Send(devForm.HCI_LEReadPhy);
            }
        }

        /// <summary>
        /// Asks for the chosen PHY in both directions.
        /// </summary>
        public void SetPhy()
        {
            ushort? connHandle = GetConnHandle();
            if (connHandle != null)
            {
                // The list index follows PhyNames: 0 is 1M, 1 is 2M, 2 is Coded. Exactly one PHY
                // is enabled, the same one in both directions.
                int phy = scanConnForm.cbPhy.SelectedIndex;
                HCI_LESetPhy setPhy = devForm.HCI_LESetPhy;
                setPhy.handle = connHandle.Value;
                // Makes the device use the transmit and receive choices below.
                setPhy.allPhys = AllPhys.UseTxRxPhy;
                setPhy.txPhy1M = setPhy.rxPhy1M = phy == 0 ? EnableDisable.Enable : EnableDisable.Disable;
                setPhy.txPhy2M = setPhy.rxPhy2M = phy == 1 ? EnableDisable.Enable : EnableDisable.Disable;
                setPhy.txPhyCoded = setPhy.rxPhyCoded = phy == 2 ? EnableDisable.Enable : EnableDisable.Disable;
                // No status change; results come through DisplaySetPhyInfo and
                // DisplayHCI_LE_PhyUpdateCompleteEvent.
                devForm.sendCmds.Send(setPhy);
            }
        }

        public void DisplayReadPhyInfo(HCIReplies.HCI_CommandCompleteEvent.LE_ReadPhyRsp readPhyRsp, byte status)
        {
            string msg = "Read PHY 0x" + readPhyRsp.handle.ToString("X4") + ": " + StatusText(status);
            if (status == Success)
            {
                // The label changes only on success; after a failure it keeps the last known PHYs.
                scanConnForm.lblPhyInfo.Text = "Tx PHY: " + PhyName(readPhyRsp.txPhy) + "  Rx PHY: " + PhyName(readPhyRsp.rxPhy);
                msg += ", " + scanConnForm.lblPhyInfo.Text;
            }
            DisplayMsg(status == Success ? SharedAppObjs.MsgType.Info : SharedAppObjs.MsgType.Warning, msg);
        }

        public void DisplaySetPhyInfo(byte status)
        {
            // Logged as a warning for any non-zero status.
            DisplayMsg(status == Success ? SharedAppObjs.MsgType.Info : SharedAppObjs.MsgType.Warning, "Set PHY: " + StatusText(status));
        }

        public void DisplayHCI_LE_PhyUpdateCompleteEvent(HCIReplies.HCI_LE_GenericReportEvent.HCI_LE_PhyUpdateCompleteEvent phyUpdate)
        {
            string msg = "PHY Update 0x" + phyUpdate.handle.ToString("X4") + ": " + StatusText(phyUpdate.status);
            if (phyUpdate.status == Success)
            {
                // Same label format as DisplayReadPhyInfo, so either answer leaves the latest PHYs
                // shown.
                scanConnForm.lblPhyInfo.Text = "Tx PHY: " + PhyName(phyUpdate.txPhy) + "  Rx PHY: " + PhyName(phyUpdate.rxPhy);
                msg += ", " + scanConnForm.lblPhyInfo.Text;
            }
            DisplayMsg(phyUpdate.status == Success ? SharedAppObjs.MsgType.Info : SharedAppObjs.MsgType.Warning, msg);
        }
    }
}
