/*
 * Handles the command complete reply for an LE set data length command and delivers status and
 * payload to two optional listeners. GetHCI_LeSetDataLengthRsp validates the reply, then maps the
 * command complete header status to the success flag. SendRspCallback copies the header and
 * lE_SetDataLengthRsp into a RspInfo that is passed to each callback that is set, in order.
 */
namespace BTool
{
    public class LeSetDataLengthRsp
    {
        private const string moduleName = "LeSetDataLengthRsp";

        public struct RspInfo
        {
            public bool success;
            /// <summary>
            /// This is the command complete header rather than the extended-event header the GAP
            /// handlers carry, so success comes from header.status, not from an event status.
            /// </summary>
            public HCIReplies.HCI_CommandCompleteEvent.Header header;
            public HCIReplies.HCI_CommandCompleteEvent.LE_SetDataLengthRsp leSetDataLengthRsp;
        }
        public delegate void LeSetDataLengthRspDelegate(RspInfo rspInfo);
        public LeSetDataLengthRspDelegate LeSetDataLengthRspCallback = null;
        public LeSetDataLengthRspDelegate LeSetDataLengthRspCallback2 = null;

        private BTool.RspHandlersUtils rspHdlrsUtils = new BTool.RspHandlersUtils();

        public bool GetHCI_LeSetDataLengthRsp(HCIReplies hciReplies, ref bool dataFound)
        {
            bool retVal = true;
            dataFound = false;

            if (retVal = rspHdlrsUtils.CheckValidResponse(hciReplies))
            {
                HCIReplies.HCI_CommandCompleteEvent.Header header = hciReplies.hciCommandCompleteEvent.header;
                dataFound = true;       // we always have data

                // Status 0 means success; any nonzero status, for example 7, still delivers the
                // payload but with success false.
                switch (header.status)
                {
                    case 0:
                        SendRspCallback(hciReplies, true);
                        break;

                    default:
                        SendRspCallback(hciReplies, false);
                        break;
                }
            }
            if (!retVal & dataFound)
            {
                SendRspCallback(hciReplies, false);
            }
            // False only when validation fails; a nonzero command status still returns true.
            return retVal;
        }

        private void SendRspCallback(
            HCIReplies hciReplies,
            bool success
            )
        {
            // Each callback is delivered on its own, so a download waiting for a new link can
            // set only Callback2.
            RspInfo rspInfo = new RspInfo();

            rspInfo.success = success;
            rspInfo.header = hciReplies.hciCommandCompleteEvent.header;
            rspInfo.leSetDataLengthRsp = hciReplies.hciCommandCompleteEvent.lE_SetDataLengthRsp;

            if (this.LeSetDataLengthRspCallback != null)
            {
                LeSetDataLengthRspCallback(rspInfo);
            }
            if (this.LeSetDataLengthRspCallback2 != null)
            {
                LeSetDataLengthRspCallback2(rspInfo);
            }
        }
    }
}
