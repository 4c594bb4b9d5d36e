
/*
 * Handles an extended-event reply for GAP authentication completion and passes the peer identity
 * address and its type to GapAuthenticationCompleteRspCallback. GetGAP_AuthenticationCompleteRsp
 * validates the reply, counts any valid reply as data and sends a callback whose content depends
 * on the header's event status. SendRspCallback reads the gapAuthenticationComplete fields from
 * that same reply object.
 */
namespace BTool
{
    public class GapAuthenticationCompleteRsp
    {
        private const string moduleName = "GapAuthenticationCompleteRsp";

        public struct RspInfo
        {
            public bool success;
            public BTool.HCIReplies.HCI_LE_ExtEvent.Header header;
            public byte[] bdAddr;
            public HCICmds.GAP.PeerAddrTypes addrType;
        }
        public delegate void GapAuthenticationCompleteRspDelegate(RspInfo rspInfo);
        public GapAuthenticationCompleteRspDelegate GapAuthenticationCompleteRspCallback = null;

        private BTool.RspHandlersUtils rspHdlrsUtils = new BTool.RspHandlersUtils();

        public bool GetGAP_AuthenticationCompleteRsp(HCIReplies hciReplies, ref bool dataFound)
        {
            bool retVal = true;
            dataFound = false;

            if (retVal = rspHdlrsUtils.CheckValidResponse(hciReplies))
            {
                HCIReplies.HCI_LE_ExtEvent hciLeExtEvent = hciReplies.hciLeExtEvent;
                HCIReplies.HCI_LE_ExtEvent.Header header = hciLeExtEvent.header;
                // No payload null check is made here, so every valid reply counts as data and can
                // produce a callback.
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
                        // Any other status is reported through UnexpectedRspEventStatus; a false
                        // result leads to the success false callback below.
                        retVal = rspHdlrsUtils.UnexpectedRspEventStatus(hciReplies, moduleName);
                        break;
                }
            }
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
            if (this.GapAuthenticationCompleteRspCallback != null)
            {
                RspInfo rspInfo = new RspInfo();

                rspInfo.success = success;
                rspInfo.header = hciReplies.hciLeExtEvent.header;
                // Only the array reference is assigned, so the listener sees the same array that
                // the reply holds.
                rspInfo.bdAddr = hciReplies.hciLeExtEvent.gapAuthenticationComplete.idInfo_BdAddr;
                // The raw address type is cast straight to PeerAddrTypes without a range check, so
                // a value outside the enum passes through as an unnamed enum value.
                rspInfo.addrType = (HCICmds.GAP.PeerAddrTypes)hciReplies.hciLeExtEvent.gapAuthenticationComplete.idInfo_addrType;

                GapAuthenticationCompleteRspCallback(rspInfo);
            }
        }
    }
}
