/*
 * Owns the Advanced Commands form and one command object per command type, and lets a long
 * operation lock the other operation tabs. InitAdvancedCommands connects the advanced form to this
 * form's message display and, when the main window is a FormMain, to its progress display; it then
 * adds the form as an operation tab. The command objects are public instance fields created with
 * the DeviceForm, so each form keeps its own set, and what is stored in one stays until it is
 * changed. SelectedOperationFormEnabled may be called from any thread.
 */
using System.Windows.Forms;
using BTool.Forms.Operation;
using GaldaRo;

namespace BTool.Forms
{
    /// <summary>
    /// One command object per entry of the Advanced Commands tree; the grid edits them in place.
    /// </summary>
    public partial class DeviceForm
    {
        public AdvancedCommandsForm advancedCommandsForm;

        partial void InitAdvancedCommands()
        {
            // Both callbacks are assigned before AddOperationForm, so they are set by the time the
            // tab is added.
            advancedCommandsForm = new AdvancedCommandsForm(this);
            advancedCommandsForm.DisplayMsgCallback = DisplayMsg;
            // When the main window is null or some other kind of form, ShowProgressCallback keeps
            // whatever value the advanced form gives it, and no progress goes to the main window.
            if (SharedObjects.mainWin is FormMain formMain)
            {
                advancedCommandsForm.ShowProgressCallback = formMain.ShowProgress;
            }
            AddOperationForm("Adv. Commands", advancedCommandsForm);
        }

        /// <summary>
        /// Enables or disables the operation tabs other than the selected one, which runs a long
        /// operation and keeps its own controls.
        /// </summary>
        public void SelectedOperationFormEnabled(bool enabled)
        {
            // Control properties must be set on the thread that created the controls, so a call
            // from another thread is posted back to the UI thread. BeginInvoke returns at once, so
            // on that path the tabs change only after this method has returned.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => SelectedOperationFormEnabled(enabled)));
                return;
            }
            // The selected tab is read afresh on each call. A disable followed later by an enable
            // restores the same set of tabs only if the selection has not changed in between.
            foreach (TabPage tabPage in tcOperations.TabPages)
            {
                if (tabPage == tcOperations.SelectedTab)
                {
                    continue;
                }
                // Only each page's direct children are switched. In Windows Forms a disabled
                // container also disables the controls nested inside it, so deeper controls follow
                // their parent.
                foreach (Control control in tabPage.Controls)
                {
                    control.Enabled = enabled;
                }
            }
        }

