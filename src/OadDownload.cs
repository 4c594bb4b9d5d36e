/*
 * Runs an over-the-air firmware download to a connected BLE device as a chain of asynchronous
 * steps. Each Send method registers a response callback on devForm.threadMgr.rspDataIn and starts
 * a timeout, and the matching handler stops the timer, clears its callback and sends the next
 * request. When externalFlash is false, Start first asks the device to reset through the reset
 * service and reconnects. Otherwise it goes straight to image-service discovery, then enables
 * notifications, exchanges the MTU, reads the block size, writes metadata and sends each block the
 * device asks for in an ImageControl notification. Every failure ends in Stop, which reports the
 * result once.
 */
using HCICmds.GAP;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using GaldaRo;
using BTool.Forms.Operation;

namespace BTool
{
    /// <summary>
    /// One instance runs one download at a time. Start resets the per-run fields, but Stop sets
    /// OadDownloadCompleteCallback to null after calling it, so a caller that wants the result of a
    /// later run must assign it again before calling Start.
    /// </summary>
    public class OadDownload : IDisposable
    {
        private const string moduleName = "OadDownload";

        private DeviceFormUtils devUtils = new DeviceFormUtils();
        private MsgBox msgBox = new MsgBox();
        private DisplayUtils displayUtils = new DisplayUtils();
        private OadAttrInfoUtils oadAttrInfoUtils = new OadAttrInfoUtils();
        private TimeoutTimer timeoutTimer = new TimeoutTimer();

        /// <summary>
        /// Receives progress and error text. The final argument is true for step messages and false
        /// only for the per-block progress lines from ImageBlockRsp.
        /// </summary>
        public OverTheAirDownloadForm.OadDownloadStatusDelegate OadDownloadStatusCallback;
        /// <summary>
        /// Invoked once per run from Stop with downloadSuccess, then cleared.
        /// </summary>
        public OverTheAirDownloadForm.OadDownloadCompleteDelegate OadDownloadCompleteCallback;

        /// <summary>
        /// Set to "Pairing is Required" when a start-reset or notification-enable write is refused
        /// for insufficient authentication or authorization, and to an empty string for other ATT
        /// errors on those writes. It also holds the device's status text when ImageIdentify
        /// rejects the metadata. Start resets it to null.
        /// </summary>
        public string extendedErrorMessage { get; set; } = null;

        // Main Forms Object
        private Forms.DeviceForm devForm;
        
        private OadUtils oadUtils;
        private OadHandles oadHandles;
        private OadAttrInfo oadAttrInfo;
        private ImageControlMsgs imageControlMsgs;
        private ImageHdrUtils imageHdrUtils;
        
        /// <summary>
        /// True only after the device accepts EnableOadImage, or at download complete when the
        /// Oad_EnableImage setting is off. Stop reports it and will not send a cancel once it is
        /// set.
        /// </summary>
        private bool downloadSuccess = false;
        /// <summary>
        /// Connection this run talks to. Every response handler ignores events for other handles.
        /// It is reassigned when the link comes back after the reset, from the establish-link
        /// response or the data-length-change event.
        /// </summary>
        private ushort connHandle;
        /// <summary>
        /// Chooses the path. When false, Start tries the reset service first and
        /// StartImageProcessing skips the image count. When true, discovery starts at the image
        /// service and the image count is sent before StartOad.
        /// </summary>
        private bool externalFlash;
        /// <summary>
        /// Timeouts already retried for the current block. ImageBlockRsp zeroes it for every new
        /// block; Start sets it to MaxRetries, so nothing is resent before a first block exists.
        /// </summary>
        private int retries = MaxRetries;
        /// <summary>
        /// Number of blocks, used only in progress and error text. It is recomputed when the device
        /// reports its block size.
        /// </summary>
        private uint totalBlocks = 0;
        /// <summary>
        /// Image bytes per block. Start loads it from the Oad_BlockSize setting. After
        /// GetOadBlockSizeRsp it holds the device's size minus the 4-byte header, and ImageBlockRsp
        /// uses it both as the chunk length and as the offset stride.
        /// </summary>
        private ushort blockSize = 20; // bt4.0 BLE = 20, bt4.2 = 24 to 244;
        /// <summary>
        /// Slot count sent by SendCfgInfoImageCount on the external-flash path. A nonzero
        /// SetImageCount status sets it back to DefaultImageCount, and Start does not reset it.
        /// </summary>
        private byte imageCount = DefaultImageCount;
        private IImage image;
        /// <summary>
        /// True from Start until the first Stop. Stop clears it before anything else, so nested or
        /// repeated Stop calls from callbacks do nothing and completion is reported once.
        /// </summary>
        private bool oadIsRunning = false;
        /// <summary>
        /// Set once the device has taken the ImageIdentify metadata write, and cleared at download
        /// complete or block-write failure. It lets a user cancel in Stop send CancelOad.
        /// </summary>
        private bool sendOadCancelCmd = false;
        /// <summary>
        /// Every timed step gets the same 40 s before TimerTimedOut runs.
        /// </summary>
        private const double timeoutTimeMs = 40000; // ms
        /// <summary>
        /// Start sets this to Secure1 when secure is true, else NotSecure. StartReset and
        /// ImageIdentify payloads are built with it.
        /// </summary>
        private OadAttrInfo.SecurityType oadSecurityType = OadAttrInfo.SecurityType.NotSecure;

        /// <summary>
        /// Connection parameters restored on the reconnected link by
        /// oadUtils.SetConnectionParameters.
        /// </summary>
        private OadUtils.ConnectParameters connectParameters = new OadUtils.ConnectParameters();

        /// <summary>
        /// Names the step whose timeout is running. StartTimer stores it in operation,
        /// TimerTimedOut decides on retry or stop from it, and AttErrorRsp uses it to tell a
        /// reset-service miss from an image-service miss.
        /// </summary>
        private enum Operation
        {
            Idle = 0,
            GATT_DiscPrimaryServiceByUUID_Image,
            GATT_DiscPrimaryServiceByUUID_OadReset,
            GATT_DiscAllCharDescs,
            GATT_WriteCharValue,
            GATT_WriteLongCharValue,
            GATT_WriteNoRsp_GetOadBlockSizeCmd,
            GATT_WriteNoRsp_SetImageCountCmd,
            GATT_WriteNoRsp_StartOadCmd,
            GATT_WriteNoRsp_ImageBlockWrite,
            GATT_WriteNoRsp_EnableOadImageCmd,
            GATT_WriteNoRsp_CancelOadCmd,
            GAP_EstablishLink_OadReset
        }

        /// <summary>
        /// Last step passed to StartTimer. It is never cleared when a step ends, so it always names
        /// the most recent timed request.
        /// </summary>
        private Operation operation;

        /// <summary>
        /// Which service the current descriptor discovery belongs to. AttFindInfoRsp picks GetReset
        /// or GetOad by it, Stop sends a cancel only under Oad, and OnDeviceDisconnect ignores link
        /// loss under Reset.
        /// </summary>
        private enum HandleDiscovery
        {
            None,
            Oad,
            Reset
        }

        private HandleDiscovery handleDiscovery = HandleDiscovery.None;

        /// <summary>
        /// Exact bytes of the latest block write (block number plus data), kept so TimerTimedOut
        /// can resend the block unchanged.
        /// </summary>
        private byte[] lastImageBlockRsp = null;

        /// <summary>
        /// With 2 resends per block, one block is transmitted at most three times before a timeout
        /// ends the run.
        /// </summary>
        private const int MaxRetries = 2;
        /// <summary>
        /// Bounds the constructor enforces on the stored Oad_BlockSize setting.
        /// </summary>
        private const UInt16 MinBlockSize = 24;
        private const UInt16 MaxBlockSize = 244;
        private const byte DefaultImageCount = 1;
        private const UInt16 ATT_OVERHEAD = 3;  // 3 bytes for ATT header
        private const UInt16 OAD_BLK_HDR_SZ = 4;  // 4 bytes for block number
        /// <summary>
        /// ATT MTU offered in the exchange request, set once in the constructor from the clamped
        /// setting plus ATT_OVERHEAD.
        /// </summary>
        private UInt16 mtuSize;
        /// <summary>
        /// Wait after a successful start-reset write before reconnecting, in milliseconds.
        /// </summary>
        private const int ResetDelay = 15000; // ms

        /// <summary>
        /// Private, so instances are only made with a DeviceForm, which every helper and send path
        /// uses.
        /// </summary>
        private OadDownload()
        { }

        /// <summary>
        /// Peer address and type used to reconnect after the reset. Its bDA is also the key into
        /// devForm.pastPairingInfo.
        /// </summary>
        private ConnectInfo connectInfo;

        /// <summary>
        /// Creates the attribute, handle, message and header helpers for this form, then clamps the
        /// block-size setting into 24..244. Out-of-range values are written back and saved so later
        /// runs read the clamped value.
        /// </summary>
        public OadDownload(Forms.DeviceForm deviceForm)
        {
            devForm = deviceForm;
            oadAttrInfo = new OadAttrInfo(devForm);
            oadHandles = new OadHandles(devForm);
            oadUtils = new OadUtils(devForm);
            imageControlMsgs = new ImageControlMsgs(devForm);
            imageHdrUtils = new ImageHdrUtils(devForm);

            // limits the mtu size of the block data
            if (Properties.Settings.Default.Oad_BlockSize < MinBlockSize)
            {
                // A setting below the minimum is raised and saved; for example 10 becomes 24.
                Properties.Settings.Default.Oad_BlockSize = MinBlockSize;
                Properties.Settings.Default.Save();
            }
            else if (Properties.Settings.Default.Oad_BlockSize > MaxBlockSize)
            {
                // A setting above the maximum is lowered and saved; for example 300 becomes 244.
                Properties.Settings.Default.Oad_BlockSize = MaxBlockSize;
                Properties.Settings.Default.Save();
            }

            // For example, a setting of 244 gives an MTU of 247, and the minimum 24 gives 27.
            mtuSize = (UInt16)(Properties.Settings.Default.Oad_BlockSize + ATT_OVERHEAD);
        }
        
