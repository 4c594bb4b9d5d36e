
/*
 * Delivers GAP link establishment results from an extended-event reply to
 * GapEstablishLinkRspCallback. GetGAP_EstablishLinkRsp validates the reply, treats any valid reply
 * as carrying data and branches on the header's event status. SendRspCallback then copies the
 * header and the gapEstablishLink payload into a RspInfo for the listener.
 */
namespace BTool
{
    public class GapEstablishLinkRsp
    {
        private const string moduleName = "GapEstablishLinkRsp";

        public struct RspInfo
        {
            public bool success;
            public BTool.HCIReplies.HCI_LE_ExtEvent.Header header;
            public HCIReplies.HCI_LE_ExtEvent.GAP_EstablishLink gapEstablishLink;
        }
        public delegate void GapEstablishLinkRspDelegate(RspInfo rspInfo);
        public GapEstablishLinkRspDelegate GapEstablishLinkRspCallback = null;

        private BTool.RspHandlersUtils rspHdlrsUtils = new BTool.RspHandlersUtils();

        public bool GetGAP_EstablishLinkRsp(HCIReplies hciReplies, ref bool dataFound)
        {
            bool retVal = true;
            dataFound = false;

            if (retVal = rspHdlrsUtils.CheckValidResponse(hciReplies))
            {
                HCIReplies.HCI_LE_ExtEvent hciLeExtEvent = hciReplies.hciLeExtEvent;
                HCIReplies.HCI_LE_ExtEvent.Header header = hciLeExtEvent.header;
                // Set before the status switch, so a status that UnexpectedRspEventStatus rejects
                // still reaches the listener through the check below.
                dataFound = true;

                switch (header.eventStatus)
                {
                    case BLEEventStatus.SUCCESS:
                        SendRspCallback(hciReplies, true);
                        break;
                    case BLEEventStatus.FAILED:
                    case BLEEventStatus.USERCANCELED:
                        SendRspCallback(hciReplies, true);
                        break;

                    default:
                        retVal = rspHdlrsUtils.UnexpectedRspEventStatus(hciReplies, moduleName);
                        break;
                }
            }
            // The non-short-circuit & on two bools gives the same result as &&; the callback here
            // carries success false.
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
            // With no listener attached, the reply is still checked and its status handled; only
            // the delivery is skipped.
            if (this.GapEstablishLinkRspCallback != null)
            {
                RspInfo rspInfo = new RspInfo();

                rspInfo.success = success;
                rspInfo.header = hciReplies.hciLeExtEvent.header;
                rspInfo.gapEstablishLink = hciReplies.hciLeExtEvent.gapEstablishLink;

                GapEstablishLinkRspCallback(rspInfo);
            }
        }
    }
}