        /// <summary>
        /// ATT requests and responses each have their own object, for example ATT_ReadReq and
        /// ATT_ReadRsp. ATT_ErrorRsp has no request partner. The codes in Ccodes.ATT reuse some of
        /// these names, such as ATT_WriteReq, but are plain numbers, not these objects.
        /// </summary>
        public HCICmds.ATT.ATT_ErrorRsp ATT_ErrorRsp = new HCICmds.ATT.ATT_ErrorRsp();
        public HCICmds.ATT.ATT_ExchangeMTUReq ATT_ExchangeMTUReq = new HCICmds.ATT.ATT_ExchangeMTUReq();
        public HCICmds.ATT.ATT_ExchangeMTURsp ATT_ExchangeMTURsp = new HCICmds.ATT.ATT_ExchangeMTURsp();
        public HCICmds.ATT.ATT_ExecuteWriteReq ATT_ExecuteWriteReq = new HCICmds.ATT.ATT_ExecuteWriteReq();
        public HCICmds.ATT.ATT_ExecuteWriteRsp ATT_ExecuteWriteRsp = new HCICmds.ATT.ATT_ExecuteWriteRsp();
        public HCICmds.ATT.ATT_FindByTypeValueReq ATT_FindByTypeValueReq = new HCICmds.ATT.ATT_FindByTypeValueReq();
        public HCICmds.ATT.ATT_FindByTypeValueRsp ATT_FindByTypeValueRsp = new HCICmds.ATT.ATT_FindByTypeValueRsp();
        public HCICmds.ATT.ATT_FindInfoReq ATT_FindInfoReq = new HCICmds.ATT.ATT_FindInfoReq();
        public HCICmds.ATT.ATT_FindInfoRsp ATT_FindInfoRsp = new HCICmds.ATT.ATT_FindInfoRsp();
        /// <summary>
        /// Under ATT a confirmation answers an indication, which is why it sits next to
        /// ATT_HandleValueIndication. Notifications need no answer.
        /// </summary>
        public HCICmds.ATT.ATT_HandleValueConfirmation ATT_HandleValueConfirmation = new HCICmds.ATT.ATT_HandleValueConfirmation();
        public HCICmds.ATT.ATT_HandleValueIndication ATT_HandleValueIndication = new HCICmds.ATT.ATT_HandleValueIndication();
        public HCICmds.ATT.ATT_HandleValueNotification ATT_HandleValueNotification = new HCICmds.ATT.ATT_HandleValueNotification();
        /// <summary>
        /// ATT_PrepareWriteReq and ATT_ExecuteWriteReq are objects of their own, separate from
        /// GATT_ReliableWrites and the long-write GATT objects below.
        /// </summary>
        public HCICmds.ATT.ATT_PrepareWriteReq ATT_PrepareWriteReq = new HCICmds.ATT.ATT_PrepareWriteReq();
        public HCICmds.ATT.ATT_PrepareWriteRsp ATT_PrepareWriteRsp = new HCICmds.ATT.ATT_PrepareWriteRsp();
        public HCICmds.ATT.ATT_ReadBlobReq ATT_ReadBlobReq = new HCICmds.ATT.ATT_ReadBlobReq();
        public HCICmds.ATT.ATT_ReadBlobRsp ATT_ReadBlobRsp = new HCICmds.ATT.ATT_ReadBlobRsp();
        public HCICmds.ATT.ATT_ReadByGrpTypeReq ATT_ReadByGrpTypeReq = new HCICmds.ATT.ATT_ReadByGrpTypeReq();
        public HCICmds.ATT.ATT_ReadByGrpTypeRsp ATT_ReadByGrpTypeRsp = new HCICmds.ATT.ATT_ReadByGrpTypeRsp();
        public HCICmds.ATT.ATT_ReadByTypeReq ATT_ReadByTypeReq = new HCICmds.ATT.ATT_ReadByTypeReq();
        public HCICmds.ATT.ATT_ReadByTypeRsp ATT_ReadByTypeRsp = new HCICmds.ATT.ATT_ReadByTypeRsp();
        public HCICmds.ATT.ATT_ReadMultiReq ATT_ReadMultiReq = new HCICmds.ATT.ATT_ReadMultiReq();
        public HCICmds.ATT.ATT_ReadMultiRsp ATT_ReadMultiRsp = new HCICmds.ATT.ATT_ReadMultiRsp();
        public HCICmds.ATT.ATT_ReadReq ATT_ReadReq = new HCICmds.ATT.ATT_ReadReq();
        public HCICmds.ATT.ATT_ReadRsp ATT_ReadRsp = new HCICmds.ATT.ATT_ReadRsp();
        public HCICmds.ATT.ATT_WriteReq ATT_WriteReq = new HCICmds.ATT.ATT_WriteReq();
        public HCICmds.ATT.ATT_WriteRsp ATT_WriteRsp = new HCICmds.ATT.ATT_WriteRsp();
        /// <summary>
        /// The bond manager types are nested in HCICmds.GAP, like the GAP commands. GetParameter
        /// and SetParameter each also have a Ble3-suffixed object, and both objects of each pair
        /// are created whatever SharedAppObjs.bleType holds.
        /// </summary>
        public HCICmds.GAP.GAPBondMgr_FindAddr GAPBondMgr_FindAddr = new HCICmds.GAP.GAPBondMgr_FindAddr();
        public HCICmds.GAP.GAPBondMgr_GetParameter GAPBondMgr_GetParameter = new HCICmds.GAP.GAPBondMgr_GetParameter();
        public HCICmds.GAP.GAPBondMgr_GetParameterBle3 GAPBondMgr_GetParameterBle3 = new HCICmds.GAP.GAPBondMgr_GetParameterBle3();
        public HCICmds.GAP.GAPBondMgr_Pair GAPBondMgr_Pair = new HCICmds.GAP.GAPBondMgr_Pair();
        public HCICmds.GAP.GAPBondMgr_PasscodeRsp GAPBondMgr_PasscodeRsp = new HCICmds.GAP.GAPBondMgr_PasscodeRsp();
        public HCICmds.GAP.GAPBondMgr_SCGetLocalOOBParameters GAPBondMgr_SCGetLocalOOBParameters = new HCICmds.GAP.GAPBondMgr_SCGetLocalOOBParameters();
        public HCICmds.GAP.GAPBondMgr_SCSetRemoteOOBParameters GAPBondMgr_SCSetRemoteOOBParameters = new HCICmds.GAP.GAPBondMgr_SCSetRemoteOOBParameters();
        public HCICmds.GAP.GAPBondMgr_ServiceChangeInd GAPBondMgr_ServiceChangeInd = new HCICmds.GAP.GAPBondMgr_ServiceChangeInd();
        public HCICmds.GAP.GAPBondMgr_SetParameter GAPBondMgr_SetParameter = new HCICmds.GAP.GAPBondMgr_SetParameter();
        public HCICmds.GAP.GAPBondMgr_SetParameterBle3 GAPBondMgr_SetParameterBle3 = new HCICmds.GAP.GAPBondMgr_SetParameterBle3();
        /// <summary>
        /// AddPairingInfo also reads this field when an authentication completes and stores it in
        /// pastPairingInfo under the peer's address. It is read when that event is handled, not
        /// when the command was sent, so an edit made in between appears in the stored entry.
        /// </summary>
        public HCICmds.GAP.GAP_Authenticate GAP_Authenticate = new HCICmds.GAP.GAP_Authenticate();
        public HCICmds.GAP.GAP_Bond GAP_Bond = new HCICmds.GAP.GAP_Bond();
        /// <summary>
        /// Ble3-suffixed GAP objects sit beside unsuffixed ones with matching names, such as
        /// GAP_DeviceInit and GAP_DeviceInitBle3. The "ble3" switch sets SharedAppObjs.bleType, but
        /// both kinds are still created.
        /// </summary>
        public HCICmds.GAP.GAP_ConfigDeviceAddrBle3 GAP_ConfigDeviceAddrBle3 = new HCICmds.GAP.GAP_ConfigDeviceAddrBle3();
        public HCICmds.GAP.GAP_Config_SetParameter GAP_Config_SetParameter = new HCICmds.GAP.GAP_Config_SetParameter();
        public HCICmds.GAP.GAP_DeviceDiscoveryCancelBle3 GAP_DeviceDiscoveryCancelBle3 = new HCICmds.GAP.GAP_DeviceDiscoveryCancelBle3();
        public HCICmds.GAP.GAP_DeviceDiscoveryRequestBle3 GAP_DeviceDiscoveryRequestBle3 = new HCICmds.GAP.GAP_DeviceDiscoveryRequestBle3();
        public HCICmds.GAP.GAP_DeviceInit GAP_DeviceInit = new HCICmds.GAP.GAP_DeviceInit();
        public HCICmds.GAP.GAP_DeviceInitBle3 GAP_DeviceInitBle3 = new HCICmds.GAP.GAP_DeviceInitBle3();
        public HCICmds.GAP.GAP_EndDiscoverableBle3 GAP_EndDiscoverableBle3 = new HCICmds.GAP.GAP_EndDiscoverableBle3();
        /// <summary>
        /// Sending a link request does not add to connectInfoList. A link is entered only when a
        /// GAP_EstablishLink event with SUCCESS status reaches ProcessHciReplies.
        /// </summary>
        public HCICmds.GAP.GAP_EstablishLinkRequestBle3 GAP_EstablishLinkRequestBle3 = new HCICmds.GAP.GAP_EstablishLinkRequestBle3();
        public HCICmds.GAP.GAP_GetParamValue GAP_GetParamValue = new HCICmds.GAP.GAP_GetParamValue();
        public HCICmds.GAP.GAP_GetParamValueBle3 GAP_GetParamValueBle3 = new HCICmds.GAP.GAP_GetParamValueBle3();
        public HCICmds.GAP.GAP_MakeDiscoverableBle3 GAP_MakeDiscoverableBle3 = new HCICmds.GAP.GAP_MakeDiscoverableBle3();
        public HCICmds.GAP.GAP_PasskeyUpdate GAP_PasskeyUpdate = new HCICmds.GAP.GAP_PasskeyUpdate();
        public HCICmds.GAP.GAP_PeripheralSecurityRequest GAP_PeripheralSecurityRequest = new HCICmds.GAP.GAP_PeripheralSecurityRequest();
        public HCICmds.GAP.GAP_RegisterConnEvent GAP_RegisterConnEvent = new HCICmds.GAP.GAP_RegisterConnEvent();
        public HCICmds.GAP.GAP_RemoveAdvTokenBle3 GAP_RemoveAdvTokenBle3 = new HCICmds.GAP.GAP_RemoveAdvTokenBle3();
        public HCICmds.GAP.GAP_ResolvePrivateAddrBle3 GAP_ResolvePrivateAddrBle3 = new HCICmds.GAP.GAP_ResolvePrivateAddrBle3();
        public HCICmds.GAP.GAP_SetAdvTokenBle3 GAP_SetAdvTokenBle3 = new HCICmds.GAP.GAP_SetAdvTokenBle3();
        public HCICmds.GAP.GAP_SetParamValue GAP_SetParamValue = new HCICmds.GAP.GAP_SetParamValue();
        public HCICmds.GAP.GAP_SetParamValueBle3 GAP_SetParamValueBle3 = new HCICmds.GAP.GAP_SetParamValueBle3();
        public HCICmds.GAP.GAP_SetPrivacyMode GAP_SetPrivacyMode = new HCICmds.GAP.GAP_SetPrivacyMode();
        public HCICmds.GAP.GAP_Signable GAP_Signable = new HCICmds.GAP.GAP_Signable();
        public HCICmds.GAP.GAP_TerminateAuth GAP_TerminateAuth = new HCICmds.GAP.GAP_TerminateAuth();
        /// <summary>
        /// connectInfoList drops a link only on a successful GAP_TerminateLink event for its
        /// handle, not when this request is sent.
        /// </summary>
        public HCICmds.GAP.GAP_TerminateLinkRequest GAP_TerminateLinkRequest = new HCICmds.GAP.GAP_TerminateLinkRequest();
        public HCICmds.GAP.GAP_UpdateAdvTokensBle3 GAP_UpdateAdvTokensBle3 = new HCICmds.GAP.GAP_UpdateAdvTokensBle3();
        public HCICmds.GAP.GAP_UpdateAdvertisingDataBle3 GAP_UpdateAdvertisingDataBle3 = new HCICmds.GAP.GAP_UpdateAdvertisingDataBle3();
        public HCICmds.GAP.GAP_UpdateLinkParamReq GAP_UpdateLinkParamReq = new HCICmds.GAP.GAP_UpdateLinkParamReq();
        public HCICmds.GAP.GAP_UpdateLinkParamReqReply GAP_UpdateLinkParamReqReply = new HCICmds.GAP.GAP_UpdateLinkParamReqReply();
        /// <summary>
        /// The GATT objects cover service and characteristic discovery, reads, writes, and adding
        /// or deleting services and attributes on the local side. Reads and writes of values and
        /// descriptors each come in a plain form and a Long form.
        /// </summary>
        public HCICmds.GATT.GATT_AddAttribute GATT_AddAttribute = new HCICmds.GATT.GATT_AddAttribute();
        public HCICmds.GATT.GATT_AddService GATT_AddService = new HCICmds.GATT.GATT_AddService();
        public HCICmds.GATT.GATT_DelService GATT_DelService = new HCICmds.GATT.GATT_DelService();
        public HCICmds.GATT.GATT_DiscAllCharDescs GATT_DiscAllCharDescs = new HCICmds.GATT.GATT_DiscAllCharDescs();
        public HCICmds.GATT.GATT_DiscAllChars GATT_DiscAllChars = new HCICmds.GATT.GATT_DiscAllChars();
        public HCICmds.GATT.GATT_DiscAllPrimaryServices GATT_DiscAllPrimaryServices = new HCICmds.GATT.GATT_DiscAllPrimaryServices();
        public HCICmds.GATT.GATT_DiscCharsByUUID GATT_DiscCharsByUUID = new HCICmds.GATT.GATT_DiscCharsByUUID();
        public HCICmds.GATT.GATT_DiscPrimaryServiceByUUID GATT_DiscPrimaryServiceByUUID = new HCICmds.GATT.GATT_DiscPrimaryServiceByUUID();
        public HCICmds.GATT.GATT_ExchangeMTU GATT_ExchangeMTU = new HCICmds.GATT.GATT_ExchangeMTU();
        public HCICmds.GATT.GATT_FindIncludedServices GATT_FindIncludedServices = new HCICmds.GATT.GATT_FindIncludedServices();
        public HCICmds.GATT.GATT_Indication GATT_Indication = new HCICmds.GATT.GATT_Indication();
        public HCICmds.GATT.GATT_Notification GATT_Notification = new HCICmds.GATT.GATT_Notification();
        public HCICmds.GATT.GATT_ReadCharDesc GATT_ReadCharDesc = new HCICmds.GATT.GATT_ReadCharDesc();
        public HCICmds.GATT.GATT_ReadCharValue GATT_ReadCharValue = new HCICmds.GATT.GATT_ReadCharValue();
        public HCICmds.GATT.GATT_ReadLongCharDesc GATT_ReadLongCharDesc = new HCICmds.GATT.GATT_ReadLongCharDesc();
        /// <summary>
        /// The long forms are objects separate from their plain twins, so values typed into
        /// GATT_ReadCharValue are not shared with GATT_ReadLongCharValue.
        /// </summary>
        public HCICmds.GATT.GATT_ReadLongCharValue GATT_ReadLongCharValue = new HCICmds.GATT.GATT_ReadLongCharValue();
        public HCICmds.GATT.GATT_ReadMultiCharValues GATT_ReadMultiCharValues = new HCICmds.GATT.GATT_ReadMultiCharValues();
        public HCICmds.GATT.GATT_ReadUsingCharUUID GATT_ReadUsingCharUUID = new HCICmds.GATT.GATT_ReadUsingCharUUID();
        public HCICmds.GATT.GATT_ReliableWrites GATT_ReliableWrites = new HCICmds.GATT.GATT_ReliableWrites();
        public HCICmds.GATT.GATT_SignedWriteNoRsp GATT_SignedWriteNoRsp = new HCICmds.GATT.GATT_SignedWriteNoRsp();
        public HCICmds.GATT.GATT_WriteCharDesc GATT_WriteCharDesc = new HCICmds.GATT.GATT_WriteCharDesc();
        public HCICmds.GATT.GATT_WriteCharValue GATT_WriteCharValue = new HCICmds.GATT.GATT_WriteCharValue();
        public HCICmds.GATT.GATT_WriteLongCharDesc GATT_WriteLongCharDesc = new HCICmds.GATT.GATT_WriteLongCharDesc();
        public HCICmds.GATT.GATT_WriteLongCharValue GATT_WriteLongCharValue = new HCICmds.GATT.GATT_WriteLongCharValue();
        /// <summary>
        /// This is a command object. Ccodes.GATT.GATT_WriteNoRsp is a different thing with the same
        /// name: the numeric code 0xFDB6.
        /// </summary>
        public HCICmds.GATT.GATT_WriteNoRsp GATT_WriteNoRsp = new HCICmds.GATT.GATT_WriteNoRsp();
        /// <summary>
        /// The GapAdv_, GapInit_ and GapScan_ types are also nested in HCICmds.GAP, and use a
        /// lower-case word after the prefix, such as create, enable or setParam. Periodic
        /// advertising has its own parameter, data and enable objects.
        /// </summary>
        public HCICmds.GAP.GapAdv_SetPeriodicAdvEnable GapAdv_SetPeriodicAdvEnable = new HCICmds.GAP.GapAdv_SetPeriodicAdvEnable();
        public HCICmds.GAP.GapAdv_SetPeriodicAdvParams GapAdv_SetPeriodicAdvParams = new HCICmds.GAP.GapAdv_SetPeriodicAdvParams();
        public HCICmds.GAP.GapAdv_create GapAdv_create = new HCICmds.GAP.GapAdv_create();
        public HCICmds.GAP.GapAdv_destroy GapAdv_destroy = new HCICmds.GAP.GapAdv_destroy();
        public HCICmds.GAP.GapAdv_disable GapAdv_disable = new HCICmds.GAP.GapAdv_disable();
        public HCICmds.GAP.GapAdv_enable GapAdv_enable = new HCICmds.GAP.GapAdv_enable();
        public HCICmds.GAP.GapAdv_getParam GapAdv_getParam = new HCICmds.GAP.GapAdv_getParam();
        public HCICmds.GAP.GapAdv_loadData GapAdv_loadData = new HCICmds.GAP.GapAdv_loadData();
        public HCICmds.GAP.GapAdv_setEventMask GapAdv_setEventMask = new HCICmds.GAP.GapAdv_setEventMask();
        public HCICmds.GAP.GapAdv_setParam GapAdv_setParam = new HCICmds.GAP.GapAdv_setParam();
        public HCICmds.GAP.GapAdv_setPeriodicAdvData GapAdv_setPeriodicAdvData = new HCICmds.GAP.GapAdv_setPeriodicAdvData();
        /// <summary>
        /// GapInit_connect and GapInit_connectWl are separate objects. A link from either reaches
        /// connectInfoList only through the GAP_EstablishLink event, the same as for
        /// GAP_EstablishLinkRequestBle3.
        /// </summary>
        public HCICmds.GAP.GapInit_cancelConnect GapInit_cancelConnect = new HCICmds.GAP.GapInit_cancelConnect();
        public HCICmds.GAP.GapInit_connect GapInit_connect = new HCICmds.GAP.GapInit_connect();
        public HCICmds.GAP.GapInit_connectWl GapInit_connectWl = new HCICmds.GAP.GapInit_connectWl();
        public HCICmds.GAP.GapInit_getPhyParam GapInit_getPhyParam = new HCICmds.GAP.GapInit_getPhyParam();
        public HCICmds.GAP.GapInit_setPhyParam GapInit_setPhyParam = new HCICmds.GAP.GapInit_setPhyParam();
        /// <summary>
        /// The periodic advertising list and sync objects on the scanner side are listed here,
        /// separate from the periodic advertising objects under GapAdv_.
        /// </summary>
        public HCICmds.GAP.GapScan_AddDeviceToPeriodicAdvList GapScan_AddDeviceToPeriodicAdvList = new HCICmds.GAP.GapScan_AddDeviceToPeriodicAdvList();
        public HCICmds.GAP.GapScan_ClearPeriodicAdvList GapScan_ClearPeriodicAdvList = new HCICmds.GAP.GapScan_ClearPeriodicAdvList();
        public HCICmds.GAP.GapScan_PeriodicAdvCreateSync GapScan_PeriodicAdvCreateSync = new HCICmds.GAP.GapScan_PeriodicAdvCreateSync();
        public HCICmds.GAP.GapScan_PeriodicAdvCreateSyncCancel GapScan_PeriodicAdvCreateSyncCancel = new HCICmds.GAP.GapScan_PeriodicAdvCreateSyncCancel();
        public HCICmds.GAP.GapScan_PeriodicAdvTerminateSync GapScan_PeriodicAdvTerminateSync = new HCICmds.GAP.GapScan_PeriodicAdvTerminateSync();
        public HCICmds.GAP.GapScan_ReadPeriodicAdvListSize GapScan_ReadPeriodicAdvListSize = new HCICmds.GAP.GapScan_ReadPeriodicAdvListSize();
        public HCICmds.GAP.GapScan_RemoveDeviceFromPeriodicAdvList GapScan_RemoveDeviceFromPeriodicAdvList = new HCICmds.GAP.GapScan_RemoveDeviceFromPeriodicAdvList();
        public HCICmds.GAP.GapScan_SetPeriodicAdvReceiveEnable GapScan_SetPeriodicAdvReceiveEnable = new HCICmds.GAP.GapScan_SetPeriodicAdvReceiveEnable();
        public HCICmds.GAP.GapScan_disable GapScan_disable = new HCICmds.GAP.GapScan_disable();
        public HCICmds.GAP.GapScan_enable GapScan_enable = new HCICmds.GAP.GapScan_enable();
        public HCICmds.GAP.GapScan_getAdvReport GapScan_getAdvReport = new HCICmds.GAP.GapScan_getAdvReport();
        public HCICmds.GAP.GapScan_getParam GapScan_getParam = new HCICmds.GAP.GapScan_getParam();
        public HCICmds.GAP.GapScan_getPhyParams GapScan_getPhyParams = new HCICmds.GAP.GapScan_getPhyParams();
        public HCICmds.GAP.GapScan_setEventMask GapScan_setEventMask = new HCICmds.GAP.GapScan_setEventMask();
        public HCICmds.GAP.GapScan_setParam GapScan_setParam = new HCICmds.GAP.GapScan_setParam();
        public HCICmds.GAP.GapScan_setPhyParams GapScan_setPhyParams = new HCICmds.GAP.GapScan_setPhyParams();
        /// <summary>
        /// These HCIExt type names end in Cmd, unlike the other groups. They include the modem test
        /// objects in plain, hop and enhanced forms, and the frequency tune pair SetFreqTune and
        /// SaveFreqTune.
        /// </summary>
        public HCICmds.HCIExt.HCIExt_BuildRevisionCmd HCIExt_BuildRevisionCmd = new HCICmds.HCIExt.HCIExt_BuildRevisionCmd();
        public HCICmds.HCIExt.HCIExt_ClkDivideOnHaltCmd HCIExt_ClkDivideOnHaltCmd = new HCICmds.HCIExt.HCIExt_ClkDivideOnHaltCmd();
        public HCICmds.HCIExt.HCIExt_DeclareNvUsageCmd HCIExt_DeclareNvUsageCmd = new HCICmds.HCIExt.HCIExt_DeclareNvUsageCmd();
        public HCICmds.HCIExt.HCIExt_DecryptCmd HCIExt_DecryptCmd = new HCICmds.HCIExt.HCIExt_DecryptCmd();
        public HCICmds.HCIExt.HCIExt_DelaySleepCmd HCIExt_DelaySleepCmd = new HCICmds.HCIExt.HCIExt_DelaySleepCmd();
        public HCICmds.HCIExt.HCIExt_DisconnectImmedCmd HCIExt_DisconnectImmedCmd = new HCICmds.HCIExt.HCIExt_DisconnectImmedCmd();
        public HCICmds.HCIExt.HCIExt_EndModemTestCmd HCIExt_EndModemTestCmd = new HCICmds.HCIExt.HCIExt_EndModemTestCmd();
        public HCICmds.HCIExt.HCIExt_EnhancedModemHopTestTxCmd HCIExt_EnhancedModemHopTestTxCmd = new HCICmds.HCIExt.HCIExt_EnhancedModemHopTestTxCmd();
        public HCICmds.HCIExt.HCIExt_EnhancedModemTestRxCmd HCIExt_EnhancedModemTestRxCmd = new HCICmds.HCIExt.HCIExt_EnhancedModemTestRxCmd();
        public HCICmds.HCIExt.HCIExt_EnhancedModemTestTxCmd HCIExt_EnhancedModemTestTxCmd = new HCICmds.HCIExt.HCIExt_EnhancedModemTestTxCmd();
        public HCICmds.HCIExt.HCIExt_ExtendRfRangeCmd HCIExt_ExtendRfRangeCmd = new HCICmds.HCIExt.HCIExt_ExtendRfRangeCmd();
        public HCICmds.HCIExt.HCIExt_HaltDuringRfCmd HCIExt_HaltDuringRfCmd = new HCICmds.HCIExt.HCIExt_HaltDuringRfCmd();
        public HCICmds.HCIExt.HCIExt_MapPmIoPortCmd HCIExt_MapPmIoPortCmd = new HCICmds.HCIExt.HCIExt_MapPmIoPortCmd();
        public HCICmds.HCIExt.HCIExt_ModemHopTestTxCmd HCIExt_ModemHopTestTxCmd = new HCICmds.HCIExt.HCIExt_ModemHopTestTxCmd();
        public HCICmds.HCIExt.HCIExt_ModemTestRxCmd HCIExt_ModemTestRxCmd = new HCICmds.HCIExt.HCIExt_ModemTestRxCmd();
        public HCICmds.HCIExt.HCIExt_ModemTestTxCmd HCIExt_ModemTestTxCmd = new HCICmds.HCIExt.HCIExt_ModemTestTxCmd();
        public HCICmds.HCIExt.HCIExt_NumComplPktsLimitCmd HCIExt_NumComplPktsLimitCmd = new HCICmds.HCIExt.HCIExt_NumComplPktsLimitCmd();
        public HCICmds.HCIExt.HCIExt_OnePktPerEvtCmd HCIExt_OnePktPerEvtCmd = new HCICmds.HCIExt.HCIExt_OnePktPerEvtCmd();
        public HCICmds.HCIExt.HCIExt_OverlappedProcessingCmd HCIExt_OverlappedProcessingCmd = new HCICmds.HCIExt.HCIExt_OverlappedProcessingCmd();
        public HCICmds.HCIExt.HCIExt_PacketErrorRateCmd HCIExt_PacketErrorRateCmd = new HCICmds.HCIExt.HCIExt_PacketErrorRateCmd();
        /// <summary>
        /// HCIExt_ResetSystemCmd and HCI_Reset further down are separate objects with separate
        /// types.
        /// </summary>
        public HCICmds.HCIExt.HCIExt_ResetSystemCmd HCIExt_ResetSystemCmd = new HCICmds.HCIExt.HCIExt_ResetSystemCmd();
        public HCICmds.HCIExt.HCIExt_SaveFreqTuneCmd HCIExt_SaveFreqTuneCmd = new HCICmds.HCIExt.HCIExt_SaveFreqTuneCmd();
        public HCICmds.HCIExt.HCIExt_SetBDADDRCmd HCIExt_SetBDADDRCmd = new HCICmds.HCIExt.HCIExt_SetBDADDRCmd();
        public HCICmds.HCIExt.HCIExt_SetDtmTxPktCntCmd HCIExt_SetDtmTxPktCntCmd = new HCICmds.HCIExt.HCIExt_SetDtmTxPktCntCmd();
        public HCICmds.HCIExt.HCIExt_SetFastTxRespTimeCmd HCIExt_SetFastTxRespTimeCmd = new HCICmds.HCIExt.HCIExt_SetFastTxRespTimeCmd();
        public HCICmds.HCIExt.HCIExt_SetFreqTuneCmd HCIExt_SetFreqTuneCmd = new HCICmds.HCIExt.HCIExt_SetFreqTuneCmd();
        public HCICmds.HCIExt.HCIExt_SetLocalSupportedFeaturesCmd HCIExt_SetLocalSupportedFeaturesCmd = new HCICmds.HCIExt.HCIExt_SetLocalSupportedFeaturesCmd();
        public HCICmds.HCIExt.HCIExt_SetMaxDataLengthCmd HCIExt_SetMaxDataLengthCmd = new HCICmds.HCIExt.HCIExt_SetMaxDataLengthCmd();
        public HCICmds.HCIExt.HCIExt_SetMaxDtmTxPowerCmd HCIExt_SetMaxDtmTxPowerCmd = new HCICmds.HCIExt.HCIExt_SetMaxDtmTxPowerCmd();
        public HCICmds.HCIExt.HCIExt_SetMaxDtmTxPowerDbmCmd HCIExt_SetMaxDtmTxPowerDbmCmd = new HCICmds.HCIExt.HCIExt_SetMaxDtmTxPowerDbmCmd();
        public HCICmds.HCIExt.HCIExt_SetPeripheralLatencyOverrideCmd HCIExt_SetPeripheralLatencyOverrideCmd = new HCICmds.HCIExt.HCIExt_SetPeripheralLatencyOverrideCmd();
        public HCICmds.HCIExt.HCIExt_SetRxGainCmd HCIExt_SetRxGainCmd = new HCICmds.HCIExt.HCIExt_SetRxGainCmd();
        public HCICmds.HCIExt.HCIExt_SetSCACmd HCIExt_SetSCACmd = new HCICmds.HCIExt.HCIExt_SetSCACmd();
        public HCICmds.HCIExt.HCIExt_SetTxPowerCmd HCIExt_SetTxPowerCmd = new HCICmds.HCIExt.HCIExt_SetTxPowerCmd();
        public HCICmds.HCIExt.HCIExt_SetTxPowerDbmCmd HCIExt_SetTxPowerDbmCmd = new HCICmds.HCIExt.HCIExt_SetTxPowerDbmCmd();
        /// <summary>
        /// The HCI_ names follow the Bluetooth HCI command names. Most begin with LE;
        /// HCI_ReadBdAddr, HCI_ReadLocalSupportedFeatures, HCI_ReadRSSI and HCI_Reset do not.
        /// </summary>
        public HCICmds.HCI.HCI_LEAddDeviceToWhiteList HCI_LEAddDeviceToWhiteList = new HCICmds.HCI.HCI_LEAddDeviceToWhiteList();
        public HCICmds.HCI.HCI_LEClearWhiteList HCI_LEClearWhiteList = new HCICmds.HCI.HCI_LEClearWhiteList();
        public HCICmds.HCI.HCI_LEConnectionUpdate HCI_LEConnectionUpdate = new HCICmds.HCI.HCI_LEConnectionUpdate();
        public HCICmds.HCI.HCI_LEEnhancedReceiverTest HCI_LEEnhancedReceiverTest = new HCICmds.HCI.HCI_LEEnhancedReceiverTest();
        public HCICmds.HCI.HCI_LEEnhancedTransmitterTest HCI_LEEnhancedTransmitterTest = new HCICmds.HCI.HCI_LEEnhancedTransmitterTest();
        public HCICmds.HCI.HCI_LELongTermKeyRequestedNegativeReply HCI_LELongTermKeyRequestedNegativeReply = new HCICmds.HCI.HCI_LELongTermKeyRequestedNegativeReply();
        public HCICmds.HCI.HCI_LELongTermKeyRequestedReply HCI_LELongTermKeyRequestedReply = new HCICmds.HCI.HCI_LELongTermKeyRequestedReply();
        public HCICmds.HCI.HCI_LEReadLocalSupportedFeatures HCI_LEReadLocalSupportedFeatures = new HCICmds.HCI.HCI_LEReadLocalSupportedFeatures();
        public HCICmds.HCI.HCI_LEReadMaxDataLength HCI_LEReadMaxDataLength = new HCICmds.HCI.HCI_LEReadMaxDataLength();
        public HCICmds.HCI.HCI_LEReadPhy HCI_LEReadPhy = new HCICmds.HCI.HCI_LEReadPhy();
        public HCICmds.HCI.HCI_LEReadRfPathCompCmd HCI_LEReadRfPathCompCmd = new HCICmds.HCI.HCI_LEReadRfPathCompCmd();
        public HCICmds.HCI.HCI_LEReadTxPower HCI_LEReadTxPower = new HCICmds.HCI.HCI_LEReadTxPower();
        public HCICmds.HCI.HCI_LEReadWhiteListSize HCI_LEReadWhiteListSize = new HCICmds.HCI.HCI_LEReadWhiteListSize();
        /// <summary>
        /// HCI_LEReceiverTest, HCI_LETransmitterTest and their Enhanced forms each have their own
        /// object. HCI_LETestEnd is listed with them.
        /// </summary>
        public HCICmds.HCI.HCI_LEReceiverTest HCI_LEReceiverTest = new HCICmds.HCI.HCI_LEReceiverTest();
        public HCICmds.HCI.HCI_LERemoteConnectionParameterRequestNegativeReply HCI_LERemoteConnectionParameterRequestNegativeReply = new HCICmds.HCI.HCI_LERemoteConnectionParameterRequestNegativeReply();
        public HCICmds.HCI.HCI_LERemoteConnectionParameterRequestReply HCI_LERemoteConnectionParameterRequestReply = new HCICmds.HCI.HCI_LERemoteConnectionParameterRequestReply();
        public HCICmds.HCI.HCI_LERemoveDeviceFromWhiteList HCI_LERemoveDeviceFromWhiteList = new HCICmds.HCI.HCI_LERemoveDeviceFromWhiteList();
        public HCICmds.HCI.HCI_LESetDataLength HCI_LESetDataLength = new HCICmds.HCI.HCI_LESetDataLength();
        public HCICmds.HCI.HCI_LESetDefaultPhy HCI_LESetDefaultPhy = new HCICmds.HCI.HCI_LESetDefaultPhy();
        public HCICmds.HCI.HCI_LESetPhy HCI_LESetPhy = new HCICmds.HCI.HCI_LESetPhy();
        public HCICmds.HCI.HCI_LESetPrivacyMode HCI_LESetPrivacyMode = new HCICmds.HCI.HCI_LESetPrivacyMode();
        public HCICmds.HCI.HCI_LESetResolvablePrivateAddressTimeout HCI_LESetResolvablePrivateAddressTimeout = new HCICmds.HCI.HCI_LESetResolvablePrivateAddressTimeout();
        public HCICmds.HCI.HCI_LETestEnd HCI_LETestEnd = new HCICmds.HCI.HCI_LETestEnd();
        public HCICmds.HCI.HCI_LETransmitterTest HCI_LETransmitterTest = new HCICmds.HCI.HCI_LETransmitterTest();
        public HCICmds.HCI.HCI_LEWriteRfPathCompCmd HCI_LEWriteRfPathCompCmd = new HCICmds.HCI.HCI_LEWriteRfPathCompCmd();
        public HCICmds.HCI.HCI_ReadBdAddr HCI_ReadBdAddr = new HCICmds.HCI.HCI_ReadBdAddr();
        public HCICmds.HCI.HCI_ReadLocalSupportedFeatures HCI_ReadLocalSupportedFeatures = new HCICmds.HCI.HCI_ReadLocalSupportedFeatures();
        public HCICmds.HCI.HCI_ReadRSSI HCI_ReadRSSI = new HCICmds.HCI.HCI_ReadRSSI();
        public HCICmds.HCI.HCI_Reset HCI_Reset = new HCICmds.HCI.HCI_Reset();
        /// <summary>
        /// The L2CAP objects cover PSM registration and deregistration, channel connect requests
        /// and responses, flow-control credits, sending data, disconnecting, and the info queries
        /// ChannelInfo, PsmInfo, PsmChannels and InfoReq.
        /// </summary>
        public HCICmds.L2CAP.L2CAP_ChannelInfo L2CAP_ChannelInfo = new HCICmds.L2CAP.L2CAP_ChannelInfo();
        public HCICmds.L2CAP.L2CAP_ConnParamUpdateReq L2CAP_ConnParamUpdateReq = new HCICmds.L2CAP.L2CAP_ConnParamUpdateReq();
        public HCICmds.L2CAP.L2CAP_ConnectReq L2CAP_ConnectReq = new HCICmds.L2CAP.L2CAP_ConnectReq();
        public HCICmds.L2CAP.L2CAP_ConnectRsp L2CAP_ConnectRsp = new HCICmds.L2CAP.L2CAP_ConnectRsp();
        public HCICmds.L2CAP.L2CAP_DeregisterPsm L2CAP_DeregisterPsm = new HCICmds.L2CAP.L2CAP_DeregisterPsm();
        public HCICmds.L2CAP.L2CAP_DisconnectReq L2CAP_DisconnectReq = new HCICmds.L2CAP.L2CAP_DisconnectReq();
        public HCICmds.L2CAP.L2CAP_FlowCtrlCredit L2CAP_FlowCtrlCredit = new HCICmds.L2CAP.L2CAP_FlowCtrlCredit();
        public HCICmds.L2CAP.L2CAP_InfoReq L2CAP_InfoReq = new HCICmds.L2CAP.L2CAP_InfoReq();
        public HCICmds.L2CAP.L2CAP_PsmChannels L2CAP_PsmChannels = new HCICmds.L2CAP.L2CAP_PsmChannels();
        public HCICmds.L2CAP.L2CAP_PsmInfo L2CAP_PsmInfo = new HCICmds.L2CAP.L2CAP_PsmInfo();
        public HCICmds.L2CAP.L2CAP_RegisterPsm L2CAP_RegisterPsm = new HCICmds.L2CAP.L2CAP_RegisterPsm();
        public HCICmds.L2CAP.L2CAP_SendData L2CAP_SendData = new HCICmds.L2CAP.L2CAP_SendData();
        /// <summary>
        /// MISC_GenericCommand and MISC_RawTxMessage are kept as two separate objects.
        /// </summary>
        public HCICmds.MISC.MISC_GenericCommand MISC_GenericCommand = new HCICmds.MISC.MISC_GenericCommand();
        public HCICmds.MISC.MISC_RawTxMessage MISC_RawTxMessage = new HCICmds.MISC.MISC_RawTxMessage();
        /// <summary>
        /// The SM_ types are nested in HCICmds.GAP even though their prefix differs.
        /// </summary>
        public HCICmds.GAP.SM_GetDHKey SM_GetDHKey = new HCICmds.GAP.SM_GetDHKey();
        public HCICmds.GAP.SM_GetEccKeys SM_GetEccKeys = new HCICmds.GAP.SM_GetEccKeys();
        public HCICmds.GAP.SM_GetScConfirmOob SM_GetScConfirmOob = new HCICmds.GAP.SM_GetScConfirmOob();
        public HCICmds.GAP.SM_RegisterTask SM_RegisterTask = new HCICmds.GAP.SM_RegisterTask();
        /// <summary>
        /// The UTIL_ objects end the list. UTIL_NVRead and UTIL_NVWrite are separate objects.
        /// </summary>
        public HCICmds.UTIL.UTIL_ForceBoot UTIL_ForceBoot = new HCICmds.UTIL.UTIL_ForceBoot();
        public HCICmds.UTIL.UTIL_NVRead UTIL_NVRead = new HCICmds.UTIL.UTIL_NVRead();
        public HCICmds.UTIL.UTIL_NVWrite UTIL_NVWrite = new HCICmds.UTIL.UTIL_NVWrite();
    }
}
