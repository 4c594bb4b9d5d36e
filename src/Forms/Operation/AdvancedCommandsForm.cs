/*
 * Shows the command objects held by the owning DeviceForm as a tree, lets the user view and edit
 * the selected one in a property grid, and sends it. On Load, LoadHCICmds builds protocol group
 * nodes whose leaves carry a command object in Tag. It picks Ble3 or non-Ble3 variants from
 * SharedAppObjs.bleType and adds a Unit Test branch only when SharedAppObjs.unitTest is set.
 * Selecting a node binds its Tag to the grid, and double-click, the Send button and the context
 * menu all call SendCommand. SendCommand switches on the node's text: named cases run dedicated
 * flows or DeviceForm test routines, and any other node with a Tag is sent through a SendCmds.Send
 * overload found by reflection.
 */
using System;
using System.Windows.Forms;


namespace BTool.Forms.Operation
{
    public partial class AdvancedCommandsForm : System.Windows.Forms.Form
    {
        #region ======================================= DataMembers =======================================

        /// <summary>
        /// Passed as the last argument to every msgBox.UserMsgBox call in this form, so each dialog
        /// it raises names this form as its source.
        /// </summary>
        public const string moduleName = "AdvancedCommandsForm";

        /// <summary>
        /// Public fields the owner assigns after construction. Every call site tests for null
        /// first, so the form still works with either one unset; it just skips logging or progress
        /// display.
        /// </summary>
        public DeviceForm.DisplayMsgDelegate DisplayMsgCallback;
        public FormMain.ShowProgressDelegate ShowProgressCallback;

        //Get this via constructor when created from DeviceForm
        DeviceForm devForm;

        /// UnitTest items
        const String UnitTestStr = "Unit Test";
        /// <summary>
        /// Each unit-test constant is used both as a node's Text in LoadHCICmds and as a case label
        /// in SendCommand, so the label and the dispatch key always stay the same string. Group
        /// labels such as this one and UnitTestStr have no case; selecting one and sending falls to
        /// the default branch, where the null Tag produces the Select A Command First warning.
        /// </summary>
        const String TestMsgsStr = "Test Msgs";
        /// <summary>
        /// Label of the group that holds the Complex_ leaves. Like the other group labels it has no
        /// case in SendCommand.
        /// </summary>
        const String SendComplexMsgsStr = "Send Complex Msgs";
        /// <summary>
        /// Leaf placed inside Test Msgs after the complex group; its case further down calls
        /// DeviceForm.SendAttrDataCmds with no arguments.
        /// </summary>
        const String SendAttrDataMsgsStr = "Send Attr Data Msgs";
        /// <summary>
        /// Last leaf of Test Msgs; its case calls DeviceForm.SendAllMsgs.
        /// </summary>
        const String SendAllMsgsStr = "Send All Msgs";

        /// <summary>
        /// Group label for the event-test leaves below; it has no switch case of its own.
        /// </summary>
        const String TestEventsStr = "Test Events";

        /// <summary>
        /// Each of these seven event labels has a case in SendCommand that first builds a fresh
        /// 255-byte buffer with LoadTestData and then passes it to the DeviceForm routine of the
        /// same name. The text after the dash is part of the label, so it also appears in the tree
        /// and in the case match.
        /// </summary>
        const String SendHCI_CommandCompleteEventsStr = "Send HCI_CommandCompleteEvents - 0x000E";
        const String SendHCI_CommandStatusEventsStr = "Send HCI_CommandStatusEvents - 0x000F";
        const String SendHCI_HardwareErrorEventsStr = "Send HCI_HardwareErrorEvents - 0x0010";
        const String SendHCI_NumberOfCompletedPacketsEventsStr = "Send HCI_NumberOfCompletedPacketsEvents - 0x0013";
        const String SendHCI_LE_GenericReportEventsStr = "Send HCI_LE_GenericReportEvents - 0x003E";
        const String SendHCI_LE_ExtEventsStr = "Send HCI_LE_ExtEvents - 0x00FF";
        const String SendGAP_HCI_ExtentionCommandStatusEventsStr = "Send GAP_HCI_ExtentionCommandStatusEvents - 0x067F";
        /// <summary>
        /// Also receives the 255-byte test buffer, but passes it to DeviceForm.SendAllEvents
        /// instead of a single event routine.
        /// </summary>
        const String SendAllEventsStr = "Send All Events";

        /// <summary>
        /// Unlike the labels above, its case builds no buffer and calls DeviceForm.SendEventWaves
        /// with false.
        /// </summary>
        const String SendAllEventsWavesStr = "Send All Events In Waves";

        /// <summary>
        /// Added directly under the Unit Test node rather than inside a group; its case calls
        /// DeviceForm.SendAllForever.
        /// </summary>
        const String SendAllForeverStr = "Send All Forever";

        /// <summary>
        /// This leaf and the one below hang directly off Unit Test; their cases call
        /// DeviceForm.TestCase and DeviceForm.PeripheralDeviceInit, and neither reads the grid or
        /// the node.
        /// </summary>
        const String TestCaseStr = "Test Case";

        const String PeripheralDeviceInitStr = "Peripheral Device Init";

        /// Complex items
        const String ComplexStr = "Complex_";

        /// <summary>
        /// Used only in pgAdvCmds_Layout to ask whether the program runs under Mono.
        /// </summary>
        GaldaRo.SharedObjects sharedObjs = new GaldaRo.SharedObjects();
        /// <summary>
        /// Shared dialog helper behind every confirmation, warning and error this form shows.
        /// </summary>
        GaldaRo.MsgBox msgBox = new GaldaRo.MsgBox();

        #endregion

        #region ======================================= Form =======================================

        /// <summary>
        /// Kept private so the form cannot be built without a DeviceForm. LoadHCICmds reads every
        /// command object through devForm and would throw on Load if it were unset.
        /// </summary>
        private AdvancedCommandsForm() { }

        public AdvancedCommandsForm(DeviceForm deviceForm)
        {
            // Creates the controls and wires the Load, FormClosing and control event handlers.
            // None of them runs before the form is shown, so assigning devForm afterwards is in
            // time for LoadHCICmds.
            InitializeComponent();
            this.devForm = deviceForm;
        }

        /// <summary>
        /// Runs once, when the form first loads. LoadHCICmds appends group nodes without clearing
        /// the tree, and this handler is its only caller.
        /// </summary>
        private void AdvancedCommandsForm_Load(object sender, EventArgs e)
        {
            LoadToolTips();
            LoadValues();
            // Builds the tree last, after the tooltip and value hooks have run.
            LoadHCICmds();
        }

        /// <summary>
        /// Calls SaveValues on every close, whatever the close reason; SaveValues has an empty
        /// body.
        /// </summary>
        private void AdvancedCommandsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveValues();
        }

        /// <summary>
        /// Attaches hover hints to the command tree, the property grid and the Send button.
        /// </summary>
        private void LoadToolTips()
        {
            // Created locally and not added to components.
            ToolTip toolTip = new ToolTip();

            // Force the ToolTip text to be displayed whether or not the form is active.
            toolTip.ShowAlways = true;

            // Set up the ToolTip text for the controls
            toolTip.SetToolTip(tvAdvCmdList, "Select A Command To Send");

            // Set up the ToolTip text for the controls
            toolTip.SetToolTip(this.pgAdvCmds, "Modify/View Command Data Before Sending");
            // Set up the ToolTip text for the controls
            toolTip.SetToolTip(this.btnSendCommand, "Send The Command");
        }

        /// <summary>
        /// Public hook with an empty body; Load calls it just before the tree is built.
        /// </summary>
        public void LoadValues()
        {
        }

        /// <summary>
        /// Empty body; called from FormClosing.
        /// </summary>
        public void SaveValues()
        {
        }

        /// <summary>
        /// Public and empty; the connection handle string it receives is not used here.
        /// </summary>
        public void UpdateConnHandles(string newConnHandle)
        {
        }
        #endregion

        #region ======================================= Controls =======================================

        /// <summary>
        /// Forwards the flag to the owner's progress callback when one is set. Only turning
        /// progress off resets the cursor and calls UserInputControl, so turning it on leaves the
        /// cursor unchanged. In this form it is called only with true, in the discovery case of
        /// SendCommand.
        /// </summary>
        private void ShowProgress(bool enable)
        {
            //Id the progress bar on the DeviceForm
            if (ShowProgressCallback != null) ShowProgressCallback(enable);

            if (!enable)
            {
                Cursor = Cursors.Default;
                UserInputControl();
            }
        }