        // Dispose() calls Dispose(true)
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && timeoutTimer != null)
            {
                timeoutTimer.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Begins a run and returns whether the first discovery request was sent. On false, Stop
        /// has already run, so OadDownloadCompleteCallback was called with false before Start
        /// returns. extFlash selects the path, and secure selects Secure1 payloads.
        /// </summary>
        public Boolean Start(ushort connectHandle, IImage oadImage, ConnectInfo myConnectInfo, OadUtils.ConnectParameters myConnectParameters, bool extFlash, bool secure)
        {
            bool success = false;

            connHandle = connectHandle;
            image = oadImage;
            connectInfo = myConnectInfo;
            connectParameters = myConnectParameters;
            externalFlash = extFlash;
            oadSecurityType = secure ? OadAttrInfo.SecurityType.Secure1 : OadAttrInfo.SecurityType.NotSecure;
            // These are reset so a reused instance carries over no earlier result, pending cancel,
            // retry count, stale block or discovery mode.
            downloadSuccess = false;
            sendOadCancelCmd = false;
            oadIsRunning = true;
            retries = MaxRetries;
            lastImageBlockRsp = null;
            handleDiscovery = HandleDiscovery.None;
            extendedErrorMessage = null;

            OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "Start OAD Download", true);

            // Preliminary count for progress text. For example, an image length of 1000 with a
            // 244-byte setting gives 1000 / 244 = 4.1, rounded up to 5 blocks.
            blockSize = Properties.Settings.Default.Oad_BlockSize;
            float calcTotalBlocks = (float)image.length / blockSize;
            totalBlocks = (uint)Math.Ceiling(calcTotalBlocks);

            try
            {
                // The error, command-status and notification handlers are registered for the run.
                // The ATT error handler is later replaced by SendStartReset or
                // SendConfigureImageIdentify, and the find-by-type handler is set again by each
                // discovery.
                devForm.threadMgr.rspDataIn.attFindByTypeValueRsp.AttFindByTypeValueRspCallback = AttFindByTypeValueRsp;
                devForm.threadMgr.rspDataIn.attErrorRsp.AttErrorRspCallback = AttErrorRsp;
                devForm.threadMgr.rspDataIn.extCmdStatus.ExtCmdStatusCallback = ExtCmdStatus;
                devForm.threadMgr.rspDataIn.attHandleValueNotification.AttHandleValueNotificationCallback = HandleValueNotificationRsp;

                // Without external flash the device is asked to reset first. With external flash
                // the image service is used on the current link.
                if (!externalFlash)
                {
                    success = DiscoverResetService();
                }
                else
                {
                    success = DiscoverOadService();
                }
            }
            catch (Exception ex)
            {
                // The timer may already be running from the discovery send, so it is stopped
                // before reporting.
                StopTimer();

                string message = "Cannot Send GATT_DiscPrimaryServiceByUUID For OAD";
                displayUtils.DisplayException(GaldaRo.SharedObjects.mainWin, ref message, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, message);

                success = false;
            }

            if (!success)
            {
                Stop();
            }

            return (success);
        }

        /// <summary>
        /// Failure-path stop. It passes false, so it never sends the cancel command.
        /// </summary>
        private Boolean Stop()
        {
            return Stop(false);
        }

        /// <summary>
        /// Ends the run once and returns true in every case. A second call finds oadIsRunning false
        /// and does nothing.
        /// </summary>
        public Boolean Stop(bool userCancel)
        {
            bool success = true;

            if (oadIsRunning)
            {
                oadIsRunning = false;

                StopTimer();

                // The cancel goes out only when all of these hold: a user cancel, the metadata
                // already written, no successful end, a known ImageControl configuration handle
                // and the image-service phase.
                if (userCancel && sendOadCancelCmd && !downloadSuccess &&
                    oadAttrInfo.imageControl.charCfgInfo.cfgHandle != 0x0000 &&
                    handleDiscovery == HandleDiscovery.Oad)
                {
                    SendCancelOadCmd();
                    // The cancel write starts its own timeout, which is stopped at once because no
                    // reply is awaited. If that send fails, SendCancelOadCmd calls Stop, which now
                    // does nothing.
                    StopTimer();
                }

                // These callbacks are cleared so late responses, including the CancelOad reply, no
                // longer reach this instance.
                devForm.threadMgr.rspDataIn.attErrorRsp.AttErrorRspCallback = null;
                devForm.threadMgr.rspDataIn.extCmdStatus.ExtCmdStatusCallback = null;
                devForm.threadMgr.rspDataIn.attExchangeMTURsp.AttExchangeMTURspCallback = null;
                devForm.threadMgr.rspDataIn.attFindByTypeValueRsp.AttFindByTypeValueRspCallback = null;
                devForm.threadMgr.rspDataIn.attFindInfoRsp.AttFindInfoRspCallback = null;
                devForm.threadMgr.rspDataIn.attWriteRsp.AttWriteRspCallback = null;
                devForm.threadMgr.rspDataIn.attPrepareWriteRsp.AttPrepareWriteRspCallback = null;
                devForm.threadMgr.rspDataIn.attExecuteWriteRsp.AttExecuteWriteRspCallback = null;
                devForm.threadMgr.rspDataIn.attHandleValueNotification.AttHandleValueNotificationCallback = null;
                devForm.threadMgr.rspDataIn.gapEstablishLinkRsp.GapEstablishLinkRspCallback = null;
                devForm.threadMgr.rspDataIn.leSetDataLengthRsp.LeSetDataLengthRspCallback = null;
                devForm.threadMgr.rspDataIn.leSetDataLengthRsp.LeSetDataLengthRspCallback2 = null;
                devForm.threadMgr.rspDataIn.leSetDataLengthChangeRsp.LeSetDataLengthChangeRspCallback = null;
                devForm.threadMgr.rspDataIn.leSetDataLengthChangeRsp.LeSetDataLengthChangeRspCallback2 = null;

                // Completion fires here once per run and the delegate is dropped.
                OadDownloadCompleteCallback?.Invoke(downloadSuccess);
                OadDownloadCompleteCallback = null;
            }

            return (success);
        }

        /// <summary>
        /// Acts only on ATT errors for this connection whose failed request still has its response
        /// callback registered, meaning this class is waiting on that reply; other errors are
        /// ignored. A failed reset-service lookup falls back to image-service discovery. Any other
        /// matching error ends the run.
        /// </summary>
        private void AttErrorRsp(AttErrorRsp.RspInfo rspInfo)
        {
            if (connHandle == rspInfo.aTT_ErrorRsp.attMsgHdr.connHandle)
            {
                if (((rspInfo.aTT_ErrorRsp.reqOpCode == (byte)Ccodes.ATT.ATT_FindByTypeValueReq) && (devForm.threadMgr.rspDataIn.attFindByTypeValueRsp.AttFindByTypeValueRspCallback != null)) ||
                    ((rspInfo.aTT_ErrorRsp.reqOpCode == (byte)Ccodes.ATT.ATT_FindInfoReq) && (devForm.threadMgr.rspDataIn.attFindInfoRsp.AttFindInfoRspCallback != null)) ||
                    ((rspInfo.aTT_ErrorRsp.reqOpCode == (byte)Ccodes.ATT.ATT_WriteReq) && (devForm.threadMgr.rspDataIn.attWriteRsp.AttWriteRspCallback != null)) ||
                    ((rspInfo.aTT_ErrorRsp.reqOpCode == (byte)Ccodes.ATT.ATT_PrepareReq) && (devForm.threadMgr.rspDataIn.attPrepareWriteRsp.AttPrepareWriteRspCallback != null)) ||
                    ((rspInfo.aTT_ErrorRsp.reqOpCode == (byte)Ccodes.ATT.ATT_ExecuteReq) && (devForm.threadMgr.rspDataIn.attExecuteWriteRsp.AttExecuteWriteRspCallback != null)) ||
                    ((rspInfo.aTT_ErrorRsp.reqOpCode == (byte)Ccodes.ATT.ATT_ExchangeMTUReq) && (devForm.threadMgr.rspDataIn.attExchangeMTURsp.AttExchangeMTURspCallback != null)))
                {
                    if ((operation == Operation.GATT_DiscPrimaryServiceByUUID_OadReset) && (rspInfo.aTT_ErrorRsp.reqOpCode == (byte)Ccodes.ATT.ATT_FindByTypeValueReq))
                    {
                        // The discovery timer is stopped before the fallback starts its own.
                        StopTimer();
                        
                        OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Error, "OAD Attribute Reset Handle Not Found Error" + Environment.NewLine + "Attempting To Discover Oad Service", true);

                        if (!DiscoverOadService())
                        {
                            Stop();
                        }
                    }
                    else if ((operation == Operation.GATT_DiscPrimaryServiceByUUID_Image) && (rspInfo.aTT_ErrorRsp.reqOpCode == (byte)Ccodes.ATT.ATT_FindByTypeValueReq))
                    {
                        OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Error, "OAD Attribute Image Handle(s) Not Found Error" + Environment.NewLine + "Handle(s) Needed To Perform OAD Operations", true);

                        Stop();
                    }
                    else
                    {
                        Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Acts only on a nonzero status for a command this class is waiting on. Because the
        /// notification callback stays registered from Start to Stop, any failed
        /// write-without-response ends the run while it is active.
        /// </summary>
        private void ExtCmdStatus(ExtCmdStatus.RspInfo rspInfo)
        {
            if (rspInfo.header.eventStatus != 0) // Error? HCI Status
            {
                // A failed find, find-info or write request, or a failed write-without-response,
                // stops the download.
                if (((rspInfo.gapHciCmdStat.cmdOpCode == (ushort)Ccodes.ATT.ATT_FindByTypeValueReq) && (devForm.threadMgr.rspDataIn.attFindByTypeValueRsp.AttFindByTypeValueRspCallback != null)) ||
                     ((rspInfo.gapHciCmdStat.cmdOpCode == (ushort)Ccodes.ATT.ATT_FindInfoReq) && (devForm.threadMgr.rspDataIn.attFindInfoRsp.AttFindInfoRspCallback != null)) ||
                     ((rspInfo.gapHciCmdStat.cmdOpCode == (ushort)Ccodes.ATT.ATT_WriteReq) && (devForm.threadMgr.rspDataIn.attWriteRsp.AttWriteRspCallback != null)) ||
                     ((rspInfo.gapHciCmdStat.cmdOpCode == (ushort)Ccodes.GATT.GATT_WriteNoRsp) && (devForm.threadMgr.rspDataIn.attHandleValueNotification.AttHandleValueNotificationCallback != null)))
                {
                    Stop();
                }
                else if ((rspInfo.gapHciCmdStat.cmdOpCode == (ushort)Ccodes.ATT.ATT_ExchangeMTUReq) && (devForm.threadMgr.rspDataIn.attExchangeMTURsp.AttExchangeMTURspCallback != null))
                {
                    // Workaround for NPI error response conversion from evtCode to rspCode
                    AttExchangeMTURsp.RspInfo rspInfoLocal = new AttExchangeMTURsp.RspInfo();
                    // A failed MTU request arrives here as a command status. An unsuccessful MTU
                    // response for this connection is built and passed to AttExchangeMTURsp, which
                    // reports the failure and stops.
                    rspInfoLocal.aTT_ExchangeMTURsp = new HCIReplies.HCI_LE_ExtEvent.ATT_ExchangeMTURsp();
                    rspInfoLocal.aTT_ExchangeMTURsp.attMsgHdr.connHandle = connHandle;
                    rspInfoLocal.success = false;
                    AttExchangeMTURsp(rspInfoLocal);
                }
            }
        }

        /// <summary>
        /// Starts the reset-service phase and returns whether the request was sent. A failure only
        /// returns false and leaves stopping to the caller.
        /// </summary>
        private bool DiscoverResetService()
        {
            bool success = false;

            try
            {
                OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "StartReset Service Discovery", true);

                // Setting Reset makes AttFindInfoRsp read the start-reset handles and makes
                // OnDeviceDisconnect ignore the link loss that follows the reset.
                handleDiscovery = HandleDiscovery.Reset;
                devForm.threadMgr.rspDataIn.attFindByTypeValueRsp.AttFindByTypeValueRspCallback = AttFindByTypeValueRsp;
                success = SendGATT_DiscPrimaryServiceByUUIDCmd((ushort)OadAttrInfo.ServiceDescUuid.Reset_Service_UUID, Operation.GATT_DiscPrimaryServiceByUUID_OadReset);
            }
            catch (Exception ex)
            {
                string message = "Cannot Discover Reset Service";
                displayUtils.DisplayException(GaldaRo.SharedObjects.mainWin, ref message, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, message);

                success = false;
            }

            return (success);
        }

        /// <summary>
        /// Starts the image-service phase. It is used from Start, from both reset fallbacks and
        /// after reconnecting.
        /// </summary>
        private bool DiscoverOadService()
        {
            bool success = false;

            try
            {
                 OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "Image Service Discovery", true);

                // From here on a disconnect of connHandle ends the run, and Stop may send a
                // cancel.
                handleDiscovery = HandleDiscovery.Oad;
                devForm.threadMgr.rspDataIn.attFindByTypeValueRsp.AttFindByTypeValueRspCallback = AttFindByTypeValueRsp;
                success = SendGATT_DiscPrimaryServiceByUUIDCmd((ushort)OadAttrInfo.ServiceDescUuid.Image_Service_UUID, Operation.GATT_DiscPrimaryServiceByUUID_Image);
            }
            catch (Exception ex)
            {
                string message = "Cannot Discover Oad Service";
                displayUtils.DisplayException(GaldaRo.SharedObjects.mainWin, ref message, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, message);

                success = false;
            }

            return (success);
        }

