/*
 * Checks a decoded HCI reply for an ATT execute write response and passes it to
 * AttExecuteWriteRspCallback, if one is set. GetATT_ExecuteWriteRsp decides the success flag from
 * the event status, and SendRspCallback copies the header and response into an RspInfo. A matching
 * reply causes at most one callback: true from the accepted statuses, or false when the status
 * check returns false.
 */
namespace BTool
{
    /// <summary>
    /// Turns an ATT execute write response, the end of a long or reliable write, into a callback.
    /// </summary>
    public class AttExecuteWriteRsp
    {
        private const string moduleName = "AttExecuteWriteRsp";

        public struct RspInfo
        {
            public bool success;
            public BTool.HCIReplies.HCI_LE_ExtEvent.Header header;
            public BTool.HCIReplies.HCI_LE_ExtEvent.ATT_ExecuteWriteRsp aTT_ExecuteWriteRsp;
        }
        public delegate void AttExecuteWriteRspDelegate(RspInfo rspInfo);
        public AttExecuteWriteRspDelegate AttExecuteWriteRspCallback = null;

        private BTool.RspHandlersUtils rspHdlrsUtils = new BTool.RspHandlersUtils();

        /// <summary>
        /// SUCCESS and the procedure-complete status give success true. Any other status is logged and
        /// reported with success false.
        /// </summary>
        public bool GetATT_ExecuteWriteRsp(HCIReplies hciReplies, ref bool dataFound)
        {
            bool retVal = true;
            dataFound = false;

            // Assigning inside the condition keeps the validity result. An invalid reply returns
            // false and fires nothing, because dataFound has not been set.
            if (retVal = rspHdlrsUtils.CheckValidResponse(hciReplies))
            {
                HCIReplies.HCI_LE_ExtEvent hciLeExtEvent = hciReplies.hciLeExtEvent;
                HCIReplies.HCI_LE_ExtEvent.ATT_ExecuteWriteRsp aTT_ExecuteWriteRsp = hciLeExtEvent.attExecuteWriteRsp;
                HCIReplies.HCI_LE_ExtEvent.Header header = hciLeExtEvent.header;
                if (aTT_ExecuteWriteRsp != null)
                {
                    // This is set before the status switch, so the caller sees that the reply was
                    // an execute write response whatever its status.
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
            // Only the default branch can leave retVal false with dataFound true. That is the only
            // way the false callback fires.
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
            // If nobody has subscribed, the reply is checked but reported nowhere. A subscriber
            // runs synchronously, inside GetATT_ExecuteWriteRsp.
            if (this.AttExecuteWriteRspCallback != null)
            {
                RspInfo rspInfo = new RspInfo();

                rspInfo.success = success;
                rspInfo.header = hciReplies.hciLeExtEvent.header;
                rspInfo.aTT_ExecuteWriteRsp = hciReplies.hciLeExtEvent.attExecuteWriteRsp;

                AttExecuteWriteRspCallback(rspInfo);
            }
        }
    }
}
