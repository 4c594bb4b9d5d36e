/*
 * Checks a decoded HCI reply for an ATT error response and hands it to AttErrorRspCallback, if one
 * is set. GetATT_ErrorRsp is the entry point, and SendRspCallback builds the RspInfo from the
 * reply's header and error data. A matching reply fires the callback at most once: with true for
 * status SUCCESS, or with false when the status check leaves the return value false.
 */
namespace BTool
{
    /// <summary>
    /// Turns an ATT error response into a callback; the error code and the request it answers are in aTT_ErrorRsp.
    /// </summary>
    public class AttErrorRsp
    {
        private const string moduleName = "AttErrorRsp";

        public struct RspInfo
        {
            public bool success;
            public BTool.HCIReplies.HCI_LE_ExtEvent.Header header;
            public BTool.HCIReplies.HCI_LE_ExtEvent.ATT_ErrorRsp aTT_ErrorRsp;
        }
        public delegate void AttErrorRspDelegate(RspInfo rspInfo);
        public AttErrorRspDelegate AttErrorRspCallback = null;

        private BTool.RspHandlersUtils rspHdlrsUtils = new BTool.RspHandlersUtils();

        /// <summary>
        /// Only status SUCCESS is expected. Any other status is logged and reported with success false.
        /// </summary>
        public bool GetATT_ErrorRsp(HCIReplies hciReplies, ref bool dataFound)
        {
            bool retVal = true;
            dataFound = false;

            // The assignment keeps the validity result. An invalid reply therefore returns false
            // with dataFound still false, and no callback fires.
            if (retVal = rspHdlrsUtils.CheckValidResponse(hciReplies))
            {
                HCIReplies.HCI_LE_ExtEvent hciLeExtEvent = hciReplies.hciLeExtEvent;
                HCIReplies.HCI_LE_ExtEvent.ATT_ErrorRsp aTT_ErrorRsp = hciLeExtEvent.attErrorRsp;
                HCIReplies.HCI_LE_ExtEvent.Header header = hciLeExtEvent.header;
                if (aTT_ErrorRsp != null)
                {
                    // This is set before the status is checked, so the caller learns that the
                    // reply was an error response even when its status is unexpected.
                    dataFound = true;

                    switch (header.eventStatus)
                    {
                        case BLEEventStatus.SUCCESS:
                            SendRspCallback(hciReplies, true);
                            break;
                        default:
                            retVal = rspHdlrsUtils.UnexpectedRspEventStatus(hciReplies, moduleName);
                            break;
                    }
                }
            }
            // retVal can be false here with dataFound true only from the default branch. The
            // single & evaluates both sides, which makes no difference to the result.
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
            // With no subscriber the reply is still checked and the return value is unchanged. The
            // callback runs on the caller's thread before GetATT_ErrorRsp returns.
            if (this.AttErrorRspCallback != null)
            {
                RspInfo rspInfo = new RspInfo();

                rspInfo.success = success;
                rspInfo.header = hciReplies.hciLeExtEvent.header;
                rspInfo.aTT_ErrorRsp = hciReplies.hciLeExtEvent.attErrorRsp;

                AttErrorRspCallback(rspInfo);
            }
        }
    }
}