        /// <summary>
        /// Sends a primary-service discovery for one 16-bit service id and returns whether it was
        /// sent. operationId is recorded by StartTimer, which is how AttErrorRsp later knows which
        /// service was missing.
        /// </summary>
        private bool SendGATT_DiscPrimaryServiceByUUIDCmd(UInt16 serviceDescUuid, Operation operationId)
        {
            bool success = false;

            try
            {
                OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "OAD Send UUID Discovery", true);

                HCICmds.GATT.GATT_DiscPrimaryServiceByUUID gattReq = new HCICmds.GATT.GATT_DiscPrimaryServiceByUUID();
                gattReq.connHandle = connHandle;
                // The match value is the 128-bit UUID that oadUtils.TiBaseUuid128Rev forms from
                // the id, turned into the command string by BuildDataStr.
                gattReq.value = devUtils.BuildDataStr(oadUtils.TiBaseUuid128Rev(serviceDescUuid));
                // The timer starts before the send, so a reply handled at once finds it running
                // and stops it. A timer started after a fast reply would later fire.
                StartTimer(operationId);
                success = devForm.sendCmds.Send(gattReq);
            }
            catch (Exception ex)
            {
                StopTimer();

                string message = "Cannot Send GATT_DiscPrimaryServiceByUUID For OAD";
                displayUtils.DisplayException(GaldaRo.SharedObjects.mainWin, ref message, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, message);

                success = false;
            }