        /// <summary>
        /// Public with an empty body; ShowProgress calls it when progress is turned off.
        /// </summary>
        public void UserInputControl()
        {
        }


        /// <summary>
        /// Builds the whole command tree once, at Load. Top-level groups are added in this order:
        /// HCI Extended, L2CAP, ATT, GATT, GAP, GAPBondMgr, GAP AE (non-Ble3 only), Util, HCI,
        /// Misc, and Unit Test (only when SharedAppObjs.unitTest is set). Group nodes get no Tag,
        /// so selecting one empties the grid. Each protocol leaf gets its DeviceForm command object
        /// as Tag and that object's cmdName as Name and Text.
        /// </summary>
        private void LoadHCICmds()
        {

            /// Add the HCI Extended items
            TreeNode hciExtendedNode = new TreeNode()
            {
                Text = "HCI Extended",
                Name = "HCI Extended"
            };
            // The group is added to the tree before its children. AddNewNode then appends to this
            // same TreeNode object, so the leaves appear under it in the order of the calls below.
            tvAdvCmdList.Nodes.Add(hciExtendedNode);

            /// Add the Extended HCI items
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_SetRxGainCmd.cmdName, devForm.HCIExt_SetRxGainCmd);
            // Each call reads the command object from devForm twice, once for its cmdName label
            // and once as the Tag. A leaf's label therefore comes from the object it sends.
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_SetTxPowerCmd.cmdName, devForm.HCIExt_SetTxPowerCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_OnePktPerEvtCmd.cmdName, devForm.HCIExt_OnePktPerEvtCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_ClkDivideOnHaltCmd.cmdName, devForm.HCIExt_ClkDivideOnHaltCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_DeclareNvUsageCmd.cmdName, devForm.HCIExt_DeclareNvUsageCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_DecryptCmd.cmdName, devForm.HCIExt_DecryptCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_SetLocalSupportedFeaturesCmd.cmdName, devForm.HCIExt_SetLocalSupportedFeaturesCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_SetFastTxRespTimeCmd.cmdName, devForm.HCIExt_SetFastTxRespTimeCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_ModemTestTxCmd.cmdName, devForm.HCIExt_ModemTestTxCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_ModemHopTestTxCmd.cmdName, devForm.HCIExt_ModemHopTestTxCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_ModemTestRxCmd.cmdName, devForm.HCIExt_ModemTestRxCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_EndModemTestCmd.cmdName, devForm.HCIExt_EndModemTestCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_SetBDADDRCmd.cmdName, devForm.HCIExt_SetBDADDRCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_SetSCACmd.cmdName, devForm.HCIExt_SetSCACmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_SetFreqTuneCmd.cmdName, devForm.HCIExt_SetFreqTuneCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_SaveFreqTuneCmd.cmdName, devForm.HCIExt_SaveFreqTuneCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_SetMaxDtmTxPowerCmd.cmdName, devForm.HCIExt_SetMaxDtmTxPowerCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_MapPmIoPortCmd.cmdName, devForm.HCIExt_MapPmIoPortCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_DisconnectImmedCmd.cmdName, devForm.HCIExt_DisconnectImmedCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_PacketErrorRateCmd.cmdName, devForm.HCIExt_PacketErrorRateCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_ExtendRfRangeCmd.cmdName, devForm.HCIExt_ExtendRfRangeCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_HaltDuringRfCmd.cmdName, devForm.HCIExt_HaltDuringRfCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_SetPeripheralLatencyOverrideCmd.cmdName, devForm.HCIExt_SetPeripheralLatencyOverrideCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_BuildRevisionCmd.cmdName, devForm.HCIExt_BuildRevisionCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_DelaySleepCmd.cmdName, devForm.HCIExt_DelaySleepCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_ResetSystemCmd.cmdName, devForm.HCIExt_ResetSystemCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_OverlappedProcessingCmd.cmdName, devForm.HCIExt_OverlappedProcessingCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_NumComplPktsLimitCmd.cmdName, devForm.HCIExt_NumComplPktsLimitCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_SetMaxDataLengthCmd.cmdName, devForm.HCIExt_SetMaxDataLengthCmd);
            // For any bleType other than Ble3, four more leaves (the DTM packet count and the
            // three enhanced modem test commands) are inserted here, between the data-length entry
            // and the dBm power entries. Ble3 skips them.
            if (SharedAppObjs.bleType != SharedAppObjs.BleType.Ble3)
            {
                AddNewNode(ref hciExtendedNode, devForm.HCIExt_SetDtmTxPktCntCmd.cmdName, devForm.HCIExt_SetDtmTxPktCntCmd);
                AddNewNode(ref hciExtendedNode, devForm.HCIExt_EnhancedModemTestTxCmd.cmdName, devForm.HCIExt_EnhancedModemTestTxCmd);
                AddNewNode(ref hciExtendedNode, devForm.HCIExt_EnhancedModemHopTestTxCmd.cmdName, devForm.HCIExt_EnhancedModemHopTestTxCmd);
                AddNewNode(ref hciExtendedNode, devForm.HCIExt_EnhancedModemTestRxCmd.cmdName, devForm.HCIExt_EnhancedModemTestRxCmd);
            }
            // These two dBm power leaves close the HCI Extended group for every bleType.
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_SetTxPowerDbmCmd.cmdName, devForm.HCIExt_SetTxPowerDbmCmd);
            AddNewNode(ref hciExtendedNode, devForm.HCIExt_SetMaxDtmTxPowerDbmCmd.cmdName, devForm.HCIExt_SetMaxDtmTxPowerDbmCmd);

            /// Add the L2CAP items
            TreeNode l2capNode = new TreeNode()
            {
                Text = "L2CAP",
                Name = "L2CAP"
            };
            // The L2CAP group holds twelve leaves, none of them conditional on bleType.
            tvAdvCmdList.Nodes.Add(l2capNode);

            AddNewNode(ref l2capNode, devForm.L2CAP_DisconnectReq.cmdName, devForm.L2CAP_DisconnectReq);
            AddNewNode(ref l2capNode, devForm.L2CAP_InfoReq.cmdName, devForm.L2CAP_InfoReq);
            AddNewNode(ref l2capNode, devForm.L2CAP_ConnParamUpdateReq.cmdName, devForm.L2CAP_ConnParamUpdateReq);
            AddNewNode(ref l2capNode, devForm.L2CAP_ConnectReq.cmdName, devForm.L2CAP_ConnectReq);
            AddNewNode(ref l2capNode, devForm.L2CAP_ConnectRsp.cmdName, devForm.L2CAP_ConnectRsp);
            AddNewNode(ref l2capNode, devForm.L2CAP_FlowCtrlCredit.cmdName, devForm.L2CAP_FlowCtrlCredit);
            AddNewNode(ref l2capNode, devForm.L2CAP_SendData.cmdName, devForm.L2CAP_SendData);
            AddNewNode(ref l2capNode, devForm.L2CAP_RegisterPsm.cmdName, devForm.L2CAP_RegisterPsm);
            AddNewNode(ref l2capNode, devForm.L2CAP_DeregisterPsm.cmdName, devForm.L2CAP_DeregisterPsm);
            AddNewNode(ref l2capNode, devForm.L2CAP_PsmInfo.cmdName, devForm.L2CAP_PsmInfo);
            AddNewNode(ref l2capNode, devForm.L2CAP_PsmChannels.cmdName, devForm.L2CAP_PsmChannels);
            AddNewNode(ref l2capNode, devForm.L2CAP_ChannelInfo.cmdName, devForm.L2CAP_ChannelInfo);

            /// Add the Attribute items
            TreeNode attrNode = new TreeNode()
            {
                Text = "ATT",
                Name = "ATT"
            };
            // The ATT group holds twenty-six request, response, notification and indication
            // leaves, added for every bleType.
            tvAdvCmdList.Nodes.Add(attrNode);

            AddNewNode(ref attrNode, devForm.ATT_ErrorRsp.cmdName, devForm.ATT_ErrorRsp);
            AddNewNode(ref attrNode, devForm.ATT_ExchangeMTUReq.cmdName, devForm.ATT_ExchangeMTUReq);
            AddNewNode(ref attrNode, devForm.ATT_ExchangeMTURsp.cmdName, devForm.ATT_ExchangeMTURsp);
            AddNewNode(ref attrNode, devForm.ATT_FindInfoReq.cmdName, devForm.ATT_FindInfoReq);
            AddNewNode(ref attrNode, devForm.ATT_FindInfoRsp.cmdName, devForm.ATT_FindInfoRsp);
            AddNewNode(ref attrNode, devForm.ATT_FindByTypeValueReq.cmdName, devForm.ATT_FindByTypeValueReq);
            AddNewNode(ref attrNode, devForm.ATT_FindByTypeValueRsp.cmdName, devForm.ATT_FindByTypeValueRsp);
            AddNewNode(ref attrNode, devForm.ATT_ReadByTypeReq.cmdName, devForm.ATT_ReadByTypeReq);
            AddNewNode(ref attrNode, devForm.ATT_ReadByTypeRsp.cmdName, devForm.ATT_ReadByTypeRsp);
            AddNewNode(ref attrNode, devForm.ATT_ReadReq.cmdName, devForm.ATT_ReadReq);
            AddNewNode(ref attrNode, devForm.ATT_ReadRsp.cmdName, devForm.ATT_ReadRsp);
            AddNewNode(ref attrNode, devForm.ATT_ReadBlobReq.cmdName, devForm.ATT_ReadBlobReq);
            AddNewNode(ref attrNode, devForm.ATT_ReadBlobRsp.cmdName, devForm.ATT_ReadBlobRsp);
            AddNewNode(ref attrNode, devForm.ATT_ReadMultiReq.cmdName, devForm.ATT_ReadMultiReq);
            AddNewNode(ref attrNode, devForm.ATT_ReadMultiRsp.cmdName, devForm.ATT_ReadMultiRsp);
            AddNewNode(ref attrNode, devForm.ATT_ReadByGrpTypeReq.cmdName, devForm.ATT_ReadByGrpTypeReq);
            AddNewNode(ref attrNode, devForm.ATT_ReadByGrpTypeRsp.cmdName, devForm.ATT_ReadByGrpTypeRsp);
            AddNewNode(ref attrNode, devForm.ATT_WriteReq.cmdName, devForm.ATT_WriteReq);
            AddNewNode(ref attrNode, devForm.ATT_WriteRsp.cmdName, devForm.ATT_WriteRsp);
            AddNewNode(ref attrNode, devForm.ATT_PrepareWriteReq.cmdName, devForm.ATT_PrepareWriteReq);
            AddNewNode(ref attrNode, devForm.ATT_PrepareWriteRsp.cmdName, devForm.ATT_PrepareWriteRsp);
            AddNewNode(ref attrNode, devForm.ATT_ExecuteWriteReq.cmdName, devForm.ATT_ExecuteWriteReq);
            AddNewNode(ref attrNode, devForm.ATT_ExecuteWriteRsp.cmdName, devForm.ATT_ExecuteWriteRsp);
            AddNewNode(ref attrNode, devForm.ATT_HandleValueNotification.cmdName, devForm.ATT_HandleValueNotification);
            AddNewNode(ref attrNode, devForm.ATT_HandleValueIndication.cmdName, devForm.ATT_HandleValueIndication);
            AddNewNode(ref attrNode, devForm.ATT_HandleValueConfirmation.cmdName, devForm.ATT_HandleValueConfirmation);

            /// Add the GATT items
            TreeNode gattNode = new TreeNode()
            {
                Text = "GATT",
                Name = "GATT"
            };
            // The GATT group holds twenty-five leaves, added for every bleType.
            tvAdvCmdList.Nodes.Add(gattNode);

            AddNewNode(ref gattNode, devForm.GATT_ExchangeMTU.cmdName, devForm.GATT_ExchangeMTU);
            AddNewNode(ref gattNode, devForm.GATT_DiscAllPrimaryServices.cmdName, devForm.GATT_DiscAllPrimaryServices);
            AddNewNode(ref gattNode, devForm.GATT_DiscPrimaryServiceByUUID.cmdName, devForm.GATT_DiscPrimaryServiceByUUID);
            AddNewNode(ref gattNode, devForm.GATT_FindIncludedServices.cmdName, devForm.GATT_FindIncludedServices);
            AddNewNode(ref gattNode, devForm.GATT_DiscAllChars.cmdName, devForm.GATT_DiscAllChars);
            AddNewNode(ref gattNode, devForm.GATT_DiscCharsByUUID.cmdName, devForm.GATT_DiscCharsByUUID);
            AddNewNode(ref gattNode, devForm.GATT_DiscAllCharDescs.cmdName, devForm.GATT_DiscAllCharDescs);
            AddNewNode(ref gattNode, devForm.GATT_ReadCharValue.cmdName, devForm.GATT_ReadCharValue);
            AddNewNode(ref gattNode, devForm.GATT_ReadUsingCharUUID.cmdName, devForm.GATT_ReadUsingCharUUID);
            AddNewNode(ref gattNode, devForm.GATT_ReadLongCharValue.cmdName, devForm.GATT_ReadLongCharValue);
            AddNewNode(ref gattNode, devForm.GATT_ReadMultiCharValues.cmdName, devForm.GATT_ReadMultiCharValues);
            AddNewNode(ref gattNode, devForm.GATT_WriteNoRsp.cmdName, devForm.GATT_WriteNoRsp);
            AddNewNode(ref gattNode, devForm.GATT_SignedWriteNoRsp.cmdName, devForm.GATT_SignedWriteNoRsp);
            AddNewNode(ref gattNode, devForm.GATT_WriteCharValue.cmdName, devForm.GATT_WriteCharValue);
            AddNewNode(ref gattNode, devForm.GATT_WriteLongCharValue.cmdName, devForm.GATT_WriteLongCharValue);
            AddNewNode(ref gattNode, devForm.GATT_ReliableWrites.cmdName, devForm.GATT_ReliableWrites);
            AddNewNode(ref gattNode, devForm.GATT_ReadCharDesc.cmdName, devForm.GATT_ReadCharDesc);
            AddNewNode(ref gattNode, devForm.GATT_ReadLongCharDesc.cmdName, devForm.GATT_ReadLongCharDesc);
            AddNewNode(ref gattNode, devForm.GATT_WriteCharDesc.cmdName, devForm.GATT_WriteCharDesc);
            AddNewNode(ref gattNode, devForm.GATT_WriteLongCharDesc.cmdName, devForm.GATT_WriteLongCharDesc);
            AddNewNode(ref gattNode, devForm.GATT_Notification.cmdName, devForm.GATT_Notification);
            AddNewNode(ref gattNode, devForm.GATT_Indication.cmdName, devForm.GATT_Indication);
            AddNewNode(ref gattNode, devForm.GATT_AddService.cmdName, devForm.GATT_AddService);
            AddNewNode(ref gattNode, devForm.GATT_DelService.cmdName, devForm.GATT_DelService);
            AddNewNode(ref gattNode, devForm.GATT_AddAttribute.cmdName, devForm.GATT_AddAttribute);

            /// Add the GAP items
            TreeNode gapNode = new TreeNode()
            {
                Text = "GAP",
                Name = "GAP"
            };
            tvAdvCmdList.Nodes.Add(gapNode);

            // Exactly one device-init leaf is added, always first in the GAP group: the general
            // one for non-Ble3, the Ble3 variant otherwise.
            if (SharedAppObjs.bleType != SharedAppObjs.BleType.Ble3)
                AddNewNode(ref gapNode, devForm.GAP_DeviceInit.cmdName, devForm.GAP_DeviceInit);
            else
                AddNewNode(ref gapNode, devForm.GAP_DeviceInitBle3.cmdName, devForm.GAP_DeviceInitBle3);
            // Ble3 only: seven address, discovery, advertising and link-establishment leaves
            // follow the init entry. For other bleTypes nothing is added at this position.
            if (SharedAppObjs.bleType == SharedAppObjs.BleType.Ble3)
            {
                AddNewNode(ref gapNode, devForm.GAP_ConfigDeviceAddrBle3.cmdName, devForm.GAP_ConfigDeviceAddrBle3);
                AddNewNode(ref gapNode, devForm.GAP_DeviceDiscoveryRequestBle3.cmdName, devForm.GAP_DeviceDiscoveryRequestBle3);
                AddNewNode(ref gapNode, devForm.GAP_DeviceDiscoveryCancelBle3.cmdName, devForm.GAP_DeviceDiscoveryCancelBle3);
                AddNewNode(ref gapNode, devForm.GAP_MakeDiscoverableBle3.cmdName, devForm.GAP_MakeDiscoverableBle3);
                AddNewNode(ref gapNode, devForm.GAP_UpdateAdvertisingDataBle3.cmdName, devForm.GAP_UpdateAdvertisingDataBle3);
                AddNewNode(ref gapNode, devForm.GAP_EndDiscoverableBle3.cmdName, devForm.GAP_EndDiscoverableBle3);
                AddNewNode(ref gapNode, devForm.GAP_EstablishLinkRequestBle3.cmdName, devForm.GAP_EstablishLinkRequestBle3);
            }
            // The nine leaves from here through the link-parameter reply are added for every
            // bleType.
            AddNewNode(ref gapNode, devForm.GAP_TerminateLinkRequest.cmdName, devForm.GAP_TerminateLinkRequest);
            AddNewNode(ref gapNode, devForm.GAP_Authenticate.cmdName, devForm.GAP_Authenticate);
            AddNewNode(ref gapNode, devForm.GAP_PasskeyUpdate.cmdName, devForm.GAP_PasskeyUpdate);
            AddNewNode(ref gapNode, devForm.GAP_PeripheralSecurityRequest.cmdName, devForm.GAP_PeripheralSecurityRequest);
            AddNewNode(ref gapNode, devForm.GAP_Signable.cmdName, devForm.GAP_Signable);
            AddNewNode(ref gapNode, devForm.GAP_Bond.cmdName, devForm.GAP_Bond);
            AddNewNode(ref gapNode, devForm.GAP_TerminateAuth.cmdName, devForm.GAP_TerminateAuth);
            AddNewNode(ref gapNode, devForm.GAP_UpdateLinkParamReq.cmdName, devForm.GAP_UpdateLinkParamReq);
            AddNewNode(ref gapNode, devForm.GAP_UpdateLinkParamReqReply.cmdName, devForm.GAP_UpdateLinkParamReqReply);
            // The rest of the GAP group depends on bleType: five leaves for non-Ble3, or six
            // Ble3-specific leaves otherwise.
            if (SharedAppObjs.bleType != SharedAppObjs.BleType.Ble3)
            {
                AddNewNode(ref gapNode, devForm.GAP_RegisterConnEvent.cmdName, devForm.GAP_RegisterConnEvent);
                AddNewNode(ref gapNode, devForm.GAP_Config_SetParameter.cmdName, devForm.GAP_Config_SetParameter);
                AddNewNode(ref gapNode, devForm.GAP_SetParamValue.cmdName, devForm.GAP_SetParamValue);
                AddNewNode(ref gapNode, devForm.GAP_GetParamValue.cmdName, devForm.GAP_GetParamValue);
                AddNewNode(ref gapNode, devForm.GAP_SetPrivacyMode.cmdName, devForm.GAP_SetPrivacyMode);
            }
            else
            {
                AddNewNode(ref gapNode, devForm.GAP_SetParamValueBle3.cmdName, devForm.GAP_SetParamValueBle3);
                AddNewNode(ref gapNode, devForm.GAP_GetParamValueBle3.cmdName, devForm.GAP_GetParamValueBle3);
                AddNewNode(ref gapNode, devForm.GAP_ResolvePrivateAddrBle3.cmdName, devForm.GAP_ResolvePrivateAddrBle3);
                AddNewNode(ref gapNode, devForm.GAP_SetAdvTokenBle3.cmdName, devForm.GAP_SetAdvTokenBle3);
                AddNewNode(ref gapNode, devForm.GAP_RemoveAdvTokenBle3.cmdName, devForm.GAP_RemoveAdvTokenBle3);
                AddNewNode(ref gapNode, devForm.GAP_UpdateAdvTokensBle3.cmdName, devForm.GAP_UpdateAdvTokensBle3);
            }

            /// Add the GAPBondMgr items
            TreeNode gapBondMgrNode = new TreeNode()
            {
                Text = "GAPBondMgr",
                Name = "GAPBondMgr"
            };
            tvAdvCmdList.Nodes.Add(gapBondMgrNode);

            // GAPBondMgr set and get parameter leaves, picked by bleType.
            if (SharedAppObjs.bleType != SharedAppObjs.BleType.Ble3)
            {
                AddNewNode(ref gapBondMgrNode, devForm.GAPBondMgr_SetParameter.cmdName, devForm.GAPBondMgr_SetParameter);
                AddNewNode(ref gapBondMgrNode, devForm.GAPBondMgr_GetParameter.cmdName, devForm.GAPBondMgr_GetParameter);
            }
            else
            {
                AddNewNode(ref gapBondMgrNode, devForm.GAPBondMgr_SetParameterBle3.cmdName, devForm.GAPBondMgr_SetParameterBle3);
                AddNewNode(ref gapBondMgrNode, devForm.GAPBondMgr_GetParameter.cmdName, devForm.GAPBondMgr_GetParameterBle3);
            }
            // Pairing, address lookup and passcode response are offered only for non-Ble3. The
            // service-change and SM leaves after this block appear for every bleType.
            if (SharedAppObjs.bleType != SharedAppObjs.BleType.Ble3)
            {
                AddNewNode(ref gapBondMgrNode, devForm.GAPBondMgr_Pair.cmdName, devForm.GAPBondMgr_Pair);
                AddNewNode(ref gapBondMgrNode, devForm.GAPBondMgr_FindAddr.cmdName, devForm.GAPBondMgr_FindAddr);
                AddNewNode(ref gapBondMgrNode, devForm.GAPBondMgr_PasscodeRsp.cmdName, devForm.GAPBondMgr_PasscodeRsp);
            }
            AddNewNode(ref gapBondMgrNode, devForm.GAPBondMgr_ServiceChangeInd.cmdName, devForm.GAPBondMgr_ServiceChangeInd);
            AddNewNode(ref gapBondMgrNode, devForm.SM_RegisterTask.cmdName, devForm.SM_RegisterTask);
            AddNewNode(ref gapBondMgrNode, devForm.SM_GetEccKeys.cmdName, devForm.SM_GetEccKeys);
            AddNewNode(ref gapBondMgrNode, devForm.SM_GetDHKey.cmdName, devForm.SM_GetDHKey);
            AddNewNode(ref gapBondMgrNode, devForm.SM_GetScConfirmOob.cmdName, devForm.SM_GetScConfirmOob);
            AddNewNode(ref gapBondMgrNode, devForm.GAPBondMgr_SCGetLocalOOBParameters.cmdName, devForm.GAPBondMgr_SCGetLocalOOBParameters);
            AddNewNode(ref gapBondMgrNode, devForm.GAPBondMgr_SCSetRemoteOOBParameters.cmdName, devForm.GAPBondMgr_SCSetRemoteOOBParameters);

            /// Add the GAP AE items
            if (SharedAppObjs.bleType != SharedAppObjs.BleType.Ble3)
            {
                // Non-Ble3 only. The GAP AE group sits between GAPBondMgr and Util and holds three
                // runs of leaves: advertising, scanning and initiating.
                TreeNode gapNodeAE = new TreeNode()
                {
                    Text = "GAP AE"
                };
                // Name is set after the initializer, but the result matches the other groups,
                // whose Text and Name hold the same string.
                gapNodeAE.Name = "GAP AE";
                tvAdvCmdList.Nodes.Add(gapNodeAE);

                // Advertising-set leaves, from create through periodic advertising enable.
                AddNewNode(ref gapNodeAE, devForm.GapAdv_create.cmdName, devForm.GapAdv_create);
                AddNewNode(ref gapNodeAE, devForm.GapAdv_enable.cmdName, devForm.GapAdv_enable);
                AddNewNode(ref gapNodeAE, devForm.GapAdv_disable.cmdName, devForm.GapAdv_disable);
                AddNewNode(ref gapNodeAE, devForm.GapAdv_destroy.cmdName, devForm.GapAdv_destroy);
                AddNewNode(ref gapNodeAE, devForm.GapAdv_setParam.cmdName, devForm.GapAdv_setParam);
                AddNewNode(ref gapNodeAE, devForm.GapAdv_getParam.cmdName, devForm.GapAdv_getParam);
                AddNewNode(ref gapNodeAE, devForm.GapAdv_loadData.cmdName, devForm.GapAdv_loadData);
                AddNewNode(ref gapNodeAE, devForm.GapAdv_setEventMask.cmdName, devForm.GapAdv_setEventMask);
                AddNewNode(ref gapNodeAE, devForm.GapAdv_SetPeriodicAdvParams.cmdName, devForm.GapAdv_SetPeriodicAdvParams);
                AddNewNode(ref gapNodeAE, devForm.GapAdv_setPeriodicAdvData.cmdName, devForm.GapAdv_setPeriodicAdvData);
                AddNewNode(ref gapNodeAE, devForm.GapAdv_SetPeriodicAdvEnable.cmdName, devForm.GapAdv_SetPeriodicAdvEnable);

                // Scanning leaves, including periodic-advertising sync and periodic list
                // management, follow in the same flat group.
                AddNewNode(ref gapNodeAE, devForm.GapScan_enable.cmdName, devForm.GapScan_enable);
                AddNewNode(ref gapNodeAE, devForm.GapScan_disable.cmdName, devForm.GapScan_disable);
                AddNewNode(ref gapNodeAE, devForm.GapScan_setPhyParams.cmdName, devForm.GapScan_setPhyParams);
                AddNewNode(ref gapNodeAE, devForm.GapScan_getPhyParams.cmdName, devForm.GapScan_getPhyParams);
                AddNewNode(ref gapNodeAE, devForm.GapScan_setParam.cmdName, devForm.GapScan_setParam);
                AddNewNode(ref gapNodeAE, devForm.GapScan_getParam.cmdName, devForm.GapScan_getParam);
                AddNewNode(ref gapNodeAE, devForm.GapScan_setEventMask.cmdName, devForm.GapScan_setEventMask);
                AddNewNode(ref gapNodeAE, devForm.GapScan_getAdvReport.cmdName, devForm.GapScan_getAdvReport);
                AddNewNode(ref gapNodeAE, devForm.GapScan_PeriodicAdvCreateSync.cmdName, devForm.GapScan_PeriodicAdvCreateSync);
                AddNewNode(ref gapNodeAE, devForm.GapScan_PeriodicAdvCreateSyncCancel.cmdName, devForm.GapScan_PeriodicAdvCreateSyncCancel);
                AddNewNode(ref gapNodeAE, devForm.GapScan_PeriodicAdvTerminateSync.cmdName, devForm.GapScan_PeriodicAdvTerminateSync);
                AddNewNode(ref gapNodeAE, devForm.GapScan_SetPeriodicAdvReceiveEnable.cmdName, devForm.GapScan_SetPeriodicAdvReceiveEnable);
                AddNewNode(ref gapNodeAE, devForm.GapScan_AddDeviceToPeriodicAdvList.cmdName, devForm.GapScan_AddDeviceToPeriodicAdvList);
                AddNewNode(ref gapNodeAE, devForm.GapScan_RemoveDeviceFromPeriodicAdvList.cmdName, devForm.GapScan_RemoveDeviceFromPeriodicAdvList);
                AddNewNode(ref gapNodeAE, devForm.GapScan_ReadPeriodicAdvListSize.cmdName, devForm.GapScan_ReadPeriodicAdvListSize);
                AddNewNode(ref gapNodeAE, devForm.GapScan_ClearPeriodicAdvList.cmdName, devForm.GapScan_ClearPeriodicAdvList);

                // Initiator leaves close the GAP AE group.
                AddNewNode(ref gapNodeAE, devForm.GapInit_setPhyParam.cmdName, devForm.GapInit_setPhyParam);
                AddNewNode(ref gapNodeAE, devForm.GapInit_getPhyParam.cmdName, devForm.GapInit_getPhyParam);
                AddNewNode(ref gapNodeAE, devForm.GapInit_connect.cmdName, devForm.GapInit_connect);
                AddNewNode(ref gapNodeAE, devForm.GapInit_connectWl.cmdName, devForm.GapInit_connectWl);
                AddNewNode(ref gapNodeAE, devForm.GapInit_cancelConnect.cmdName, devForm.GapInit_cancelConnect);
            }

            /// Add the Util items
            TreeNode utilNode = new TreeNode()
            {
                Text = "Util",
                Name = "Util"
            };
            tvAdvCmdList.Nodes.Add(utilNode);

            // Util group. A node whose Text is UTIL_ForceBoot is caught by its own case in
            // SendCommand, which asks for confirmation before sending.
            AddNewNode(ref utilNode, devForm.UTIL_NVRead.cmdName, devForm.UTIL_NVRead);
            AddNewNode(ref utilNode, devForm.UTIL_NVWrite.cmdName, devForm.UTIL_NVWrite);
            AddNewNode(ref utilNode, devForm.UTIL_ForceBoot.cmdName, devForm.UTIL_ForceBoot);

            /// Add the HCI items
            TreeNode hciNode = new TreeNode()
            {
                Text = "HCI",
                Name = "HCI"
            };
            tvAdvCmdList.Nodes.Add(hciNode);

            // The HCI group's first twenty leaves are added for every bleType. PHY and
            // TX-power/RF-path leaves are added only for non-Ble3. The two enhanced test leaves
            // and the privacy-mode leaf are always added.
            AddNewNode(ref hciNode, devForm.HCI_Reset.cmdName, devForm.HCI_Reset);
            AddNewNode(ref hciNode, devForm.HCI_ReadLocalSupportedFeatures.cmdName, devForm.HCI_ReadLocalSupportedFeatures);
            AddNewNode(ref hciNode, devForm.HCI_ReadBdAddr.cmdName, devForm.HCI_ReadBdAddr);
            AddNewNode(ref hciNode, devForm.HCI_ReadRSSI.cmdName, devForm.HCI_ReadRSSI);
            AddNewNode(ref hciNode, devForm.HCI_LEReadLocalSupportedFeatures.cmdName, devForm.HCI_LEReadLocalSupportedFeatures);
            AddNewNode(ref hciNode, devForm.HCI_LEReadWhiteListSize.cmdName, devForm.HCI_LEReadWhiteListSize);
            AddNewNode(ref hciNode, devForm.HCI_LEClearWhiteList.cmdName, devForm.HCI_LEClearWhiteList);
            AddNewNode(ref hciNode, devForm.HCI_LEAddDeviceToWhiteList.cmdName, devForm.HCI_LEAddDeviceToWhiteList);
            AddNewNode(ref hciNode, devForm.HCI_LERemoveDeviceFromWhiteList.cmdName, devForm.HCI_LERemoveDeviceFromWhiteList);
            AddNewNode(ref hciNode, devForm.HCI_LEConnectionUpdate.cmdName, devForm.HCI_LEConnectionUpdate);
            AddNewNode(ref hciNode, devForm.HCI_LELongTermKeyRequestedReply.cmdName, devForm.HCI_LELongTermKeyRequestedReply);
            AddNewNode(ref hciNode, devForm.HCI_LELongTermKeyRequestedNegativeReply.cmdName, devForm.HCI_LELongTermKeyRequestedNegativeReply);
            AddNewNode(ref hciNode, devForm.HCI_LEReceiverTest.cmdName, devForm.HCI_LEReceiverTest);
            AddNewNode(ref hciNode, devForm.HCI_LETransmitterTest.cmdName, devForm.HCI_LETransmitterTest);
            AddNewNode(ref hciNode, devForm.HCI_LETestEnd.cmdName, devForm.HCI_LETestEnd);
            AddNewNode(ref hciNode, devForm.HCI_LERemoteConnectionParameterRequestReply.cmdName, devForm.HCI_LERemoteConnectionParameterRequestReply);
            AddNewNode(ref hciNode, devForm.HCI_LERemoteConnectionParameterRequestNegativeReply.cmdName, devForm.HCI_LERemoteConnectionParameterRequestNegativeReply);
            AddNewNode(ref hciNode, devForm.HCI_LESetDataLength.cmdName, devForm.HCI_LESetDataLength);
            AddNewNode(ref hciNode, devForm.HCI_LESetResolvablePrivateAddressTimeout.cmdName, devForm.HCI_LESetResolvablePrivateAddressTimeout);
            AddNewNode(ref hciNode, devForm.HCI_LEReadMaxDataLength.cmdName, devForm.HCI_LEReadMaxDataLength);

            // PHY read and set leaves, non-Ble3 only.
            if (SharedAppObjs.bleType != SharedAppObjs.BleType.Ble3)
            {
                AddNewNode(ref hciNode, devForm.HCI_LEReadPhy.cmdName, devForm.HCI_LEReadPhy);
                AddNewNode(ref hciNode, devForm.HCI_LESetDefaultPhy.cmdName, devForm.HCI_LESetDefaultPhy);
                AddNewNode(ref hciNode, devForm.HCI_LESetPhy.cmdName, devForm.HCI_LESetPhy);
            }

            AddNewNode(ref hciNode, devForm.HCI_LEEnhancedReceiverTest.cmdName, devForm.HCI_LEEnhancedReceiverTest);
            AddNewNode(ref hciNode, devForm.HCI_LEEnhancedTransmitterTest.cmdName, devForm.HCI_LEEnhancedTransmitterTest);

            // TX power and RF path compensation leaves, non-Ble3 only.
            if (SharedAppObjs.bleType != SharedAppObjs.BleType.Ble3)
            {
                AddNewNode(ref hciNode, devForm.HCI_LEReadTxPower.cmdName, devForm.HCI_LEReadTxPower);
                AddNewNode(ref hciNode, devForm.HCI_LEReadRfPathCompCmd.cmdName, devForm.HCI_LEReadRfPathCompCmd);
                AddNewNode(ref hciNode, devForm.HCI_LEWriteRfPathCompCmd.cmdName, devForm.HCI_LEWriteRfPathCompCmd);
            }

            AddNewNode(ref hciNode, devForm.HCI_LESetPrivacyMode.cmdName, devForm.HCI_LESetPrivacyMode);

            /// Add the Misc items
            TreeNode miscNode = new TreeNode()
            {
                Text = "Misc",
                Name = "Misc"
            };
            tvAdvCmdList.Nodes.Add(miscNode);

            // Misc group with two leaves, added for every bleType.
            AddNewNode(ref miscNode, devForm.MISC_GenericCommand.cmdName, devForm.MISC_GenericCommand);
            AddNewNode(ref miscNode, devForm.MISC_RawTxMessage.cmdName, devForm.MISC_RawTxMessage);

            // Unit Test branch, built only when SharedAppObjs.unitTest is true. All its leaves
            // carry a null Tag, so they are never bound to the grid and get no context menu.
            // SendCommand recognises them by Text alone. Every leaf has a matching case; only the
            // four group nodes (Unit Test, Test Msgs, Send Complex Msgs, Test Events) have none.
            if (SharedAppObjs.unitTest)
            {
                /// Add the UnitTest Tab
                TreeNode unitTestNode = new TreeNode()
                {
                    Text = UnitTestStr,
                    Name = UnitTestStr
                };
                tvAdvCmdList.Nodes.Add(unitTestNode);

                /// Add the TestMsgsNode
                TreeNode testMsgsNode = new TreeNode()
                {
                    Text = TestMsgsStr,
                    Name = TestMsgsStr
                };
                unitTestNode.Nodes.Add(testMsgsNode);

                /// Test Messages
                /// Complex Test Messages
                TreeNode complexTestMsgNode = new TreeNode()
                {
                    Text = SendComplexMsgsStr,
                    Name = SendComplexMsgsStr
                };
                testMsgsNode.Nodes.Add(complexTestMsgNode);

                // Reused for each Complex_ leaf. ComplexStr is prepended, so GapAdv_setParam
                // becomes Complex_GapAdv_setParam, which is the exact case label in SendCommand
                // that sends devForm.GapAdv_setParam.
                String nodeName = string.Empty;

                /// GAP Commands
                if (SharedAppObjs.bleType != SharedAppObjs.BleType.Ble3)
                {
                    // Non-Ble3 gets three GAP complex leaves. The Ble3 branch below adds only the
                    // set and get value pair, with no Config_SetParameter leaf.
                    nodeName = "GAP_Config_SetParameter";
                    AddNewNode(ref complexTestMsgNode, ComplexStr + nodeName, null);

                    nodeName = "GAP_SetParamValue";
                    AddNewNode(ref complexTestMsgNode, ComplexStr + nodeName, null);

                    nodeName = "GAP_GetParamValue";
                    AddNewNode(ref complexTestMsgNode, ComplexStr + nodeName, null);
                }
                else
                {
                    // Same labels as the non-Ble3 branch. The Ble3 command object is picked later,
                    // inside the Complex_GAP_SetParamValue and Complex_GAP_GetParamValue cases.
                    nodeName = "GAP_SetParamValue";
                    AddNewNode(ref complexTestMsgNode, ComplexStr + nodeName, null);

                    nodeName = "GAP_GetParamValue";
                    AddNewNode(ref complexTestMsgNode, ComplexStr + nodeName, null);
                }

                /// GAPBondMgr Commands
                if (SharedAppObjs.bleType != SharedAppObjs.BleType.Ble3)
                {
                    nodeName = "GAPBondMgr_SetParameter";
                    AddNewNode(ref complexTestMsgNode, ComplexStr + nodeName, null);

                    nodeName = "GAPBondMgr_GetParameter";
                    AddNewNode(ref complexTestMsgNode, ComplexStr + nodeName, null);
                }
                else
                {
                    // Both branches add the same two labels. At send time the Complex_GAPBondMgr
                    // cases pick the Ble3 or non-Ble3 command object themselves.
                    nodeName = "GAPBondMgr_SetParameter";
                    AddNewNode(ref complexTestMsgNode, ComplexStr + nodeName, null);

                    nodeName = "GAPBondMgr_GetParameter";
                    AddNewNode(ref complexTestMsgNode, ComplexStr + nodeName, null);
                }

                /// GAP AE Commands
                if (SharedAppObjs.bleType != SharedAppObjs.BleType.Ble3)
                {
                    // Six GAP AE complex leaves, non-Ble3 only, matching the GAP AE group built
                    // above, which also exists only for non-Ble3.
                    nodeName = "GapAdv_setParam";
                    AddNewNode(ref complexTestMsgNode, ComplexStr + nodeName, null);

                    nodeName = "GapAdv_getParam";
                    AddNewNode(ref complexTestMsgNode, ComplexStr + nodeName, null);

                    nodeName = "GapScan_setParam";
                    AddNewNode(ref complexTestMsgNode, ComplexStr + nodeName, null);

                    nodeName = "GapScan_getParam";
                    AddNewNode(ref complexTestMsgNode, ComplexStr + nodeName, null);

                    nodeName = "GapInit_setPhyParam";
                    AddNewNode(ref complexTestMsgNode, ComplexStr + nodeName, null);

                    nodeName = "GapInit_getPhyParam";
                    AddNewNode(ref complexTestMsgNode, ComplexStr + nodeName, null);
                }

                // These two leaves sit beside the complex group inside Test Msgs. Their cases take
                // no data from the grid.
                AddNewNode(ref testMsgsNode, SendAttrDataMsgsStr, null);
                AddNewNode(ref testMsgsNode, SendAllMsgsStr, null);

                /// Add TestEventsNode etc for testing
                TreeNode testEventsNode = new TreeNode()
                {
                    Text = TestEventsStr,
                    Name = TestEventsStr
                };
                // Second group under Unit Test, added after Test Msgs so it appears below it.
                unitTestNode.Nodes.Add(testEventsNode);

                // Event leaves in the order of their constants. When sent, the first seven and
                // Send All Events each receive a freshly built 255-byte test buffer.
                AddNewNode(ref testEventsNode, SendHCI_CommandCompleteEventsStr, null);
                AddNewNode(ref testEventsNode, SendHCI_CommandStatusEventsStr, null);
                AddNewNode(ref testEventsNode, SendHCI_HardwareErrorEventsStr, null);
                AddNewNode(ref testEventsNode, SendHCI_NumberOfCompletedPacketsEventsStr, null);
                AddNewNode(ref testEventsNode, SendHCI_LE_GenericReportEventsStr, null);
                AddNewNode(ref testEventsNode, SendHCI_LE_ExtEventsStr, null);
                AddNewNode(ref testEventsNode, SendGAP_HCI_ExtentionCommandStatusEventsStr, null);
                AddNewNode(ref testEventsNode, SendAllEventsStr, null);

                // Last event leaf; its case takes no buffer.
                AddNewNode(ref testEventsNode, SendAllEventsWavesStr, null);

                // These three leaves hang directly off Unit Test, after the Test Msgs and Test
                // Events groups.
                AddNewNode(ref unitTestNode, SendAllForeverStr, null);

                AddNewNode(ref unitTestNode, TestCaseStr, null);

                AddNewNode(ref unitTestNode, PeripheralDeviceInitStr, null);
            }
        }

        /// <summary>
        /// Common function for adding nodes to treenode.
        /// </summary>
        /// <param name="parentNode">parent node</param>
        /// <param name="nodeName">name of node</param>
        /// <param name="nodeTag">command node</param>
        /// <returns></returns>
        private TreeNode AddNewNode(ref TreeNode parentNode, string nodeName, object nodeTag)
        {
            // Name and Text both take the given string, and SendCommand matches on Text, so a
            // leaf's label is also its dispatch key. Tag is stored as given and is null for every
            // unit-test leaf.
            TreeNode node = new TreeNode()
            {
                Name = nodeName,
                Text = nodeName,
                Tag = nodeTag
            };
            // parentNode is only read, never reassigned, so the caller's variable still refers to
            // the same group afterwards. Every caller in this form ignores the returned node.
            parentNode.Nodes.Add(node);

            return node;
        }
        #endregion

        #region ======================================= Events =======================================

        #region === Controls Handling

        /// <summary>
        /// Binds the selected node's Tag to the grid. A null Tag (any group node or unit-test leaf)
        /// clears the grid and detaches the context menu, so the right-click Send item appears only
        /// for nodes carrying a command object. The Send button and double-click stay available for
        /// every node.
        /// </summary>
        private void tvAdvCmdList_AfterSelect(object sender, TreeViewEventArgs e)
        {
            pgAdvCmds.SelectedObject = tvAdvCmdList.SelectedNode.Tag;
            if (pgAdvCmds.SelectedObject == null)
            {
                tvAdvCmdList.ContextMenuStrip = null;
            }
            else
            {
                tvAdvCmdList.ContextMenuStrip = cmsAdvTab;
            }
        }

        /// <summary>
        /// Selects the node based on the mouse right click location.
        /// Right Clicked note was not getting selected even though its loaded as context menu.
        /// </summary>
        private void tvAdvCmdList_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // On right-click, selects the node under the cursor so that AfterSelect runs for it,
            // which updates the grid and decides whether the context menu is attached.
            if (e.Button == MouseButtons.Right)
            {
                tvAdvCmdList.SelectedNode = tvAdvCmdList.GetNodeAt(e.Location);
            }
        }

        /// <summary>
        /// Double click on the selected node will send the command.
        /// </summary>
        private void tvAdvCmdList_DoubleClick(object sender, EventArgs e)
        {
            // Sends whatever node is selected. Double-clicking a group node therefore reaches the
            // default branch and its null-Tag warning.
            SendCommand();
        }

        private void btnSendCommand_Click(object sender, EventArgs e)
        {
            // Same path as double-click and the context-menu item; all three ignore SendCommand's
            // result.
            SendCommand();
        }

        private void tsmiSendAdvCmd_Click(object sender, EventArgs e)
        {
            SendCommand();
        }

        /// <summary>
        /// Common function to send the advanced commands
        /// </summary>
        /// <returns></returns>
        private bool SendCommand()
        {
            // Starts true. It becomes false only when the reflective send returns false or fails,
            // when the node has no Tag, or when an exception reaches the outer catch; every named
            // case leaves it true.
            bool sent = true;

            // Filled by LoadTestData only in the event-test cases that take a buffer; every other
            // case leaves it null.
            byte[] testMsgData = null;

            try
            {
                // With no node selected, SelectedNode is null and this throws. The outer catch
                // turns that into the "Select A Command First" prompt. Any other exception
                // escaping a case below is shown with its own message.
                String cmd = tvAdvCmdList.SelectedNode.Text;

                // Dispatch is by the node's display text, compared with the literal and constant
                // labels first. Text that matches none of them goes to the reflective default
                // branch.
                switch (cmd)
                {
                    #region === ADVANCED
                    case "GAP_DeviceDiscoveryRequest":
                        // Puts the owner into progress state, switches the discovery form to scan
                        // status and refreshes its inputs, then sends the Ble3 discovery request
                        // object through sendCmds. If discoverConnectForm does not implement
                        // DiscoverConnectItf, the cast throws and the outer catch shows that
                        // exception's message.
                        ShowProgress(true);
                        ((DiscoverConnectItf)devForm.discoverConnectForm).status = DiscoverConnectCmn.Status.Scan;
                        ((DiscoverConnectItf)devForm.discoverConnectForm).UserInputControl();
                        devForm.sendCmds.Send(devForm.GAP_DeviceDiscoveryRequestBle3);
                        break;
                    // Sends the force-boot command only after the user confirms in an OK/Cancel
                    // warning dialog whose default button is OK. The same warning is written to
                    // the log through DisplayMsgCallback before the dialog opens.
                    case "UTIL_ForceBoot":
                        String forceBootMsg = "This Command Will Invalidate The Image On The Device" + System.Environment.NewLine + "Do You Wish To Send The Command?" + System.Environment.NewLine;
                        if (DisplayMsgCallback != null) DisplayMsgCallback(SharedAppObjs.MsgType.Warning, forceBootMsg);
                        /// User Verify
                        if (msgBox.UserMsgBox(GaldaRo.SharedObjects.mainWin, GaldaRo.MsgBox.MsgTypes.Warning, GaldaRo.MsgBox.MsgButtons.OkCancel, GaldaRo.MsgBox.MsgResult.OK, forceBootMsg, moduleName) == GaldaRo.MsgBox.MsgResult.OK)
                        {
                            // After OK, the choice is logged and the command object goes straight
                            // to sendCmds.Send, with no trip through the grid or reflection.
                            if (DisplayMsgCallback != null) DisplayMsgCallback(SharedAppObjs.MsgType.Info, "User Selected OK" + System.Environment.NewLine);

                            /// Send the command
                            if (devForm.sendCmds.Send(devForm.UTIL_ForceBoot))
                            {
                                // Built only when sendCmds.Send returns true. The same instruction
                                // text is logged as a warning and then shown in an info dialog.
                                forceBootMsg = "Command Sent" + System.Environment.NewLine;
                                forceBootMsg += System.Environment.NewLine;
                                forceBootMsg += "There Should Be No Response To This Command" + System.Environment.NewLine;
                                forceBootMsg += "(If There Is A Response -> There Is No BootLoader On The Device)" + System.Environment.NewLine;
                                forceBootMsg += System.Environment.NewLine;
                                forceBootMsg += "After Noting That There Is No Response" + System.Environment.NewLine;
                                forceBootMsg += "Start The 'Serial Bootloader' Tool To Download The New Firmware" + System.Environment.NewLine;
                                forceBootMsg += System.Environment.NewLine;
                                forceBootMsg += "You May Close BTool Now" + System.Environment.NewLine;
                                forceBootMsg += "<Or>" + System.Environment.NewLine;
                                forceBootMsg += "You Can 'Close Device' Then 'Start Device' In BTool After The Serial Bootloader Is Complete" + System.Environment.NewLine;
                                /// Log
                                if (DisplayMsgCallback != null) DisplayMsgCallback(SharedAppObjs.MsgType.Warning, forceBootMsg);
                                /// User Alert
                                msgBox.UserMsgBox(GaldaRo.MsgBox.MsgTypes.Info, forceBootMsg, moduleName);
                            }
                            else
                            {
                                // On a false return from Send, an error is logged and shown
                                // instead. Nothing is thrown, so the outer catch is not involved.
                                forceBootMsg = "Command Failed" + System.Environment.NewLine + "Serial Bootloader Setup Failed" + System.Environment.NewLine;
                                /// Log
                                if (DisplayMsgCallback != null) DisplayMsgCallback(SharedAppObjs.MsgType.Error, forceBootMsg);
                                /// User Alert
                                msgBox.UserMsgBox(GaldaRo.MsgBox.MsgTypes.Error, forceBootMsg, moduleName);
                            }
                        }
                        else
                        {
                            // Cancel logs the choice and an abort notice, then shows the notice;
                            // no command is sent.
                            if (DisplayMsgCallback != null) DisplayMsgCallback(SharedAppObjs.MsgType.Info, "User Selected Cancel" + System.Environment.NewLine);
                            forceBootMsg = "Operation Aborted" + System.Environment.NewLine;
                            /// Log
                            if (DisplayMsgCallback != null) DisplayMsgCallback(SharedAppObjs.MsgType.Info, forceBootMsg);
                            /// User Alert
                            msgBox.UserMsgBox(GaldaRo.MsgBox.MsgTypes.Info, forceBootMsg, moduleName);
                        }
                        break;
                    // Complex_ cases send through DeviceForm.Send, not sendCmds.Send as the
                    // default branch does, and ignore its result. Each label is ComplexStr plus
                    // the command name used in LoadHCICmds.
                    case "Complex_GAP_Config_SetParameter":
                        devForm.Send(devForm.GAP_Config_SetParameter);
                        break;
                    case "Complex_GAP_SetParamValue":
                        // The Ble3 choice is made here, at send time, so one tree label serves
                        // both command variants. The same pattern repeats for GetParamValue and
                        // both GAPBondMgr cases.
                        if (SharedAppObjs.bleType != SharedAppObjs.BleType.Ble3)
                            devForm.Send(devForm.GAP_SetParamValue);
                        else
                            devForm.Send(devForm.GAP_SetParamValueBle3);
                        break;
                    case "Complex_GAP_GetParamValue":
                        if (SharedAppObjs.bleType != SharedAppObjs.BleType.Ble3)
                            devForm.Send(devForm.GAP_GetParamValue);
                        else
                            devForm.Send(devForm.GAP_GetParamValueBle3);
                        break;
                    case "Complex_GAPBondMgr_SetParameter":
                        if (SharedAppObjs.bleType != SharedAppObjs.BleType.Ble3)
                            devForm.Send(devForm.GAPBondMgr_SetParameter);
                        else
                            devForm.Send(devForm.GAPBondMgr_SetParameterBle3);
                        break;
                    case "Complex_GAPBondMgr_GetParameter":
                        if (SharedAppObjs.bleType != SharedAppObjs.BleType.Ble3)
                            devForm.Send(devForm.GAPBondMgr_GetParameter);
                        else
                            devForm.Send(devForm.GAPBondMgr_GetParameterBle3);
                        break;
                    // The GAP AE complex cases have no Ble3 branch; their leaves exist only when
                    // bleType is not Ble3.
                    case "Complex_GapAdv_setParam":
                        devForm.Send(devForm.GapAdv_setParam);
                        break;
                    case "Complex_GapAdv_getParam":
                        devForm.Send(devForm.GapAdv_getParam);
                        break;
                    case "Complex_GapScan_setParam":
                        devForm.Send(devForm.GapScan_setParam);
                        break;
                    case "Complex_GapScan_getParam":
                        devForm.Send(devForm.GapScan_getParam);
                        break;
                    case "Complex_GapInit_setPhyParam":
                        devForm.Send(devForm.GapInit_setPhyParam);
                        break;
                    case "Complex_GapInit_getPhyParam":
                        devForm.Send(devForm.GapInit_getPhyParam);
                        break;
                    // Both routines run without data from the grid or the selected node.
                    case TestCaseStr:
                        devForm.TestCase();
                        break;
                    case PeripheralDeviceInitStr:
                        devForm.PeripheralDeviceInit();
                        break;
                    #endregion === ADVANCED

                    #region === TestMsgs
                    // Only SendAllMsgsStr is handled in this region; SendAttrDataMsgsStr has its
                    // case further down.
                    case SendAllMsgsStr:
                        devForm.SendAllMsgs();
                        break;
                    #endregion === TestMsgs

                    #region === TestEvents
                    // Each event case builds a fresh 255-byte buffer holding 0 through 254 and
                    // hands it to the DeviceForm sender of the same name.
                    case SendHCI_CommandCompleteEventsStr:
                        LoadTestData(ref testMsgData);
                        devForm.SendHCI_CommandCompleteEvents(testMsgData);
                        break;
                    case SendHCI_CommandStatusEventsStr:
                        LoadTestData(ref testMsgData);
                        devForm.SendHCI_CommandStatusEvents(testMsgData);
                        break;
                    case SendHCI_HardwareErrorEventsStr:
                        LoadTestData(ref testMsgData);
                        devForm.SendHCI_HardwareErrorEvents(testMsgData);
                        break;
                    case SendHCI_NumberOfCompletedPacketsEventsStr:
                        LoadTestData(ref testMsgData);
                        devForm.SendHCI_NumberOfCompletedPacketsEvents(testMsgData);
                        break;
                    case SendHCI_LE_GenericReportEventsStr:
                        LoadTestData(ref testMsgData);
                        devForm.SendHCI_LE_GenericReportEvents(testMsgData);
                        break;
                    case SendHCI_LE_ExtEventsStr:
                        LoadTestData(ref testMsgData);
                        devForm.SendHCI_LE_ExtEvents(testMsgData);
                        break;
                    case SendGAP_HCI_ExtentionCommandStatusEventsStr:
                        LoadTestData(ref testMsgData);
                        devForm.SendGAP_HCI_ExtentionCommandStatusEvents(testMsgData);
                        break;
                    case SendAllEventsStr:
                        LoadTestData(ref testMsgData);
                        devForm.SendAllEvents(testMsgData);
                        break;
                    case SendAllEventsWavesStr:
                        // The waves test takes no buffer; false is its only argument.
                        devForm.SendEventWaves(false);
                        break;
                    #endregion === TestEvents

                    // Leaf directly under Unit Test; runs DeviceForm.SendAllForever with no
                    // arguments.
                    case SendAllForeverStr:
                        devForm.SendAllForever();
                        break;
                    case SendAttrDataMsgsStr:
                        devForm.SendAttrDataCmds();
                        break;

                    default:
                        /// This Will Be A Command - And It Will Use Reflection To Accomplish It
                        object cmdPkt = tvAdvCmdList.SelectedNode.Tag;
                        // Any node without a dedicated case arrives here. A null Tag marks a group
                        // node or a unit-test group, so the user is asked to pick a command.
                        if (cmdPkt != null)
                        {
                            try
                            {
                                // Looks up the SendCmds.Send overload that the default binder
                                // matches to the Tag's runtime type. If none matches, GetMethod
                                // returns null and the Invoke call throws, and the inner catch
                                // reports it.
                                Type[] paramTypes = new Type[] { cmdPkt.GetType() };
                                // Exceptions thrown inside Send reach the inner catch wrapped in a
                                // TargetInvocationException. The returned object is unboxed as
                                // bool and becomes the method's result.
                                sent = (bool)typeof(SendCmds).GetMethod("Send", paramTypes).Invoke(devForm.sendCmds, new object[] { cmdPkt });
                                // Redraws the grid after the send so it shows the command object's
                                // current property values.
                                pgAdvCmds.Refresh();
                            }
                            catch (Exception ex)
                            {
                                // The error text names the command through cmdPkt.ToString(), and
                                // sent is set to false.
                                String errMsg = "Problem Sending Command" + System.Environment.NewLine +
                                                  ex.Message + System.Environment.NewLine +
                                                  "Command = " + cmdPkt.ToString() +
                                                  System.Environment.NewLine;
                                msgBox.UserMsgBox(GaldaRo.SharedObjects.mainWin, GaldaRo.MsgBox.MsgTypes.Error, errMsg, moduleName);
                                sent = false;
                            }
                        }
                        else
                        {
                            // Reached by any node that matches no case and has no Tag.
                            msgBox.UserMsgBox(GaldaRo.SharedObjects.mainWin, GaldaRo.MsgBox.MsgTypes.Warning, "Select A Command First" + System.Environment.NewLine, moduleName);
                            sent = false;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                msgBox.UserMsgBox(GaldaRo.SharedObjects.mainWin, GaldaRo.MsgBox.MsgTypes.Warning, (tvAdvCmdList.SelectedNode == null ? "Select A Command First" : ex.Message) + System.Environment.NewLine, moduleName);
                sent = false;
            }
            // All callers in this form discard this value.
            return sent;
        }

        #region === Some Test Data For Events Testing
        /// <summary>
        /// Creates a dummy data structure of type byte and fills with numbers 0x00 to 0xFE
        /// </summary>
        /// <param name="data">byte[]</param>
        private void LoadTestData(ref byte[] data)
        {
            // 0xFF as the length gives 255 elements, indices 0 to 254, and each byte equals its
            // index: data[0] is 0x00 and data[254] is 0xFE, so 0xFF itself never appears.
            byte dataLength = 0xFF;

            // A new array replaces whatever the caller passed, which is why the parameter is ref;
            // every caller here passes null.
            data = new byte[dataLength];
            for (int i = 0; i < dataLength; i++)
            {
                data[i] = (byte)i;
            }
        }
        #endregion === Some Test Data For Events Testing

        private void pgAdvCmds_Layout(object sender, LayoutEventArgs e)
        {
            // Under Mono, every layout pass of the grid reapplies a hidden toolbar, no sorting and
            // no context menu. On other runtimes the handler does nothing and the designer
            // settings stay in force.
            if (sharedObjs.IsMonoRunning())
            {
                /// Disable Toolbar and sorting as Tab complete are disabled in mono(2.10.8).
                pgAdvCmds.ToolbarVisible = false;
                pgAdvCmds.PropertySort = PropertySort.NoSort;
                pgAdvCmds.ContextMenu = null;
            }
        }
        #endregion

        #endregion
    }
}
