/*
 * Checks a decoded HCI reply for an ATT find by type value response and passes it to
 * AttFindByTypeValueRspCallback, if one is set. GetATT_FindByTypeValueRsp picks the success flag
 * from the header status, and SendRspCallback packs the header and the response into an RspInfo.
 * Each matching reply causes at most one callback, with true for SUCCESS or false when the status
 * check returns false.
 */
namespace BTool
{
    /// <summary>
    /// Turns an ATT find by type value response (service discovery by UUID) into a callback.
    /// </summary>
    public class AttFindByTypeValueRsp
    {
        private const string moduleName = "AttFindByTypeValueRsp";

        public struct RspInfo
        {
            public bool success;
            public BTool.HCIReplies.HCI_LE_ExtEvent.Header header;
            public BTool.HCIReplies.HCI_LE_ExtEvent.ATT_FindByTypeValueRsp aTT_FindByTypeValueRsp;
        }
        public delegate void AttFindByTypeValueRspDelegate(RspInfo rspInfo);
        public AttFindByTypeValueRspDelegate AttFindByTypeValueRspCallback = null;

        private BTool.RspHandlersUtils rspHdlrsUtils = new BTool.RspHandlersUtils();

        /// <summary>
        /// Only a response that carries handles is reported, so the procedure-complete event, which
        /// has none, fires no callback. Its status must be SUCCESS; any other is logged and reported
        /// with success false.
        /// </summary>
        public bool GetATT_FindByTypeValueRsp(HCIReplies hciReplies, ref bool dataFound)
        {
            bool retVal = true;
            dataFound = false;

            // The result of CheckValidResponse is kept by the assignment. A reply that fails it
            // returns false, and no callback fires because dataFound stays false.
            if (retVal = rspHdlrsUtils.CheckValidResponse(hciReplies))
            {
                HCIReplies.HCI_LE_ExtEvent hciLeExtEvent = hciReplies.hciLeExtEvent;
                HCIReplies.HCI_LE_ExtEvent.ATT_FindByTypeValueRsp aTT_FindByTypeValueRsp = hciLeExtEvent.attFindByTypeValueRsp;
                HCIReplies.HCI_LE_ExtEvent.Header header = hciLeExtEvent.header;
                // A response with an empty handle array also leaves dataFound false, so the caller
                // does not count it as handled here.
                if (aTT_FindByTypeValueRsp != null && aTT_FindByTypeValueRsp.handle.Length > 0)
                {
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
            // Reached with retVal false and dataFound true only from the default branch of the
            // switch.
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
            // With no subscriber nothing is reported, and the return value does not change. A
            // subscriber is called on the same thread, before the method returns.
            if (this.AttFindByTypeValueRspCallback != null)
            {
                RspInfo rspInfo = new RspInfo();

                rspInfo.success = success;
                rspInfo.header = hciReplies.hciLeExtEvent.header;
                rspInfo.aTT_FindByTypeValueRsp = hciReplies.hciLeExtEvent.attFindByTypeValueRsp;

                AttFindByTypeValueRspCallback(rspInfo);
            }
        }
    }
}
