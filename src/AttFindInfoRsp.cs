/*
 * Checks a decoded HCI reply for an ATT find information response and passes it to
 * AttFindInfoRspCallback, if one is set. GetATT_FindInfoRsp turns the header status into a success
 * flag, and SendRspCallback copies the header and response into an RspInfo. A matching reply fires
 * at most one callback: true for the two accepted statuses, or false when the status check returns
 * false.
 */
namespace BTool
{
    /// <summary>
    /// Turns an ATT find information response (descriptor discovery) into a callback.
    /// </summary>
    public class AttFindInfoRsp
    {
        private const string moduleName = "AttFindInfoRsp";

        public struct RspInfo
        {
            public bool success;
            public BTool.HCIReplies.HCI_LE_ExtEvent.Header header;
            public BTool.HCIReplies.HCI_LE_ExtEvent.ATT_FindInfoRsp aTT_FindInfoRsp;
        }
        public delegate void AttFindInfoRspDelegate(RspInfo rspInfo);
        public AttFindInfoRspDelegate AttFindInfoRspCallback = null;

        private BTool.RspHandlersUtils rspHdlrsUtils = new BTool.RspHandlersUtils();

        /// <summary>
        /// SUCCESS and the procedure-complete status of the last event give success true; callers
        /// read header.eventStatus to tell them apart. Any other status is logged and reported with
        /// success false.
        /// </summary>
        public bool GetATT_FindInfoRsp(HCIReplies hciReplies, ref bool dataFound)
        {
            bool retVal = true;
            dataFound = false;

            // The assignment keeps the validity result. An invalid reply returns false without a
            // callback, because dataFound has not been set yet.
            if (retVal = rspHdlrsUtils.CheckValidResponse(hciReplies))
            {
                HCIReplies.HCI_LE_ExtEvent hciLeExtEvent = hciReplies.hciLeExtEvent;
                HCIReplies.HCI_LE_ExtEvent.ATT_FindInfoRsp aTT_FindInfoRsp = hciLeExtEvent.attFindInfoRsp;
                HCIReplies.HCI_LE_ExtEvent.Header header = hciLeExtEvent.header;
                if (aTT_FindInfoRsp != null)
                {
                    // This is set ahead of the switch, so the caller knows that this handler took
                    // the reply even when its status is unexpected.
                    dataFound = true;

                    switch (header.eventStatus)
                    {
                        case BLEEventStatus.SUCCESS:
                        case BLEEventStatus.PROCEDURECOMPLETE:
                            SendRspCallback(hciReplies, true);
                            break;
                        default:
                            retVal = rspHdlrsUtils.UnexpectedRspEventStatus(hciReplies, moduleName);
                            break;
                    }
                }
            }
            // Only the default branch can leave retVal false while dataFound is true. So the false
            // callback follows an unexpected status, never an invalid reply.
            if (!retVal & dataFound)
            {
                SendRspCallback(hciReplies, false);
            }
            return retVal;
        }

        private void SendRspCallback(
            HCIReplies hciReplies,
            bool success
            )
        {
            // A missing subscriber only skips the report. Otherwise the callback runs
            // synchronously, before GetATT_FindInfoRsp returns.
            if (this.AttFindInfoRspCallback != null)
            {
                RspInfo rspInfo = new RspInfo();

                rspInfo.success = success;
                rspInfo.header = hciReplies.hciLeExtEvent.header;
                rspInfo.aTT_FindInfoRsp = hciReplies.hciLeExtEvent.attFindInfoRsp;

                AttFindInfoRspCallback(rspInfo);
            }
        }
    }
}
