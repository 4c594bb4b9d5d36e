
/*
 * Turns an extended-event reply that carries an ATT MTU exchange response into a RspInfo and hands
 * it to AttExchangeMTURspCallback. GetATT_ExchangeMTURsp validates the reply through
 * RspHandlersUtils and picks an outcome from the header's event status. SendRspCallback then
 * copies the header and response payload out of the same reply. An unexpected status goes to
 * UnexpectedRspEventStatus, and a false result there still sends the listener a success false
 * notice.
 */
namespace BTool
{
    public class AttExchangeMTURsp
    {
        private const string moduleName = "AttExchangeMTURsp";

        public struct RspInfo
        {
            public bool success;
            public BTool.HCIReplies.HCI_LE_ExtEvent.Header header;
            public BTool.HCIReplies.HCI_LE_ExtEvent.ATT_ExchangeMTURsp aTT_ExchangeMTURsp;
        }
        public delegate void AttExchangeMTURspDelegate(RspInfo rspInfo);
        /// <summary>
        /// Null by default; while it stays null, replies are still validated and their status
        /// handled, but nothing is delivered.
        /// </summary>
        public AttExchangeMTURspDelegate AttExchangeMTURspCallback = null;

        private BTool.RspHandlersUtils rspHdlrsUtils = new BTool.RspHandlersUtils();

        public bool GetATT_ExchangeMTURsp(HCIReplies hciReplies, ref bool dataFound)
        {
            bool retVal = true;
            // Reset first, so the caller sees false whenever the reply fails validation or carries
            // no MTU payload.
            dataFound = false;

            if (retVal = rspHdlrsUtils.CheckValidResponse(hciReplies))
            {
                HCIReplies.HCI_LE_ExtEvent hciLeExtEvent = hciReplies.hciLeExtEvent;
                HCIReplies.HCI_LE_ExtEvent.ATT_ExchangeMTURsp aTT_ExchangeMTURsp = hciLeExtEvent.attExchangeMTURsp;
                HCIReplies.HCI_LE_ExtEvent.Header header = hciLeExtEvent.header;
                if (aTT_ExchangeMTURsp != null)
                {
                    dataFound = true;

                    switch (header.eventStatus)
                    {
                        case BLEEventStatus.SUCCESS:
                            SendRspCallback(hciReplies, true);
                            break;
                        case BLEEventStatus.FAILED:
                            SendRspCallback(hciReplies, true);
                            break;

                        case BLEEventStatus.INVALIDPARAMETER:
                        default:
                            retVal = rspHdlrsUtils.UnexpectedRspEventStatus(hciReplies, moduleName);
                            break;
                    }
                }
            }
            // Runs only when a payload was present and the status handler returned false, so the
            // listener gets a success false notice instead of nothing.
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
            if (this.AttExchangeMTURspCallback != null)
            {
                RspInfo rspInfo = new RspInfo();

                rspInfo.success = success;
                rspInfo.header = hciReplies.hciLeExtEvent.header;
                rspInfo.aTT_ExchangeMTURsp = hciReplies.hciLeExtEvent.attExchangeMTURsp;

                AttExchangeMTURspCallback(rspInfo);
            }
        }
    }
}
