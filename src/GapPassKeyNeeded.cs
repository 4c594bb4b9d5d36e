
/*
 * Reports a passkey request carried in an extended-event reply to GapPassKeyNeededRspCallback,
 * passing only the success flag and the event header. GetGAP_PassKeyNeededRsp validates the reply,
 * counts any valid reply as data and chooses the callback path from the header's event status.
 * SendRspCallback builds the RspInfo from that same reply.
 */
namespace BTool
{
    public class GapPassKeyNeeded
    {
        private const string moduleName = "GapAuthenticationCompleteRsp";

        public struct RspInfo
        {
            public bool success;
            public BTool.HCIReplies.HCI_LE_ExtEvent.Header header;
        }
        public delegate void GapPassKeyNeededDelegate(RspInfo rspInfo);
        public GapPassKeyNeededDelegate GapPassKeyNeededRspCallback = null;

        private BTool.RspHandlersUtils rspHdlrsUtils = new BTool.RspHandlersUtils();

        public bool GetGAP_PassKeyNeededRsp(HCIReplies hciReplies, ref bool dataFound)
        {
            bool retVal = true;
            dataFound = false;

            if (retVal = rspHdlrsUtils.CheckValidResponse(hciReplies))
            {
                HCIReplies.HCI_LE_ExtEvent hciLeExtEvent = hciReplies.hciLeExtEvent;
                HCIReplies.HCI_LE_ExtEvent.Header header = hciLeExtEvent.header;
                // Every valid reply counts as data, so a rejected status still triggers one
                // success false callback after the switch.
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
            if (!retVal & dataFound)
            {
                SendRspCallback(hciReplies, false);
            }
            // True unless validation or the unexpected-status handler returned false.
            return retVal;
        }

        private void SendRspCallback(
            HCIReplies hciReplies,
            bool success
            )
        {
            if (this.GapPassKeyNeededRspCallback != null)
            {
                // RspInfo holds only the flag and the header, so the listener decides from success
                // and header.eventStatus.
                RspInfo rspInfo = new RspInfo();

                rspInfo.success = success;
                rspInfo.header = hciReplies.hciLeExtEvent.header;

                GapPassKeyNeededRspCallback(rspInfo);
            }
        }
    }
}
