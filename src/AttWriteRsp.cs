/*
 * Checks a decoded HCI reply for an ATT write response and passes it to AttWriteRspCallback, if
 * one is set. GetATT_WriteRsp turns the header status into a success flag, and SendRspCallback
 * packs the header and response into an RspInfo. A matching reply fires at most one callback: true
 * for the accepted statuses, or false when the status check returns false.
 */
namespace BTool
{
    /// <summary>
    /// Turns an ATT write response into a callback.
    /// </summary>
    public class AttWriteRsp
    {
        private const string moduleName = "AttWriteRsp";

        public struct RspInfo
        {
            public bool success;
            public BTool.HCIReplies.HCI_LE_ExtEvent.Header header;
            public BTool.HCIReplies.HCI_LE_ExtEvent.ATT_WriteRsp aTT_WriteRsp;
        }
        public delegate void AttWriteRspDelegate(RspInfo rspInfo);
        public AttWriteRspDelegate AttWriteRspCallback = null;

        private BTool.RspHandlersUtils rspHdlrsUtils = new BTool.RspHandlersUtils();

        /// <summary>
        /// SUCCESS and the procedure-complete status give success true. Any other status is logged and
        /// reported with success false.
        /// </summary>
        public bool GetATT_WriteRsp(HCIReplies hciReplies, ref bool dataFound)
        {
            bool retVal = true;
            dataFound = false;

            // The assignment keeps the validity result. A reply that fails the check returns false
            // without a callback, since dataFound is still false.
            if (retVal = rspHdlrsUtils.CheckValidResponse(hciReplies))
            {
                HCIReplies.HCI_LE_ExtEvent hciLeExtEvent = hciReplies.hciLeExtEvent;
                HCIReplies.HCI_LE_ExtEvent.ATT_WriteRsp aTT_WriteRsp = hciLeExtEvent.attWriteRsp;
                HCIReplies.HCI_LE_ExtEvent.Header header = hciLeExtEvent.header;
                if (aTT_WriteRsp != null)
                {
                    // This is set before the status is checked, so the caller learns that the
                    // reply was a write response even when its status is unexpected.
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
            // Only the default branch can leave retVal false while dataFound is true.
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
            // If nobody has subscribed, nothing is reported. A subscriber runs on the caller's
            // thread before GetATT_WriteRsp returns.
            if (this.AttWriteRspCallback != null)
            {
                RspInfo rspInfo = new RspInfo();

                rspInfo.success = success;
                rspInfo.header = hciReplies.hciLeExtEvent.header;
                rspInfo.aTT_WriteRsp = hciReplies.hciLeExtEvent.attWriteRsp;

                AttWriteRspCallback(rspInfo);
            }
        }
    }
}