            return (success);
        }

        /// <summary>
        /// On a found service, asks for every characteristic descriptor from that service's first
        /// handle. The callback is cleared first, so a second find-by-type response for this
        /// connection is ignored. A failed response ends the run.
        /// </summary>
        private void AttFindByTypeValueRsp(AttFindByTypeValueRsp.RspInfo rspInfo)
        {
            if (connHandle == rspInfo.aTT_FindByTypeValueRsp.attMsgHdr.connHandle)
            {
                bool success = true;

                StopTimer();
                devForm.threadMgr.rspDataIn.attFindByTypeValueRsp.AttFindByTypeValueRspCallback = null;

                if (rspInfo.success)
                {
                    OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "OAD Send UUID Info Discovery", true);

                    // AttFindInfoRsp is registered before the send so no descriptor batch is
                    // missed.
                    devForm.threadMgr.rspDataIn.attFindInfoRsp.AttFindInfoRspCallback = AttFindInfoRsp;
                    HCICmds.GATT.GATT_DiscAllCharDescs gattReq = new HCICmds.GATT.GATT_DiscAllCharDescs();
                    gattReq.connHandle = connHandle;
                    // handle[0] is the start handle of the first matching service.
                    gattReq.startHandle = rspInfo.aTT_FindByTypeValueRsp.handle[0];
                    StartTimer(Operation.GATT_DiscAllCharDescs);
                    success = devForm.sendCmds.Send(gattReq, TxDataOut.CmdType.DiscUuidOnly);
                }
                else
                {
                    success = false;
                }

                // error detected or no data returned
                if (!success)
                {
                    Stop();
                }
            }
        }

        /// <summary>
        /// Descriptor results can come in several events. Only the one with the procedure-complete
        /// status evaluates handles, while earlier successful batches just stop the timer and keep
        /// the callback. Handles are read from devForm.attrData for this connection into
        /// oadAttrInfo.
        /// </summary>
        private void AttFindInfoRsp(AttFindInfoRsp.RspInfo rspInfo)
        {
            if (connHandle == rspInfo.aTT_FindInfoRsp.attMsgHdr.connHandle)
            {
                bool success = true;

                StopTimer();

                if (rspInfo.success)
                {
                    // The event code and status together mark the last response of the discovery.
                    if ((rspInfo.header.eventCode == (ushort)Ccodes.ATT.ATT_FindInfoRsp) // Evt_ID = 1285
                        && (rspInfo.header.eventStatus == BLEEventStatus.PROCEDURECOMPLETE)) // Evt_Status = 26
                    {
                        devForm.threadMgr.rspDataIn.attFindInfoRsp.AttFindInfoRspCallback = null;

                        // The reset phase writes the start-reset command; the image phase enables
                        // notifications. Any other mode is an error.
                        if (handleDiscovery == HandleDiscovery.Reset)
                        {
                            // evaluate the handles
                            oadHandles.GetReset(devForm.attrData, connHandle, ref oadAttrInfo);

                            // A zero configuration handle means no start-reset characteristic was
                            // found, so the image service is tried instead of failing.
                            if (oadAttrInfo.startReset.charCfgInfo.cfgHandle == 0x0000)
                            {
                                OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Warning, "OAD Attribute StartReset Handle Not Found Error" + Environment.NewLine + "Attempting To Discover Oad Service", true);

                                success = DiscoverOadService();
                            }
                            else
                            {
                                success = SendStartReset();
                            }
                        }
                        else if (handleDiscovery == HandleDiscovery.Oad)
                        {
                            // evaluate the handles
                            bool oadHandlesFound = oadHandles.GetOad(devForm.attrData, connHandle, ref oadAttrInfo);

                            // The return of SendConfigureImageIdentify is not used here; on a
                            // failed send it stops the run itself.
                            if (oadHandlesFound)
                            {
                                // send the ConfigureImageIdentify request
                                SendConfigureImageIdentify();
                            }
                            else
                            {
                                OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Error, "OAD Attribute Image Handles Not Found Error", true);

                                success = false;
                            }
                        }
                        else
                        {
                            OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Error, "OAD Unknown Handle Discovery Mode", true);

                            success = false;
                        }
                    }
                }
                else
                {
                    success = false;
                }

                // error detected or no data returned
                if (!success)
                {
                    Stop();
                }
            }
        }

        /// <summary>
        /// Writes the start-reset payload to the start-reset configuration handle with a long
        /// prepare/execute write. StartResetRsp then waits for the device to restart and
        /// reconnects. Returns false, after stopping, if the send fails.
        /// </summary>
        private bool SendStartReset()
        {
            OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "OAD Invalidate Image On StartReset", true);

            devForm.threadMgr.rspDataIn.attPrepareWriteRsp.AttPrepareWriteRspCallback = StartResetRsp;
            devForm.threadMgr.rspDataIn.attExecuteWriteRsp.AttExecuteWriteRspCallback = StartResetRsp;
            // Replaces the general ATT error handler. This lambda stops the run on any ATT error
            // it receives, with no connection or opcode check, and records whether pairing was the
            // cause.
            devForm.threadMgr.rspDataIn.attErrorRsp.AttErrorRspCallback = (rspInfo) =>
            {
                if (rspInfo.aTT_ErrorRsp.errorCode == (byte)HCICmds.ATT.ErrorCodes.InsufficientAuthentication ||
                    rspInfo.aTT_ErrorRsp.errorCode == (byte)HCICmds.ATT.ErrorCodes.InsufficientAuthorization)
                {
                    extendedErrorMessage = "Pairing is Required";
                }
                else
                {
                    extendedErrorMessage = "";
                }
                Stop();
            };

            byte[] startResetData;
            using (MemoryStream memStream = new MemoryStream())
            {
                using (BinaryWriter binFile = new BinaryWriter(memStream))
                {
                    // securityInfo stays null for MCUBOOT images, so only BIM payloads can carry
                    // signature data.
                    ImageHdr.SecurityInfo securityInfo = null;
                    StartReset.StartResetData srData = new StartReset.StartResetData();
                    // Only BIM images carry security info for the reset payload. MCUBOOT images
                    // pass none.
                    if (image.Type == ImageType.BIM)
                    {
                        // The cast is guarded by the Type check; each image type is built from its
                        // own header class.
                        Image img = (Image)image;

                        // Find the security info if present.  All of the metadata written to the external flash write block data
                        // must be authenticated using the signature
                        imageHdrUtils.FindSecurityInfo(img, ref securityInfo);

                        // Fills srData from the image header with the StartOad command and the
                        // run's security type.
                        oadAttrInfo.startReset.Load(img.imageHdr, StartReset.Command.StartOad, oadSecurityType, securityInfo, ref srData);
                    }
                    else if (image.Type == ImageType.MCUBOOT)
                    {
                        ImageMCUBoot img = (ImageMCUBoot)image;
                        oadAttrInfo.startReset.Load(img.imageHdr, StartReset.Command.StartOad, oadSecurityType, securityInfo, ref srData);
                    }
                    else
                    {
                        // This throws out of SendStartReset, which has no catch of its own.
                        throw new Exception("Invalid image type");
                    }

                    oadAttrInfo.startReset.Write(binFile, oadSecurityType, srData);
                }
                // ToArray is read after the writer's using block has flushed it;
                // MemoryStream.ToArray still works on a closed stream.
                startResetData = memStream.ToArray();
            }

            // The start-reset payload goes to the configuration handle of the start-reset
            // attribute.
            bool success = SendGATTWriteLongCharValue(connHandle, oadAttrInfo.startReset.charCfgInfo.cfgHandle, devUtils.BuildDataStr(startResetData));

            if (!success)
            {
                Stop();
            }

            return (success);
        }

        /// <summary>
        /// Handles a plain write response the same way as the execute-write overload.
        /// </summary>
        private void StartResetRsp(AttWriteRsp.RspInfo rspInfo)
        {
            if (connHandle == rspInfo.aTT_WriteRsp.attMsgHdr.connHandle)
            {
                StopTimer();
                devForm.threadMgr.rspDataIn.attWriteRsp.AttWriteRspCallback = null;

                if (rspInfo.success)
                {
                    OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "Waiting For Device Reset", true);

                    // Thread.Sleep blocks the thread that delivered this response for the full 15
                    // s. oadIsRunning is checked afterwards because a cancel during the wait must
                    // not be followed by a reconnect.
                    Thread.Sleep(ResetDelay);
                    if (oadIsRunning)
                    {
                        // The mode switches to Oad before reconnecting, so a later disconnect of
                        // the new link ends the run.
                        handleDiscovery = HandleDiscovery.Oad;
                        SendGapEstablishLink();
                    }
                }
                else
                {
                    Stop();
                }
            }
        }
        
        /// <summary>
        /// Final response of the long start-reset write. Success means the device took the whole
        /// payload, and the same wait-and-reconnect follows.
        /// </summary>
        private void StartResetRsp(AttExecuteWriteRsp.RspInfo rspInfo)
        {
            if (connHandle == rspInfo.aTT_ExecuteWriteRsp.attMsgHdr.connHandle)
            {
                StopTimer();
                devForm.threadMgr.rspDataIn.attWriteRsp.AttWriteRspCallback = null;

                if (rspInfo.success)
                {
                    OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "Waiting For Device Reset", true);

                    Thread.Sleep(ResetDelay);
                    if (oadIsRunning)
                    {
                        handleDiscovery = HandleDiscovery.Oad;
                        SendGapEstablishLink();
                    }
                }
                else
                {
                    Stop();
                }
            }
        }

        /// <summary>
        /// Only the first prepare-write response is checked. The callback is cleared on it, a
        /// failure stops the run, and the timeout keeps running until the execute response.
        /// </summary>
        private void StartResetRsp(AttPrepareWriteRsp.RspInfo rspInfo)
        {
            if (connHandle == rspInfo.aTT_PrepareWriteRsp.attMsgHdr.connHandle)
            {
                devForm.threadMgr.rspDataIn.attPrepareWriteRsp.AttPrepareWriteRspCallback = null;

                if (!rspInfo.success)
                {
                    Stop();
                }
            }
        }

        /// <summary>
        /// Enables ImageIdentify notifications by writing 0x0001 to its configuration handle. The
        /// device's verdict on the metadata later arrives on the value handle. The ATT error
        /// handler is replaced as in SendStartReset.
        /// </summary>
        private bool SendConfigureImageIdentify()
        {
            OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "OAD Enable Notification On ImageNotify", true);

            devForm.threadMgr.rspDataIn.attWriteRsp.AttWriteRspCallback = ConfigureImageIdentifyRsp;
            devForm.threadMgr.rspDataIn.attErrorRsp.AttErrorRspCallback = (rspInfo) =>
            {
                if (rspInfo.aTT_ErrorRsp.errorCode == (byte)HCICmds.ATT.ErrorCodes.InsufficientAuthentication ||
                    rspInfo.aTT_ErrorRsp.errorCode == (byte)HCICmds.ATT.ErrorCodes.InsufficientAuthorization)
                {
                    extendedErrorMessage = "Pairing is Required";
                }
                else
                {
                    extendedErrorMessage = "";
                }
                Stop();
            };
            // cfgHandle is the configuration descriptor written here; notifications come back on
            // charCfgInfo.handle.
            bool success = SendGATTWriteCharValue(connHandle, oadAttrInfo.imageIdentify.charCfgInfo.cfgHandle, devUtils.BuildDataStr(ClientCharCfg.notifications));

            if (!success)
            {
                Stop();
            }

            return (success);
        }

        /// <summary>
        /// Chains to ImageControl only after ImageIdentify is confirmed, so both notification
        /// sources are on before any command is written.
        /// </summary>
        private void ConfigureImageIdentifyRsp(AttWriteRsp.RspInfo rspInfo)
        {
            if (connHandle == rspInfo.aTT_WriteRsp.attMsgHdr.connHandle)
            {
                StopTimer();
                devForm.threadMgr.rspDataIn.attWriteRsp.AttWriteRspCallback = null;

                if (rspInfo.success)
                {
                    // A failed write response here ends the run without enabling ImageControl.
                    SendConfigureImageControl();
                }
                else
                {
                    Stop();
                }
            }
        }

        /// <summary>
        /// Second notification enable. Its response leads to the MTU exchange.
        /// </summary>
        private bool SendConfigureImageControl()
        {
            OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "OAD Enable Notification On ImageControl", true);

            devForm.threadMgr.rspDataIn.attWriteRsp.AttWriteRspCallback = ConfigureImageControlRsp;
            bool success = SendGATTWriteCharValue(connHandle, oadAttrInfo.imageControl.charCfgInfo.cfgHandle, devUtils.BuildDataStr(ClientCharCfg.notifications));

            if (!success)
            {
                Stop();
            }

            return (success);
        }

        /// <summary>
        /// Reconnects after the reset and returns whether the connect request was sent. On Ble3 the
        /// data-length-change event reports the new link. Otherwise the establish-link response
        /// triggers SendLeSetDataLength, and its response reports the link. With stored pairing
        /// info for the peer, that event first runs ManagePairingAfterEstablish; without it, the
        /// event goes straight to EstablishLinkOadStartRsp. All callbacks are registered before the
        /// request is sent.
        /// </summary>
        private bool SendGapEstablishLink()
        {
            OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "Establish Connection", true);

            // The stack type decides which event reports the new link.
            if (SharedAppObjs.bleType == SharedAppObjs.BleType.Ble3)
            {
                if (devForm.pastPairingInfo.TryGetValue(connectInfo.bDA, out var pairingInfo))
                {
                    devForm.threadMgr.rspDataIn.leSetDataLengthChangeRsp.LeSetDataLengthChangeRspCallback2 = (rspInfo) =>
                    {
                        devForm.threadMgr.rspDataIn.leSetDataLengthChangeRsp.LeSetDataLengthChangeRspCallback2 = null;
                        ManagePairingAfterEstablish(pairingInfo, rspInfo);
                    };
                }
                else
                {
                    devForm.threadMgr.rspDataIn.leSetDataLengthChangeRsp.LeSetDataLengthChangeRspCallback2 = EstablishLinkOadStartRsp;
                }
            }
            else
            {
                // The data length response that these stacks report the new link through answers
                // the request sent once the link is up.
                devForm.threadMgr.rspDataIn.gapEstablishLinkRsp.GapEstablishLinkRspCallback = (linkRspInfo) =>
                {
                    // The lambda clears itself so only the first establish-link response is
                    // handled.
                    devForm.threadMgr.rspDataIn.gapEstablishLinkRsp.GapEstablishLinkRspCallback = null;
                    // The new handle is stored before the data-length request, because that
                    // request and later handlers compare against connHandle.
                    connHandle = linkRspInfo.gapEstablishLink.connHandle;
                    if (linkRspInfo.success && linkRspInfo.header.eventStatus == BLEEventStatus.SUCCESS) { SendLeSetDataLength(); } else { Stop(); }
                };
                // Pairing is looked up by the original peer address in connectInfo.bDA.
                if (devForm.pastPairingInfo.TryGetValue(connectInfo.bDA, out var pairingInfo))
                {
                    devForm.threadMgr.rspDataIn.leSetDataLengthRsp.LeSetDataLengthRspCallback2 = (rspInfo) =>
                    {
                        devForm.threadMgr.rspDataIn.leSetDataLengthRsp.LeSetDataLengthRspCallback2 = null;
                        ManagePairingAfterEstablish(pairingInfo, rspInfo);
                    };
                }
                else
                {
                    devForm.threadMgr.rspDataIn.leSetDataLengthRsp.LeSetDataLengthRspCallback2 = EstablishLinkOadStartRsp;
                }
            }

            // The link timer started by this request keeps running until a data-length or
            // establish handler stops it.
            bool success = SendGAPEstablishLinkRequest(Operation.GAP_EstablishLink_OadReset, connectInfo);

            if (!success)
            {
                Stop();
            }

            return success;
        }

        /// <summary>
        /// Re-pairs on the new link, then resumes the download. It sends the stored
        /// GAP_Authenticate with the new connection handle, answers the passkey request with
        /// GAP_PasskeyUpdate, and on authentication complete continues with
        /// EstablishLinkOadStartRsp. rspInfo is either a LeSetDataLengthRsp or a
        /// LeSetDataLengthChangeRsp RspInfo; its runtime type decides where the handle is read and
        /// which overload resumes. Each nested callback clears itself on first use.
        /// </summary>
        public void ManagePairingAfterEstablish(Tuple<GAP_Authenticate, string, GapAuthenticationCompleteRsp.RspInfo> pairingInfo, object rspInfo)
        {
            devForm.threadMgr.rspDataIn.gapPassKeyNeededRsp.GapPassKeyNeededRspCallback = (passKeyRspInfo) =>
            {
                devForm.threadMgr.rspDataIn.gapPassKeyNeededRsp.GapPassKeyNeededRspCallback = null;
                if (passKeyRspInfo.success)
                {
                    devForm.threadMgr.rspDataIn.gapAuthenticationCompleteRsp.GapAuthenticationCompleteRspCallback = (authCompleteRspInfo) =>
                    {
                        devForm.threadMgr.rspDataIn.gapAuthenticationCompleteRsp.GapAuthenticationCompleteRspCallback = null;

                        if (authCompleteRspInfo.success)
                        {
                            if (rspInfo.GetType() == typeof(LeSetDataLengthRsp.RspInfo))
                                EstablishLinkOadStartRsp((LeSetDataLengthRsp.RspInfo)rspInfo);
                            else
                                EstablishLinkOadStartRsp((LeSetDataLengthChangeRsp.RspInfo)rspInfo);
                        }
                        else
                        {
                            OadDownloadStatusCallback.Invoke(SharedAppObjs.MsgType.Error, "OAD Failure: Authentication Failed", true);
                            Stop();
                        }
                    };
                    // Only the connection handle is set on the passkey update before it is sent.
                    GAP_PasskeyUpdate passcodeReq = new GAP_PasskeyUpdate();
                    if (rspInfo.GetType() == typeof(LeSetDataLengthRsp.RspInfo))
                        passcodeReq.connHandle = ((LeSetDataLengthRsp.RspInfo)rspInfo).leSetDataLengthRsp.handle;
                    else
                        passcodeReq.connHandle = ((LeSetDataLengthChangeRsp.RspInfo)rspInfo).leSetDataLengthChangeRsp.handle;
                    if (!devForm.sendCmds.Send(passcodeReq))
                    {
                        OadDownloadStatusCallback.Invoke(SharedAppObjs.MsgType.Error, "OAD Failure: Pass Key Not Sent", true);
                        Stop();
                    }
                }
                else
                {
                    OadDownloadStatusCallback.Invoke(SharedAppObjs.MsgType.Error, "OAD Failure: Pass Key Error", true);
                    Stop();
                }
            };
            // The stored authenticate request is reused with only its connection handle changed.
            // The passkey callback above is registered first so the device's request is not
            // missed.
            GAP_Authenticate authReq = pairingInfo.Item1;
            if (rspInfo.GetType() == typeof(LeSetDataLengthRsp.RspInfo))
                authReq.connHandle = ((LeSetDataLengthRsp.RspInfo)rspInfo).leSetDataLengthRsp.handle;
            else
                authReq.connHandle = ((LeSetDataLengthChangeRsp.RspInfo)rspInfo).leSetDataLengthChangeRsp.handle;
            if (!devForm.sendCmds.Send(authReq))
            {
                OadDownloadStatusCallback.Invoke(SharedAppObjs.MsgType.Error, "OAD Failure: Authentication Not Sent", true);
                Stop();
            }
        }

        /// <summary>
        /// Checks the handle, then on success restores connection parameters and starts
        /// image-service discovery; on failure it stops.
        /// </summary>
        private void EstablishLinkOadStartRsp(GapEstablishLinkRsp.RspInfo rspInfo)
        {
            if (connHandle == rspInfo.gapEstablishLink.connHandle)
            {
                StopTimer();
                devForm.threadMgr.rspDataIn.attWriteRsp.AttWriteRspCallback = null;

                if (rspInfo.success) // Connection
                {
                    OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "Restore Connection Parameters", true);

                    // Only the discovery result decides whether the run continues; a failure to
                    // restore parameters does not stop it.
                    bool success = oadUtils.SetConnectionParameters(connHandle, connectParameters);

                    OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "Image Service Discovery", true);

                    // go find the OAD Image and Image Count handles
                    success = DiscoverOadService();

                    if (!success)
                    {
                        Stop();
                    }
                }
                else
                {
                    Stop();
                }
            }
        }

        /// <summary>
        /// Has no handle comparison. On Ble3 this event is what reports the reconnected link, so
        /// its handle becomes connHandle. It only acts while the download is active, so an event
        /// after Stop does nothing.
        /// </summary>
        private void EstablishLinkOadStartRsp(LeSetDataLengthChangeRsp.RspInfo rspInfo)
        {
            if (oadIsRunning)
            {
                // Every handler from here on filters on this new handle.
                connHandle = rspInfo.leSetDataLengthChangeRsp.handle;
                StopTimer();
                devForm.threadMgr.rspDataIn.attWriteRsp.AttWriteRspCallback = null;
                devForm.threadMgr.rspDataIn.leSetDataLengthChangeRsp.LeSetDataLengthChangeRspCallback2 = null;

                OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "Restore Connection Parameters", true);

                // This result is overwritten by the discovery result, so only a discovery failure
                // stops the run.
                bool success = oadUtils.SetConnectionParameters(connHandle, connectParameters);

                OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "Image Service Discovery", true);

                // go find the OAD Image and Image Count handles
                success = DiscoverOadService();

                if (!success)
                {
                    Stop();
                }
            }
        }

        /// <summary>
        /// connHandle was already updated by the establish-link lambda, so this matches the
        /// reconnected link.
        /// </summary>
        private void EstablishLinkOadStartRsp(LeSetDataLengthRsp.RspInfo rspInfo)
        {
            if (connHandle == rspInfo.leSetDataLengthRsp.handle)
            {
                StopTimer();
                devForm.threadMgr.rspDataIn.attWriteRsp.AttWriteRspCallback = null;
                devForm.threadMgr.rspDataIn.leSetDataLengthRsp.LeSetDataLengthRspCallback2 = null;

                if (rspInfo.success) // Connection
                {
                    OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "Restore Connection Parameters", true);

                    bool success = oadUtils.SetConnectionParameters(connHandle, connectParameters);

                    OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "Image Service Discovery", true);

                    // go find the OAD Image and Image Count handles
                    success = DiscoverOadService();

                    if (!success)
                    {
                        Stop();
                    }
                }
                else
                {
                    Stop();
                }
            }
        }

        /// <summary>
        /// Once ImageControl notifications are on, the MTU exchange follows; a failed write stops
        /// the run.
        /// </summary>
        private void ConfigureImageControlRsp(AttWriteRsp.RspInfo rspInfo)
        {
            if (connHandle == rspInfo.aTT_WriteRsp.attMsgHdr.connHandle)
            {
                StopTimer();
                devForm.threadMgr.rspDataIn.attWriteRsp.AttWriteRspCallback = null;

                if (rspInfo.success)
                {
                    SendAttExchangeMTUReq();
                }
                else
                {
                    Stop();
                }
            }
        }

        /// <summary>
        /// Starts no timeout. Failure arrives either as an MTU response with success false, or as a
        /// command status that ExtCmdStatus turns into one.
        /// </summary>
        private bool SendAttExchangeMTUReq()
        {
            OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "OAD ATT Exchange MTU", true);

            // The MTU callback is registered before sending; ExtCmdStatus also checks it to
            // recognise a failed exchange.
            devForm.threadMgr.rspDataIn.attExchangeMTURsp.AttExchangeMTURspCallback = AttExchangeMTURsp;

            HCICmds.ATT.ATT_ExchangeMTUReq mtuRequest = new HCICmds.ATT.ATT_ExchangeMTUReq();
            mtuRequest.connHandle = connHandle;
            mtuRequest.clientRxMTU = mtuSize;
            bool success = devForm.sendCmds.Send(mtuRequest);

            if (!success)
            {
                Stop();
            }

            return (success);
        }
        
        /// <summary>
        /// A successful exchange leads to the block-size query. A failure is reported and ends the
        /// run.
        /// </summary>
        private void AttExchangeMTURsp(AttExchangeMTURsp.RspInfo rspInfo)
        {
            if (connHandle == rspInfo.aTT_ExchangeMTURsp.attMsgHdr.connHandle)
            {
                StopTimer();
                devForm.threadMgr.rspDataIn.attExchangeMTURsp.AttExchangeMTURspCallback = null;

                if (rspInfo.success)
                {
                    SendGetOadBlockSizeCmd();
                }
                else
                {
                    OadDownloadStatusCallback.Invoke(SharedAppObjs.MsgType.Error, "OAD Exchange MTU Failed", true);

                    Stop();
                } 
            }
        }

        /// <summary>
        /// Write-without-response to the ImageControl value handle. The answer arrives as an
        /// ImageControl notification, and a timeout under this operation is reported as a
        /// block-size failure.
        /// </summary>
        private bool SendGetOadBlockSizeCmd()
        {
            OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "OAD Get OAD Block Size", true);

            bool success = SendGATTWriteNoRsp(Operation.GATT_WriteNoRsp_GetOadBlockSizeCmd, connHandle, oadAttrInfo.imageControl.charCfgInfo.handle, devUtils.BuildDataStr(imageControlMsgs.GetOadBlockSizeCmd()));

            if (!success)
            {
                Stop();
            }

            return (success);
        }

        /// <summary>
        /// Sent only on the non-Ble3 reconnect path. Its response reaches two callbacks:
        /// LeSetDataLengthRspCallback only checks for failure, while LeSetDataLengthRspCallback2
        /// from SendGapEstablishLink continues the download.
        /// </summary>
        private bool SendLeSetDataLength()
        {
            OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "OAD LE Set Data Length", true);

            devForm.threadMgr.rspDataIn.leSetDataLengthRsp.LeSetDataLengthRspCallback = LeSetDataLengthRsp;
            devForm.threadMgr.rspDataIn.leSetDataLengthChangeRsp.LeSetDataLengthChangeRspCallback = LeSetDataLengthChangeRsp;

            HCICmds.HCI.HCI_LESetDataLength leSetDataLength = new HCICmds.HCI.HCI_LESetDataLength();
            leSetDataLength.handle = connHandle;
            // 251 octets is the largest link-layer payload the Bluetooth data length extension
            // allows, and 2120 µs is its transmit time on the 1M PHY.
            leSetDataLength.txOctets = 251;
            leSetDataLength.txTime = 2120;
            bool success = devForm.sendCmds.Send(leSetDataLength);

            if (!success)
            {
                Stop();
            }

            return (success);
        }

        /// <summary>
        /// Stops the run only when the controller rejects the data-length request; success
        /// continues through the other callback.
        /// </summary>
        private void LeSetDataLengthRsp(LeSetDataLengthRsp.RspInfo rspInfo)
        {
            if (connHandle == rspInfo.leSetDataLengthRsp.handle)
            {
                StopTimer();
                devForm.threadMgr.rspDataIn.leSetDataLengthRsp.LeSetDataLengthRspCallback = null;

                if (!rspInfo.success)
                {
                    OadDownloadStatusCallback.Invoke(SharedAppObjs.MsgType.Error, "OAD LE Set Data Length", true);

                    Stop();
                }
            }
        }

        /// <summary>
        /// A data-length change for this connection only stops the timer and drops both change
        /// callbacks.
        /// </summary>
        private void LeSetDataLengthChangeRsp(LeSetDataLengthChangeRsp.RspInfo rspInfo)
        {
            if (connHandle == rspInfo.leSetDataLengthChangeRsp.handle)
            {
                StopTimer();
                devForm.threadMgr.rspDataIn.leSetDataLengthChangeRsp.LeSetDataLengthChangeRspCallback = null;
                devForm.threadMgr.rspDataIn.leSetDataLengthChangeRsp.LeSetDataLengthChangeRspCallback2 = null;
            }
        }

        /// <summary>
        /// Writes the image metadata to the ImageIdentify value handle with a long write. BIM
        /// images use OadMetadata with the header's security info; MCUBOOT images use
        /// OadMetadataMCUBoot without it. ImageControlRsp calls it once the block size is known. A
        /// failure while building or sending stops the run and returns false.
        /// </summary>
        public bool SendImageIdentify()
        {
            bool success = true;

            OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "OAD Send Metadata To ImageIdentify", true);
            
            byte[] imageIdentityMetadataWrite = null;
            try
            {
                using (MemoryStream memStream = new MemoryStream())
                {
                    using (BinaryWriter binFile = new BinaryWriter(memStream))
                    {
                        // Any other image type throws, which the catch below turns into a stopped
                        // run.
                        if (image.Type == ImageType.BIM)
                        {
                            Image img = (Image)image;
                            ImageIdentify.OadMetadata oadMetadata = new ImageIdentify.OadMetadata();

                            ImageHdr.SecurityInfo securityInfo = null;
                            imageHdrUtils.FindSecurityInfo(img, ref securityInfo);

                            oadAttrInfo.imageIdentify.Load(img.imageHdr, oadSecurityType, securityInfo, ref oadMetadata);
                            oadAttrInfo.imageIdentify.Write(binFile, oadSecurityType, oadMetadata, false);
                        }
                        else if (image.Type == ImageType.MCUBOOT)
                        {
                            ImageMCUBoot img = (ImageMCUBoot)image;
                            ImageIdentify.OadMetadataMCUBoot oadMetadata = new ImageIdentify.OadMetadataMCUBoot();
                            // MCUBOOT metadata is built with no security info.
                            oadAttrInfo.imageIdentify.Load(img.imageHdr, oadSecurityType, null, ref oadMetadata);
                            oadAttrInfo.imageIdentify.Write(binFile, oadSecurityType, oadMetadata, false);
                        }
                        else
                        {
                            throw new Exception("Invalid image type");
                        }
                    }
                    imageIdentityMetadataWrite = memStream.ToArray();
                }
            }
            catch (Exception ex)
            {
                StopTimer();

                string message = "Error Loading ImageIdentify Metadata";
                displayUtils.DisplayException(GaldaRo.SharedObjects.mainWin, ref message, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, message);

                success = false;
            }

            if (success)
            {
                // Prepare and execute responses are both routed to ImageIdentifyRsp; the execute
                // response is the one that counts.
                devForm.threadMgr.rspDataIn.attPrepareWriteRsp.AttPrepareWriteRspCallback = ImageIdentifyRsp;
                devForm.threadMgr.rspDataIn.attExecuteWriteRsp.AttExecuteWriteRspCallback = ImageIdentifyRsp;

                success = SendGATTWriteLongCharValue(connHandle, oadAttrInfo.imageIdentify.charCfgInfo.handle, devUtils.BuildDataStr(imageIdentityMetadataWrite));
            }

            if (!success)
            {
                Stop();
            }

            return (success);
        }

        private void ImageIdentifyRsp(AttPrepareWriteRsp.RspInfo rspInfo)
        {
            if (connHandle == rspInfo.aTT_PrepareWriteRsp.attMsgHdr.connHandle)
            {
                // Ignore any response here since it was already handled in the execute response
                devForm.threadMgr.rspDataIn.attPrepareWriteRsp.AttPrepareWriteRspCallback = null;
                if (!rspInfo.success)
                {
                    Stop();
                }
            }
        }

        /// <summary>
        /// Final response of the metadata write. The device's accept or reject follows as an
        /// ImageIdentify notification.
        /// </summary>
        private void ImageIdentifyRsp(AttExecuteWriteRsp.RspInfo rspInfo)
        {
            if (connHandle == rspInfo.aTT_ExecuteWriteRsp.attMsgHdr.connHandle)
            {
                StopTimer();
                devForm.threadMgr.rspDataIn.attExecuteWriteRsp.AttExecuteWriteRspCallback = null;
                devForm.threadMgr.rspDataIn.attPrepareWriteRsp.AttPrepareWriteRspCallback = null;

                if (rspInfo.success)
                {
                    // From here a user cancel makes Stop send CancelOad to the device.
                    sendOadCancelCmd = true;
                }
                else
                {
                    Stop();
                }
            }
        }

        /// <summary>
        /// Runs after the device accepts the metadata. With external flash the image count goes
        /// first and its reply leads to StartOad; otherwise StartOad is sent directly.
        /// </summary>
        private void StartImageProcessing()
        {
            if (externalFlash) // 2 image delta support
            {
                SendCfgInfoImageCount(imageCount);
            }
            else // 1 image OAD
            {
                // ready to start
                SendStartOadCmd();
            }
        }

        /// <summary>
        /// The device answers with SetImageCountRsp, after which ImageControlRsp sends StartOad
        /// whatever the status.
        /// </summary>
        private bool SendCfgInfoImageCount(byte myImageCount)
        {
            OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "OAD Send Set Image Count To OAD Control", true);

            bool success = SendGATTWriteNoRsp(Operation.GATT_WriteNoRsp_SetImageCountCmd, connHandle, oadAttrInfo.imageControl.charCfgInfo.handle, devUtils.BuildDataStr(imageControlMsgs.SetImageCountCmd(myImageCount)));

            if (!success)
            {
                Stop();
            }

            return (success);
        }

        /// <summary>
        /// The device answers with StartOadRsp, which names the first block it wants.
        /// </summary>
        private bool SendStartOadCmd()
        {
            OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "OAD Send Start OAD To ImageControl", true);

            bool success = SendGATTWriteNoRsp(Operation.GATT_WriteNoRsp_StartOadCmd, connHandle, oadAttrInfo.imageControl.charCfgInfo.handle, devUtils.BuildDataStr(imageControlMsgs.StartOadCmd()));

            if (!success)
            {
                Stop();
            }

            return (success);
        }

        private bool SendEnableOadImageCmd()
        {
            OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "OAD Send EnableOADImage To ImageControl", true);

            // Asks the device to enable the last image, with no extra data. Its EnableOadImageRsp
            // decides the result.
            byte[] oadEnableImageCmd = imageControlMsgs.EnableOadImageCmd(ImageControl.EnableOADImageCmdType.LastImage, null);
            bool success = SendGATTWriteNoRsp(Operation.GATT_WriteNoRsp_EnableOadImageCmd, connHandle, oadAttrInfo.imageControl.charCfgInfo.handle, devUtils.BuildDataStr(oadEnableImageCmd));

            if (!success)
            {
                Stop();
            }

            return (success);
        }

        /// <summary>
        /// Only reached from Stop, after oadIsRunning is false and just before the notification
        /// callback is cleared. The CancelOadRsp reply is therefore not handled by this instance,
        /// and the Stop on a failed send does nothing.
        /// </summary>
        private bool SendCancelOadCmd()
        {
            OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "OAD Send CancelOad To ImageControl", true);

            byte[] cancelOadCmd = imageControlMsgs.CancelOadCmd();
            bool success = SendGATTWriteNoRsp(Operation.GATT_WriteNoRsp_CancelOadCmd, connHandle, oadAttrInfo.imageControl.charCfgInfo.handle, devUtils.BuildDataStr(cancelOadCmd));

            if (!success)
            {
                Stop();
            }

            return (success);
        }

        /// <summary>
        /// Every notification for this connection stops the running timer before dispatch, and the
        /// next send starts a new one. The ImageIdentify value handle carries the metadata verdict;
        /// the ImageControl value handle carries command replies and block requests.
        /// </summary>
        private void HandleValueNotificationRsp(AttHandleValueNotification.RspInfo rspInfo)
        {
            if (connHandle == rspInfo.aTT_HandleValueNotification.attMsgHdr.connHandle)
            {
                StopTimer();

                if (rspInfo.success)
                {
                    // Dispatch compares the value handle (charCfgInfo.handle), not the
                    // configuration handle.
                    if (rspInfo.aTT_HandleValueNotification.handle == oadAttrInfo.imageIdentify.charCfgInfo.handle) // Evt_ID = 1307
                    {
                        ImageIdentifyRsp(rspInfo);
                    }
                    else if (rspInfo.aTT_HandleValueNotification.handle == oadAttrInfo.imageControl.charCfgInfo.handle) // Evt_ID = 1307
                    {
                        ImageControlRsp(rspInfo);
                    }
                    else
                    {
                        string message = "OAD Unexpected Handle" + Environment.NewLine
                            + "Handle = " + rspInfo.aTT_HandleValueNotification.handle.ToString() + " -> 0x" + rspInfo.aTT_HandleValueNotification.handle.ToString("X4") + Environment.NewLine;

                        devForm.DisplayMsg(SharedAppObjs.MsgType.Info, message);

                        // Any other handle is shown and ends the run, except when
                        // SharedAppObjs.unitTest is set.
                        if (!SharedAppObjs.unitTest)
                        {
                            Stop();
                        }
                    }
                }
                else
                {
                    Stop();
                }
            }
        }

        /// <summary>
        /// Sends the block the device asked for, so the device decides both order and repeats. The
        /// payload is the 4-byte block number followed by up to blockSize bytes starting at
        /// blockNum * blockSize. For example, with blockSize 240 and a 1000-byte image, block 4
        /// starts at 960 and carries 40 bytes (44 with the header), and block 5 would start at 1200
        /// and is rejected as past the end.
        /// </summary>
        private void ImageBlockRsp(uint blockNum)
        {
            bool success = true;

            // Writes the next required block to OAD Image Block
            try
            {
                // The offset is compared with image.oadImage.Count, the data actually sent, not
                // with image.length.
                uint offset = blockNum * blockSize;
                if (offset >= image.oadImage.Count)
                {
                    var message = "Zero Based Block Number Exceeds Image Size" + Environment.NewLine
                        + "Req Block Number = " + blockNum.ToString() + " -> 0x" + blockNum.ToString("X4") + Environment.NewLine
                        + "Total Number Of Blocks " + totalBlocks.ToString() + " -> 0x" + totalBlocks.ToString("X4") + Environment.NewLine;

                    msgBox.UserMsgBox(GaldaRo.SharedObjects.mainWin, MsgBox.MsgTypes.Error, message, moduleName);
                    devForm.DisplayMsg(SharedAppObjs.MsgType.Error, message);

                    success = false;
                }
                else
                {
                    // Now, pull the data we need from the oad image - using blockSize as the amount to write,
                    // pull the data from the image until the reqBlockNum is reached - the offset will be
                    // the amount to omit from the front of the image.

                    byte[] imageBlockData = null;
                    using (MemoryStream memStream = new MemoryStream())
                    {
                        using (BinaryWriter binFile = new BinaryWriter(memStream))
                        {
                            // BinaryWriter writes the uint block number as four little-endian
                            // bytes, the header counted by OAD_BLK_HDR_SZ.
                            binFile.Write(blockNum);

                            // Full blocks use blockSize; only the last block is cut down to what
                            // is left.
                            int length = blockSize;

                            //Write the next block
                            if (length > 0)
                            {
                                // Bytes left from the offset to the end. For example, 1000 - 960 =
                                // 40 for the last block above.
                                int left = (int)(image.oadImage.Count - offset);

                                if (length > left)
                                {
                                    length = left; // if more blocks are needed then only take care of the blocks that are available.
                                }

                                byte[] buff = new byte[length];
                                Array.Copy(image.oadImage.ToArray(), offset, buff, 0, length);

                                binFile.Write(buff);
                            }
                        }

                        // Zeroed for each new block, so MaxRetries limits timeouts of this block
                        // only. lastImageBlockRsp keeps the bytes for a resend.
                        retries = 0;
                        lastImageBlockRsp = imageBlockData = memStream.ToArray();
                    }

                    // write the oad image block
                    success = SendGATTWriteNoRsp(Operation.GATT_WriteNoRsp_ImageBlockWrite, connHandle, oadAttrInfo.imageBlock.charCfgInfo.handle, devUtils.BuildDataStr(imageBlockData));
                }
            }
            catch (Exception ex)
            {
                StopTimer();

                string message = "Error Sending Image Block Data";
                displayUtils.DisplayException(GaldaRo.SharedObjects.mainWin, ref message, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, message);

                success = false;
            }

            if (oadIsRunning && success)
            {
                // Progress shows a zero-based number against totalBlocks - 1; for example, the
                // fifth of five blocks reads 4 of 4.
                string message = "Write Block Number = " + blockNum.ToString() + " of " + (totalBlocks - 1).ToString();
                OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, message, false);
            }

            if (!success)
            {
                Stop();
            }
        }

        /// <summary>
        /// Stops the run when the active connection drops, except in the reset phase, where the
        /// drop is expected. After EnableOadImage succeeds this is how a successful run ends, since
        /// ImageControlRsp then waits for the link to close instead of stopping.
        /// </summary>
        public void OnDeviceDisconnect(ushort disconnectConnHandle)
        {
            if (oadIsRunning && (disconnectConnHandle == connHandle) && (handleDiscovery != HandleDiscovery.Reset))
            {
                Stop();
            }
        }

        /// <summary>
        /// Handles the device's verdict on the metadata. The notification value is turned into
        /// bytes by devUtils.String2Bytes_LSBMSB and its first byte is the status. Zero starts
        /// image processing; any other value, or a parse error, stops the run.
        /// </summary>
        private void ImageIdentifyRsp(AttHandleValueNotification.RspInfo rspInfo)
        {
            bool success = true;
            try
            {
                using (MemoryStream memfile = new MemoryStream(devUtils.String2Bytes_LSBMSB(rspInfo.aTT_HandleValueNotification.value, 16)))
                {
                    using (BinaryReader binFile = new BinaryReader(memfile))
                    {
                        // Only the status byte is read; the rest of the notification is ignored.
                        byte status = binFile.ReadByte();

                        string message = "OAD ImageIdentify Response" + Environment.NewLine
                            + "Status = 0x" + status.ToString("X2") + " (" + oadAttrInfoUtils.GetImageControlStatusStr(status) + ")" + Environment.NewLine;

                        devForm.DisplayMsg(SharedAppObjs.MsgType.Info, message);

                        // Any non-zero status means the device rejected the metadata, and no block
                        // is sent; the reason goes to the final status.
                        if (status != 0)
                        {
                            extendedErrorMessage = oadAttrInfoUtils.GetImageControlStatusStr(status);
                            success = false;
                        }
                        else
                        {
                            // Acceptance leads to the image count or StartOad depending on
                            // externalFlash.
                            StartImageProcessing();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                StopTimer();

                string message = "Error Processing ImageIdentify Response Data";
                displayUtils.DisplayException(GaldaRo.SharedObjects.mainWin, ref message, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, message);

                success = false;
            }

            if (!success)
            {
                Stop();
            }
        }

        /// <summary>
        /// The first byte is the reply's command id, and the matching imageControlMsgs method
        /// parses the rest; a false return from it ends the run after the switch.
        /// GetOadBlockSizeRsp, SetImageCountRsp, StartOadRsp, EnableOadImageRsp and
        /// ImageBlockWriteRsp move the download forward. The other known replies are only parsed or
        /// shown, and an unknown id stops it.
        /// </summary>
        private void ImageControlRsp(AttHandleValueNotification.RspInfo rspInfo)
        {
            string message = String.Empty;
            bool success = true;

            try
            {
                using (MemoryStream memfile = new MemoryStream(devUtils.String2Bytes_LSBMSB(rspInfo.aTT_HandleValueNotification.value, 16)))
                {
                    using (BinaryReader binFile = new BinaryReader(memfile))
                    {
                        // A notification with no bytes throws here, and the catch below stops the
                        // run.
                        byte cmdId = binFile.ReadByte();

                        message = "OAD ImageControl Response" + Environment.NewLine
                            + "Command ID = 0x" + cmdId.ToString("X2") + " (" + oadAttrInfoUtils.GetImageControlRspStr(cmdId) + ")" + Environment.NewLine;

                        switch (cmdId)
                        {
                            case (byte)ImageControl.Msg.Rsp.GetOadBlockSizeRsp:
                                success = imageControlMsgs.GetOadBlockSizeRsp(binFile, ref blockSize);
                                if (success)
                                {
                                    message += "Block Size = 0x" + blockSize.ToString("X4") + " (" + blockSize.ToString() + ")" + Environment.NewLine;

                                    // The device's size includes the 4-byte block-number header.
                                    // For example, 244 leaves 240 image bytes per block, and a
                                    // 100000-byte image then needs 416.7, rounded up to 417
                                    // blocks.
                                    blockSize -= OAD_BLK_HDR_SZ;
                                    float calcTotalBlocks = (float)image.length / blockSize;
                                    totalBlocks = (uint)Math.Ceiling(calcTotalBlocks);
                                }

                                // The message is shown even when parsing failed; the metadata
                                // write happens only on success.
                                devForm.DisplayMsg(SharedAppObjs.MsgType.Info, message);

                                if (success)
                                {
                                    SendImageIdentify();
                                }
                                break;

                            case (byte)ImageControl.Msg.Rsp.SetImageCountRsp:
                                byte status = 0;
                                success = imageControlMsgs.SetImageCountRsp(binFile, ref status);
                                if (success)
                                {
                                    message += "Status = 0x" + status.ToString("X2") + " (" + oadAttrInfoUtils.GetImageControlStatusStr(status) + ")" + Environment.NewLine;
                                    devForm.DisplayMsg(SharedAppObjs.MsgType.Info, message);

                                    // Handle errors by using up to one image slot
                                    if (status != 0)
                                    {
                                        // The download goes on either way. A rejected count only
                                        // sets imageCount back to the default, which then holds
                                        // for later runs too.
                                        imageCount = DefaultImageCount;
                                    }

                                    SendStartOadCmd();
                                }
                                break;

                            case (byte)ImageControl.Msg.Rsp.StartOadRsp:
                                uint blockNum = 0;
                                success = imageControlMsgs.StartOadRsp(binFile, ref blockNum);
                                if (success)
                                {
                                    message += "Block Number = 0x" + blockNum.ToString("X8") + " (" + blockNum.ToString() + ")" + Environment.NewLine;
                                    devForm.DisplayMsg(SharedAppObjs.MsgType.Info, message);

                                    // The first block number comes from the device, so the
                                    // transfer need not begin at zero.
                                    ImageBlockRsp(blockNum);
                                }
                                else
                                {
                                    devForm.DisplayMsg(SharedAppObjs.MsgType.Info, message);
                                }
                                break;

                            case (byte)ImageControl.Msg.Rsp.EnableOadImageRsp:
                                byte enableStatus = 0;
                                success = imageControlMsgs.EnableOadImageRsp(binFile, ref enableStatus);
                                if (success)
                                {
                                    message += "Status = 0x" + enableStatus.ToString("X2") + " (" + oadAttrInfoUtils.GetImageControlStatusStr(enableStatus) + ")" + Environment.NewLine;
                                    devForm.DisplayMsg(SharedAppObjs.MsgType.Info, message);

                                    if (enableStatus != 0)
                                    {
                                        OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Error, "OAD Enable Image Failed", true);
                                        Stop();
                                    }
                                    else
                                    {
                                        // Success is recorded but Stop is not called. The run ends
                                        // when OnDeviceDisconnect sees the link drop, and Stop
                                        // then reports true.
                                        downloadSuccess = true;
                                        OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "OAD Waiting For Supervision Timeout", true);
                                    }
                                }
                                break;

                            case (byte)ImageControl.Msg.Rsp.CancelOadRsp:
                                byte cancelStatus = 0;
                                success = imageControlMsgs.CancelOadRsp(binFile, ref cancelStatus);
                                if (success)
                                {
                                    message += "Status = 0x" + cancelStatus.ToString("X2") + " (" + oadAttrInfoUtils.GetImageControlStatusStr(cancelStatus) + ")" + Environment.NewLine;
                                    devForm.DisplayMsg(SharedAppObjs.MsgType.Info, message);
                                }
                                break;

                            case (byte)ImageControl.Msg.Rsp.DisableOadImageBlockRsp:
                                byte disableStatus = 0;
                                success = imageControlMsgs.DisableOadImageBlockRsp(binFile, ref disableStatus);
                                if (success)
                                {
                                    message += "Status = 0x" + disableStatus.ToString("X2") + " (" + oadAttrInfoUtils.GetImageControlStatusStr(disableStatus) + ")" + Environment.NewLine;
                                    devForm.DisplayMsg(SharedAppObjs.MsgType.Info, message);
                                }
                                break;

                            case (byte)ImageControl.Msg.Rsp.GetSoftwareVersionRsp:
                                ImageHdr.VersionInfo swiInfo = new ImageHdr.VersionInfo();
                                success = imageControlMsgs.GetSoftwareVersionRsp(binFile, ref swiInfo);
                                // Parsed but not shown. Only a parse failure has an effect, ending
                                // the run.
                                break;

                            case (byte)ImageControl.Msg.Rsp.GetOadImageStatusRsp:
                                byte imageStatus = 0;
                                success = imageControlMsgs.GetOadImageStatusRsp(binFile, ref imageStatus);
                                if (success)
                                {
                                    message += "Status = 0x" + imageStatus.ToString("X2") + " (" + oadAttrInfoUtils.GetImageControlStatusStr(imageStatus) + ")" + Environment.NewLine;
                                    devForm.DisplayMsg(SharedAppObjs.MsgType.Info, message);
                                }
                                break;

                            case (byte)ImageControl.Msg.Rsp.GetProfileVersionRsp:
                                byte version = 0;
                                success = imageControlMsgs.GetProfileVersionRsp(binFile, ref version);
                                if (success)
                                {
                                    message += "Profile Version = 0x" + version.ToString("X2") + Environment.NewLine;
                                    devForm.DisplayMsg(SharedAppObjs.MsgType.Info, message);
                                }
                                break;

                            case (byte)ImageControl.Msg.Rsp.GetDeviceTypeRsp:
                                uint deviceType = 0;
                                success = imageControlMsgs.GetDeviceTypeRsp(binFile, ref deviceType);
                                if (success)
                                {
                                    message += "Device Type = 0x" + deviceType.ToString("X8") + Environment.NewLine;
                                    devForm.DisplayMsg(SharedAppObjs.MsgType.Info, message);
                                }
                                break;

                            case (byte)ImageControl.Msg.Rsp.GetStoredImagesInfoRsp:
                                ImageControl.GetStoredImagesInfoCmdData siiInfo = new ImageControl.GetStoredImagesInfoCmdData();
                                success = imageControlMsgs.GetStoredImagesInfoRsp(binFile, ref siiInfo);
                                break;

                            case (byte)ImageControl.Msg.Rsp.ImageBlockWriteRsp:
                                byte blockWriteStatus = 0;
                                uint reqBlockNum = 0;
                                success = imageControlMsgs.ImageBlockWriteRsp(binFile, ref blockWriteStatus, ref reqBlockNum);
                                if (success)
                                {
                                    // OAD_SUCCESS
                                    if (blockWriteStatus == (byte)ImageControl.Status.OAD_SUCCESS)
                                    {
                                        // The device names the next block it wants, and asking for
                                        // the same number again resends that block.
                                        ImageBlockRsp(reqBlockNum);
                                    }
                                    // OAD_DL_COMPLETE
                                    else if (blockWriteStatus == (byte)ImageControl.Status.OAD_DL_COMPLETE)
                                    {
                                        // Cleared so a user cancel after completion sends nothing.
                                        sendOadCancelCmd = false;

                                        message += "Status = 0x" + blockWriteStatus.ToString("X2") + " (" + oadAttrInfoUtils.GetImageControlStatusStr(blockWriteStatus) + ")" + Environment.NewLine;
                                        devForm.DisplayMsg(SharedAppObjs.MsgType.Info, message);

                                        OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Info, "OAD Download Complete", true);

                                        // The Oad_EnableImage setting decides whether the device
                                        // is told to enable the new image.
                                        if (Properties.Settings.Default.Oad_EnableImage)
                                        {
                                            SendEnableOadImageCmd();
                                        }
                                        else
                                        {
                                            // Without enabling, the run ends as a success at once
                                            // instead of waiting for a disconnect.
                                            downloadSuccess = true;
                                            message = "OAD Image Has Not Been Enabled" + Environment.NewLine;
                                            devForm.DisplayMsg(SharedAppObjs.MsgType.Info, message);
                                            Stop();
                                        }
                                    }
                                    // OAD_INVALID_FILE or OAD_INVALID_BIM_VER or OAD_INVALID_METADATA
                                    else
                                    {
                                        // Any other block-write status counts as a failed download
                                        // and ends the run.
                                        sendOadCancelCmd = false;

                                        message += "Status = 0x" + blockWriteStatus.ToString("X2") + " (" + oadAttrInfoUtils.GetImageControlStatusStr(blockWriteStatus) + ")" + Environment.NewLine;
                                        devForm.DisplayMsg(SharedAppObjs.MsgType.Info, message);

                                        OadDownloadStatusCallback?.Invoke(SharedAppObjs.MsgType.Error, "OAD Download Failed", true);
                                        Stop();
                                    }
                                }
                                break;

                            // An unknown command id is shown as an error and ends the run.
                            default:
                                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, message);
                                Stop();
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                StopTimer();

                string errMessage = "Error Processing Image Control Response Data";
                displayUtils.DisplayException(GaldaRo.SharedObjects.mainWin, ref errMessage, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, errMessage);

                success = false;
            }

            if (!success)
            {
                Stop();
            }
        }

        /// <summary>
        /// The write helpers start the timeout under their operation before sending and return
        /// Send's result. They do not stop on failure; their callers do.
        /// </summary>
        private bool SendGATTWriteCharValue(UInt16 myConnHandle, UInt16 handle, string value)
        {
            HCICmds.GATT.GATT_WriteCharValue gattReq = new HCICmds.GATT.GATT_WriteCharValue();
            gattReq.connHandle = myConnHandle;
            gattReq.handle = handle;
            gattReq.value = value;
            StartTimer(Operation.GATT_WriteCharValue);
            return (devForm.sendCmds.Send(gattReq));
        }

        /// <summary>
        /// Writes the whole value from offset 0 as a long write, whose prepare and execute
        /// responses go to the callbacks the caller registered.
        /// </summary>
        private bool SendGATTWriteLongCharValue(UInt16 myConnHandle, UInt16 handle, string value)
        {
            HCICmds.GATT.GATT_WriteLongCharValue gattReq = new HCICmds.GATT.GATT_WriteLongCharValue();
            gattReq.connHandle = myConnHandle;
            gattReq.handle = handle;
            gattReq.offset = 0x0000;
            gattReq.value = value;

            StartTimer(Operation.GATT_WriteLongCharValue);
            return (devForm.sendCmds.Send(gattReq));
        }

        /// <summary>
        /// The device sends no ATT reply to this write, so the timeout is ended by the next
        /// notification from the device, or by TimerTimedOut.
        /// </summary>
        private bool SendGATTWriteNoRsp(Operation writeOperation, UInt16 myConnHandle, UInt16 handle, string value)
        {
            HCICmds.GATT.GATT_WriteNoRsp gattReq = new HCICmds.GATT.GATT_WriteNoRsp();
            gattReq.connHandle = myConnHandle;
            gattReq.handle = handle;
            gattReq.value = value;
            
            StartTimer(writeOperation);
            return devForm.sendCmds.Send(gattReq);
        }

        /// <summary>
        /// Builds the connect request for the active stack and returns whether it was sent; it
        /// returns false without sending when connectInfo is null. If the peer has a successful
        /// stored pairing, the stored identity address and type replace connectInfo's.
        /// </summary>
        private bool SendGAPEstablishLinkRequest(Operation myOperation, ConnectInfo myConnectInfo)
        {
            bool success = true;

            if (connectInfo != null)
            {
                if (SharedAppObjs.bleType == SharedAppObjs.BleType.Ble3)
                {
                    HCICmds.GAP.GAP_EstablishLinkRequestBle3 leCreateConnectionReq = new HCICmds.GAP.GAP_EstablishLinkRequestBle3();
                    leCreateConnectionReq.addrTypePeer = (HCICmds.GAP.AddrTypes)myConnectInfo.addrType;
                    leCreateConnectionReq.peerAddr = myConnectInfo.bDA;

                    // if paired, connect using pairing address
                    if (devForm.pastPairingInfo.TryGetValue(connectInfo.bDA, out Tuple<GAP_Authenticate, string, GapAuthenticationCompleteRsp.RspInfo> pairingInfo) &&
                            pairingInfo.Item3.success)
                    {
                        // The stored address bytes are reversed and joined as colon-separated hex;
                        // for example, bytes 01 02 03 04 05 06 become 06:05:04:03:02:01.
                        leCreateConnectionReq.peerAddr = string.Join(":", pairingInfo.Item3.bdAddr.Reverse().Select(x => x.ToString("X2")));
                        leCreateConnectionReq.addrTypePeer = (HCICmds.GAP.AddrTypes)pairingInfo.Item3.addrType;
                    }

                    StartTimer(myOperation);
                    success = devForm.sendCmds.Send(leCreateConnectionReq);
                }
                else
                {
                    // Connect request fields: peer, initPhy (_1m, _2m, _coded)
                    HCICmds.GAP.GapInit_connect connect_req = new HCICmds.GAP.GapInit_connect();
                    // Only the 1M PHY is offered for the new connection.
                    connect_req.initPhy1M = HCICmds.EnableDisable.Enable;
                    connect_req.initPhy2M = HCICmds.EnableDisable.Disable;
                    connect_req.initPhyCoded = HCICmds.EnableDisable.Disable;
                    connect_req.peerAddressType = (HCICmds.GAP.PeerAddrTypes)connectInfo.addrType;
                    connect_req.peerAddress = connectInfo.bDA;

                    // if paired, connect using pairing address
                    if (devForm.pastPairingInfo.TryGetValue(connectInfo.bDA, out Tuple<GAP_Authenticate, string, GapAuthenticationCompleteRsp.RspInfo> pairingInfo) &&
                        pairingInfo.Item3.success)
                    {
                        connect_req.peerAddress = string.Join(":", pairingInfo.Item3.bdAddr.Reverse().Select(x => x.ToString("X2")));
                        connect_req.peerAddressType = pairingInfo.Item3.addrType;
                    }

                    // The timer runs as GAP_EstablishLink_OadReset until a link or data-length
                    // handler stops it.
                    StartTimer(myOperation);
                    success = devForm.sendCmds.Send(connect_req);
                }
            }
            else
            {
                success = false;
            }

            return (success);
        }

        /// <summary>
        /// Reports which step timed out. Only image-block writes are retried; a block-size timeout
        /// gets its own message; every other timeout ends the run.
        /// </summary>
        private void TimerTimedOut()
        {
            string message = "OAD Operation Timed Out" + Environment.NewLine
                + "Operation Name = " + operation.ToString() + Environment.NewLine;

            devForm.DisplayMsg(SharedAppObjs.MsgType.Error, message);

            StopTimer();

            // Retry trace: a block is sent with retries at 0 and times out, so it is resent with
            // retries 1; after another timeout it is resent with retries 2; a third timeout fails
            // this test and the run stops.
            if ((operation == Operation.GATT_WriteNoRsp_ImageBlockWrite) && (retries < MaxRetries) && (lastImageBlockRsp != null) && (oadIsRunning))
            {
                // The resend uses the stored bytes and restarts the timer through
                // SendGATTWriteNoRsp.
                ++retries;
                message = "OAD Operation Retry" + Environment.NewLine
                    + "Operation Name = " + operation.ToString() + Environment.NewLine
                    + "Retries = " + retries.ToString() + " (Max Retries = " + MaxRetries.ToString() + ")" + Environment.NewLine;

                devForm.DisplayMsg(SharedAppObjs.MsgType.Info, message);

                bool success = SendGATTWriteNoRsp(Operation.GATT_WriteNoRsp_ImageBlockWrite, connHandle, oadAttrInfo.imageBlock.charCfgInfo.handle, devUtils.BuildDataStr(lastImageBlockRsp));

                if (!success)
                {
                    Stop();
                    return;
                }
            }
            else if ((operation == Operation.GATT_WriteNoRsp_GetOadBlockSizeCmd) && (oadIsRunning))
            {
                // Timeouts here are reported distinctly because the device did not answer the
                // block-size query.
                OadDownloadStatusCallback.Invoke(SharedAppObjs.MsgType.Error, "OAD Get Block Size Failed", true);

                Stop();
                return;
            }
            else
            {
                Stop();
            }
        }

        /// <summary>
        /// The operation is recorded first so a timeout reports the right step. The callback is
        /// attached again each time because StopTimer detaches it.
        /// </summary>
        private void StartTimer(Operation taskOperation)
        {
            operation = taskOperation;
            timeoutTimer.Init(timeoutTimeMs, false);
            // TimerTimedOut runs only while attached here; StopTimer removes it.
            timeoutTimer.TimerTimedOutCallback = TimerTimedOut;
            timeoutTimer.Control(TimeoutTimer.RunCtrl.Start);
        }

        /// <summary>
        /// Called at the start of almost every handler and failure path, so it must be harmless
        /// when no timer is running.
        /// </summary>
        private void StopTimer()
        {
            timeoutTimer.Control(TimeoutTimer.RunCtrl.Stop);
            // Detaching keeps a stopped timer from reaching TimerTimedOut until StartTimer
            // attaches it again.
            timeoutTimer.TimerTimedOutCallback = null;
        }

        /// <summary>
        /// Client Characteristic Configuration descriptor values from the Bluetooth specification:
        /// 0x0001 enables notifications and 0x0002 indications, sent little-endian. Only
        /// notifications is used here.
        /// </summary>
        private class ClientCharCfg
        {
            static public byte[] notifications = { 0x01, 0x00 };
            static public byte[] indications = { 0x02, 0x00 };
        }

        /// <summary>
        /// Re-signs an image in place and returns whether a new signature was stored. It returns
        /// false without change unless the type is Secure1 and the image has security info. A deep
        /// copy's headers are written to memory by imageHdrUtils.Write, and
        /// Oad.SecSigner.GetECDsaSha64Signature signs those bytes with the key file private.pem.
        /// Any exception is shown and gives false.
        /// </summary>
        public bool UpdateSignature(Image image, OadAttrInfo.SecurityType oadSecurityType)
        {
            bool updatedSigned = false;
            ImageHdr.SecurityInfo securityInfo = null;

            // find the security info in the image header chain, if present update the signature
            imageHdrUtils.FindSecurityInfo(image, ref securityInfo);
            // Both conditions must hold; either one missing returns false without changing the
            // image.
            if ((securityInfo != null) && (oadSecurityType == OadAttrInfo.SecurityType.Secure1))
            {
                try
                {
                    // create the hashfile first
                    using (MemoryStream memStream = new MemoryStream())
                    {
                        using (BinaryWriter binFile = new BinaryWriter(memStream))
                        {
                            // make a copy of the image, since we want to load up the headers and figure out distance to f0 and size of image
                            // and then write the binary file based on that loaded up copy.

                            // load up the image
                            Image loadedImage = GaldaRo.DataUtils.DeepCopy(image);
                            imageHdrUtils.Write(binFile, loadedImage, string.Empty, true);
                        }

                        // securityInfo was found on the caller's image, so the new signature is
                        // stored there, not on the copy.
                        securityInfo.signature.signatureInfo.signature = Oad.SecSigner.GetECDsaSha64Signature(memStream.ToArray(), "private.pem");
                    }

                    // we have good signature, set this for valid return
                    updatedSigned = true;
                }
                catch (Exception ex)
                {
                    string message = "Error Loading ImageIdentify Metadata";
                    displayUtils.DisplayException(GaldaRo.SharedObjects.mainWin, ref message, ex, moduleName);
                    devForm.DisplayMsg(SharedAppObjs.MsgType.Error, message);

                    updatedSigned = false;
                }
            }

            return updatedSigned;
        }
    }
}
